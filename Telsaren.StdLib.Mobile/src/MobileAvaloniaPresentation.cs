/*
 * Projects a navigation model, made of snapshots of page stacks, onto Avalonia and Cupertino
 * controls inside one host ContentControl, and turns user input back into admission callbacks.
 * Present creates or reuses one form host per page instance. It then either hands those forms to
 * an optional navigation chrome, or builds its own stack hosts (a CupertinoNavigationPage inside a
 * DockPanel) under a guarded tab page or a plain root page, and records the snapshot once the
 * result commits. Native pops, tab switches, back drags and back keys are cancelled locally and
 * re-issued as NavigationRequested intents, so only a later model snapshot changes what is shown.
 * Control states flow in through ApplyControlState, with list boxes deferred to a background
 * dispatcher turn. Most members verify the UI thread, and Dispose releases pages, chrome, pending
 * completions and every callback.
 */
using System.Collections.Concurrent;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Selection;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Cupertino;
using Cupertino.Controls;
using Telsaren.Mobile.Layout;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Telsaren.StdLib.Mobile;

/// <summary>Native Avalonia/Cupertino implementation.</summary>
public sealed class MobileAvaloniaPresentation : IMobileExecutionPresentation
{
    /// <summary>
    /// Host whose Content is swapped between the chrome root, the own root page, the tab page or
    /// failure text. Its IsHitTestVisible also serves as the "interaction enabled" flag that
    /// refresh, toolbar and navigation guards read.
    /// </summary>
    private ContentControl _container;
    /// <summary>
    /// When no registry is passed, one is created here, and only then does Dispose clear it.
    /// </summary>
    private readonly MobileContinuityRegistry _continuity;
    private readonly bool _ownsContinuity;
    /// <summary>
    /// One form host per page instance id. Forms are created lazily by GetOrCreateForm and removed
    /// only through ReleasePage, and they survive chrome changes.
    /// </summary>
    private readonly Dictionary<Guid, MobileFormContentHost> _forms = new();
    /// <summary>
    /// Per page, the adapter for each control id. BindControlViews replaces a page's whole map at
    /// once.
    /// </summary>
    private readonly Dictionary<Guid, Dictionary<Guid, IMobileControlAdapter>> _controlAdapters = new();
    /// <summary>
    /// The latest deferred state per list box, drained by FlushLists. _listRenderScheduled keeps at
    /// most one flush posted at a time.
    /// </summary>
    private readonly Dictionary<MobileListBoxView, MobileControlVisualState> _pendingLists = new();
    private bool _listRenderScheduled;
    /// <summary>
    /// Stack hosts keyed by stack id, used only when no chrome is set. SetNavigationChrome and
    /// Dispose clear them.
    /// </summary>
    private readonly Dictionary<Guid, PreviewStack> _stacks = new();
    private readonly Dictionary<Guid, ContentPage> _tabHosts = new();
    /// <summary>
    /// Navigation pages whose template has produced visual children, so ApplyStack applies each
    /// template only once.
    /// </summary>
    private readonly HashSet<CupertinoNavigationPage> _templated = new();
    /// <summary>
    /// Navigation pages in the middle of a back drag. ApplyStack leaves these untouched until the
    /// drag ends.
    /// </summary>
    private readonly HashSet<CupertinoNavigationPage> _activeDrags = new();
    /// <summary>
    /// Disposables owned per page. ReleasePage disposes them when it releases the page.
    /// </summary>
    private readonly Dictionary<Guid, List<IDisposable>> _resources = new();
    private ContentPage? _rootPage;
    private GuardedTabs? _tabs;
    private IMobileNavigationChrome? _chrome;
    /// <summary>
    /// Linked source for the document picker in flight. A non-null value means a picker is open,
    /// and Dispose cancels it.
    /// </summary>
    private CancellationTokenSource? _importPickerLifetime;
    private bool _previewPickerOpen;
    /// <summary>
    /// Last preview chrome settings. A change to any of the three rebuilds the chrome.
    /// </summary>
    private MobileNavigationBarPlacement _previewPlacement;
    private bool _previewOuterDisplay;
    private bool _previewLandscape;
    /// <summary>
    /// True while Present applies a snapshot or a finished drag is retargeted. Native navigation
    /// events pass through unconverted while it is set, user requests are dropped, and a second
    /// Present is rejected.
    /// </summary>
    private bool _applying;
    private bool _disposed;
    private bool _wired;
    /// <summary>
    /// True while SetNavigationChrome re-presents the last snapshot. That forces Initial kind and
    /// suppresses push animations.
    /// </summary>
    private bool _rehosting;
    /// <summary>
    /// Current presentation token, sent with toolbar, refresh and navigation intents.
    /// </summary>
    private MobilePresentationToken _token;
    /// <summary>
    /// Last committed snapshot. Many guards compare a page against the top page of its selected
    /// stack.
    /// </summary>
    private MobileNavigationSnapshot? _snapshot;
    /// <summary>
    /// Token from BackGesture.Begin for the current drag, used to check that the live gesture is
    /// still this one.
    /// </summary>
    private long _backToken;
    /// <summary>
    /// Top margin given to a form under a standard navigation bar in the non-chrome path. Pages
    /// with large titles get the taller value below.
    /// </summary>
    public const double NavigationBarHeight = 54;
    private const double PreviewLargeNavigationBarHeight = 106;
    /// <summary>
    /// Wrapped completions of messages still showing. Each wrapper removes itself under
    /// _messageGate before it runs, so Dispose can run the rest exactly once.
    /// </summary>
    private readonly List<Action> _pendingMessageCompletions = new();
    private readonly object _messageGate = new();

    /// <summary>
    /// Sole outlet for navigation intents. Its result says whether the model committed, and Request
    /// uses it to resolve a pending back gesture.
    /// </summary>
    public Func<MobileNavigationIntent, Task<bool>>? NavigationRequested { get; set; }
    /// <summary>
    /// The "Admitted" callbacks return an enqueue status to the view that raised the input, while
    /// the "Observed" ones are plain notifications. All of them are cleared on Dispose, and a
    /// missing one simply yields no result.
    /// </summary>
    public Func<MobilePresentationToken, Guid, long, string, MobileEnqueueStatus>? ToolbarActionAdmitted { get; set; }
    public Func<MobileGestureRecognition, MobileEnqueueStatus>? GestureAdmitted { get; set; }
    public Func<Guid, MobileBindingToken?>? PageToken { get; set; }
    public Func<Task<bool>>? SystemBackRequested { get; set; }
    public Func<MobileControlActivation, MobileEnqueueStatus>? ControlActivationAdmitted { get; set; }
    public Func<MobileControlKeyChange, MobileEnqueueStatus>? ControlKeyAdmitted { get; set; }
    public Action<MobileControlFocusChange>? ControlFocusObserved { get; set; }
    public Action<MobileControlTextChange>? ControlTextObserved { get; set; }
    public Func<MobileControlReturnAction, MobileEnqueueStatus>? ControlReturnAdmitted { get; set; }
    public Func<MobileControlSearchClear, MobileEnqueueStatus>? ControlSearchClearedAdmitted { get; set; }
    public Action<MobileControlCheckedChange>? ControlCheckedObserved { get; set; }
    public Action<MobileControlExpandedChange>? ControlExpandedObserved { get; set; }
    public Action<MobileControlSliderValueChange>? ControlSliderValueObserved { get; set; }
    public Action<MobileControlTimeChange>? ControlTimeObserved { get; set; }
    public Action<MobileControlDateChange>? ControlDateObserved { get; set; }
    public Action<MobileControlColourChange>? ControlColourObserved { get; set; }
    public Action<MobileControlListSelectionChange>? ControlListSelectionObserved { get; set; }
    public Func<MobileControlListRowPressed, MobileEnqueueStatus>? ControlListRowPressedAdmitted { get; set; }
    public Func<MobileControlListRowAction, MobileEnqueueStatus>? ControlListRowActionAdmitted { get; set; }
    public Action<MobileControlTreeSelectionChange>? ControlTreeSelectionObserved { get; set; }
    public Action<MobileControlTreeExpansionChange>? ControlTreeExpansionObserved { get; set; }
    public Func<MobileControlTreeNodePressed, MobileEnqueueStatus>? ControlTreeNodePressedAdmitted { get; set; }
    internal Func<MobileMarkdownLinkPress, MobileEnqueueStatus>? MarkdownLinkAdmitted { get; set; }
    public Action<Guid, Guid, double, double, double>? ControlCanvasGeometryObserved { get; set; }
    public MobileInputRouter InputRouter { get; }

