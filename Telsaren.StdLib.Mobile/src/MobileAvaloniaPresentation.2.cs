/*
 * Projects runtime navigation snapshots and control state onto an Avalonia visual tree for the
 * mobile host. Present turns each snapshot into per-page form hosts, then either hands them to an
 * installed navigation chrome or builds its own Cupertino navigation stacks, an optional bottom
 * tab bar and a root content page. Back buttons, back drags, Alt+Left and tab taps are turned into
 * requests through NavigationRequested, and the visible navigation follows a later Present call.
 * Page-keyed dictionaries hold forms, control adapters and owned resources until ReleasePage or
 * Dispose removes them. Most public entry points check that they run on the UI thread.
 */
using System.Diagnostics;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Selection;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Platform.Storage;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Cupertino.Controls;
using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

public sealed class MobileAvaloniaPresentation : IMobileExecutionPresentation, IDisposable {
    /// <summary>
    /// Top margin that ApplyStack gives every form inside a native stack, so page content starts
    /// below the navigation bar.
    /// </summary>
    public const double NavigationBarHeight = 54;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly ContentControl _container;
    private readonly MobileContinuityRegistry _continuity;
    /// <summary>
    /// True only when the constructor created the registry itself; Dispose clears the registry only
    /// in that case, so a registry passed in by the caller keeps its entries.
    /// </summary>
    private readonly bool _ownsContinuity;
    private readonly Dictionary<Guid, MobileFormContentHost> _forms;
    private readonly Dictionary<Guid, Dictionary<Guid, IMobileControlAdapter>> _controlAdapters = new();
    /// <summary>
    /// Latest state for each list view that has not been rendered yet. FlushLists drains it, and
    /// _listRenderScheduled keeps at most one flush posted at a time.
    /// </summary>
    private readonly Dictionary<MobileListBoxView, MobileControlVisualState> _pendingLists = new();
    private bool _listRenderScheduled;
    private readonly Dictionary<Guid, CupertinoNavigationPage> _stacks;
    private readonly Dictionary<Guid, ContentPage> _tabHosts;
    /// <summary>
    /// Stack hosts whose template has been applied. ApplyStack removes a host again when applying
    /// the template produced no visual children, so the next pass tries again.
    /// </summary>
    private readonly HashSet<CupertinoNavigationPage> _templated;
    /// <summary>
    /// Hosts in the middle of an interactive back drag. ApplyStack leaves them alone so that a
    /// snapshot cannot rewrite a stack the user is dragging.
    /// </summary>
    private readonly HashSet<CupertinoNavigationPage> _activeDrags;
    /// <summary>
    /// Disposables handed over through OwnNativeResource, grouped by page and disposed when that
    /// page is released.
    /// </summary>
    private readonly Dictionary<Guid, List<IDisposable>> _resources = new();
    private ContentPage? _rootPage;
    private GuardedTabs? _tabs;
    private IMobileNavigationChrome? _chrome;
    /// <summary>
    /// Non-null while an import picker is open. A second pick throws while it is set, and Dispose
    /// cancels it.
    /// </summary>
    private CancellationTokenSource? _importPickerLifetime;
    private bool _previewPickerOpen;
    private MobileNavigationBarPlacement _previewPlacement;
    private bool _previewOuterDisplay;
    private bool _previewLandscape;
    /// <summary>
    /// Set while Present projects a snapshot and while a finished drag re-applies the committed
    /// stack. Native Navigating events pass through during this time, and user navigation requests
    /// are refused.
    /// </summary>
    private bool _applying;
    private bool _disposed;
    private bool _wired;
    /// <summary>
    /// Set while SetNavigationChrome re-presents the last snapshot. Present then passes Initial to
    /// the chrome and turns off stack animation.
    /// </summary>
    private bool _rehosting;
    private MobilePresentationToken? _token;
    private MobileNavigationSnapshot? _snapshot;
    /// <summary>
    /// Token returned by BackGesture.Begin for the current drag. Each later gesture call first
    /// checks that it still equals BackGesture.LiveToken, so a superseded gesture is not changed.
    /// </summary>
    private long _backToken;
    /// <summary>
    /// Written only with Volatile.Write and read only with Volatile.Read; it holds the display
    /// scale of the last form whose environment was captured.
    /// </summary>
    private double _latestDisplayScale = 1;
    private readonly List<Action> _pendingMessageCompletions = new();
    /// <summary>
    /// Guards _pendingMessageCompletions, which holds the finish wrapper of every message that has
    /// not completed yet.
    /// </summary>
    private readonly object _messageGate = new();

    /// <summary>
    /// Without a registry argument a private one is created and owned. Input timing is wired to the
    /// container's top level through ScheduleScrollFrame.
    /// </summary>
    public MobileAvaloniaPresentation(ContentControl container, MobileContinuityRegistry? continuity = null) {
        _container = container;
        _continuity = continuity ?? new MobileContinuityRegistry();
        _ownsContinuity = continuity is null;
        _forms = new Dictionary<Guid, MobileFormContentHost>();
        _stacks = new Dictionary<Guid, CupertinoNavigationPage>();
        _tabHosts = new Dictionary<Guid, ContentPage>();
        _templated = new HashSet<CupertinoNavigationPage>();
        _activeDrags = new HashSet<CupertinoNavigationPage>();
        // Two clocks in milliseconds. Environment.TickCount64 is already in ms. The presentation
        // clock scales Stopwatch ticks, so with a Frequency of 10,000,000 a timestamp of
        // 20,000,000 gives 2000 ms.
        InputRouter = new(MobileInteractionMetrics.IosBaseline,
            () => Environment.TickCount64,
            scheduleOneShot: null,
            schedulePresentationFrame: action => ScheduleScrollFrame(_container, action),
            presentationClock: () => Stopwatch.GetTimestamp() * (1000.0 / Stopwatch.Frequency));
        BackGesture = new();
    }
    public Func<MobileNavigationIntent, Task<bool>>? NavigationRequested { get; set; }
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
    public Action<Guid, Guid, double, double, double>? ControlCanvasGeometryObserved { get; set; }
    public MobileInputRouter InputRouter { get; }
    // Presentation frames follow the owning top level; without one a short timer stands in.
    private static IDisposable ScheduleScrollFrame(Control container, Action action) {
        if (TopLevel.GetTopLevel(container) is not { } topLevel)
            return DispatcherTimer.RunOnce(action, TimeSpan.FromMilliseconds(16));
        // Disposing the returned frame clears its action, so a frame that fires after cancellation
        // does nothing.
        var frame = new ScrollAnimationFrame(action);
        topLevel.RequestAnimationFrame(_ => frame.Run());
        return frame;
    }

