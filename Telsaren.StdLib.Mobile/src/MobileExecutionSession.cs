/*
 * Exposes the mobile app model to the VM and bridges it to host-side state. RegisterRuntime
 * declares the MobileApplication, MobilePage, navigation, tab and event-argument classes and binds
 * their native members to session fields. Each native member maps the receiver object to its
 * PageState, StackState or NavigationArgs through Page, Navigator and Args, which throw on objects
 * the session does not track. Navigation calls return VM tasks built by NativeTask. Canvas drawing
 * runs from geometry observation through ScheduleCanvasPaint to PaintCanvas and then
 * PostControlState. Checkpoints must be enabled before startup and are captured on the VM side.
 */
using SkiaSharp;
using Avalonia.Layout;
using Avalonia.Media;
using Telsaren.Compiler;
using Telsaren.Mobile.Layout;
using Telsaren.Runtime.UI;
using Telsaren.VM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Telsaren.VM.Hosting;

namespace Telsaren.StdLib.Mobile;

public sealed partial class MobileExecutionSession
{
    readonly MobileDuplexAudioRuntime _duplexAudio;
    /// <summary>
    /// Timeout, in milliseconds, for the background wait that MessageBox hands to Begin. If the
    /// presentation has not completed the message by then, WaitAsync throws TimeoutException inside
    /// that task.
    /// </summary>
    const int MessageWatchdogMilliseconds = 500;
    /// <summary>
    /// A null value means checkpoints are off. Only EnableCheckpoints sets this field, and it
    /// refuses once started; CloseCheckpoints clears it again.
    /// </summary>
    MobileCheckpointService? _checkpoints;
    long _nextBinding;
    readonly IMobileHostServices _host; readonly MobileCompilationManifest _manifest; readonly MobilePresentationSession _presentation; readonly MobileReconstruction _reconstruction; MobileVisibility _initialVisibility; readonly int _observationLimit; int _pendingObservations;
    /// <summary>
    /// _busy and _isDarkMode are volatile, so reads from other threads, such as the
    /// IsDarkModeProvider lambda, see the latest write. _selected indexes _stacks.
    /// </summary>
    Value _app, _tabs; bool _started, _disposed; volatile bool _busy, _isDarkMode; bool _appearanceEventsEnabled; int _termination; volatile bool _closing; int _selected; long _transition;
    /// <summary>
    /// RunContinuationsAsynchronously keeps waiters' continuations from running inline on the
    /// thread that completes the source.
    /// </summary>
    TaskCompletionSource _presentationAvailable = new(TaskCreationOptions.RunContinuationsAsynchronously);
    bool _projectionDirty, _projectionRunning, _foregroundSuspended; MobileNavigationSnapshot? _committedSnapshot;
    bool _importRunning; long _importBytesCopied;
    volatile bool _debuggerSuppressingInput;
    const string MarkdownViewerType = "MarkdownViewer";