    /// <summary>
    /// Runs the action on the next animation frame when the container is attached to a TopLevel.
    /// Otherwise it falls back to a one-shot 16 ms dispatcher timer. The returned handle cancels
    /// the pending run in either case.
    /// </summary>
    private static IDisposable? ScheduleScrollFrame(Control container, Action action)
    {
        if (TopLevel.GetTopLevel(container) is TopLevel topLevel)
        {
            var frame = new ScrollAnimationFrame(action);
            topLevel.RequestAnimationFrame(_ => frame.Run());
            return frame;
        }
        return DispatcherTimer.RunOnce(action, TimeSpan.FromMilliseconds(16));
    }

    /// <summary>
    /// An animation-frame request cannot be withdrawn, so Dispose clears the action instead. Run
    /// also clears it before invoking, so the action runs at most once.
    /// </summary>
    private sealed class ScrollAnimationFrame(Action action) : IDisposable
    {
        private Action? _action = action;
        public void Run() { var value = _action; _action = null; value?.Invoke(); }
        public void Dispose() => _action = null;
    }

    internal Action? EnvironmentRefreshRequested { get; set; }
    public MobileBackGesture BackGesture { get; }
    /// <summary>
    /// The router gets iOS baseline metrics, a coarse tick clock, and a millisecond clock built
    /// from Stopwatch ticks. For example, a timestamp of 25,000,000 at a frequency of 10,000,000
    /// gives 2500 ms. Scroll frames are scheduled against _container as it is when the scheduling
    /// happens.
    /// </summary>
    public MobileAvaloniaPresentation(ContentControl container, MobileContinuityRegistry? continuity = null)
    {
        _container = container;
        _continuity = continuity ?? new();
        _ownsContinuity = continuity is null;
        InputRouter = new MobileInputRouter(
            MobileInteractionMetrics.IosBaseline,
            now: () => Environment.TickCount64,
            scheduleScrollFrame: action => ScheduleScrollFrame(_container, action),
            monotonicMilliseconds: () => Stopwatch.GetTimestamp() * (1000.0 / Stopwatch.Frequency));
        BackGesture = new MobileBackGesture();
    }

    /// <summary>
    /// Counts form hosts actually removed by ReleasePage.
    /// </summary>
    public int ReleasedPages { get; private set; }
    public Page? Root { get; private set; }
    /// <summary>
    /// Written on the UI thread by CaptureVisibleFormEnvironments and readable from any thread
    /// through Volatile. It starts at 1 until a visible form has been captured.
    /// </summary>
    private double _latestDisplayScale = 1;
    public double LatestDisplayScale => Volatile.Read(ref _latestDisplayScale);

    /// <summary>
    /// Uses the dictionary indexer, so a page without a form throws KeyNotFoundException.
    /// </summary>
    public MobileFormContentHost FormForPage(Guid pageId) => _forms[pageId];

    internal IReadOnlyDictionary<Guid, IMobileControlAdapter> ControlAdaptersForPage(Guid pageId)
        => _controlAdapters.TryGetValue(pageId, out var adapters)
            ? adapters
            : throw new InvalidOperationException("The page has no bound control views.");

    public CupertinoNavigationPage StackHostFor(Guid stackId)
        => _stacks.TryGetValue(stackId, out var host)
            ? host.Navigation
            : throw new InvalidOperationException("The stack has no native host.");

    /// <summary>
    /// Runs two passes. The first corrects each visible own stack host's margin from its real
    /// window rectangle. The second captures, applies and returns an environment for every form
    /// that is visible, has a non-empty size, and is shown by the chrome if one is set. A form
    /// outside any TopLevel is skipped and gets no entry.
    /// </summary>
    public IReadOnlyDictionary<Guid, MobileLayoutEnvironment> CaptureVisibleFormEnvironments(MobileWindowGeometry native, Visual? geometryRoot = null)
    {
        Dispatcher.UIThread.VerifyAccess();
        foreach (var host in _stacks.Values)
        {
            var navigation = host.Navigation;
            if (!navigation.IsEffectivelyVisible)
                continue;
            if (LayoutInformation.GetPreviousArrangeBounds(navigation) is not { } local)
                continue;
            // Maps the arranged top-left into root coordinates through the parent. Any failure in
            // the chain (no parent, no root, no transform) skips this host.
            if (Avalonia.VisualTree.VisualExtensions.GetVisualParent(navigation) is not { } parent ||
                (geometryRoot ?? TopLevel.GetTopLevel(navigation)) is not { } root ||
                Avalonia.VisualExtensions.TranslatePoint(parent, local.TopLeft, root) is not { } origin)
                continue;
            // Offsets by the root window frame when one exists. For example, an origin of (10, 20)
            // inside a frame at (0, 47) gives a window point of (10, 67).
            var windowOrigin = native.AvaloniaRootWindowFrame is { } rootFrame
                ? new MobileLayoutPoint(origin.X + rootFrame.X, origin.Y + rootFrame.Y)
                : new MobileLayoutPoint(origin.X, origin.Y);
            var actual = new MobileLayoutRect(windowOrigin.X, windowOrigin.Y, local.Width, local.Height);
            // Rejects rectangles that are empty or reach outside the window. The 0.001 tolerance
            // absorbs rounding, so a right edge of 390.0004 against a 390-wide window still
            // passes.
            if (actual.IsEmpty || actual.X < 0 || actual.Y < 0 ||
                actual.Right > native.Window.Width + 0.001 || actual.Bottom > native.Window.Height + 0.001)
                continue;
            var margin = MobileWindowGeometryAdapter.NavigationMargin(actual, native);
            if (navigation.Margin != margin)
                navigation.Margin = margin;
        }
        var result = new Dictionary<Guid, MobileLayoutEnvironment>();
        foreach (var (pageId, child) in _forms)
        {
            if (_chrome is not null && !_chrome.IsPageVisible(pageId)) continue;
            if (!child.IsEffectivelyVisible || child.Bounds.Width <= 0 || child.Bounds.Height <= 0)
                continue;
            var geometryRootForForm = TopLevel.GetTopLevel(child);
            if (geometryRootForForm is null)
                continue;
            // The chrome may give each page its own geometry. Without one, every form uses the
            // native window geometry.
            var pageGeometry = _chrome?.GeometryForPage(pageId, native) ?? native;
            var environment = MobileWindowGeometryAdapter.Capture(child, geometryRoot ?? geometryRootForForm, pageGeometry);
            child.ApplyEnvironment(environment, pageGeometry.TopFollowsScroll);
            result.Add(pageId, environment);
            // With several visible forms, the scale of the last captured one wins.
            Volatile.Write(ref _latestDisplayScale, environment.DisplayScale);
        }
        return result;
    }

    /// <summary>
    /// Throws through FormForPage when the page has no form host.
    /// </summary>
    public MobileLayoutEnvironment CaptureFormEnvironment(Guid pageId, MobileLayoutInsets residualSafeInsets, MobileLayoutDirection direction, string textScaleToken, MobileKeyboardState windowKeyboard, IReadOnlyList<MobileLayoutRect> windowExclusions, MobileInteractionMetrics interaction, double displayScale)
    {
        Dispatcher.UIThread.VerifyAccess();
        var host = FormForPage(pageId);
        // The form derives its viewport from the actual window. Passing the
        // container here would implicitly wrap that viewport in one final,
        // destructive safe-area subtraction.
        return host.CaptureEnvironment(TopLevel.GetTopLevel(host) ?? _container, residualSafeInsets, direction, textScaleToken, windowKeyboard, windowExclusions, interaction, displayScale);
    }

    public void Post(Action action) => Dispatcher.UIThread.Post(action);

    /// <summary>
    /// A new token drops list states queued under the old one. Background binding and gesture
    /// forwarding are wired only on the first call, and later calls only swap the token.
    /// </summary>
    public void Attach(MobilePresentationToken token, MobileCompilationManifest construction)
    {
        Dispatcher.UIThread.VerifyAccess();
        if (token != _token)
            _pendingLists.Clear();
        _token = token;
        if (_wired) return;
        _wired = true;
        // Chrome (shell + form) authors no brush - the window supplies it.
        _container.Bind(
            TemplatedControl.BackgroundProperty,
            _container.GetResourceObservable("CupertinoGroupedBackgroundBrush"));
        // The lambda reads GestureAdmitted when each gesture fires, so a handler assigned after
        // Attach still receives it.
        InputRouter.GestureRecognised += recognition => GestureAdmitted?.Invoke(recognition);
    }

