/*
 * Runs the session's script events, reports unhandled exceptions to the application, creates
 * page-owned value bindings, checks restoration state, and registers the Graphics, GraphicsPath
 * and LineDash classes with the VM. Fire is the common path: it reads an event's handler array
 * from the source object, calls each handler in turn and awaits any Task result before calling the
 * next. Values crossing into native code are kept alive by NativeRoot handles that each method
 * disposes when it is done. Graphics instances are tied to a MobileGraphicsState through
 * _graphics, and paths to an SKPath through _graphicsPaths. Native drawing methods look their
 * state up there.
 */
using System.Text;
using System.Text.Json;
using Telsaren.Compiler;
using Telsaren.Runtime.UI;
using Telsaren.VM;
using SkiaSharp;

namespace Telsaren.StdLib.Mobile;

public sealed partial class MobileExecutionSession
{
    /// <summary>
    /// Returns true if any handler returned Bool True, either directly or as its completed task's
    /// result. For example, handlers returning False, True and Nothing give true. It returns false
    /// when the event field is missing or is not an array. A faulted or cancelled task result
    /// throws out of Fire, and the later handlers are not called.
    /// </summary>
    async Task<bool> Fire(Value source,string declaringType,string name,Value[]? args=null,Func<bool>? cancelled=null)
    {
        // While the session is closing, only the "Closing" event is still dispatched, so handlers
        // can run during shutdown.
        if(_ending||(_closing&&name!="Closing"))return false;
        bool handled=false;
        // Let the debugger drain pending host commands before handlers run.
        _vm.PumpDebuggerCommands();
        using var sourceRoot=Retain(source);
        // A null args becomes an empty array. Each argument is rooted so the values survive while
        // handlers run and while tasks are awaited.
        Value[] arguments=args??[];var argumentRoots=arguments.Select(Retain).ToArray();
        try
        {
            if(!source.AsObject.TryGetField(EventRuntimeNames.EventField(declaringType,name),out var handlersValue)||!handlersValue.IsArray)return false;
            // The handler array is copied before the loop, so handlers added or removed during
            // dispatch do not change this pass. Each handler is also rooted.
            var handlers=handlersValue.AsArray.ToArray();var handlerRoots=handlers.Select(Retain).ToArray();
            try
            {
                foreach(var handler in handlers)
                {
                    // The ending, closing and cancellation checks run again before every handler,
                    // so a handler that starts shutdown stops the handlers after it.
                    if(_ending||(_closing&&name!="Closing")||cancelled?.Invoke()==true)break;
                    var result=NativeEventInvocation.Invoke(_vm,source.AsObject,handler,arguments);
                    // A stop requested by a handler ends the session. It also unwinds through both
                    // finally blocks, which release the roots.
                    if(_vm.IsStopRequested){Stop();throw new OperationCanceledException();}
                    if(result.Type==TelsarenType.Task)
                    {
                        // Retain the task root across the await so it is
                        // not collected while we're waiting.
                        using(Retain(result)){
                            var completion=new TaskCompletionSource<Value>();
                            // Maps the script task's final state onto the .NET
                            // TaskCompletionSource: Faulted throws the task's error, Cancelled
                            // gives a cancelled task, and any other state gives the task's result.
                            result.AsTask.OnCompleted(task=>{if(task.State==TaskState.Faulted)completion.TrySetException(task.Error!);else if(task.State==TaskState.Cancelled)completion.TrySetCanceled();else completion.TrySetResult(task.Result);});
                            // Only a Bool True result sets handled. Other result types are ignored
                            // without an error.
                            var returned=await completion.Task;handled|=returned.Type==TelsarenType.Bool&&returned.AsBool;
                        }
                    }
                    else handled|=result.Type==TelsarenType.Bool&&result.AsBool;
                }
            }
            finally{foreach(var root in handlerRoots)root.Dispose();}
        }
        finally{foreach(var root in argumentRoots)root.Dispose();}
        return handled;
    }
    /// <summary>
    /// Any exception that is not a RuntimeError is wrapped as one with the same message and no
    /// location. The value is retained for the host while the Application's UnhandledException
    /// handlers run, and the finally block always releases it. Returns false when the session is
    /// ending, when there is no application object, or when dispatch itself throws.
    /// </summary>
    async Task<bool> HandleUnhandled(Exception exception)
    {
        if(_ending||!_app.IsObject)return false;var value=_vm.RetainUnhandledExceptionForHost(exception as RuntimeError??Error(exception.Message));
        try{return await Fire(_app,"Application","UnhandledException",[value]);}catch{return false;}finally{_vm.ReleaseValueFromNativeStorage(value);}
    }
    /// <summary>
    /// Retain gives a disposable root tied to this session. Error builds a RuntimeError with no
    /// source location.
    /// </summary>
    NativeRoot Retain(Value value)=>new(this,value);static RuntimeError Error(string message)=>new(message,SourceLocation.None);
    /// <summary>
    /// The top page of the selected navigation stack.
    /// </summary>
    PageState Current=>_stacks[_selected].Pages[^1];
    /// <summary>
    /// Must be called on the VM thread. The page is searched for across every stack, and a page id
    /// that matches more than one page also throws from SingleOrDefault. The binding's active check
    /// reads page.Active with a volatile read and also requires _inputAllowed.
    /// </summary>
    public MobileValueBinding<T> CreateValueBindingOnOwner<T>(Guid pageId,T initial,Action<MobileBindingToken,T,long> postNative,Action changed)
    {
        if(!_vm.IsOnVmThread)throw new InvalidOperationException("Bindings must be created by the VM owner.");
        var page=_stacks.SelectMany(stack=>stack.Pages).SingleOrDefault(candidate=>candidate.Id==pageId)??throw new InvalidOperationException("The page is not owned by this session.");
        var value=new MobileValueBinding<T>(++_nextBinding,initial,Queue,()=>_vm.IsOnVmThread,postNative,changed,()=>_inputAllowed&&Volatile.Read(ref page.Active));
        // The lease holds the binding's lifetime and its current, rebind, invalidate and dispose
        // callbacks. It is registered both on the page and in the session map under its lifetime
        // key.
        var lease=new BindingLease(value.Token.Lifetime,value.IsCurrent,value.Rebind,value.Invalidate,value.DisposeOnOwner);
        page.Bindings.Add(lease);
        _bindings[lease.Lifetime]=lease;
        return value;
    }
    /// <summary>
    /// The limit counts UTF-8 bytes, not characters: 6,000 three-byte characters make 18,000 bytes,
    /// which is over 16,384, so the state is rejected. A root that is not an object throws a
    /// RuntimeError that the JsonException catch does not handle, so its own message reaches the
    /// caller.
    /// </summary>
    internal static void ValidateRestorationState(string state){if(Encoding.UTF8.GetByteCount(state)>16*1024)throw Error("RestorationState exceeds 16 KiB.");try{using var document=JsonDocument.Parse(state,new JsonDocumentOptions{MaxDepth=32});if(document.RootElement.ValueKind!=JsonValueKind.Object)throw Error("RestorationState must be a JSON object.");}catch(JsonException){throw Error("RestorationState must be a valid JSON object with depth at most 32.");}}

