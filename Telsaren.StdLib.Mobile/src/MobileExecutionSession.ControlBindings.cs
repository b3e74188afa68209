/*
 * Connects the live control objects of the running program to the native views of mobile pages and
 * carries user input back to them. EnsureControlBindings walks the pages in a navigation snapshot.
 * It matches each page's compiled controls to program objects, keeps those objects alive and posts
 * view bindings to the presentation surface. ReleaseControlBindings undoes all of this for a page.
 * Native reports of text, check, slider, date and similar changes are dropped unless the page
 * input token is present, input is allowed and the debugger is not suppressing it; accepted
 * reports go to per-control value bindings, whose owner writes post snapshots back and whose
 * changes fire control events. Shared state is kept in _controls, _controlsByPage, _controlRoots
 * and _controlBindingPresents, all keyed by page instance id except _controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Telsaren.Mobile.Layout;
using Telsaren.VM;
namespace Telsaren.StdLib.Mobile;

public sealed partial class MobileExecutionSession
{
    /// <summary>
    /// Maps a program value to its tracked control state and throws unless the value is an object
    /// registered in _controls.
    /// </summary>
    private MobileControlState State(Value value)
    {
        if(!value.IsObject||!_controls.TryGetValue(value.AsObject,out var c))throw Error("A live Mobile control is required.");
        return c;
    }
    /// <summary>
    /// The count argument is ignored and instances that are not tracked are skipped. Only a Label's
    /// Tapped or LongPressed field, or a Canvas's TouchPressed, TouchMoved or TouchReleased field,
    /// causes a repost; field names are compared without regard to case.
    /// </summary>
    private void OnNativeEventHandlersChanged(TelsarenInstance instance,string field,int count)
    {
        if(!_controls.TryGetValue(instance,out var c))return;
        if(c.Type==MobileLayoutControlType.Label&&(field.Equals(EventRuntimeNames.EventField("Label","Tapped"),StringComparison.OrdinalIgnoreCase)||field.Equals(EventRuntimeNames.EventField("Label","LongPressed"),StringComparison.OrdinalIgnoreCase)))PostControlState(c);
        else if(c.Type==MobileLayoutControlType.Canvas&&(field.Equals(EventRuntimeNames.EventField("Canvas","TouchPressed"),StringComparison.OrdinalIgnoreCase)||field.Equals(EventRuntimeNames.EventField("Canvas","TouchMoved"),StringComparison.OrdinalIgnoreCase)||field.Equals(EventRuntimeNames.EventField("Canvas","TouchReleased"),StringComparison.OrdinalIgnoreCase)))PostControlState(c);
    }
    private void PostControlState(MobileControlState state)
    {
        // PageId stays empty until TryAssociateForPresentation attaches the control to a page, so
        // a control that is not on a page posts nothing.
        if(state.PageId==Guid.Empty)return;
        // Rows added without details get theirs here, so every posted row has a stable id.
        if(state.ListRowDetails.Count!=state.ListRows.Count)state.ListRowDetails=RowDetails(state);
        // The snapshot is taken here and captured by the closure, so later changes to the state do
        // not alter what is posted.
        var value=state.Snapshot();
        // For lists and popup menus with a selection binding, the binding's Value overrides the
        // index in the snapshot.
        if((state.Type==MobileLayoutControlType.ListBox||state.Type==MobileLayoutControlType.PopupMenu)&&state.SelectionBinding is{} s)
            value=value with{ListSelectedIndex=s.Value};
        // The work is posted against the current presentation token, and the callback does nothing
        // unless the surface implements IMobileExecutionPresentation.
        _presentation.Post(_presentation.Token,surface => { if(surface is IMobileExecutionPresentation p) p.ApplyControlState(value); });
    }
    private void FocusControlFromVm(MobileControlState state,bool focus)
    {
        // Page and control ids are copied into locals so the posted closure uses the values from
        // the time of the call.
        if(state.PageId==Guid.Empty)return;
        var pageId=state.PageId;
        var controlId=state.InstanceId;
        _presentation.Post(_presentation.Token,surface=>{if(surface is IMobileExecutionPresentation native)native.FocusControl(pageId,controlId,focus);});
    }
    private void EnsureControlBindings(MobileNavigationSnapshot snapshot)
    {
        // The generation is read once, so every page presented in this pass records the same
        // value.
        var presentationGeneration=_presentation.Token.Generation;
        foreach(var page in snapshot.Stacks.SelectMany(stack=>stack.Pages))
        {
            if(!_controlsByPage.TryGetValue(page.InstanceId,out var associated))
            {
                // A page that cannot be associated records nothing, so it is attempted again on
                // the next call.
                if(!TryAssociateForPresentation(page,out associated,out var layout))continue;
                _controlsByPage[page.InstanceId]=associated;
                // Each control instance is retained, and the handles are disposed in
                // ReleaseControlBindings; the dictionary of states alone does not keep the
                // instances alive.
                _controlRoots[page.InstanceId]=associated.Values.Select(control=>Retain(Value.Obj(control.Instance))).ToList();
                PresentControlViews(page.InstanceId,layout,associated,presentationGeneration);
            }
            else if(_controlBindingPresents.GetValueOrDefault(page.InstanceId)!=presentationGeneration)
            {
                // The manifest entry is looked up by the snapshot's SourceId. When no entry with
                // controls is found, the recorded generation stays old and the lookup runs again
                // on every call.
                var entry=_manifest.Pages.FirstOrDefault(entry=>entry.SourceId==page.SourceId&&entry.Controls.Count>0);
                if(entry is null)continue;
                PresentControlViews(page.InstanceId,entry.Layout,associated,presentationGeneration);
            }
        }
    }

    /// <summary>
    /// Succeeds only when the page state has a SourceId, its manifest entry has at least one
    /// control, every control type is in the supported list, and every member field holds a tracked
    /// control of the same type name.
    /// </summary>
    private bool TryAssociateForPresentation(MobilePageSnapshot page,out Dictionary<Guid,MobileControlState> associated,out MobileLayoutRuntimeProjection? layout)
    {
        associated=[];
        layout=null;
        MobilePageCompilationEntry? entry=null;
        if(_pageStates.TryGetValue(page.InstanceId,out var state)&&state.SourceId is not null)
        {
            entry=_manifest.Pages.FirstOrDefault(entry=>entry.SourceId==state.SourceId);
            if(entry is not null&&entry.Controls.Count>0)
            {
                // One unsupported control type rejects the whole page; none of its controls is
                // associated.
                if(!entry.Controls.All(control=>control.TypeName is nameof(MobileLayoutControlType.Button) or nameof(MobileLayoutControlType.Label) or nameof(MobileLayoutControlType.TextField) or nameof(MobileLayoutControlType.TextArea) or MarkdownViewerType or nameof(MobileLayoutControlType.SearchField) or nameof(MobileLayoutControlType.ToggleSwitch) or nameof(MobileLayoutControlType.Slider) or nameof(MobileLayoutControlType.ProgressBar) or nameof(MobileLayoutControlType.TimePicker) or nameof(MobileLayoutControlType.DatePicker) or nameof(MobileLayoutControlType.ColourPicker) or nameof(MobileLayoutControlType.ListBox) or nameof(MobileLayoutControlType.PopupMenu) or nameof(MobileLayoutControlType.ImageViewer) or nameof(MobileLayoutControlType.Canvas) or nameof(MobileLayoutControlType.Expander) or nameof(MobileLayoutControlType.TreeView)))
                    return false;
                foreach(var control in entry.Controls)
                {
                    // A failure partway through returns false, but controls handled before it keep
                    // the LayoutId and PageId already set on them.
                    if(!state.Instance.TryGetField(control.MemberName,out var value)
                    ||!value.IsObject
                    ||!_controls.TryGetValue(value.AsObject,out var c)
                    ||c.Type.ToString()!=control.TypeName)return false;
                    c.LayoutId=control.Id;
                    // Setting PageId is what lets PostControlState and FocusControlFromVm post for
                    // this control.
                    c.PageId=state.Id;
                    associated[c.InstanceId]=c;
                }
                layout=entry.Layout;
                // Value bindings are created here only for pages in a stack; EnsureControlBindings
                // can create them later. Controls that already have any binding are skipped.
                if(state.Stack is not null)
                {
                    foreach(var control in associated.Values.Where(control=>control.TextBinding is null&&control.CheckedBinding is null&&control.ValueBinding is null&&control.TimeBinding is null&&control.DateBinding is null&&control.ColourBinding is null&&control.SelectionBinding is null&&control.ExpandedBinding is null&&control.TreeSelectionBinding is null))
                        CreateControlValueBinding(state,control);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Requires a non-null layout and a LayoutId on every control. The image height comes from the
    /// layout sizing when it sets ImageMaximumHeight, and otherwise defaults to 240.
    /// </summary>
    private void PresentControlViews(Guid pageId,MobileLayoutRuntimeProjection? layout,Dictionary<Guid,MobileControlState> associated,long presentationGeneration)
    {
        // Each view binding carries the control's snapshot; the per-page roots in _controlRoots
        // keep the control instances alive.
        var bindings=associated.Values.Select(control=>new MobileControlViewBinding(control.InstanceId,control.LayoutId!.Value,control.Type.ToString(),control.Snapshot(),layout!.Sizing.TryGetValue(control.LayoutId.Value,out var sizing)&&sizing.ImageMaximumHeight is{} height?height:240){MarkdownResources=_manifest.Resources}).ToArray();
        // The generation is recorded before posting, so a second EnsureControlBindings pass in the
        // same generation does not present the page again.
        _controlBindingPresents[pageId]=presentationGeneration;
        _presentation.Post(_presentation.Token,surface=>{if(surface is IMobileExecutionPresentation native)native.BindControlViews(pageId,layout,bindings);});
    }

    private void ReleaseControlBindings(Guid pageId)
    {
        // Image and canvas backdrop values held in native storage are released, and canvas frame
        // data is dropped, for every control of the page.
        if(_controlsByPage.Remove(pageId,out var controls))
            foreach(var control in controls.Values)
            {
                if(!control.Image.IsNothing)_vm.ReleaseValueFromNativeStorage(control.Image);
                if(!control.CanvasBackdrop.IsNothing)_vm.ReleaseValueFromNativeStorage(control.CanvasBackdrop);
                control.CanvasFrame=null;control.CanvasPayload=null;
            }
        _controlBindingPresents.Remove(pageId);
        // Disposing the root handles taken in EnsureControlBindings lets the control instances be
        // collected; a page that was never bound is a no-op.
        if(_controlRoots.Remove(pageId,out var roots))foreach(var root in roots)root.Dispose();
    }
    public MobileEnqueueStatus AdmitControlActivation(Guid pageId,Guid controlId,MobileInputSourceKind source,MobileInputKind inputKind,double x=0,double y=0)
    {
        // Without a current page input token the activation is rejected as stale.
        var pageInput=PageInputToken(pageId);
        // The sequence comes from a decrementing counter, giving each synthetic tap its own
        // number. The timestamp is in milliseconds: 10,000,000 ticks / 10,000 = 1,000 ms.
        return pageInput is null?MobileEnqueueStatus.RejectedStale:AdmitGesture(new MobileGestureRecognition(Interlocked.Decrement(ref _nextSyntheticSequence),pageId,controlId,source,MobileGestureKind.Tapped,inputKind,x,y,DateTimeOffset.UtcNow.UtcTicks/TimeSpan.TicksPerMillisecond,pageInput.Value));
    }
    public MobileEnqueueStatus AdmitControlActivation(MobileControlActivation activation)=>AdmitControlActivation(activation.PageId,activation.ControlId,activation.Source,activation.InputKind,activation.X,activation.Y);
    public void ObserveControlFocus(Guid pageId,Guid controlId,bool focused,string? text=null)
    {
        // Declared outside the condition so the callbacks passed to Observe can capture it.
        MobileControlState? editing;
        var token=PageInputToken(pageId);
        if(token is null||!_inputAllowed||_debuggerSuppressingInput)return;
        // When focus is lost and the native text is supplied for a text-bound control, the text
        // goes through the binding. CommitTextField and a FocusLost delivery are passed as its
        // callbacks, so the commit is handled with the final text.
        if(!focused&&text is not null&&_controlsByPage.TryGetValue(pageId,out var controls)&&controls.TryGetValue(controlId,out editing)&&editing.TextBinding is{} binding)
            binding.Observe(binding.Token,text,false,false,null,()=>CommitTextField(editing),null,()=>DeliverFocusChange(editing,false),null,null);
        else
            Queue.Admit([new MobileVmWork(token.Value,MobileVmWorkCategory.ValueEvent,"focus",()=>{if(!PageInputTokenIsCurrent(pageId,token.Value)||!_controlsByPage.TryGetValue(pageId,out var controls)||!controls.TryGetValue(controlId,out var control))return;DeliverFocusChange(control,focused);})]);
    }
    private void DeliverFocusChange(MobileControlState control,bool focused)
    {
        // A repeated report of the same focus state fires no second event.
        if(control.Focused==focused)return;
        control.Focused=focused;
        // Begin starts the event handler without awaiting it.
        Begin(Fire(Value.Obj(control.Instance),"Control",focused?"FocusReceived":"FocusLost"));
    }
    public MobileEnqueueStatus ObserveControlText(Guid pageId,Guid controlId,string text,long? echoRevision)
    {
        if(PageInputToken(pageId) is null||!_inputAllowed||_debuggerSuppressingInput)return MobileEnqueueStatus.RejectedStale;
        if(!_controlsByPage.TryGetValue(pageId,out var controls)||!controls.TryGetValue(controlId,out var control)||control.TextBinding is not {} binding)return MobileEnqueueStatus.RejectedStale;
        // The echo revision is passed through so the binding can match the report against its own
        // writes.
        return binding.Observe(binding.Token,text,false,false,echoRevision,null,null,null,null,null);
    }
    public MobileEnqueueStatus ObserveControlReturn(Guid pageId,Guid controlId,string text,MobileTextFieldReturnSource source,bool clearOnReturn=false)
    {
        if(PageInputToken(pageId) is null||!_inputAllowed||_debuggerSuppressingInput)return MobileEnqueueStatus.RejectedStale;
        // Return is accepted only while the control is LiveForDelivery.
        if(!_controlsByPage.TryGetValue(pageId,out var controls)||!controls.TryGetValue(controlId,out var control)||!control.LiveForDelivery||control.TextBinding is not {} binding)return MobileEnqueueStatus.RejectedStale;
        var delivery=control.Type==MobileLayoutControlType.SearchField?
            new Action(()=>Begin(Fire(Value.Obj(control.Instance),nameof(MobileLayoutControlType.SearchField),"Pressed"))):
            new Action(()=>Begin(Fire(Value.Obj(control.Instance),nameof(MobileLayoutControlType.TextField),"ReturnPressed")));
        // A search field fires Pressed without a commit. Other text controls commit first, then
        // fire ReturnPressed, and with clearOnReturn reset the text to empty and clear
        // CommittedText.
        return control.Type==MobileLayoutControlType.SearchField
            ?binding.Observe(binding.Token,text,false,false,null,null,delivery,null,null,null)
            :binding.Observe(binding.Token,text,false,false,null,()=>CommitTextField(control),delivery,null,null,clearOnReturn?new MobileValueReset<string>("",()=>control.CommittedText=""):null);
    }
    public MobileEnqueueStatus ObserveControlSearchCleared(Guid pageId,Guid controlId)
    {
        var token=PageInputToken(pageId);
        // Accepts only live search fields on a page with a current input token that takes input.
        if(token is null||!_inputAllowed||_debuggerSuppressingInput||!_controlsByPage.TryGetValue(pageId,out var controls)
        ||!controls.TryGetValue(controlId,out var control)||control.Type!=MobileLayoutControlType.SearchField||!control.LiveForDelivery)return MobileEnqueueStatus.RejectedStale;
        // The work is keyed "cleared:" plus the control id, and its liveness checks run again when
        // the work executes.
        return Queue.Admit([new MobileVmWork(token.Value,MobileVmWorkCategory.Activation,$"cleared:{controlId}",()=>{if(!PageInputTokenIsCurrent(pageId,token.Value)||!_controlsByPage.TryGetValue(pageId,out var controls)||!controls.TryGetValue(controlId,out var control)||!control.LiveForDelivery)return;Begin(Fire(Value.Obj(control.Instance),nameof(MobileLayoutControlType.SearchField),"Cleared"));})]);
    }
    private void CommitTextField(MobileControlState control)
    {
        // Only TextField and TextArea commit; search fields return at once.
        if(control.Type is not MobileLayoutControlType.TextField and not MobileLayoutControlType.TextArea)return;
        // The binding's value is preferred over the stored text. If CommittedText is "a" and the
        // binding holds "ab", TextCommitted fires once, and a second call with "ab" does nothing.
        var value=control.TextBinding?.Value??control.Text;
        if(value==control.CommittedText)return;
        control.CommittedText=value;
        Begin(Fire(Value.Obj(control.Instance),control.Type.ToString(),"TextCommitted"));
    }
    private void EnsureControlValueBindings(PageState page)
    {
        // Pages with no associated controls are skipped, and existing bindings are never replaced.
        if(!_controlsByPage.TryGetValue(page.Id,out var controls))return;
        foreach(var control in controls.Values.Where(control=>control.TextBinding is null&&control.CheckedBinding is null&&control.ValueBinding is null&&control.TimeBinding is null&&control.DateBinding is null&&control.ColourBinding is null&&control.SelectionBinding is null&&control.ExpandedBinding is null&&control.TreeSelectionBinding is null))
            CreateControlValueBinding(page,control);
    }
    /// <summary>
    /// Types without a case, such as Button and Label, get no value binding. An owner write goes to
    /// the native view as a write snapshot carrying the write's revision; a changed value fires the
    /// control's change event.
    /// </summary>
    private void CreateControlValueBinding(PageState page,MobileControlState control)
    {
        switch(control.Type)
        {
            // TextField and TextArea seed CommittedText with the initial text, so the first commit
            // fires only after the text really changes.
            case MobileLayoutControlType.TextField:control.CommittedText=control.Text;MobileValueBinding<string>? bridge=null;bridge=CreateValueBindingOnOwner<string>(page.Id,control.Text,(token,value,echo)=>PostControlWrite(control.SnapshotTextWrite(value,echo)),()=>Begin(Fire(Value.Obj(control.Instance),"TextField","TextChanged")));control.TextBinding=bridge;break;
            case MobileLayoutControlType.TextArea:control.CommittedText=control.Text;MobileValueBinding<string>? areaBridge=null;areaBridge=CreateValueBindingOnOwner<string>(page.Id,control.Text,(token,value,echo)=>PostControlWrite(control.SnapshotTextWrite(value,echo)),()=>Begin(Fire(Value.Obj(control.Instance),"TextArea","TextChanged")));control.TextBinding=areaBridge;break;
            case MobileLayoutControlType.SearchField:MobileValueBinding<string>? searchBridge=null;searchBridge=CreateValueBindingOnOwner<string>(page.Id,control.Text,(token,value,echo)=>PostControlWrite(control.SnapshotTextWrite(value,echo)),()=>Begin(Fire(Value.Obj(control.Instance),"SearchField","TextChanged")));control.TextBinding=searchBridge;break;
            case MobileLayoutControlType.ToggleSwitch:MobileValueBinding<bool>? checkBridge=null;checkBridge=CreateValueBindingOnOwner<bool>(page.Id,control.Checked,(token,value,echo)=>PostControlWrite(control.SnapshotCheckedWrite(value,echo)),()=>Begin(Fire(Value.Obj(control.Instance),"ToggleSwitch","CheckedChanged")));control.CheckedBinding=checkBridge;break;
            case MobileLayoutControlType.Expander:MobileValueBinding<bool>? expanderBridge=null;expanderBridge=CreateValueBindingOnOwner<bool>(page.Id,control.IsExpanded,(token,value,echo)=>PostControlWrite(control.SnapshotExpandedWrite(value,echo)),()=>Begin(Fire(Value.Obj(control.Instance),"Expander","ExpandedChanged")));control.ExpandedBinding=expanderBridge;break;
            // The slider's write carries its echo revision, as the other bindings' do: the slider view applies
            // only a value that carries one, so without it the app's writes would not move the slider.
            case MobileLayoutControlType.Slider:MobileValueBinding<double>? sliderBridge=null;sliderBridge=CreateValueBindingOnOwner<double>(page.Id,control.SliderValue,(token,value,echo)=>PostControlWrite(control.SnapshotValueWrite(value,echo)),()=>Begin(Fire(Value.Obj(control.Instance),"Slider","ValueChanged")));control.ValueBinding=sliderBridge;break;
            case MobileLayoutControlType.TimePicker:MobileValueBinding<TimeSpan>? timeBridge=null;timeBridge=CreateValueBindingOnOwner<TimeSpan>(page.Id,control.TimeValue,(token,value,echo)=>PostControlWrite(control.SnapshotTimeWrite(value,echo)),()=>Begin(Fire(Value.Obj(control.Instance),"TimePicker","ValueChanged")));control.TimeBinding=timeBridge;break;
            case MobileLayoutControlType.DatePicker:MobileValueBinding<DateTime>? dateBridge=null;dateBridge=CreateValueBindingOnOwner<DateTime>(page.Id,control.DateValue,(token,value,echo)=>PostControlWrite(control.SnapshotDateWrite(value,echo)),()=>Begin(Fire(Value.Obj(control.Instance),"DatePicker","ValueChanged")));control.DateBinding=dateBridge;break;
            case MobileLayoutControlType.ColourPicker:MobileValueBinding<long>? colourBridge=null;colourBridge=CreateValueBindingOnOwner<long>(page.Id,control.ColourValue,(token,value,echo)=>PostControlWrite(control.SnapshotColourWrite(value,echo)),()=>Begin(Fire(Value.Obj(control.Instance),"ColourPicker","ColourChanged")));control.ColourBinding=colourBridge;break;
            // ListBox and PopupMenu share one case; the event prefix comes from the control's own
            // type name.
            case MobileLayoutControlType.ListBox or MobileLayoutControlType.PopupMenu:MobileValueBinding<int>? selectionBridge=null;selectionBridge=CreateValueBindingOnOwner<int>(page.Id,control.ListSelectedIndex,(token,value,echo)=>PostControlWrite(control.SnapshotSelectionWrite(value,echo)),()=>Begin(Fire(Value.Obj(control.Instance),control.Type.ToString(),"SelectionChanged")));control.SelectionBinding=selectionBridge;break;
            case MobileLayoutControlType.TreeView:MobileValueBinding<Guid?>? treeBridge=null;treeBridge=CreateValueBindingOnOwner<Guid?>(page.Id,control.TreeSelectedNodeId,(token,value,echo)=>PostControlWrite(control.SnapshotTreeSelectionWrite(value,echo)),()=>Begin(Fire(Value.Obj(control.Instance),"TreeView","SelectionChanged")));control.TreeSelectionBinding=treeBridge;break;
        }
    }
    public MobileEnqueueStatus ObserveControlChecked(Guid pageId,Guid controlId,bool isChecked,long? echoRevision)
    {
        // The same page, input and debugger gates as text observation apply, then the report goes
        // to the checked binding with its echo revision.
        if(PageInputToken(pageId) is null||!_inputAllowed||_debuggerSuppressingInput)return MobileEnqueueStatus.RejectedStale;
        if(!_controlsByPage.TryGetValue(pageId,out var controls)||!controls.TryGetValue(controlId,out var control)||control.CheckedBinding is not {} binding)return MobileEnqueueStatus.RejectedStale;
        return binding.Observe(binding.Token,isChecked,false,false,echoRevision,null,null,null,null,null);
    }

    public MobileEnqueueStatus ObserveControlExpanded(Guid pageId,Guid controlId,bool isExpanded,long? echoRevision)
    {
        // Uses the same gates as checked observation, routing to the expanded binding.
        if(PageInputToken(pageId) is null||!_inputAllowed||_debuggerSuppressingInput)return MobileEnqueueStatus.RejectedStale;
        if(!_controlsByPage.TryGetValue(pageId,out var controls)||!controls.TryGetValue(controlId,out var control)||control.ExpandedBinding is not {} binding)return MobileEnqueueStatus.RejectedStale;
        return binding.Observe(binding.Token,isExpanded,false,false,echoRevision,null,null,null,null,null);
    }
    public MobileEnqueueStatus ObserveControlSliderValue(Guid pageId,Guid controlId,double value,MobileSliderObservationKind kind)
    {
        if(PageInputToken(pageId) is null||!_inputAllowed||_debuggerSuppressingInput)return MobileEnqueueStatus.RejectedStale;
        if(!_controlsByPage.TryGetValue(pageId,out var controls)||!controls.TryGetValue(controlId,out var control)||control.ValueBinding is not {} binding)return MobileEnqueueStatus.RejectedStale;
        // A slider report carries no echo revision. Its kind becomes two flags: whether the value
        // is still tracking, and whether it is the terminal value.
        return binding.Observe(binding.Token,value,kind==MobileSliderObservationKind.Tracking,kind==MobileSliderObservationKind.Terminal,null,null,null,null,null,null);
    }
    public MobileEnqueueStatus ObserveControlTime(Guid pageId,Guid controlId,TimeSpan time,long? echoRevision)
    {
        // The time report goes through the same gates and echo-revision path as the other picker
        // observations.
        if(PageInputToken(pageId) is null||!_inputAllowed||_debuggerSuppressingInput)return MobileEnqueueStatus.RejectedStale;
        if(!_controlsByPage.TryGetValue(pageId,out var controls)||!controls.TryGetValue(controlId,out var control)||control.TimeBinding is not {} binding)return MobileEnqueueStatus.RejectedStale;
        return binding.Observe(binding.Token,time,false,false,echoRevision,null,null,null,null,null);
    }
    public MobileEnqueueStatus ObserveControlDate(Guid pageId,Guid controlId,DateTime date,long? echoRevision)
    {
        // The date report follows the same path as time.
        if(PageInputToken(pageId) is null||!_inputAllowed||_debuggerSuppressingInput)return MobileEnqueueStatus.RejectedStale;
        if(!_controlsByPage.TryGetValue(pageId,out var controls)||!controls.TryGetValue(controlId,out var control)||control.DateBinding is not {} binding)return MobileEnqueueStatus.RejectedStale;
        return binding.Observe(binding.Token,date,false,false,echoRevision,null,null,null,null,null);
    }
    public MobileEnqueueStatus ObserveControlColour(Guid pageId,Guid controlId,long colour,long? echoRevision)
    {
        // The colour arrives as a long and follows the same path as time.
        if(PageInputToken(pageId) is null||!_inputAllowed||_debuggerSuppressingInput)return MobileEnqueueStatus.RejectedStale;
        if(!_controlsByPage.TryGetValue(pageId,out var controls)||!controls.TryGetValue(controlId,out var control)||control.ColourBinding is not {} binding)return MobileEnqueueStatus.RejectedStale;
        return binding.Observe(binding.Token,colour,false,false,echoRevision,null,null,null,null,null);
    }
    private async Task FireControlOpening(PageState page)
    {
        if(!_controlsByPage.TryGetValue(page.Id,out var controls))return;
        // The set is copied before looping because awaiting handlers may change the page's
        // dictionary.
        foreach(var control in controls.Values.Where(control=>!control.Opened).ToArray())
        {
            // Opened is set before the await, so re-entry during the handler does not fire Opening
            // twice.
            control.Opened=true;
            await Fire(Value.Obj(control.Instance),"Control","Opening");
        }
    }
    internal string? TerminalDiagnostic{ get; private set; }
    /// <summary>
    /// Reads _termination with volatile semantics; any nonzero value means the session is ending.
    /// </summary>
    private bool _ending=>Volatile.Read(ref _termination)!=0;
    public MobileVmOwnerQueue Queue{ get; }
    public Task Ready=>_ready.Task;
    public Task Completion=>_completed.Task;
    public Guid Id=>_presentation.Id;
    /// <summary>
    /// Counts _roots, not the per-page control roots in _controlRoots.
    /// </summary>
    internal int RetainedHostRoots=>_roots.Count;
    internal bool IsNavigatingForTest=>_busy;
    internal void ObserveAppearance(bool isDarkMode)
    {
        // The lock serialises appearance updates with other uses of _observationGate.
        lock(_observationGate)
        {
            // Reports after termination starts, and reports with no change, are ignored.
            if(_ending||_isDarkMode==isDarkMode)return;
            _isDarkMode=isDarkMode;
            // The new mode is stored even while events are disabled or the session is closing;
            // only the notification is withheld.
            if(_appearanceEventsEnabled&&!_closing)_vm.NotifyAppearanceChanged();
        }
    }
    internal void SetDebuggerBeforeStart(Telsaren.VM.IDebugger debugger)
    {
        // The debugger can only be set before startup; once _started is set, the call throws.
        if(_started)throw new InvalidOperationException("The debugger must be configured before startup.");
        _vm.Debugger=debugger;
    }
}
