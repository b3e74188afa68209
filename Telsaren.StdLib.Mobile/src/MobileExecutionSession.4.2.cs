/*
 * Hosts a compiled Telsaren mobile image on a dedicated background VM thread and connects it to
 * the host's presentation surface. Start copies the image and launches Run. Run loads definitions,
 * installs an owner synchronization context and runs StartupAsync inside the VM's host loop. Host
 * signals (Observe, PresentationChanged, Close, test inspections) become queued work through Post,
 * so VM state is only touched on the owner thread. _observationGate guards the few flags that host
 * threads read or write directly. Stop and Fault both raise _termination, and only the first of
 * them reports a diagnostic.
 */
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Collections.Concurrent;

namespace Telsaren.StdLib.Mobile;

using Telsaren.Mobile.Layout;
using SkiaSharp;
using Svg.Skia;
using VM;
using VM.Hosting;

public sealed partial class MobileExecutionSession
{
    private readonly VM _vm = new();
    /// <summary>
    /// Per-instance page state held weakly by instance, so an entry lives only as long as its
    /// Telsaren instance; CleanupOnOwner walks it to dispose every page's bindings.
    /// </summary>
    private readonly ConditionalWeakTable<TelsarenInstance, PageState> _pages = new();
    private readonly Dictionary<Guid, PageState> _pageStates = [];
    private readonly Dictionary<TelsarenInstance, StackState> _navigators = [];
    private readonly List<StackState> _stacks = [];
    private readonly HashSet<NativeRoot> _roots = [];
    private readonly HashSet<TelsarenTask> _pendingTasks = [];
    private readonly MobileLifecycle _lifecycle = new();
    /// <summary>
    /// Completes only when startup has fully finished; RunContinuationsAsynchronously keeps
    /// awaiting code from running inline on the thread that completes it.
    /// </summary>
    private readonly TaskCompletionSource _ready = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private readonly TaskCompletionSource _completed = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private readonly CancellationTokenSource _stop = new();
    private readonly object _observationGate = new();
    /// <summary>
    /// Starts with both flags true, so an Observe call matching that state before Start is dropped
    /// as unchanged.
    /// </summary>
    private MobileVisibility _observed = new(true, true);
    /// <summary>
    /// Tail of the chain of lifecycle deliveries; each new ObserveAsync awaits the previous one, so
    /// observations are delivered in the order they were accepted.
    /// </summary>
    private Task _lifecycleDelivery = Task.CompletedTask;
    /// <summary>
    /// Volatile because Observe writes it from host threads while SetInteraction's posted callback
    /// reads it on the presentation side.
    /// </summary>
    private volatile bool _inputAllowed = true;
    private readonly Dictionary<Guid, NativeRoot> _pageRoots = [];
    private readonly HashSet<TaskCompletionSource<bool>> _presentationReplies = [];
    private readonly ConditionalWeakTable<TelsarenInstance, MobileGraphicsState> _graphics = new();
    private readonly ConditionalWeakTable<TelsarenInstance, SKPath> _graphicsPaths = new();
    private readonly ConcurrentDictionary<Guid, long> _pageInputLifetimes = new();
    private readonly ConcurrentDictionary<Guid, long> _pageInputGenerations = new();
    private readonly ConditionalWeakTable<TelsarenInstance, WeakReference<PageState>> _timerOwners = new();
    private readonly ConditionalWeakTable<TelsarenInstance, NavigationArgs> _navigationArgs = new();
    private readonly ConditionalWeakTable<TelsarenInstance, MobileControlState> _controls = new();
    private readonly Dictionary<Guid, Dictionary<Guid, MobileControlState>> _controlsByPage = [];
    private readonly Dictionary<Guid, List<NativeRoot>> _controlRoots = [];
    private readonly Dictionary<Guid, long> _controlBindingPresents = [];
    private readonly Dictionary<(string Icon, double Size), MobileTabIconSnapshot> _tabIcons = [];
    private readonly ConditionalWeakTable<TelsarenInstance, MobilePictureState> _pictures = new();
    private readonly ConditionalWeakTable<TelsarenInstance, MobileTreeViewNodeState> _treeViewNodes = new();
    private long _nextSyntheticSequence = -1;
    /// <summary>
    /// Live binding leases keyed by lifetime; the queue's admission check looks tokens up here, so
    /// a lease that is missing or no longer current makes its work be refused.
    /// </summary>
    private readonly ConcurrentDictionary<long, BindingLease> _bindings = new();