    // ============= Graphics runtime registration =============

    void RegisterGraphicsRuntime()
    {
        // Graphics is marked abstract. Instances are made by the host through
        // CreateGraphicsForPicture.
        _vm.RegisterBuiltInClass(new TelsarenClass("Graphics",null){IsAbstract=true});
        _vm.RegisterBuiltInClass(new TelsarenClass("GraphicsPath",null));
        // LineDash is a module with nested enum variants exposed as
        // static properties: LineDash.Solid / .Dashed / .Dotted /
        // .DashDot. Values are Int singletons.
        _vm.RegisterBuiltInClass(new TelsarenClass("LineDash",null){IsAbstract=true,IsModule=true});
        // The presets map to 0 to 3, the same range the LineDash property setter passes to
        // ValidateChoice as upper bound 3.
        _vm.RegisterNativeSharedProperty("LineDash","Solid",new NativeFn((_,_)=>Value.Int(0)));
        _vm.RegisterNativeSharedProperty("LineDash","Dashed",new NativeFn((_,_)=>Value.Int(1)));
        _vm.RegisterNativeSharedProperty("LineDash","Dotted",new NativeFn((_,_)=>Value.Int(2)));
        _vm.RegisterNativeSharedProperty("LineDash","DashDot",new NativeFn((_,_)=>Value.Int(3)));
        // The groups register the properties, primitives, transforms, text, gradients and path
        // methods, in that order.
        RegisterGraphicsProperties();
        RegisterGraphicsPrimitives();
        RegisterGraphicsTransforms();
        RegisterGraphicsText();
        RegisterGraphicsGradients();
        RegisterGraphicsPathRuntime();
    }

