/*
 * Starts the mobile preview host. It parses launch options from the arguments and environment
 * variables, optionally reads a scenario from standard input, optionally clears project data, and
 * then builds host services and, when a debug pipe is given, a debugger connection. Static hooks
 * on MobileBootApplication are set inside the delegate before StartWithClassicDesktopLifetime
 * runs. When a scenario is present, a background task reads scenario updates from standard input,
 * and menu commands go to standard output as serialized lines. BootHostServices creates the
 * storage folders, writes output to the console and saves each boot result as JSON.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Cupertino;
using Telsaren.Host.Mobile;
using Telsaren.Mobile.Layout;
using Telsaren.StdLib.Mobile;
using Telsaren.VM.Hosting;

internal class Program
{
    private static async Task<int> Main(string[] args)
    {
        MobilePreviewScenario initialScenario = null;
        MobilePreviewLaunchOptions launch;
        try
        {
            // Reset is requested whenever TELSAREN_MOBILE_PREVIEW_RESET holds any non-whitespace
            // value, whatever that value is.
            launch = MobilePreviewLaunchOptions.Parse(args, Environment.GetEnvironmentVariable("TELSAREN_MOBILE_PREVIEW_DATA"), AppContext.BaseDirectory, !String.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("TELSAREN_MOBILE_PREVIEW_RESET")));
            // The scenario is only the first line of standard input. End of input throws, and the
            // catch below turns that into exit code 2; later lines are read by the presentation.
            if (launch.ScenarioStandardInput)
                initialScenario = MobilePreviewScenario.Deserialize(Console.ReadLine() ?? throw new InvalidDataException("Studio did not supply a Preview scenario."));
        }
        catch (Exception exception)
        {
            Console.Error.WriteLine("Mobile Preview launch failed: " + exception.Message);
            // Exit code 2 marks a launch failure here, and the same code is used for debugger
            // connection and scenario read failures.
            return 2;
        }
        // Clearing runs before the BootHostServices constructor recreates the folders, so the
        // preview starts from empty ones.
        if (launch.ResetData)
            MobileStorageReset.ClearProjectData(launch.Paths);
        var services = new BootHostServices(launch.Paths);
        MobilePreviewDebugger connectedDebugger;
        try
        {
            // Without a debug pipe, connectedDebugger stays null, and the null checks below then
            // skip the debugger wiring.
            connectedDebugger = launch.DebugPipe == null ? null : MobilePreviewDebugger.Connect(services, launch.DebugPipe);
        }
        catch (Exception exception)
        {
            Console.Error.WriteLine("mob.debug.start.failed: Mobile Preview could not connect to Studio: " + exception.Message);
            return 2;
        }

        return await MobilePreviewDebugger.RunDesktopLifetimeAsync(connectedDebugger, () =>
        {
            // A connected debugger acts as the host services; otherwise BootHostServices is used
            // directly.
            MobileBootApplication.CreateHost = () => (IMobileHostServices)connectedDebugger ?? services;
            MobileBootApplication.PrepareExecutionBeforeStart = connectedDebugger == null ? null : connectedDebugger.PrepareAsync;
            MobileBootApplication.DesktopWindowTitle = "Mobile Preview";
            // The source is disposed when this delegate returns, which happens after the desktop
            // lifetime ends.
            using var scenarioCancellation = new System.Threading.CancellationTokenSource();
            MobileBootApplication.ConfigurePreviewWindow = (app, window) =>
            {
                var lifecycle = new MobilePreviewLifecycle(app.ObserveEffectiveVisibility);
                app.PreviewLifecycle = lifecycle;
                MobilePreviewScenarioPresentation presentation = null;
                if (initialScenario != null)
                {
                    presentation = new MobilePreviewScenarioPresentation(window, initialScenario, app.RefreshFormEnvironments, app.SetPreviewNavigationScenario);
                    app.PreviewGeometryRoot = presentation.Screen;
                    MobileBootApplication.NativeGeometryProvider = () => presentation.Geometry;
                    // Closing the window cancels the token so the background reader below stops.
                    window.Closed += (_, _) => scenarioCancellation.Cancel();
                    System.Threading.Tasks.Task.Run(async () =>
                    {
                        // A cancellation is ignored only when this token was cancelled. Any other
                        // failure is logged and shuts the app down on the UI thread with exit code
                        // 2.
                        try { await presentation.ReadUpdatesAsync(Console.In, scenarioCancellation.Token); }
                        catch (OperationCanceledException) when (scenarioCancellation.IsCancellationRequested) { }
                        catch (Exception exception)
                        {
                            Console.Error.WriteLine("mob.preview.scenario.failed: " + exception.Message);
                            Dispatcher.UIThread.Post(() => (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown(2));
                        }
                    });
                }
                // Menus get a command sink only when a scenario was supplied, and each command is
                // written as one serialized line on standard output.
                var menus = new MobilePreviewMenus(window, initialScenario == null ? null : (command => Console.WriteLine(MobilePreviewCommandWire.Serialize(command))), OperatingSystem.IsMacOS(), lifecycle);
                if (presentation != null)
                {
                    // The menus show the initial scenario at once and then follow each applied
                    // update.
                    menus.Update(initialScenario);
                    presentation.ScenarioApplied += menus.Update;
                }
            };
            if (connectedDebugger != null)
                connectedDebugger.Completion.ContinueWith(result => Dispatcher.UIThread.Post(() => (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown(result.Result.ExitCode)), TaskScheduler.Default);
            MobileBootApplication.BootCompleted = services.Record;
            if (!String.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("TELSAREN_MOBILE_PREVIEW_TERMINATE_RECREATE")))
                MobileBootApplication.TerminateRecreateRequested = true;
            // Avalonia gets an empty argument list, so the command-line arguments are not passed
            // on to it.
            return AppBuilder.Configure<MobileBootApplication>(MobilePreviewMenus.CreateApplication).UsePlatformDetect().UseCupertinoSystemFont().StartWithClassicDesktopLifetime(Array.Empty<string>());
        }).ConfigureAwait(false);
    }
}

namespace Telsaren.Host.Mobile
{
    internal sealed class BootHostServices : IMobileHostServices
    {
        private readonly MobileCheckpointStore _checkpoints;

        public BootHostServices(MobileStoragePaths paths)
        {
            Directory.CreateDirectory(paths.Documents);
            Directory.CreateDirectory(paths.ApplicationData);
            Directory.CreateDirectory(paths.Temporary);
            Paths = paths;
            _checkpoints = new MobileCheckpointStore(paths.ApplicationData);
        }

        public MobileStoragePaths Paths { get; }
        public IMobileCheckpointStore Checkpoints => _checkpoints;

        public void WriteOutput(string text, bool isError)
        {
            if (isError)
                Console.Error.Write(text);
            else
                Console.Write(text);
        }

        public void Record(MobileBootResult result)
        {
            // The folder is created again in case it was removed after construction, and the file
            // is overwritten on each boot.
            Directory.CreateDirectory(Paths.Documents);
            File.WriteAllBytes(Path.Combine(Paths.Documents, "mobile-boot.json"), JsonSerializer.SerializeToUtf8Bytes(result, BootJsonContext.Default.MobileBootResult));
        }
    }
}
