/*
 * Connects the VM's Mobile control objects to the pages on the presentation surface and passes
 * native control input back into the VM. When a navigation snapshot arrives, EnsureControlBindings
 * matches each page's control fields against its manifest entry, retains the control instances,
 * creates per-control value bindings and posts view bindings to the surface.
 * ReleaseControlBindings undoes this for a page. The public Observe and Admit entry points first
 * check the page's input token and the input flags. They then hand the native value to the
 * control's value binding, or admit work onto Queue, and that work later fires VM events such as
 * FocusReceived, TextCommitted or Cleared. The shared maps _controlsByPage, _controlRoots and
 * _controlBindingPresents are keyed by page instance id.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Avalonia.Threading;
using Telsaren.VM;
using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

public sealed partial class MobileExecutionSession
{
    /// <summary>
    /// Resolves a script value to its registered control state. It throws a script error when the
    /// value is not an object or not a registered control, so callers never get a null state back.
    /// </summary>
    private MobileControlState State(Value value)
    {
        if (!value.IsObject || !_controls.TryGetValue(value.AsObject, out var state)) throw Error("A live Mobile control is required.");
        return state;
    }

    /// <summary>
    /// Reposts a control's state when native handlers for some of its events are added or removed.
    /// Only Label Tapped/LongPressed fields and Canvas TouchPressed/TouchMoved/TouchReleased fields
    /// trigger a repost. Field names are compared without regard to case, and every other field or
    /// control type is ignored.
    /// </summary>
    private void OnNativeEventHandlersChanged(TelsarenInstance instance, string field, int count)
    {
        if (!_controls.TryGetValue(instance, out var state)) return;
        if (state.Type == MobileLayoutControlType.Label && (field.Equals(EventRuntimeNames.EventField("Label", "Tapped"), StringComparison.OrdinalIgnoreCase) ||
            field.Equals(EventRuntimeNames.EventField("Label", "LongPressed"), StringComparison.OrdinalIgnoreCase))) PostControlState(state);
        else if (state.Type == MobileLayoutControlType.Canvas && (field.Equals(EventRuntimeNames.EventField("Canvas", "TouchPressed"), StringComparison.OrdinalIgnoreCase) ||
            field.Equals(EventRuntimeNames.EventField("Canvas", "TouchMoved"), StringComparison.OrdinalIgnoreCase) ||
            field.Equals(EventRuntimeNames.EventField("Canvas", "TouchReleased"), StringComparison.OrdinalIgnoreCase))) PostControlState(state);
    }

    /// <summary>
    /// Controls that are not yet attached to a page still have an empty PageId, so nothing is
    /// posted for them. The snapshot is taken here, before posting, so the surface receives the
    /// values as they were at the time of the call.
    /// </summary>
    private void PostControlState(MobileControlState state)
    {
        if (state.PageId == Guid.Empty) return;
        var snapshot = state.Snapshot();
        // For ListBox and PopupMenu controls that have a selection binding, the posted index comes
        // from the binding rather than from the snapshot's own field.
        if (state.Type is MobileLayoutControlType.ListBox or MobileLayoutControlType.PopupMenu && state.SelectionBinding is { } selection)
            snapshot = snapshot with { ListSelectedIndex = selection.Value };
        _presentation.Post(_presentation.Token, surface => (surface as IMobileExecutionPresentation)?.ApplyControlState(snapshot));
    }

    /// <summary>
    /// The ids are copied into locals so that the posted closure captures plain values rather than
    /// reading the mutable state object later.
    /// </summary>
    private void FocusControlFromVm(MobileControlState state, bool focus)
    {
        if (state.PageId == Guid.Empty) return;
        var pageId = state.PageId; var controlId = state.InstanceId;
        _presentation.Post(_presentation.Token, surface => (surface as IMobileExecutionPresentation)?.FocusControl(pageId, controlId, focus));
    }
    /// <summary>
    /// Walks every page of every stack in the snapshot. A page seen for the first time is
    /// associated, stored, rooted and presented. A page whose association fails stores nothing and
    /// is tried again on the next snapshot. A known page is presented again only when the
    /// presentation generation has moved on. For example, a page presented at generation 3 is
    /// re-posted once the token reports generation 4.
    /// </summary>
    private void EnsureControlBindings(MobileNavigationSnapshot snapshot)
    {
        // The generation is read once, so every page presented in this pass is stamped with the
        // same value.
        var presentationGeneration = _presentation.Token.Generation;
        foreach (var page in snapshot.Stacks.SelectMany(stack => stack.Pages))
        {
            if (!_controlsByPage.TryGetValue(page.InstanceId, out var associated))
            {
                if (!TryAssociateForPresentation(page, out associated, out var layout)) continue;
                _controlsByPage[page.InstanceId] = associated;
                // Every control instance is retained and the handles are kept per page;
                // ReleaseControlBindings disposes them when the page goes away.
                _controlRoots[page.InstanceId] = [.. associated.Values.Select(control => Retain(Value.Obj(control.Instance)))];
                PresentControlViews(page.InstanceId, layout!, associated, presentationGeneration);
            }
            else if (_controlBindingPresents.GetValueOrDefault(page.InstanceId) != presentationGeneration)
            {
                // On a re-present the layout is found through the page snapshot's SourceId.
                // Manifest entries without controls are skipped, and when nothing matches the page
                // is left as it is.
                var entry = _manifest.Pages.FirstOrDefault(entry => entry.SourceId == page.SourceId && entry.Controls.Count > 0);
                if (entry is null) continue;
                PresentControlViews(page.InstanceId, entry.Layout, associated, presentationGeneration);
            }
        }
    }

    /// <summary>
    /// Succeeds only when the page has state with a source id, its manifest entry has at least one
    /// control, and every control type is in the supported list. Each binding's member field must
    /// hold a registered control whose type name matches; the first mismatch returns false.
    /// </summary>
    private bool TryAssociateForPresentation(MobilePageSnapshot page, out Dictionary<Guid, MobileControlState> associated, out MobileLayoutRuntimeProjection? layout)
    {
        associated = [];
        layout = null;
        if (_pageStates.TryGetValue(page.InstanceId, out var state) && state.SourceId.HasValue)
        {
            var entry = _manifest.Pages.FirstOrDefault(entry => entry.SourceId == state.SourceId);
            // These names are compared against control.Type.ToString() below, case-sensitively, so
            // they must spell the enum members exactly.
            if (entry is not null && entry.Controls.Count != 0 && entry.Controls.All(control => control.TypeName is "Button" or "Label" or "TextField" or "TextArea" or "SearchField" or
                "ToggleSwitch" or "Slider" or "ProgressBar" or "TimePicker" or "DatePicker" or "ColourPicker" or "ListBox" or "PopupMenu" or "ImageViewer" or "Canvas" or "Expander" or "TreeView"))
            {
                foreach (var binding in entry.Controls)
                {
                    if (!state.Instance.TryGetField(binding.MemberName, out var value) || !value.IsObject ||
                        !_controls.TryGetValue(value.AsObject, out var control) || control.Type.ToString() != binding.TypeName)
                        return false;
                    // Setting PageId is what lets PostControlState and FocusControlFromVm start
                    // posting for this control.
                    control.LayoutId = binding.Id;
                    control.PageId = state.Id;
                    associated[control.InstanceId] = control;
                }
                layout = entry.Layout;
                // Value bindings are created only when the page state has a Stack. Controls that
                // already hold any binding are skipped, so associating a page again does not
                // create a second binding.
                if (state.Stack is not null)
                    foreach (var control in associated.Values.Where(control => control.TextBinding is null && control.CheckedBinding is null && control.ValueBinding is null && control.TimeBinding is null && control.DateBinding is null && control.ColourBinding is null && control.SelectionBinding is null && control.ExpandedBinding is null && control.TreeSelectionBinding is null))
                        CreateControlValueBinding(state, control);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds one view binding per control from its current snapshot. The image height is the
    /// layout's ImageMaximumHeight for that control, or 240 when there is no sizing entry or no
    /// maximum height. LayoutId is dereferenced directly, so the control must already have been
    /// associated.
    /// </summary>
    private void PresentControlViews(Guid pageId, MobileLayoutRuntimeProjection layout, Dictionary<Guid, MobileControlState> associated, long presentationGeneration)
    {
        var bindings = associated.Values.Select(control => new MobileControlViewBinding(control.InstanceId, control.LayoutId!.Value, control.Type.ToString(), control.Snapshot(),
            layout.Sizing.TryGetValue(control.LayoutId.Value, out var sizing) && sizing.ImageMaximumHeight is { } height ? height : 240)).ToArray();
        // The generation is recorded before posting, so EnsureControlBindings does not present
        // this page again for the same generation.
        _controlBindingPresents[pageId] = presentationGeneration;
        _presentation.Post(_presentation.Token, surface => (surface as IMobileExecutionPresentation)?.BindControlViews(pageId, layout, bindings));
    }

    /// <summary>
    /// Drops the page's controls, releases any image or canvas backdrop values held in native
    /// storage, clears the canvas frame and payload, forgets the presented generation and disposes
    /// the retained roots. Each step depends on a removal succeeding, so a second call or an
    /// unknown page does nothing.
    /// </summary>
    private void ReleaseControlBindings(Guid pageId)
    {
        if (_controlsByPage.Remove(pageId, out var controls))
            foreach (var control in controls.Values) { if (!control.Image.IsNothing) _vm.ReleaseValueFromNativeStorage(control.Image); if (!control.CanvasBackdrop.IsNothing) _vm.ReleaseValueFromNativeStorage(control.CanvasBackdrop); control.CanvasFrame = null; control.CanvasPayload = null; }
        _controlBindingPresents.Remove(pageId);
        if (_controlRoots.Remove(pageId, out var roots))
            foreach (var root in roots) root.Dispose();
    }

    /// <summary>
    /// Returns RejectedStale when the page has no current input token. The gesture is always
    /// recorded as Tapped, whatever the input kind. Synthetic sequence numbers come from an
    /// Interlocked decrement of a shared counter, so they stay distinct across threads. The
    /// timestamp is UTC milliseconds; for example, 20,000 ticks divided by 10,000 ticks per
    /// millisecond gives 2.
    /// </summary>
    public MobileEnqueueStatus AdmitControlActivation(Guid pageId, Guid controlId, MobileInputSourceKind source, MobileInputKind inputKind, double x = 0, double y = 0)
    {
        var token = PageInputToken(pageId);
        if (token is not { } inputToken) return MobileEnqueueStatus.RejectedStale;
        return AdmitGesture(new(Interlocked.Decrement(ref _nextSyntheticSequence), pageId, controlId, source,
            MobileGestureKind.Tapped, inputKind, x, y, DateTimeOffset.UtcNow.UtcTicks / TimeSpan.TicksPerMillisecond, inputToken));
    }
    public MobileEnqueueStatus AdmitControlActivation(MobileControlActivation activation) =>
        AdmitControlActivation(activation.PageId, activation.ControlId, activation.Source, activation.InputKind, activation.X, activation.Y);

    /// <summary>
    /// Ignored unless the page has an input token, input is allowed and the debugger is not
    /// suppressing input. A focus loss that carries text for a control with a text binding goes
    /// through that binding, so the final text is observed before the control commits. Both deliver
    /// and cancel then report FocusLost. Every other focus report is queued as a ValueEvent.
    /// </summary>
    public void ObserveControlFocus(Guid pageId, Guid controlId, bool focused, string? text = null)
    {
        if (PageInputToken(pageId) is not { } token || !_inputAllowed || _debuggerSuppressingInput) return;
        MobileControlState? editing = null;
        if (!focused && text is not null && _controlsByPage.TryGetValue(pageId, out var associated) &&
            associated.TryGetValue(controlId, out editing) && editing.TextBinding is { } textBinding)
            textBinding.Observe(textBinding.Token, text, false, false, null, commit: () => CommitTextField(editing), deliver: () => DeliverFocusChange(editing, false), cancel: () => DeliverFocusChange(editing, false));
        else Queue.Admit([new MobileVmWork(token, MobileVmWorkCategory.ValueEvent, "focus", () =>
        {
            // Queued work can run after the page has been released or its token replaced, so the
            // token and the control lookup are checked again when the work runs.
            if (!PageInputTokenIsCurrent(pageId, token) || !_controlsByPage.TryGetValue(pageId, out var associated) || !associated.TryGetValue(controlId, out var state)) return;
            DeliverFocusChange(state, focused);
        })]);
    }
    /// <summary>
    /// Does nothing when the focus state is unchanged, so repeated reports of the same focus fire
    /// only one FocusReceived or FocusLost event.
    /// </summary>
    private void DeliverFocusChange(MobileControlState control, bool focused)
    {
        if (control.Focused == focused) return;
        control.Focused = focused;
        Begin(Fire(Value.Obj(control.Instance), "Control", focused ? "FocusReceived" : "FocusLost"));
    }

    /// <summary>
    /// Native text is passed to the text binding as a change that is neither tracking nor terminal,
    /// together with the echo revision. A missing control or binding is reported as RejectedStale.
    /// </summary>
    public MobileEnqueueStatus ObserveControlText(Guid pageId, Guid controlId, string text, long? echoRevision)
    {
        if (PageInputToken(pageId) is null || !_inputAllowed || _debuggerSuppressingInput) return MobileEnqueueStatus.RejectedStale;
        return _controlsByPage.TryGetValue(pageId, out var associated) && associated.TryGetValue(controlId, out var state) && state.TextBinding is { } binding
            ? binding.Observe(binding.Token, text, trackingChange: false, terminalChange: false, echoRevision)
            : MobileEnqueueStatus.RejectedStale;
    }

    /// <summary>
    /// Requires a control that is live for delivery. A SearchField has no commit step and fires
    /// SearchField.Pressed. A text field commits first and then fires TextField.ReturnPressed.
    /// </summary>
    public MobileEnqueueStatus ObserveControlReturn(Guid pageId, Guid controlId, string text, MobileTextFieldReturnSource source, bool clearOnReturn = false)
    {
        if (PageInputToken(pageId) is null || !_inputAllowed || _debuggerSuppressingInput) return MobileEnqueueStatus.RejectedStale;
        return _controlsByPage.TryGetValue(pageId, out var associated) && associated.TryGetValue(controlId, out var control) && control.LiveForDelivery && control.TextBinding is { } binding
            ? binding.Observe(binding.Token, text, false, false, null, commit: control.Type == MobileLayoutControlType.SearchField ? null : () => CommitTextField(control),
                deliver: control.Type == MobileLayoutControlType.SearchField ? () => Begin(Fire(Value.Obj(control.Instance), "SearchField", "Pressed")) :
                    () => Begin(Fire(Value.Obj(control.Instance), "TextField", "ReturnPressed")),
                valueReset: control.Type != MobileLayoutControlType.SearchField && clearOnReturn ? new(string.Empty, () => control.CommittedText = string.Empty) : null)
            : MobileEnqueueStatus.RejectedStale;
    }
    /// <summary>
    /// Only a live SearchField is accepted. The Cleared event is queued as Activation work with a
    /// key that includes the control id.
    /// </summary>
    public MobileEnqueueStatus ObserveControlSearchCleared(Guid pageId, Guid controlId)
    {
        if (PageInputToken(pageId) is not { } token || !_inputAllowed || _debuggerSuppressingInput) return MobileEnqueueStatus.RejectedStale;
        if (!_controlsByPage.TryGetValue(pageId, out var associated) || !associated.TryGetValue(controlId, out var control) || control.Type != MobileLayoutControlType.SearchField || !control.LiveForDelivery) return MobileEnqueueStatus.RejectedStale;
        return Queue.Admit([new MobileVmWork(token, MobileVmWorkCategory.Activation, $"cleared:{controlId}", () =>
        {
            // The page and control are checked again when the work runs, because they may have
            // been released or stopped being live after admission.
            if (!PageInputTokenIsCurrent(pageId, token) || !_controlsByPage.TryGetValue(pageId, out var associated) || !associated.TryGetValue(controlId, out var control) ||
                !control.LiveForDelivery) return;
            Begin(Fire(Value.Obj(control.Instance), "SearchField", "Cleared"));
        })]);
    }

    /// <summary>
    /// Only TextField and TextArea commit. The binding's value is preferred over control.Text. The
    /// event fires only when the text differs from the last commit: with "a" committed, "ab" fires
    /// and records "ab", and a second commit of "ab" does nothing.
    /// </summary>
    private void CommitTextField(MobileControlState control)
    {
        if (control.Type is not MobileLayoutControlType.TextField and not MobileLayoutControlType.TextArea) return;
        var text = control.TextBinding?.Value ?? control.Text;
        if (text == control.CommittedText) return;
        control.CommittedText = text;
        Begin(Fire(Value.Obj(control.Instance), control.Type.ToString(), "TextCommitted"));
    }

    /// <summary>
    /// Creates value bindings for the controls of a bound page that have none yet, using the same
    /// filter as the association step.
    /// </summary>
    private void EnsureControlValueBindings(PageState page)
    {
        if (!_controlsByPage.TryGetValue(page.Id, out var associated)) return;
        foreach (var control in associated.Values.Where(control => control.TextBinding is null && control.CheckedBinding is null && control.ValueBinding is null && control.TimeBinding is null && control.DateBinding is null && control.ColourBinding is null && control.SelectionBinding is null && control.ExpandedBinding is null && control.TreeSelectionBinding is null))
            CreateControlValueBinding(page, control);
    }

    /// <summary>
    /// Creates one binding per supported control type, tied to the page id and seeded with the
    /// control's current value. Each binding variable is declared as null first so that its bridge
    /// lambda can refer to the binding itself. Buttons, labels and other types not listed get no
    /// binding.
    /// </summary>
    private void CreateControlValueBinding(PageState page, MobileControlState control)
    {
        switch (control.Type)
        {
            case MobileLayoutControlType.TextField:
                // Seeding CommittedText with the current text means the first commit fires only if
                // the user changed the text.
                control.CommittedText = control.Text;
                MobileValueBinding<string>? textBridge = null;
                // A TextField forwards the tracking flag to BridgeText, while TextArea and
                // SearchField always pass false.
                textBridge = CreateValueBindingOnOwner(page.Id, control.Text, (token, value, tracking) => BridgeText(control, textBridge!, token, value, tracking), () => UnbindBackend(control.Instance, "TextField", "Text"));
                control.TextBinding = textBridge;
                break;
            case MobileLayoutControlType.TextArea:
                control.CommittedText = control.Text;
                MobileValueBinding<string>? areaBridge = null;
                areaBridge = CreateValueBindingOnOwner(page.Id, control.Text, (token, value, _) => BridgeText(control, areaBridge!, token, value, false), () => UnbindBackend(control.Instance, "TextArea", "Text"));
                control.TextBinding = areaBridge;
                break;
            case MobileLayoutControlType.SearchField:
                MobileValueBinding<string>? searchBridge = null;
                searchBridge = CreateValueBindingOnOwner(page.Id, control.Text, (token, value, _) => BridgeText(control, searchBridge!, token, value, false), () => UnbindBackend(control.Instance, "SearchField", "Text"));
                control.TextBinding = searchBridge;
                break;
            case MobileLayoutControlType.ToggleSwitch:
                MobileValueBinding<bool>? bridge = null;
                bridge = CreateValueBindingOnOwner(page.Id, control.Checked, (token, value, tracking) => BridgeChecked(control, bridge!, token, value, tracking), () => UnbindBackend(control.Instance, "ToggleSwitch", "Checked"));
                control.CheckedBinding = bridge;
                break;
            case MobileLayoutControlType.Expander:
                MobileValueBinding<bool>? expanderBridge = null;
                expanderBridge = CreateValueBindingOnOwner(page.Id, control.IsExpanded, (token, value, tracking) => BridgeExpanded(control, expanderBridge!, token, value, tracking), () => UnbindBackend(control.Instance, "Expander", "IsExpanded"));
                control.ExpandedBinding = expanderBridge;
                break;
            case MobileLayoutControlType.Slider:
                MobileValueBinding<double>? sliderBridge = null;
                sliderBridge = CreateValueBindingOnOwner(page.Id, control.SliderValue, (token, value, tracking) => BridgeSlider(control, sliderBridge!, token, value, tracking), () => UnbindBackend(control.Instance, "Slider", "Value"));
                control.ValueBinding = sliderBridge;
                break;
            case MobileLayoutControlType.TimePicker:
                MobileValueBinding<TimeSpan>? timeBridge = null;
                timeBridge = CreateValueBindingOnOwner(page.Id, control.TimeValue, (token, value, tracking) => BridgeTime(control, timeBridge!, token, value, tracking), () => UnbindBackend(control.Instance, "TimePicker", "Time"));
                control.TimeBinding = timeBridge;
                break;
            case MobileLayoutControlType.DatePicker:
                MobileValueBinding<DateTime>? dateBridge = null;
                dateBridge = CreateValueBindingOnOwner(page.Id, control.DateValue, (token, value, tracking) => BridgeDate(control, dateBridge!, token, value, tracking), () => UnbindBackend(control.Instance, "DatePicker", "Date"));
                control.DateBinding = dateBridge;
                break;
            case MobileLayoutControlType.ColourPicker:
                MobileValueBinding<long>? colourBridge = null;
                colourBridge = CreateValueBindingOnOwner(page.Id, control.ColourValue, (token, value, tracking) => BridgeColour(control, colourBridge!, token, value, tracking), () => UnbindBackend(control.Instance, "ColourPicker", "Colour"));
                control.ColourBinding = colourBridge;
                break;
            case MobileLayoutControlType.ListBox or MobileLayoutControlType.PopupMenu:
                MobileValueBinding<int>? selectionBridge = null;
                // Besides unbinding the backend field, the unbind callback resets the selection to
                // -1 so that the control no longer reports a selected row.
                selectionBridge = CreateValueBindingOnOwner(page.Id, control.ListSelectedIndex, (token, value, tracking) => BridgeSelection(control, selectionBridge!, token, value, tracking), () => { control.ListSelectedIndex = -1; UnbindBackend(control.Instance, control.Type.ToString(), "SelectedIndex"); });
                control.SelectionBinding = selectionBridge;
                break;
            case MobileLayoutControlType.TreeView:
                MobileValueBinding<Guid?>? treeBridge = null;
                // The tree's unbind callback likewise clears the selected node id to null.
                treeBridge = CreateValueBindingOnOwner(page.Id, control.TreeSelectedNodeId, (token, value, tracking) => BridgeTreeSelection(control, treeBridge!, token, value, tracking), () => { control.TreeSelectedNodeId = null; UnbindBackend(control.Instance, "TreeView", "SelectedNodeId"); });
                control.TreeSelectionBinding = treeBridge;
                break;
        }
    }

    /// <summary>
    /// This and the checked, expanded, time, date and colour observers below follow the same
    /// pattern. Each gates on the input token and input flags, then passes the native value to the
    /// matching binding with its echo revision, and returns RejectedStale when the control or
    /// binding is missing.
    /// </summary>
    public MobileEnqueueStatus ObserveControlChecked(Guid pageId, Guid controlId, bool isChecked, long? echoRevision)
    {
        if (PageInputToken(pageId) is null || !_inputAllowed || _debuggerSuppressingInput) return MobileEnqueueStatus.RejectedStale;
        return _controlsByPage.TryGetValue(pageId, out var associated) && associated.TryGetValue(controlId, out var state) && state.CheckedBinding is { } binding
            ? binding.Observe(binding.Token, isChecked, trackingChange: false, terminalChange: false, echoRevision)
            : MobileEnqueueStatus.RejectedStale;
    }
    public MobileEnqueueStatus ObserveControlExpanded(Guid pageId, Guid controlId, bool isExpanded, long? echoRevision)
    {
        if (PageInputToken(pageId) is null || !_inputAllowed || _debuggerSuppressingInput) return MobileEnqueueStatus.RejectedStale;
        return _controlsByPage.TryGetValue(pageId, out var associated) && associated.TryGetValue(controlId, out var state) && state.ExpandedBinding is { } binding
            ? binding.Observe(binding.Token, isExpanded, false, false, echoRevision) : MobileEnqueueStatus.RejectedStale;
    }

    /// <summary>
    /// A slider takes no echo revision. A Tracking kind marks the change as tracking and a Terminal
    /// kind marks it as terminal, so the binding can tell a drag in progress from its end.
    /// </summary>
    public MobileEnqueueStatus ObserveControlSliderValue(Guid pageId, Guid controlId, double value, MobileSliderObservationKind kind)
    {
        if (PageInputToken(pageId) is null || !_inputAllowed || _debuggerSuppressingInput) return MobileEnqueueStatus.RejectedStale;
        return _controlsByPage.TryGetValue(pageId, out var associated) && associated.TryGetValue(controlId, out var state) && state.ValueBinding is { } binding
            ? binding.Observe(binding.Token, value, kind == MobileSliderObservationKind.Tracking, kind == MobileSliderObservationKind.Terminal)
            : MobileEnqueueStatus.RejectedStale;
    }
    public MobileEnqueueStatus ObserveControlTime(Guid pageId, Guid controlId, TimeSpan time, long? echoRevision)
    {
        if (PageInputToken(pageId) is null || !_inputAllowed || _debuggerSuppressingInput) return MobileEnqueueStatus.RejectedStale;
        return _controlsByPage.TryGetValue(pageId, out var associated) && associated.TryGetValue(controlId, out var state) && state.TimeBinding is { } binding
            ? binding.Observe(binding.Token, time, false, false, echoRevision) : MobileEnqueueStatus.RejectedStale;
    }
    public MobileEnqueueStatus ObserveControlDate(Guid pageId, Guid controlId, DateTime date, long? echoRevision)
    {
        if (PageInputToken(pageId) is null || !_inputAllowed || _debuggerSuppressingInput) return MobileEnqueueStatus.RejectedStale;
        return _controlsByPage.TryGetValue(pageId, out var associated) && associated.TryGetValue(controlId, out var state) && state.DateBinding is { } binding
            ? binding.Observe(binding.Token, date, false, false, echoRevision) : MobileEnqueueStatus.RejectedStale;
    }
    public MobileEnqueueStatus ObserveControlColour(Guid pageId, Guid controlId, long colour, long? echoRevision)
    {
        if (PageInputToken(pageId) is null || !_inputAllowed || _debuggerSuppressingInput) return MobileEnqueueStatus.RejectedStale;
        return _controlsByPage.TryGetValue(pageId, out var associated) && associated.TryGetValue(controlId, out var state) && state.ColourBinding is { } binding
            ? binding.Observe(binding.Token, colour, false, false, echoRevision) : MobileEnqueueStatus.RejectedStale;
    }

    /// <summary>
    /// Fires Control.Opening once per control. Opened is set before the await, so a re-entrant call
    /// made during the event does not fire it again. The ToArray copy lets the dictionary change
    /// while events run.
    /// </summary>
    private async Task FireControlOpening(PageState page)
    {
        if (!_controlsByPage.TryGetValue(page.Id, out var associated)) return;
        foreach (var control in associated.Values.Where(control => !control.Opened).ToArray())
        {
            control.Opened = true;
            await Fire(Value.Obj(control.Instance), "Control", "Opening");
        }
    }

    internal string? TerminalDiagnostic { get; private set; }
    /// <summary>
    /// True once _termination becomes nonzero; Volatile.Read makes a write from another thread
    /// visible here.
    /// </summary>
    private bool _ending => Volatile.Read(ref _termination) != 0;
    public MobileVmOwnerQueue Queue { get; }
    public Task Ready => _ready.Task;
    public Task Completion => _completed.Task;
    public Guid Id => _presentation.Id;
    /// <summary>
    /// Counts the host roots currently retained by this session.
    /// </summary>
    internal int RetainedHostRoots => _roots.Count;
    internal bool IsNavigatingForTest => _busy;
}