    void RegisterRuntime()
    {
        var vm = _vm;
        StdLibRegistry.RegisterMobileExecutionCore(vm);
        _duplexAudio.Register(vm);
        vm.IsDarkModeProvider = () => _isDarkMode;
        vm.MobileStoragePaths = _host.Paths;
        MobilePersistence.Register(vm);
        RegisterImportRuntime();
        RegisterClipboardRuntime();
        RegisterControlRuntime();
        RegisterPictureRuntime();
        RegisterGraphicsRuntime();
        vm.TryGetGlobal("Application", out var baseApp);
        // MobileApplication is abstract and inherits Application's members, adding the six
        // lifecycle events declared next.
        var app = new TelsarenClass("MobileApplication"); app.IsAbstract = true; app.InheritFrom(baseApp.AsClass);
        foreach (var name in new[] { "Opening", "Activated", "Deactivated", "Backgrounded", "Foregrounded", "Closing" }) app.DeclareEvent(name);
        vm.RegisterBuiltInClass(app);
        var page = new TelsarenClass("MobilePage");
        // The field starts as Nothing; OwnTimer replaces it with an array the first time a timer
        // is owned.
        page.AddDeclaredField("$mobileOwnedTimers", Value.NothingValue);
        foreach (var name in new[] { "Opening", "Navigating", "NavigatedFrom", "NavigatedTo", "Restoring", "Tapped", "LongPressed", "ToolbarActionPressed", "RefreshRequested" }) page.DeclareEvent(name);
        vm.RegisterBuiltInClass(page);
        vm.RegisterBuiltInClass(new TelsarenClass("MobileNavigation") { IsAbstract = true });
        var tabs = new TelsarenClass("MobileTabs") { IsAbstract = true }; tabs.DeclareEvent("SelectionChanged");
        vm.RegisterBuiltInClass(tabs);
        var args = new TelsarenClass("MobileNavigationEventArgs") { IsAbstract = true };
        args.AddDeclaredField("$source", Value.NothingValue); args.AddDeclaredField("$destination", Value.NothingValue);
        vm.RegisterBuiltInClass(args);
        vm.RegisterBuiltInClass(new TelsarenClass("MobileNavigationKind") { IsAbstract = true, IsModule = true });
        // Each enum member becomes a read-only shared integer property. The foreach variable is
        // fresh per iteration, so every lambda returns its own member's value.
        foreach (var kind in Enum.GetValues<MobileNavigationKind>()) vm.RegisterNativeSharedProperty("MobileNavigationKind", kind.ToString(), (_, _) => Value.Int((long)kind));
        vm.RegisterBuiltInClass(new TelsarenClass("MobilePageTitleStyle") { IsAbstract = true, IsModule = true });
        foreach (var style in Enum.GetValues<MobilePageTitleStyle>()) vm.RegisterNativeSharedProperty("MobilePageTitleStyle", style.ToString(), (_, _) => Value.Int((long)style));
        // Native callbacks receive the receiver in a[0] and the arguments from a[1] on. The
        // constructor hands the new instance to RegisterPage, which is what makes Page() accept it
        // later.
        vm.RegisterNativeMethod("MobilePage", "Constructor", 0, (_, a) => RegisterPage(a[0]));
        vm.RegisterNativeProperty("MobileApplication", "Tabs", (_, _) => _tabs);
        vm.RegisterNativeProperty("MobilePage", "Application", (_, _) => _app);
        // This returns Nothing while the page's stack or its navigator is null.
        vm.RegisterNativeProperty("MobilePage", "Navigation", (_, a) => Page(a[0]).Stack?.Navigator ?? Value.NothingValue);
        vm.RegisterNativeProperty("MobilePage", "Header", (_, a) => Value.Str(Page(a[0]).Header));
        vm.RegisterNativePropertySetter("MobilePage", "Header", (_, a) => { Page(a[0]).Header = a[1].AsString; return a[1]; });
        vm.RegisterNativeProperty("MobilePage", "TitleStyle", (_, a) => Value.Int((long)Page(a[0]).TitleStyle));
        vm.RegisterNativePropertySetter("MobilePage", "TitleStyle", (_, a) => { Page(a[0]).TitleStyle = (MobilePageTitleStyle)a[1].AsInt; return a[1]; });
        vm.RegisterNativeProperty("MobilePage", "RestorationEnabled", (_, a) => Value.Bool(Page(a[0]).RestorationEnabled));
        vm.RegisterNativeProperty("MobilePage", "PullToRefreshEnabled", (_, a) => Value.Bool(Page(a[0]).PullToRefreshEnabled));
        vm.RegisterNativePropertySetter("MobilePage", "PullToRefreshEnabled", (_, a) => { Page(a[0]).PullToRefreshEnabled = a[1].AsBool; return a[1]; });
        vm.RegisterNativeProperty("MobilePage", "ToolbarActionsVisible", (_, a) => Value.Bool(Page(a[0]).ToolbarActionsVisible));
        vm.RegisterNativePropertySetter("MobilePage", "ToolbarActionsVisible", (_, a) => { Page(a[0]).ToolbarActionsVisible = a[1].AsBool; return a[1]; });
        vm.RegisterNativeMethod("MobilePage", "SetToolbarActionEnabled", 2, (_, a) => { Page(a[0]).SetToolbarEnabled(a[1].AsInt, a[2].AsBool); return Value.NothingValue; });
        vm.RegisterNativePropertySetter("MobilePage", "RestorationEnabled", (_, a) => { Page(a[0]).RestorationEnabled = a[1].AsBool; return a[1]; });
        vm.RegisterNativeProperty("MobilePage", "RestorationState", (_, a) => Value.Str(Page(a[0]).RestorationState));
        // The setter goes through RequestRestorationState rather than assigning the state
        // directly.
        vm.RegisterNativePropertySetter("MobilePage", "RestorationState", (_, a) => { Page(a[0]).RequestRestorationState(a[1].AsString); return a[1]; });
        // The root page cannot be popped. At depth 1 this is false; at depth 2 it is true.
        vm.RegisterNativeProperty("MobileNavigation", "CanGoBack", (_, a) => Value.Bool(Navigator(a[0]).Pages.Count > 1));
        vm.RegisterNativeProperty("MobileNavigation", "StackDepth", (_, a) => Value.Int(Navigator(a[0]).Pages.Count));
        // This reads the top of the stack, p[^1], so it relies on the stack holding at least one
        // page.
        vm.RegisterNativeProperty("MobileNavigation", "CurrentPage", (_, a) => { var p = Navigator(a[0]).Pages; return Value.Obj(p[^1].Instance); });
        // Navigator is called only to throw on a stale navigator. The result is the session-wide
        // _busy flag, not a per-stack value.
        vm.RegisterNativeProperty("MobileNavigation", "IsNavigating", (_, a) => { Navigator(a[0]); return Value.Bool(_busy); });
        // Push and Replace take one page argument, while Pop and PopToRoot take none and get
        // Nothing. Page and Navigator are resolved inside the deferred operation, so staleness is
        // checked when navigation actually runs.
        foreach (var kind in new[] { MobileNavigationKind.Push, MobileNavigationKind.Pop, MobileNavigationKind.PopToRoot, MobileNavigationKind.Replace })
            vm.RegisterNativeMethod("MobileNavigation", kind.ToString(), kind is MobileNavigationKind.Push or MobileNavigationKind.Replace ? 1 : 0, (_, a) => { var navigator = a[0]; var supplied = a.Length > 1 ? a[1] : Value.NothingValue; return NativeTask(() => Navigate(kind, supplied.IsNothing ? null : Page(supplied), 0, MobileNavigationRoute.Programmatic, Navigator(navigator))); });
        vm.RegisterNativeProperty("MobileTabs", "Count", (_, _) => Value.Int(_stacks.Count));
        vm.RegisterNativeProperty("MobileTabs", "SelectedIndex", (_, _) => Value.Int(_selected));
        vm.RegisterNativeProperty("MobileTabs", "IsNavigating", (_, _) => Value.Bool(_busy));
        // a[1] is the tab index. Select runs as a VM task like the navigation calls.
        vm.RegisterNativeMethod("MobileTabs", "Select", 1, (_, a) => NativeTask(() => Select(a[1].AsInt)));
        vm.RegisterNativeProperty("MobileNavigationEventArgs", "Kind", (_, a) => Value.Int((long)Args(a[0]).Kind));
        // Args is called only to validate the object; the page comes from the hidden $source
        // field.
        vm.RegisterNativeProperty("MobileNavigationEventArgs", "SourcePage", (_, a) => { Args(a[0]); return a[0].AsObject.GetField("$source"); });
        vm.RegisterNativeProperty("MobileNavigationEventArgs", "DestinationPage", (_, a) => { Args(a[0]); return a[0].AsObject.GetField("$destination"); });
        vm.RegisterNativeProperty("MobileNavigationEventArgs", "Cancel", (_, a) => Value.Bool(Args(a[0]).Cancel));
        vm.RegisterNativePropertySetter("MobileNavigationEventArgs", "Cancel", (_, a) => { Args(a[0]).Cancel = a[1].AsBool; return a[1]; });
        // A timer can be owned only while its page is active, only if it really is a Timer, and
        // only if it has no owner yet. Ownership is recorded in three places: a weak map entry,
        // the page's timer array, and the timer's $ownerPage back-link.
        vm.RegisterNativeMethod("MobilePage", "OwnTimer", 1, (_, a) =>
        {
            if (Page(a[0]) is { Active: false }) throw Error("A page-owned timer can only start while its page is active.");
            if (!a[1].IsObject || a[1].AsObject.Class.Name != HostClassNames.Timer) throw new RuntimeError("A Timer can be owned only by a page.", SourceLocation.None, ErrorCategory.Type);
            if (a[1].AsObject.TryGetField("$ownerPage", out var existing) && !existing.IsNothing) throw new RuntimeError("This Timer is already owned by a page.", SourceLocation.None, ErrorCategory.Type);
            _timerOwners.Add(a[1].AsObject, new WeakReference<PageState>(Page(a[0])));
            // The page's list of owned timers is what StopOwnedTimers stops when the page goes.
            var owned = a[0].AsObject.GetField("$mobileOwnedTimers");
            // The array is rebuilt rather than appended in place. For example, Nothing plus t2
            // gives [t2], and [t1] plus t2 gives [t1, t2].
            a[0].AsObject.Fields["$mobileOwnedTimers"] = _vm.CreateArray(owned.IsArray ? [.. owned.AsArray, a[1]] : [a[1]]);
            a[1].AsObject.Fields["$ownerPage"] = a[0]; return Value.NothingValue;
        });
        // This hook rejects starting an owned timer while its page is inactive. An unowned timer,
        // or one whose owner PageState has been collected, starts normally.
        vm.NativeTimerStarting = timer => { if (_timerOwners.TryGetValue(timer, out var reference) && reference.TryGetTarget(out var owner) && !owner.Active) throw Error("A page-owned timer can only start while its page is active."); };
        RegisterMessageBoxRuntime();
    }

