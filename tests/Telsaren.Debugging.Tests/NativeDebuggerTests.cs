/*
 * Tests of the debug handshake between the Studio side and the native app host, each side running
 * as its own dotnet process or listener. Start launches a built DLL from the test output with
 * given arguments and environment, SampleApp locates a sample app five levels above that output,
 * and FailingApp builds a copy of the navigation sample that fails as it starts. The tests run a
 * full session against the failing app, a hello that names another session, and a launch whose
 * secret file is not in the container the host is given.
 */
using System.Diagnostics;
using System.Text.Json.Nodes;
using Telsaren.DebugProtocol;
using Telsaren.Studio.DebugHost;
using Xunit;

namespace Telsaren.Debugging.Tests;

// The native app host stand-in, started as a process with the arguments the example Studio side
// gives it, calls MobileNativeDebugger as a native host does.
public class NativeDebuggerTests
{
    /// <summary>
    /// Runs the DLL through dotnet with standard output and error redirected; any environment
    /// entries override the inherited variables of the same name.
    /// </summary>
    internal static Process Start(string dll, IEnumerable<string> args, Dictionary<string, string?>? environment = null)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, dll));
        foreach (var arg in args) start.ArgumentList.Add(arg);
        foreach (var (name, value) in environment ?? []) start.Environment[name] = value;
        return Process.Start(start)!;
    }

    /// <summary>
    /// Climbs five folder levels from the test output folder to reach stubs/sample-app.
    /// </summary>
    internal static string SampleApp(string name) =>
        Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/sample-app", name);

    // A copy of the navigation sample whose App derives from a class that does not exist: the image
    // fails as it starts, which the app reports as output before it ends with exit code 1.
    internal static string FailingApp(string root)
    {
        // Only the manifest and an edited image go into the new Resources folder, whose path is
        // returned for the host's first argument.
        var resources = Directory.CreateDirectory(Path.Combine(root, "Resources")).FullName;
        File.Copy(Path.Combine(SampleApp("navigation"), "mobile-manifest.json"), Path.Combine(resources, "mobile-manifest.json"));
        var image = JsonNode.Parse(File.ReadAllText(Path.Combine(SampleApp("navigation"), "app.objoc")))!;
        // Points the first class's base at Nope, a class that is not defined, so the image fails
        // as it starts.
        image["classes"]![0]!["base"] = "Nope";
        File.WriteAllText(Path.Combine(resources, "app.objoc"), image.ToJsonString());
        return resources;
    }

    [Fact(Timeout = 60_000)]
    public async Task ConnectsWaitsForConfigurationReportsOutputAndTerminationAndConsumesTheSecret()
    {
        // The container is where the listener leaves the launch secret for the host to read.
        var root = Directory.CreateTempSubdirectory().FullName;
        var container = Path.Combine(root, "container");
        using var listener = StudioDebugListener.ListenForNativeApp(container);
        using var host = Start("Telsaren.NativeAppHost.dll", [FailingApp(root), container, .. listener.NativeLaunchArguments]);
        using var session = await listener.AcceptAsync(TestContext.Current.CancellationToken);
        Assert.Equal("com.example.telsaren.navigation", session.Hello!.BundleIdentifier);
        // Once the session is accepted the secret file is gone, so the host consumed it on launch.
        Assert.False(File.Exists(Path.Combine(container, "telsaren-debug-launch-secret")));
        // The app only runs after configuration done, so all output and the termination are read
        // after this call.
        session.SendConfigurationDone();
        var output = new List<OutputEvent>();
        var terminated = session.ReadUntilTerminated(output.Add);
        // The failed start is reported once, as the VM's diagnostic.
        Assert.Equal([new OutputEvent("Type error: The class 'Nope' is not defined." + Environment.NewLine, true)], output);
        Assert.Equal(new TerminatedEvent(1, "The class 'Nope' is not defined."), terminated);
        host.WaitForExit();
        Assert.Equal(1, host.ExitCode);
        Directory.Delete(root, true);
    }

    [Fact(Timeout = 60_000)]
    public void TheStudioSideRefusesAHelloForAnotherSessionAndTheNativeHostEndsWith1()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        var container = Path.Combine(root, "container");
        // Run in native mode, the Studio side prints a launch line whose words after the first are
        // the host's debug arguments.
        using var studio = Start("Telsaren.Studio.DebugHost.dll", ["native", container]);
        var launch = studio.StandardOutput.ReadLine()!.Split(' ')[1..];
        // Replaces the value after --telsaren-debug-session, so the host's hello names a different
        // session than the one the Studio side issued.
        launch[Array.IndexOf(launch, "--telsaren-debug-session") + 1] = "another";
        using var host = Start("Telsaren.NativeAppHost.dll", [SampleApp("navigation"), container, .. launch]);
        var (refused, error) = (studio.StandardOutput.ReadToEnd(), host.StandardError.ReadToEnd());
        studio.WaitForExit();
        host.WaitForExit();
        Assert.Equal((1, "STUDIO-DEBUG-REFUSED The app's hello does not prove this session's launch secret."), (studio.ExitCode, refused.Trim()));
        // The host ends with code 1 and writes nothing to standard error.
        Assert.Equal((1, ""), (host.ExitCode, error));
        Directory.Delete(root, true);
    }

    [Fact]
    public void RefusesALaunchWithoutTheSecretFile()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        // The listener writes its secret under elsewhere but the host is given container, so it
        // finds no secret and exits 2 before connecting.
        using var listener = StudioDebugListener.ListenForNativeApp(Path.Combine(root, "elsewhere"));
        using var host = Start("Telsaren.NativeAppHost.dll", [SampleApp("navigation"), Path.Combine(root, "container"), .. listener.NativeLaunchArguments]);
        var error = host.StandardError.ReadToEnd();
        host.WaitForExit();
        Assert.Equal((2, "mob.debug.start.failed: The authenticated mobile debug launch secret is unavailable."), (host.ExitCode, error.Trim()));
        Directory.Delete(root, true);
    }
}
