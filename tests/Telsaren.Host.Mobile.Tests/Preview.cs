/*
 * Test harness that boots the Mobile Preview application inside the headless Avalonia session and
 * drives it from tests. BuildAvaloniaApp gives the session an idle preview app; Start then sets
 * the static hooks of MobileBootApplication for one preview, creates and initialises a second
 * application, shows and activates its window and waits for the boot record file. Because those
 * hooks are static, each Start replaces the hooks a previous one set. Until pumps the UI
 * dispatcher and render timer while the VM runs on its own thread, and Wait, Find, Click and Field
 * build on it to await tasks, find visible views, click them and read fields on the VM thread.
 */
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Telsaren.Mobile.Layout;
using Telsaren.StdLib.Mobile;
using Telsaren.VM;

[assembly: Avalonia.Headless.AvaloniaTestApplication(typeof(Telsaren.Host.Mobile.Tests.Preview))]

namespace Telsaren.Host.Mobile.Tests;

/// <summary>
/// The Mobile Preview as Program.cs configures MobileBootApplication (host services, title, scenario,
/// menus, lifecycle, boot record, terminate-recreate), started with a shown, activated window on the
/// headless platform. The menus' command lines are collected instead of written to standard output.
/// </summary>
internal sealed class Preview
{
    /// <summary>
    /// Found once, when the type is first used, by climbing from the test output folder.
    /// </summary>
    public static readonly string Samples = FindSamples();
    /// <summary>
    /// Serialised menu commands; the menus only get a sink for them when Start is given a scenario.
    /// </summary>
    public readonly List<string> Commands = [];
    public BootHostServices Services = null!;
    public MobileBootApplication App = null!;
    public Window Window = null!;
    public MobileExecutionSession? Execution;
    public MobilePreviewScenarioPresentation? Presentation;
    public MobilePreviewLifecycle Lifecycle = null!;