    /// <summary>
    /// The message is shown in-app through the current presentation when possible. Otherwise the
    /// call falls back to the host's MessageBox.
    /// </summary>
    void RegisterMessageBoxRuntime()
    {
        _vm.DefineNative("MessageBox", 1, (_, a) =>
        {
            var request = MobileMessageBoxProtocol.Request(a[0]);
            var completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            MobilePresentationToken? surface = null;
            try
            {
                // The watchdog starts before any check. It ends when completion is set, or after
                // MessageWatchdogMilliseconds.
                Begin(() => Task.Run(async () => { await completion.Task.WaitAsync(TimeSpan.FromMilliseconds(MessageWatchdogMilliseconds)); return true; }));
                surface = _presentation.Token;
                // On fallback, completion is set before the host dialog is shown, so the watchdog
                // finishes at once.
                if (!_presentation.IsCurrent(surface) || _busy || _disposed || _closing || _host.Detached || !Ready.IsCompletedSuccessfully || !_vm.IsExecuting) { completion.TrySetResult(); _host.MessageBox(request); return Value.NothingValue; }
                PostMessageToPresentation(surface.Value, request.Message, completion);
            }
            catch (ObjectDisposedException) { throw; }
            catch (InvalidOperationException) { completion.TrySetCanceled(); if (surface == null || !_presentation.IsCurrent(surface)) _host.MessageBox(request); return Value.NothingValue; }
            // A stop requested while the message was being handled ends script execution here with
            // OperationCanceledException.
            if (_vm.IsStopRequested) { Stop(); throw new OperationCanceledException(); }
            return Value.NothingValue;
        });
    }