    internal Action? EnvironmentRefreshRequested { get; set; }
    public MobileBackGesture BackGesture { get; }
    public int ReleasedPages { get; private set; }
    public Page? Root { get; private set; }
    public double LatestDisplayScale => Volatile.Read(ref _latestDisplayScale);
    /// <summary>
    /// Dictionary indexer: an unknown page id throws KeyNotFoundException.
    /// </summary>
    public MobileFormContentHost FormForPage(Guid pageId) => _forms[pageId];
    /// <summary>
    /// Throws until BindControlViews has run for the page. ReleasePage removes the entry again.
    /// </summary>
    internal IReadOnlyDictionary<Guid, IMobileControlAdapter> ControlAdaptersForPage(Guid pageId) {
        if (!_controlAdapters.TryGetValue(pageId, out var adapters))
            throw new InvalidOperationException("The page has no bound control views.");
        return adapters;
    }
    public CupertinoNavigationPage StackHostFor(Guid stackId) {
        if (!_stacks.TryGetValue(stackId, out var host))
            throw new InvalidOperationException("The stack has no native host.");
        return host;
    }

    // Native frames are authoritative in window space. The chrome's local insets
    // keep Cupertino's embedded-page margins synchronized with that geometry.
    public IReadOnlyDictionary<Guid, MobileLayoutEnvironment> CaptureVisibleFormEnvironments(MobileWindowGeometry native, Visual? geometryRoot = null) {
        // Runs two passes. First it moves each visible stack host into window coordinates and
        // adjusts its margin. Then it captures and applies a layout environment for each visible,
        // non-empty form and returns them keyed by page id.
        Dispatcher.UIThread.VerifyAccess();
        foreach (var host in _stacks.Values) {
            if (!host.IsEffectivelyVisible || LayoutInformation.GetPreviousArrangeBounds(host) is not { } cocoaFrame) continue;
            if (host.GetVisualParent() is not { } parent
                || (geometryRoot ?? TopLevel.GetTopLevel(host)) is not { } target
                || parent.TranslatePoint(cocoaFrame.TopLeft, target) is not { } originInAvaloniaRoot) continue;
            // Example: host origin (10, 20) in the Avalonia root and a root window frame at (0,
            // 44) give a frame at (10, 64) with the host's own size. A missing root frame adds
            // nothing.
            var frame = new MobileLayoutRect(
                originInAvaloniaRoot.X + (native.AvaloniaRootWindowFrame?.X ?? 0),
                originInAvaloniaRoot.Y + (native.AvaloniaRootWindowFrame?.Y ?? 0),
                cocoaFrame.Width, cocoaFrame.Height);
            // Empty frames and frames outside the native window are skipped. The 0.001 tolerance
            // lets a right edge of 390.0005 pass in a 390-wide window.
            if (frame.IsEmpty || frame.X < 0 || frame.Y < 0
                || frame.Right > native.Window.Width + 0.001
                || frame.Bottom > native.Window.Height + 0.001) continue;
            var margin = MobileWindowGeometryAdapter.NavigationMargin(frame, native);
            if (host.Margin != margin) host.Margin = margin;
        }
        var environments = new Dictionary<Guid, MobileLayoutEnvironment>();
        foreach (var (id, form) in _forms) {
            // Pages the chrome reports as hidden are skipped, and so are forms with zero width or
            // height. Such pages get no entry in the result and keep their previous environment.
            if (_chrome is not null && !_chrome.IsPageVisible(id)) continue;
            if (!form.IsEffectivelyVisible || form.Bounds.Width <= 0 || form.Bounds.Height <= 0
                || TopLevel.GetTopLevel(form) is not { } root) continue;
            // When there is a chrome, it can supply page-specific geometry; otherwise the native
            // window geometry is used as is.
            var environment = MobileWindowGeometryAdapter.Capture(form, geometryRoot ?? root,
                _chrome?.GeometryForPage(id, native) ?? native);
            form.ApplyEnvironment(environment);
            environments.Add(id, environment);
            // Overwritten for each captured form, so after the loop it holds the scale of the last
            // form enumerated.
            Volatile.Write(ref _latestDisplayScale, environment.DisplayScale);
        }
        return environments;
    }

    public MobileLayoutEnvironment CaptureFormEnvironment(Guid pageId,
        MobileLayoutInsets residualSafeInsets,
        MobileLayoutDirection direction,
        string textScaleToken,
        MobileKeyboardState windowKeyboard,
        IReadOnlyList<MobileLayoutRect> windowExclusions,
        MobileInteractionMetrics interaction,
        double displayScale) {
        Dispatcher.UIThread.VerifyAccess();
        // Uses FormForPage, so an unattached page id throws KeyNotFoundException. The container is
        // the measuring reference.
        return FormForPage(pageId).CaptureEnvironment(_container, residualSafeInsets, direction, textScaleToken,
            windowKeyboard, windowExclusions, interaction, displayScale);
    }
    public void Post(Action action)
        => Dispatcher.UIThread.Post(action);

    /// <summary>
    /// A new token clears pending list states, since they were queued for the earlier session. The
    /// background binding and gesture forwarding are wired only on the first call; later calls only
    /// replace the token.
    /// </summary>
    public void Attach(MobilePresentationToken token, MobileCompilationManifest construction) {
        Dispatcher.UIThread.VerifyAccess();
        if (token != _token) _pendingLists.Clear();
        _token = token;
        if (_wired) return;
        _wired = true;
        _container.Bind(TemplatedControl.BackgroundProperty,
            _container.GetResourceObservable("CupertinoGroupedBackgroundBrush"));
        // Subscribed once. The lambda reads GestureAdmitted each time a gesture arrives, so
        // reassigning the property later still takes effect.
        InputRouter.GestureRecognised += recognition => GestureAdmitted?.Invoke(recognition);
    }

    /// <summary>
    /// Disabling blocks hit testing on the container and the chrome, closes popup menus and cancels
    /// in-flight input as Backgrounded. Enabling only restores hit testing.
    /// </summary>
    public void SetInteraction(bool enabled) {
        if (_disposed) return;
        _container.IsHitTestVisible = enabled;
        _chrome?.SetInteraction(enabled);
        if (enabled) return;
        DismissPopupMenus();
        InputRouter.Cancel(MobileInputCancellationReason.Backgrounded);
    }

    public void CancelInput(MobileInputCancellationReason reason) {
        Dispatcher.UIThread.VerifyAccess();
        if (_disposed) return;
        DismissPopupMenus();
        InputRouter.Cancel(reason);
        // Only an OS interruption or disposal resets the back gesture; other reasons cancel input
        // but leave a back gesture running.
        if (reason is MobileInputCancellationReason.OsInterruption or MobileInputCancellationReason.Disposal)
            BackGesture.Reset();
    }