    /// <summary>
    /// Disabling blocks hit testing, which the other guards read as interaction off. It also closes
    /// popups, cancels input as Backgrounded and stops refresh indicators. Enabling only restores
    /// hit testing and the chrome.
    /// </summary>
    public void SetInteraction(bool enabled)
    {
        if (_disposed) return;
        _container.IsHitTestVisible = enabled;
        _chrome?.SetInteraction(enabled);
        if (!enabled)
        {
            DismissPopupMenus();
            InputRouter.Cancel(MobileInputCancellationReason.Backgrounded);
            // An exhausted lifecycle unit stays undelivered and is redelivered
            // from the accepted snapshot when interaction is restored.
            foreach (var form in _forms.Values)
                form.SetRefreshing(false);
        }
    }

    internal Func<MobilePresentationToken, Guid, MobileBindingToken, MobileEnqueueStatus>? PageRefreshAdmitted { get; set; }

    /// <summary>
    /// Applies only when the page is the top of the selected stack, its current binding token
    /// equals the given one, and the form exists. Starting a refresh also needs interaction
    /// enabled, while stopping one is allowed at any time.
    /// </summary>
    public void SetPageRefreshing(Guid pageId, MobileBindingToken binding, bool refreshing)
    {
        if (!_disposed && _snapshot?.Stacks[_snapshot.SelectedIndex].Pages.LastOrDefault()?.InstanceId == pageId &&
            PageToken?.Invoke(pageId) == binding &&
            (!refreshing || _container.IsHitTestVisible) &&
            _forms.TryGetValue(pageId, out var form)) form.SetRefreshing(refreshing, animate: true);
    }

    /// <summary>
    /// Resets the back gesture only for OS interruption or disposal. Other reasons leave a live
    /// back gesture in place.
    /// </summary>
    public void CancelInput(MobileInputCancellationReason reason)
    {
        Dispatcher.UIThread.VerifyAccess();
        if (_disposed) return;
        DismissPopupMenus();
        InputRouter.Cancel(reason);
        if (reason is MobileInputCancellationReason.OsInterruption or MobileInputCancellationReason.Disposal)
            BackGesture.Reset();
    }

    /// <summary>
    /// Replaces the whole container content, so the root page or chrome is detached until something
    /// presents again.
    /// </summary>
    public void ShowFailure(string diagnostic)
    {
        if (_disposed) return;
        _container.Content = new TextBlock{
            Text = "The app stopped: " + diagnostic +
                ". Reopen it to start a new session.",
            TextWrapping = TextWrapping.Wrap
        };
    }

    /// <summary>
    /// Wraps completed so it runs at most once, whether the chrome, the fallback dialog or Dispose
    /// finishes it. When already disposed, completed runs at once.
    /// </summary>
    public void ShowMessage(string message, Action completed)
    {
        Dispatcher.UIThread.VerifyAccess();
        ArgumentNullException.ThrowIfNull(completed);
        if (_disposed) { completed(); return; }
        // Declared before assignment so the lambda can remove its own instance from the pending
        // list.
        Action? finish = null;
        finish = () =>
        {
            lock (_messageGate)
                if (!_pendingMessageCompletions.Remove(finish!)) return;
            completed();
        };
        lock (_messageGate) _pendingMessageCompletions.Add(finish);
        // The chrome gets the first chance. If it reports false, a Cupertino dialog is shown
        // instead.
        if (_chrome?.TryShowMessage(message, finish) == true) return;
        _ = ShowMessageAsync(message, finish);
    }

    /// <summary>
    /// Calls finish in every path, including errors, which are swallowed. When no TopLevel exists,
    /// finish runs early and again in finally. The second call finds nothing to remove and returns,
    /// so completed still runs only once.
    /// </summary>
    private async Task ShowMessageAsync(string message, Action finish)
    {
        try
        {
            var owner = Root ?? (Visual)_container;
            if (TopLevel.GetTopLevel(owner) is null)
            {
                finish();
                return;
            }
            await Cupertino.Controls.Dialog.ShowAsync(owner, string.Empty, message);
        }
        catch
        {
            // Title/button/placement failures are localized to this user-code
            // call. Failed preview chrome never strands the continuation.
        }
        finally
        {
            finish();
        }
    }

    /// <summary>
    /// Resolves the clipboard from the TopLevel of the root, or of the container before any root
    /// exists. It returns null when disposed or unattached.
    /// </summary>
    IClipboard? IMobileExecutionPresentation.Clipboard
    {
        get
        {
            Dispatcher.UIThread.VerifyAccess();
            return _disposed ? null : TopLevel.GetTopLevel(Root ?? (Visual)_container)?.Clipboard;
        }
    }

    /// <summary>
    /// Allows one picker at a time and links the caller's token so Dispose can cancel it. The
    /// chrome's native picker is tried first. On iOS without one it throws, and otherwise it falls
    /// back to the preview storage picker. The field is cleared in finally even when picking fails.
    /// </summary>
    public async Task<IReadOnlyList<MobileImportSource>> PickImportSourcesAsync(
        MobileImportRequest request,
        CancellationToken token)
    {
        Dispatcher.UIThread.VerifyAccess();
        if (_disposed)
            throw new IOException("The Mobile presentation is unavailable for document picking.");
        if (_importPickerLifetime is not null)
            throw new IOException("A Mobile document picker is already open.");
        using var lifetime = CancellationTokenSource.CreateLinkedTokenSource(token);
        try
        {
            _importPickerLifetime = lifetime;
            // A null task from the chrome means it declines to pick.
            if (_chrome?.PickImportSourcesAsync(request, lifetime.Token) is { } native)
                return await native;
            if (OperatingSystem.IsIOS())
                throw new IOException("The native Mobile document picker is unavailable.");
            return await PickPreviewSourcesAsync(request, lifetime.Token);
        }
        finally { _importPickerLifetime = null; }
    }

    /// <summary>
    /// Keeps its own open flag because cancellation only cancels the returned task.
    /// OpenAndReadAsync keeps awaiting the storage dialog, and the flag stays set until that dialog
    /// closes, so a retry in the meantime throws.
    /// </summary>
    private async Task<IReadOnlyList<MobileImportSource>> PickPreviewSourcesAsync(
        MobileImportRequest request,
        CancellationToken token)
    {
        if (_previewPickerOpen) throw new IOException("Close the previous Mobile Preview document picker before trying again.");
        var storage = TopLevel.GetTopLevel(_container)?.StorageProvider;
        var folder = request.Kind == MobileImportKind.Folder;
        if (storage is null || (folder ? !storage.CanPickFolder : !storage.CanOpen))
            throw new IOException("Document picking is unavailable in this Mobile Preview.");
        // Continuations run asynchronously, so the awaiting caller does not resume inside
        // TrySetResult before OpenAndReadAsync has disposed the items and cleared the flag.
        var completion = new TaskCompletionSource<IReadOnlyList<MobileImportSource>>(TaskCreationOptions.RunContinuationsAsynchronously);
        using var cancellation = token.Register(() => completion.TrySetCanceled(token));
        _previewPickerOpen = true;
        _ = OpenAndReadAsync();
        return await completion.Task;

        async Task OpenAndReadAsync()
        {
            // Starts empty so the finally block disposes nothing when the picker itself throws.
            IReadOnlyList<IStorageItem> items = [];
            try
            {
                token.ThrowIfCancellationRequested();
                // Extensions ["png", "jpg"] become the patterns "*.png" and "*.jpg". An empty list
                // applies no filter, and multiple selection is allowed only for the Files kind.
                items = folder
                    ? await storage.OpenFolderPickerAsync(new FolderPickerOpenOptions
                    {
                        Title = "Import Folder"
                    })
                    : await storage.OpenFilePickerAsync(new FilePickerOpenOptions
                    {
                        Title = request.Kind == MobileImportKind.Files
                            ? "Import Files" : "Import File",
                        AllowMultiple = request.Kind == MobileImportKind.Files,
                        FileTypeFilter = request.Extensions.Count == 0 ? null : [
                            new FilePickerFileType("Requested file types")
                            { Patterns = request.Extensions.Select(ext => "*." + ext).ToArray() }
                        ]
                    });
                // ToArray forces the conversion inside the try block. One item without a local
                // path fails the whole result with an IOException.
                var sources = items.Select(item => MobileImportSource.FromLocalPath(
                    item.TryGetLocalPath() ?? throw new IOException(
                        "Mobile Preview cannot read the selected item '" + item.Name + "' as a local file."))).ToArray();
                completion.TrySetResult(sources);
            }
            catch (Exception error)
            {
                completion.TrySetException(error);
            }
            finally
            {
                foreach (var item in items) item.Dispose();
                _previewPickerOpen = false;
            }
        }
    }

