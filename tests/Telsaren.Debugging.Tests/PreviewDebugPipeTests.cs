using System.Diagnostics;
using Telsaren.DebugProtocol;
using Telsaren.Studio.DebugHost;
using Xunit;

namespace Telsaren.Debugging.Tests;

// The Mobile Preview, started as a process on its own X display (Xvfb), with the example Studio side
// on its debug pipe. xdotool focuses the window, as the app starts once the window is active.
public class PreviewDebugPipeTests
{
    [Theory(Timeout = 60_000)]
    [InlineData(false, 0, "")]
    [InlineData(true, 1, "Type error: The class 'Nope' is not defined.\n")]
    public async Task ThePreviewSendsItsOutputAndEndsWithTheExitCodeItReports(bool failing, int exitCode, string output)
    {
        var cancel = TestContext.Current.CancellationToken;
        var root = Directory.CreateTempSubdirectory().FullName;
        var pipe = "telsaren-test-" + Guid.NewGuid().ToString("N");
        using var xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -screen 0 1024x768x24") { RedirectStandardOutput = true })!;
        var display = ":" + xvfb.StandardOutput.ReadLine();
        try
        {
            using var listener = StudioDebugListener.ListenOnPipe(pipe);
            var resources = failing ? NativeDebuggerTests.FailingApp(root) : NativeDebuggerTests.SampleApp("navigation");
            using var preview = NativeDebuggerTests.Start("Telsaren.Host.Mobile.dll", ["--resources", resources, "--debug-pipe", pipe],
                new() { ["DISPLAY"] = display, ["TELSAREN_MOBILE_PREVIEW_DATA"] = Path.Combine(root, "data") });
            using var session = await listener.AcceptAsync(cancel);
            session.SendConfigurationDone();
            var focus = new ProcessStartInfo("xdotool", "search --sync --onlyvisible --name \"Mobile Preview\" windowfocus") { Environment = { ["DISPLAY"] = display } };
            using (var xdotool = Process.Start(focus)!) await xdotool.WaitForExitAsync(cancel);
            if (!failing)
            {
                // The preview records its start in mobile-boot.json; the Studio stops the app after that.
                while (!File.Exists(Path.Combine(root, "data", "Documents", "mobile-boot.json"))) await Task.Delay(100, cancel);
                session.SendStop();
            }
            var received = new List<OutputEvent>();
            var terminated = session.ReadUntilTerminated(received.Add)!;
            await preview.WaitForExitAsync(cancel);
            Assert.Equal((output.ReplaceLineEndings(), exitCode, exitCode), (string.Concat(received.Select(o => o.Text)), terminated.ExitCode, preview.ExitCode));
        }
        finally
        {
            xvfb.Kill();
            Directory.Delete(root, true);
        }
    }
}
