/*
 * Connects a mobile session's script VM to the host for several concerns: it routes unhandled
 * exceptions to the script's Application object, creates value bindings owned by a page, checks
 * restoration-state JSON, and registers the Graphics, GraphicsPath, LineDash and document-picker
 * classes. Each Graphics instance is linked to a native MobileGraphicsState through the _graphics
 * table. Each GraphicsPath instance is linked to an SKPath through _graphicsPaths. Native drawing
 * callbacks look up the state for their receiver in args[0], and the script arguments follow from
 * args[1]. CreateGraphicsForPicture makes one Graphics per picture, caches it, and binds a Skia
 * canvas to that picture's raster bitmap.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Telsaren.Compiler;
using Telsaren.VM;
using SkiaSharp;

namespace Telsaren.StdLib.Mobile;

public sealed partial class MobileExecutionSession
{
  /// <summary>
  /// Returns false without raising the event when the session is ending or there is no Application
  /// object. Exceptions that are not RuntimeError are rewrapped keeping only their message. The
  /// value is retained in native storage for the duration of the event and released in the finally
  /// block, whether the handler returns or throws. A handler that throws counts as not handled.
  /// </summary>
  async Task<bool> HandleUnhandled(Exception exception)
  {
    if(_ending||!_app.IsObject) return false;
    Value value=_vm.RetainUnhandledExceptionForHost(exception as RuntimeError??Error(exception.Message));
    try { return await Fire(_app,"Application","UnhandledException",[value]); }
    catch { return false; }
    finally { _vm.ReleaseValueFromNativeStorage(value); }
  }

  NativeRoot Retain(Value value)=>new(this,value);

  /// <summary>
  /// Builds a RuntimeError with no source location, for failures raised by host-side validation
  /// instead of script code.
  /// </summary>
  static RuntimeError Error(string message)=>new(message,SourceLocation.None);


  /// <summary>
  /// Reads the last page of the selected stack, which is the top of that stack. Indexing with ^1
  /// throws if the stack holds no pages.
  /// </summary>
  PageState Current{get{var c=_stacks[_selected].Pages;return c[^1];}}

  /// <summary>
  /// Must run on the VM thread. The page is searched for across all stacks, and SingleOrDefault
  /// throws if two pages share the id. Binding tokens come from a pre-incremented counter, so the
  /// first binding gets 1.
  /// </summary>
  public MobileValueBinding<T> CreateValueBindingOnOwner<T>(
    Guid pageId,T initial,Action<MobileBindingToken,T,long>? postNative,Action? changed)
  {
    if(!_vm.IsOnVmThread) throw new InvalidOperationException("Bindings must be created by the VM owner.");
    var page=_stacks.SelectMany(stack=>stack.Pages).SingleOrDefault(c=>c.Id==pageId)??
      throw new InvalidOperationException("The page is not owned by this session.");
    var binding=new MobileValueBinding<T>(
      ++_nextBinding,initial,Queue,()=>_vm.IsOnVmThread,postNative,changed,()=>_inputAllowed&&Volatile.Read(ref page.Active));
    var lease=new BindingLease(binding.Token.Lifetime,binding.IsCurrent,binding.Rebind,binding.Invalidate,binding.DisposeOnOwner);
    // The lease is stored in two places. The page list lets page teardown reach its bindings, and
    // the lifetime-keyed map lets a lookup find them; a repeated lifetime key overwrites the
    // earlier entry.
    page.Bindings.Add(lease);
    _bindings[lease.Lifetime]=lease;
    return binding;
  }

  internal static void ValidateRestorationState(string state)
  {
    // The limit counts UTF-8 bytes, not characters: 6000 three-byte characters are 18000 bytes and
    // are rejected, even though that is under 16384 characters. The check runs before parsing, so
    // oversized input is never parsed.
    if(System.Text.Encoding.UTF8.GetByteCount(state)>16*1024) throw Error("RestorationState exceeds 16 KiB.");
    try
    {
      // With MaxDepth 32, deeper nesting makes Parse throw a JsonException, which becomes the
      // RuntimeError below. The non-object error thrown inside the try is a RuntimeError, so it
      // passes through this catch unchanged.
      using var document=System.Text.Json.JsonDocument.Parse(state,new System.Text.Json.JsonDocumentOptions{MaxDepth=32});
      if(document.RootElement.ValueKind!=System.Text.Json.JsonValueKind.Object)
        throw Error("RestorationState must be a JSON object.");
    }
    catch(System.Text.Json.JsonException)
    {
      throw Error("RestorationState must be a valid JSON object with depth at most 32.");
    }
  }

  void RegisterGraphicsRuntime()
  {

    // Graphics is abstract, so scripts cannot construct it and get instances only through
    // CreateGraphicsForPicture.
    _vm.RegisterBuiltInClass(new TelsarenClass("Graphics",null){IsAbstract=true});
    _vm.RegisterBuiltInClass(new TelsarenClass("GraphicsPath",null));
    _vm.RegisterBuiltInClass(new TelsarenClass("LineDash",null){IsAbstract=true,IsModule=true});
    // The LineDash constants 0 to 3 match the maximum of 3 that the LineDash setter passes to
    // ValidateChoice.
    _vm.RegisterNativeSharedProperty("LineDash","Solid",(_,_)=>Value.Int(0));
    _vm.RegisterNativeSharedProperty("LineDash","Dashed",(_,_)=>Value.Int(1));
    _vm.RegisterNativeSharedProperty("LineDash","Dotted",(_,_)=>Value.Int(2));
    _vm.RegisterNativeSharedProperty("LineDash","DashDot",(_,_)=>Value.Int(3));

    RegisterGraphicsProperties();
    RegisterGraphicsPrimitives();
    RegisterGraphicsTransforms();
    RegisterGraphicsText();
    RegisterGraphicsGradients();
    RegisterGraphicsPathRuntime();
  }

  void RegisterGraphicsProperties()
  {
    // Colours are masked to their low 32 bits before building an SKColor: 0x1FF000000 becomes
    // 0xFF000000. The getter goes through uint, so alpha-heavy colours come back as positive
    // longs.
    GraphicsProperty("DrawingColour",state=>Value.Colour((long)(uint)state.Colour),(state,value)=>state.Colour=new SKColor((uint)(value.AsColour&0xFFFFFFFFL)));
    GraphicsProperty("PenSize",state=>Value.Dbl(state.PenSize),(state,value)=>state.PenSize=value.AsDouble);
    // Out-of-range opacity is clamped instead of rejected: 1.5 is stored as 1.0 and -0.2 as 0.0.
    GraphicsProperty("Opacity",state=>Value.Dbl(state.Opacity),(state,value)=>state.Opacity=Math.Clamp(value.AsDouble,0.0,1.0));
    GraphicsProperty("AntiAlias",state=>Value.Bool(state.AntiAlias),(state,value)=>state.AntiAlias=value.AsBool);
    // Cap, join and both text alignments accept 0, 1 or 2; any other value throws InvalidArgument.
    GraphicsProperty("LineCap",state=>Value.Int(state.LineCap),(state,value)=>state.LineCap=ValidateChoice(value.AsInt,2,"LineCap"));
    GraphicsProperty("LineJoin",state=>Value.Int(state.LineJoin),(state,value)=>state.LineJoin=ValidateChoice(value.AsInt,2,"LineJoin"));
    GraphicsProperty("FontName",state=>Value.Str(state.FontName),(state,value)=>state.FontName=value.AsString);
    // Font size has a floor of 1, so setting 0.5 stores 1.0.
    GraphicsProperty("FontSize",state=>Value.Dbl(state.FontSize),(state,value)=>state.FontSize=Math.Max(1.0,value.AsDouble));
    GraphicsProperty("Bold",state=>Value.Bool(state.Bold),(state,value)=>state.Bold=value.AsBool);
    GraphicsProperty("Italic",state=>Value.Bool(state.Italic),(state,value)=>state.Italic=value.AsBool);
    // Width and Height have getters only, because the picture's size is fixed once it exists.
    GraphicsProperty("Width",state=>Value.Dbl(state.Picture.Width));
    GraphicsProperty("Height",state=>Value.Dbl(state.Picture.Height));
    GraphicsProperty("FontAscent",state=>
    {
      // A font is created on each read and disposed afterwards. Skia reports ascent as a negative
      // distance above the baseline, so it is negated to give a positive height.
      using var font=state.CreateFont();
      return Value.Dbl(-font.Metrics.Ascent);
    });
    GraphicsProperty("LineDash",state=>Value.Int((long)state.LineDashPreset),(state,value)=>
    {
      state.LineDashPreset=ValidateChoice(value.AsInt,3,"LineDash");
      // Setting a preset clears any custom pattern from SetLineDash, so the preset takes effect.
      state.DashPattern=null;
    });
    GraphicsProperty("LineDashOffset",state=>Value.Dbl(state.DashOffset),(state,value)=>state.DashOffset=value.AsDouble);
    GraphicsProperty("TextAlignment",state=>Value.Int(state.TextAlignment),(state,value)=>state.TextAlignment=ValidateChoice(value.AsInt,2,"TextAlignment"));
    GraphicsProperty("VerticalTextAlignment",state=>Value.Int(state.VerticalTextAlignment),(state,value)=>state.VerticalTextAlignment=ValidateChoice(value.AsInt,2,"VerticalTextAlignment"));
    GraphicsProperty("Underline",state=>Value.Bool(state.Underline),(state,value)=>state.Underline=value.AsBool);
    GraphicsProperty("Strikethrough",state=>Value.Bool(state.Strikethrough),(state,value)=>state.Strikethrough=value.AsBool);
    GraphicsProperty("CharacterSpacing",state=>Value.Dbl(state.CharacterSpacing),(state,value)=>state.CharacterSpacing=value.AsDouble);
    GraphicsProperty("ShadowColour",state=>Value.Colour((long)(uint)state.ShadowColour),(state,value)=>state.ShadowColour=new SKColor((uint)(value.AsColour&0xFFFFFFFFL)));
    GraphicsProperty("ShadowOffsetX",state=>Value.Dbl(state.ShadowOffsetX),(state,value)=>state.ShadowOffsetX=value.AsDouble);
    GraphicsProperty("ShadowOffsetY",state=>Value.Dbl(state.ShadowOffsetY),(state,value)=>state.ShadowOffsetY=value.AsDouble);
    // Negative blur values are raised to 0.
    GraphicsProperty("ShadowBlur",state=>Value.Dbl(state.ShadowBlur),(state,value)=>state.ShadowBlur=Math.Max(0.0,value.AsDouble));
    _vm.RegisterNativeMethod("Graphics","SetLineDash",1,SetLineDash);
  }

  void RegisterGraphicsPrimitives()
  {
    // The arity counts only script arguments; args[0] is the Graphics receiver, so coordinates are
    // read from args[1].
    GraphicsPrimitive("DrawLine",4,(state,args)=>MobileGraphicsPrimitives.DrawLine(state,args[1].AsDouble,args[2].AsDouble,args[3].AsDouble,args[4].AsDouble));
    GraphicsPrimitive("DrawRectangle",4,(state,args)=>MobileGraphicsPrimitives.DrawRectangle(state,SkiaRect(args[1],args[2],args[3],args[4])));
    GraphicsPrimitive("FillRectangle",4,(state,args)=>MobileGraphicsPrimitives.FillRectangle(state,SkiaRect(args[1],args[2],args[3],args[4])));
    GraphicsPrimitive("DrawRoundRectangle",5,(state,args)=>MobileGraphicsPrimitives.DrawRoundRect(state,SkiaRect(args[1],args[2],args[3],args[4]),args[5].AsDouble));
    GraphicsPrimitive("FillRoundRectangle",5,(state,args)=>MobileGraphicsPrimitives.FillRoundRect(state,SkiaRect(args[1],args[2],args[3],args[4]),args[5].AsDouble));
    GraphicsPrimitive("DrawOval",4,(state,args)=>MobileGraphicsPrimitives.DrawOval(state,SkiaRect(args[1],args[2],args[3],args[4])));
    GraphicsPrimitive("FillOval",4,(state,args)=>MobileGraphicsPrimitives.FillOval(state,SkiaRect(args[1],args[2],args[3],args[4])));
    GraphicsPrimitive("DrawCircle",3,(state,args)=>MobileGraphicsPrimitives.DrawCircle(state,args[1].AsDouble,args[2].AsDouble,args[3].AsDouble));
    GraphicsPrimitive("FillCircle",3,(state,args)=>MobileGraphicsPrimitives.FillCircle(state,args[1].AsDouble,args[2].AsDouble,args[3].AsDouble));
    GraphicsPrimitive("DrawArc",6,(state,args)=>MobileGraphicsPrimitives.DrawArc(state,SkiaRect(args[1],args[2],args[3],args[4]),args[5].AsDouble,args[6].AsDouble));
    GraphicsPrimitive("FillArc",6,(state,args)=>MobileGraphicsPrimitives.FillArc(state,SkiaRect(args[1],args[2],args[3],args[4]),args[5].AsDouble,args[6].AsDouble));
    // Polygon points arrive as one flat array of alternating x and y values, converted with
    // FlatPoints.
    GraphicsPrimitive("DrawPolygon",1,(state,args)=>MobileGraphicsPrimitives.DrawPolygon(state,FlatPoints(args[1])));
    GraphicsPrimitive("FillPolygon",1,(state,args)=>MobileGraphicsPrimitives.FillPolygon(state,FlatPoints(args[1])));
    GraphicsPrimitive("DrawPath",1,(state,args)=>
    {
      // A path argument that is not a registered GraphicsPath is ignored silently, and nothing is
      // drawn.
      var path=GraphicsPathState(args[1]);
      if(path!=null) MobileGraphicsPrimitives.DrawPath(state,path);
    });
    GraphicsPrimitive("FillPath",1,(state,args)=>
    {
      var path=GraphicsPathState(args[1]);
      if(path!=null) MobileGraphicsPrimitives.FillPath(state,path);
    });
    GraphicsPrimitive("Clip",4,(state,args)=>state.Canvas.ClipRect(SkiaRect(args[1],args[2],args[3],args[4])));
    GraphicsPrimitive("ClipToPath",1,(state,args)=>
    {
      var path=GraphicsPathState(args[1]);
      if(path!=null) state.Canvas.ClipPath(path);
    });
    GraphicsPrimitive("ClearRectangle",4,(state,args)=>
    {
      // The Clear blend mode erases the rectangle to transparent pixels instead of painting a
      // colour over it.
      using var paint=new SKPaint{BlendMode=SKBlendMode.Clear};
      state.Canvas.DrawRect(SkiaRect(args[1],args[2],args[3],args[4]),paint);
    });
    GraphicsPrimitive("Clear",1,(state,args)=>
    {
      using var paint=state.CreateFill(new SKColor((uint)(args[1].AsColour&0xFFFFFFFFL)));
      // Fills the whole picture using its Width and Height rather than the bitmap's pixel size.
      state.Canvas.DrawRect(SKRect.Create(0,0,(float)state.Picture.Width,(float)state.Picture.Height),paint);
    });

    // With 3 arguments, the picture is drawn at its natural size, marked by destWidth -1. With 5,
    // it is scaled into the given width and height. With 9, a source rectangle is also cropped
    // out.
    GraphicsPrimitive("DrawPicture",3,(state,args)=>DrawPicturePrimitive(state,args[1],args[2].AsDouble,args[3].AsDouble,-1,-1,0,0,0,0));
    GraphicsPrimitive("DrawPicture",5,(state,args)=>DrawPicturePrimitive(state,args[1],args[2].AsDouble,args[3].AsDouble,args[4].AsDouble,args[5].AsDouble,0,0,0,0));
    GraphicsPrimitive("DrawPicture",7,(state,args)=>DrawPicturePrimitive(state,args[1],args[2].AsDouble,args[3].AsDouble,args[4].AsDouble,args[5].AsDouble,args[6].AsDouble,args[7].AsDouble,0,0));
    GraphicsPrimitive("DrawPicture",9,(state,args)=>DrawPicturePrimitive(state,args[1],args[2].AsDouble,args[3].AsDouble,args[4].AsDouble,args[5].AsDouble,args[6].AsDouble,args[7].AsDouble,args[8].AsDouble,args[9].AsDouble));
  }

  void RegisterGraphicsTransforms()

  {
    _vm.RegisterNativeMethod("Graphics","Translate",2,Translate);
    _vm.RegisterNativeMethod("Graphics","Rotate",1,RotateAboutOrigin);
    _vm.RegisterNativeMethod("Graphics","Rotate",3,RotateAboutPoint);
    _vm.RegisterNativeMethod("Graphics","Scale",2,Scale);
    _vm.RegisterNativeMethod("Graphics","SaveState",0,SaveState);
    _vm.RegisterNativeMethod("Graphics","RestoreState",0,RestoreState);
  }

  void RegisterGraphicsText()
  {
    _vm.RegisterNativeMethod("Graphics","DrawText",3,DrawText);
    _vm.RegisterNativeMethod("Graphics","DrawText",4,DrawTextWrapped);
    _vm.RegisterNativeMethod("Graphics","DrawText",5,DrawTextInBox);
    _vm.RegisterNativeMethod("Graphics","TextWidth",1,TextWidth);
    _vm.RegisterNativeMethod("Graphics","TextHeight",2,TextHeight);
  }

  void RegisterGraphicsGradients()
  {
    _vm.RegisterNativeMethod("Graphics","FillLinearGradient",6,LinearGradient);
    _vm.RegisterNativeMethod("Graphics","FillLinearGradient",7,LinearGradientAngle);
    _vm.RegisterNativeMethod("Graphics","FillLinearGradient",5,LinearGradientStops);
    _vm.RegisterNativeMethod("Graphics","FillRadialGradient",5,RadialGradient);
    _vm.RegisterNativeMethod("Graphics","FillRadialGradient",4,RadialGradientStops);
  }

  void RegisterGraphicsPathRuntime()
  {
    _vm.RegisterNativeMethod("GraphicsPath","Constructor",0,ConstructGraphicsPath);
    _vm.RegisterNativeMethod("GraphicsPath","MoveToPoint",2,MoveTo);
    _vm.RegisterNativeMethod("GraphicsPath","AddLineToPoint",2,LineTo);
    // The 5-argument AddArc passes false for the anticlockwise flag.
    _vm.RegisterNativeMethod("GraphicsPath","AddArc",5,(_,args)=>AddArc(args,false));
    _vm.RegisterNativeMethod("GraphicsPath","AddArc",6,AddArcAnticlockwise);
    _vm.RegisterNativeMethod("GraphicsPath","AddCurveToPoint",6,CurveTo);
    _vm.RegisterNativeMethod("GraphicsPath","AddQuadraticCurveToPoint",4,QuadTo);
    // Calling Close on a value that is not a registered path does nothing and still returns
    // Nothing.
    _vm.RegisterNativeMethod("GraphicsPath","Close",0,(_,args)=>{GraphicsPathState(args[0])?.Close();return Value.NothingValue;});
    _vm.RegisterNativeMethod("GraphicsPath","Contains",2,GraphicsPathContains);
  }

  internal Value CreateGraphicsForPicture(MobilePictureState pictureState)
  {
    // Repeated calls return the cached instance, so colour, transforms and other drawing state
    // carry over between uses of the same picture.
    var existingInstance=pictureState.GraphicsInstance;
    if(existingInstance!=null) return Value.Obj(existingInstance);

    var existing=_vm.CreateBuiltInInstanceForHost("Graphics");
    var instance=existing.AsObject;
    // The canvas draws directly into the picture's raster bitmap.
    var state=new MobileGraphicsState{Picture=pictureState,Canvas=new SKCanvas(pictureState.Raster.Bitmap)};
    _graphics.AddOrUpdate(instance,state);
    pictureState.GraphicsInstance=instance;
    pictureState.HasGraphics=true;
    return existing;
  }

  /// <summary>
  /// Throws for an instance that was never registered through CreateGraphicsForPicture.
  /// </summary>
  MobileGraphicsState Graphics(TelsarenInstance instance)
    =>_graphics.TryGetValue(instance,out var state)?state:
      throw new RuntimeError("Graphics has not been initialised.",SourceLocation.None);

  /// <summary>
  /// Returns null both for non-object values and for objects that have no entry in the path table.
  /// </summary>
  SKPath? GraphicsPathState(Value value)
    =>value.IsObject&&_graphicsPaths.TryGetValue(value.AsObject,out var path)?path:null;

  void DrawPicturePrimitive(MobileGraphicsState state,Value pictureValue,double x,double y,
    double destWidth,double destHeight,double sourceX,double sourceY,double sourceWidth,double sourceHeight)
  {
    var picture=PictureState(pictureValue)??
      throw new RuntimeError("DrawPicture requires an initialised Picture.",SourceLocation.None);
    // The picture is rasterised before its bitmap is read, so that picture types needing
    // rasterisation have pixels to draw from.
    MobileSvgImages.Rasterise(picture);
    var bitmap=picture.Raster.Bitmap;
    // Source coordinates are logical units scaled into bitmap pixels. With ScaleFactor 2, a source
    // of (10,10,50,50) becomes pixels (20,20,100,100). A zero or negative source width or height
    // selects the whole bitmap.
    var source=sourceWidth>0&&sourceHeight>0
      ?SKRect.Create((float)(sourceX*picture.ScaleFactor),(float)(sourceY*picture.ScaleFactor),
        (float)(sourceWidth*picture.ScaleFactor),(float)(sourceHeight*picture.ScaleFactor))
      :new SKRect(0,0,bitmap.Width,bitmap.Height);
    // Only destWidth is tested: a negative width means the picture's logical Width and Height are
    // used.
    var destination=destWidth<0
      ?SKRect.Create((float)x,(float)y,(float)picture.Width,(float)picture.Height)
      :SKRect.Create((float)x,(float)y,(float)destWidth,(float)destHeight);
    using var paint=state.CreateFill();
    state.Canvas.DrawBitmap(bitmap,source,destination,paint);
  }

  /// <summary>
  /// Stops form a flat, even-length array of at least two entries. For example, [0, red, 1, blue]
  /// yields two stops. Each offset must be a finite number from 0 to 1.
  /// </summary>
  static IReadOnlyList<(float Offset,SKColor Colour)> GradientStops(Value stops)
  {
    var flat=stops.AsArray;
    if(flat.Count<2||flat.Count%2!=0)
      throw new RuntimeError("Gradient stops must be [offset, colour, ...] pairs.",
        SourceLocation.None,ErrorCategory.InvalidArgument);
    var result=new List<(float Offset,SKColor Colour)>(flat.Count/2);
    for(int i=0;i<flat.Count;i+=2)
    {
      var offset=flat[i].AsDouble;
      if(!double.IsFinite(offset)||offset<0||offset>1)
        throw new RuntimeError("Gradient stop offsets must be between 0 and 1.",
          SourceLocation.None,ErrorCategory.InvalidArgument);
      result.Add(((float)offset,ColourOf(flat[i+1])));
    }
    return result;
  }

  static SKColor ColourOf(Value value)=>new((uint)(value.AsColour&0xFFFFFFFFL));
  static SKRect SkiaRect(Value x,Value y,Value w,Value h)=>SKRect.Create((float)x.AsDouble,(float)y.AsDouble,(float)w.AsDouble,(float)h.AsDouble);

  static double[] FlatPoints(Value arrayValue)
  {
    var values=arrayValue.AsArray;
    var result=new double[values.Count];
    for(int i=0;i<values.Count;i++) result[i]=values[i].AsDouble;
    return result;
  }

  /// <summary>
  /// The range is inclusive at both ends: ValidateChoice(2,2,...) passes and
  /// ValidateChoice(3,2,...) throws InvalidArgument.
  /// </summary>
  static int ValidateChoice(long value,int maximum,string name)
  {
    if(value<0||value>maximum)
      throw new RuntimeError($"{name} must be between 0 and {maximum}.",SourceLocation.None,ErrorCategory.InvalidArgument);
    return (int)value;
  }



  void RegisterImportRuntime()
  {
    var picker=TypeSymbol.MobileDocumentPicker.Name;
    // The picker is registered as an abstract module, so its members are reached as shared methods
    // and properties.
    _vm.RegisterBuiltInClass(new TelsarenClass(picker,null){IsAbstract=true,IsModule=true});
    ImportMethod("ImportFile",MobileImportKind.File);
    ImportMethod("ImportFiles",MobileImportKind.Files);
    _vm.RegisterNativeSharedMethod(picker,"ImportFolder",0,(_,_)=>ImportFolderAsync(MobileImportKind.File));
    // Only an argument equal to ImportType.Files selects multi-file import. Any other number falls
    // back to single-file import, as the zero-argument overload does.
    _vm.RegisterNativeSharedMethod(picker,"ImportFolder",1,(_,args)=>ImportFolderAsync(args[0].AsInt==(long)ImportType.Files?MobileImportKind.Files:MobileImportKind.File));
    // The byte count is read from the runtime each time the property is read, so it is a live
    // value rather than a snapshot.
    _vm.RegisterNativeSharedProperty(picker,"ImportBytesCopied",(_,_)=>Value.Int(_runtime.BytesCopied));
  }
}