    void RegisterGraphicsProperties()
    {
        // Only the low 32 bits of the colour value are kept and read as an SKColor in ARGB order.
        GraphicsProp("DrawingColour",state=>Value.Colour((uint)state.Colour),(state,value)=>state.Colour=new SKColor((uint)(value.AsColour&0xFFFFFFFFL)));
        GraphicsProp("PenSize",state=>Value.Dbl(state.PenSize),(state,value)=>state.PenSize=value.AsDouble);
        // Opacity is clamped into [0, 1]: 1.5 is stored as 1 and -0.2 as 0.
        GraphicsProp("Opacity",state=>Value.Dbl(state.Opacity),(state,value)=>state.Opacity=Math.Clamp(value.AsDouble,0,1));
        GraphicsProp("AntiAlias",state=>Value.Bool(state.AntiAlias),(state,value)=>state.AntiAlias=value.AsBool);
        GraphicsProp("LineCap",state=>Value.Int((long)state.LineCap),(state,value)=>state.LineCap=ValidateChoice(value.AsInt,2,"LineCap"));
        GraphicsProp("LineJoin",state=>Value.Int((long)state.LineJoin),(state,value)=>state.LineJoin=ValidateChoice(value.AsInt,2,"LineJoin"));
        GraphicsProp("FontName",state=>Value.Str(state.FontName),(state,value)=>state.FontName=value.AsString);
        // Font sizes below 1 are raised to 1, so 0.5 is stored as 1.
        GraphicsProp("FontSize",state=>Value.Dbl(state.FontSize),(state,value)=>state.FontSize=Math.Max(1,value.AsDouble));
        GraphicsProp("Bold",state=>Value.Bool(state.Bold),(state,value)=>state.Bold=value.AsBool);
        GraphicsProp("Italic",state=>Value.Bool(state.Italic),(state,value)=>state.Italic=value.AsBool);
        // Width and Height are registered with no setter. They read the picture's logical size.
        GraphicsProp("Width",state=>Value.Dbl(state.Picture.Width),null);
        GraphicsProp("Height",state=>Value.Dbl(state.Picture.Height),null);
        // A font is built from the current state for each read and disposed straight after.
        GraphicsProp("FontAscent",state=>{
            using var font=state.CreateFont();
            var metrics=font.Metrics;
            // SkiaSharp returns negative Ascent (distance above baseline);
            // negate to report a positive value.
            return Value.Dbl(-metrics.Ascent);
        },null);

        // Setting a preset clears DashPattern, so the preset is used in place of any pattern set
        // earlier through SetLineDash.
        GraphicsProp("LineDash",state=>Value.Int((long)state.LineDashPreset),(state,value)=>
        {
            state.LineDashPreset=ValidateChoice(value.AsInt,3,"LineDash");
            // A preset replaces any custom dash pattern.
            state.DashPattern=null;
        });
        GraphicsProp("LineDashOffset",state=>Value.Dbl(state.DashOffset),(state,value)=>state.DashOffset=value.AsDouble);
        GraphicsProp("TextAlignment",state=>Value.Int((long)state.TextAlignment),(state,value)=>state.TextAlignment=ValidateChoice(value.AsInt,2,"TextAlignment"));
        GraphicsProp("VerticalTextAlignment",state=>Value.Int((long)state.VerticalTextAlignment),(state,value)=>state.VerticalTextAlignment=ValidateChoice(value.AsInt,2,"VerticalTextAlignment"));
        GraphicsProp("Underline",state=>Value.Bool(state.Underline),(state,value)=>state.Underline=value.AsBool);
        GraphicsProp("Strikethrough",state=>Value.Bool(state.Strikethrough),(state,value)=>state.Strikethrough=value.AsBool);
        GraphicsProp("CharacterSpacing",state=>Value.Dbl(state.CharacterSpacing),(state,value)=>state.CharacterSpacing=value.AsDouble);

        GraphicsProp("ShadowColour",state=>Value.Colour((uint)state.ShadowColour),(state,value)=>state.ShadowColour=new SKColor((uint)(value.AsColour&0xFFFFFFFFL)));
        GraphicsProp("ShadowOffsetX",state=>Value.Dbl(state.ShadowOffsetX),(state,value)=>state.ShadowOffsetX=value.AsDouble);
        GraphicsProp("ShadowOffsetY",state=>Value.Dbl(state.ShadowOffsetY),(state,value)=>state.ShadowOffsetY=value.AsDouble);
        // A negative blur is stored as 0.
        GraphicsProp("ShadowBlur",state=>Value.Dbl(state.ShadowBlur),(state,value)=>state.ShadowBlur=Math.Max(0,value.AsDouble));

        // SetLineDash is registered directly as a one-argument native method, outside
        // GraphicsProp.
        _vm.RegisterNativeMethod("Graphics","SetLineDash",1,SetLineDash);
    }

