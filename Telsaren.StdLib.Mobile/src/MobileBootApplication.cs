/*
 * Hosts a mobile app image inside an Avalonia application and keeps its presentation attached to a
 * window or single view. At framework start it asks the host factory for services. When a manifest
 * sits in the resources, it builds a presentation session, checkpoints keyed by the image's
 * SHA-256 and an execution session, and starts execution once a visible surface is first observed.
 * Without a manifest it runs the image once on the thread pool and shows the outcome as text. The
 * static hooks must be set before startup. The public members run on the UI thread and let callers
 * detach, reattach or close the presentation and query per-page layout data.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using Cupertino.Controls;
using Telsaren.Mobile.Layout;
using Telsaren.VM.Hosting;

namespace Telsaren.StdLib.Mobile;

public sealed class MobileBootApplication : Application
{
    /// <summary>
    /// Dereferenced with the null-forgiving operator at framework start, so it must be assigned
    /// before Avalonia finishes initialising, or startup throws.
    /// </summary>
    public static Func<IMobileHostServices>? CreateHost { get; set; }
    internal static string DesktopWindowTitle { get; set; } = "Telsaren Mobile";
    /// <summary>
    /// Raised by both boot paths: by StartExecution with the image fingerprint, and by the fallback
    /// path with an empty hash after it posts back to the UI thread.
    /// </summary>
    public static Action<MobileBootResult>? BootCompleted { get; set; }
    /// <summary>
    /// Awaited after the first visible surface and before the image starts, so a caller can adjust
    /// the session while nothing has run yet.
    /// </summary>
    internal static Func<MobileExecutionSession, Task>? PrepareExecutionBeforeStart { get; set; }
    /// <summary>
    /// Runs right after the desktop main window is built, before the default geometry provider and
    /// the window event handlers are installed.
    /// </summary>
    internal static Action<MobileBootApplication, Window>? ConfigurePreviewWindow { get; set; }
    /// <summary>
    /// When set, window visibility goes to this lifecycle instead of straight to
    /// ObserveEffectiveVisibility.
    /// </summary>
    internal MobilePreviewLifecycle? PreviewLifecycle { get; set; }
    /// <summary>
    /// Used as the capture root in place of the form's own top level, so preview coordinates can be
    /// measured against an inner visual.
    /// </summary>
    internal Visual? PreviewGeometryRoot { get; set; }
    public static Func<IMobileNavigationChrome>? CreateNavigationChrome { get; set; }
    /// <summary>
    /// Keeps the scenario so later form presentations get it, and forwards it to the current one if
    /// any. Outer display is set only for one specific device preset id. Landscape needs width
    /// strictly greater than height, so a 390x844 viewport is portrait, 844x390 is landscape, and a
    /// square one counts as portrait.
    /// </summary>
    internal void SetPreviewNavigationScenario(MobilePreviewScenario scenario)
    {
        _previewNavigationPlacement = scenario.NavigationBarPlacement;
        _previewOuterDisplay = scenario.DevicePresetId == "iphone-duo";
        _previewLandscape = scenario.Environment.Viewport.Width > scenario.Environment.Viewport.Height;
        _formPresentation?.SetPreviewNavigationPlacement(_previewNavigationPlacement, _previewOuterDisplay, _previewLandscape);
    }
    /// <summary>
    /// Read by the parameterless environment capture and by CaptureFormWindowFrame. When it is
    /// null, the first returns an empty map and the second returns the unshifted local frame.
    /// </summary>
    public static Func<MobileWindowGeometry>? NativeGeometryProvider { get; set; }
    /// <summary>
    /// Invoked only for the execution built at framework start. Sessions rebuilt by
    /// TerminateAndRecreateAsync do not raise it.
    /// </summary>
    internal static Action<MobileBootApplication, MobileExecutionSession>? ExecutionCreatedForQualification { get; set; }
    /// <summary>
    /// Checked after the first execution is ready, and triggers one stop-and-rebuild cycle.
    /// </summary>
    internal static bool TerminateRecreateRequested { get; set; }
    /// <summary>
    /// Starts with a null construction so the fallback path, and a failed manifest load, still have
    /// a session to attach a presentation to.
    /// </summary>
    private MobilePresentationSession _session = new(null);
    private MobileExecutionSession? _execution;
    private MobileCheckpointService? _checkpoints;
    /// <summary>
    /// Lower-case hex of the SHA-256 of the image bytes. It scopes stored checkpoints and is
    /// reported in BootCompleted. It is set only on the manifest path.
    /// </summary>
    private string? _imageFingerprint;
    /// <summary>
    /// The latest visibility, starting as neither visible nor active. It is replayed into each new
    /// execution session so that session starts from the window's real state.
    /// </summary>
    private MobileVisibility _visibility = new(false, false);
    /// <summary>
    /// Completed the first time a visible state arrives, which gates StartExecution. Later
    /// TrySetResult calls do nothing. Asynchronous continuations keep the image start from running
    /// inline inside the visibility handler.
    /// </summary>
    private readonly TaskCompletionSource _initialSurface = new(TaskCreationOptions.RunContinuationsAsynchronously);
    /// <summary>
    /// Null after a detach or close. ReattachPresentation treats null as "detached".
    /// </summary>
    private ContentControl? _surface;
    private MobileAvaloniaPresentation? _formPresentation;
    private MobileNavigationBarPlacement _previewNavigationPlacement;
    private bool _previewOuterDisplay;
    private bool _previewLandscape;
    /// <summary>
    /// Replaced only by non-empty captures and reset to empty on detach or close, so readers see
    /// the last non-empty layout set.
    /// </summary>
    public IReadOnlyDictionary<Guid, MobileLayoutEnvironment> CurrentFormEnvironments { get; private set; } =
        new Dictionary<Guid, MobileLayoutEnvironment>();

    /// <summary>
    /// Avalonia runs this before OnFrameworkInitializationCompleted, so themes and the fluent
    /// profile are in place before any window or view is created.
    /// </summary>
    public override void Initialize()
    {
        GlassSurface.UseBlurredFallbackInLight = true;
        MobilePresentationThemes.Install(Styles);
        MobileFluentProfile.Install(this);
    }
    public override void OnFrameworkInitializationCompleted()
    {
        // Theme changes reach the execution session. With no execution, the null-conditional call
        // does nothing.
        ActualThemeVariantChanged += (_, _) => UpdateExecutionAppearance();
        var host = CreateHost!();
        // Whether this manifest exists picks the path: execution session with checkpoints, or the
        // one-shot fallback boot.
        var manifestPath = Path.Combine(host.Paths.Resources, "mobile-manifest.json");
        if (File.Exists(manifestPath))
        {
            // Any failure while building the manifest, fingerprint, checkpoints or execution
            // resets all three fields, which drops the app onto the fallback boot below.
            try
            {
                var construction = MobileManifestJson.Deserialize(File.ReadAllBytes(manifestPath));
                _session = new MobilePresentationSession(construction);
                var bytes = File.ReadAllBytes(Path.Combine(host.Paths.Resources, "app.objoc"));
                _imageFingerprint = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(bytes)).ToLowerInvariant();
                _checkpoints = new MobileCheckpointService(host.Checkpoints, "session", _imageFingerprint);
                _execution = new MobileExecutionSession(_session.Construction, host, _session, _checkpoints.Load());
                _execution.EnableCheckpoints(_checkpoints!);
                // A stored checkpoint that cannot be restored is reported; the app starts fresh.
                if (_checkpoints.LastDiagnostic is { } note && note != "no checkpoint record") host.WriteOutput("mob.runtime.checkpoint: " + note + Environment.NewLine, true);
            }
            catch (Exception) { _session = new MobilePresentationSession(null); _execution = null; _checkpoints = null; }
            // The new session first sees the initial not-visible state, then the qualification
            // hook gets the instance and the session.
            if (_execution is not null)
            {
                _execution.Observe(_visibility);
                ExecutionCreatedForQualification?.Invoke(this, _execution);
            }
        }
        var surface = CreateBootSurface(out var report);
        _surface = surface;
        // A form presentation needs a live execution; otherwise a plain boot presentation wraps
        // the surface. The returned token is kept for the fallback's post-back.
        _formPresentation = _execution is null ? null : CreateFormPresentation();
        var token = _session.Attach((IMobilePresentation?)_formPresentation ?? new BootPresentation(surface));
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.MainWindow = new Window { Title = DesktopWindowTitle, Width = 390, Height = 760, Content = surface };
            ConfigurePreviewWindow?.Invoke(this, desktop.MainWindow);
            // The default provider is installed only if none was set by the caller or
            // ConfigurePreviewWindow. It reads the window's bounds and render scaling each time it
            // is invoked.
            NativeGeometryProvider ??= () => new MobileWindowGeometry(
                new MobileLayoutSize(desktop.MainWindow.Bounds.Width, desktop.MainWindow.Bounds.Height), 0, 0, 0, 0,
                MobileLayoutDirection.LeftToRight, "preview", desktop.MainWindow.RenderScaling, MobileKeyboardState.None,
                Array.Empty<MobileLayoutRect>(), MobileInteractionMetrics.IosBaseline);
            desktop.MainWindow.Activated += (_, _) => ObserveVisibility(new MobileVisibility(true, true));
            // Deactivation keeps visibility tied to IsVisible but always clears the active flag.
            desktop.MainWindow.Deactivated += (_, _) => ObserveVisibility(new MobileVisibility(desktop.MainWindow.IsVisible, false));
            desktop.MainWindow.PropertyChanged += (_, args) =>
            {
                // Minimising makes the app neither visible nor active. Otherwise it is visible and
                // active only while the window is active.
                if (args.Property == Window.WindowStateProperty) ObserveVisibility(new MobileVisibility(desktop.MainWindow.WindowState != WindowState.Minimized, desktop.MainWindow.IsActive && desktop.MainWindow.WindowState != WindowState.Minimized));
            };
            // Closing the desktop window tears down the session through the same path callers use.
            desktop.MainWindow.Closed += (_, _) => CloseSession();
        }
        else if (ApplicationLifetime is ISingleViewApplicationLifetime single) single.MainView = surface;
        else throw new InvalidOperationException("A Mobile presentation lifetime is required.");
        base.OnFrameworkInitializationCompleted();
        // StartExecution is fire-and-forget and reports its own outcome, so the return skips the
        // fallback boot.
        if (_execution is not null) { UpdateExecutionAppearance(); StartExecution(host); return; }
        // The fallback runs the image off the UI thread. Any exception becomes a failed result
        // with code 1, an empty hash and the exception message.
        Task.Run(() =>
        {
            MobileBootResult result;
            try
            {
                result = MobileBoot.Execute(File.ReadAllBytes(Path.Combine(host.Paths.Resources, "app.objoc")), host);
            }
            catch (Exception e) { result = new MobileBootResult("", false, 1, e.Message); }
            // Goes back to the UI thread first, then through the session with the attach token,
            // before touching the surface text.
            Dispatcher.UIThread.Post(() => _session.Post(token, _ =>
            {
                // The report callback swaps the surface content for a text block, for success and
                // failure alike.
                report(result.Succeeded ? "Telsaren image completed" : "Telsaren could not start: " + result.Error);
                BootCompleted?.Invoke(result);
            }));
        });
    }
    private void UpdateExecutionAppearance() => _execution?.ObserveAppearance(ActualThemeVariant == Avalonia.Styling.ThemeVariant.Dark);
    /// <summary>
    /// Exceptions inside the try become a failed BootCompleted. Because the image is read before
    /// the visibility wait, a missing file is reported without waiting for the surface to appear.
    /// Success is reported only after the session signals Ready.
    /// </summary>
    private async void StartExecution(IMobileHostServices host)
    {
        var hash = _imageFingerprint ?? "";
        try
        {
            var image = File.ReadAllBytes(Path.Combine(host.Paths.Resources, "app.objoc"));
            await _initialSurface.Task;
            if (PrepareExecutionBeforeStart is not null) await PrepareExecutionBeforeStart(_execution!);
            _execution!.Start(image);
            await _execution.Ready;
            BootCompleted?.Invoke(new MobileBootResult(hash, true, 0, null));
            if (TerminateRecreateRequested) await TerminateAndRecreateAsync(host);
        }
        catch (Exception error) { BootCompleted?.Invoke(new MobileBootResult(hash, false, 1, error.Message)); }
    }
    /// <summary>
    /// Writes fixed console markers around the cycle. Any failure is written to standard error and
    /// not reported through BootCompleted.
    /// </summary>
    private async Task TerminateAndRecreateAsync(IMobileHostServices host)
    {
        Console.WriteLine("MOBILE-PREVIEW-TERMINATE");
        try
        {
            // The checkpoint flush waits until the stopped execution has completed, and the old
            // session is disposed before the manifest is read again.
            _execution!.Stop(); await _execution.Completion; await _checkpoints!.FlushAsync(); _session.Dispose();
            var manifest = MobileManifestJson.Deserialize(File.ReadAllBytes(Path.Combine(host.Paths.Resources, "mobile-manifest.json")));
            _session = new MobilePresentationSession(manifest);
            // A null load means nothing could be restored, so the new session starts fresh and the
            // marker prints restored=False.
            var reconstruction = _checkpoints!.Load();
            _execution = new MobileExecutionSession(_session.Construction, host, _session, reconstruction);
            _execution.EnableCheckpoints(_checkpoints); _execution.Observe(_visibility);
            // The new presentation binds to the existing surface field, so a presentation detached
            // at this moment leads to the null-forgiven surface being used.
            _formPresentation = CreateFormPresentation();
            _session.Attach(_formPresentation);
            var image = File.ReadAllBytes(Path.Combine(host.Paths.Resources, "app.objoc"));
            UpdateExecutionAppearance();
            _execution.Start(image);
            await _execution.Ready;
            Console.WriteLine("MOBILE-PREVIEW-RECREATED restored=" + (reconstruction is not null));
        }
        catch (Exception error) { Console.Error.WriteLine("MOBILE-PREVIEW-RECREATE-FAILED " + error.Message); }
    }
    /// <summary>
    /// Needs a live execution and a non-null surface. It routes each presentation event to the
    /// matching execution method, mostly by unpacking the change record into positional arguments,
    /// and sends environment refreshes to RefreshFormEnvironments.
    /// </summary>
    private MobileAvaloniaPresentation CreateFormPresentation()
    {
        var execution = _execution!;
        var presentation = new MobileAvaloniaPresentation(_surface!, _session.Continuity)
        {
            EnvironmentRefreshRequested = RefreshFormEnvironments,
            NavigationRequested = execution.RequestNavigation,
            ToolbarActionAdmitted = execution.AdmitToolbarAction,
            PageRefreshAdmitted = execution.AdmitPageRefresh,
            MarkdownLinkAdmitted = execution.ObserveMarkdownLink,
            GestureAdmitted = execution.AdmitGesture,
            PageToken = execution.PageInputToken,
            SystemBackRequested = execution.RequestSystemBack,
            ControlActivationAdmitted = activation => execution.AdmitControlActivation(activation),
            ControlKeyAdmitted = change => execution.AdmitControlKey(change.PageId, change.ControlId, change.KeyName, change.IsDown),
            ControlFocusObserved = change => execution.ObserveControlFocus(change.PageId, change.ControlId, change.Focused, change.Text),
            ControlTextObserved = change => execution.ObserveControlText(change.PageId, change.ControlId, change.Text, change.EchoRevision),
            ControlReturnAdmitted = request => execution.ObserveControlReturn(request.PageId, request.ControlId, request.Text, request.Source, request.ClearOnReturn),
            ControlSearchClearedAdmitted = clear => execution.ObserveControlSearchCleared(clear.PageId, clear.ControlId),
            ControlCheckedObserved = change => execution.ObserveControlChecked(change.PageId, change.ControlId, change.IsChecked, change.EchoRevision),
            ControlExpandedObserved = change => execution.ObserveControlExpanded(change.PageId, change.ControlId, change.IsExpanded, change.EchoRevision),
            ControlSliderValueObserved = change => execution.ObserveControlSliderValue(change.PageId, change.ControlId, change.Value, change.Kind),
            ControlTimeObserved = change => execution.ObserveControlTime(change.PageId, change.ControlId, change.Time, change.EchoRevision),
            ControlDateObserved = change => execution.ObserveControlDate(change.PageId, change.ControlId, change.Date, change.EchoRevision),
            ControlColourObserved = change => execution.ObserveControlColour(change.PageId, change.ControlId, change.Colour, change.EchoRevision),
            ControlListSelectionObserved = change => execution.ObserveControlRowSelection(change.PageId, change.ControlId, change.RowId, change.EchoRevision, change.SelectedIndex),
            ControlListRowPressedAdmitted = press => execution.ObserveControlRowPressed(press.PageId, press.ControlId, press.RowId),
            ControlListRowActionAdmitted = action => execution.ObserveControlRowAction(action.PageId, action.ControlId, action.RowId, action.Action, action.ActionId),
            ControlTreeSelectionObserved = change => execution.ObserveControlTreeSelection(change.PageId, change.ControlId, change.NodeId, change.EchoRevision),
            ControlTreeExpansionObserved = change => execution.ObserveControlTreeExpansion(change.PageId, change.ControlId, change.NodeId, change.IsExpanded),
            ControlTreeNodePressedAdmitted = press => execution.ObserveControlTreeNodePressed(press.PageId, press.ControlId, press.NodeId),
            ControlCanvasGeometryObserved = execution.ObserveCanvasGeometry,
        };
        // A navigation chrome factory takes precedence. The stored preview placement is applied
        // only without one.
        if (CreateNavigationChrome is not null) presentation.SetNavigationChrome(CreateNavigationChrome());
        else presentation.SetPreviewNavigationPlacement(_previewNavigationPlacement, _previewOuterDisplay, _previewLandscape);
        return presentation;
    }

    /// <summary>
    /// Throws off the UI thread. A preview lifecycle, when present, takes raw window visibility
    /// instead of it being applied directly.
    /// </summary>
    public void ObserveVisibility(MobileVisibility visibility)
    {
        Dispatcher.UIThread.VerifyAccess();
        if (PreviewLifecycle is not null) PreviewLifecycle.ObserveWindow(visibility);
        else ObserveEffectiveVisibility(visibility);
    }
    internal void ObserveEffectiveVisibility(MobileVisibility visibility)
    {
        Dispatcher.UIThread.VerifyAccess();
        _visibility = visibility;
        _execution?.Observe(visibility);
        // Only a visible state releases the startup gate. Active-only changes are irrelevant to
        // it.
        if (visibility.Visible) _initialSurface.TrySetResult();
    }
    /// <summary>
    /// The execution keeps running without a surface. Only a single-view MainView is cleared;
    /// desktop window content is left as it is, and the execution is told afterwards.
    /// </summary>
    public void DetachPresentation()
    {
        Dispatcher.UIThread.VerifyAccess();
        _session.Detach();
        _formPresentation = null;
        CurrentFormEnvironments = new Dictionary<Guid, MobileLayoutEnvironment>();
        _surface = null;
        if (ApplicationLifetime is ISingleViewApplicationLifetime single) single.MainView = null;
        _execution?.PresentationChanged();
    }
    public void ReattachPresentation()
    {
        Dispatcher.UIThread.VerifyAccess();
        // The property pattern is true when there is no execution or its completion has finished,
        // so reattaching only happens while detached and the execution still runs.
        if (_surface is not null || _execution is not { Completion.IsCompleted: false }) return;
        _surface = new ContentControl();
        _formPresentation = CreateFormPresentation();
        _session.Attach(_formPresentation);
        if (ApplicationLifetime is ISingleViewApplicationLifetime single) single.MainView = _surface;
        else if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop && desktop.MainWindow is not null)
            desktop.MainWindow.Content = _surface;
        _execution.PresentationChanged();
    }
    /// <summary>
    /// The desktop window's content is left in place, and the execution is closed before the
    /// session is disposed.
    /// </summary>
    public void CloseSession()
    {
        Dispatcher.UIThread.VerifyAccess();
        _execution?.Close();
        _session.Dispose();
        _formPresentation = null;
        CurrentFormEnvironments = new Dictionary<Guid, MobileLayoutEnvironment>();
        _surface = null;
    }
    /// <summary>
    /// With no form presentation this returns an empty map rather than throwing.
    /// </summary>
    public IReadOnlyDictionary<Guid, MobileLayoutEnvironment> CaptureVisibleFormEnvironments(MobileWindowGeometry native)
    {
        Dispatcher.UIThread.VerifyAccess();
        return _formPresentation?.CaptureVisibleFormEnvironments(native, PreviewGeometryRoot) ??
            new Dictionary<Guid, MobileLayoutEnvironment>();
    }
    public IReadOnlyDictionary<Guid, MobileLayoutEnvironment> CaptureVisibleFormEnvironments()
    {
        Dispatcher.UIThread.VerifyAccess();
        var native = NativeGeometryProvider?.Invoke();
        return native is null ? new Dictionary<Guid, MobileLayoutEnvironment>() : CaptureVisibleFormEnvironments(native);
    }
    /// <summary>
    /// Binding requires an attached presentation, and the stored environments are refreshed
    /// straight afterwards so they include the new controls.
    /// </summary>
    public void BindPageControls(Guid pageId, MobileLayoutRuntimeProjection projection, IReadOnlyDictionary<Guid, Control> controls)
    {
        Dispatcher.UIThread.VerifyAccess();
        if (_formPresentation is null) throw new InvalidOperationException("There is no active Mobile presentation.");
        _formPresentation.BindPageControls(pageId, projection, controls);
        RefreshFormEnvironments();
    }
    public MobileAdaptiveContinuity? ContinuityForPage(Guid pageId)
    {
        Dispatcher.UIThread.VerifyAccess();
        // Read from the session, so this still answers while the presentation is detached.
        return _session.Continuity.TryGet(pageId, out var value) ? value : null;
    }
    public MobileInputRouter? InputRouterForPage(Guid pageId)
    {
        Dispatcher.UIThread.VerifyAccess();
        return _formPresentation?.FormForPage(pageId).InputRouter;
    }
    public IReadOnlyDictionary<Guid, IMobileControlAdapter> ControlAdaptersForPage(Guid pageId)
    {
        Dispatcher.UIThread.VerifyAccess();
        if (_formPresentation is null) throw new InvalidOperationException("There is no active Mobile presentation.");
        return _formPresentation.ControlAdaptersForPage(pageId);
    }
    public MobileArrangementResult? ArrangementForPage(Guid pageId)
    {
        Dispatcher.UIThread.VerifyAccess();
        return _formPresentation?.FormForPage(pageId).Arrangement;
    }
    public void SetPageFocusWithinRow(Guid pageId, MobileLayoutRect? caret)
    {
        Dispatcher.UIThread.VerifyAccess();
        _formPresentation?.FormForPage(pageId).SetFocusWithinRow(caret);
    }
    /// <summary>
    /// The form frame is measured against the preview root or the form's top level, then shifted by
    /// the native root window origin when a provider gives one. For example, local (10, 20) with
    /// origin (0, 47) yields (10, 67).
    /// </summary>
    public MobileLayoutRect CaptureFormWindowFrame(Guid pageId)
    {
        Dispatcher.UIThread.VerifyAccess();
        var formControl = _formPresentation?.FormForPage(pageId) ??
            throw new InvalidOperationException("There is no active Mobile form.");
        var root = PreviewGeometryRoot ?? TopLevel.GetTopLevel(formControl) ??
            throw new InvalidOperationException("The form has no Avalonia root.");
        var local = formControl.CaptureFrame(root);
        var native = NativeGeometryProvider?.Invoke()?.AvaloniaRootWindowFrame;
        return native is null ? local :local with { X = local.X + native.Value.X, Y = local.Y + native.Value.Y };
    }
    /// <summary>
    /// A missing presentation or root throws InvalidOperationException, which is ignored here. An
    /// empty capture keeps the previous environments.
    /// </summary>
    public void RefreshFormEnvironments()
    {
        Dispatcher.UIThread.VerifyAccess();
        try
        {
            var environments = CaptureVisibleFormEnvironments();
            if (environments.Count > 0) CurrentFormEnvironments = environments;
        }
        catch (InvalidOperationException)
        {
        }
    }
    /// <summary>
    /// The report callback creates its text block on first use and reuses it afterwards. It relies
    /// on the captured surface variable, which is assigned before the method returns. The
    /// background follows the theme through a resource binding.
    /// </summary>
    internal static ContentControl CreateBootSurface(out Action<string> report)
    {
        TextBlock? reportBlock = null;
        ContentControl? created = null;
        report = text =>
        {
            reportBlock ??= new TextBlock { Margin = new Thickness(24), TextWrapping = TextWrapping.Wrap };
            created!.Content = reportBlock;
            reportBlock.Text = text;
        };
        var surface = new ContentControl();
        created = surface;
        surface.Bind(TemplatedControl.BackgroundProperty,
            surface.GetResourceObservable("CupertinoGroupedBackgroundBrush"));
        return surface;
    }
    /// <summary>
    /// Stands in while no execution exists: posts go to the UI dispatcher, attach and cancellation
    /// do nothing, and disposing clears the surface content.
    /// </summary>
    private sealed class BootPresentation(ContentControl surface) : IMobilePresentation
    {
        public void Post(Action action) => Dispatcher.UIThread.Post(action);
        public void Attach(MobilePresentationToken token, MobileCompilationManifest construction) { }
        public void CancelContactsAndComposition() { }
        public void Dispose() => surface.Content = null;
    }
}
