/*
 * Hosts one page's retained native controls inside an adaptive panel, turns layout environments
 * into measured arrangements through a continuity object, and turns native pointer, focus and
 * value observations into page-scoped events. AttachInput must run before RegisterControlAdapters,
 * because every adapter becomes a target on the input router; Bind places the controls, and
 * ApplyEnvironment then measures them and applies the result. Pointer events tunnel into the
 * router, which decides who owns each contact; those decisions come back through
 * ApplyContactDecision, and scroll deltas come back through ApplyRouterScroll into Scroll, which
 * re-enters ApplyEnvironment. Hit testing, scroll-group choice and next-field focus all read the
 * continuity's last arrangement result.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

/// <summary>Native content bound to one exact rendered page setup.</summary>
public sealed partial class MobileFormContentHost : ContentControl
{
    /// <summary>
    /// Continuity owner for the bound controls. Its LastResult is the arrangement used for hit
    /// testing, scrolling and next-field search. Its NativeGeneration is compared with
    /// _boundGeneration before any measurement or scroll.
    /// </summary>
    private MobileAdaptiveContinuity? _continuity;
    private MobileLayoutRuntimeProjection? _projection;
    private MobileAdaptivePanel? _panel;
    /// <summary>
    /// Layout-ID-to-control map from the last full Bind. Bind compares the next map with it by
    /// reference to tell a rebind of the same native set from a new set.
    /// </summary>
    private IReadOnlyDictionary<Guid, Control>? _controls;
    /// <summary>
    /// These three caches back the early return in ApplyEnvironment and the measurement reuse
    /// during Scroll. A full Bind resets all of them to null, so a new control set is always
    /// measured fresh.
    /// </summary>
    private MobileLayoutEnvironment? _lastEnvironment;
    private IReadOnlyDictionary<Guid, MobileControlIntrinsic>? _lastIntrinsic;
    private IReadOnlyDictionary<Guid, MobileControlHeight>? _lastHeights;
    /// <summary>
    /// Continuity NativeGeneration captured at the last full Bind. Once the continuity moves to
    /// another generation, ApplyEnvironment returns null, Scroll does nothing, and focus
    /// observations from these controls are dropped.
    /// </summary>
    private long _boundGeneration;
    /// <summary>
    /// Starts true so the first ApplyEnvironment measures. It is set by size-relevant property
    /// changes, list-box focus, SetFocusWithinRow and InvalidateMeasurements, and it stays true
    /// after a failed evaluation.
    /// </summary>
    private bool _dirty = true;
    /// <summary>
    /// ObservationRevision seen at the end of the last ApplyEnvironment. Any newer continuity
    /// revision defeats the early return.
    /// </summary>
    private long _appliedObservationRevision;
    /// <summary>
    /// Caret row offered to Evaluate. A focused list box overrides it with its own focused-row
    /// bounds.
    /// </summary>
    private MobileLayoutRect? _focusWithinRow;
    private MobileInputRouter? _inputRouter;
    /// <summary>
    /// Page ID registered as both IDs of the page target, and stamped on every event this host
    /// raises.
    /// </summary>
    private Guid _inputPageId;
    private Func<MobileBindingToken?>? _inputToken;
    /// <summary>
    /// The exact delegate subscribed to CoordinateSpaceChanged, kept so that it can be unsubscribed
    /// later.
    /// </summary>
    private Action? _coordinateCancellation;
    /// <summary>
    /// True only while Scroll runs. It stops coordinate-space changes from cancelling gestures,
    /// allows cached measurements to be reused, and turns off propagation in Evaluate.
    /// </summary>
    private bool _suppressCoordinateCancellation;
    /// <summary>
    /// Pointer IDs that the router handed to Scroll or Compatibility ownership. These pointers are
    /// captured by this host, and their move and release events are marked handled.
    /// </summary>
    private readonly HashSet<long> _scrollOwned = [];
    /// <summary>
    /// Adapters keyed by layout ID, which is the key arrangement rows carry. Hit testing and the
    /// next-text-field search use this map.
    /// </summary>
    private readonly Dictionary<Guid, IMobileControlAdapter> _adapters = [];
    /// <summary>
    /// Adapters keyed by control ID, which is the router target ID. Contact decisions and the
    /// list-adapter currency check use this map.
    /// </summary>
    private readonly Dictionary<Guid, IMobileControlAdapter> _adaptersByControlId = [];
    /// <summary>
    /// Adapter hit at press time for each pointer. Later moves and releases keep using that
    /// adapter's frame and row, even after the pointer leaves it.
    /// </summary>
    private readonly Dictionary<long, IMobileControlAdapter> _contactAdapters = [];
    /// <summary>
    /// Buttons showing a pressed visual, per pointer. ClearPressedVisual resets them on release,
    /// capture loss or scroll takeover.
    /// </summary>
    private readonly Dictionary<long, MobileButtonView> _pressedByPointer = [];
    private readonly Dictionary<long, MobileExpanderView> _pressedExpanderByPointer = [];
    /// <summary>
    /// Sliders being dragged, per pointer. Removing an entry is paired with EndSliderTracking, so
    /// the terminal value is reported once.
    /// </summary>
    private readonly Dictionary<long, MobileSliderView> _sliderTracking = [];
    /// <summary>
    /// Holds the panel and the accessory dock in one cell, so the bottom-aligned dock overlays the
    /// panel.
    /// </summary>
    private readonly Grid _rootGrid = new();
    /// <summary>
    /// Hosts the Done button. It stays hidden until a focused text field asks for it, and
    /// PositionAccessory lifts it above keyboard rectangles.
    /// </summary>
    private readonly ContentControl _accessoryDock = new()
    {
        IsVisible = false,
        VerticalAlignment = VerticalAlignment.Bottom,
    };
    /// <summary>
    /// Text field that currently has focus. It drives the accessory's visibility and is the field
    /// the Done button returns.
    /// </summary>
    private MobileTextFieldView? _focusedTextField;

    /// <summary>Persistent native-control ownership for successful bindings.</summary>
    public MobileAdaptiveContinuity? Continuity => _continuity;
    /// <summary>Latest successful real-node arrangement.</summary>
    public MobileArrangementResult? Arrangement => _continuity?.LastResult;
    /// <summary>Gesture/scroll authority attached to this form content.</summary>
    public MobileInputRouter? InputRouter => _inputRouter;
    /// <summary>Genuine button activation withheld from gesture owners.</summary>
    public event Action<MobileControlActivation>? ControlActivationRequested;
    /// <summary>Genuine key state withheld from gesture owners.</summary>
    public event Action<MobileControlKeyChange>? ControlKeyObserved;
    /// <summary>Honestly observed logical focus movement.</summary>
    public event Action<MobileControlFocusChange>? ControlFocusChanged;
    /// <summary>Genuine single-line text plus its native echo fact.</summary>
    public event Action<MobileControlTextChange>? TextFieldTextObserved;
    /// <summary>Genuine native return request and its terminal request outcome.</summary>
    public event Func<MobileControlReturnAction, MobileEnqueueStatus>? TextFieldReturnRequested;
    /// <summary>Genuine search clear interaction; empty observed text remains non-authoritative.</summary>
    public event Action<MobileControlSearchClear>? ControlSearchCleared;
    /// <summary>Genuine native toggle state plus its exact echo fact.</summary>
    public event Action<MobileControlCheckedChange>? ControlCheckedChanged;
    /// <summary>Genuine slider value, read only at native pointer/key milestones.</summary>
    public event Action<MobileControlSliderValueChange>? ControlSliderValueChanged;
    /// <summary>Genuine native picker selection plus its exact echo fact.</summary>
    public event Action<MobileControlTimeChange>? ControlTimeChanged;
    /// <summary>Genuine native picker selection plus its exact echo fact.</summary>
    public event Action<MobileControlDateChange>? ControlDateChanged;
    /// <summary>Genuine native picker selection plus its exact echo fact.</summary>
    public event Action<MobileControlColourChange>? ControlColourChanged;
    /// <summary>Genuine native list-control selection plus its exact echo fact.</summary>
    public event Action<MobileControlListSelectionChange>? ControlListSelectionChanged;
    /// <summary>Genuine tap on a whole virtualized row.</summary>
    public event Action<MobileControlListRowPressed>? ControlListRowPressed;
    /// <summary>Genuine row button or context command on an already-validated row.</summary>
    public event Action<MobileControlListRowAction>? ControlListRowAction;
    /// <summary>Genuine native tree selection plus its exact echo fact.</summary>
    public event Action<MobileControlTreeSelectionChange>? ControlTreeSelectionChanged;
    /// <summary>Genuine native disclosure or affordance toggle.</summary>
    public event Action<MobileControlTreeExpansionChange>? ControlTreeExpansionChanged;
    /// <summary>Genuine tap on an enabled branch label which is not the disclosure button.</summary>
    public event Action<MobileControlTreeNodePressed>? ControlTreeNodePressed;
    /// <summary>Genuine native expander toggle; the echo fact matches the change.</summary>
    public event Action<MobileControlExpandedChange>? ControlExpandedChanged;

    /// <summary>Delegates this content's native live-gesture routing and pointer input to a multi-page router.</summary>
    public void AttachInput(MobileInputRouter router, Guid pageId, Func<MobileBindingToken?> token)
    {
        // Both arguments are checked before DetachInput runs, so a null argument leaves the
        // existing attachment intact.
        ArgumentNullException.ThrowIfNull(router);
        ArgumentNullException.ThrowIfNull(token);
        // Detaching first removes any previous router's targets and handlers, so a reattach never
        // leaves two routers subscribed.
        DetachInput();
        _inputRouter = router;
        _inputPageId = pageId;
        _inputToken = token;
        // The page itself becomes a target under its own ID, with the same flag values a
        // non-consuming, non-complex adapter receives.
        router.RegisterTarget(new MobileInputTarget(
            pageId,
            pageId,
            MobileInputSourceKind.Page,
            true,
            false,
            token));
        router.Scrolled += ApplyRouterScroll;
        router.ContactDecided += ApplyContactDecision;
        // Press and move tunnel with handledEventsToo, so the router sees every contact before
        // child controls can handle or swallow it.
        AddHandler(PointerPressedEvent, FeedPointerPressed, RoutingStrategies.Tunnel, true);
        AddHandler(PointerMovedEvent, FeedPointerMoved, RoutingStrategies.Tunnel, true);
        // This bubbling release handler re-feeds a touch release only while the pointer's recorded
        // contact adapter is still a button.
        AddHandler(
            PointerReleasedEvent,
            FeedButtonTouchReleased,
            RoutingStrategies.Bubble,
            true);
        // The tunnelling release handler is the normal route by which a contact ends in the
        // router.
        AddHandler(PointerReleasedEvent, FeedPointerReleased, RoutingStrategies.Tunnel, true);
        // Capture loss is direct-routed, so this handler sees losses raised on this host itself,
        // such as those for pointers it captured for scrolling.
        AddHandler(
            PointerCaptureLostEvent,
            FeedPointerCaptureLost,
            RoutingStrategies.Direct,
            true);
        // Subscribes cancellation now that a router exists. It has no effect until Bind has
        // supplied a continuity.
        AttachCoordinateCancellation();
    }

    /// <summary>Clears adapters, handlers, gestures, and coordinate authority for this content owner.</summary>
    public void DetachInput()
    {
        // A no-op when nothing is attached, so it is safe to call repeatedly.
        if (_inputRouter is null) return;
        // Active gestures are cancelled with the Disposal reason before their targets are
        // unregistered.
        _inputRouter.Cancel(MobileInputCancellationReason.Disposal, _inputPageId);
        _inputRouter.UnregisterTarget(_inputPageId, _inputPageId);
        // Every adapter target is removed and all per-pointer maps are cleared, so adapters must
        // be registered again after the next AttachInput.
        foreach (var adapter in _adapters.Values)
            _inputRouter.UnregisterTarget(adapter.ControlId, _inputPageId);
        _adapters.Clear();
        _adaptersByControlId.Clear();
        _contactAdapters.Clear();
        _pressedByPointer.Clear();
        _pressedExpanderByPointer.Clear();
        _sliderTracking.Clear();
        _inputRouter.Scrolled -= ApplyRouterScroll;
        _inputRouter.ContactDecided -= ApplyContactDecision;
        RemoveHandler(PointerPressedEvent, FeedPointerPressed);
        RemoveHandler(PointerMovedEvent, FeedPointerMoved);
        RemoveHandler(PointerReleasedEvent, FeedButtonTouchReleased);
        RemoveHandler(PointerReleasedEvent, FeedPointerReleased);
        RemoveHandler(PointerCaptureLostEvent, FeedPointerCaptureLost);
        _scrollOwned.Clear();
        _inputRouter = null;
        _inputToken = null;
        DetachCoordinateCancellation();
    }

    /// <summary>
    /// Registers the exact adapter set for this bound content. Each layout leaf remains mapped to its
    /// one retained native control.
    /// </summary>
    public void RegisterControlAdapters(IReadOnlyList<IMobileControlAdapter> adapters)
    {
        ArgumentNullException.ThrowIfNull(adapters);
        // Each adapter is registered on the router, so a router has to exist first.
        if (_inputRouter is null)
            throw new InvalidOperationException("Input must be attached before controls bind.");
        foreach (var adapter in adapters)
        {
            // True only while input is attached and this adapter is still the one mapped to its
            // control ID. List events from an adapter replaced by a later registration are
            // dropped.
            bool IsCurrentListAdapter() =>
                _inputRouter is not null
                && _adaptersByControlId.TryGetValue(adapter.ControlId, out var current)
                && ReferenceEquals(current, adapter);

            // A later adapter with the same layout or control ID overwrites the earlier entry in
            // these maps.
            _adapters[adapter.LayoutId] = adapter;
            _adaptersByControlId[adapter.ControlId] = adapter;
            // Markdown link presses are forwarded with this page's ID and the adapter's control
            // ID.
            if (adapter is MobileMarkdownViewerView markdown)
                markdown.LinkPressed += url => MarkdownLinkPressed?.Invoke(new(_inputPageId, adapter.ControlId, url));
            // Adapters of the listed types own their touches, so they are registered with the
            // third flag false. Any other type, such as a button, canvas or image viewer, gets
            // true.
            var consumesTouch = adapter is MobileTextFieldView or MobileTextAreaView
                or MobileSearchFieldView or MobileToggleSwitchView or MobileSliderView
                or MobileProgressBarView or MobileTimePickerView or MobileDatePickerView
                or MobileColourPickerView or MobileListBoxView or MobilePopupMenuView
                or MobileExpanderView or MobileTreeViewView;
            // Sliders and list boxes are also flagged for complex touch handling.
            var consumesComplexTouch = adapter is MobileSliderView or MobileListBoxView;
            // Canvases pass a live query of their TracksTouch state, and list boxes pass their
            // CanSwipeAt test. Every other adapter passes null for both.
            _inputRouter.RegisterTarget(new MobileInputTarget(
                _inputPageId,
                adapter.ControlId,
                adapter.Source,
                !consumesTouch,
                consumesComplexTouch,
                _inputToken,
                adapter is MobileCanvasView tracked ? () => tracked.TracksTouch : null,
                adapter is MobileListBoxView swipeList ? swipeList.CanSwipeAt : null));
            // Button activation carries no position, so it is reported at 0,0. Image viewers and
            // canvases report their own coordinates instead.
            if (adapter is MobileButtonView button)
                button.ActivationRequested += kind => ControlActivationRequested?.Invoke(new(
                    _inputPageId,
                    adapter.ControlId,
                    adapter.Source,
                    kind,
                    0,
                    0));
            // Expander toggles are reported with the echo revision the view supplies.
            if (adapter is MobileExpanderView expander)
                expander.ExpandedObserved += (isExpanded, echoRevision) =>
                    ControlExpandedChanged?.Invoke(new(
                        _inputPageId,
                        adapter.ControlId,
                        isExpanded,
                        echoRevision));
            if (adapter is MobileImageViewerView viewer)
                viewer.ActivationRequested += (kind, x, y) => ControlActivationRequested?.Invoke(new(
                    _inputPageId,
                    adapter.ControlId,
                    adapter.Source,
                    kind,
                    x,
                    y));
            // Canvases report both activations and raw key up and down state.
            if (adapter is MobileCanvasView canvas)
            {
                canvas.ActivationRequested += (kind, x, y) => ControlActivationRequested?.Invoke(new(
                    _inputPageId,
                    adapter.ControlId,
                    adapter.Source,
                    kind,
                    x,
                    y));
                canvas.KeyObserved += (keyName, isDown) => ControlKeyObserved?.Invoke(new(
                    _inputPageId,
                    adapter.ControlId,
                    keyName,
                    isDown));
            }

            // Kept in a local so the focus handler below can tell whether this adapter is a text
            // field.
            var field = adapter as MobileTextFieldView;
            if (field is not null)
            {
                field.TextObserved += observation => TextFieldTextObserved?.Invoke(new(
                    _inputPageId,
                    adapter.ControlId,
                    observation.Text,
                    observation.EchoRevision));
                // Returns go through HandleFieldReturn, which decides clearing and where focus
                // moves.
                field.ReturnRequested += source => HandleFieldReturn(field, source);
            }
            // Text areas report text the same way fields do, but they have no return handling.
            if (adapter is MobileTextAreaView area)
                area.TextObserved += observation => TextFieldTextObserved?.Invoke(new(
                    _inputPageId,
                    adapter.ControlId,
                    observation.Text,
                    observation.EchoRevision));

            if (adapter is MobileSearchFieldView search)
            {
                search.TextObserved += observation => TextFieldTextObserved?.Invoke(new(
                    _inputPageId,
                    adapter.ControlId,
                    observation.Text,
                    observation.EchoRevision));
                // A search return is raised with source Key and clear false, and its enqueue
                // status is ignored. Keyboard focus is then dismissed.
                search.ReturnRequested += () =>
                {
                    TextFieldReturnRequested?.Invoke(new(
                        _inputPageId,
                        adapter.ControlId,
                        search.FieldText,
                        MobileTextFieldReturnSource.Key,
                        false));
                    DismissKeyboardFocus();
                };
                // A clear request carries only the page and control IDs.
                search.ClearRequested += () => ControlSearchCleared?.Invoke(new(
                    _inputPageId,
                    adapter.ControlId));
            }
            if (adapter is MobileToggleSwitchView toggle)
                toggle.CheckedObserved += (isChecked, echoRevision) =>
                    ControlCheckedChanged?.Invoke(new(
                        _inputPageId,
                        adapter.ControlId,
                        isChecked,
                        echoRevision));
            // A value observed during a drag is tagged Tracking, and any other value is tagged
            // Terminal. EndSliderTracking sends a separate Terminal event at the end of a drag.
            if (adapter is MobileSliderView slider)
                slider.ValueObserved += (value, echoRevision) =>
                    ControlSliderValueChanged?.Invoke(new(
                        _inputPageId,
                        adapter.ControlId,
                        value,
                        slider.IsTracking
                            ? MobileSliderObservationKind.Tracking
                            : MobileSliderObservationKind.Terminal,
                        echoRevision));
            if (adapter is MobileTimePickerView timePicker)
                timePicker.TimeObserved += (time, echoRevision) =>
                    ControlTimeChanged?.Invoke(new(
                        _inputPageId,
                        adapter.ControlId,
                        time,
                        echoRevision));
            if (adapter is MobileDatePickerView datePicker)
                datePicker.DateObserved += (date, echoRevision) =>
                    ControlDateChanged?.Invoke(new(
                        _inputPageId,
                        adapter.ControlId,
                        date,
                        echoRevision));
            if (adapter is MobileColourPickerView colourPicker)
                colourPicker.ColourObserved += (colour, echoRevision) =>
                    ControlColourChanged?.Invoke(new(
                        _inputPageId,
                        adapter.ControlId,
                        colour,
                        echoRevision));
            // Popup-menu selections are raised only while this adapter is still current for its
            // control ID.
            if (adapter is MobilePopupMenuView popupMenu)
                popupMenu.SelectionObserved += (index, rowId, echoRevision) =>
                {
                    if (IsCurrentListAdapter())
                        ControlListSelectionChanged?.Invoke(new(
                            _inputPageId,
                            adapter.ControlId,
                            index,
                            echoRevision,
                            rowId));
                };
            // Selection, row press and row action from list boxes are each gated by the same
            // currency check.
            if (adapter is MobileListBoxView listBox)
            {
                listBox.SelectionObserved += (index, rowId, echoRevision) =>
                    {
                        if (IsCurrentListAdapter())
                            ControlListSelectionChanged?.Invoke(new(
                                _inputPageId,
                                adapter.ControlId,
                                index,
                                echoRevision,
                                rowId));
                    };
                listBox.RowPressedObserved += rowId =>
                    {
                        if (IsCurrentListAdapter())
                            ControlListRowPressed?.Invoke(
                                new(_inputPageId, adapter.ControlId, rowId));
                    };
                listBox.RowActionObserved += (rowId, action, actionId) =>
                    {
                        if (IsCurrentListAdapter())
                            ControlListRowAction?.Invoke(
                                new(_inputPageId, adapter.ControlId, rowId, action, actionId));
                    };
            }
            // Tree events are forwarded without a currency check.
            if (adapter is MobileTreeViewView treeView)
            {
                treeView.SelectionObserved += (nodeId, echoRevision) =>
                    ControlTreeSelectionChanged?.Invoke(new(
                        _inputPageId,
                        adapter.ControlId,
                        nodeId,
                        echoRevision));
                treeView.ExpansionObserved += (nodeId, isExpanded) =>
                    ControlTreeExpansionChanged?.Invoke(new(
                        _inputPageId,
                        adapter.ControlId,
                        nodeId,
                        isExpanded));
                treeView.NodePressedObserved += nodeId =>
                    ControlTreeNodePressed?.Invoke(new(
                        _inputPageId,
                        adapter.ControlId,
                        nodeId));
            }
            // Focusing a text field records it and refreshes the accessory. Focus on any adapter
            // view is reported as gained.
            adapter.View.GotFocus += (_, _) =>
            {
                if (field is not null)
                {
                    _focusedTextField = field;
                    UpdateAccessory();
                }
                ControlFocusChanged?.Invoke(new(_inputPageId, adapter.ControlId, true));
            };
            // The field record is cleared only if this view is the recorded field. Lost focus
            // reports the TextBox text, or null for views that are not text boxes.
            adapter.View.LostFocus += (_, _) =>
            {
                if (ReferenceEquals(_focusedTextField, adapter.View))
                {
                    _focusedTextField = null;
                    UpdateAccessory();
                }
                ControlFocusChanged?.Invoke(new(
                    _inputPageId,
                    adapter.ControlId,
                    false,
                    (adapter.View as TextBox)?.Text));
            };
        }
    }

    private void HandleFieldReturn(MobileTextFieldView field, MobileTextFieldReturnSource source)
    {
        // Example: with the clear hint true and the handler returning Accepted, the field is
        // cleared. With no subscriber, the status is null and nothing is cleared.
        var clear = field.ClearOnReturnHint;
        var status = TextFieldReturnRequested?.Invoke(new MobileControlReturnAction(
            _inputPageId,
            field.ControlId,
            field.Text ?? "",
            source,
            clear));
        if (clear && status == MobileEnqueueStatus.Accepted)
            field.ClearAcceptedReturn();
        // Focus handling depends on the return key hint. Done on the accessory, or hint 0 or 1,
        // dismisses focus. Hint 3 moves to the next editable field, or dismisses focus if none is
        // found. Hints 2, 4 and 5 schedule a keyboard reassert. Any other hint leaves focus alone.
        var drive = source == MobileTextFieldReturnSource.AccessoryDone
            || field.ReturnKeyHint is 0 or 1;
        if (drive)
        {
            DismissKeyboardFocus();
        }
        else if (field.ReturnKeyHint == 3 && !FocusNextEditableTextField(field))
        {
            DismissKeyboardFocus();
        }
        else if (field.ReturnKeyHint is 2 or 4 or 5)
        {
            field.ScheduleKeyboardReassert();
        }
    }

    /// <summary>
    /// Focusing null on the top level's focus manager clears logical focus, which ends keyboard
    /// focus on the field.
    /// </summary>
    private void DismissKeyboardFocus() =>
        TopLevel.GetTopLevel(this)?.FocusManager?.Focus(null);

    /// <summary>
    /// Walks the arrangement rows after the current field in row order and returns the Focus()
    /// result of the first interactive, writable text field.
    /// </summary>
    private bool FocusNextEditableTextField(MobileTextFieldView current)
    {
        // Without an arrangement there is nothing to search, and the method returns false.
        var result = _continuity?.LastResult;
        if (result is null) return false;
        var rows = result.Rows.ToArray();
        // If the current field has no row, the index is -1 and the search starts at the first row.
        var currentIndex = Array.FindIndex(rows, row => row.ControlId == current.LayoutId);
        for (var index = currentIndex + 1; index < rows.Length; index++)
            if (_adapters.TryGetValue(rows[index].ControlId, out var adapter)
                && adapter is MobileTextFieldView field
                && field.InteractionAllowed && !field.IsReadOnly)
                return field.Focus();
        return false;
    }

    private void UpdateAccessory()
    {
        // A null field gives false, which hides the dock.
        var wanted = _focusedTextField?.WantsDoneAccessory == true;
        if (_accessoryDock.IsVisible == wanted) return;
        _accessoryDock.IsVisible = wanted;
        // Resetting Height to NaN makes the dock size to its content again each time it is shown.
        if (wanted) _accessoryDock.Height = double.NaN;
    }

    private Control BuildAccessory()
    {
        // The button is not focusable, so tapping it does not move focus off the text field that
        // the handler returns.
        var done = new Button
        {
            Content = "Done",
            MinHeight = 44,
            MinWidth = 88,
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(8, 4),
            Focusable = false,
        };
        AutomationProperties.SetName(done, "Done");
        // The field is re-checked at click time, because focus may have changed since the dock was
        // shown.
        done.Click += (_, _) =>
        {
            var field = _focusedTextField;
            if (field?.WantsDoneAccessory == true)
                HandleFieldReturn(field, MobileTextFieldReturnSource.AccessoryDone);
        };
        return done;
    }

    /// <summary>
    /// Pointer handlers ignore points inside the visible, measured dock, so taps on Done never
    /// become router contacts.
    /// </summary>
    private bool OverAccessory(Point position) =>
        _accessoryDock.IsVisible && _accessoryDock.IsMeasureValid
        && _accessoryDock.Bounds.Contains(position);

    /// <summary>Private offered-frame caret row for the next render snapshot.</summary>
    public void SetFocusWithinRow(MobileLayoutRect? caret)
    {
        // An unchanged caret row is a no-op and does not force remeasurement.
        if (_focusWithinRow == caret) return;
        _focusWithinRow = caret;
        _dirty = true;
    }

    /// <summary>Forces a new measurement pass for one retained content owner.</summary>
    public void InvalidateMeasurements() => _dirty = true;

    /// <summary>Binds the exact generated-setup controls present on a newly rendered page.</summary>
    public void Bind(
        MobileLayoutRuntimeProjection projection,
        IReadOnlyDictionary<Guid, Control> controls,
        MobileAdaptiveContinuity continuity)
    {
        // The leaf IDs must equal the keys of the control map exactly. A missing or extra control
        // throws before any state changes.
        var expected = projection.LeafControlIds().ToArray();
        var expectedSet = expected.ToHashSet();
        if (!expectedSet.SetEquals(controls.Keys))
            throw new ArgumentException(
                "The control map must match the page layout IDs.",
                nameof(controls));

        // A render replaces this content control with the retained instance. Rebinding an identical
        // native set for a newly generated projection preserves live focus/proxy identities.
        if (_controls is not null && _controls.Count == controls.Count
            && _controls.All(pair => controls.TryGetValue(pair.Key, out var control)
                && ReferenceEquals(pair.Value, control)))
        {
            // Reusing the same instances requires the same continuity object and an unchanged
            // native generation. Otherwise the call throws.
            if (!ReferenceEquals(_continuity, continuity))
                throw new InvalidOperationException(
                    "Retained controls cannot change page continuity owners.");
            if (_boundGeneration != continuity.NativeGeneration)
                throw new InvalidOperationException(
                    "A recreated native surface requires fresh controls.");
            // Only the projection is refreshed. Panel children, event handlers and caches are left
            // as they are.
            _projection = projection;
            continuity.UpdateProjection(projection);
            _dirty = true;
            AttachCoordinateCancellation();
            return;
        }
        // Different retained owners own separate page surfaces. Do not reuse this host for them.
        if (_controls is not null
            && _controls.Values.Any(controls.Values.Contains))
            throw new InvalidOperationException(
                "Rebinding must replace the complete native control set.");

        // A full bind records the new set and captures the generation that guards every handler
        // added below.
        _projection = projection;
        _continuity = continuity;
        continuity.UpdateProjection(projection);
        _boundGeneration = continuity.NativeGeneration;
        _controls = controls;
        // A new panel is built for every full bind. Its transparent background keeps empty areas
        // hit-testable.
        var panel = new MobileAdaptivePanel
        {
            ClipToBounds = true,
            Background = Brushes.Transparent,
        };
        // Controls are added in the projection's leaf order.
        foreach (var id in expected)
        {
            var control = controls[id];
            panel.Children.Add(control);
            // Each expander learns whether its projection entry has any child IDs.
            if (control is MobileExpanderView expanderView)
                expanderView.SetContentPresent(
                    projection.ExpanderMap.TryGetValue(id, out var expanderProjection)
                    && expanderProjection.ChildIds.Count > 0);
            // Captured per control, so handlers left from an earlier generation stop reporting
            // focus.
            var boundGeneration = _boundGeneration;
            // A TextBox gets a fresh random token on each focus, and other controls pass null.
            // Focusing a list box also marks the content dirty.
            control.GotFocus += (_, _) =>
            {
                if (control is MobileListBoxView) _dirty = true;
                if (boundGeneration == continuity.NativeGeneration)
                    continuity.ObserveFocus(id, control is TextBox ? Guid.NewGuid().ToString("N") : null);
            };
            // Only the listed properties, which can change measured size or visibility, mark the
            // content dirty. SelectedIndex counts only for list boxes.
            control.PropertyChanged += (_, change) =>
            {
                if (change.Property.Name is "Text" or "Content" or "IsVisible"
                    or "IsEnabled" or "FontSize" or "FontFamily" or "FontWeight" or "Padding"
                    or "MinWidth" or "MaxWidth" or "MinHeight" or "MaxHeight" or "Source"
                    or "ItemsSource" or "IsExpanded" or "HasGestureHandlers"
                    or "VisibleRows"
                    || control is MobileListBoxView && change.Property.Name == "SelectedIndex")
                    _dirty = true;
            };
            // Continuity focus is cleared only if it still names this control, so a late
            // lost-focus event cannot erase a newer focus.
            control.LostFocus += (_, _) =>
            {
                if (boundGeneration == continuity.NativeGeneration
                    && continuity.State.FocusedControlId == id)
                    continuity.ObserveFocus(null, null);
            };
        }
        // Only columns that have a section are passed to the panel.
        panel.SetSections(projection.Columns.Where(column => column.Section is not null).Select(column => (column.Id, column.Section!)));
        _panel = panel;
        // The panel is added first and the dock second, so the dock draws above the panel.
        _rootGrid.Children.Clear();
        _rootGrid.Children.Add(panel);
        // The accessory button is built once and reused across binds.
        _accessoryDock.Content ??= BuildAccessory();
        _rootGrid.Children.Add(_accessoryDock);
        Content = _rootGrid;
        // Cached measurements belonged to the old set, so they are discarded and the content is
        // marked dirty.
        _lastEnvironment = null;
        _lastIntrinsic = null;
        _lastHeights = null;
        _dirty = true;
        // Resubscribes cancellation so the handler follows the continuity bound just now.
        AttachCoordinateCancellation();
    }

    /// <summary>Measures real nodes and applies every non-morphological coordinate change.</summary>
    public MobileArrangementResult? ApplyEnvironment(MobileLayoutEnvironment environment)
    {
        // Returns null until a full Bind has supplied every piece.
        if (_continuity is null || _projection is null || _controls is null || _panel is null)
            return null;
        // A stale generation returns null without touching the controls.
        if (_boundGeneration != _continuity.NativeGeneration) return null;
        // Router interaction metrics are updated even when the rest of the call is skipped.
        _inputRouter?.UpdateMetrics(environment.Interaction);
        // Early return: nothing is dirty, no new observation arrived, and the coordinates match
        // the last environment. The previous result is returned as is.
        if (!_dirty
            && _appliedObservationRevision == _continuity.ObservationRevision
            && _lastEnvironment is { } reused
            && MobileAdaptiveContinuity.SameCoordinates(reused, environment))
            return _continuity.LastResult;
        // Cached measurements are reused only inside Scroll, when nothing is dirty and the
        // coordinates are unchanged.
        var reuseMeasurements = _suppressCoordinateCancellation
            && !_dirty
            && _lastEnvironment is { } sameCoordinates
            && MobileAdaptiveContinuity.SameCoordinates(sameCoordinates, environment)
            && _lastIntrinsic is not null
            && _lastHeights is not null;
        _lastEnvironment = environment;
        // When measuring, each control first receives the flow direction and text scale token, so
        // intrinsic sizes reflect both.
        if (!reuseMeasurements)
        {
            foreach (var control in _controls.Values)
            {
                control.FlowDirection = environment.Direction == MobileLayoutDirection.RightToLeft
                    ? FlowDirection.RightToLeft
                    : FlowDirection.LeftToRight;
                if (control is IMobileControlAdapter typography)
                    typography.ApplyTypography(environment.TextScaleToken);
            }
        }
        var intrinsic = reuseMeasurements
            ? _lastIntrinsic!
            : MobileControlMeasurements.Intrinsic(
                _controls,
                _panel.IsArrangementHidden);
        _lastIntrinsic = intrinsic;
        // The caret row is copied, so a focused list's own row bounds replace it for this pass
        // only.
        var focusWithinRow = _focusWithinRow;
        // Propagation is off during Scroll. It also turns off when the focused list reports no
        // focused row.
        var propagate = !_suppressCoordinateCancellation;
        // Always refresh the live row's real-node caret before continuity decides whether a new
        // no-morphological-queue snapshot must be published for its other visual changes.
        if (_continuity.State.FocusedControlId is { } focused
            && _controls.TryGetValue(focused, out var focusedControl)
            && focusedControl is MobileListBoxView focusedList)
        {
            focusWithinRow = focusedList.FocusedRowBounds();
            propagate &= focusWithinRow is not null;
        }
        // Continuity calls the heights callback with its plan. The fresh heights are stored for
        // reuse by a later Scroll.
        var result = _continuity.Evaluate(
            _boundGeneration,
            environment,
            intrinsic,
            plan => reuseMeasurements
                ? _lastHeights!
                : (_lastHeights = MobileControlMeasurements.Heights(plan, _controls, _panel)),
            focusWithinRow,
            propagate);
        // After a failed evaluation the content stays dirty, so the next environment retries the
        // full measurement. It is set before the panel applies the result, so a control the apply
        // shows or hides marks the content dirty again and is remeasured as it now stands.
        _dirty = _continuity.LastFailure is not null;
        // The panel applies a result only when one exists and it has a non-default arrangement.
        if (result is not null
            && result.Arrangement != default(MobileLayoutArrangement))
        {
            // Apply native identity-preserving presentation before publishing. A render-scheduler
            // failure must not leave a completed host that never receives presentation.
            _panel.Apply(result, _controls);
        }
        // The dock is repositioned on every path past the early return, even when evaluation
        // failed.
        PositionAccessory(environment);
        // Recording the revision lets the next call take the early return if nothing else changes.
        _appliedObservationRevision = _continuity.ObservationRevision;
        return result;
    }

    private void PositionAccessory(MobileLayoutEnvironment environment)
    {
        // Falls back to the viewport height before this host has been laid out.
        var height = Bounds.Height > 0 ? Bounds.Height : environment.Viewport.Height;
        var inset = 0d;
        // Example: height 800 and a keyboard rectangle at Y 500 give an inset of 300. A rectangle
        // at Y 900, or one with zero height, is ignored. The largest inset wins.
        foreach (var rectangle in environment.Keyboard.Rectangles)
            if (rectangle.Height > 0 && rectangle.Y < height)
                inset = Math.Max(inset, height - rectangle.Y);
        _accessoryDock.Margin = new Thickness(0, 0, 0, Math.Max(0, inset));
    }

    /// <summary>Applies one released or decelerating scroll offset through real-node continuity.</summary>
    public void Scroll(MobileLayoutGroupSlot group, double offset)
    {
        // Nothing can be scrolled before a first environment has been applied.
        if (_continuity is null || _lastEnvironment is null)
            return;
        if (_boundGeneration != _continuity.NativeGeneration)
            return;
        // Set during the observation and remeasurement, so coordinate changes caused by this
        // scroll do not cancel the gesture driving it. The finally block restores the flag even if
        // evaluation throws.
        _suppressCoordinateCancellation = true;
        try
        {
            _continuity.ObserveScroll(group, offset);
            // Ensure the exact current viewport is remeasured even when focus is null and the earlier
            // durable scroll observation was ignored as a duplicate. A just-enabled list may not
            // have re-reported its content extent before this scroll begins.
            ApplyEnvironment(_lastEnvironment);
        }
        finally
        {
            _suppressCoordinateCancellation = false;
        }
    }

    /// <summary>
    /// Accepts only events whose source is this host or one of its visual descendants. Any other
    /// source is ignored by every pointer handler.
    /// </summary>
    private bool IsFormPointerSource(RoutedEventArgs e) =>
        e.Source is Visual source && (ReferenceEquals(source, this)
            || source.GetVisualAncestors().Any(ancestor => ReferenceEquals(ancestor, this)));

    private void FeedPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (_inputRouter is null || !IsFormPointerSource(e)) return;
        var position = e.GetPosition(this);
        if (OverAccessory(position)) return;
        // Pointer IDs are the platform pointer IDs, unchanged.
        var pointer = PointerId(e.Pointer);
        // The smallest visible row under the point decides the adapter. Contact is recorded even
        // for a disabled adapter, but pressed visuals are shown only when interaction is allowed.
        var adapter = AdapterAt(position);
        if (adapter is not null)
        {
            _contactAdapters[pointer] = adapter;
            if (adapter.InteractionAllowed)
            {
                if (adapter is MobileButtonView button) { _pressedByPointer[pointer] = button; button.SetPressedVisual(true); }
                if (adapter is MobileExpanderView expander)
                {
                    _pressedExpanderByPointer[pointer] = expander;
                    expander.SetPressedVisual(true);
                }
            }
            // The router receives a control-local point, whether the point is inside the adapter's
            // row, and the interaction flag. The host-relative Y goes as sourceLocalY.
            _inputRouter.Press(
                pointer,
                adapter.ControlId,
                ControlLocal(adapter, position),
                InputKind(e.Pointer),
                GroupAt(position),
                RowContains(adapter, position),
                adapter.InteractionAllowed,
                sourceLocalY: position.Y);
        }
        else
        {
            // Empty area becomes a page contact in host coordinates. It is allowed only when no
            // visible row covers the point.
            _inputRouter.Press(
                pointer,
                _inputPageId,
                new MobileInputPoint(position.X, position.Y),
                InputKind(e.Pointer),
                GroupAt(position),
                IsInside(position),
                !IsOccupied(position),
                sourceLocalY: position.Y);
        }
    }

    private void FeedPointerMoved(object? sender, PointerEventArgs e)
    {
        if (_inputRouter is null || !IsFormPointerSource(e)) return;
        var position = e.GetPosition(this);
        if (OverAccessory(position)) return;
        // The recorded contact adapter, if any, decides the point and inside test for the move.
        var decision = _inputRouter.Move(
            PointerId(e.Pointer),
            ContactPoint(e.Pointer, position),
            ContactInside(e.Pointer, position),
            sourceLocalY: position.Y);
        // The first time the router gives the pointer to Scroll or Compatibility, the pressed
        // visuals are cleared and the host captures the pointer.
        if (decision?.Owner is MobileInputOwner.Scroll or MobileInputOwner.Compatibility
            && !_scrollOwned.Contains(e.Pointer.Id))
        {
            _scrollOwned.Add(e.Pointer.Id);
            ClearPressedVisual(e.Pointer);
            e.Pointer.Capture(this);
        }
        // Moves of scroll-owned pointers are marked handled.
        if (_scrollOwned.Contains(e.Pointer.Id)) e.Handled = true;
    }

    // A normally tapped button is the activation/press-motion authority; complex controls retain
    // the original single-release contract and their own activation callbacks.
    private void FeedButtonTouchReleased(object? sender, PointerReleasedEventArgs e)
    {
        // Mouse releases are left to the tunnelling handler alone.
        if (e.Pointer.Type != PointerType.Mouse
            && _contactAdapters.GetValueOrDefault(e.Pointer.Id) is MobileButtonView)
            FeedPointerReleased(sender, e);
    }

    private void FeedPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        if (_inputRouter is null || !IsFormPointerSource(e)) return;
        var position = e.GetPosition(this);
        if (OverAccessory(position)) return;
        // The release is reported to the router before the contact record is removed, because
        // ContactPoint and ContactInside read that record.
        _inputRouter.Release(
            PointerId(e.Pointer),
            ContactPoint(e.Pointer, position),
            ContactInside(e.Pointer, position),
            sourceLocalY: position.Y);
        ClearPressedVisual(e.Pointer);
        _contactAdapters.Remove(e.Pointer.Id);
        // Releasing a scroll-owned pointer marks the event handled and drops this host's capture.
        if (_scrollOwned.Remove(e.Pointer.Id))
        {
            e.Handled = true;
            if (ReferenceEquals(e.Pointer.Captured, this)) e.Pointer.Capture(null);
        }
    }

    private void FeedPointerCaptureLost(object? sender, PointerCaptureLostEventArgs e)
    {
        if (_inputRouter is null || !IsFormPointerSource(e)) return;
        ClearPressedVisual(e.Pointer);
        _contactAdapters.Remove(e.Pointer.Id);
        // A slider still tracking this pointer sends its terminal value.
        if (_sliderTracking.Remove(e.Pointer.Id, out var trackedSlider))
            EndSliderTracking(trackedSlider);
        _scrollOwned.Remove(e.Pointer.Id);
        // The router is told about the capture loss last, after local per-pointer state is gone.
        _inputRouter.CaptureLost(e.Pointer.Id);
    }

    private void ApplyContactDecision(
        MobileInputDecision decision,
        MobileInputTarget target,
        long pointer)
    {
        // Decisions for the page target, or for IDs with no adapter, are ignored.
        if (!_adaptersByControlId.TryGetValue(target.TargetId, out var adapter)) return;
        // List boxes interpret every decision themselves, including row taps and swipes.
        if (adapter is MobileListBoxView list)
        {
            list.ApplyRowContact(decision, pointer);
            return;
        }
        // A tap toggles a toggle switch or an expander. On a slider that is not tracking, a tap
        // jumps to the value at the tap's local X.
        if (decision.Tap && adapter.InteractionAllowed)
        {
            if (adapter is MobileToggleSwitchView toggle) toggle.ToggleNative();
            else if (adapter is MobileExpanderView expander) expander.ToggleNative();
            else if (adapter is MobileSliderView slider && !slider.IsTracking)
                slider.ApplyNativeValue(slider.ValueForLocalX(
                    decision.Snapshot.SourceLocalPosition.X));
        }
        // The rest of the method handles slider drags. Other adapters stop here.
        if (adapter is not MobileSliderView draggedSlider) return;
        if (decision.Cancelled)
        {
            if (_sliderTracking.Remove(pointer)) EndSliderTracking(draggedSlider);
            return;
        }
        // Decisions that are neither a drag step nor a final drag leave tracking unchanged.
        if (!decision.DragChanged && !decision.DragFinal) return;
        // A slider that becomes disabled mid-drag ends tracking without applying a value.
        if (!draggedSlider.InteractionAllowed)
        {
            if (_sliderTracking.Remove(pointer)) EndSliderTracking(draggedSlider);
            return;
        }
        // Example: a DragChanged decision starts tracking and applies the value at the local X. A
        // later DragFinal applies the last value, then ends tracking and reports Terminal.
        draggedSlider.SetTracking(true);
        _sliderTracking[pointer] = draggedSlider;
        draggedSlider.ApplyNativeValue(draggedSlider.ValueForLocalX(decision.Snapshot.SourceLocalPosition.X));
        if (decision.DragFinal && _sliderTracking.Remove(pointer))
            EndSliderTracking(draggedSlider);
    }

    private void EndSliderTracking(MobileSliderView slider)
    {
        // Tracking is cleared before the event, so the terminal value event carries no tracking
        // state.
        slider.SetTracking(false);
        ControlSliderValueChanged?.Invoke(new MobileControlSliderValueChange(
            _inputPageId,
            slider.ControlId,
            slider.Value,
            MobileSliderObservationKind.Terminal));
    }

    private void ClearPressedVisual(IPointer pointer)
    {
        // Removing an entry clears its pressed visual, so each press is undone only once.
        if (_pressedByPointer.Remove(pointer.Id, out var button)) button.SetPressedVisual(false);
        if (_pressedExpanderByPointer.Remove(pointer.Id, out var expander))
            expander.SetPressedVisual(false);
    }

    private IMobileControlAdapter? AdapterAt(Point position)
    {
        var result = _continuity?.LastResult;
        if (result is null) return null;
        IMobileControlAdapter? best = null;
        var bestArea = double.PositiveInfinity;
        // Example: a parent row of 100 by 200, with area 20000, contains a child row of 50 by 40,
        // with area 2000. A press inside both picks the child. On equal areas, the first row seen
        // wins.
        foreach (var row in result.Rows)
        {
            // Rows with empty visible bounds, or with no registered adapter, cannot be hit.
            if (row.VisibleBounds.IsEmpty
                || !_adapters.TryGetValue(row.ControlId, out var adapter)) continue;
            var bounds = new Rect(
                row.VisibleBounds.X,
                row.VisibleBounds.Y,
                row.VisibleBounds.Width,
                row.VisibleBounds.Height);
            if (!bounds.Contains(position)) continue;
            // Prefer the smallest containing control when a visual proxy owns its parent's row.
            var area = bounds.Width * bounds.Height;
            if (area >= bestArea) continue;
            bestArea = area;
            best = adapter;
        }
        return best;
    }

    /// <summary>
    /// A pointer pressed on an adapter keeps reporting in that adapter's local frame. Other
    /// pointers use host coordinates.
    /// </summary>
    private MobileInputPoint ContactPoint(IPointer pointer, Point position) =>
        _contactAdapters.TryGetValue(pointer.Id, out var adapter)
            ? ControlLocal(adapter, position) : new(position.X, position.Y);

    /// <summary>
    /// The inside test follows the same split: the adapter's row for a recorded contact, the host
    /// bounds otherwise.
    /// </summary>
    private bool ContactInside(IPointer pointer, Point position) =>
        _contactAdapters.TryGetValue(pointer.Id, out var adapter)
            ? RowContains(adapter, position) : IsInside(position);

    private MobileInputPoint ControlLocal(IMobileControlAdapter adapter, Point position)
    {
        // Example: a frame at 20,100 and a point at 30,130 give 10,30. Without a panel the frame
        // origin is 0,0.
        var frame = _panel?.FrameOf(adapter.View) ?? default;
        return new MobileInputPoint(position.X - frame.X, position.Y - frame.Y);
    }

    private bool RowContains(IMobileControlAdapter adapter, Point position)
    {
        // The first row with the adapter's layout ID is used. No row, or an empty row, counts as
        // outside.
        var row = _continuity?.LastResult?.Rows
            .FirstOrDefault(row => row.ControlId == adapter.LayoutId);
        return row is not null && !row.VisibleBounds.IsEmpty && new Rect(
            row.VisibleBounds.X,
            row.VisibleBounds.Y,
            row.VisibleBounds.Width,
            row.VisibleBounds.Height).Contains(position);
    }

    private void ApplyRouterScroll(MobileScrollUpdate update)
    {
        // Updates for other pages, or arriving before any arrangement exists, are ignored.
        if (update.PageId != _inputPageId || _continuity?.LastResult is not { } arrangement)
            return;
        // Compact arrangements have one scroll offset. Otherwise the update's group picks the
        // primary or secondary offset, and a missing group counts as 0.
        var current = arrangement.Arrangement == MobileLayoutArrangement.Compact
            ? arrangement.CompactActualScroll
            : update.Group == MobileLayoutGroupSlot.Primary
                ? arrangement.Primary?.ActualScroll ?? 0
                : arrangement.Secondary?.ActualScroll ?? 0;
        // Any pull is reported together with the offset from before this scroll.
        if (update.Pull is { } pull) ObservePull(pull, current);
        // Example: a current offset of 120 and a delta of -200 target 0, because negative offsets
        // are clamped.
        Scroll(update.Group, Math.Max(0, current + update.Delta));
        var applied = _continuity.LastResult;
        var actual = applied?.Arrangement == MobileLayoutArrangement.Compact
            ? applied.CompactActualScroll
            : update.Group == MobileLayoutGroupSlot.Primary
                ? applied?.Primary?.ActualScroll ?? 0
                : applied?.Secondary?.ActualScroll ?? 0;
        // A non-zero delta that left the offset unchanged stops momentum. Example: at offset 0 a
        // delta of -30 targets 0 again, and momentum stops.
        if (update.Delta != 0 && actual == current) _inputRouter?.StopScrollMomentum(_inputPageId);
    }

    private bool IsInside(Point position)
    {
        var bounds = Bounds;
        // Positions are relative to this host, so its bounds are rebuilt at the origin.
        bounds = new Rect(bounds.Size);
        return bounds.Contains(position);
    }

    /// <summary>
    /// True when any visible row covers the point. FeedPointerPressed uses this to disallow page
    /// contacts over controls.
    /// </summary>
    private bool IsOccupied(Point position)
    {
        var result = _continuity?.LastResult;
        if (result is null) return false;
        foreach (var row in result.Rows)
        {
            if (row.VisibleBounds.IsEmpty) continue;
            var bounds = new Rect(
                row.VisibleBounds.X,
                row.VisibleBounds.Y,
                row.VisibleBounds.Width,
                row.VisibleBounds.Height);
            if (bounds.Contains(position)) return true;
        }
        return false;
    }

    private MobileLayoutGroupSlot GroupAt(Point position)
    {
        // The secondary group applies only in column arrangements, at or to the right of the
        // secondary column's left edge. No right edge is checked here.
        var result = _continuity?.LastResult;
        return result is not null
            && result.Arrangement == MobileLayoutArrangement.Columns
            && result.Secondary?.Bounds is { } secondary
            && position.X >= secondary.X
            ? MobileLayoutGroupSlot.Secondary
            : MobileLayoutGroupSlot.Primary;
    }

    private static long PointerId(IPointer pointer) => pointer.Id;

    /// <summary>
    /// Pen maps to stylus. Mouse and any other type map to pointer.
    /// </summary>
    private static MobileInputKind InputKind(IPointer pointer) => pointer.Type switch
    {
        PointerType.Touch => MobileInputKind.Touch,
        PointerType.Pen => MobileInputKind.Stylus,
        _ => MobileInputKind.Pointer,
    };

    private void AttachCoordinateCancellation()
    {
        // Unsubscribing first keeps exactly one handler attached across repeated Bind and
        // AttachInput calls.
        DetachCoordinateCancellation();
        if (_continuity is null || _inputRouter is null) return;
        // The page ID is captured when the handler is attached.
        var pageId = _inputPageId;
        Action handler = () =>
        {
            // A coordinate-space change cancels the page's gestures, except while Scroll is
            // applying its own offset.
            if (!_suppressCoordinateCancellation)
                _inputRouter?.Cancel(
                    MobileInputCancellationReason.CoordinateSpace,
                    pageId);
        };
        _continuity.CoordinateSpaceChanged += handler;
        _coordinateCancellation = handler;
    }

    private void DetachCoordinateCancellation()
    {
        // Nothing to remove when no handler was recorded or no continuity exists.
        if (_coordinateCancellation is null || _continuity is null) return;
        _continuity.CoordinateSpaceChanged -= _coordinateCancellation;
        _coordinateCancellation = null;
    }

    protected override void OnPointerWheelChanged(PointerWheelEventArgs e)
    {
        base.OnPointerWheelChanged(e);
        // A wheel turn stops any touch momentum before it applies its own offset.
        _inputRouter?.StopScrollMomentum(_inputPageId);
        var result = _continuity?.LastResult;
        if (result is null || _lastEnvironment is null) return;
        var position = e.GetPosition(this).X;
        // The wheel picks the secondary group only inside that column's horizontal span in a
        // column arrangement.
        var group = result.Arrangement == MobileLayoutArrangement.Columns
            && result.Secondary?.Bounds is { } secondary
            && position >= secondary.X && position < secondary.Right
                ? MobileLayoutGroupSlot.Secondary
                : MobileLayoutGroupSlot.Primary;
        var current = result.Arrangement == MobileLayoutArrangement.Compact
            ? result.CompactActualScroll
            : group == MobileLayoutGroupSlot.Primary
                ? result.Primary?.ActualScroll ?? 0
                : result.Secondary?.ActualScroll ?? 0;
        // Each unit of vertical wheel delta moves 40 units. Example: from 100, a delta of 1 gives
        // 60, and a delta of -3 gives 220. Negative targets are clamped to 0.
        Scroll(group, Math.Max(0, current - e.Delta.Y * 40));
        e.Handled = true;
    }

    /// <summary>Captures this content's transformed frame in window coordinates.</summary>
    public MobileLayoutRect CaptureFrame(Visual window)
    {
        // Throws when this host is not in the window's visual tree, because no translated origin
        // is available.
        var origin = this.TranslatePoint(new Point(0, 0), window)
            ?? throw new InvalidOperationException("The form content is not attached to this window.");
        return new MobileLayoutRect(origin.X, origin.Y, Bounds.Width, Bounds.Height);
    }

    /// <summary>
    /// Converts captured window facts into the content coordinate system and safely preserves other
    /// durable environment fields.
    /// </summary>
    public MobileLayoutEnvironment CaptureEnvironment(
        Visual window,
        MobileLayoutInsets residualSafeInsets,
        MobileLayoutDirection direction,
        string textScaleToken,
        MobileKeyboardState windowKeyboard,
        IReadOnlyList<MobileLayoutRect> windowExclusions,
        MobileInteractionMetrics interaction,
        double displayScale)
    {
        // Example: with a frame origin Y of 80, a keyboard rectangle at window Y 600 becomes 520
        // in content coordinates. Exclusions are shifted the same way, and the viewport size is
        // the frame size.
        var frame = CaptureFrame(window);
        return new MobileLayoutEnvironment(
            new MobileLayoutSize(frame.Width, frame.Height),
            displayScale,
            residualSafeInsets,
            direction,
            textScaleToken,
            new MobileKeyboardState(
                windowKeyboard.Classification,
                windowKeyboard.Rectangles.Select(rectangle =>
                    new MobileLayoutRect(
                        rectangle.X - frame.X,
                        rectangle.Y - frame.Y,
                        rectangle.Width,
                        rectangle.Height)).ToArray()),
            windowExclusions.Select(rectangle => new MobileLayoutRect(
                rectangle.X - frame.X,
                rectangle.Y - frame.Y,
                rectangle.Width,
                rectangle.Height)).ToArray(),
            interaction);
    }
}
