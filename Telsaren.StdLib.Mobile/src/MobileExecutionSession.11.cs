/*
 * Registers the script-visible mobile types (application, page, navigation, tabs, navigation event
 * args) with the VM and maps their native properties and methods onto host-side page, stack and
 * control state. It also provides the MessageBox and Canvas natives and checkpoint capture.
 * Asynchronous natives create a VM task for the host, root it with Retain and track it in
 * _pendingTasks. When the host-side Task finishes, the result is posted back to resolve or fault
 * the script task, and the root is released. Canvas painting is driven by pending, queued and
 * painting flags on each control's state, so repeated requests collapse into a bounded number of
 * paints. Checkpoints are captured once Ready has completed and record each stack's restorable
 * prefix of pages.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Telsaren.VM;
using Telsaren.Compiler;
using Telsaren.Runtime.UI;
using Telsaren.VM.Hosting;
using Telsaren.Mobile.Layout;
using SkiaSharp;

namespace Telsaren.StdLib.Mobile;

public sealed partial class MobileExecutionSession {
    private const int MessageWatchdogMilliseconds = 500;
    /// <summary>
    /// Null means checkpointing is off; EnableCheckpoints may only set it before startup, and
    /// CloseCheckpoints clears it.
    /// </summary>
    private MobileCheckpointService? _checkpoints;
    /// <summary>
    /// Source of MessageBox binding ids; incremented with overflow checking so every message gets a
    /// distinct id for presentation cancel and dismissal calls.
    /// </summary>
    private long _nextBinding;
    private readonly IMobileHostServices _host;
    private readonly MobileCompilationManifest _manifest;
    private readonly MobilePresentationSession _presentation;
    private readonly MobileReconstruction _reconstruction;
    private MobileVisibility _initialVisibility;
    private readonly int _observationLimit;
    private int _pendingObservations;
    private Value _app;
    private Value _tabs;
    private bool _started, _disposed;
    /// <summary>
    /// Volatile because these flags are read from lambdas the VM or host may call outside the
    /// posting path; _busy backs IsNavigating and blocks checkpoint capture mid-navigation.
    /// </summary>
    private volatile bool _busy, _isDarkMode;
    private bool _appearanceEventsEnabled;
    private volatile bool _closing;
    /// <summary>
    /// Index into _stacks of the selected tab; reported by SelectedIndex and used as the selected
    /// stack in checkpoints.
    /// </summary>
    private int _selected;
    private long _transition;
    private int _termination;
    private TaskCompletionSource _presentationAvailable = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private bool _projectionDirty, _projectionRunning;
    private bool _foregroundSuspended;
    private MobileNavigationSnapshot? _committedSnapshot;
    private bool _importRunning;
    private long _importBytesCopied;
    private volatile bool _debuggerSuppressingInput;
    /// <summary>
    /// Wires the mobile runtime into _vm: shared registries first, then import, control, picture
    /// and graphics natives, then the mobile base classes and their native members, and finally
    /// MessageBox.
    /// </summary>
    private void RegisterRuntime() {
        StdLibRegistry.RegisterMobileExecutionCore(_vm);
        _vm.IsDarkModeProvider = () => _isDarkMode;
        _vm.MobileStoragePaths = _host.Paths;
        MobilePersistence.Register(_vm);
        RegisterImportRuntime();
        RegisterControlRuntime();
        RegisterPictureRuntime();
        RegisterGraphicsRuntime();
        _vm.TryGetGlobal("Application", out var application);
        // MobileApplication is abstract and derives from the VM's Application global, so script
        // apps subclass it and inherit the base application members.
        var appBase = new TelsarenClass("MobileApplication") { IsAbstract = true };
        appBase.InheritFrom(application.AsClass);
        foreach (var name in new[] { "Opening", "Activated", "Deactivated", "Backgrounded", "Foregrounded", "Closing" })
            appBase.DeclareEvent(name);
        _vm.RegisterBuiltInClass(appBase);
        var pageBase = new TelsarenClass("MobilePage");
        // Declared field read by StopOwnedTimers; it starts as Nothing, which StopOwnedTimers
        // treats as no timers.
        pageBase.AddDeclaredField("$mobileOwnedTimers", Value.NothingValue);
        foreach (var name in new[] { "Opening", "Navigating", "NavigatedFrom", "NavigatedTo", "Restoring", "Tapped", "LongPressed" })
            pageBase.DeclareEvent(name);
        _vm.RegisterBuiltInClass(pageBase);
        _vm.RegisterBuiltInClass(new TelsarenClass("MobileNavigation") { IsAbstract = true });
        var tabsBase = new TelsarenClass("MobileTabs") { IsAbstract = true };
        tabsBase.DeclareEvent("SelectionChanged");
        _vm.RegisterBuiltInClass(tabsBase);
        var navigationArgsBase = new TelsarenClass("MobileNavigationEventArgs") { IsAbstract = true };
        navigationArgsBase.AddDeclaredField("$source", Value.NothingValue);
        navigationArgsBase.AddDeclaredField("$destination", Value.NothingValue);
        _vm.RegisterBuiltInClass(navigationArgsBase);
        _vm.RegisterBuiltInClass(new TelsarenClass("MobileNavigationKind") { IsAbstract = true, IsModule = true });
        // Each MobileNavigationKind member becomes a shared property returning its numeric value,
        // the same number NavigationEventArgs.Kind reports, so scripts can compare the two.
        foreach (var kind in Enum.GetValues<MobileNavigationKind>())
            _vm.RegisterNativeSharedProperty("MobileNavigationKind", kind.ToString(), (_, _) => Value.Int((long)kind));
        _vm.RegisterNativeMethod("MobilePage", "Constructor", 0, (_, args) => {
            // Rejects page construction the runtime does not allow; the constructor itself adds
            // nothing beyond this check.
            MobileExecutionRuntimeValidation.ValidateControlCreation(args[0]);
            return Value.NothingValue;
        });
        _vm.RegisterNativeProperty("MobileApplication", "Tabs", (_, _) => _tabs);
        _vm.RegisterNativeProperty("MobilePage", "Application", (_, _) => _app);
        // Yields Nothing when the page is not on any stack, instead of throwing.
        _vm.RegisterNativeProperty("MobilePage", "Navigation", (_, args) => Page(args[0]).Stack?.Navigator ?? Value.NothingValue);
        _vm.RegisterNativeProperty("MobilePage", "Header", (_, args) => Value.Str(Page(args[0]).Header));
        _vm.RegisterNativePropertySetter("MobilePage", "Header", (_, args) => {
            Page(args[0]).Header = args[1].AsString;
            return args[1];
        });
        _vm.RegisterNativeProperty("MobilePage", "RestorationEnabled", (_, args) => Value.Bool(Page(args[0]).RestorationEnabled));
        _vm.RegisterNativePropertySetter("MobilePage", "RestorationEnabled", (_, args) => {
            Page(args[0]).RestorationEnabled = args[1].AsBool;
            return args[1];
        });
        _vm.RegisterNativeProperty("MobilePage", "RestorationState", (_, args) => Value.Str(Page(args[0]).RestorationState));
        _vm.RegisterNativePropertySetter("MobilePage", "RestorationState", (_, args) => {
            Page(args[0]).RestorationState = args[1].AsString;
            return args[1];
        });
        _vm.RegisterNativeProperty(
            "MobileNavigation",
            "CanGoBack",
            (_, args) => Value.Bool(Navigator(args[0]).Pages.Count > 1));
        _vm.RegisterNativeProperty(
            "MobileNavigation",
            "StackDepth",
            (_, args) => Value.Int(Navigator(args[0]).Pages.Count));
        _vm.RegisterNativeProperty(
            "MobileNavigation",
            "CurrentPage",
            (_, args) => {
                var stack = Navigator(args[0]);
                // The last element of Pages is the top of the stack, i.e. the visible page.
                return Value.Obj(stack.Pages[^1].Instance);
            });
        _vm.RegisterNativeProperty(
            "MobileNavigation",
            "IsNavigating",
            (_, args) => {
                // Resolved only to throw on a stale navigator; the busy flag itself is
                // session-wide, not per navigator.
                _ = Navigator(args[0]);
                return Value.Bool(_busy);
            });
        foreach (var kind in new[] { MobileNavigationKind.Push, MobileNavigationKind.Pop,
            MobileNavigationKind.PopToRoot, MobileNavigationKind.Replace }) {
            // Push and Replace take a page argument, so their arity is 1. Pop and PopToRoot take
            // none, so supplied is Nothing and reaches Navigate as null.
            _vm.RegisterNativeMethod(
                "MobileNavigation",
                kind.ToString(),
                kind is MobileNavigationKind.Push or MobileNavigationKind.Replace ? 1 : 0,
                (_, args) => {
                    var navigator = args[0];
                    var supplied = args.Length > 1 ? args[1] : Value.NothingValue;
                    // The page and navigator are resolved when NativeTask invokes the operation,
                    // and the script receives a task carrying Navigate's boolean result.
                    return NativeTask(() => Navigate(kind, supplied.IsNothing ? null : Page(supplied), 0, MobileNavigationRoute.Programmatic, Navigator(navigator)));
                });
        }
        _vm.RegisterNativeProperty("MobileTabs", "Count", (_, _) => Value.Int(_stacks.Count));
        _vm.RegisterNativeProperty("MobileTabs", "SelectedIndex", (_, _) => Value.Int(_selected));
        _vm.RegisterNativeProperty("MobileTabs", "IsNavigating", (_, _) => Value.Bool(_busy));
        _vm.RegisterNativeMethod("MobileTabs", "Select", 1, (_, args) => {
            if (!args[1].IsNumber)
                throw Error("MobileTabs.Select requires an index.");
            // Valid indices are 0 to Count minus 1; with three tabs, Select(2) proceeds while
            // Select(3) or Select(-1) throws before any task is created.
            long requested = args[1].AsInt, target = requested >= 0 && requested < _stacks.Count ? requested : throw Error("MobileTabs index is outside its range.");
            return NativeTask(() => Navigate(MobileNavigationKind.Select, null, target, MobileNavigationRoute.Programmatic));
        });
        _vm.RegisterNativeProperty("MobileNavigationEventArgs", "Kind", (_, args) => Value.Int((long)Args(args[0]).Kind));
        _vm.RegisterNativeProperty("MobileNavigationEventArgs", "SourcePage", (_, args) => Args(args[0]).Source is { } source ? Value.Obj(source.Instance) : Value.NothingValue);
        _vm.RegisterNativeProperty("MobileNavigationEventArgs", "DestinationPage", (_, args) => Args(args[0]).Destination is { } destination ? Value.Obj(destination.Instance) : Value.NothingValue);
        _vm.RegisterNativeProperty("MobileNavigationEventArgs", "Cancel", (_, args) => Value.Bool(Args(args[0]).Cancel));
        _vm.RegisterNativePropertySetter("MobileNavigationEventArgs", "Cancel", (_, args) => {
            // Handlers set Cancel on the shared NavigationArgs to veto the navigation that raised
            // the event.
            Args(args[0]).Cancel = args[1].AsBool;
            return args[1];
        });
        _vm.RegisterNativeMethod("MobilePage", "OwnTimer", 1, (_, args) => {
            // Only timers already present in _timerOwners can be owned; any other object is
            // rejected.
            if (!_timerOwners.TryGetValue(args[1].AsObject, out var owns))
                throw Error("Mobile.Timer is the only ownable timer.");
            // The owner is held weakly, so a timer whose previous page has been collected counts
            // as free and another page may claim it.
            if (owns.TryGetTarget(out var ownedBy) && ownedBy != Page(args[0]))
                throw Error("This Timer is already owned by another page.");
            // The entry is removed before adding, which keeps one entry per timer when the same
            // page re-owns it or a dead owner is replaced.
            _timerOwners.Remove(args[1].AsObject);
            _timerOwners.Add(args[1].AsObject, new WeakReference<PageState>(Page(args[0])));
            return args[1];
        });
        // Runs before any native timer starts. Unowned timers, and timers whose owner has been
        // collected, pass; a timer owned by an inactive page throws.
        _vm.NativeTimerStarting = timer => {
            if (_timerOwners.TryGetValue(timer, out var owner)
                && owner.TryGetTarget(out var page)
                && !page.Active)
                throw Error("A page-owned timer can only start while its page is active.");
        };
        RegisterMessageBoxRuntime();
    }

    private void RegisterMessageBoxRuntime() {
        _vm.DefineNative("MessageBox", 1, (_, args) => {
            // A TelsarenString object is read through MobilePersistence; any other value uses its
            // plain string form.
            string message = args[0].IsObject && args[0].AsObject.IsInstanceOf("TelsarenString")
                ? MobilePersistence.ReadString(args[0])
                : args[0].AsString;
            var completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            var task = _vm.CreateTaskForHost();
            var value = Value.Task(task);
            // Rooting keeps the script task alive while only the host refers to it; every exit
            // path below releases the root exactly once.
            var root = Retain(value);
            var binding = checked(++_nextBinding);
            _pendingTasks.Add(task);
            // Terminating faults the task at once. Closing cancels the binding and resolves with
            // Nothing. Otherwise the message is posted tagged with the current presentation
            // generation.
            void Bind() {
                if (_host.Termination.IsTerminating) {
                    FaultTask(task, "The Mobile app is terminating.");
                    _pendingTasks.Remove(task);
                    _vm.ReleaseHostRoot(root);
                    return;
                }
                if (_closing) {
                    _presentation.Cancel(binding);
                    _vm.ResolveTask(task, Value.NothingValue);
                    _pendingTasks.Remove(task);
                    _vm.ReleaseHostRoot(root);
                    return;
                }
                PostMessageToPresentation(
                    new MobilePresentationToken(binding, _presentation.Token.Generation),
                    message,
                    completion);
            }
            Bind();
            // The continuation runs on the thread pool and then uses Post to touch VM state; it
            // fires only after the presentation completes the completion source.
            _ = completion.Task.ContinueWith(_ => Post(() => {
                bool cancelled = completion.Task.IsCanceled;
                // Successful dismissal and cancellation both resolve the script task with Nothing;
                // only a faulted completion faults it.
                if (completion.Task.IsCompletedSuccessfully) {
                    if (!_closing && _presentation.TryCompleteDismissed(binding)) _vm.ResolveTask(task, Value.NothingValue);
                    else _vm.ResolveTask(task, Value.NothingValue);
                } else if (cancelled) _vm.ResolveTask(task, Value.NothingValue);
                else FaultTask(task, "The Mobile MessageBox dismissal failed.");
                if (!MobilePresentationSession.IsTerminal(_presentation.State))
                    _presentation.TryFailPresentation(binding, "The Mobile MessageBox dismissal failed.");
                _pendingTasks.Remove(task);
                _vm.ReleaseHostRoot(root);
            }), TaskScheduler.Default);
            return value;
        });
    }

    /// <summary>
    /// Non-execution surfaces complete immediately so the script's awaited MessageBox task does not
    /// wait for a dismissal that cannot come.
    /// </summary>
    private void PostMessageToPresentation(
        MobilePresentationToken token,
        string message,
        TaskCompletionSource completion) {
        _presentation.Post(token, surface => {
            if (surface is IMobileExecutionPresentation execution)
                execution.ShowMessage(message, () => completion.TrySetResult());
            else completion.TrySetResult();
        });
    }

    /// <summary>
    /// Calls Stop by name on each element of the page's owned-timer array; the loop is skipped when
    /// the field is not an array.
    /// </summary>
    private void StopOwnedTimers(PageState page) {
        if (page.Instance.TryGetField("$mobileOwnedTimers", out var timers) && timers.IsArray) {
            foreach (var value in timers.AsArray) _vm.InvokeByName(value, "Stop", ReadOnlySpan<Value>.Empty);
        }
    }

    /// <summary>
    /// Accepts only objects registered in _pages, so a page instance unknown to the session is
    /// rejected.
    /// </summary>
    private PageState Page(Value value) => value.IsObject && _pages.TryGetValue(value.AsObject, out var page) ? page : throw Error("A live MobilePage is required.");

    /// <summary>
    /// Any navigator is treated as stale once _ending is set, even if it is still registered.
    /// </summary>
    private StackState Navigator(Value value) => !_ending && value.IsObject && _navigators.TryGetValue(value.AsObject, out var stack) ? stack : throw Error("The Mobile navigator is stale.");

    /// <summary>
    /// The factory runs only for unregistered objects and throws, so only args created by the
    /// session are accepted and nothing new is added.
    /// </summary>
    private NavigationArgs Args(Value value) => _navigationArgs.GetValue(value.AsObject, _ => throw Error("Invalid navigation arguments."));

    private Value NewHostObject(string name) => _vm.CreateBuiltInInstanceForHost(name);

    /// <summary>
    /// Wraps a host Task&lt;bool&gt; as a rooted VM task. On success the task is resolved with the
    /// boolean; on cancellation or failure it is faulted with a fixed message. Finish untracks and
    /// unroots it in every case.
    /// </summary>
    private Value NativeTask(Func<Task<bool>> operation) {
        var task = _vm.CreateTaskForHost();
        var value = Value.Task(task);
        var root = Retain(value);
        _pendingTasks.Add(task);
        void Begin() {
            if (_host.Termination.IsTerminating) {
                FaultTask(task, "The Mobile app is terminating.");
                Finish();
                return;
            }
            _ = operation().ContinueWith(completed => {
                Post(() => {
                    if (completed.IsCompletedSuccessfully) _vm.ResolveTask(task, Value.Bool(completed.Result));
                    else FaultTask(task, completed.IsCanceled ? "The Mobile navigation task was cancelled." : "The Mobile navigation operation failed.");
                    Finish();
                });
            }, TaskScheduler.Default);
        }
        void Finish() {
            _pendingTasks.Remove(task);
            _vm.ReleaseHostRoot(root);
        }
        Begin();
        return value;
    }

    private void RegisterCanvasRuntime() {
        _vm.RegisterNativeProperty("Canvas", "PreferredHeight", (_, args) => Value.Dbl(State(args[0]).CanvasPreferredHeight));
        // Each setter stores the new value and posts the control state so the presentation sees
        // the change.
        _vm.RegisterNativePropertySetter("Canvas", "PreferredHeight", (_, args) => { var state = State(args[0]); state.CanvasPreferredHeight = args[1].AsDouble; PostControlState(state); return args[1]; });
        _vm.RegisterNativeProperty("Canvas", "Width", (_, args) => Value.Dbl(State(args[0]).CanvasWidth));
        _vm.RegisterNativeProperty("Canvas", "Height", (_, args) => Value.Dbl(State(args[0]).CanvasHeight));
        _vm.RegisterNativeProperty("Canvas", "ScaleFactor", (_, args) => Value.Dbl(State(args[0]).CanvasScale));
        _vm.RegisterNativeProperty("Canvas", "AllowFocus", (_, args) => Value.Bool(State(args[0]).CanvasAllowFocus));
        _vm.RegisterNativePropertySetter("Canvas", "AllowFocus", (_, args) => { var state = State(args[0]); state.CanvasAllowFocus = args[1].AsBool; PostControlState(state); return args[1]; });
        _vm.RegisterNativeProperty("Canvas", "AllowFocusRing", (_, args) => Value.Bool(State(args[0]).CanvasAllowFocusRing));
        _vm.RegisterNativePropertySetter("Canvas", "AllowFocusRing", (_, args) => { var state = State(args[0]); state.CanvasAllowFocusRing = args[1].AsBool; PostControlState(state); return args[1]; });
        _vm.RegisterNativeProperty("Canvas", "Backdrop", (_, args) => State(args[0]).CanvasBackdrop);
        _vm.RegisterNativePropertySetter("Canvas", "Backdrop", (_, args) => {
            var value = args[1];
            // Only Nothing or an instance whose runtime type is assignable to Picture is allowed.
            if (!value.IsNothing && (!value.IsObject || !_vm.IsRuntimeTypeAssignableTo(value.AsObject.Class.Name, "Picture")))
                throw new RuntimeError("Canvas.Backdrop requires a Picture or Nothing.", SourceLocation.None, ErrorCategory.Type);
            var state = State(args[0]);
            // The new value is retained before the old one is released, so assigning the same
            // Picture again keeps its retain count positive.
            if (!value.IsNothing) _vm.RetainValueForNativeStorage(value);
            if (!state.CanvasBackdrop.IsNothing) _vm.ReleaseValueFromNativeStorage(state.CanvasBackdrop);
            state.CanvasBackdrop = value;
            ScheduleCanvasPaint(state);
            return value;
        });
        _vm.RegisterNativeProperty("Canvas", "BackdropStretch", (_, args) => Value.Int((long)State(args[0]).CanvasBackdropStretch));
        _vm.RegisterNativePropertySetter("Canvas", "BackdropStretch", (_, args) => {
            // The upper bound passed to ValidateEnumSetter is the last MobilePictureStretch index,
            // so the accepted range follows the enum's member count.
            var state = State(args[0]); state.CanvasBackdropStretch = (int)ValidateEnumSetter(args[1], Enum.GetValues<MobilePictureStretch>().Length - 1); ScheduleCanvasPaint(state); return args[1]; });
        _vm.RegisterNativeMethod("Canvas", "Refresh", 0, (_, args) => { RefreshCanvas(State(args[0])); return Value.NothingValue; });
        // The four-argument overload ignores its rectangle and repaints the whole canvas, like the
        // parameterless one.
        _vm.RegisterNativeMethod("Canvas", "Refresh", 4, (_, args) => { RefreshCanvas(State(args[0])); return Value.NothingValue; });
        _vm.RegisterNativeMethod("Canvas", "ToPicture", 0, (_, args) => {
            var state = State(args[0]).CanvasFrame;
            // The bitmap is copied so later paints do not change the returned Picture; before the
            // first frame this returns Nothing.
            return state is null ? Value.NothingValue : CreatePictureValue(new MobilePictureState { Raster = new MobilePictureRaster(state.Raster.Bitmap.Copy()), Width = state.Width, Height = state.Height, ScaleFactor = state.ScaleFactor, HasAlpha = true });
        });
    }

    /// <summary>
    /// The token is checked before posting and again inside the posted work, because the
    /// presentation may be replaced while the work waits in the queue.
    /// </summary>
    public void ObserveCanvasGeometry(Guid pageId, Guid controlId, double width, double height, double scale) {
        var token = _presentation.Token;
        if (!_presentation.IsCurrent(token)) return;
        Post(() => {
            // Reports for unknown controls, non-canvas controls, non-finite sizes, or a scale of
            // zero or less are dropped.
            if (!_presentation.IsCurrent(token) || !_controlsByPage.TryGetValue(pageId, out var controls) || !controls.TryGetValue(controlId, out var state) || state.Type != MobileLayoutControlType.Canvas || !double.IsFinite(width) || !double.IsFinite(height) || !double.IsFinite(scale) || scale <= 0) return;
            // Tolerances absorb layout jitter: 320 to 320.004 wide is ignored. A new presentation
            // generation, or a paint still pending, forces the update through even at the same
            // size.
            if (state.CanvasPresentationGeneration == token.Generation && Math.Abs(state.CanvasWidth - width) < .01 && Math.Abs(state.CanvasHeight - height) < .01 && Math.Abs(state.CanvasScale - scale) < .001 && !state.CanvasPaintPending) return;
            bool scaleChanged = Math.Abs(state.CanvasScale - scale) >= .001;
            state.CanvasWidth = width;
            state.CanvasHeight = height;
            state.CanvasScale = scale;
            state.CanvasPresentationGeneration = token.Generation;
            ScheduleCanvasPaint(state);
            // ScaleFactorChanged fires only for a scale change of at least 0.001, after the new
            // geometry is stored and a paint is scheduled.
            if (scaleChanged) Begin(Fire(Value.Obj(state.Instance), "Canvas", "ScaleFactorChanged"));
        }, MobileVmWorkCategory.Lifecycle);
    }

    /// <summary>
    /// Paints synchronously unless a paint is in progress. In that case the pending flag makes
    /// PaintCanvas's finally block reschedule once it finishes.
    /// </summary>
    private void RefreshCanvas(MobileControlState state) { state.CanvasPaintPending = true; if (!state.CanvasPainting) PaintCanvas(state); }

    /// <summary>
    /// Pending is set even when painting is not possible yet, so a later call with usable geometry
    /// or visibility still paints. The queued flag limits this to one posted paint at a time.
    /// </summary>
    private void ScheduleCanvasPaint(MobileControlState state) {
        state.CanvasPaintPending = true;
        if (state.CanvasPaintQueued || state.CanvasPainting || state.PageId == Guid.Empty || state.CanvasWidth <= 0 || state.CanvasHeight <= 0 || !state.Visible) return;
        state.CanvasPaintQueued = true;
        Post(() => PaintCanvas(state), MobileVmWorkCategory.Lifecycle);
    }

    /// <summary>
    /// Renders one frame. It clears pending first so requests made during the Paint handlers set it
    /// again, renders, publishes the frame and control state, and reschedules if more requests
    /// arrived.
    /// </summary>
    private void PaintCanvas(MobileControlState state) {
        state.CanvasPaintQueued = false;
        if (!state.CanvasPaintPending || state.CanvasPainting || state.PageId == Guid.Empty || state.CanvasWidth <= 0 || state.CanvasHeight <= 0 || !state.Visible) return;
        state.CanvasPaintPending = false;
        state.CanvasPainting = true;
        try {
            // Logical size times scale gives pixels: 400×300 at scale 3 is 1200×900 and passes,
            // while 1400 wide at scale 3 is 4200 and throws.
            double pixelWidth = state.CanvasWidth * state.CanvasScale;
            double pixelHeight = state.CanvasHeight * state.CanvasScale;
            if (!double.IsFinite(pixelWidth) || !double.IsFinite(pixelHeight) || pixelWidth > 4096 || pixelHeight > 4096)
                throw new RuntimeError("Canvas frame exceeds the Mobile image limit of 4096 × 4096 pixels.", SourceLocation.None, ErrorCategory.Runtime);
            var picture = MobilePictureCodec.Blank(state.CanvasWidth, state.CanvasHeight, state.CanvasScale);
            picture.Raster.Bitmap.Erase(SKColors.Transparent);
            var graphics = CreateGraphicsForPicture(picture);
            if (!_graphics.TryGetValue(graphics.AsObject, out var graphicsState))
                throw new InvalidOperationException("Canvas Graphics was not initialised.");
            try {
                // Scaling the canvas lets the backdrop and handlers draw in logical units while
                // the bitmap holds device pixels.
                graphicsState.Canvas.Scale((float)state.CanvasScale);
                DrawCanvasBackdrop(state, graphicsState.Canvas);
                FireCanvasPaint(state, graphics);
                graphicsState.Canvas.Flush();
            } finally {
                // Unmapping the Graphics and disposing its SKCanvas means a Graphics value kept by
                // script no longer maps to this frame once painting ends.
                _graphics.Remove(graphics.AsObject);
                graphicsState.Canvas.Dispose();
                picture.GraphicsInstance = null;
                picture.HasGraphics = false;
            }
            // The frame and payload are replaced only when painting completes without an
            // exception; a failed paint keeps the previous frame.
            state.CanvasFrame = picture;
            state.CanvasPayload = new MobileImagePayload(picture);
            PostControlState(state);
        } catch (Exception exception) { Fault(exception.Message); } finally { state.CanvasPainting = false; if (state.CanvasPaintPending) ScheduleCanvasPaint(state); }
    }

    /// <summary>
    /// Handlers are copied before the loop, so handlers added or removed during a paint do not
    /// affect this pass. Instance, graphics and each handler stay retained while it runs.
    /// </summary>
    private void FireCanvasPaint(MobileControlState state, Value graphics) {
        if (!state.Instance.TryGetField(EventRuntimeNames.EventField("Canvas", "Paint"), out var handlers) || !handlers.IsArray) return;
        using (Retain(Value.Obj(state.Instance)))
        using (Retain(graphics)) {
            foreach (var handler in handlers.AsArray.ToArray()) {
                using (Retain(handler)) {
                    var result = NativeEventInvocation.Invoke(_vm, state.Instance, handler, [graphics]);
                    if (_vm.IsStopRequested) {
                        Stop();
                        throw new OperationCanceledException();
                    }
                    // A Task result is rejected because the frame is flushed and published right
                    // after the handlers return.
                    if (result.Type == TelsarenType.Task) throw new RuntimeError("Canvas.Paint must be synchronous.", SourceLocation.None, ErrorCategory.Runtime);
                }
            }
        }
    }

    private void DrawCanvasBackdrop(MobileControlState state, SKCanvas canvas) {
        // Returns without drawing when there is no backdrop or it does not resolve to picture
        // state; the picture is rasterised before drawing.
        if (state.CanvasBackdrop.IsNothing || PictureState(state.CanvasBackdrop) is not { } picture) return;
        MobileSvgImages.Rasterise(picture);
        var size = new SKSize((float)state.CanvasWidth, (float)state.CanvasHeight);
        var source = new SKRect(0, 0, picture.Raster.Bitmap.Width, picture.Raster.Bitmap.Height);
        SKRect destination;
        // Stretch 1 fills the canvas, 0 draws at natural size from the origin, 3 covers, and any
        // other value fits inside, centred.
        if (state.CanvasBackdropStretch == 1) destination = SKRect.Create(size.Width, size.Height);
        else if (state.CanvasBackdropStretch == 0) destination = SKRect.Create(0, 0, (float)picture.Width, (float)picture.Height);
        else {
            // For a 200×100 canvas and a 100×100 picture, fit uses factor 1, giving 100×100 at
            // (50,0). Cover uses factor 2, giving 200×200 at (0,−50), trimmed by the clip.
            double factor = state.CanvasBackdropStretch == 3
                ? Math.Max(state.CanvasWidth / picture.Width, state.CanvasHeight / picture.Height)
                : Math.Min(state.CanvasWidth / picture.Width, state.CanvasHeight / picture.Height);
            float width = (float)(picture.Width * factor);
            float height = (float)(picture.Height * factor);
            destination = SKRect.Create((size.Width - width) / 2, (size.Height - height) / 2, width, height);
        }
        // Save and Restore confine the clip to the backdrop, so Paint handlers draw on an
        // unclipped canvas.
        canvas.Save();
        canvas.ClipRect(SKRect.Create(size.Width, size.Height), SKClipOperation.Intersect, false);
        using var paint = new SKPaint { IsAntialias = true };
        canvas.DrawBitmap(picture.Raster.Bitmap, source, destination, paint);
        canvas.Restore();
    }

    internal bool CheckpointsEnabled => _checkpoints is not null;

    internal void EnableCheckpoints(MobileCheckpointService service) {
        // Checkpointing can only be switched on before startup.
        if (_started) throw new InvalidOperationException("Checkpoints must be enabled before startup.");
        _checkpoints = service;
    }

    /// <summary>
    /// The capture is posted as lifecycle work, so it runs after earlier posted work; it then waits
    /// for Ready.
    /// </summary>
    public void CaptureCheckpoint() =>
        Post(() => Begin(CaptureCheckpointAsync()), MobileVmWorkCategory.Lifecycle);

    private async Task CaptureCheckpointAsync() {
        await Ready;
        CaptureOnOwner();
    }

    private void CaptureOnOwner() {
        // Capture is skipped while navigating, before Ready succeeds, or during ending or closing;
        // a missing checkpoint is preferred to an inconsistent one.
        if (_checkpoints is null || _busy || !Ready.IsCompletedSuccessfully || _ending || _closing) return;
        try {
            // Records the app identity, the selected stack's id, and for each stack the pages from
            // the root up to the first page with restoration disabled. A restorable page above a
            // non-restorable one is not saved.
            _checkpoints.Capture(new MobileCheckpointData(
                _vm.AppName,
                _vm.AppBundleIdentifier,
                _stacks[_selected].Definition.Id,
                _stacks.Select(stack => new MobileCheckpointStackData(
                    stack.Definition.Id,
                    stack.Pages
                        .TakeWhile(page => page.RestorationEnabled)
                        .Select(page => new MobileCheckpointPageData(
                            page.Id,
                            page.SourceId!.Value,
                            page.Header,
                            page.RestorationState))
                        .ToArray()))
                    .ToArray()));
        } catch (Exception exception) {
            // Capture failures are written to host output rather than propagated, so a failed
            // checkpoint does not stop the app.
            _host.WriteOutput("mob.runtime.checkpoint: " + exception.Message + Environment.NewLine, true);
        }
    }

    /// <summary>
    /// Notifies the service before clearing the field, so any later CaptureOnOwner returns early.
    /// </summary>
    private void CloseCheckpoints() {
        var checkpoints = _checkpoints;
        if (checkpoints is null) return;
        checkpoints.Closed();
        _checkpoints = null;
    }
}