    /// <summary>The session's application: an idle preview app (never shown) that supplies the themes.</summary>
    public static AppBuilder BuildAvaloniaApp()
    {
        var builder = AppBuilder.Configure(() =>
        {
            // Clears the hooks a previous Start may have left, so the session's app boots with the
            // idle services and no boot or window callbacks.
            MobileBootApplication.CreateHost = () => Idle.Value;
            MobileBootApplication.BootCompleted = null;
            MobileBootApplication.ConfigurePreviewWindow = null;
            return MobilePreviewMenus.CreateApplication();
        }).UseHeadless(new AvaloniaHeadlessPlatformOptions());
        // The application refuses to start without a lifetime, and the headless session gives it none.
        typeof(AppBuilder).GetField("_lifetime", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(builder, new ClassicDesktopStyleApplicationLifetime());
        return builder;
    }

    /// <summary>
    /// Lazy, so the idle services and their temporary data folder are only made when the session
    /// app first asks for a host.
    /// </summary>
    private static readonly Lazy<BootHostServices> Idle = new(() =>
        new(MobilePreviewLaunchOptions.Parse(["--resources", Path.Combine(Samples, "navigation")], Data(), AppContext.BaseDirectory, false).Paths));

    /// <summary>
    /// Each call creates a new temporary folder with the telsaren-preview- prefix.
    /// </summary>
    public static string Data() => Directory.CreateTempSubdirectory("telsaren-preview-").FullName;

    public static Preview Start(string resources, string data, string? scenario = null, bool recreate = false)
    {
        var preview = new Preview();
        // The scenario text is deserialised before boot, so a malformed scenario fails here rather
        // than during startup.
        var initial = scenario is null ? null : MobilePreviewScenario.Deserialize(scenario);
        var services = preview.Services = new BootHostServices(MobilePreviewLaunchOptions.Parse(["--resources", resources], data, AppContext.BaseDirectory, false).Paths);
        MobileBootApplication.CreateHost = () => services;
        MobileBootApplication.DesktopWindowTitle = "Mobile Preview";
        MobileBootApplication.NativeGeometryProvider = null;
        // Keeps the execution session the app creates, which Field later inspects.
        MobileBootApplication.ExecutionCreatedForQualification = (_, execution) => preview.Execution = execution;
        MobileBootApplication.ConfigurePreviewWindow = (app, window) =>
        {
            // Runs when the app configures its preview window: the lifecycle and, with a scenario,
            // the presentation are made here and kept on the Preview.
            var lifecycle = preview.Lifecycle = new MobilePreviewLifecycle(app.ObserveEffectiveVisibility);
            app.PreviewLifecycle = lifecycle;
            if (initial != null)
            {
                // The presentation's screen becomes the geometry root, and the geometry provider
                // reads the presentation's geometry.
                var presentation = preview.Presentation = new MobilePreviewScenarioPresentation(window, initial, app.RefreshFormEnvironments, app.SetPreviewNavigationScenario);
                app.PreviewGeometryRoot = presentation.Screen;
                MobileBootApplication.NativeGeometryProvider = () => presentation.Geometry;
            }
            // Passing null leaves the menus with no command sink when there is no scenario.
            var menus = new MobilePreviewMenus(window, initial == null ? null : command => preview.Commands.Add(MobilePreviewCommandWire.Serialize(command)), false, lifecycle);
            if (preview.Presentation != null)
            {
                // Shows the initial scenario in the menus, then follows each scenario the
                // presentation applies.
                menus.Update(initial!);
                preview.Presentation.ScenarioApplied += menus.Update;
            }
        };
        // Boot completion goes to the services' Record; Start then waits until mobile-boot.json
        // exists under Documents.
        MobileBootApplication.BootCompleted = services.Record;
        MobileBootApplication.TerminateRecreateRequested = recreate;
        preview.App = MobilePreviewMenus.CreateApplication();
        // The lifetime must be assigned before OnFrameworkInitializationCompleted, which is
        // expected to set its MainWindow that the next line reads.
        preview.App.ApplicationLifetime = new ClassicDesktopStyleApplicationLifetime();
        preview.App.OnFrameworkInitializationCompleted();
        preview.Window = ((IClassicDesktopStyleApplicationLifetime)preview.App.ApplicationLifetime).MainWindow!;
        preview.Window.Show();
        // A desktop activates the window it opens; the app starts once it is visible.
        preview.Window.Activate();
        Until(() => File.Exists(preview.BootRecord));
        return preview;
    }

    public string BootRecord => Path.Combine(Services.Paths.Documents, "mobile-boot.json");
    public string CheckpointRecord => Path.Combine(Services.Paths.ApplicationData, "checkpoints", "session.record");

    /// <summary>Runs the UI until the condition holds (the VM runs on its own thread).</summary>
    public static void Until(Func<bool> done)
    {
        // Checks every 10 ms for up to 20 seconds, running queued UI jobs and forcing a render
        // tick each round; a last RunJobs flushes work posted during the final check.
        for (var deadline = DateTime.UtcNow.AddSeconds(20); !done(); Thread.Sleep(10))
        {
            if (DateTime.UtcNow > deadline) throw new TimeoutException("The preview did not get there.");
            Dispatcher.UIThread.RunJobs();
            AvaloniaHeadlessPlatform.ForceRenderTimerTick();
        }
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>
    /// Pumps the UI until the task completes, then returns its result or rethrows its exception.
    /// </summary>
    public T Wait<T>(Task<T> task) { Until(() => task.IsCompleted); return task.GetAwaiter().GetResult(); }

    public T Find<T>(Func<T, bool>? match = null) where T : Visual
    {
        T? found = null;
        // Waits for the first effectively visible view of type T that the predicate accepts; a
        // null predicate accepts any.
        Until(() => (found = Window.GetVisualDescendants().OfType<T>().FirstOrDefault(view => view.IsEffectivelyVisible && (match?.Invoke(view) ?? true))) != null);
        return found!;
    }

    public void Click(Control view, double fraction = 0.5)
    {
        // Clicks at the given fraction of the width and half the height, in window coordinates; on
        // a view 200 wide, fraction 0.25 clicks 50 units in.
        var point = view.TranslatePoint(new Point(view.Bounds.Width * fraction, view.Bounds.Height / 2), Window)!.Value;
        Window.MouseDown(point, MouseButton.Left);
        Window.MouseUp(point, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>A property of a control field of the page on top, read on the VM thread as the app reads it.</summary>
    public Value Field(string control, string property) => Wait(Execution!.InspectOnOwner(_ =>
    {
        // Reads the session's non-public Current property and that object's Instance field by
        // reflection, so the lookup depends on those member names.
        var current = typeof(MobileExecutionSession).GetProperty("Current", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(Execution);
        var page = (TelsarenInstance)current!.GetType().GetField("Instance")!.GetValue(current)!;
        return page.GetField(control).AsObject.GetProperty(property);
    }));

    private static string FindSamples()
    {
        // Climbs parent folders until one holds stubs/sample-app; if none does, GetDirectoryName
        // returns null at the root and the next Path.Combine throws.
        var folder = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(folder, "stubs", "sample-app"))) folder = Path.GetDirectoryName(folder)!;
        return Path.Combine(folder, "stubs", "sample-app");
    }
}