    /// <summary>
    /// Requires an attached form. Owned resources are disposed when ReleasePage releases that page.
    /// </summary>
    public void OwnNativeResource(Guid pageId, IDisposable resource)
    {
        Dispatcher.UIThread.VerifyAccess();
        if (!_forms.ContainsKey(pageId))
            throw new InvalidOperationException("The native page is not attached.");
        if (!_resources.TryGetValue(pageId, out var owned))
            _resources.Add(pageId, owned = []);
        owned.Add(resource);
    }

    /// <summary>
    /// Binds controls the caller has already built. Unlike BindControlViews, it throws instead of
    /// creating a missing form.
    /// </summary>
    public void BindPageControls(Guid pageId, MobileLayoutRuntimeProjection projection, IReadOnlyDictionary<Guid, Control> controls)
    {
        Dispatcher.UIThread.VerifyAccess();
        var host = FormForPage(pageId);
        host.Bind(projection, controls, _continuity.ForPage(pageId, projection));
    }

    /// <summary>
    /// Builds one adapter per binding and binds their views keyed by layout id. It then drops
    /// queued list states and disposes canvases of the adapters being replaced. A duplicate control
    /// id or layout id throws ArgumentException, which happens before the old adapters are touched.
    /// </summary>
    public void BindControlViews(Guid pageId, MobileLayoutRuntimeProjection projection, IReadOnlyList<MobileControlViewBinding> bindings)
    {
        Dispatcher.UIThread.VerifyAccess();
        if (_disposed) return;
        var host = GetOrCreateForm(pageId);
        var adapters = new Dictionary<Guid, IMobileControlAdapter>();
        foreach (var binding in bindings)
        {
            IMobileControlAdapter adapter = MobileControlViewFactory.Create(binding);
            // Canvas paint geometry is forwarded together with its page and control ids.
            if (adapter is MobileCanvasView canvas)
                canvas.PaintRequested += (width, height, scale) => ControlCanvasGeometryObserved?.Invoke(pageId, binding.ControlId, width, height, scale);
            adapters.Add(binding.ControlId, adapter);
        }
        host.Bind(projection, adapters.ToDictionary(pair => pair.Value.LayoutId, pair => pair.Value.View),
            _continuity.ForPage(pageId, projection));
        host.RegisterControlAdapters(adapters.Values.ToArray());
        if (_controlAdapters.TryGetValue(pageId, out var previousAdapters))
        {
            foreach (var listBox in previousAdapters.Values.OfType<MobileListBoxView>())
                _pendingLists.Remove(listBox);
            foreach (var canvas in previousAdapters.Values.OfType<MobileCanvasView>())
                canvas.Dispose();
        }
        _controlAdapters[pageId] = adapters;
    }

    /// <summary>
    /// States for unknown pages or controls are ignored. List boxes are queued and applied later,
    /// and all other adapters apply the state at once.
    /// </summary>
    public void ApplyControlState(MobileControlVisualState state)
    {
        Dispatcher.UIThread.VerifyAccess();
        if (_disposed || !_controlAdapters.TryGetValue(state.PageId, out var controls) ||
            !controls.TryGetValue(state.ControlId, out var adapter))
            return;
        // A native list row can synthesize a typed pointer event while the
        // frontend frame that selected it is still unwinding. Applying the
        // resulting control state here would mutate the TelsarenControl list again
        // under its own CollectionChanged enumerator. Keep the current state
        // queued and apply it in a fresh dispatcher turn.
        if (adapter is MobileListBoxView listBox)
        {
            // A state with no selection revision inherits the queued one. For example, with
            // revision 7 pending, a new revision-less state is queued with 7, so the revision
            // survives until the flush.
            if (!state.SelectionRevision.HasValue &&
                _pendingLists.TryGetValue(listBox, out var pending))
                state = state with { SelectionRevision = pending.SelectionRevision };
            _pendingLists[listBox] = state;
            if (_listRenderScheduled) return;
            _listRenderScheduled = true;
            Dispatcher.UIThread.Post(FlushLists, DispatcherPriority.Background);
            return;
        }
        adapter.ApplyState(state);
    }

    /// <summary>
    /// Ignored unless the control is a markdown viewer. The link opening is started but not
    /// awaited.
    /// </summary>
    public void OpenMarkdownLink(Guid pageId, Guid controlId, Uri uri)
    {
        Dispatcher.UIThread.VerifyAccess();
        if (!_disposed && _controlAdapters.TryGetValue(pageId, out var controls) &&
            controls.TryGetValue(controlId, out var adapter) &&
            adapter is MobileMarkdownViewerView viewer)
            viewer.OpenLinkAsync(uri);
    }

    /// <summary>
    /// Clears the flag and empties the queue before applying, so states queued during ApplyState go
    /// into a fresh batch with a new post. A list rebound since it was queued fails the reference
    /// check and is skipped.
    /// </summary>
    private void FlushLists()
    {
        _listRenderScheduled = false;
        var pending = _pendingLists.ToArray();
        _pendingLists.Clear();
        if (_disposed) return;
        foreach (var (listBox, state) in pending)
        {
            if (_controlAdapters.TryGetValue(state.PageId, out var controls) &&
                controls.TryGetValue(state.ControlId, out var adapter) &&
                ReferenceEquals(adapter, listBox))
                listBox.ApplyState(state);
        }
    }

    /// <summary>
    /// A user-made selection (no echo revision) on a list whose state is still queued patches that
    /// state. This stops the deferred flush from snapping the selection back. With rows [a, b, c],
    /// picking c queues index 2, and a null row id queues -1. An unknown row id leaves the queued
    /// state as it was. The change is always forwarded afterwards.
    /// </summary>
    private void ObserveListSelection(MobileControlListSelectionChange change)
    {
        if (change.EchoRevision is null && _controlAdapters.TryGetValue(change.PageId, out var controls) &&
            controls.TryGetValue(change.ControlId, out var adapter) &&
            adapter is MobileListBoxView listBox &&
            _pendingLists.TryGetValue(listBox, out var state))
        {
            var rows = state.ListRowDetails ?? [];
            var rowIndex = change.RowId is { } rowId
                ? rows.Select((row, i) => (Row: row, I: i)).Where(item => item.Row.Id == rowId).Select(item => item.I).DefaultIfEmpty(-1).First()
                : -1;
            if (change.RowId is null || rowIndex >= 0)
                _pendingLists[listBox] = state with { ListSelectedIndex = rowIndex, SelectionRevision = null };
        }
        ControlListSelectionObserved?.Invoke(change);
    }

    /// <summary>
    /// Ignored for unknown or non-interactive controls. Search fields and colour pickers focus
    /// their inner parts. Unfocusing clears focus for the whole TopLevel, but only when this
    /// control, its inner search field, or a composite picker or list holding keyboard focus within
    /// actually has focus.
    /// </summary>
    public void FocusControl(Guid pageId, Guid controlId, bool focus)
    {
        Dispatcher.UIThread.VerifyAccess();
        if (_disposed || !_controlAdapters.TryGetValue(pageId, out var controls) ||
            !controls.TryGetValue(controlId, out var adapter) || !adapter.InteractionAllowed)
            return;
        if (focus)
        {
            if (adapter is MobileSearchFieldView search) search.FocusField();
            else if (adapter is MobileColourPickerView picker) picker.FocusSwatch();
            else adapter.View.Focus();
        }
        else if ((adapter.View.IsFocused || adapter is MobileSearchFieldView { FieldIsFocused: true }) ||
            ((adapter is MobileDatePickerView or MobileTimePickerView or MobileColourPickerView or MobileListBoxView) &&
             adapter.View.IsKeyboardFocusWithin))
            TopLevel.GetTopLevel(adapter.View)?.FocusManager?.Focus(null);
    }

