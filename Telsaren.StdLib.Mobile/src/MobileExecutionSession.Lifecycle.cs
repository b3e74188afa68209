/*
 * Runs one mobile app session on a dedicated VM thread, which the code calls the owner. The
 * constructor builds the owner work queue and sends VM output to the host. Start launches the
 * thread, which loads the image, runs its definitions and then the app loop, starting with
 * StartupAsync. The host calls Observe, PresentationChanged, Close and Stop from other threads,
 * and these mostly hand work to the owner through Post. Fields touched from both sides are read
 * and written under _observationGate. The first of Stop or Fault to set _termination marks the
 * session as ending, and CleanupOnOwner, passed to the queue, tears down owner state once.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Telsaren.Mobile.Layout;
using Telsaren.VM;
using Telsaren.VM.Hosting;
using Telsaren.VM.Serialisation;

namespace Telsaren.StdLib.Mobile;

public sealed partial class MobileExecutionSession
{
    /// <summary>
    /// Both tables hold their instance keys weakly, and the value here is also a weak reference, so
    /// a timer entry keeps neither the instance nor its page alive.
    /// </summary>
    readonly ConditionalWeakTable<TelsarenInstance, WeakReference<PageState>> _timerOwners = new();
    readonly ConditionalWeakTable<TelsarenInstance, MobileControlState> _controls = new();
    /// <summary>
    /// Maps a page id to that page's controls by id; CleanupOnOwner releases the bindings of every
    /// page listed here.
    /// </summary>
    readonly Dictionary<Guid, Dictionary<Guid, MobileControlState>> _controlsByPage = new();
    readonly Dictionary<Guid, List<NativeRoot>> _controlRoots = new();
    readonly Dictionary<Guid, long> _controlBindingPresents = new();
    long _nextSyntheticSequence = -1;
    /// <summary>
    /// Concurrent because Observe enumerates it off the owner thread, and the queue's validity
    /// check reads it too.
    /// </summary>
    readonly ConcurrentDictionary<long, BindingLease> _bindings = new();
    readonly Telsaren.VM.VM _vm = new();
    readonly ConditionalWeakTable<TelsarenInstance, PageState> _pages = new();
    readonly Dictionary<Guid, PageState> _pageStates = new();
    readonly Dictionary<TelsarenInstance, StackState> _navigators = new();
    readonly List<StackState> _stacks = new();
    readonly HashSet<NativeRoot> _roots = new();
    readonly HashSet<TelsarenTask> _pendingTasks = new();
    readonly MobileLifecycle _lifecycle = new();
    /// <summary>
    /// Continuations run asynchronously, so whichever thread completes these sources does not run
    /// awaiters inline. _ready succeeds at the end of StartupAsync, fails on a startup or Begin
    /// fault, and is cancelled by cleanup or an early Stop.
    /// </summary>
    readonly TaskCompletionSource _ready = new(TaskCreationOptions.RunContinuationsAsynchronously);
    readonly TaskCompletionSource _completed = new(TaskCreationOptions.RunContinuationsAsynchronously);
    readonly CancellationTokenSource _stop = new();
    /// <summary>
    /// Guards _started, _observed, _pendingObservations and _appearanceEventsEnabled, and the
    /// snapshot of the initial visibility, between host threads and the owner.
    /// </summary>
    readonly object _observationGate = new();
    /// <summary>
    /// Starts as visible and interactive; Start copies whatever value is here into
    /// _initialVisibility.
    /// </summary>
    MobileVisibility _observed = new(true, true);
    /// <summary>
    /// Tail of the chain of ObserveAsync deliveries; each new delivery awaits the previous one.
    /// </summary>
    Task _lifecycleDelivery = Task.CompletedTask;
    /// <summary>
    /// Volatile because Observe writes it on a host thread and the presentation callback in
    /// SetInteraction reads it.
    /// </summary>
    volatile bool _inputAllowed = true;
    readonly Dictionary<Guid, NativeRoot> _pageRoots = new();
    /// <summary>
    /// Pending presentation replies; PresentationChanged, CloseAsync and CleanupOnOwner each
    /// complete every one with false and clear the set.
    /// </summary>
    readonly HashSet<TaskCompletionSource<bool>> _presentationReplies = [];
    readonly ConditionalWeakTable<TelsarenInstance, MobileGraphicsState> _graphics = new();
    readonly ConditionalWeakTable<TelsarenInstance, SkiaSharp.SKPath> _graphicsPaths = new();
    readonly ConcurrentDictionary<Guid, long> _pageInputLifetimes = new();
    readonly ConcurrentDictionary<Guid, long> _pageInputGenerations = new();
    readonly ConditionalWeakTable<TelsarenInstance, NavigationArgs> _navigationArgs = new();
    /// <summary>
    /// Tab icon snapshots cached per kind and scale, emptied by CleanupOnOwner.
    /// </summary>
    readonly Dictionary<(string Kind, double Scale), MobileTabIconSnapshot> _tabIcons = new();
    readonly ConditionalWeakTable<TelsarenInstance, MobilePictureState> _pictures = new();
    readonly ConditionalWeakTable<TelsarenInstance, MobileTreeViewNodeState> _treeViewNodes = new();

    public MobileExecutionSession(MobileCompilationManifest manifest, IMobileHostServices host, MobilePresentationSession presentation, MobileReconstruction? reconstruction = null, int essentialCapacity = MobileVmOwnerQueue.EssentialCapacity, int lifecycleCapacity = MobileVmOwnerQueue.LifecycleCapacity)
    {
        _manifest = manifest; _host = host; _presentation = presentation; _reconstruction = reconstruction;
        _duplexAudio = new(
            (host as IMobileDuplexAudioHost)?.CreateDuplexAudioDevice,
            () => Post(UpdateBackgroundScheduler, MobileVmWorkCategory.Lifecycle));
        _observationLimit = lifecycleCapacity;
        // The queue drains through a VM lifecycle callback. Its work is valid only while the
        // session is not disposed and its token is either default or still current in its binding
        // lease. Fault and CleanupOnOwner are given to the queue as its failure and teardown
        // hooks.
        Queue = new(drain => _vm.EnqueueLifecycleCallback(_ => drain()), token => !_disposed && (token == default || (_bindings.TryGetValue(token.Lifetime, out var lease) && lease.Current(token))), Fault, CleanupOnOwner, essentialCapacity, lifecycleCapacity);
        // Standard output goes to the host as false and error output as true. RegisterRuntime runs
        // after the VM and queue exist.
        _vm.OnOutput += text => host.WriteOutput(text, false); _vm.OnErrorOutput += text => host.WriteOutput(text, true); RegisterRuntime();
    }

    /// <summary>
    /// The checks and the flag are set under the gate, so a Stop or a second Start racing with this
    /// one is seen. The image is copied to an array before the background thread takes it.
    /// </summary>
    public void Start(ReadOnlyMemory<byte> image)
    { lock (_observationGate) { if (_ending) throw new InvalidOperationException("The Mobile session has ended."); if (_started) throw new InvalidOperationException("The Mobile session has already started."); _started = true; _initialVisibility = _observed; } var bytes = image.ToArray(); new Thread(() => Run(bytes)) { IsBackground = true, Name = "Telsaren Mobile VM" }.Start(); }

    void Run(byte[] image)
    {
        // Kept so the finally block restores the thread's context whether the run succeeds or
        // throws.
        var previous = SynchronizationContext.Current;
        try
        {
            using var reader = new BinaryReader(new MemoryStream(image, writable: false));
            var (main, app, major, minor, patch, bundle, locales) = BytecodeSerializer.Deserialize(reader);
            _vm.AppName = app; _vm.AppMajorVersion = major; _vm.AppMinorVersion = minor; _vm.AppPatchVersion = patch; _vm.AppBundleIdentifier = bundle; _vm.AppSupportedLocaleIdentifiers = locales;
            // Runs the image's script body first, so its definitions exist before App is created;
            // any status other than Completed counts as a failure.
            if (_vm.Execute(new TelsarenClosure(main), VMExecutionEntryPoint.ScriptBody) != VmCompletionStatus.Completed) throw _vm.LastError ?? Error("Mobile image definitions failed.");
            // Installed only after the definitions run, so the awaits in the startup and lifecycle
            // tasks capture OwnerContext.
            SynchronizationContext.SetSynchronizationContext(new OwnerContext(this));
            // Starts StartupAsync through Begin and keeps running until the session is ending. On
            // shutdown it stops the queue, then drains what is left on the owner.
            _vm.RunApplicationForHost(() => Begin(StartupAsync()), () => !_ending, () => { Queue.Stop(); Queue.DrainOnOwner(); });
            _completed.TrySetResult();
        }
        // The VM has already written the diagnostic of an error its Execute reported.
        catch (Exception exception) { _ready.TrySetException(exception); Fault(exception.Message, written: exception == _vm.LastError); _completed.TrySetException(exception); }
        finally { SynchronizationContext.SetSynchronizationContext(previous); }
    }

    async Task StartupAsync()
    {
        _app = _vm.CreateInstanceForHost("App");
        _vm.SetApplicationForHost(_app.AsObject);
        // Set under the gate because appearance events are also checked from host threads.
        lock (_observationGate) _appearanceEventsEnabled = true;
        // Opening receives an empty VM array as its argument.
        await Fire(_app, "MobileApplication", "Opening", [_vm.CreateArray([])]);
        BuildStacks();
        if (_reconstruction is not null) await ReconstructAsync(_reconstruction);
        await EnsureRoot(_stacks[_selected]);
        // Captured before the presentation loop, so activation and NavigatedTo target the page
        // that was presented.
        var current = Current;
        // Retries until the initial presentation succeeds. It returns quietly if closing, throws
        // if ending, and otherwise waits on _presentationAvailable when the presentation token is
        // stale. PresentationChanged completes that wait; with a current token the loop retries at
        // once.
        while (!await Present(MobileNavigationKind.Initial))
        {
            if (_closing)
                return;
            if (_ending)
                throw new OperationCanceledException();
            if (!_presentation.IsCurrent(_presentation.Token))
            {
                _presentationAvailable ??= new();
                await _presentationAvailable.Task;
            }
        }

        current.Active = true;
        await FireControlOpening(current);
        await NavigationEvent(current, "NavigatedTo", MobileNavigationKind.Initial, null, current);
        // The lifecycle turns the initial visibility into an ordered list of event names, fired
        // one by one on the app.
        foreach (var name in _lifecycle.Start(_initialVisibility))
            await Fire(_app, "MobileApplication", name);
        SetInteraction(_initialVisibility.Interactive);
        // A session that starts hidden suspends its timers and scheduler here, and ObserveAsync
        // resumes them once it becomes visible.
        if (!_initialVisibility.Visible)
        {
            _foregroundSuspended = true;
            _vm.SuspendForegroundTimersForHost();
            _vm.SuspendSchedulerForHost();
        }
        // Completed only after the whole startup sequence, so observations queued meanwhile wait
        // in ObserveAsync before firing events.
        _ready.TrySetResult();
        CaptureOnOwner();
    }

    /// <summary>
    /// Called from host threads. Work reaches the owner only through Post, and only after the
    /// session has started.
    /// </summary>
    public void Observe(MobileVisibility visibility)
    {
        visibility.Validate();
        // Audio is updated before the duplicate and ending checks, so it follows every report.
        _duplexAudio.SetForeground(visibility.Visible);
        bool overloaded;
        lock (_observationGate)
        {
            // A repeated visibility is dropped, so it neither queues work nor counts against the
            // limit.
            if (_ending || visibility == _observed)
                return;
            _observed = visibility;
            _inputAllowed = visibility.Interactive;
            // Leases are invalidated at once, under the gate, so queued work bound to them fails
            // the queue's validity check before the owner sees the change.
            if (!visibility.Interactive)
                foreach (var binding in _bindings.Values)
                    binding.Invalidate();
            // Before Start only the value is recorded; Start takes it as the initial visibility.
            if (!_started)
                return;
            // At most lifecycleCapacity deliveries can be outstanding; ObserveAsync decrements in
            // its finally block. One more report beyond that faults the session instead of
            // queuing.
            overloaded = _pendingObservations >= _observationLimit;
            if (!overloaded)
                _pendingObservations++;
        }

        if (overloaded)
            Fault("mob.runtime.queue.overloaded");
        else
        {
            // Input is cancelled and interaction disabled on the presentation side right away,
            // without waiting for the owner to run.
            if (!visibility.Interactive)
            {
                _presentation.Post(_presentation.Token, surface =>
                {
                    if (surface is IMobileExecutionPresentation execution)
                        execution.CancelInput(MobileInputCancellationReason.Backgrounded);
                });
                SetInteraction(false);
            }

            Post(() =>
            {
                // Chaining keeps deliveries in report order: a hide followed by a show fires the
                // hide events before the show events, even when a handler awaits.
                _lifecycleDelivery = ObserveAsync(_lifecycleDelivery, visibility);
                Begin(_lifecycleDelivery);
            }, MobileVmWorkCategory.Lifecycle);
        }
    }

    async Task ObserveAsync(Task previous, MobileVisibility visibility)
    {
        try
        {
            await previous;
            await Ready;
            // Bumps every page's generation when input is lost.
            if (!visibility.Interactive)
                foreach (var page in _stacks.SelectMany(stack => stack.Pages))
                    BumpPageGeneration(page);
            // A handler error is rethrown only if HandleUnhandled does not take it; the rethrow
            // reaches Begin, which faults the session.
            foreach (var name in _lifecycle.Observe(visibility))
                try
                {
                    await Fire(_app, "MobileApplication", name);
                }
                catch (Exception error)
                {
                    if (!await HandleUnhandled(error))
                        throw;
                }

            if (visibility.Visible && _foregroundSuspended)
            {
                _foregroundSuspended = false;
                _vm.ResumeForegroundTimersForHost();
                _vm.ResumeSchedulerForHost();
            }
            // Only active pages rebind on regaining input, and a reprojection follows.
            if (visibility.Interactive)
            {
                foreach (var page in _stacks.SelectMany(stack => stack.Pages).Where(page => page.Active))
                    foreach (var binding in page.Bindings)
                        binding.Rebind();
                RequestReprojection();
            }
            else
            {
                // Foreground timers stop when hidden. The scheduler stops only if
                // UpdateBackgroundScheduler finds no running background audio.
                CaptureOnOwner();
                if (!visibility.Visible && !_foregroundSuspended)
                {
                    _foregroundSuspended = true;
                    _vm.SuspendForegroundTimersForHost();
                    UpdateBackgroundScheduler();
                }
            }
            // Interaction stays off while the session is busy, even if the app is interactive.
            SetInteraction(visibility.Interactive && !_busy);
        }
        finally
        {
            // Runs even if delivery fails, so the overload count cannot leak.
            lock (_observationGate) _pendingObservations--;
        }
    }


    /// <summary>
    /// Also posted by the duplex audio callback from the constructor, so the scheduler suspends
    /// once background audio ends while the app is hidden.
    /// </summary>
    void UpdateBackgroundScheduler()
    { if (_foregroundSuspended && !_lifecycle.State.Visible && !_ending && !_duplexAudio.HasRunningBackgroundAudio) _vm.SuspendSchedulerForHost(); }

    public void PresentationChanged()
    {
        Post(() =>
        {
            _transition++;
            // Replies are copied and cleared first, then completed with false only after every
            // page has rebound.
            var presentationReplies = _presentationReplies.ToArray();
            _presentationReplies.Clear();
            foreach (var page in _stacks.SelectMany(stack => stack.Pages))
            {
                BumpPageGeneration(page);
                foreach (var binding in page.Bindings) binding.Rebind();
            }
            foreach (var reply in presentationReplies) reply.TrySetResult(false);
            // Wakes the startup loop if it is waiting for a current presentation.
            if (_presentation.IsCurrent(_presentation.Token))
            {
                var waiting = _presentationAvailable; _presentationAvailable = null;
                waiting?.TrySetResult();
            }
            RequestReprojection();
        }, MobileVmWorkCategory.Lifecycle);
    }

    /// <summary>
    /// Coalesces requests: the dirty flag is always set, and a running ReprojectAsync loop picks it
    /// up. Requests made before Ready, while busy, or while closing stay dirty.
    /// </summary>
    void RequestReprojection()
    {
        _projectionDirty = true;
        if (_projectionRunning || _busy || !Ready.IsCompletedSuccessfully || _ending || _closing) return;
        Begin(ReprojectAsync());
    }

    /// <summary>
    /// Repeats while requests arrived during the last Present; two requests during one pass cause a
    /// single extra pass.
    /// </summary>
    async Task ReprojectAsync()
    {
        _projectionRunning = true;
        try
        {
            while (_projectionDirty && !_ending && !_closing)
            {
                _projectionDirty = false;
                await Present(MobileNavigationKind.Initial);
            }
        }
        finally
        {
            _projectionRunning = false;
        }
    }

    /// <summary>
    /// Can run on any thread. Setting _termination makes a later Fault return early. If the owner
    /// never started, teardown happens here, because no owner will run CleanupOnOwner.
    /// </summary>
    public void Stop()
    {
        lock (_observationGate)
        {
            Interlocked.Exchange(ref _termination, 1);
            if (!_started)
            {
                _disposed = true;
                _ready.TrySetCanceled();
                _completed.TrySetResult();
                _presentation.Post(_presentation.Token, _ => _presentation.Dispose());
            }
        }
        // Cancels pending work, disables input, asks the VM app loop to stop and stops the queue.
        _stop.Cancel();
        SetInteraction(false);
        _vm.RequestApplicationStopForHost();
        Queue.Stop();
    }

    public void Close()
    {
        lock (_observationGate)
        {
            // A launch cancelled before the owner starts cannot run Closing and
            // does not need to wait for it.
            if (!_started)
            {
                // Calling Stop while holding the gate is allowed because the lock is reentrant on
                // the same thread.
                Stop();
                return;
            }
        }

        Post(() => Begin(CloseAsync()), MobileVmWorkCategory.Lifecycle);
    }

    /// <summary>
    /// Does nothing if already closing or ending, so repeated Close calls fire Closing at most
    /// once.
    /// </summary>
    async Task CloseAsync()
    {
        if (_closing || _ending)
            return;
        _closing = true;
        _transition++;
        SetInteraction(false);
        // Waiting presentation replies are completed with false, and pages are released from
        // copies of each stack's list.
        var replies = _presentationReplies.ToArray();
        _presentationReplies.Clear();
        foreach (var reply in replies) reply.TrySetResult(false);
        foreach (var stack in _stacks)
            foreach (var page in stack.Pages.ToArray())
            {
                ReleasePage(page);
            }
        // Closing fires after the pages are released; checkpoints close and Stop runs even if the
        // handler throws.
        try { await Fire(_app, "MobileApplication", "Closing"); }
        finally { CloseCheckpoints(); Stop(); }
    }

    void Fault(string diagnostic) => Fault(diagnostic, written: false);

    void Fault(string diagnostic, bool written)
    {
        // Only the first Fault or Stop proceeds; later faults keep the first diagnostic.
        if (Interlocked.Exchange(ref _termination, 1) != 0)
            return;
        TerminalDiagnostic = diagnostic;
        _stop.Cancel();
        // When the VM already wrote the error, it is not written again.
        if (!written) _host.WriteOutput(diagnostic + Environment.NewLine, true);
        _presentation.Post(_presentation.Token, surface =>
        {
            if (surface is IMobileExecutionPresentation execution)
            {
                execution.SetInteraction(false);
                execution.ShowFailure(diagnostic);
            }
        });
        _vm.RequestApplicationStopForHost();
        Queue.Stop();
    }

    /// <summary>
    /// Guarded by _disposed, so it runs once, and not at all after a Stop made before start.
    /// </summary>
    void CleanupOnOwner()
    {
        if (_disposed) return;
        _disposed = true;
        _vm.NativeEventHandlersChanged -= OnNativeEventHandlersChanged;
        _duplexAudio.Shutdown();
        _stop.Cancel();
        _vm.SuspendForegroundTimersForHost();
        _vm.SuspendSchedulerForHost();
        var replies = _presentationReplies.ToArray();
        _presentationReplies.Clear();
        foreach (var reply in replies) reply.TrySetResult(false);
        _presentationAvailable?.TrySetCanceled();
        foreach (var task in _pendingTasks.ToArray()) task.Cancel();
        _pendingTasks.Clear();
        foreach (var page in _stacks.SelectMany(stack => stack.Pages)) StopOwnedTimers(page);
        foreach (var pageId in _controlsByPage.Keys.ToArray()) ReleaseControlBindings(pageId);
        foreach (var page in _pages.Select(entry => entry.Value))
            foreach (var binding in page.Bindings)
                binding.Dispose();
        _bindings.Clear();
        _pageInputLifetimes.Clear();
        foreach (var root in _roots.ToArray()) root.Dispose();
        _pageRoots.Clear();
        _stacks.Clear(); _tabIcons.Clear();
        _pageStates.Clear(); _navigators.Clear();
        _ready.TrySetCanceled();
        _presentation.Post(_presentation.Token, _ => _presentation.Dispose());
    }

    /// <summary>
    /// The presentation enables input only if the caller asks for it, the host allows input, the
    /// session is neither closing nor ending, and the debugger is not suppressing input.
    /// </summary>
    void SetInteraction(bool enabled) => _presentation.Post(_presentation.Token, surface =>
    {
        if (surface is IMobileExecutionPresentation execution)
            execution.SetInteraction(enabled && _inputAllowed && !_closing && !_ending && !_debuggerSuppressingInput);
    });

    /// <summary>
    /// Uses the default token, so the queue accepts the work as long as the session is not
    /// disposed.
    /// </summary>
    void Post(Action action, MobileVmWorkCategory category = MobileVmWorkCategory.Lifecycle) => Queue.Admit([new(default, category, "session", action)]);

    async void Begin(Task operation)
    {
        // Cancellation is ignored only while ending; any other failure fails Ready and faults the
        // session.
        try { await operation; } catch (OperationCanceledException) when (_ending) { } catch (Exception error) { _ready.TrySetException(error); Fault(error.Message); }
    }

    /// <summary>
    /// Runs the inspection on the owner thread and returns its value or error through a task.
    /// </summary>
    internal Task<T> InspectOnOwner<T>(Func<Telsaren.VM.VM, T> inspect)
    {
        var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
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
                // A non-task result completes at once with its string form. A task result is
                // retained until it finishes, then gives its string or its error.
                var result = _vm.InvokeByName(Value.Obj(Current.Instance), method, ReadOnlySpan<Value>.Empty);
                if (result.Type != TelsarenType.Task)
                {
                    completion.SetResult(result.ToString());
                    return;
                }
                var root = Retain(result);
                result.AsTask.OnCompleted(task =>
                {
                    try
                    {
                        if (task.State == TaskState.Faulted) completion.TrySetException(task.Error!);
                        else completion.TrySetResult(task.Result.ToString());
                    }
                    finally { root.Dispose(); }
                });
            }
            catch (Exception error) { completion.TrySetException(error); }
        }, MobileVmWorkCategory.Lifecycle);
        return completion.Task;
    }

    internal Task<MobileNavigationSnapshot> SnapshotForTest() => InspectOnOwner(_ => Snapshot(null, null, 0));

    /// <summary>
    /// True only when the session is ready, no reprojection is pending, and the committed snapshot
    /// has the selected stack with the current page's id and generation on top.
    /// </summary>
    internal Task<bool> HasCurrentPresentationForTest() => InspectOnOwner(_ =>
        Ready.IsCompletedSuccessfully && !_projectionRunning && !_projectionDirty
        && _committedSnapshot is { } snapshot && snapshot.SelectedIndex == _selected
        && snapshot.Stacks[_selected].Pages.LastOrDefault() is { } page
        && page.InstanceId == Current.Id && page.Generation == Current.Generation);
}
