/*
 * Registers native properties and methods for the Graphics, ListBox and MarkdownViewer types on
 * the session's VM. Each registration resolves the receiver's state from the first argument and
 * applies a getter, setter or update. The ListBox and MarkdownViewer writers then post the changed
 * control state. Static helpers validate picture sizes, check list row indexes, and search or
 * expand tree nodes. Private nested types track pages, navigation stacks, binding leases and VM
 * values retained for native storage, and route posted callbacks onto the session.
 */
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Input;
using Telsaren.Compiler;
using Telsaren.Mobile.Layout;
using Telsaren.VM;

namespace Telsaren.StdLib.Mobile;

using VM = Telsaren.VM.VM;

/// <summary>The single-owner lifecycle, navigation, checkpointing, and native-future boundary for a
/// running Mobile Telsaren program.</summary>
public sealed partial class MobileExecutionSession
{
    /// <summary>
    /// Without a setter the property is read-only. The setter changes the state of the Graphics it
    /// is called on and returns the assigned value.
    /// </summary>
    private void GraphicsProp(string name,Func<MobileGraphicsState,Value> get,Action<MobileGraphicsState,Value>? set=null)
    {_vm.RegisterNativeProperty("Graphics",name,(_,a)=>get(Graphics(a[0])));
    // The setter returns a[1], the assigned value, so a script assignment evaluates to what it
    // stored.
    if(set!=null)_vm.RegisterNativePropertySetter("Graphics",name,(_,a)=>{var s=Graphics(a[0]);set(s,a[1]);return a[1];});}
    /// <summary>
    /// a[0] is the receiver and the whole array is passed to draw, so drawing arguments start at
    /// a[1]; the method always returns nothing.
    /// </summary>
    private void GraphicsMethod(string name,int arity,Action<MobileGraphicsState,Value[]> draw)
    {_vm.RegisterNativeMethod("Graphics",name,arity,(_,a)=>{draw(Graphics(a[0]),a);return Value.NothingValue;});}
    /// <summary>
    /// Each value is narrowed to float and passed as x, y, width, height; for example (10, 20, 30,
    /// 40) gives left 10, top 20, right 40, bottom 60.
    /// </summary>
    internal static SkiaSharp.SKRect GraphRect(Value x,Value y,Value w,Value h)=>SkiaSharp.SKRect.Create((float)x.AsDouble,(float)y.AsDouble,(float)w.AsDouble,(float)h.AsDouble);
    /// <summary>
    /// Adds a swipe action (row, title, tag, destructive) on the row's leading or trailing edge. An
    /// out-of-range row leaves the actions untouched and returns nothing. Otherwise the receiver is
    /// returned for chaining.
    /// </summary>
    private void RegisterActionMethod(string name,bool leading)
    {_vm.RegisterNativeMethod("ListBox",name,4,(_,a)=>{var s=State(a[0]);var index=Index(s,a[1]);if(index<0)return Value.NothingValue;var action=new MobileListRowActionSnapshot(Guid.NewGuid(),a[2].AsString,a[3].IsNothing?null:a[3].ToString(),a[4].IsTruthy);var rows=RowDetails(s);rows[index]=leading?rows[index] with{LeadingActions=[..rows[index].LeadingActions??[],action]}:rows[index] with{TrailingActions=[..rows[index].TrailingActions??[],action]};s.ListRowDetails=rows;PostControlState(s);return a[0];});}
    /// <summary>
    /// The getter takes one argument and the setter two, and both find the row through ListRowIndex
    /// with a[1].AsInt rather than through Index.
    /// </summary>
    private void RegisterAccessor(string getter,string setter,Func<MobileListRowSnapshot,Value> read,Func<MobileListRowSnapshot,Value,MobileListRowSnapshot> write)
    {_vm.RegisterNativeMethod("ListBox",getter,1,(_,a)=>read(RowDetails(State(a[0]))[ListRowIndex(State(a[0]),a[1].AsInt)]));
    // The edited row is written into the list from RowDetails, the list is reassigned to
    // ListRowDetails and the state is posted; the setter returns nothing.
    _vm.RegisterNativeMethod("ListBox",setter,2,(_,a)=>{var s=State(a[0]);var index=ListRowIndex(s,a[1].AsInt);var rows=RowDetails(s);rows[index]=write(rows[index],a[2]);s.ListRowDetails=rows;PostControlState(s);return Value.NothingValue;});}
    /// <summary>
    /// Bumping ScrollRevision makes each call a new scroll request even when ScrollToEnd is
    /// unchanged; revision 4 becomes 5.
    /// </summary>
    internal static MobileMarkdownContent Reset(MobileMarkdownContent content,bool toEnd=false)=>content with { ScrollRevision=content.ScrollRevision+1, ScrollToEnd=toEnd };
    /// <summary>
    /// The setter replaces the whole Markdown record with set's result, posts the state and returns
    /// the assigned value.
    /// </summary>
    private void Property(string name,Func<MobileMarkdownContent,Value> get,Func<MobileMarkdownContent,Value,MobileMarkdownContent> set)
    {_vm.RegisterNativeProperty(MarkdownViewerType,name,(_,args)=>get(State(args[0]).Markdown));
    _vm.RegisterNativePropertySetter(MarkdownViewerType,name,(_,args)=>{var s=State(args[0]);s.Markdown=set(s.Markdown,args[1]);PostControlState(s);return args[1];});}
    /// <summary>
    /// The same conversion of the current Markdown.Text is exposed both as a property and as a
    /// zero-argument method, recomputed on each call.
    /// </summary>
    private void NullaryFunction(string property,string method,Func<string,string> convert)
    {_vm.RegisterNativeProperty(MarkdownViewerType,property,(_,args)=>Value.Str(convert(State(args[0]).Markdown.Text)));
    _vm.RegisterNativeMethod(MarkdownViewerType,method,0,(_,args)=>Value.Str(convert(State(args[0]).Markdown.Text)));}
    private void Method(string method,Func<MobileMarkdownContent,MobileMarkdownContent> update)=>_vm.RegisterNativeMethod(MarkdownViewerType,method,0,(_,args)=>{var s=State(args[0]);s.Markdown=update(s.Markdown);PostControlState(s);return Value.NothingValue;});
    /// <summary>
    /// Non-finite or non-positive sizes are rejected first; only then is each side multiplied by
    /// scale and compared with MaximumPixelDimension, so width 2000 at scale 3 is checked as 6000.
    /// </summary>
    internal static void ValidateImageSize(double width,double height,double scale){if(!double.IsFinite(width)||!double.IsFinite(height)||width<=0||height<=0)throw new RuntimeError("Picture width and height must be greater than zero.",SourceLocation.None,ErrorCategory.ArgumentCount);if(width*scale>MobilePictureLimits.MaximumPixelDimension||height*scale>MobilePictureLimits.MaximumPixelDimension)throw new RuntimeError("The blank picture exceeds the Mobile image limit of 4096 × 4096 pixels (≈64 MiB RGBA).",SourceLocation.None,ErrorCategory.ArgumentCount);}
    /// <summary>
    /// Returns -1 for a negative index, one at or above int.MaxValue, or one at or past
    /// ListRows.Count; with three rows, 2 stays 2 and 3 gives -1.
    /// </summary>
    internal static int Index(MobileControlState state,Value index)=>index.AsInt is >=0 and < int.MaxValue&&index.AsInt<state.ListRows.Count?(int)index.AsInt:-1;
    /// <summary>
    /// The index must already be valid; a row counts only when it is enabled and is not a
    /// separator.
    /// </summary>
    internal static bool Enabled(MobileControlState state,int index)=>state.ListRowDetails[index] is { Enabled:true, IsSeparator:false };
    /// <summary>
    /// Release and ReleaseTree both forward to ReleaseNode with the same arguments.
    /// </summary>
    private void Release(VM finalizerVm,TelsarenInstance finalized)=>ReleaseNode(finalizerVm,finalized);
    private void ReleaseTree(VM finalizerVm,TelsarenInstance finalized)=>ReleaseNode(finalizerVm,finalized);