    public MobileExecutionSession(
        MobileCompilationManifest manifest,
        IMobileHostServices host,
        MobilePresentationSession presentation,
        MobileReconstruction? reconstruction = null,
        int essentialCapacity = 256,
        int lifecycleCapacity = 32)
    {
        _manifest = manifest; _host = host; _presentation = presentation;
        _reconstruction = reconstruction;
        _observationLimit = lifecycleCapacity;
        // The queue drains through a VM lifecycle callback, so draining happens on the owner
        // thread. Work is admitted while the session is not disposed and either carries the
        // default token (session work from Post) or a token whose lease reports it current.
        Queue = new(
            drain => _vm.EnqueueLifecycleCallback(_ => drain()),
            token => !_disposed && (token == default
                || (_bindings.TryGetValue(token.Lifetime, out var binding)
                    && binding.Current(token))),
            Fault,
            CleanupOnOwner,
            essentialCapacity,
            lifecycleCapacity);
        // The boolean separates normal output (false) from error output (true) for the host.
        _vm.OnOutput += text => host.WriteOutput(text, false);
        _vm.OnErrorOutput += text => host.WriteOutput(text, true);
        RegisterRuntime();
    }

    public void Start(ReadOnlyMemory<byte> image)
    {
        lock (_observationGate)
        {
            if (_ending) throw new InvalidOperationException("The Mobile session has ended.");
            if (_started) throw new InvalidOperationException("The Mobile session has already started.");
            _started = true; _initialVisibility = _observed;
        }
        // ToArray copies the bytes, so the VM thread never reads the caller's buffer after Start
        // returns.
        byte[] bytes = image.ToArray();
        // A background thread does not keep the process alive if the host exits without stopping
        // the session.
        new Thread(() => Run(bytes))
        { IsBackground = true, Name = "Telsaren Mobile VM" }.Start();
    }
    private void Run(byte[] image)
    {
        SynchronizationContext? previous = SynchronizationContext.Current;
        try
        {
            using var reader = new BinaryReader(new MemoryStream(image, false));
            var (code, app, major, minor, patch, bundle, locales) = Telsaren.VM.Serialisation.BytecodeSerializer.Deserialize(reader);
            _vm.AppName = app;
            _vm.AppMajorVersion = major;
            _vm.AppMinorVersion = minor;
            _vm.AppPatchVersion = patch;
            _vm.AppBundleIdentifier = bundle;
            _vm.AppSupportedLocaleIdentifiers = locales;
            // Running the deserialized top-level closure loads the image's definitions; any status
            // other than Success ends the run through the catch below.
            if (_vm.Execute(new TelsarenClosure(code)) != VMStatus.Success)
                throw _vm.LastError ?? Error("Mobile image definitions failed.");
            // Installed only after definitions succeed, so awaits inside the startup and lifecycle
            // tasks capture OwnerContext. The finally restores whatever context the thread had
            // before.
            SynchronizationContext.SetSynchronizationContext(new OwnerContext(this));
            // Arguments are the startup action, the keep-running check (until _ending) and the
            // shutdown step, which stops the queue and then drains what was already admitted.
            _vm.RunApplicationForHost(
                () => Begin(StartupAsync()),
                () => !_ending,
                () =>
                {
                    Queue.Stop(); Queue.DrainOnOwner();
                });
            _completed.TrySetResult();
        }
        catch (Exception error)
        {
            // Faults both completion sources, so waiters on Ready and on completion see the same
            // error that Fault reports.
            _ready.TrySetException(error);
            Fault(error.Message);
            _completed.TrySetException(error);
        }
        finally { SynchronizationContext.SetSynchronizationContext(previous); }
    }