    /// <summary>
    /// Rejects the call when disposed (false, no error) or while another projection is pending
    /// (false, with error). In the chrome path, _applying stays set until the chrome's callback
    /// reaches Finish. In the own-host path, Finish runs before return.
    /// </summary>
    public void Present(MobileNavigationSnapshot snapshot, MobileNavigationKind kind,
        Action<bool, Exception?> completed)
    {
        Dispatcher.UIThread.VerifyAccess();
        if (_disposed)
        {
            completed(false, null);
            return;
        }
        if (_applying)
        {
            completed(false, new InvalidOperationException("A native projection is already pending."));
            return;
        }
        _applying = true;
        var finished = false;
        // Runs at most once. It commits only when not disposed and without error, records the
        // snapshot, and always clears _applying before calling completed, so completed may present
        // again.
        void Finish(bool committed, Exception? error)
        {
            if (finished) return;
            finished = true;
            try
            {
                committed &= !_disposed && error is null;
                if (committed)
                {
                    // The departing top page of the previously selected stack loses its continuity
                    // binding and any refresh indicator.
                    var old = _snapshot?.Stacks[_snapshot.SelectedIndex].Pages.LastOrDefault()?.InstanceId;
                    var current = snapshot.Stacks[snapshot.SelectedIndex].Pages.LastOrDefault()?.InstanceId;
                    if (old is { } previousPage && old != current)
                    {
                        // The departing page's continuity observer was created in
                        // OnNavigatedFrom (this contract's OnLeaving); the
                        // presentation only invokes the binding's own entry point.
                        if (_continuity.TryGet(previousPage, out var departing))
                            departing.Depart();
                        if (_forms.TryGetValue(previousPage, out var from))
                            from.SetRefreshing(false);
                    }
                    foreach (var page in snapshot.Stacks.SelectMany(stack => stack.Pages))
                        _forms[page.InstanceId].SetPullToRefreshEnabled(page.PullToRefreshEnabled);
                    // Forms of pages absent from the new snapshot are released along with their
                    // adapters, resources and continuity.
                    var retained = snapshot.Stacks.SelectMany(stack => stack.Pages).Select(page => page.InstanceId).ToHashSet();
                    foreach (var id in _forms.Keys.Where(id => !retained.Contains(id)).ToArray())
                        ReleasePage(id);
                    _snapshot = snapshot;
                }
            }
            catch (Exception failure)
            {
                committed = false;
                error = failure;
            }
            finally { _applying = false; }
            completed(committed, error);
        }

        try
        {
            if (_chrome is not null)
            {
                foreach (var page in snapshot.Stacks.SelectMany(stack => stack.Pages))
                    GetOrCreateForm(page.InstanceId);
                Root = _chrome.Root;
                _container.Content = Root;
                IMobileNavigationChrome chrome = _chrome;
                // Rehosting replays the snapshot as Initial. A chrome replaced before its callback
                // fires reports the result as uncommitted.
                chrome.Present(snapshot, _rehosting ? MobileNavigationKind.Initial : kind,
                    GetOrCreateForm, (committed, error) => Finish(
                        committed && ReferenceEquals(chrome, _chrome), error));
                return;
            }

            foreach (var stack in snapshot.Stacks)
            {
                foreach (var page in stack.Pages) GetOrCreateForm(page.InstanceId);
                // Stack hosts persist across presentations until SetNavigationChrome or Dispose
                // clears them. A tab wrapper is created only along with a new host.
                var created = !_stacks.TryGetValue(stack.Id, out var host);
                if (created)
                {
                    host = CreateStackHost();
                    _stacks.Add(stack.Id, host);
                    if (snapshot.HasTabs)
                    {
                        var tabHost = new ContentPage{Content = host.Root, Background = Brushes.Transparent};
                        tabHost.AddHandler(Page.PageNavigationSystemBackButtonPressedEvent, SystemBackPressed, RoutingStrategies.Direct, handledEventsToo: true);
                        _tabHosts.Add(stack.Id, tabHost);
                    }
                }
                if (snapshot.HasTabs)
                {
                    var entryHost = _tabHosts[stack.Id];
                    // Only a live update probes Avalonia's inherited
                    // properties. Initial/replaced tab pages carry their
                    // immutable headers directly at host creation.
                    var previous = created ? null : _snapshot?.Stacks.FirstOrDefault(prior => prior.Id == stack.Id);
                    entryHost.Header = stack.Header;
                    if (previous is null || previous.Header != stack.Header ||
                        !Equals(previous.Icon, stack.Icon))
                        entryHost.HeaderTemplate = stack.Icon is null ? null :
                            new FuncDataTemplate<object>((_, _) =>
                                new MobileTabHeader(stack.Header, stack.Icon, true));
                }
            }
            if (snapshot.HasTabs)
            {
                // The tab page list is set only when the tab page is first built. Later
                // presentations only commit the selected index.
                if (_tabs is null)
                {
                    _tabs = new GuardedTabs(index => Request(MobileNavigationKind.TabSwitch,
                        index, MobileNavigationRoute.TabPointer));
                    _tabs.Pages = snapshot.Stacks.Select(stack => (Page)_tabHosts[stack.Id]).ToArray();
                    Root = _tabs;
                    _container.Content = Root;
                    // Applying the template creates the guarded tab control, so the following
                    // Commit reaches it.
                    _tabs.ApplyTemplate();
                }
                _tabs.Commit(snapshot.SelectedIndex);
            }
            else
            {
                // Without tabs, only the first stack is shown.
                var selected = _stacks[snapshot.Stacks[0].Id].Root;
                if (_rootPage is null)
                {
                    _rootPage = new ContentPage{Background = Brushes.Transparent};
                    _rootPage.AddHandler(Page.PageNavigationSystemBackButtonPressedEvent, SystemBackPressed, RoutingStrategies.Direct, handledEventsToo: true);
                }
                if (!ReferenceEquals(_rootPage.Content, selected)) _rootPage.Content = selected;
                Root = _rootPage;
                _container.Content = Root;
            }
            // Every stack is updated, not only the selected one. Pushes animate only for
            // non-initial, non-rehosting presentations.
            foreach (var stack in snapshot.Stacks)
                ApplyStack(_stacks[stack.Id], stack, snapshot.HasNavigation,
                           kind != MobileNavigationKind.Initial && !_rehosting);
            Finish(true, null);
        }
        catch (Exception error)
        {
            // When Finish has already run, a second Finish would do nothing, so the exception (for
            // example from completed) is rethrown instead.
            if (finished) throw;
            Finish(false, error);
        }
    }

    /// <summary>
    /// Aligns one navigation page with a stack model. The top page's toolbar goes to the footer
    /// when it is a bottom toolbar, and to the bar's trailing content otherwise. A stack without
    /// navigation and without a bar shows its form bare. Otherwise the code sets per-page large
    /// titles and margins, the root content and titles, then pops to the common route prefix and
    /// pushes the rest.
    /// </summary>
    private void ApplyStack(PreviewStack host, MobileStackSnapshot stack, bool hasNavigation, bool animate = true)
    {
        var native = host.Navigation;
        if (_disposed || stack.Pages.Count == 0 || _activeDrags.Contains(native)) return;
        // A pull-back is still a fluid native transition. Reapplying the model
        // here adapts the live drag: releasing either direction reaches the
        // model's final decision in its continuation.
        var toolbar = stack.Pages[^1];
        var commands = MobilePreviewToolbar.Create(toolbar, ToolbarActionPressed);
        host.Footer.Content = toolbar.HasBottomToolbar ? commands : null;
        host.Footer.IsVisible = toolbar.HasBottomToolbar;
        native.TrailingContent = toolbar.HasBottomToolbar ? null : commands;
        if (!hasNavigation && !toolbar.ShowsNavigationBar)
        {
            native.RootContent = null;
            var content = _forms[toolbar.InstanceId];
            content.Margin = default;
            if (!ReferenceEquals(host.Body.Content, content)) host.Body.Content = content;
            return;
        }
        if (!ReferenceEquals(host.Body.Content, native)) host.Body.Content = native;
        // Add returns false for pages already templated. A template that produced no children is
        // removed again so the next call retries.
        if (_templated.Add(native))
        {
            native.ApplyTemplate();
            if (!native.GetVisualChildren().Any()) _templated.Remove(native);
        }
        foreach (var page in stack.Pages)
        {
            var content = _forms[page.InstanceId];
            native.SetPageLargeTitle(content, page.HasLargeTitle);
            content.Margin = new Thickness(0, page.HasLargeTitle ? PreviewLargeNavigationBarHeight : NavigationBarHeight, 0, 0);
        }
        var rootContent = _forms[stack.Pages[0].InstanceId];
        if (!ReferenceEquals(native.RootContent, rootContent))
        {
            // Replacing the root content first pops every pushed entry off the old root.
            if (native.Stack.Count > 0) native.TryPopToRoot();
            native.RootContent = rootContent;
        }
        var rootTitle = stack.Pages[0].Header;
        if (!string.Equals(native.RootTitle, rootTitle, StringComparison.Ordinal))
            native.RootTitle = rootTitle;
        // Pushed entry i corresponds to page i + 1 because page 0 is the root. Only retained
        // entries are retitled here.
        for (var index = 0; index < native.Stack.Count && index + 1 < stack.Pages.Count; index++)
        {
            var title = stack.Pages[index + 1].Header;
            if (!string.Equals(native.Stack[index].Title, title, StringComparison.Ordinal))
                native.UpdateEntryTitle(native.Stack[index].Route,title);
        }
        // Compare the complete retained destination identity. Preserving only
        // a common pane prefix leaks every removed descendant's continuity
        // binding and form behind a live chrome page.
        var commonPrefix = native.Stack.Select(entry => entry.Route)
            .Zip(stack.Pages.Skip(1).Select(Route), (route, wanted) => (Route: route, Wanted: wanted))
            .TakeWhile(routes => string.Equals(routes.Route, routes.Wanted, StringComparison.Ordinal)).Count();
        if (stack.Pages.Count == 1 && native.Stack.Count > 0) native.TryPopToRoot();
        else while (native.Stack.Count > commonPrefix) native.TryPop();
        for (var index = commonPrefix + 1; index < stack.Pages.Count; index++)
        {
            var page = stack.Pages[index];
            native.TryPush(Route(page), page.Header, _forms[page.InstanceId], animate: animate);
        }
    }