    /// <summary>
    /// A surface that is not an IMobileExecutionPresentation completes at once, so the watchdog is
    /// not left waiting.
    /// </summary>
    void PostMessageToPresentation(MobilePresentationToken token, string message, TaskCompletionSource completion) => _presentation.Post(token, surface => { if (surface is IMobileExecutionPresentation execution) execution.ShowMessage(message, () => completion.TrySetResult()); else completion.TrySetResult(); });

    /// <summary>
    /// This calls the script-level Stop on each timer in the page's array. It neither clears the
    /// array nor the timers' $ownerPage links.
    /// </summary>
    void StopOwnedTimers(PageState page)
    {
        if (page.Instance.TryGetField("$mobileOwnedTimers", out var owned) && owned.IsArray)
            foreach (var timer in owned.AsArray) _vm.InvokeByName(timer, "Stop", default);
    }

    /// <summary>
    /// Only objects registered in _pages resolve. Any other value, including a non-object, raises a
    /// runtime error.
    /// </summary>
    PageState Page(Value value) => value.IsObject && _pages.TryGetValue(value.AsObject, out var page) ? page : throw Error("A live MobilePage is required.");
    /// <summary>
    /// Once _ending is set, every navigator counts as stale.
    /// </summary>
    StackState Navigator(Value value) => !_ending && value.IsObject && _navigators.TryGetValue(value.AsObject, out var stack) ? stack : throw Error("The Mobile navigator is stale.");
    /// <summary>
    /// The factory runs only for an object with no entry, and it throws. So this lookup never adds
    /// arguments; it only finds ones stored elsewhere.
    /// </summary>
    NavigationArgs Args(Value value) => _navigationArgs.GetValue(value.AsObject, _ => throw Error("Invalid navigation arguments."));
    Value NewHostObject(string name) => _vm.CreateBuiltInInstanceForHost(name);
    /// <summary>
    /// The VM task is rooted by Retain and listed in _pendingTasks until the operation ends. If the
    /// operation returns true, the task resolves with Nothing. If it returns false, this waits on
    /// the task's HostCompletion, which other code must complete. An exception rejects the task.
    /// The finally block always unlists and unroots it.
    /// </summary>
    Value NativeTask(Func<Task<bool>> operation)
    {
        var task = _vm.CreateTaskForHost(); var result = Value.Task(task);
        var ownerRoot = Retain(result);
        _pendingTasks.Add(task);
        Begin(new Func<Task>(async () => { try { if (await operation()) _vm.ResolveRuntimeTask(task, Value.NothingValue); else await ((Task)task.HostCompletion!).ConfigureAwait(false); } catch (Exception ex) { _vm.RejectRuntimeTask(task, ex); } finally { _pendingTasks.Remove(task); ownerRoot.Dispose(); } })());
        return result;
    }