    void RegisterGraphicsPrimitives()
    {
        // DrawLine(x1, y1, x2, y2); args[0] is the Graphics instance.
        GraphicsMethod("DrawLine",4,(state,args)=>MobileGraphicsPrimitives.DrawLine(state,args[1].AsDouble,args[2].AsDouble,args[3].AsDouble,args[4].AsDouble));

        // DrawRectangle / FillRectangle (X, Y, W, H) = args[1..4].
        GraphicsMethod("DrawRectangle",4,(state,args)=>MobileGraphicsPrimitives.DrawRectangle(state,GraphRect(args[1],args[2],args[3],args[4])));
        GraphicsMethod("FillRectangle",4,(state,args)=>MobileGraphicsPrimitives.FillRectangle(state,GraphRect(args[1],args[2],args[3],args[4])));

        // Rounded rect: (X, Y, W, H, Radius).
        GraphicsMethod("DrawRoundRectangle",5,(state,args)=>MobileGraphicsPrimitives.DrawRoundRect(state,GraphRect(args[1],args[2],args[3],args[4]),args[5].AsDouble));
        GraphicsMethod("FillRoundRectangle",5,(state,args)=>MobileGraphicsPrimitives.FillRoundRect(state,GraphRect(args[1],args[2],args[3],args[4]),args[5].AsDouble));

        // Ellipse/circle.
        GraphicsMethod("DrawOval",4,(state,args)=>MobileGraphicsPrimitives.DrawOval(state,GraphRect(args[1],args[2],args[3],args[4])));
        GraphicsMethod("FillOval",4,(state,args)=>MobileGraphicsPrimitives.FillOval(state,GraphRect(args[1],args[2],args[3],args[4])));
        GraphicsMethod("DrawCircle",3,(state,args)=>MobileGraphicsPrimitives.DrawCircle(state,args[1].AsDouble,args[2].AsDouble,args[3].AsDouble));
        GraphicsMethod("FillCircle",3,(state,args)=>MobileGraphicsPrimitives.FillCircle(state,args[1].AsDouble,args[2].AsDouble,args[3].AsDouble));

        // Arcs: (X, Y, W, H, Start, Sweep).
        GraphicsMethod("DrawArc",6,(state,args)=>MobileGraphicsPrimitives.DrawArc(state,GraphRect(args[1],args[2],args[3],args[4]),args[5].AsDouble,args[6].AsDouble));
        GraphicsMethod("FillArc",6,(state,args)=>MobileGraphicsPrimitives.FillArc(state,GraphRect(args[1],args[2],args[3],args[4]),args[5].AsDouble,args[6].AsDouble));

        // Polygons / paths.
        GraphicsMethod("DrawPolygon",1,(state,args)=>MobileGraphicsPrimitives.DrawPolygon(state,FlatPoints(args[1])));
        GraphicsMethod("FillPolygon",1,(state,args)=>MobileGraphicsPrimitives.FillPolygon(state,FlatPoints(args[1])));
        // If the argument is not a GraphicsPath with registered state, DrawPath draws nothing and
        // raises no error. FillPath, ClipToPath and Close behave the same way.
        GraphicsMethod("DrawPath",1,(state,args)=>{var path=GraphicsPathState(args[1]);if(path!=null)MobileGraphicsPrimitives.DrawPath(state,path);});
        GraphicsMethod("FillPath",1,(state,args)=>{var path=GraphicsPathState(args[1]);if(path!=null)MobileGraphicsPrimitives.FillPath(state,path);});

        // Clipping.
        GraphicsMethod("Clip",4,(state,args)=>state.Canvas.ClipRect(GraphRect(args[1],args[2],args[3],args[4])));
        GraphicsMethod("ClipToPath",1,(state,args)=>{var path=GraphicsPathState(args[1]);if(path!=null)state.Canvas.ClipPath(path);});

        // Clears.
        GraphicsMethod("ClearRectangle",4,(state,args)=>
        {
            // SKBlendMode.Clear punches a transparent hole at the target rect.
            using var paint=new SKPaint{BlendMode=SKBlendMode.Clear};
            state.Canvas.DrawRect(GraphRect(args[1],args[2],args[3],args[4]),paint);
        });
        GraphicsMethod("Clear",1,(state,args)=>
        {
            // Clear the whole image without changing the drawing colour.
            using var paint=state.CreateFill(new SKColor((uint)(args[1].AsColour&0xFFFFFFFFL)));
            // The rect is drawn through the canvas, so the current transform and clip also apply
            // to Clear.
            state.Canvas.DrawRect(SKRect.Create(0,0,(float)state.Picture.Width,(float)state.Picture.Height),paint);
        });

        // DrawPicture overloads. args[0] = this Graphics.
        GraphicsMethod("DrawPicture",3,(state,args)=>DrawPicturePrimitive(state,args[1],args[2].AsDouble,args[3].AsDouble,-1,-1,0,0,0,0));
        GraphicsMethod("DrawPicture",5,(state,args)=>DrawPicturePrimitive(state,args[1],args[2].AsDouble,args[3].AsDouble,args[4].AsDouble,args[5].AsDouble,0,0,0,0));
        GraphicsMethod("DrawPicture",7,(state,args)=>DrawPicturePrimitive(state,args[1],args[2].AsDouble,args[3].AsDouble,args[4].AsDouble,args[5].AsDouble,args[6].AsDouble,args[7].AsDouble,0,0));
        GraphicsMethod("DrawPicture",9,(state,args)=>DrawPicturePrimitive(state,args[1],args[2].AsDouble,args[3].AsDouble,args[4].AsDouble,args[5].AsDouble,args[6].AsDouble,args[7].AsDouble,args[8].AsDouble,args[9].AsDouble));
    }