    public void ShowFailure(string diagnostic) {
        // Replaces the whole container content, which detaches the current root page tree from the
        // container.
        if (!_disposed) _container.Content = new TextBlock { Text = "The app stopped: " + diagnostic + ". Reopen it to start a new session.", TextWrapping = TextWrapping.Wrap };
    }

    /// <summary>
    /// Calls completed at most once. When already disposed it runs at once. Otherwise it is wrapped
    /// in finish, which the chrome, the dialog fallback or Dispose may invoke.
    /// </summary>
    public void ShowMessage(string message, Action completed) {
        Dispatcher.UIThread.VerifyAccess();
        System.ArgumentNullException.ThrowIfNull(completed);
        if (_disposed) {
            completed();
            return;
        }
        Action? finish = null;
        finish = () => {
            lock (_messageGate) {
                // Removing the wrapper from the list acts as the once-guard. Only the first caller
                // still finds it, and any later call returns without running completed.
                if (!_pendingMessageCompletions.Remove(finish!)) return;
            }
            completed();
        };
        lock (_messageGate) _pendingMessageCompletions.Add(finish);
        // The chrome gets the first chance to show the message. When there is no chrome or it
        // declines, a dialog is shown without awaiting the task.
        if (_chrome?.TryShowMessage(message, finish) != true) _ = ShowMessageAsync(message, finish);
    }

    private async Task ShowMessageAsync(string message, Action finish) {
        try {
            // The dialog is anchored to the root page when there is one. With no top level it
            // completes at once; the finally block then calls finish again, and that second call
            // does nothing.
            var owner = (Visual?)Root ?? _container;
            if (TopLevel.GetTopLevel(owner) is null) {
                finish();
                return;
            }
            await Dialog.ShowAsync(owner, "", message);
        } catch {
        } finally {
            finish();
        }
    }

    /// <summary>
    /// Only one picker can be open. A linked token source lets Dispose cancel the pick without the
    /// caller's token. A native picker from the chrome is preferred. iOS has no fallback. Elsewhere
    /// the preview storage provider is used.
    /// </summary>
    public async Task<IReadOnlyList<MobileImportSource>> PickImportSourcesAsync(MobileImportRequest request, CancellationToken token) {
        Dispatcher.UIThread.VerifyAccess();
        if (_disposed) throw new IOException("The Mobile presentation is unavailable for document picking.");
        if (_importPickerLifetime is not null) throw new IOException("A Mobile document picker is already open.");
        using var lifetime = CancellationTokenSource.CreateLinkedTokenSource(token);
        try {
            _importPickerLifetime = lifetime;
            // A chrome that returns no task has no native picker, so control falls through to the
            // checks below.
            if (_chrome?.PickImportSourcesAsync(request, lifetime.Token) is { } nativePicker) return await nativePicker;
            if (OperatingSystem.IsIOS()) throw new IOException("The native Mobile document picker is unavailable.");
            return await PickPreviewSourcesAsync(request, lifetime.Token);
        } finally {
            // Cleared even when the pick fails or is cancelled, so a later call can open a new
            // picker.
            _importPickerLifetime = null;
        }
    }

    /// <summary>
    /// Has its own open flag because cancellation finishes the returned task at once while the
    /// storage dialog may still be showing. The flag is cleared only when OpenAsync ends, so a
    /// retry is refused until that dialog closes.
    /// </summary>
    private async Task<IReadOnlyList<MobileImportSource>> PickPreviewSourcesAsync(MobileImportRequest request, CancellationToken token) {
        // Desktop Preview deliberately uses the local provider rather than a platform-specific dialog.
        if (_previewPickerOpen) throw new IOException("Close the previous Mobile Preview document picker before trying again.");
        var storage = TopLevel.GetTopLevel(_container)?.StorageProvider;
        var folder = request.Kind == MobileImportKind.Folder;
        // Folder requests need CanPickFolder, and file requests need CanOpen.
        if (storage is null || (folder ? !storage.CanPickFolder : !storage.CanOpen))
            throw new IOException("Document picking is unavailable in this Mobile Preview.");
        // Continuations run asynchronously so that the awaiting caller does not resume inline
        // inside TrySetResult or the cancellation callback.
        var completion = new TaskCompletionSource<IReadOnlyList<MobileImportSource>>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Cancellation completes the task as cancelled right away, even while the dialog is still
        // open; the using disposes the registration when this method returns.
        using var registration = token.Register(() => completion.TrySetCanceled(token));
        async Task OpenAsync() {
            IReadOnlyList<IStorageItem> items = Array.Empty<IStorageItem>();
            try {
                token.ThrowIfCancellationRequested();
                items = folder
                    ? await storage.OpenFolderPickerAsync(new FolderPickerOpenOptions { Title = "Import Folder" })
                    : await storage.OpenFilePickerAsync(new FilePickerOpenOptions {
                        Title = request.Kind == MobileImportKind.Files ? "Import Files" : "Import File",
                        AllowMultiple = request.Kind == MobileImportKind.Files,
                        FileTypeFilter = request.Extensions.Count == 0 ? null : new[] { new FilePickerFileType("Requested file types") { Patterns = request.Extensions.Select(ext => "*." + ext).ToArray() } }
                    });
                // Any selected item without a local path fails the whole pick with IOException.
                var sources = items.Select(item => MobileImportSource.FromLocalPath(
                    item.TryGetLocalPath() ?? throw new IOException("Mobile Preview cannot read the selected item '" + item.Name + "' as a local file."))).ToArray();
                completion.TrySetResult(sources);
            } catch (Exception error) {
                // Either cancellation or the dialog result gets in first, and the TrySet calls
                // ignore the later one.
                completion.TrySetException(error);
            } finally {
                // Items are disposed whether the pick succeeds, fails or is cancelled.
                foreach (var item in items) item.Dispose();
                _previewPickerOpen = false;
            }
        }
        _previewPickerOpen = true;
        _ = OpenAsync();
        return await completion.Task;
    }
    /// <summary>
    /// The page must already have a form. Resources are kept in order and disposed when ReleasePage
    /// or Dispose releases the page.
    /// </summary>
    public void OwnNativeResource(Guid pageId, IDisposable resource) { Dispatcher.UIThread.VerifyAccess(); if (!_forms.ContainsKey(pageId)) throw new InvalidOperationException("The native page is not attached."); if (!_resources.TryGetValue(pageId, out var resources)) _resources.Add(pageId, resources = new()); resources.Add(resource); }
    /// <summary>
    /// Binds caller-built controls into an existing form, together with the page's continuity. An
    /// unknown page throws KeyNotFoundException.
    /// </summary>
    public void BindPageControls(Guid pageId, MobileLayoutRuntimeProjection projection, IReadOnlyDictionary<Guid, Control> controls) { Dispatcher.UIThread.VerifyAccess(); var form = FormForPage(pageId); form.Bind(projection, controls, _continuity.ForPage(pageId, projection)); }