    private async Task StartupAsync()
    {
        _app = _vm.CreateInstanceForHost("App");
        _vm.SetApplicationForHost(_app.AsObject);
        lock (_observationGate) _appearanceEventsEnabled = true;
        // Opening receives one argument, an empty VM array.
        await Fire(_app, "MobileApplication", "Opening",
            [_vm.CreateArray([])]);
        BuildStacks();
        if (_reconstruction != null) await ReconstructAsync(_reconstruction);
        await EnsureRoot(_stacks[_selected]);
        // Captured before presenting, because the loop below can wait while the current page
        // changes.
        PageState pageState = Current;
        // Retry policy for a failed initial Present: leave quietly when closing (Ready is then
        // never completed here), throw when ending, retry at once when the presentation token is
        // still current, and otherwise wait until PresentationChanged completes
        // _presentationAvailable.
        while (!await Present(MobileNavigationKind.Initial))
        {
            if (_closing) return;
            if (_ending) throw new OperationCanceledException();
            if (_presentation.IsCurrent(_presentation.Token)) continue;
            _presentationAvailable ??= new();
            await _presentationAvailable.Task;
        }
        pageState.Active = true;
        await FireControlOpening(pageState);
        await NavigationEvent(pageState, "NavigatedTo",
            MobileNavigationKind.Initial, null, pageState);
        // The lifecycle object chooses which application events the initial visibility implies,
        // and they are fired in its order.
        foreach (string name in _lifecycle.Start(_initialVisibility))
            await Fire(_app, "MobileApplication", name);
        SetInteraction(_initialVisibility.Interactive);
        // Starting while not visible suspends foreground timers and the scheduler at once;
        // ObserveAsync resumes them once a visible observation arrives.
        if (!_initialVisibility.Visible)
        {
            _foregroundSuspended = true;
            _vm.SuspendForegroundTimersForHost();
            _vm.SuspendSchedulerForHost();
        }
        // Ready completes only after the first page is active, its opening and NavigatedTo events
        // have run, and lifecycle events have fired.
        _ready.TrySetResult();
        CaptureOnOwner();
    }

    public void Observe(MobileVisibility visibility)
    {
        visibility.Validate();
        bool overloaded;
        lock (_observationGate)
        {
            // Identical repeated observations are dropped, so they never count toward the limit.
            if (_ending || visibility == _observed) return;
            _observed = visibility; _inputAllowed = visibility.Interactive;
            // Invalidation runs here on the calling thread rather than on the owner, so queued
            // binding work is refused by the admission check as soon as the app stops being
            // interactive.
            if (!visibility.Interactive)
                foreach (BindingLease binding in _bindings.Values)
                    binding.Invalidate();
            // Before Start only the latest state is kept; Start copies it into _initialVisibility.
            if (!_started) return;
            // At most _observationLimit deliveries can be pending. With the default capacity of
            // 32, a 33rd distinct observation while 32 are undelivered faults the session instead
            // of queueing.
            overloaded = _pendingObservations >= _observationLimit;
            if (!overloaded) _pendingObservations++;
        }
        if (overloaded)
        {
            Fault("mob.runtime.queue.overloaded");
            return;
        }
        // Input is cancelled on the surface immediately, without waiting for the owner thread to
        // reach this observation.
        if (!visibility.Interactive)
        {
            _presentation.Post(_presentation.Token, surface =>
            { if (surface is IMobileExecutionPresentation control) control.CancelInput(MobileInputCancellationReason.Backgrounded); });
            SetInteraction(false);
        }
        Post(() =>
        {
            // One accepted observation at a time owns the lifecycle delivery
            // state. The next token cannot overtake a still-running handler.
            _lifecycleDelivery = ObserveAsync(_lifecycleDelivery, visibility);
            Begin(_lifecycleDelivery);
        }, MobileVmWorkCategory.Lifecycle);
    }
    private async Task ObserveAsync(Task previous, MobileVisibility visibility)
    {
        try
        {
            // Awaiting Ready means observations made during startup wait until it finishes; if
            // startup failed this throws, and the finally still releases the pending slot.
            await previous; await Ready;
            if (!visibility.Interactive)
            {
                // Bumping generations when interaction is lost marks every page's earlier input
                // state as stale.
                foreach (PageState page in _stacks.SelectMany(stack => stack.Pages)) BumpPageGeneration(page);
            }
            foreach (string name in _lifecycle.Observe(visibility))
            {
                try
                {
                    await Fire(_app, "MobileApplication", name);
                }
                catch (Exception error)
                {
                    // A handler error is rethrown unless HandleUnhandled reports it handled; the
                    // remaining event names are skipped in that case.
                    if (!await HandleUnhandled(error)) throw;
                }
            }
            if (visibility.Visible && _foregroundSuspended)
            {
                _foregroundSuspended = false;
                _vm.ResumeForegroundTimersForHost();
                _vm.ResumeSchedulerForHost();
            }
            if (visibility.Interactive)
            {
                // Only pages marked Active get their bindings rebound when interaction returns.
                foreach (PageState page in _stacks.SelectMany(stack => stack.Pages)
                    .Where(page => page.Active))
                    foreach (BindingLease binding in page.Bindings)
                        binding.Rebind();
                RequestReprojection();
            }
            else
            {
                CaptureOnOwner();
                if (!visibility.Visible && !_foregroundSuspended)
                {
                    _foregroundSuspended = true;
                    _vm.SuspendForegroundTimersForHost();
                    _vm.SuspendSchedulerForHost();
                }
            }
            // A busy session stays non-interactive even while visible.
            SetInteraction(visibility.Interactive && !_busy);
        }
        finally { lock (_observationGate) _pendingObservations--; }
    }