    void RegisterGraphicsTransforms()
    {
        // Rotate is registered twice, with 1 and 3 arguments, and the VM picks the overload by
        // argument count.
        _vm.RegisterNativeMethod("Graphics","Translate",2,Translate);
        _vm.RegisterNativeMethod("Graphics","Rotate",1,Rotate);
        _vm.RegisterNativeMethod("Graphics","Rotate",3,RotateAbout);
        _vm.RegisterNativeMethod("Graphics","Scale",2,Scale);
        _vm.RegisterNativeMethod("Graphics","SaveState",0,SaveState);
        _vm.RegisterNativeMethod("Graphics","RestoreState",0,RestoreState);
    }

    void RegisterGraphicsText()
    {
        // The three DrawText overloads differ only in argument count: 3, 4 or 5.
        _vm.RegisterNativeMethod("Graphics","DrawText",3,DrawText);
        _vm.RegisterNativeMethod("Graphics","DrawText",4,DrawTextAt);
        _vm.RegisterNativeMethod("Graphics","DrawText",5,DrawTextBox);
        _vm.RegisterNativeMethod("Graphics","TextWidth",1,TextWidth);
        _vm.RegisterNativeMethod("Graphics","TextHeight",2,TextHeight);
    }

    void RegisterGraphicsGradients()
    {
        // The overloads are registered by argument count, so the order of these calls does not
        // matter for dispatch.
        _vm.RegisterNativeMethod("Graphics","FillLinearGradient",6,FillLinearGradient6);
        _vm.RegisterNativeMethod("Graphics","FillLinearGradient",7,FillLinearGradient7);
        _vm.RegisterNativeMethod("Graphics","FillLinearGradient",5,FillLinearGradient5);
        _vm.RegisterNativeMethod("Graphics","FillRadialGradient",5,FillRadialGradient5);
        _vm.RegisterNativeMethod("Graphics","FillRadialGradient",4,FillRadialGradient4);
    }