    /// <summary>
    /// Creates the page's form if needed and builds one adapter per binding. A duplicate ControlId
    /// makes Dictionary.Add throw. The new adapters replace any earlier set: queued list states of
    /// the old set are dropped and its canvases are disposed.
    /// </summary>
    public void BindControlViews(Guid pageId, MobileLayoutRuntimeProjection projection, IReadOnlyList<MobileControlViewBinding> bindings) {
        Dispatcher.UIThread.VerifyAccess();
        if (_disposed) return;
        var form = GetOrCreateForm(pageId);
        var adapters = new Dictionary<Guid, IMobileControlAdapter>();
        foreach (var binding in bindings) {
            var adapter = MobileControlViewFactory.Create(binding);
            if (adapter is MobileCanvasView canvas)
                canvas.PaintRequested += (width, height, scale) =>
                    ControlCanvasGeometryObserved?.Invoke(pageId, binding.ControlId, width, height, scale);
            adapters.Add(binding.ControlId, adapter);
        }
        // Layout maps the views by LayoutId, while the adapter table is keyed by ControlId. A
        // duplicate LayoutId makes ToDictionary throw.
        form.Bind(projection, adapters.ToDictionary(pair => pair.Value.LayoutId, pair => pair.Value.View), _continuity.ForPage(pageId, projection));
        form.RegisterControlAdapters(adapters.Values.ToArray());
        if (_controlAdapters.TryGetValue(pageId, out var previous)) {
            foreach (var list in previous.Values.OfType<MobileListBoxView>()) _pendingLists.Remove(list);
            foreach (var canvas in previous.Values.OfType<MobileCanvasView>()) canvas.Dispose();
        }
        _controlAdapters[pageId] = adapters;
    }

    /// <summary>
    /// Ignored after disposal or for an unknown page or control. Non-list adapters apply the state
    /// at once; list states are coalesced.
    /// </summary>
    public void ApplyControlState(MobileControlVisualState state) {
        Dispatcher.UIThread.VerifyAccess();
        if (_disposed || !_controlAdapters.TryGetValue(state.PageId, out var adapters)
            || !adapters.TryGetValue(state.ControlId, out var adapter)) return;
        if (adapter is not MobileListBoxView list) {
            adapter.ApplyState(state);
            return;
        }
        // Rows and choices share one complete list-options value. Rendering
        // only the changed portion would expose a transient subset to native
        // geometry and accessibility.
        if (!state.SelectionRevision.HasValue && _pendingLists.TryGetValue(list, out var previous))
            state = state with { SelectionRevision = previous.SelectionRevision };
        _pendingLists[list] = state;
        if (_listRenderScheduled) return;
        _listRenderScheduled = true;
        // Background priority lets several updates made in the same dispatcher pass merge into one
        // render per list.
        Dispatcher.UIThread.Post(FlushLists, DispatcherPriority.Background);
    }

    private void FlushLists() {
        // The flag is reset before draining, so states queued during ApplyState post a fresh flush
        // instead of being lost.
        _listRenderScheduled = false;
        var pending = _pendingLists.ToArray();
        _pendingLists.Clear();
        if (_disposed) return;
        foreach (var (list, state) in pending) {
            if (_controlAdapters.TryGetValue(state.PageId, out var adapters)
                && adapters.TryGetValue(state.ControlId, out var current)
                && ReferenceEquals(current, list)) list.ApplyState(state);
        }
    }

    /// <summary>
    /// When the user changes a selection without an echo revision, the queued state for that list
    /// is updated so the pending render does not put the old selection back. The change is always
    /// forwarded afterwards.
    /// </summary>
    private void ObserveListSelection(MobileControlListSelectionChange change) {
        if (!change.EchoRevision.HasValue
            && _controlAdapters.TryGetValue(change.PageId, out var adapters)
            && adapters.TryGetValue(change.ControlId, out var adapter)
            && adapter is MobileListBoxView list
            && _pendingLists.TryGetValue(list, out var pending)) {
            // Example: queued rows a, b, c and a selection of b give index 1. A null row id gives
            // -1, which clears the selection. An id not in the rows leaves the queued state
            // unchanged.
            var index = change.RowId is not { } rowId ? -1 : pending.ListRowDetails?
                .Select((row, i) => (row, i)).Where(item => item.row.Id == rowId).Select(item => item.i)
                .DefaultIfEmpty(-1).First() ?? -1;
            if (change.RowId is null || index >= 0) {
                _pendingLists[list] = pending with {
                    ListSelectedIndex = index,
                    SelectionRevision = null
                };
            }
        }
        ControlListSelectionObserved?.Invoke(change);
    }

    /// <summary>
    /// Does nothing when the adapter disallows interaction. Search fields and colour pickers focus
    /// their inner part. Unfocusing clears top-level focus only if this control, or for picker
    /// views anything within it, holds focus, so focus elsewhere is kept.
    /// </summary>
    public void FocusControl(Guid pageId, Guid controlId, bool focus) {
        Dispatcher.UIThread.VerifyAccess();
        if (_disposed || !_controlAdapters.TryGetValue(pageId, out var controls) || !controls.TryGetValue(controlId, out var adapter)
            || !adapter.InteractionAllowed) return;
        if (focus) {
            if (adapter is MobileSearchFieldView search) search.FocusField();
            else if (adapter is MobileColourPickerView colour) colour.FocusSwatch();
            else adapter.View.Focus();
        } else if (adapter.View.IsFocused || adapter is MobileSearchFieldView { FieldIsFocused: true }
            || ((adapter is MobileDatePickerView or MobileTimePickerView or MobileColourPickerView) && adapter.View.IsKeyboardFocusWithin))
            TopLevel.GetTopLevel(adapter.View)?.FocusManager?.Focus(null);
    }

