/*
 * Navigation requests, page snapshots, restoration and the VM bindings for Picture, PopupMenu,
 * TreeView and TreeViewNode. Navigation first passes session-state checks under _observationGate,
 * then runs as posted VM work. Snapshot projects the page stacks with one pending change applied,
 * and Present sends that projection to the presentation surface. Once the surface reports a
 * commit, Present stores the projection in _committedSnapshot, which the internal
 * RequestNavigation reads later. Picture and tree node data live in side tables keyed by the VM
 * object (_pictures, _treeViewNodes), and node and icon values are kept alive through matched
 * retain and release calls on the VM.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Text;
using Avalonia.Platform.Storage;
using Telsaren.Mobile.Layout;
using Telsaren.Compiler;
using Telsaren.Runtime.UI;
using Telsaren.VM;
using Telsaren.VM.Hosting;
namespace Telsaren.StdLib.Mobile;
public sealed partial class MobileExecutionSession
{
	/// <summary>
	/// Builds an intent addressed to the top page of the selected stack in the last committed
	/// snapshot, so it answers false until a presentation has committed at least once.
	/// </summary>
	internal Task<bool> RequestNavigation(MobileNavigationKind kind,int tabIndex,MobileNavigationRoute route)
	{
		// Volatile.Read pairs with the Volatile.Write in Present's reply callback, which runs as
		// posted work and not on the caller's thread.
		var committed=Volatile.Read(ref _committedSnapshot);
		if(committed is null)return Task.FromResult(false);
		var top=committed.Stacks[committed.SelectedIndex].Pages[^1];
		return RequestNavigation(new MobileNavigationIntent(_presentation.Token,top.InstanceId,top.Generation,kind,tabIndex,route));
	}
	/// <summary>
	/// Returns false at once, without posting anything, when the session is ending, closing, busy,
	/// not interactive, or the intent carries a presentation token that is no longer current;
	/// programmatic routes are rejected with an exception.
	/// </summary>
	public Task<bool> RequestNavigation(MobileNavigationIntent intent)
	{
		if(intent.Route==MobileNavigationRoute.Programmatic)throw new ArgumentException("Telsaren programmatic navigation uses the VM binding.");
		lock(_observationGate)
			if(_ending||_closing||_busy||!_observed.Interactive||!_presentation.IsCurrent(intent.Presentation))return Task.FromResult(false);
		// RunContinuationsAsynchronously keeps callers awaiting this task from resuming inline on
		// whichever thread sets the result.
		var completion=new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
		// Stopping the session cancels the returned task; the registration is disposed from the
		// posted work once the task completes in any way.
		var cancellation=_stop.Token.Register(()=>completion.TrySetCanceled());
		Post(()=>
		{
			// The route task itself is discarded; callers see only completion.Task, which is
			// handed to ExecuteRouteAsync.
			_ = ExecuteRouteAsync(intent,completion);
			_ = completion.Task.ContinueWith(_=>cancellation.Dispose(),TaskScheduler.Default);
		},MobileVmWorkCategory.Activation);
		return completion.Task;
	}
	/// <summary>
	/// Raises a page navigation event with a host args object whose $source and $destination fields
	/// hold the page instances, and returns whether a handler asked to cancel.
	/// </summary>
	async Task<bool> NavigationEvent(PageState receiver,string name,MobileNavigationKind kind,PageState source,PageState destination)
	{
		var args=NewHostObject("MobileNavigationEventArgs");
		args.AsObject.Fields["$source"]=source.Instance;args.AsObject.Fields["$destination"]=destination.Instance;
		// Only the "Navigating" event gets writable args, so cancelling is possible only in that
		// event; _navigationArgs maps the VM args object to this native state.
		var state=new NavigationArgs(kind){Writable=name=="Navigating"};_navigationArgs.Add(args.AsObject,state);
		try{await Fire(Value.Obj(receiver.Instance),"MobilePage",name,new[]{args},()=>state.Cancel);}
		finally{state.Writable=false;}
		return state.Cancel;
	}
	/// <summary>
	/// Copies every stack's page list and applies the pending change to the copy of the selected
	/// stack only, so _stacks is never modified here. Example: stack [A,B,C] popped to A gives
	/// IndexOf 0 and RemoveRange(1,2), which leaves [A].
	/// </summary>
	MobileNavigationSnapshot Snapshot(MobileNavigationKind? kind=null,PageState? destination=null,int index=0)
	{
		// For a tab switch, index is the zero-based position of the target stack; every other kind
		// keeps the current _selected.
		int selected=kind==MobileNavigationKind.TabSwitch?index:_selected;
		var stacks=_stacks.Select((stack,position)=>
		{
			var pages=stack.Pages.ToList();
			if(position==selected&&destination!=null)
			{
				// A tab switch adds the destination only when the target stack is empty; if the
				// stack has pages, its top page stays as it is.
				if(kind==MobileNavigationKind.Push||(kind==MobileNavigationKind.TabSwitch&&pages.Count==0))pages.Add(destination);
				else if(kind==MobileNavigationKind.Replace){pages.RemoveAt(pages.Count-1);pages.Add(destination);}
				else if(kind is MobileNavigationKind.Pop or MobileNavigationKind.PopToRootOrTab)pages.RemoveRange(pages.IndexOf(destination)+1,pages.Count-pages.IndexOf(destination)-1);
			}
			// Tab icons are projected only when tabs exist, otherwise null.
			return new MobileStackSnapshot(stack.Definition.Id,stack.Definition.Header,pages.Select(page=>new MobilePageSnapshot(page.Id,page.SourceId,page.Header,page.Generation)).ToArray(),_tabs.IsNothing?null:TabIcon(stack.Definition.Icon));
		}).ToArray();
		// The flags say whether tabs exist and whether the root kind is anything other than Naked.
		return new MobileNavigationSnapshot(stacks,selected,!_tabs.IsNothing,_manifest.Root.Kind!=MobileRootKind.Naked);
	}
		/// <summary>
		/// Each call registers its completion in _presentationReplies. The reply path acts only if
		/// it can still remove that entry, so one completion is resolved at most once through that
		/// path.
		/// </summary>
		Task<bool> Present(MobileNavigationKind kind,MobileNavigationSnapshot? snapshot=null)
		{
			var token=_presentation.Token;
			if(!_presentation.IsCurrent(token))return Task.FromResult(false);
	var completion=new TaskCompletionSource<bool>();
	_presentationReplies.Add(completion);
	// With no snapshot given, the current stacks are projected unchanged.
	var projection=snapshot??Snapshot();
	EnsureControlBindings(projection);
		_presentation.Post(token,surface=>
		{
			// A surface that cannot present resolves the call to false, through the same Lifecycle
			// queue the normal reply uses.
			if(surface is not IMobileExecutionPresentation present)
			{
				Post(()=>
				{
					_presentationReplies.Remove(completion);
					completion.TrySetResult(false);
				},MobileVmWorkCategory.Lifecycle);
				return;
			}
			present.Present(projection,kind,(committed,error)=>Post(()=>
			{
				// A completion that is no longer registered has already been resolved or discarded
				// elsewhere, so a late reply is ignored.
				if(!_presentationReplies.Remove(completion))return;
				// An error faults the session only while the token is still current; an error for
				// a stale presentation falls through to the else branch and resolves to false.
				if(error!=null&&_presentation.IsCurrent(token))
				{
					completion.TrySetException(error);
					Fault(error.Message);
				}
				else
				{
					// The committed snapshot advances only when the surface reports a commit and
					// the token is still current. That stored projection is where the internal
					// RequestNavigation finds its top page.
					var current=_presentation.IsCurrent(token)&&committed;
					if(current)Volatile.Write(ref _committedSnapshot,projection);
					completion.TrySetResult(current);
				}
			},MobileVmWorkCategory.Lifecycle));
		});
		return completion.Task;
	}
	/// <summary>
	/// Validates the whole reconstruction before changing anything: the selected tab must exist,
	/// stack ids must be unique and known, and every page needs a restoration factory and valid
	/// state. A bad input therefore throws before _selected or any stack is touched.
	/// </summary>
	async Task ReconstructAsync(MobileReconstruction reconstruction)
	{
		var selected=_stacks.FindIndex(stack=>stack.Definition.Id==reconstruction.SelectedTabId);
		// Comparing the Distinct count with the total finds repeated ids; for example [a,a,b]
		// gives 2 against 3.
		if(selected<0||reconstruction.Stacks.Select(s=>s.StackId).Distinct().Count()!=reconstruction.Stacks.Count)throw Error("Invalid reconstruction topology.");
		foreach(var entry in reconstruction.Stacks)
		{
			if(!_stacks.Any(stack=>stack.Definition.Id==entry.StackId))throw Error("Unknown restoration stack.");
			foreach(var page in entry.Pages)
			{
				if(!_manifest.Pages.Any(source=>source.SourceId==page.SourceId&&source.RestorationFactoryMethod!=null))throw Error("No restoration factory exists for this page source.");
				ValidateRestorationState(page.State);
			}
		}
		_selected=selected;
		foreach(var entry in reconstruction.Stacks)
		{
			// Single cannot fail here, because the first pass already proved the id exists and
			// that ids are unique.
			var stack=_stacks.Single(s=>s.Definition.Id==entry.StackId);
			foreach(var saved in entry.Pages)
			{
				// Single throws if more than one manifest page shares this SourceId.
				var factory=_manifest.Pages.Single(source=>source.SourceId==saved.SourceId).RestorationFactoryMethod!;
				// Header and restoration state are set only after Open completes, and Restoring
				// fires last, so its handlers see the restored values.
				var page=CreatePage(factory);Own(page,stack);await Open(page);page.Header=saved.Header;page.RestorationState=saved.State;page.RestorationEnabled=true;
				await Fire(Value.Obj(page.Instance),"MobilePage","Restoring",new[]{Value.Str(saved.State)});
			}
		}
	}
	/// <summary>
	/// Registers the Picture class. The constructors, FromBytes and FromAsset decode raster or SVG
	/// data into a MobilePictureState stored against the VM object. Readers and writers of pixels
	/// rasterise vector pictures first.
	/// </summary>
	void RegisterPictureRuntime()
	{
		_vm.RegisterBuiltInClass(new TelsarenClass("Picture"));
		_vm.RegisterNativeMethod("Picture","Constructor",1,(_,a)=>{var path=ResolvePicturePath(a[0].AsString());return CreatePictureValue(MobilePictureCodec.Decode(File.ReadAllBytes(path),path));});
		_vm.RegisterNativeMethod("Picture","Constructor",2,(_,a)=>
		{
			var picture=CreatePictureValue(new MobilePictureState());
			return SetPictureViewport(picture,a[1]);
		});
		_vm.RegisterNativeMethod("Picture","Constructor",3,(_,a)=>
		{
			var picture=CreatePictureValue(new MobilePictureState());
			var withSize=SetPictureViewport(picture,a[1]);
			return SetPictureScaleFactor(withSize,a[2]);
		});
		_vm.RegisterNativeSharedMethod("Picture","FromAsset",1,(_,a)=>CreatePictureFromAsset(a[0].AsString(),1d));
		_vm.RegisterNativeSharedMethod("Picture","FromAsset",2,(_,a)=>CreatePictureFromAsset(a[0].AsString(),a[1].AsDouble()));
		_vm.RegisterNativeSharedMethod("Picture","FromBytes",1,(_,a)=>
		{
			// FromBytes accepts only a MemoryBlock and sniffs the bytes for SVG before trying the
			// raster decoder.
			if(!MemoryBlockMethods.IsMemoryBlock(a[0]))throw new RuntimeError("Picture.FromBytes requires a MemoryBlock.",Telsaren.Compiler.SourceLocation.None,ErrorCategory.Type);
			var bytes=MemoryBlockMethods.GetBytes(a[0]);
			return MobileSvgImages.IsSvgData(bytes)?CreatePictureValue(MobileSvgImages.LoadFromBytes(bytes)):CreatePictureValue(MobilePictureCodec.Decode(bytes,"the supplied bytes"));
		});
		_vm.RegisterNativeSharedMethod("Picture","FromSVG",1,(_,a)=>CreatePictureValue(MobileSvgImages.LoadFromFile(_host.Paths.Resolve(a[0]))));
		_vm.RegisterNativeSharedMethod("Picture","FromSymbol",2,(_,a)=>CreatePictureValue(SymbolState(a[0].AsInt(),a[1].AsInt(),SystemSymbolPictureSupport.DefaultPointSize)));
		_vm.RegisterNativeSharedMethod("Picture","FromSymbol",3,(_,a)=>CreatePictureValue(SymbolState(a[0].AsInt(),a[1].AsInt(),a[2].AsDouble())));
		_vm.RegisterNativeMethod("Picture","ToPNG",0,(_,a)=>MemoryBlockFromPicture(a[0],null));
		// JPEG export without an argument uses quality 90, while PNG export passes no quality at
		// all.
		_vm.RegisterNativeMethod("Picture","ToJPEG",0,(_,a)=>MemoryBlockFromPicture(a[0],90));
		_vm.RegisterNativeMethod("Picture","ToJPEG",1,(_,a)=>MemoryBlockFromPicture(a[0],a[1].AsInt()));
		// A Picture object with no stored state reports width and height 0, scale 1, HasAlpha true
		// and IsVector false.
		_vm.RegisterNativeProperty("Picture","Width",(_,a)=>Value.Dbl(PictureState(a[0])?.Width??0));
		_vm.RegisterNativeProperty("Picture","Height",(_,a)=>Value.Dbl(PictureState(a[0])?.Height??0));
		_vm.RegisterNativeProperty("Picture","ScaleFactor",(_,a)=>Value.Dbl(PictureState(a[0])?.ScaleFactor??1));
		_vm.RegisterNativeProperty("Picture","HasAlpha",(_,a)=>Value.Bool(PictureState(a[0])?.HasAlpha??true));
		_vm.RegisterNativeProperty("Picture","IsVector",(_,a)=>Value.Bool(PictureState(a[0])?.IsVector??false));
		_vm.RegisterNativeProperty("Picture","Graphics",(_,a)=>
		{
			var s=PictureState(a[0]);if(s==null)return Value.NothingValue;
			MobileSvgImages.Rasterise(s);
			// CopyOnWrite runs before a Graphics object is handed out for drawing, the same order
			// SetPixel follows before writing; Pixel only reads, so it skips this step.
			MobilePictureCodec.CopyOnWrite(s);
			return CreateGraphicsForPicture(s);
		});
		_vm.RegisterNativeMethod("Picture","Save",1,(_,a)=>SavePicture(a[0],a[1].AsString(),null));
		_vm.RegisterNativeMethod("Picture","Save",2,(_,a)=>SavePicture(a[0],a[1].AsString(),a[2].AsInt()));
		_vm.RegisterNativeMethod("Picture","Pixel",2,(_,a)=>
		{
			var s=PictureState(a[0]);if(s==null)throw new RuntimeError("Picture has not been initialised.");
			MobileSvgImages.Rasterise(s);
			return pixel(s,a[1].AsInt(),a[2].AsInt());
		});
		_vm.RegisterNativeMethod("Picture","SetPixel",3,(_,a)=>
		{
			var s=PictureState(a[0]);if(s==null)throw new RuntimeError("Picture has not been initialised.");
			MobileSvgImages.Rasterise(s);
			MobilePictureCodec.CopyOnWrite(s);
			return setPixel(s,a[1].AsInt(),a[2].AsInt(),a[3]);
		});
	}
	/// <summary>
	/// Relative paths resolve under the documents folder and fully qualified paths are used
	/// unchanged; for example "a.png" becomes Documents/a.png.
	/// </summary>
	string ResolvePicturePath(string path)=>Path.IsPathFullyQualified(path)?path:Path.Combine(_host.Paths.Documents,path);
	/// <summary>
	/// The asset variant is chosen by the requested scale. Raster variants keep the scale that was
	/// actually resolved, through FromVariant, while SVG data is loaded without any scale.
	/// </summary>
	Value CreatePictureFromAsset(string assetName,double requestedScale)
	{
		var resolved=MobileImageAssets.Resolve(_manifest,assetName,requestedScale);
		if(MobileSvgImages.IsSvgData(resolved.Data))return CreatePictureValue(MobileSvgImages.LoadFromBytes(resolved.Data));
		var raster=MobilePictureCodec.Decode(resolved.Data,resolved.ResourcePath);
		var state=MobilePictureCodec.FromVariant(raster,resolved.Scale);
		return CreatePictureValue(state);
	}
	/// <summary>
	/// Validates the point size, then narrows the symbol to an int and looks up its artwork. It
	/// builds SVG markup from the artwork path, colour and size, so the result is a vector picture.
	/// </summary>
	static MobilePictureState SymbolState(long symbol,long colour,double pointSize)
	{
		SystemSymbolPictureSupport.ValidatePointSize(pointSize);
		int narrowed=SystemSymbolPictureSupport.ValidateSymbol(symbol);
		if(!SystemSymbolArtwork.TryGetEntry(narrowed,out var art))
			throw new RuntimeError($"System symbol {narrowed} has no checked-in artwork.",Telsaren.Compiler.SourceLocation.None,ErrorCategory.Type);
		var svg=SystemSymbolPictureSupport.BuildSvgMarkup(art.SourceSize,art.PathData,colour,pointSize);
		return MobileSvgImages.LoadFromMarkup(svg);
	}
	/// <summary>
	/// The picture is rasterised before encoding, and the block owns the encoded bytes.
	/// </summary>
	Value MemoryBlockFromPicture(Value picture,int? quality)
	{
		var state=PictureState(picture);if(state==null)throw new RuntimeError("Picture has not been initialised.");
		MobileSvgImages.Rasterise(state);
		return MemoryBlockMethods.CreateInstance(_vm,MobilePictureCodec.Encode(state,quality,"an in-memory picture"),true,ownsBytes:true);
	}
	/// <summary>
	/// Failures from the read-only check or the file write are rethrown as RuntimeError naming the
	/// resolved path; errors from rasterising happen before the try and are not wrapped.
	/// </summary>
	Value SavePicture(Value picture,string path,int? quality)
	{
		var state=PictureState(picture);if(state==null)throw new RuntimeError("Picture has not been initialised.");
		MobileSvgImages.Rasterise(state);
		var resolved=ResolvePicturePath(path);
		try
		{
			MobilePersistence.RefuseReadOnlyDestination(_vm,resolved);
			File.WriteAllBytes(resolved,MobilePictureCodec.Encode(state,quality,resolved));
		}
		catch(Exception ex){throw new RuntimeError($"Could not save picture to '{resolved}': {ex.Message}");}
		return Value.NothingValue;
	}
	/// <summary>
	/// Each call makes a new VM Picture object and maps it to the given state; a repeated key would
	/// replace the stored state.
	/// </summary>
	internal Value CreatePictureValue(MobilePictureState state)
	{
		var value=_vm.CreateBuiltInInstanceForHost("Picture");
		_pictures.AddOrUpdate(value.AsObject,state);return value;
	}
	/// <summary>
	/// Returns null for non-objects and for objects that have no picture state.
	/// </summary>
	internal MobilePictureState? PictureState(Value value)=>value.IsObject&&_pictures.TryGetValue(value.AsObject,out var state)?state:null;
	/// <summary>
	/// Vector pictures go into the payload unrasterised. A picture that has had Graphics drawn into
	/// it is sent as a new state built around Bitmap.Copy() instead of the live state.
	/// </summary>
	internal MobileImagePayload? CreateImagePayload(Value value)
	{
		var state=PictureState(value);if(state==null)return null;
		if(state.Vector==null)MobileSvgImages.Rasterise(state);
		if(state.HasGraphics)
		{
			var advancedRaster=new MobilePictureState
			{
				Raster=new MobilePictureRaster(state.Raster!.Bitmap.Copy()),
				Width=state.Width,
				Height=state.Height,
				ScaleFactor=state.ScaleFactor,
				HasAlpha=state.HasAlpha
			};
			return new MobileImagePayload(advancedRaster);
		}
		return new MobileImagePayload(state);
	}
	/// <summary>
	/// Row indices exposed to scripts are one-based: SelectedRowIndex reports currentSelection+1,
	/// so no selection (-1) reads as 0. Setters and indexed methods map back through
	/// ResolvePublicIndex.
	/// </summary>
	void RegisterPopupMenuRuntime(TelsarenClass controlClass,Func<MobileLayoutControlType,Value,Value> construct,Func<MobileControlState,int> currentSelection,Action<MobileControlState,int> applySelection,Action<MobileControlState,int> applyRowsAndSelection)
	{
		var popupMenuClass=new TelsarenClass("PopupMenu");
		popupMenuClass.InheritFrom(controlClass);
		popupMenuClass.DeclareEvent("SelectionChanged");
				_vm.RegisterBuiltInClass(popupMenuClass);
				_vm.RegisterNativeMethod("PopupMenu","Constructor",0,(_,a)=>construct(MobileLayoutControlType.PopupMenu,Value.NothingValue));
				_vm.RegisterNativeProperty("PopupMenu","RowCount",(_,a)=>Value.Int(State(a[0]).Rows.Count));
				_vm.RegisterNativeProperty("PopupMenu","SelectedRowIndex",(_,a)=>Value.Int(currentSelection(State(a[0]))+1));
				_vm.RegisterNativePropertySetter("PopupMenu","SelectedRowIndex",(_,a)=>
				{
					var state=State(a[0]);
					var physical=MobilePopupMenuSupport.ResolvePublicIndex(a[1].AsInt(),state.Rows.Count);
					var previous=currentSelection(state);
					applySelection(state,physical);
					// SelectionChanged is posted only when the physical index actually changes.
					if(physical!=previous)PostControlEvent(state,"SelectionChanged");
					return a[1];
				});
				// A selection outside the row range reads as an empty string.
				_vm.RegisterNativeProperty("PopupMenu","SelectedRowText",(_,a)=>
				{var state=State(a[0]);var selected=currentSelection(state);return selected>=0&&selected<state.Rows.Count?Value.Str(state.Rows[selected].Text):Value.Str("");});
				// Adding rows passes the current index back unchanged; an insert before it
				// therefore leaves the same index pointing at a different row.
				_vm.RegisterNativeMethod("PopupMenu","AddRow",1,(_,a)=>{var state=State(a[0]);var selected=currentSelection(state);state.Rows.Add(MobilePopupMenuRow.Normal(a[1].AsString()));applyRowsAndSelection(state,selected);return Value.NothingValue;});
				_vm.RegisterNativeMethod("PopupMenu","AddSeparator",0,(_,a)=>{var state=State(a[0]);var selected=currentSelection(state);state.Rows.Add(MobilePopupMenuRow.Separator);applyRowsAndSelection(state,selected);return Value.NothingValue;});
				_vm.RegisterNativeMethod("PopupMenu","AddRowAt",2,(_,a)=>{var state=State(a[0]);var selected=currentSelection(state);state.Rows.Insert(MobilePopupMenuSupport.ResolveInsertionIndex(a[2].AsInt(),state.Rows.Count),MobilePopupMenuRow.Normal(a[1].AsString()));applyRowsAndSelection(state,selected);return Value.NothingValue;});
				// Removing a row above the selection shifts it down by one; for example, selected
				// 3 and removed 1 gives 2. Removing the selected row itself passes the same index
				// against the shorter list.
				_vm.RegisterNativeMethod("PopupMenu","RemoveRow",1,(_,a)=>{var state=State(a[0]);var selected=currentSelection(state);var index=MobilePopupMenuSupport.ResolvePublicIndex(a[1].AsInt(),state.Rows.Count);state.Rows.RemoveAt(index);applyRowsAndSelection(state,index<selected?selected-1:selected);return Value.NothingValue;});
				// -1 clears the selection together with the rows.
				_vm.RegisterNativeMethod("PopupMenu","RemoveAllRows",0,(_,a)=>{var state=State(a[0]);state.Rows.Clear();applyRowsAndSelection(state,-1);return Value.NothingValue;});
				_vm.RegisterNativeMethod("PopupMenu","RowTextAt",1,(_,a)=>{var state=State(a[0]);return Value.Str(state.Rows[MobilePopupMenuSupport.ResolvePublicIndex(a[1].AsInt(),state.Rows.Count)].Text);});
				_vm.RegisterNativeMethod("PopupMenu","RowTag",1,(_,a)=>{var state=State(a[0]);var row=state.Rows[MobilePopupMenuSupport.ResolvePublicIndex(a[1].AsInt(),state.Rows.Count)];return row.Tag??Value.NothingValue;});
				_vm.RegisterNativeMethod("PopupMenu","SetRowTag",2,(_,a)=>{var state=State(a[0]);var row=state.Rows[MobilePopupMenuSupport.ResolvePublicIndex(a[1].AsInt(),state.Rows.Count)];row.Tag=a[2].IsNothing?null:a[2];return Value.NothingValue;});
				_vm.RegisterNativeMethod("PopupMenu","RowEnabled",1,(_,a)=>{var state=State(a[0]);return Value.Bool(state.Rows[MobilePopupMenuSupport.ResolvePublicIndex(a[1].AsInt(),state.Rows.Count)].Enabled);});
				_vm.RegisterNativeMethod("PopupMenu","SetRowEnabled",2,(_,a)=>{var state=State(a[0]);var row=state.Rows[MobilePopupMenuSupport.ResolvePublicIndex(a[1].AsInt(),state.Rows.Count)];row.Enabled=a[2].AsBool();PostControl(state);return Value.NothingValue;});
				// The first row with matching text is selected; when no row matches, the selection
				// is left unchanged.
				_vm.RegisterNativeMethod("PopupMenu","SelectRowWithText",1,(_,a)=>{var state=State(a[0]);var text=a[1].AsString();for(var i=0;i<state.Rows.Count;i++)if(state.Rows[i].Text==text){var previous=currentSelection(state);applySelection(state,i);if(i!=previous)PostControlEvent(state,"SelectionChanged");break;}return Value.NothingValue;});
				// Untagged rows compare as Nothing, so searching for Nothing selects the first
				// untagged row.
				_vm.RegisterNativeMethod("PopupMenu","SelectRowWithTag",1,(_,a)=>{var state=State(a[0]);var tag=a[1];for(var i=0;i<state.Rows.Count;i++)if((state.Rows[i].Tag??Value.NothingValue).Equals(tag)){var previous=currentSelection(state);applySelection(state,i);if(i!=previous)PostControlEvent(state,"SelectionChanged");break;}return Value.NothingValue;});
	}
	/// <summary>
	/// Registers TreeViewNode and the TreeView node API. Node state is created on first
	/// construction and keyed by the VM object. Property edits repost the owning tree; structural
	/// edits reapply it and, where needed, the selection.
	/// </summary>
	void RegisterTreeViewRuntime()
	{
		_vm.RegisterBuiltInClass(new TelsarenClass("TreeViewNode"));
		// Constructor 1 applies Nothing as the icon, so the node still goes through the icon path
		// and its owning tree, if any, is reposted.
		_vm.RegisterNativeMethod("TreeViewNode","Constructor",1,(_,a)=>{var node=_treeViewNodes.GetValue(a[0].AsObject,owner=>new MobileTreeViewNodeState{Owner=owner});node.Text=a[1].AsString();ApplyNodeIcon(node,Value.NothingValue);return a[0];});
		_vm.RegisterNativeMethod("TreeViewNode","Constructor",2,(_,a)=>{var node=_treeViewNodes.GetValue(a[0].AsObject,owner=>new MobileTreeViewNodeState{Owner=owner});node.Text=a[1].AsString();ApplyNodeIcon(node,a[2]);return a[0];});
		_vm.RegisterNativeProperty("TreeViewNode","Text",(_,a)=>Value.Str(NodeState(a[0].AsObject).Text));
		_vm.RegisterNativePropertySetter("TreeViewNode","Text",(_,a)=>{var node=NodeState(a[0].AsObject);node.Text=a[1].AsString();var tree=node.OwningTree;if(tree!=null)PostTree(tree);return a[1];});
		_vm.RegisterNativeProperty("TreeViewNode","Icon",(_,a)=>NodeState(a[0].AsObject).Icon);
		_vm.RegisterNativePropertySetter("TreeViewNode","Icon",(_,a)=>{ApplyNodeIcon(NodeState(a[0].AsObject),a[1]);return a[1];});
		_vm.RegisterNativeProperty("TreeViewNode","Tag",(_,a)=>NodeState(a[0].AsObject).Tag);
		_vm.RegisterNativePropertySetter("TreeViewNode","Tag",(_,a)=>{NodeState(a[0].AsObject).Tag=a[1];return a[1];});
		_vm.RegisterNativeProperty("TreeViewNode","IsExpanded",(_,a)=>Value.Bool(NodeState(a[0].AsObject).IsExpanded));
		_vm.RegisterNativePropertySetter("TreeViewNode","IsExpanded",(_,a)=>{var node=NodeState(a[0].AsObject);node.IsExpanded=a[1].AsBool();var tree=node.OwningTree;if(tree!=null)PostTree(tree);return a[1];});
		_vm.RegisterNativeProperty("TreeViewNode","ChildCount",(_,a)=>Value.Int(NodeState(a[0].AsObject).Children.Count));
		_vm.RegisterNativeProperty("TreeViewNode","Parent",(_,a)=>{var parent=NodeState(a[0].AsObject).Parent;return parent==null?Value.NothingValue:Value.Obj(parent.Owner);});
		_vm.RegisterNativeProperty("TreeViewNode","Depth",(_,a)=>Value.Int(NodeDepth(NodeState(a[0].AsObject))));
		_vm.RegisterNativeMethod("TreeViewNode","AddNode",1,(_,a)=>{var parent=NodeState(a[0].AsObject);var child=InsertTreeNode(TreeOf(parent),parent,parent.Children.Count,a[1].AsString());return Value.Obj(child.Owner);});
		_vm.RegisterNativeMethod("TreeViewNode","AddNode",2,(_,a)=>{var parent=NodeState(a[0].AsObject);var child=InsertTreeNode(TreeOf(parent),parent,parent.Children.Count,a[1].AsString(),a[2]);return Value.Obj(child.Owner);});
		_vm.RegisterNativeMethod("TreeViewNode","InsertNode",2,(_,a)=>{var parent=NodeState(a[0].AsObject);var index=MobileTreeViewPolicy.ResolveCreationIndex(a[2].AsInt(),parent.Children.Count);var child=InsertTreeNode(TreeOf(parent),parent,index,a[1].AsString());return Value.Obj(child.Owner);});
		// An index outside the child range is ignored silently instead of raising an error. A
		// removed child is detached, dropped from the list and released from native storage before
		// the tree is reapplied.
		_vm.RegisterNativeMethod("TreeViewNode","RemoveNode",1,(_,a)=>{var parent=NodeState(a[0].AsObject);int index;try{index=MobileTreeViewPolicy.ResolveUserIndex(a[1].AsInt(),parent.Children.Count);}catch(InvalidOperationException){return Value.NothingValue;}var child=parent.Children[index];var tree=TreeOf(parent);DetachSubtree(child);parent.Children.RemoveAt(index);_vm.ReleaseValueFromNativeStorage(Value.Obj(child.Owner));if(tree!=null)ApplyTree(tree);return Value.NothingValue;});
		_vm.RegisterNativeMethod("TreeViewNode","RemoveAllNodes",0,(_,a)=>{var parent=NodeState(a[0].AsObject);foreach(var child in parent.Children.ToArray())_vm.ReleaseValueFromNativeStorage(Value.Obj(child.Owner));parent.Children.Clear();var tree=TreeOf(parent);if(tree!=null)ApplyTree(tree);return Value.NothingValue;});
		_vm.RegisterNativeMethod("TreeViewNode","ChildAt",1,(_,a)=>{var parent=NodeState(a[0].AsObject);var child=parent.Children[MobileTreeViewPolicy.ResolveUserIndex(a[1].AsInt(),parent.Children.Count)];return Value.Obj(child.Owner);});
		// Returns a one-based position, or 0 when the node is not a direct child.
		_vm.RegisterNativeMethod("TreeViewNode","IndexOf",1,(_,a)=>{var parent=NodeState(a[0].AsObject);var child=NodeState(a[1].AsObject);var index=parent.Children.IndexOf(child);return Value.Int(index<0?0:index+1);});
		_vm.RegisterNativeProperty("TreeView","SelectedNode",(_,a)=>SelectedNodeValue(State(a[0])));
		// Nothing clears the selection; any other value must be a live node whose OwningTree is
		// this tree.
		_vm.RegisterNativePropertySetter("TreeView","SelectedNode",(_,a)=>{
			var tree=State(a[0]);
			var value=a[1];
			if(value.IsNothing)
				ApplyTreeAndSelection(tree,null);
			else
			{
				if(!value.IsObject||!_treeViewNodes.TryGetValue(value.AsObject,out var selected)||selected.OwningTree!=tree)
					throw Error("TreeView.SelectedNode requires a node owned by the same TreeView.");
				ApplyTreeAndSelection(tree,selected.Id);
			}
			return value;
		});
		_vm.RegisterNativeProperty("TreeView","RootNodeCount",(_,a)=>Value.Int(State(a[0]).TreeRoots.Count));
		_vm.RegisterNativeMethod("TreeView","AddNode",1,(_,a)=>{var tree=State(a[0]);var node=InsertTreeNode(tree,null,tree.TreeRoots.Count,a[1].AsString());return Value.Obj(node.Owner);});
		_vm.RegisterNativeMethod("TreeView","AddNode",2,(_,a)=>{var tree=State(a[0]);var node=InsertTreeNode(tree,null,tree.TreeRoots.Count,a[1].AsString(),a[2]);return Value.Obj(node.Owner);});
		_vm.RegisterNativeMethod("TreeView","InsertNode",2,(_,a)=>{var tree=State(a[0]);var node=InsertTreeNode(tree,null,MobileTreeViewPolicy.ResolveCreationIndex(a[2].AsInt(),tree.TreeRoots.Count),a[1].AsString());return Value.Obj(node.Owner);});
		_vm.RegisterNativeMethod("TreeView","RemoveNode",1,(_,a)=>{
			var tree=State(a[0]);
			int index;
			try{index=MobileTreeViewPolicy.ResolveUserIndex(a[1].AsInt(),tree.TreeRoots.Count);}
			catch(InvalidOperationException){return Value.NothingValue;}
			var removed=tree.TreeRoots[index];
			// Checks whether the selection lies anywhere in the removed subtree, so removing it
			// also clears the selection instead of leaving a dangling id.
			var removedSelected=tree.SelectedTreeNodeId==removed.Id||TreeContains(removed,tree.SelectedTreeNodeId);
			DetachSubtree(removed);tree.TreeRoots.RemoveAt(index);_vm.ReleaseValueFromNativeStorage(Value.Obj(removed.Owner));
			if(removedSelected)ApplyTreeAndSelection(tree,null);else ApplyTree(tree);
			return Value.NothingValue;
		});
		// Every root is detached and released before the list is cleared, and the selection is
		// always cleared.
		_vm.RegisterNativeMethod("TreeView","RemoveAllNodes",0,(_,a)=>{var tree=State(a[0]);foreach(var root in tree.TreeRoots.ToArray()){DetachSubtree(root);_vm.ReleaseValueFromNativeStorage(Value.Obj(root.Owner));}tree.TreeRoots.Clear();ApplyTreeAndSelection(tree,null);return Value.NothingValue;});
		_vm.RegisterNativeMethod("TreeView","RootNodeAt",1,(_,a)=>{var tree=State(a[0]);return Value.Obj(tree.TreeRoots[MobileTreeViewPolicy.ResolveUserIndex(a[1].AsInt(),tree.TreeRoots.Count)].Owner);});
		_vm.RegisterNativeMethod("TreeView","ExpandAll",0,(_,a)=>{SetExpandedRecursive(State(a[0]),true);return Value.NothingValue;});
		_vm.RegisterNativeMethod("TreeView","CollapseAll",0,(_,a)=>{SetExpandedRecursive(State(a[0]),false);return Value.NothingValue;});
		_vm.RegisterNativeMethod("TreeView","DeselectAll",0,(_,a)=>{var tree=State(a[0]);ApplyTreeAndSelection(tree,null);return Value.NothingValue;});
	}
	MobileTreeViewNodeState NodeState(TelsarenInstance instance)
	{
		if(!_treeViewNodes.TryGetValue(instance,out var node))throw Error("A live TreeViewNode is required.");
		return node;
	}
	/// <summary>
	/// Counts ancestors, so a root has depth 0 and a child of a root has depth 1.
	/// </summary>
	static int NodeDepth(MobileTreeViewNodeState node)
	{int depth=0;for(var parent=node.Parent;parent!=null;parent=parent.Parent)depth++;return depth;}
	/// <summary>
	/// Walks up to the root and returns its OwningTree; a node under no tree yields null.
	/// </summary>
	static MobileControlState? TreeOf(MobileTreeViewNodeState node)
	{var root=node;while(root.Parent!=null)root=root.Parent;return root.OwningTree;}
	/// <summary>
	/// Creates the node through the VM so that TreeViewNode Constructor 1 runs and its native state
	/// exists before NodeState looks it up.
	/// </summary>
	MobileTreeViewNodeState CreateNode(string text)
	{_vm.TryGetGlobal("TreeViewNode",out var type);var node=_vm.CreateInstanceFromNative(type.AsClass,new[]{Value.Str(text)});return NodeState(node.AsObject);}
	/// <summary>
	/// A null parent inserts among the tree's roots, so tree must be non-null in that case. The
	/// retain here is matched by the release in the remove paths.
	/// </summary>
	MobileTreeViewNodeState InsertTreeNode(MobileControlState? tree,MobileTreeViewNodeState? parent,int index,string text,Value? icon=null)
	{
		var node=CreateNode(text);var siblings=parent?.Children??tree!.TreeRoots;siblings.Insert(index,node);
		node.Parent=parent;node.OwningTree=tree;_vm.RetainValueForNativeStorage(Value.Obj(node.Owner));
		if(icon.HasValue)ApplyNodeIcon(node,icon.Value);
		if(tree!=null)PostTree(tree);
		return node;
	}
	/// <summary>
	/// Accepts only Nothing or an object whose class is assignable to Picture. When the value
	/// changes, the old icon is released, the new one retained and its image payload built at
	/// assignment time. The owning tree is reposted even when the icon is unchanged.
	/// </summary>
	void ApplyNodeIcon(MobileTreeViewNodeState node,Value value)
	{
		if(!value.IsNothing&&(!value.IsObject||!_vm.IsRuntimeTypeAssignableTo(((TelsarenObject)value.AsObject).Class.Name,"Picture")))
			throw Error("Icon requires a Picture or Nothing.");
		if(!node.Icon.Equals(value))
		{
			if(!node.Icon.IsNothing)_vm.ReleaseValueFromNativeStorage(node.Icon);
			node.Icon=value;
			node.IconPayload=value.IsNothing?null:CreateImagePayload(value);
			if(!value.IsNothing)_vm.RetainValueForNativeStorage(value);
		}
		var tree=node.OwningTree;if(tree!=null)PostTree(tree);
	}
}