    /// <summary>
    /// Depth-first search over descendants only: the starting node's own id is never compared, and
    /// the first match or null is returned.
    /// </summary>
    internal static MobileTreeViewNodeState? TreeFind(MobileTreeViewNodeState node,Guid id)
    {foreach(var child in node.Children){if(child.NodeId==id)return child;var found=TreeFind(child,id);if(found!=null)return found;}return null;}

    /// <summary>
    /// Every node in the subtree is set to c.expanded, but only nodes that actually changed and
    /// have children are added to c.changed.
    /// </summary>
    private static void AssignTreeExpansion(List<MobileTreeViewNodeState> nodes,ref(bool expanded,List<MobileTreeViewNodeState> changed) c)
    {foreach(var node in nodes){if(node.IsExpanded!=c.expanded){node.IsExpanded=c.expanded;if(node.Children.Count>0)c.changed.Add(node);}AssignTreeExpansion(node.Children,ref c);}}

    private sealed partial class PageState(TelsarenInstance instance, Guid? sourceId)
    {
        /// <summary>
        /// Id is new for every page state, while SourceId comes from the constructor.
        /// </summary>
        public readonly TelsarenInstance Instance=instance; public readonly Guid Id=Guid.NewGuid(); public readonly Guid? SourceId=sourceId;
        public string Header=""; public string RestorationState="{}"; public bool RestorationEnabled; public bool Opened; public bool Active;
        public bool ToolbarActionsVisible=true; public bool PullToRefreshEnabled; public bool RefreshInProgress; public MobilePageTitleStyle TitleStyle;
        public MobileToolbarPlacement ToolbarPlacement; public IReadOnlyList<MobileToolbarAction> ToolbarActions=Array.Empty<MobileToolbarAction>();
        /// <summary>
        /// Toolbar action names are disabled case-insensitively; Generation starts at 1.
        /// </summary>
        public readonly HashSet<string> DisabledToolbarActions=new(StringComparer.OrdinalIgnoreCase); public long Generation=1,InputLifetime; public StackState? Stack;
        public readonly List<BindingLease> Bindings = [];}
    /// <summary>
    /// Pairs a lease's lifetime number with callbacks to test a token and to rebind, invalidate or
    /// dispose the binding.
    /// </summary>
    private sealed record BindingLease(long Lifetime,Func<MobileBindingToken,bool> Current,Action Rebind,Action Invalidate,Action Dispose);
    private sealed class StackState(MobileNavigationProjection definition, Value navigator)
    {public readonly MobileNavigationProjection Definition=definition; public readonly Value Navigator=navigator; public readonly List<PageState> Pages=[];}
    /// <summary>
    /// Construction retains the value in the VM and adds the root to _roots; Dispose releases it
    /// only if removal succeeds, so a second Dispose does nothing.
    /// </summary>
    private sealed class NativeRoot:IDisposable
    {private readonly MobileExecutionSession _session;private readonly Value _value;
    public NativeRoot(MobileExecutionSession session,Value value){_session=session;_value=value;session._vm.RetainValueForNativeStorage(value);session._roots.Add(this);}
    public void Dispose(){if(_session._roots.Remove(this))_session._vm.ReleaseValueFromNativeStorage(_value);}}
    /// <summary>
    /// Posted callbacks are queued on the session as Lifecycle work, and synchronous Send always
    /// throws.
    /// </summary>
    private sealed class OwnerContext:SynchronizationContext
    {private MobileExecutionSession? _session; public OwnerContext(MobileExecutionSession session)=>_session=session;
        public override void Post(SendOrPostCallback callback,object? state)=>_session!.Post(()=>callback(state),MobileVmWorkCategory.Lifecycle);
        public override void Send(SendOrPostCallback callback,object? state)=>throw new InvalidOperationException("Synchronous VM dispatch is forbidden.");
    }
    /// <summary>
    /// Kind is fixed when created, while Writable and Cancel are flags that can be changed
    /// afterward.
    /// </summary>
    private sealed class NavigationArgs(MobileNavigationKind kind){public readonly MobileNavigationKind Kind=kind;public bool Writable;public bool Cancel;}
}