    /// <summary>
    /// Only one projection may run at a time; a second call fails at once. Complete runs at most
    /// once. On commit it departs the old top page, releases forms absent from the snapshot and
    /// stores the snapshot. _applying is cleared before the callback runs.
    /// </summary>
    public void Present(MobileNavigationSnapshot snapshot, MobileNavigationKind kind, Action<bool, Exception?> completed) {
        Dispatcher.UIThread.VerifyAccess();
        if (_disposed) { completed(false, null); return; }
        if (_applying) { completed(false, new InvalidOperationException("A native projection is already pending.")); return; }
        _applying = true;
        bool finished = false;
        void Complete(bool committed, Exception? error) {
            if (finished) return;
            finished = true;
            try {
                // Counts as committed only with no error and no disposal during the projection.
                committed &= !_disposed && error is null;
                if (committed) {
                    // Retained continuity survives detach, but its Avalonia controls
                    // must be released once the page certainly belongs to pop history.
                    if (_snapshot?.Stacks[_snapshot.SelectedIndex].Pages.LastOrDefault()?.InstanceId is { } oldPageId
                        && oldPageId != snapshot.Stacks[snapshot.SelectedIndex].Pages.LastOrDefault()?.InstanceId
                        && _continuity.TryGet(oldPageId, out var oldContinuity)) oldContinuity.Depart();
                    var retained = snapshot.Stacks.SelectMany(stack => stack.Pages).Select(page => page.InstanceId).ToHashSet();
                    // Copied to an array because ReleasePage removes entries from _forms.
                    foreach (var id in _forms.Keys.Where(id => !retained.Contains(id)).ToArray()) ReleasePage(id);
                    _snapshot = snapshot;
                }
            } catch (Exception error2) {
                committed = false;
                error = error2;
            } finally {
                _applying = false;
            }
            completed(committed, error);
        }
        // Tab taps on the guarded tab bar become TabSwitch requests instead of changing the
        // selection.
        void RequestTab(int index) => Request(MobileNavigationKind.TabSwitch, index, MobileNavigationRoute.TabPointer);

        try {
            // Chrome path: forms for every page are created first, and the chrome builds the
            // visuals itself. A completion counts as committed only if the same chrome is still
            // installed when it arrives.
            if (_chrome is not null) {
                foreach (var page in snapshot.Stacks.SelectMany(stack => stack.Pages))
                    GetOrCreateForm(page.InstanceId);
                Root = _chrome.Root;
                _container.Content = Root;
                var chrome = _chrome;
                chrome.Present(snapshot, _rehosting ? MobileNavigationKind.Initial : kind,
                    GetOrCreateForm, (committed, error) => Complete(committed && ReferenceEquals(chrome, _chrome), error));
                return;
            }
            // Own path: a form for every page. Stack hosts and tab hosts exist only when the
            // snapshot has navigation.
            foreach (var stack in snapshot.Stacks) {
                foreach (var page in stack.Pages) GetOrCreateForm(page.InstanceId);
                if (!snapshot.HasNavigation) continue;
                var initial = !_stacks.TryGetValue(stack.Id, out var host);
                if (initial) {
                    host = CreateStackHost();
                    _stacks.Add(stack.Id, host);
                    if (snapshot.HasTabs) {
                        var tabHost = new ContentPage { Content = host, Background = Brushes.Transparent };
                        // Each tab host handles the system back event directly, including events
                        // already marked handled.
                        tabHost.AddHandler(Page.PageNavigationSystemBackButtonPressedEvent, SystemBackPressed, RoutingStrategies.Direct, true);
                        _tabHosts.Add(stack.Id, tabHost);
                    }
                }
                if (snapshot.HasTabs) {
                    var tabHost = _tabHosts[stack.Id];
                    var prior = initial ? null : _snapshot?.Stacks.FirstOrDefault(prior => prior.Id == stack.Id);
                    tabHost.Header = stack.Header;
                    // The icon header template is rebuilt only for a new stack or a changed header
                    // or icon; a stack without an icon gets no template.
                    if (prior is null || prior.Header != stack.Header || !Equals(prior.Icon, stack.Icon))
                        tabHost.HeaderTemplate = stack.Icon is { } icon ? new FuncDataTemplate<object>((_, _) => new MobileTabHeader(stack.Header, icon, true), false) : null;
                }
            }
            if (snapshot.HasTabs) {
                // The tab bar is created once from the current stacks. Its template is applied at
                // once so that the inner tab control exists before Commit.
                if (_tabs is null) {
                    _tabs = new GuardedTabs(RequestTab) { Pages = snapshot.Stacks.Select(stack => (Page)_tabHosts[stack.Id]).ToArray() };
                    Root = _tabs;
                    _container.Content = Root;
                    _tabs.ApplyTemplate();
                }
                // Commit is the only way the selected tab changes; taps only raise requests.
                _tabs.Commit(snapshot.SelectedIndex);
            } else {
                // Without tabs, the first stack's host, or with no navigation the first page's
                // form, becomes the content of one reused root page.
                var content = snapshot.HasNavigation ? (Control)_stacks[snapshot.Stacks[0].Id] : _forms[snapshot.Stacks[0].Pages[0].InstanceId];
                if (_rootPage is null) {
                    _rootPage = new ContentPage { Background = Brushes.Transparent };
                    _rootPage.AddHandler(Page.PageNavigationSystemBackButtonPressedEvent, SystemBackPressed, RoutingStrategies.Direct, true);
                }
                if (!ReferenceEquals(_rootPage.Content, content)) _rootPage.Content = content;
                Root = _rootPage;
                _container.Content = Root;
            }
            if (snapshot.HasNavigation) {
                foreach (var stack in snapshot.Stacks)
                    ApplyStack(_stacks[stack.Id], stack, kind != MobileNavigationKind.Initial && !_rehosting);
            }
            Complete(true, null);
        } catch (Exception error) {
            // If Complete already ran, the exception came from the completion callback; it is
            // rethrown so the callback is not invoked twice.
            if (finished) throw;
            Complete(false, error);
        }
    }