    void RegisterCanvasRuntime()
    {
        _vm.RegisterNativeProperty("Canvas", "PreferredHeight", (_, a) => Value.Dbl(State(a[0]).CanvasPreferredHeight));
        // State(a[0]) may be a non-Canvas control. The preferred height is stored either way, but
        // the host is updated only for a real Canvas.
        _vm.RegisterNativePropertySetter("Canvas", "PreferredHeight", (_, a) => { var state = State(a[0]); state.CanvasPreferredHeight = a[1].AsDouble; if (state.Type == MobileLayoutControlType.Canvas) PostControlState(state); return a[1]; });
        _vm.RegisterNativeProperty("Canvas", "Width", (_, a) => Value.Dbl(State(a[0]).CanvasWidth));
        _vm.RegisterNativeProperty("Canvas", "Height", (_, a) => Value.Dbl(State(a[0]).CanvasHeight));
        _vm.RegisterNativeProperty("Canvas", "ScaleFactor", (_, a) => Value.Dbl(State(a[0]).CanvasScale));
        _vm.RegisterNativeProperty("Canvas", "AllowFocus", (_, a) => Value.Bool(State(a[0]).CanvasAllowFocus));
        _vm.RegisterNativePropertySetter("Canvas", "AllowFocus", (_, a) => { var state = State(a[0]); state.CanvasAllowFocus = a[1].AsBool; if (state.Type == MobileLayoutControlType.Canvas) PostControlState(state); return a[1]; });
        _vm.RegisterNativeProperty("Canvas", "AllowFocusRing", (_, a) => Value.Bool(State(a[0]).CanvasAllowFocusRing));
        _vm.RegisterNativePropertySetter("Canvas", "AllowFocusRing", (_, a) => { var state = State(a[0]); state.CanvasAllowFocusRing = a[1].AsBool; if (state.Type == MobileLayoutControlType.Canvas) PostControlState(state); return a[1]; });
        _vm.RegisterNativeProperty("Canvas", "Backdrop", (_, a) => State(a[0]).CanvasBackdrop);
        // Only a Picture or Nothing is accepted. The new value is retained before the old one is
        // released, so assigning the same Picture again never drops its last native hold in
        // between.
        _vm.RegisterNativePropertySetter("Canvas", "Backdrop", (_, a) => { if (!a[1].IsNothing && (!a[1].IsObject || !_vm.IsRuntimeTypeAssignableTo(a[1].AsObject.Class.Name, "Picture"))) throw new RuntimeError("Canvas.Backdrop requires a Picture or Nothing.", SourceLocation.None, ErrorCategory.Type); var state = State(a[0]); if (!a[1].IsNothing) _vm.RetainValueForNativeStorage(a[1]); if (!state.CanvasBackdrop.IsNothing) _vm.ReleaseValueFromNativeStorage(state.CanvasBackdrop); state.CanvasBackdrop = a[1]; ScheduleCanvasPaint(state); return a[1]; });
        _vm.RegisterNativeProperty("Canvas", "BackdropStretch", (_, a) => Value.Int((long)State(a[0]).CanvasBackdropStretch));
        _vm.RegisterNativePropertySetter("Canvas", "BackdropStretch", (_, a) => { var state = State(a[0]); state.CanvasBackdropStretch = (int)a[1].AsInt; ScheduleCanvasPaint(state); return a[1]; });
        _vm.RegisterNativeMethod("Canvas", "Refresh", 0, (_, a) => { RefreshCanvas(State(a[0])); return Value.NothingValue; });
        // The four-argument overload ignores its region arguments and repaints the whole canvas.
        _vm.RegisterNativeMethod("Canvas", "Refresh", 4, (_, a) => { RefreshCanvas(State(a[0])); return Value.NothingValue; });
        // The bitmap is copied, so the returned Picture does not share pixels with the canvas
        // frame. Before the first successful paint, this returns Nothing.
        _vm.RegisterNativeMethod("Canvas", "ToPicture", 0, (_, a) => { var frame = State(a[0]).CanvasFrame; return frame == null ? Value.NothingValue : CreatePictureValue(new MobilePictureState { Raster = new MobilePictureRaster(frame.Raster.Bitmap.Copy()), Width = frame.Width, Height = frame.Height, ScaleFactor = frame.ScaleFactor, HasAlpha = true }); });
    }