    /// <summary>
    /// Admits a press only from the top page of the selected stack while interaction is enabled and
    /// nothing is being applied. The page generation lets the receiver detect stale presses.
    /// </summary>
    private void ToolbarActionPressed(MobilePageSnapshot page, string name)
    {
        if (_disposed || _applying || !_container.IsHitTestVisible ||
            _snapshot?.Stacks[_snapshot.SelectedIndex].Pages.LastOrDefault()?.InstanceId != page.InstanceId)
            return;
        ToolbarActionAdmitted?.Invoke(_token, page.InstanceId, page.Generation, name);
    }

    /// <summary>
    /// Instance id in "N" format: 32 hex digits without hyphens.
    /// </summary>
    private static string Route(MobilePageSnapshot page) => page.InstanceId.ToString("N");

    /// <summary>
    /// Large titles are off at the page level and enabled per page by ApplyStack. The footer is
    /// docked to the bottom, and the body, as the last DockPanel child, fills the rest.
    /// </summary>
    private PreviewStack CreateStackHost()
    {
        var native = new CupertinoNavigationPage{IsLargeTitleEnabled = false};
        native.Classes.Add("embedded");
        native.Navigating += NativeNavigating;
        native.BackDragChanged +=
            (stage, fraction) => BackDragChanged(native, stage, fraction);
        native.AddHandler(InputElement.KeyDownEvent, NativeKeyDown, RoutingStrategies.Bubble, handledEventsToo: false);
        var body = new ContentControl();
        var footer = new ContentControl
        {
            Name = "MobileBottomToolbar", IsVisible = false,
            Padding = new Thickness(16, 4), HorizontalContentAlignment = HorizontalAlignment.Right
        };
        DockPanel.SetDock(footer, Dock.Bottom);
        var root = new DockPanel{Children = {footer, body}};
        return new PreviewStack(native, root, body, footer);
    }

    // Only a commit transfers the model transaction to the navigation queue;
    // broad Navigating observers may not own or reserve a back request. Alt+Left
    // and the AppBar back arrow are also terminally cancellable keyboard
    // access, so each reservation must reach exactly one owner.
    private void NativeNavigating(object? sender, CupertinoNavigatingEventArgs e)
    {
        if (_applying || _disposed) return;
        e.Cancel = true;
        // Only pops (a drag's or the back button's) are forwarded. Pushes and other native
        // navigations stay cancelled, because only the model adds pages.
        if (e.Kind is not (CupertinoNavigationKind.Pop or CupertinoNavigationKind.BackButton)) return;
        // A provisional drag that reaches here becomes commit-pending, and Request later resolves
        // it with the model's outcome.
        if (BackGesture.LiveToken == _backToken &&
            BackGesture.Phase == MobileBackPhase.Provisional)
            // Release transferred this surface transaction when it called
            // Native TryPop. Consuming it here is the admitted commit.
            BackGesture.BeginCommit(_backToken);
        Request(MobileNavigationKind.Pop, 0, MobileNavigationRoute.AppBar);
    }

    /// <summary>
    /// Alt+Left only starts a native pop. NativeNavigating then cancels it and converts it into a
    /// Pop request.
    /// </summary>
    private void NativeKeyDown(object? sender, KeyEventArgs e)
    {
        if (_disposed || _applying || sender is not CupertinoNavigationPage native ||
            e.Key != Key.Left ||
            !e.KeyModifiers.HasFlag(KeyModifiers.Alt) || !native.CanGoBack)
            return;
        e.Handled = true;
        native.TryPop();
    }

    /// <summary>
    /// Began registers the drag and starts a new gesture at progress 0, and Changed forwards the
    /// fraction. Any other stage ends the drag, cancels the gesture if it is still provisional, and
    /// re-applies the model to this navigation page so it returns to what the model allows.
    /// </summary>
    private void BackDragChanged(CupertinoNavigationPage native,
        CupertinoBackDragStage stage, double fraction)
    {
        if (_disposed) return;
        switch (stage)
        {
            case CupertinoBackDragStage.Began:
                _activeDrags.Add(native);
                _backToken = BackGesture.Begin();
                BackGesture.Progress(_backToken, 0);
                break;
            case CupertinoBackDragStage.Changed:
                BackGesture.Progress(_backToken, fraction);
                break;
            default:
                _activeDrags.Remove(native);
                if (BackGesture.LiveToken == _backToken &&
                    BackGesture.Phase == MobileBackPhase.Provisional)
                    BackGesture.Cancel(_backToken);
                if (_snapshot?.HasNavigation == true)
                {
                    // Setting _applying lets the restoring native navigations through
                    // NativeNavigating instead of turning them into new requests.
                    _applying = true;
                    try
                    {
                        // The canceled drag transferred its private
                        // navigation transaction. Retarget the native page
                        // back when a later model permits it.
                        foreach (var model in _snapshot.Stacks)
                            if (_stacks.TryGetValue(model.Id, out var stack) &&
                                ReferenceEquals(stack.Navigation, native)) ApplyStack(stack, model, true);
                    }
                    finally { _applying = false; }
                }
                break;
        }
    }

    /// <summary>
    /// Ignored while a TextBox has focus, leaving the event unhandled. Otherwise it uses the first
    /// route that applies: the SystemBackRequested callback, a chrome Pop request when the selected
    /// stack has more than one page, or a native pop on the selected own host, which
    /// NativeNavigating converts into a request.
    /// </summary>
    private void SystemBackPressed(object? sender, RoutedEventArgs e)
    {
        if (_disposed || _applying) return;
        if (TopLevel.GetTopLevel(_container)?.FocusManager?.GetFocusedElement() is TextBox) return;
        if (SystemBackRequested is not null)
        {
            // Preview native back belongs to the ordinary local admission path.
            // The caller awaits admission only; frontend work remains async.
            e.Handled = true;
            SystemBackRequested();
        }
        else if (_chrome is not null && _snapshot?.Stacks[_snapshot.SelectedIndex].Pages.Count > 1)
        {
            e.Handled = true;
            Request(MobileNavigationKind.Pop, 0, MobileNavigationRoute.SystemBack);
        }
        else
        {
            var native = SelectedHost();
            if (native?.CanGoBack == true)
            {
                e.Handled = true;
                native.TryPop();
            }
        }
    }

    /// <summary>
    /// Returns null without a snapshot, and in chrome mode because the own stacks have been
    /// cleared.
    /// </summary>
    private CupertinoNavigationPage? SelectedHost()
    {
        var snapshot = _snapshot;
        return snapshot is not null && _stacks.TryGetValue(snapshot.Stacks[snapshot.SelectedIndex].Id, out var host)
            ? host.Navigation
            : null;
    }