    /// <summary>
    /// Brings a native stack in line with the snapshot. The root form, titles and the shared route
    /// prefix are kept, the rest is popped, and missing pages are pushed. Empty stacks and stacks
    /// being dragged are skipped.
    /// </summary>
    private void ApplyStack(CupertinoNavigationPage native, MobileStackSnapshot stack, bool animate = true) {
        if (_disposed || stack.Pages.Count == 0 || _activeDrags.Contains(native)) return;
        if (_templated.Add(native)) {
            native.ApplyTemplate();
            if (!native.GetVisualChildren().Any()) _templated.Remove(native);
        }
        for (var i = 0; i < stack.Pages.Count; i++)
            _forms[stack.Pages[i].InstanceId].Margin = new(0, NavigationBarHeight, 0, 0);
        var root = _forms[stack.Pages[0].InstanceId];
        if (!ReferenceEquals(native.RootContent, root)) { if (native.Stack.Count > 0) native.TryPopToRoot(); native.RootContent = root; }
        var title = stack.Pages[0].Header;
        if (!string.Equals(native.RootTitle, title, StringComparison.Ordinal)) native.RootTitle = title;
        for (var i = 0; i < native.Stack.Count && i + 1 < stack.Pages.Count; i++) {
            var header = stack.Pages[i + 1].Header;
            if (!string.Equals(native.Stack[i].Title, header, StringComparison.Ordinal)) native.UpdateEntryTitle(native.Stack[i].Route, header);
        }
        // Example: native routes [A, B, C] and snapshot pages [R, A, B, D] share the prefix A, B,
        // so the prefix is 2. C is popped and D is pushed starting from index 3.
        var prefix = native.Stack.Select(entry => entry.Route).Zip(stack.Pages.Skip(1).Select(Route)).TakeWhile(routes => string.Equals(routes.First, routes.Second, StringComparison.Ordinal)).Count();
        // A single-page snapshot pops straight to the root; otherwise entries beyond the prefix
        // are popped one at a time.
        if (stack.Pages.Count == 1 && native.Stack.Count > 0) native.TryPopToRoot(); else while (native.Stack.Count > prefix) native.TryPop();
        for (var i = prefix + 1; i < stack.Pages.Count; i++) { var page = stack.Pages[i]; native.TryPush(Route(page), page.Header, _forms[page.InstanceId], animate: animate); }
    }
    /// <summary>
    /// The "N" format is 32 hex digits without hyphens, and it ties each native entry to one page
    /// instance.
    /// </summary>
    private static string Route(MobilePageSnapshot page) => page.InstanceId.ToString("N");
    /// <summary>
    /// Every host cancels user navigation through NativeNavigating, reports back drags and handles
    /// Alt+Left.
    /// </summary>
    private CupertinoNavigationPage CreateStackHost() {
        var native = new CupertinoNavigationPage { Classes = { "embedded" }, IsLargeTitleEnabled = false };
        native.Navigating += NativeNavigating;
        native.BackDragChanged += (stage, fraction) => BackDragChanged(native, stage, fraction);
        native.AddHandler(InputElement.KeyDownEvent, NativeKeyDown, RoutingStrategies.Bubble);
        return native;
    }
    private void NativeNavigating(object? sender, CupertinoNavigatingEventArgs e) {
        // Outside a projection, every native navigation is cancelled; only the back button becomes
        // a Pop request. A provisional back gesture still in progress moves to commit first.
        if (_applying || _disposed) return; e.Cancel = true;
        if (e.Kind != CupertinoNavigationKind.BackButton) return;
        if (BackGesture.LiveToken == _backToken && BackGesture.Phase == MobileBackPhase.Provisional) BackGesture.BeginCommit(_backToken);
        Request(MobileNavigationKind.Pop, 0, MobileNavigationRoute.AppBar);
    }
    private void NativeKeyDown(object? sender, KeyEventArgs e) {
        if (_disposed || _applying || sender is not CupertinoNavigationPage native) return;
        // Only Alt+Left on a host that can go back is handled; the pop goes through the host's own
        // navigation.
        if (e.Key != Key.Left || !e.KeyModifiers.HasFlag(KeyModifiers.Alt) || !native.CanGoBack) return;
        e.Handled = true; native.TryPop();
    }
    /// <summary>
    /// Began records the drag, starts a new gesture token and reports progress 0. Changed reports
    /// the fraction. Ended cancels a gesture that is still provisional, then re-applies the
    /// committed snapshot to this host.
    /// </summary>
    private void BackDragChanged(CupertinoNavigationPage native, CupertinoBackDragStage stage, double fraction) {
        if (_disposed) return;
        switch (stage) {
            case CupertinoBackDragStage.Began:
                _activeDrags.Add(native); _backToken = BackGesture.Begin(); BackGesture.Progress(_backToken, 0); break;
            case CupertinoBackDragStage.Changed: BackGesture.Progress(_backToken, fraction); break;
            case CupertinoBackDragStage.Ended:
                _activeDrags.Remove(native);
                if (BackGesture.LiveToken == _backToken && BackGesture.Phase == MobileBackPhase.Provisional)
                    BackGesture.Cancel(_backToken);
                // Restore the committed native page shell once the drag ends.
                if (_snapshot is { HasNavigation: true }) {
                    // Set so that the native navigations caused by re-applying the stack pass
                    // through NativeNavigating instead of being cancelled.
                    _applying = true;
                    try {
                        foreach (var stack in _snapshot.Stacks)
                            if (_stacks.TryGetValue(stack.Id, out var host) && ReferenceEquals(host, native)) ApplyStack(native, stack);
                    } finally { _applying = false; }
                }
                break;
        }
    }
    /// <summary>
    /// Skipped while a TextBox has focus. Otherwise the guest handler wins, then a chrome pop when
    /// the selected stack has more than one page, then a pop on the selected native host.
    /// </summary>
    private void SystemBackPressed(object? sender, RoutedEventArgs e) {
        if (_disposed || _applying) return;
        if (TopLevel.GetTopLevel(_container)?.FocusManager?.GetFocusedElement() is TextBox) return;
        if (SystemBackRequested is { } guestBackRequested) {
            e.Handled = true;
            guestBackRequested();
        } else if (_chrome is not null && _snapshot?.Stacks[_snapshot.SelectedIndex].Pages.Count > 1) {
            e.Handled = true;
            Request(MobileNavigationKind.Pop, 0, MobileNavigationRoute.SystemBack);
        } else if (SelectedHost() is { CanGoBack: true } host) {
            e.Handled = true;
            host.TryPop();
        }
    }
    private CupertinoNavigationPage? SelectedHost() => _snapshot is not null && _stacks.TryGetValue(_snapshot.Stacks[_snapshot.SelectedIndex].Id, out var host) ? host : null;

    /// <summary>
    /// Fire-and-forget request; failures are shown through ShowFailure. A back gesture waiting for
    /// commit is resolved as crossed or cancelled according to the result.
    /// </summary>
    private async void Request(MobileNavigationKind kind, int index, MobileNavigationRoute route) {
        if (_disposed || _applying || NavigationRequested is null || _snapshot is null) return;
        try {
            var committed = await RequestChromeAsync(kind, index, route);
            if (BackGesture.LiveToken == _backToken && BackGesture.Phase == MobileBackPhase.CommitPending)
                BackGesture.Resolve(_backToken, committed ? MobileBackOutcome.CrossedNavigation : MobileBackOutcome.Cancelled);
        } catch (Exception error) { ShowFailure(error.Message); }
    }

    /// <summary>
    /// Alt+Left in chrome mode, handled only when the selected stack has more than one page. It is
    /// also attached to every form.
    /// </summary>
    private void ChromeKeyDown(object? sender, KeyEventArgs e) {
        if (_chrome is null || e.Handled || e.Key != Key.Left) return;
        if (!e.KeyModifiers.HasFlag(KeyModifiers.Alt)) return;
        if (_snapshot is not { } snapshot || snapshot.Stacks[snapshot.SelectedIndex].Pages.Count <= 1) return;
        e.Handled = true;
        Request(MobileNavigationKind.Pop, 0, MobileNavigationRoute.AppBar);
    }