    public void PresentationChanged()
    {
        Post(() =>
        {
            _transition++;
            // Replies are copied and the set cleared before completion, so any presentation
            // awaiting one sees false and can register a fresh reply.
            TaskCompletionSource<bool>[] replies = [.. _presentationReplies];
            _presentationReplies.Clear();
            foreach (PageState page in _stacks.SelectMany(stack => stack.Pages))
            {
                BumpPageGeneration(page);
                foreach (BindingLease binding in page.Bindings) binding.Rebind();
            }
            foreach (TaskCompletionSource<bool> reply in replies) reply.TrySetResult(false);
            // A waiting startup loop is woken only when the presentation token is current again.
            // The field is cleared first, so a later wait creates a new source.
            if (_presentation.IsCurrent(_presentation.Token)) { var waiter = _presentationAvailable; _presentationAvailable = null; waiter?.TrySetResult(); }
            RequestReprojection();
        }, MobileVmWorkCategory.Lifecycle);
    }
    internal void ObserveAppearance(bool isDarkMode)
    {
        lock (_observationGate)
        {
            if (_ending || _isDarkMode == isDarkMode) return;
            _isDarkMode = isDarkMode;
            // Notifications start only after StartupAsync enables them, but the dark-mode value is
            // still recorded before that.
            if (_appearanceEventsEnabled && !_closing)
                _vm.NotifyAppearanceChanged();
        }
    }
    private void RequestReprojection()
    {
        // The dirty flag is set before the early return, so a projection that is already running
        // makes another pass instead of losing this request.
        _projectionDirty = true;
        if (_projectionRunning || _busy || !Ready.IsCompletedSuccessfully || _ending || _closing) return;
        Begin(ReprojectAsync());
    }
    private async Task ReprojectAsync()
    {
        _projectionRunning = true;
        try
        {
            // The flag is cleared before each Present, so a request made while Present is awaiting
            // causes one more pass. Several requests in that window collapse into a single pass.
            while (_projectionDirty && !_ending && !_closing)
            {
                _projectionDirty = false;
                await Present(MobileNavigationKind.Initial);
            }
        }
        finally { _projectionRunning = false; }
    }
    public void Stop()
    {
        lock (_observationGate)
        {
            // Setting _termination here makes a later Fault return without reporting, so a
            // requested stop is not shown as a failure.
            Interlocked.Exchange(ref _termination, 1);
            if (!_started)
            {
                // No owner thread exists, so no queued callback can mutate this
                // unstarted instance.
                _disposed = true; _ready.TrySetCanceled(); _completed.TrySetResult();
                _presentation.Post(_presentation.Token, _ => _presentation.Dispose());
            }
        }
        _stop.Cancel(); SetInteraction(false);
        _vm.RequestApplicationStopForHost(); Queue.Stop();
    }

    /// <summary>Closes every Telsaren checkpoint, then releases the VM.</summary>
    public void Close()
    {
        lock (_observationGate)
        {
            // A session that never started has no owner thread to run CloseAsync, so it is stopped
            // directly.
            if (!_started)
            {
                Stop();
                return;
            }
        }
        Post(() => Begin(CloseAsync()), MobileVmWorkCategory.Lifecycle);
    }