    /// <summary>
    /// Fire-and-forget entry for event handlers, so failures become failure text. After the
    /// request, a commit-pending back gesture with the current token is resolved as Committed or
    /// Vetoed.
    /// </summary>
    private async void Request(MobileNavigationKind kind, int index, MobileNavigationRoute route)
    {
        if (_disposed || _applying || NavigationRequested is null || _snapshot is null)
            return;
        try
        {
            var committed = await RequestChromeAsync(kind, index, route);
            if (BackGesture.LiveToken == _backToken &&
                BackGesture.Phase == MobileBackPhase.CommitPending)
                BackGesture.Resolve(_backToken, committed ? MobileBackOutcome.Committed : MobileBackOutcome.Vetoed);
        }
        catch (Exception error)
        {
            ShowFailure(error.Message);
        }
    }

    // Chrome's selected stack is the top Menu Bar stack. Alt+Left is the
    // Preview/Cupertino back shortcut. Menu Bar back still uses the ordinary
    // navigation request path.
    private void ChromeKeyDown(object? sender, KeyEventArgs e)
    {
        if (_chrome is null || e.Handled || e.Key != Key.Left ||
            !e.KeyModifiers.HasFlag(KeyModifiers.Alt) ||
            _snapshot is null || _snapshot.Stacks[_snapshot.SelectedIndex].Pages.Count <= 1)
            return;
        e.Handled = true;
        Request(MobileNavigationKind.Pop, 0, MobileNavigationRoute.AppBar);
    }

    /// <summary>
    /// Also assigned as the chrome's Request. A pop needs more than one page and a tab switch needs
    /// an in-range index, otherwise it returns false without asking. The intent names the top page
    /// and its generation.
    /// </summary>
    private async Task<bool> RequestChromeAsync(MobileNavigationKind kind, int index,
        MobileNavigationRoute route)
    {
        if (_disposed || _applying || NavigationRequested is null ||
            _snapshot is null || !_container.IsHitTestVisible) return false;
        var stack = _snapshot.Stacks[_snapshot.SelectedIndex];
        if ((kind == MobileNavigationKind.Pop && stack.Pages.Count <= 1) ||
            (kind == MobileNavigationKind.TabSwitch &&
             (index < 0 || index >= _snapshot.Stacks.Count)))
            return false;
        var page = stack.Pages[^1];
        try
        {
            return await NavigationRequested(
                new MobileNavigationIntent(_token, page.InstanceId, page.Generation,
                                           kind, index, route));
        }
        catch (Exception error)
        {
            ShowFailure(error.Message);
            return false;
        }
    }

    /// <summary>
    /// When disposed, it disposes the incoming chrome and returns. Otherwise it detaches the old
    /// chrome and dismantles the own hosts while keeping every form. It then installs the new
    /// chrome with callbacks and the current interaction state, replays the last snapshot into it,
    /// and asks for an environment refresh.
    /// </summary>
    public void SetNavigationChrome(IMobileNavigationChrome? chrome)
    {
        Dispatcher.UIThread.VerifyAccess();
        if (_disposed)
        {
            chrome?.Dispose();
            return;
        }
        if (_chrome is not null)
        {
            _chrome.Root.RemoveHandler(Page.PageNavigationSystemBackButtonPressedEvent, SystemBackPressed);
            _chrome.Root.RemoveHandler(InputElement.KeyDownEvent, ChromeKeyDown);
            _chrome.Dispose();
        }
        _container.Content = null;
        foreach (var host in _stacks.Values)
        {
            var native = host.Navigation;
            native.Navigating -= NativeNavigating;
            // Pops and clears root content so each form leaves its old parent and can be placed in
            // the new host.
            native.TryPopToRoot();
            native.RootContent = null;
            host.Body.Content = null;
        }
        _stacks.Clear(); _tabHosts.Clear(); _templated.Clear(); _activeDrags.Clear();
        if (_rootPage is not null) _rootPage.Content = null;
        _tabs = null; _rootPage = null;
        foreach (var host in _forms.Values)
            host.Margin = default;

        _chrome = chrome;
        if (chrome is not null)
        {
            chrome.Request = RequestChromeAsync;
            if (chrome is IMobileToolbarChrome toolbar)
                toolbar.ToolbarActionRequested = ToolbarActionPressed;
            chrome.Root.AddHandler(Page.PageNavigationSystemBackButtonPressedEvent, SystemBackPressed, RoutingStrategies.Direct, handledEventsToo: true);
            chrome.Root.AddHandler(InputElement.KeyDownEvent, ChromeKeyDown, RoutingStrategies.Bubble);
            chrome.SetInteraction(_container.IsHitTestVisible);
        }
        if (_snapshot is not null)
        {
            _rehosting = true;
            // Replay errors are shown as failure text because no caller is waiting on this
            // presentation.
            try { Present(_snapshot, MobileNavigationKind.Replace, (ok, error) => { if (!ok && error is not null) ShowFailure(error.Message); }); }
            finally { _rehosting = false; }
        }
        EnvironmentRefreshRequested?.Invoke();
    }

    internal void SetPreviewNavigationPlacement(MobileNavigationBarPlacement placement)
        => SetPreviewNavigationPlacement(placement, outerDisplay: false, landscape: false);

    /// <summary>
    /// Unchanged settings do nothing. The default placement removes the chrome, and any other
    /// placement builds a preview chrome.
    /// </summary>
    internal void SetPreviewNavigationPlacement(MobileNavigationBarPlacement placement, bool outerDisplay, bool landscape)
    {
        if (_previewPlacement == placement && _previewOuterDisplay == outerDisplay && _previewLandscape == landscape) return;
        _previewPlacement = placement; _previewOuterDisplay = outerDisplay; _previewLandscape = landscape;
        SetNavigationChrome(placement == default
            ? null : new MobilePreviewNavigationChrome(placement, outerDisplay, landscape));
    }

    private void DismissPopupMenus()
    {
        foreach (var popup in _controlAdapters.Values.SelectMany(adapters => adapters.Values).OfType<MobilePopupMenuView>())
            popup.Dismiss();
    }

    [SuppressMessage("Style", "S3220:Method calls should not resolve ambiguously to overloads with \"params\"", Justification = "Explicit null is the Avalonia focus-clearing API.")]
    public void CancelContactsAndComposition()
    {
        Dispatcher.UIThread.VerifyAccess();
        DismissPopupMenus();
        foreach (var root in _forms.Values.Select(TopLevel.GetTopLevel).Distinct())
            root?.FocusManager?.Focus(null);
        InputRouter.Cancel(MobileInputCancellationReason.Disposal);
        BackGesture.Reset();
    }

    /// <summary>
    /// Creates and registers a form on first request. Forms stay left-to-right at the host level,
    /// and viewport or layout changes ask for an environment refresh. Refresh is admitted only for
    /// the top page of the selected stack with interaction enabled, and a missing callback counts
    /// as admitted. List selection goes through ObserveListSelection, and the rest forward to the
    /// matching callbacks.
    /// </summary>
    private MobileFormContentHost GetOrCreateForm(Guid pageId)
    {
        if (_forms.TryGetValue(pageId, out var existing)) return existing;
        var form = new MobileFormContentHost{FlowDirection = FlowDirection.LeftToRight};
        form.EffectiveViewportChanged += (_, _) => EnvironmentRefreshRequested?.Invoke();
        form.LayoutUpdated += (_, _) => EnvironmentRefreshRequested?.Invoke();
        form.AddHandler(InputElement.KeyDownEvent, ChromeKeyDown, RoutingStrategies.Bubble);
        var captured = pageId;
        form.RefreshRequested += binding =>
            !_disposed && _container.IsHitTestVisible && _snapshot?.Stacks[_snapshot.SelectedIndex].Pages.LastOrDefault()?.InstanceId == captured
                ? PageRefreshAdmitted?.Invoke(_token, captured, binding) ?? MobileEnqueueStatus.AdmittedToFrontend
                : MobileEnqueueStatus.RejectedStale;
        form.ControlActivationRequested += activation => ControlActivationAdmitted?.Invoke(activation);
        form.ControlKeyObserved += change => ControlKeyAdmitted?.Invoke(change);
        form.ControlFocusChanged += change => ControlFocusObserved?.Invoke(change);
        form.TextFieldTextObserved += change => ControlTextObserved?.Invoke(change);
        form.TextFieldReturnRequested += request => ControlReturnAdmitted?.Invoke(request) ?? MobileEnqueueStatus.AdmittedToFrontend;
        form.ControlSearchCleared += clear => ControlSearchClearedAdmitted?.Invoke(clear);
        form.ControlCheckedChanged += change => ControlCheckedObserved?.Invoke(change);
        form.ControlExpandedChanged += change => ControlExpandedObserved?.Invoke(change);
        form.ControlSliderValueChanged += change => ControlSliderValueObserved?.Invoke(change);
        form.ControlTimeChanged += change => ControlTimeObserved?.Invoke(change);
        form.ControlDateChanged += change => ControlDateObserved?.Invoke(change);
        form.ControlColourChanged += change => ControlColourObserved?.Invoke(change);
        form.ControlListSelectionChanged += ObserveListSelection;
        form.ControlListRowPressed += press => ControlListRowPressedAdmitted?.Invoke(press);
        form.ControlListRowAction += action => ControlListRowActionAdmitted?.Invoke(action);
        form.ControlTreeSelectionChanged += change => ControlTreeSelectionObserved?.Invoke(change);
        form.ControlTreeExpansionChanged += change => ControlTreeExpansionObserved?.Invoke(change);
        form.ControlTreeNodePressed += press => ControlTreeNodePressedAdmitted?.Invoke(press);
        form.MarkdownLinkPressed += press => MarkdownLinkAdmitted?.Invoke(press);
        _forms.Add(captured, form);
        // The token lambda reads PageToken on each call, so later reassignments take effect.
        form.AttachInput(InputRouter, captured, () => PageToken?.Invoke(captured));
        return form;
    }