    private async Task<bool> RequestChromeAsync(MobileNavigationKind kind, int index, MobileNavigationRoute route) {
        // Also refused while interaction is disabled through the container's hit testing.
        if (_disposed || _applying || NavigationRequested is null || _snapshot is null || !_container.IsHitTestVisible) return false;
        var stack = _snapshot.Stacks[_snapshot.SelectedIndex];
        // Example: a Pop with one page, or a TabSwitch with index 3 on three stacks, returns false
        // without calling out.
        if (kind == MobileNavigationKind.Pop && stack.Pages.Count <= 1
            || kind == MobileNavigationKind.TabSwitch && (index < 0 || index >= _snapshot.Stacks.Count))
            return false;
        var page = stack.Pages[^1];
        // The request carries the session token and the top page's instance and generation.
        try { return await NavigationRequested(new(_token!, page.InstanceId, page.Generation, kind, index, route)); }
        catch (Exception error) { ShowFailure(error.Message); return false; }
    }

    /// <summary>
    /// Tears down the old chrome and every native stack host, resets form margins, installs the new
    /// chrome and re-presents the last snapshot as a rehost. After disposal, the incoming chrome is
    /// disposed at once.
    /// </summary>
    public void SetNavigationChrome(IMobileNavigationChrome? chrome) {
        Dispatcher.UIThread.VerifyAccess();
        if (_disposed) { chrome?.Dispose(); return; }
        if (_chrome is not null) {
            _chrome.Root.RemoveHandler(Page.PageNavigationSystemBackButtonPressedEvent, SystemBackPressed);
            _chrome.Root.RemoveHandler(InputElement.KeyDownEvent, ChromeKeyDown);
            _chrome.Dispose();
        }
        _container.Content = null;
        // Hosts are emptied and unhooked so that their forms can be parented again by the chrome
        // or by new hosts.
        foreach (var host in _stacks.Values) { host.Navigating -= NativeNavigating; host.TryPopToRoot(); host.RootContent = null; }
        _stacks.Clear(); _tabHosts.Clear(); _templated.Clear(); _activeDrags.Clear();
        if (_rootPage is not null) _rootPage.Content = null;
        _tabs = null;
        _rootPage = null;
        foreach (var form in _forms.Values) form.Margin = default;
        _chrome = chrome;
        if (chrome is not null) {
            chrome.Request = RequestChromeAsync;
            chrome.Root.AddHandler(Page.PageNavigationSystemBackButtonPressedEvent, SystemBackPressed, RoutingStrategies.Direct, true);
            chrome.Root.AddHandler(InputElement.KeyDownEvent, ChromeKeyDown, RoutingStrategies.Bubble);
            chrome.SetInteraction(_container.IsHitTestVisible);
        }
        if (_snapshot is { } existing) {
            _rehosting = true;
            // Runs synchronously inside the _rehosting window; a failed re-present with an error
            // is shown as a failure.
            try { Present(existing, MobileNavigationKind.Replace, (ok, error) => { if (!ok && error is not null) ShowFailure(error.Message); }); }
            finally { _rehosting = false; }
        }
        EnvironmentRefreshRequested?.Invoke();
    }

    internal void SetPreviewNavigationPlacement(MobileNavigationBarPlacement placement)
        => SetPreviewNavigationPlacement(placement, false, false);

    /// <summary>
    /// Does nothing when placement, display and orientation are unchanged; None removes the chrome.
    /// </summary>
    internal void SetPreviewNavigationPlacement(MobileNavigationBarPlacement placement,
        bool outerDisplay, bool landscape) {
        if (_previewPlacement == placement && _previewOuterDisplay == outerDisplay
            && _previewLandscape == landscape) return;
        _previewPlacement = placement;
        _previewOuterDisplay = outerDisplay;
        _previewLandscape = landscape;
        SetNavigationChrome(placement == MobileNavigationBarPlacement.None
            ? null : new MobilePreviewNavigationChrome(placement, outerDisplay, landscape));
    }

    private void DismissPopupMenus() {
        foreach (var menu in _controlAdapters.Values.SelectMany(adapters => adapters.Values).OfType<MobilePopupMenuView>())
            menu.Dismiss();
    }