    public void ObserveCanvasGeometry(Guid pageId, Guid controlId, double width, double height, double scale)
    {
        // The token is taken on the calling thread. It is checked again inside the posted work, so
        // geometry from a replaced presentation is dropped.
        var presentationToken = _presentation.Token; if (!_presentation.IsCurrent(presentationToken)) return;
        Post(() =>
        {
            // The update is ignored unless the control is a Canvas on that page with finite size
            // and scale, and a scale above zero. A zero width or height is stored, but
            // ScheduleCanvasPaint will not paint it.
            if (!(_presentation.IsCurrent(presentationToken) && _controlsByPage.TryGetValue(pageId, out var controls) && controls.TryGetValue(controlId, out var state) && state.Type == MobileLayoutControlType.Canvas && double.IsFinite(width) && double.IsFinite(height) && double.IsFinite(scale)) || scale <= 0) return;
            // Geometry unchanged within tolerance for the same generation, with no paint pending,
            // is a no-op. For example, a width of 320.004 against 320 counts as unchanged, because
            // the size tolerance is 0.01 and the scale tolerance is 0.001.
            if (state.CanvasPresentationGeneration == presentationToken.Generation && Math.Abs(state.CanvasWidth - width) < .01 && Math.Abs(state.CanvasHeight - height) < .01 && Math.Abs(state.CanvasScale - scale) < .001 && !state.CanvasPaintPending) return;
            var scaleChanged = Math.Abs(state.CanvasScale - scale) >= .001;
            state.CanvasWidth = width; state.CanvasHeight = height; state.CanvasScale = scale; state.CanvasPresentationGeneration = presentationToken.Generation;
            ScheduleCanvasPaint(state);
            // ScaleFactorChanged fires after the fields are updated, so handlers read the new
            // ScaleFactor.
            if (scaleChanged) Begin(Fire(Value.Obj(state.Instance), "Canvas", "ScaleFactorChanged", null, null));
        }, MobileVmWorkCategory.Lifecycle);
    }

    /// <summary>
    /// This paints synchronously unless a paint is in progress. In that case the pending flag makes
    /// PaintCanvas's finally block schedule another pass.
    /// </summary>
    void RefreshCanvas(MobileControlState state)
    {
        state.CanvasPaintPending = true;
        if (!state.CanvasPainting) PaintCanvas(state);
    }

    /// <summary>
    /// Paints are coalesced: the pending flag is always set, but at most one posted paint is
    /// queued. An unplaced, zero-sized or hidden canvas keeps the flag set, so the next geometry
    /// observation does not short-circuit and repaints it.
    /// </summary>
    void ScheduleCanvasPaint(MobileControlState state)
    {
        state.CanvasPaintPending = true;
        if (state.CanvasPaintQueued || state.CanvasPainting || state.PageId == Guid.Empty || state.CanvasWidth <= 0 || state.CanvasHeight <= 0 || !state.Visible) return;
        state.CanvasPaintQueued = true;
        Post(() => PaintCanvas(state), MobileVmWorkCategory.Lifecycle);
    }