    /// <summary>
    /// Detaches input, drops queued list states, disposes canvases and owned resources, then
    /// removes the form, counting only a real removal. Continuity is released unless the caller
    /// keeps it.
    /// </summary>
    private void ReleasePage(Guid id, bool discardContinuity = true)
    {
        if (_forms.TryGetValue(id, out var form))
            form.DetachInput();
        if (_controlAdapters.Remove(id, out var controls))
        {
            foreach (var listBox in controls.Values.OfType<MobileListBoxView>())
                _pendingLists.Remove(listBox);
            foreach (var canvas in controls.Values.OfType<MobileCanvasView>())
                canvas.Dispose();
        }
        if (_resources.Remove(id, out var resources))
            foreach (var resource in resources) resource.Dispose();
        if (_forms.Remove(id)) ReleasedPages++;
        // Preview page identities are session-wide. This runtime is per-app;
        // per-navigation continuity is detached, per-app continuity is released.
        if (discardContinuity) _continuity.Release(id);
    }

    /// <summary>
    /// Repeated calls return early. It cancels an open picker and finishes pending messages; the
    /// lock is re-entrant, so each wrapper can remove itself while it is held. It then tears down
    /// chrome and pages, and clears callbacks and hosts.
    /// </summary>
    public void Dispose()
    {
        Dispatcher.UIThread.VerifyAccess();
        if (_disposed) return;
        _disposed = true;
        _importPickerLifetime?.Cancel();
        _pendingLists.Clear();
        lock (_messageGate)
        {
            foreach (var completion in _pendingMessageCompletions.ToArray()) completion();
            _pendingMessageCompletions.Clear();
        }
        if (_chrome is not null)
        {
            _chrome.Root.RemoveHandler(Page.PageNavigationSystemBackButtonPressedEvent, SystemBackPressed);
            _chrome.Root.RemoveHandler(InputElement.KeyDownEvent, ChromeKeyDown);
            _chrome.Dispose();
            _chrome = null;
        }
        foreach (var id in _forms.Keys.ToArray())
        {
            // Suspend departure machinery before the host observers detach, then
            // release the binding: direct user-initiated teardown, no lifecycle.
            if (_continuity.TryGet(id, out var continuity)) continuity.Rebind();
            ReleasePage(id, discardContinuity: false);
        }
        // A registry passed in by the caller is left for the caller.
        if (_ownsContinuity) _continuity.Clear();
        InputRouter.DisposeAll();
        BackGesture.Reset();
        NavigationRequested = null; ToolbarActionAdmitted = null; GestureAdmitted = null;
        PageToken = null; SystemBackRequested = null;
        ControlActivationAdmitted = null; ControlKeyAdmitted = null; ControlFocusObserved = null;
        ControlTextObserved = null; ControlReturnAdmitted = null;
        ControlSearchClearedAdmitted = null; ControlCheckedObserved = null; ControlExpandedObserved = null;
        ControlSliderValueObserved = null; ControlTimeObserved = null; ControlDateObserved = null;
        ControlColourObserved = null; ControlListSelectionObserved = null;
        ControlListRowPressedAdmitted = null; ControlListRowActionAdmitted = null;
        ControlTreeSelectionObserved = null; ControlTreeExpansionObserved = null;
        ControlTreeNodePressedAdmitted = null; MarkdownLinkAdmitted = null;
        _stacks.Clear(); _tabHosts.Clear(); _templated.Clear(); _activeDrags.Clear();
        _tabs = null; _rootPage = null;
        Root = null;
        _container.Content = null;
    }

    /// <summary>
    /// Body holds either the navigation page or a bare form, and Footer holds the bottom toolbar.
    /// </summary>
    private sealed record PreviewStack(CupertinoNavigationPage Navigation, DockPanel Root, ContentControl Body, ContentControl Footer);

    // Cupertino's stable TabControl+custom header projection, guarded so user
    // code receives presentation only after Selection accepts.
    private sealed class GuardedTabs : TabbedPage
    {
        private readonly Action<int> _request;
        private GuardedTabControl? _control;
        private bool _commit;

        public GuardedTabs(Action<int> request)
        {
            _request = request;
            TabPlacement = TabPlacement.Bottom;
            Template = new FuncControlTemplate<GuardedTabs>((_, scope) =>
            {
                // The guarded control reports user tab changes through the request callback
                // instead of selecting on its own.
                _control = new GuardedTabControl(index => _request(index));
                scope.Register("PART_TabControl", _control);
                // The TabbedPage themes are looked up so the guarded control is styled like the
                // stock one.
                if (this.TryFindResource("TabbedPageTabControlTheme", ActualThemeVariant, out var controlTheme))
                    _control.Theme = (Avalonia.Styling.ControlTheme?)controlTheme;
                if (this.TryFindResource("TabbedPageTabItemTheme", ActualThemeVariant, out var itemTheme))
                    _control.ItemContainerTheme = (Avalonia.Styling.ControlTheme?)itemTheme;
                return _control;
            });
        }

        public void Commit(int index)
        {
            _commit = true;
            try
            {
                _control?.Commit(index);
                ApplySelectedIndex(index);
            }
            finally { _commit = false; }
        }

        /// <summary>
        /// The selected index is read before the base template application, then committed into the
        /// new control.
        /// </summary>
        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            var index = SelectedIndex;
            base.OnApplyTemplate(e);
            if (index >= 0)
                _control?.Commit(index);
        }

        /// <summary>
        /// During Commit, or before the template exists, the base applies the index. Any other
        /// index change becomes a request and is not applied.
        /// </summary>
        protected override void ApplySelectedIndex(int index)
        {
            if (_commit || _control is null) base.ApplySelectedIndex(index);
            else if (index != SelectedIndex) _request(index);
        }

        /// <summary>
        /// Keeps the stock TabbedPage styles applying to this subclass.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(TabbedPage);
    }

    private sealed class GuardedTabControl : TabControl
    {
        /// <summary>
        /// The selection model takes the request callback. Commit is how an accepted index reaches
        /// the control.
        /// </summary>
        private readonly MobileTabSelection _selection;

        public GuardedTabControl(Action<int> request)
        {
            _selection = new MobileTabSelection(request);
            Selection = _selection;
        }

        protected override void PrepareContainerForItemOverride(Control container, object? item, int index)
        {
            base.PrepareContainerForItemOverride(container, item, index);
            if (container is TabItem tab && item is Page page)
            {
                // Cupertino item containers name/enable themselves and update
                // presentation by reference. A page host remains the item and
                // Selection's SelectedItem, so request semantics are unchanged.
                tab.Bind<object>(HeaderedContentControl.HeaderProperty,
                    page.GetObservable(Page.HeaderProperty));
                tab.Bind<IDataTemplate>(HeaderedContentControl.HeaderTemplateProperty,
                    page.GetObservable(Page.HeaderTemplateProperty));
                // The automation name follows the page header through a compiled binding.
                tab.Bind(Avalonia.Automation.AutomationProperties.NameProperty,
                    Avalonia.Data.CompiledBinding.Create<Page, object>(value => value.Header, page));
            }
        }

        public void Commit(int index) => _selection.Commit(index);

        /// <summary>
        /// Keeps the stock TabControl styles applying to this subclass.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(TabControl);
    }
}