    /// <summary>
    /// Closes popup menus, clears focus on every top level that holds a form, cancels input as
    /// Disposal and resets the back gesture.
    /// </summary>
    public void CancelContactsAndComposition() {
        Dispatcher.UIThread.VerifyAccess();
        DismissPopupMenus();
        foreach (var top in _forms.Values.Select(TopLevel.GetTopLevel).Distinct()) top?.FocusManager?.Focus(null);
        InputRouter.Cancel(MobileInputCancellationReason.Disposal);
        BackGesture.Reset();
    }
    /// <summary>
    /// Returns the existing form for a page, or creates one, wires its events to the callback
    /// properties, which are read when each event fires, and attaches input.
    /// </summary>
    private MobileFormContentHost GetOrCreateForm(Guid pageId) {
        if (_forms.TryGetValue(pageId, out var existing)) return existing;
        var form = new MobileFormContentHost { FlowDirection = FlowDirection.LeftToRight };
        form.EffectiveViewportChanged += (_, _) => EnvironmentRefreshRequested?.Invoke();
        form.LayoutUpdated += (_, _) => EnvironmentRefreshRequested?.Invoke();
        form.AddHandler(InputElement.KeyDownEvent, ChromeKeyDown, RoutingStrategies.Bubble);
        var captured = pageId;
        form.ControlActivationRequested += activation => ControlActivationAdmitted?.Invoke(activation);
        form.ControlKeyObserved += change => ControlKeyAdmitted?.Invoke(change);
        form.ControlFocusChanged += change => ControlFocusObserved?.Invoke(change);
        form.TextFieldTextObserved += change => ControlTextObserved?.Invoke(change);
        // With no handler, a return action reports Stale.
        form.TextFieldReturnRequested += request => ControlReturnAdmitted?.Invoke(request) ?? MobileEnqueueStatus.Stale;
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
        _forms.Add(captured, form);
        // Attached after registration. The page token is looked up through PageToken each time it
        // is needed.
        form.AttachInput(InputRouter, captured, () => PageToken?.Invoke(captured));
        return form;
    }
    /// <summary>
    /// Detaches input, drops queued list states, disposes canvases and owned resources, removes the
    /// form, and by default releases the page's continuity.
    /// </summary>
    private void ReleasePage(Guid id, bool discardContinuity = true) {
        if (_forms.TryGetValue(id, out var form)) form.DetachInput();
        // Release every page-owned control with the host.
        if (_controlAdapters.Remove(id, out var removed)) {
            foreach (var list in removed.Values.OfType<MobileListBoxView>()) _pendingLists.Remove(list);
            foreach (var canvas in removed.Values.OfType<MobileCanvasView>()) canvas.Dispose();
        }
        if (_resources.Remove(id, out var resources)) foreach (var resource in resources) resource.Dispose();
        // Counts only pages that still had a form.
        if (_forms.Remove(id)) ReleasedPages++;
        if (discardContinuity) _continuity.Release(id);
    }
    /// <summary>
    /// Cancels the picker, flushes pending message completions, disposes the chrome, rebinds
    /// continuity and releases every page, then drops all callbacks and host references.
    /// </summary>
    public void Dispose() {
        Dispatcher.UIThread.VerifyAccess();
        if (_disposed) return;
        _disposed = true;
        _importPickerLifetime?.Cancel();
        _pendingLists.Clear();
        lock (_messageGate) {
            // Copied first because each finish removes itself; the lock is re-entrant on the same
            // thread, so finish can take it again here.
            foreach (var finish in _pendingMessageCompletions.ToArray()) finish();
            _pendingMessageCompletions.Clear();
        }
        if (_chrome is not null) {
            _chrome.Root.RemoveHandler(Page.PageNavigationSystemBackButtonPressedEvent, SystemBackPressed);
            _chrome.Root.RemoveHandler(InputElement.KeyDownEvent, ChromeKeyDown);
            _chrome.Dispose();
            _chrome = null;
        }
        // Rebind retained continuity before releasing its native controls so the
        // retained value can rebuild safely.
        foreach (var id in _forms.Keys.ToArray()) {
            if (_continuity.TryGet(id, out var continuity)) continuity.Rebind();
            ReleasePage(id, discardContinuity: false);
        }
        // Cleared only for a registry this instance created.
        if (_ownsContinuity) _continuity.Clear();
        InputRouter.DisposeAll();
        BackGesture.Reset();
        NavigationRequested = null;
        GestureAdmitted = null;
        PageToken = null;
        SystemBackRequested = null;
        ControlActivationAdmitted = null;
        ControlKeyAdmitted = null;
        ControlFocusObserved = null;
        ControlTextObserved = null;
        ControlReturnAdmitted = null;
        ControlSearchClearedAdmitted = null;
        ControlCheckedObserved = null;
        ControlExpandedObserved = null;
        ControlSliderValueObserved = null;
        ControlTimeObserved = null;
        ControlDateObserved = null;
        ControlColourObserved = null;
        ControlListSelectionObserved = null;
        ControlListRowPressedAdmitted = null;
        ControlListRowActionAdmitted = null;
        ControlTreeSelectionObserved = null;
        ControlTreeExpansionObserved = null;
        ControlTreeNodePressedAdmitted = null;
        _stacks.Clear();
        _tabHosts.Clear();
        _templated.Clear(); _activeDrags.Clear();
        _tabs = null;
        _rootPage = null;
        Root = null;
        _container.Content = null;
    }
    /// <summary>
    /// One-shot wrapper: Run invokes the action at most once, and Dispose clears it before it runs.
    /// </summary>
    private sealed class ScrollAnimationFrame(Action action) : IDisposable {
        private Action? _action = action;
        public void Run() {
            var action = _action;
            _action = null;
            action?.Invoke();
        }
        public void Dispose() => _action = null;
    }
    private sealed class GuardedTabs : TabbedPage {
        // Tab changes made by the user are routed as requests; only a commit
        // from the runtime changes the selected page.
        private readonly Action<int> _request;
        private GuardedTabControl? _control;
        private bool _commit;

        public GuardedTabs(Action<int> request) {
            _request = request;
            TabPlacement = TabPlacement.Bottom;
            // The template builds the guarded tab control, registers it as PART_TabControl and
            // gives it the tabbed page themes when these are found.
            Template = new FuncControlTemplate<GuardedTabs>((_, scope) => {
                _control = new(index => _request(index));
                scope.Register("PART_TabControl", _control);
                if (this.TryFindResource("TabbedPageTabControlTheme", ActualThemeVariant, out var theme))
                    _control.Theme = (ControlTheme)theme!;
                if (this.TryFindResource("TabbedPageTabItemTheme", ActualThemeVariant, out var itemTheme))
                    _control.ItemContainerTheme = (ControlTheme)itemTheme!;
                return _control;
            });
        }
        /// <summary>
        /// _commit lets the base apply the index; it is reset even if the commit throws.
        /// </summary>
        public void Commit(int index) { _commit = true; try { _control?.Commit(index); ApplySelectedIndex(index); } finally { _commit = false; } }
        protected override void OnApplyTemplate(global::Avalonia.Controls.Primitives.TemplateAppliedEventArgs e) {
            // The committed index is read before the base applies the template and is pushed into
            // the new tab control afterwards.
            var committed = SelectedIndex;
            base.OnApplyTemplate(e);
            if (committed >= 0) _control?.Commit(committed);
        }
        /// <summary>
        /// Outside a commit, and once the control exists, a changed index becomes a request; the
        /// current index is ignored.
        /// </summary>
        protected override void ApplySelectedIndex(int index) { if (_commit || _control is null) base.ApplySelectedIndex(index); else if (index != SelectedIndex) _request(index); }
        protected override Type StyleKeyOverride => typeof(TabbedPage);
    }
    private sealed class GuardedTabControl : TabControl {
        private readonly MobileTabSelection _selection;
        /// <summary>
        /// The selection model receives the request callback, so user selection goes through it.
        /// </summary>
        public GuardedTabControl(Action<int> request) { _selection = new(request); Selection = _selection; }
        protected override void PrepareContainerForItemOverride(Control container, object? item, int index) {
            base.PrepareContainerForItemOverride(container, item, index);
            if (container is TabItem tab && item is Page page) {
                // The guarded selection model retains one page host; the tab strip
                // still needs to mirror the guest title outside the presenter.
                tab.Bind(HeaderedContentControl.HeaderProperty, page.GetObservable(Page.HeaderProperty));
                tab.Bind(HeaderedContentControl.HeaderTemplateProperty, page.GetObservable(Page.HeaderTemplateProperty));
                // The automation name follows the page Header through a compiled binding.
                tab.Bind(AutomationProperties.NameProperty, CompiledBinding.Create<Page, object?>(value => value.Header, page));
            }
        }
        public void Commit(int index) => _selection.Commit(index);
        protected override Type StyleKeyOverride => typeof(TabControl);
    }
}