    void PaintCanvas(MobileControlState state)
    {
        // The queued flag is cleared first, so the finally block below can queue a follow-up
        // paint.
        state.CanvasPaintQueued = false;
        if (!state.CanvasPaintPending || state.CanvasPainting || state.PageId == Guid.Empty || state.CanvasWidth <= 0 || state.CanvasHeight <= 0 || !state.Visible) return;
        // Pending is cleared before the handlers run. A Refresh or property change during Paint
        // sets it again and triggers exactly one more pass.
        state.CanvasPaintPending = false; state.CanvasPainting = true;
        try
        {
            // The bitmap size is the logical size times the scale. For example, 400 × 300 at scale
            // 3 needs 1200 × 900 pixels, and that product is what is checked against the limit.
            var scale = state.CanvasScale; double pixelWidth = state.CanvasWidth * scale, pixelHeight = state.CanvasHeight * scale;
            if (!double.IsFinite(pixelWidth) || !double.IsFinite(pixelHeight) || pixelWidth > MobilePictureLimits.MaximumPixelDimension || pixelHeight > MobilePictureLimits.MaximumPixelDimension) throw new RuntimeError("Canvas frame exceeds the Mobile image limit of 4096 × 4096 pixels.", SourceLocation.None, ErrorCategory.Runtime);
            // Every paint starts from a new transparent frame, so no pixels carry over between
            // passes.
            var frame = MobilePictureCodec.Blank(state.CanvasWidth, state.CanvasHeight, state.CanvasScale); frame.Raster.Bitmap.Erase(SKColors.Transparent);
            var graphics = CreateGraphicsForPicture(frame); if (!_graphics.TryGetValue(graphics.AsObject, out var drawing)) throw new InvalidOperationException("Canvas Graphics was not initialised.");
            // The canvas is scaled so handlers draw in logical units. The backdrop goes down first
            // and the Paint handlers draw over it.
            try { drawing.Canvas.Scale((float)scale); DrawCanvasBackdrop(state, drawing.Canvas); FireCanvasPaint(state, graphics); drawing.Canvas.Flush(); }
            finally { _graphics.Remove(graphics.AsObject); drawing.Canvas.Dispose(); frame.GraphicsInstance = null; frame.HasGraphics = false; }
            // The frame is published only after a complete paint. On failure, the previous
            // CanvasFrame and payload stay in place.
            state.CanvasFrame = frame; state.CanvasPayload = new MobileImagePayload(frame); PostControlState(state);
        }
        catch (Exception ex) { Fault(ex.Message); }
        finally { state.CanvasPainting = false; if (state.CanvasPaintPending) ScheduleCanvasPaint(state); }
    }

    /// <summary>
    /// Handlers come from the event's backing array. They are iterated over a copy, so handlers
    /// added or removed during Paint do not change this pass. An asynchronous handler is rejected,
    /// but only after it has started running.
    /// </summary>
    void FireCanvasPaint(MobileControlState state, Value graphics)
    {
        if (!state.Instance.TryGetField(EventRuntimeNames.EventField("Canvas", "Paint"), out var value) || !value.IsArray) return;
        using var owner = Retain(Value.Obj(state.Instance)); using var graphicsRoot = Retain(graphics);
        foreach (var handler in value.AsArray.ToArray())
        {
            using var handlerRoot = Retain(handler);
            var result = NativeEventInvocation.Invoke(_vm, state.Instance, handler, [graphics]);
            if (_vm.IsStopRequested) { Stop(); throw new OperationCanceledException(); }
            if (result.Type == TelsarenType.Task) throw new RuntimeError("Canvas.Paint must be synchronous.", SourceLocation.None, ErrorCategory.Runtime);
        }
    }