    private async Task CloseAsync()
    {
        // Repeat calls do nothing once closing or ending has begun.
        if (_closing || _ending) return;
        _closing = true;
        _transition++;
        SetInteraction(false);
        TaskCompletionSource<bool>[] replies = [.. _presentationReplies];
        _presentationReplies.Clear();
        foreach (TaskCompletionSource<bool> reply in replies) reply.TrySetResult(false);
        // Pages are released before Closing fires. A snapshot of each stack's pages is iterated.
        foreach (StackState stack in _stacks)
            foreach (PageState page in stack.Pages.ToArray()) ReleasePage(page);
        // Fire still lets Closing through while _closing is set; checkpoints close and the session
        // stops even if a handler throws.
        try { await Fire(_app, "MobileApplication", "Closing"); }
        finally { CloseCheckpoints(); Stop(); }
    }
    private void Fault(string diagnostic)
    {
        // Only the first of Fault or Stop wins; later faults neither overwrite TerminalDiagnostic
        // nor write output again.
        if (Interlocked.Exchange(ref _termination, 1) != 0) return;
        TerminalDiagnostic = diagnostic;
        _stop.Cancel(); _host.WriteOutput(diagnostic + Environment.NewLine, true);
        _presentation.Post(_presentation.Token, surface =>
        {
            if (surface is IMobileExecutionPresentation control)
            {
                control.SetInteraction(false);
                control.ShowFailure(diagnostic);
            }
        });
        _vm.RequestApplicationStopForHost(); Queue.Stop();
    }
    private void CleanupOnOwner()
    {
        // Guard against running cleanup twice.
        if (_disposed) return; _disposed = true;
        _vm.NativeEventHandlersChanged -=
            OnNativeEventHandlersChanged;
        _stop.Cancel(); _vm.SuspendForegroundTimersForHost();
        _vm.SuspendSchedulerForHost();
        // Pending presentation replies get false and a waiting startup loop is cancelled, so
        // nothing stays blocked on a surface that is going away.
        TaskCompletionSource<bool>[] replies = [.. _presentationReplies];
        _presentationReplies.Clear();
        foreach (TaskCompletionSource<bool> reply in replies)
            reply.TrySetResult(false);
        _presentationAvailable?.TrySetCanceled();
        foreach (TelsarenTask task in _pendingTasks.ToArray()) task.Cancel();
        _pendingTasks.Clear();
        foreach (PageState page in _stacks.SelectMany(stack => stack.Pages)) StopOwnedTimers(page);
        foreach (Guid page in _controlsByPage.Keys.ToArray()) ReleaseControlBindings(page);
        foreach (PageState page in _pages.Select(entry => entry.Value))
            foreach (BindingLease binding in page.Bindings) binding.Dispose();
        _bindings.Clear(); _pageInputLifetimes.Clear();
        // Roots are disposed from a snapshot of the set.
        foreach (NativeRoot root in _roots.ToArray()) root.Dispose();
        _pageRoots.Clear();
        _stacks.Clear();
        _tabIcons.Clear();
        _pageStates.Clear(); _navigators.Clear(); _ready.TrySetCanceled();
        // The presentation is disposed through its own Post, so it is released on the presentation
        // side rather than on the VM thread.
        _presentation.Post(_presentation.Token, _ => _presentation.Dispose());
    }
    private void SetInteraction(bool enabled) => _presentation.Post(_presentation.Token,
        surface => { if (surface is IMobileExecutionPresentation control) control.SetInteraction(enabled && _inputAllowed && !_closing && !_ending && !_debuggerSuppressingInput); });
    private void Post(Action action, MobileVmWorkCategory category = MobileVmWorkCategory.Lifecycle)
    {
        // Session work carries the default token, which the admission check accepts until the
        // session is disposed.
        Queue.Admit(new MobileVmWork(default, category, "session", action));
    }
    /// <summary>
    /// Runs a task without awaiting it. Cancellation is swallowed only while ending; any other
    /// error fails Ready and faults the session.
    /// </summary>
    private async void Begin(Task operation)
    {
        try { await operation; }
        catch (OperationCanceledException) when (_ending) { }
        catch (Exception error)
        {
            _ready.TrySetException(error); Fault(error.Message);
        }
    }
    private async Task<bool> Fire(Value source, string declaringType, string name,
        Value[]? args = null, Func<bool>? cancelled = null)
    {
        // During closing, only the Closing event may still run handlers.
        if (_ending || (_closing && name != "Closing")) return false;
        _vm.PumpDebuggerCommands();
        bool handled = false;
        using NativeRoot? sourceRoot = Retain(source);
        Value[] arguments = args ?? [];
        // Source, arguments and handlers are retained as native roots while handlers run, and
        // every root is released in the finally blocks.
        NativeRoot[] argumentRoots = [.. arguments.Select(Retain)];
        try
        {
            if (!source.AsObject.TryGetField(EventRuntimeNames.EventField(declaringType, name), out Value handlersValue)
                || !handlersValue.IsArray) return false;
            // Dispatch uses a copy of the handler array, so handlers added or removed during
            // dispatch do not change this pass.
            Value[] handlers = [.. handlersValue.AsArray];
            NativeRoot[] handlerRoots = [.. handlers.Select(Retain)];
            try
            {
                foreach (Value handler in handlers)
                {
                    // Checked before each handler, so a stop, closing or the caller's cancel check
                    // skips the remaining handlers.
                    if (_ending || (_closing && name != "Closing")
                        || (cancelled?.Invoke() ?? false)) break;
                    Value result = Telsaren.Runtime.UI.NativeEventInvocation.Invoke(
                        _vm, source.AsObject, handler, arguments);
                    // A handler that asks the VM to stop ends the session and aborts dispatch with
                    // a cancellation.
                    if (_vm.IsStopRequested)
                    {
                        Stop(); throw new OperationCanceledException();
                    }
                    // Handled is the OR of every boolean true result. For example, handlers
                    // returning false, then a task yielding true, give true; a non-boolean result
                    // counts as false.
                    if (result.Type != TelsarenType.Task)
                        handled |= result.Type == TelsarenType.Bool && result.AsBool;
                    else
                    {
                        using NativeRoot taskRoot = Retain(result);
                        // Bridges the VM task to an awaitable: error, cancelled and result states
                        // map to exception, cancellation and result.
                        var completion = new TaskCompletionSource<Value>();
                        result.AsTask.OnCompleted(task =>
                        {
                            if (task.State == TaskState.Error)
                                completion.TrySetException(task.Error!);
                            else if (task.State == TaskState.Cancelled)
                                completion.TrySetCanceled();
                            else completion.TrySetResult(task.Result);
                        });
                        Value returned = await completion.Task;
                        handled |= returned.Type == TelsarenType.Bool && returned.AsBool;
                    }
                }
            }
            finally
            {
                foreach (NativeRoot root in handlerRoots) root.Dispose();
            }
        }
        finally
        {
            foreach (NativeRoot root in argumentRoots) root.Dispose();
        }

        return handled;
    }
    internal void SetDebuggerBeforeStart(IDebugger debugger)
    {
        // The debugger has to be attached before Start creates the owner thread.
        if (_started) throw new InvalidOperationException("The debugger must be configured before startup.");
        _vm.Debugger = debugger;
    }
    internal Task<T> InspectOnOwner<T>(Func<VM, T> inspect)
    {
        // Diagnostic callers cannot move this non-thread-safe VM off its
        // owner.
        var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        // The inspection runs as queued lifecycle work on the owner thread, and its result or
        // exception is passed back to the caller.
        Post(() =>
        {
            try { completion.TrySetResult(inspect(_vm)); }
            catch (Exception error) { completion.TrySetException(error); }
        }, MobileVmWorkCategory.Lifecycle);
        return completion.Task;
    }
    internal Task<string> InvokeCurrentForTest(string method)
    {
        var completion = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        Post(() =>
        {
            try
            {
                Value result = _vm.InvokeByName(Value.Obj(Current.Instance), method);
                // A non-task result is returned as text at once; a task result is reported as text
                // when it completes.
                if (result.Type != TelsarenType.Task)
                {
                    completion.SetResult(result.ToString());
                    return;
                }
                // Keep the returned task alive until its completions run.
                NativeRoot root = Retain(result);
                result.AsTask.OnCompleted(task =>
                {
                    try
                    {
                        if (task.State == TaskState.Error)
                            completion.TrySetException(task.Error!);
                        else completion.TrySetResult(task.Result.ToString());
                    }
                    finally
                    {
                        root.Dispose();
                    }
                });
            }
            catch (Exception error) { completion.TrySetException(error); }
        }, MobileVmWorkCategory.Lifecycle);
        return completion.Task;
    }
    internal Task<MobileNavigationSnapshot> SnapshotForTest() =>
        InspectOnOwner(_ => Snapshot());
    internal Task<bool> HasCurrentPresentationForTest() =>
        InspectOnOwner(_ => Ready.IsCompletedSuccessfully &&
            !_projectionRunning && !_projectionDirty &&
            _committedSnapshot is { } snapshot &&
            snapshot.SelectedIndex == _selected &&
            snapshot.Stacks[_selected].Pages.LastOrDefault() is { } page &&
            page.InstanceId == Current.Id &&
            page.Generation == Current.Generation);
}