    void RegisterGraphicsPathRuntime()
    {
        _vm.RegisterNativeMethod("GraphicsPath","Constructor",0,ConstructGraphicsPath);
        _vm.RegisterNativeMethod("GraphicsPath","MoveToPoint",2,MoveToPoint);
        _vm.RegisterNativeMethod("GraphicsPath","AddLineToPoint",2,AddLineToPoint);
        // The five-argument AddArc forwards to the six-argument handler with false in place of the
        // last argument.
        _vm.RegisterNativeMethod("GraphicsPath","AddArc",5,(_,args)=>AddArc(args,false));
        _vm.RegisterNativeMethod("GraphicsPath","AddArc",6,AddArc);
        _vm.RegisterNativeMethod("GraphicsPath","AddCurveToPoint",6,AddCurveToPoint);
        _vm.RegisterNativeMethod("GraphicsPath","AddQuadraticCurveToPoint",4,AddQuadraticCurveToPoint);
        // Close returns Nothing, and does nothing at all when the receiver has no path state.
        _vm.RegisterNativeMethod("GraphicsPath","Close",0,(_,args)=>{GraphicsPathState(args[0])?.Close();return Value.NothingValue;});
        _vm.RegisterNativeMethod("GraphicsPath","Contains",2,PathContains);
    }

    /// <summary>
    /// Each picture gets at most one Graphics instance, and later calls return the cached one. Its
    /// canvas draws straight into the picture's raster bitmap. Setting HasGraphics records that a
    /// Graphics instance now exists for this picture.
    /// </summary>
    internal Value CreateGraphicsForPicture(MobilePictureState pictureState)
    {
        if(pictureState.GraphicsInstance is{} cached)return Value.Obj(cached);
        var graphics=_vm.CreateBuiltInInstanceForHost("Graphics");
        var instance=graphics.AsObject;
        var state=new MobileGraphicsState{Picture=pictureState,Canvas=new SKCanvas(pictureState.Raster.Bitmap)};
        _graphics.AddOrUpdate(instance,state);
        pictureState.GraphicsInstance=instance;
        pictureState.HasGraphics=true;
        return graphics;
    }

    MobileGraphicsState Graphics(TelsarenInstance instance)
    {
        // An instance that was not created through CreateGraphicsForPicture has no state, so every
        // Graphics method on it throws.
        if(!_graphics.TryGetValue(instance,out var state))throw new RuntimeError("Graphics has not been initialised.",SourceLocation.None);
        return state;
    }

    SKPath? GraphicsPathState(Value value)
    {
        // Returns null for non-objects and for objects that have no registered path.
        return value.IsObject&&_graphicsPaths.TryGetValue(value.AsObject,out var path)?path:null;
    }

    // ============= Picture / Graphics helpers =============

    // Shared draw entry for all DrawPicture overloads.
    void DrawPicturePrimitive(MobileGraphicsState state,Value pictureValue,double x,double y,double destWidth,double destHeight,double sourceX,double sourceY,double sourceWidth,double sourceHeight)
    {
        // Rasterise is called before Raster.Bitmap is read, so the bitmap used for drawing comes
        // after rasterisation.
        var picture=PictureState(pictureValue)??throw new RuntimeError("DrawPicture requires an initialised Picture.",SourceLocation.None);
        MobileSvgImages.Rasterise(picture);
        var bitmap=picture.Raster.Bitmap;
        // Source coordinates are in logical units and are multiplied by ScaleFactor to reach
        // bitmap pixels. With ScaleFactor 2, a source of (10, 10, 50, 50) becomes the pixel rect
        // (20, 20, 100, 100). If either source width or height is not positive, the whole bitmap
        // is used.
        var source=sourceWidth>0&&sourceHeight>0
            ?SKRect.Create((float)(sourceX*picture.ScaleFactor),(float)(sourceY*picture.ScaleFactor),(float)(sourceWidth*picture.ScaleFactor),(float)(sourceHeight*picture.ScaleFactor))
            :new SKRect(0,0,bitmap.Width,bitmap.Height);
        // Only destWidth is tested. When it is negative, the destination uses the picture's
        // logical Width and Height. A 100×50 picture with a 2× bitmap therefore still fills 100×50
        // units at (x, y).
        var destination=destWidth<0?SKRect.Create((float)x,(float)y,(float)picture.Width,(float)picture.Height):SKRect.Create((float)x,(float)y,(float)destWidth,(float)destHeight);
        using var paint=state.CreateFill(null);
        state.Canvas.DrawBitmap(bitmap,source,destination,paint);
    }
}