    /// <summary>
    /// For Fill, the picture covers the canvas. For None, it is drawn at its own size at the
    /// origin. For Uniform or UniformToFill, it is centred after scaling. For example, a 100 × 100
    /// picture on a 200 × 100 canvas gets factor min(2, 1) = 1, drawn at x 50; UniformToFill gets
    /// factor max = 2, giving 200 × 200 at y −50, with the overflow clipped.
    /// </summary>
    void DrawCanvasBackdrop(MobileControlState state, SKCanvas canvas)
    {
        MobilePictureState backdrop;
        if (state.CanvasBackdrop.IsNothing || (backdrop = PictureState(state.CanvasBackdrop)) == null) return;
        // Rasterise is called before backdrop.Raster is read below.
        MobileSvgImages.Rasterise(backdrop);
        var target = new SKSize((float)state.CanvasWidth, (float)state.CanvasHeight);
        // The source is measured in bitmap pixels, while the destination uses the picture's
        // logical Width and Height. So a high-density picture is drawn at its logical size.
        var source = new SKRect(0, 0, backdrop.Raster.Bitmap.Width, backdrop.Raster.Bitmap.Height);
        SKRect destination;
        if (state.CanvasBackdropStretch == (int)Stretch.Fill) destination = SKRect.Create(target.Width, target.Height);
        else if (state.CanvasBackdropStretch == (int)Stretch.None) destination = SKRect.Create(0, 0, (float)backdrop.Width, (float)backdrop.Height);
        else
        {
            var factor = state.CanvasBackdropStretch == (int)Stretch.UniformToFill ? Math.Max(state.CanvasWidth / backdrop.Width, state.CanvasHeight / backdrop.Height) : Math.Min(state.CanvasWidth / backdrop.Width, state.CanvasHeight / backdrop.Height);
            var width = (float)(backdrop.Width * factor); var height = (float)(backdrop.Height * factor);
            destination = SKRect.Create((target.Width - width) / 2, (target.Height - height) / 2, width, height);
        }
        // The clip keeps an overflowing UniformToFill or None backdrop inside the canvas. Save and
        // Restore remove that clip again before the Paint handlers draw.
        canvas.Save(); canvas.ClipRect(SKRect.Create(target.Width, target.Height), SKClipOperation.Intersect, false);
        using var paint = new SKPaint { IsAntialias = true }; canvas.DrawBitmap(backdrop.Raster.Bitmap, source, destination, paint); canvas.Restore();
    }

        internal bool CheckpointsEnabled => _checkpoints != null;
    /// <summary>
    /// Enabling after startup throws, so the service is in place before any page or navigation
    /// exists.
    /// </summary>
    internal void EnableCheckpoints(MobileCheckpointService service)
    { if (_started) throw new InvalidOperationException("Checkpoints must be enabled before startup."); _checkpoints = service; }
    /// <summary>
    /// The capture is posted to the VM side and waits for Ready before reading any state.
    /// </summary>
    public void CaptureCheckpoint() => Post(() => Begin(CaptureCheckpointAsync()), MobileVmWorkCategory.Lifecycle);
    async Task CaptureCheckpointAsync() { await Ready; CaptureOnOwner(); }
    void CaptureOnOwner()
    {
        // No checkpoint is taken while navigation is in progress, before startup has succeeded, or
        // while the session is ending or closing.
        if (_checkpoints == null || _busy || !Ready.IsCompletedSuccessfully || _ending || _closing) return;
        // Each stack saves only its leading run of restorable pages: TakeWhile stops at the first
        // page with restoration disabled. For pages A (enabled), B (disabled), C (enabled), only A
        // is saved. Restorable pages are expected to carry a SourceId.
        try { _checkpoints.Capture(new MobileCheckpointData(_vm.AppName, _vm.AppBundleIdentifier, _stacks[_selected].Definition.Id, _stacks.Select(stack => new MobileCheckpointStackData(stack.Definition.Id, stack.Pages.TakeWhile(page => page.RestorationEnabled).Select(page => new MobileCheckpointPageData(page.Id, page.SourceId!.Value, page.Header, page.RestorationState, page.TitleStyle)).ToArray())).ToArray())); }
        catch (Exception ex) { _host.WriteOutput("mob.runtime.checkpoint: " + ex.Message + Environment.NewLine, true); }
    }
    /// <summary>
    /// The field is read once into a local. The service is told it is closed before the field is
    /// cleared, and later captures then return early.
    /// </summary>
    void CloseCheckpoints() { var checkpoints = _checkpoints; if (checkpoints == null) return; checkpoints.Closed(); _checkpoints = null; }
}
