/*
 * Tests of how the Mobile Preview starts: the launch option parser, the process's failure exits,
 * the checkpoint store, and the reset and debug pipe handling of a started process. The process
 * tests run Telsaren.Host.Mobile.dll through dotnet, write to or close its standard input, and
 * check the exit code and how its standard error begins.
 */
using System.Diagnostics;
using System.Text;
using Xunit;

namespace Telsaren.Host.Mobile.Tests;

public class MobilePreviewLaunchTests
{
    [Fact]
    public void ParsesResourcesDataScenarioPipeAndReset()
    {
        // With no arguments and no data folder, resources and documents default under the base
        // folder, here /base/Resources and /base/Data/Documents; the last argument is the reset
        // flag.
        var defaults = MobilePreviewLaunchOptions.Parse([], null, "/base", false);
        Assert.Equal((Path.GetFullPath("/base/Resources"), Path.GetFullPath("/base/Data/Documents"), false, false, null),
            (defaults.Paths.Resources, defaults.Paths.Documents, defaults.ScenarioStandardInput, defaults.ResetData, defaults.DebugPipe));

        // A data folder of /data puts Documents, ApplicationData and Temporary beneath it and
        // --resources replaces the resources folder; --scenario-stdin may come before the other
        // options.
        var launch = MobilePreviewLaunchOptions.Parse(["--scenario-stdin", "--resources", "/app", "--debug-pipe", "studio-1"], "/data", "/base", true);
        Assert.Equal(new Telsaren.VM.Hosting.MobileStoragePaths(Path.GetFullPath("/data/Documents"), Path.GetFullPath("/data/ApplicationData"),
            Path.GetFullPath("/data/Temporary"), Path.GetFullPath("/app")), launch.Paths);
        Assert.Equal((true, true, "studio-1"), (launch.ScenarioStandardInput, launch.ResetData, launch.DebugPipe));
    }

    [Theory]
    [InlineData("--verbose")]
    [InlineData("--resources")]
    [InlineData("--debug-pipe", " ")]
    public void RefusesUnknownArgumentsAndMissingValues(params string[] args) =>
        Assert.Throws<ArgumentException>(() => MobilePreviewLaunchOptions.Parse(args, null, "/base", false));

    // The process itself: the first standard-input line must be a scenario, else the launch fails with 2.
    [Theory]
    [InlineData("not json\n")]
    [InlineData("")]
    public void AMalformedOrMissingFirstScenarioLineExitsWith2(string input)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardError = true, RedirectStandardInput = true, RedirectStandardOutput = true };
        foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Telsaren.Host.Mobile.dll"), "--scenario-stdin" })
            start.ArgumentList.Add(arg);
        using var process = Process.Start(start)!;
        // Closing standard input ends it, so the empty case sees no first line at all.
        process.StandardInput.Write(input);
        process.StandardInput.Close();
        // Standard error is read to its end before waiting, so the child cannot stall on a full
        // error pipe.
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        Assert.Equal(2, process.ExitCode);
        Assert.StartsWith("Mobile Preview launch failed: ", error);
    }

    [Fact]
    public async Task CheckpointStoreKeepsTheNewestRevisionAndDropsAnOversizedRecord()
    {
        var data = Directory.CreateTempSubdirectory().FullName;
        var store = new MobileCheckpointStore(data);
        // Revision 2 is written before revision 1, and the older write is ignored, so new is kept.
        await store.WriteAsync("session", 2, "new"u8.ToArray(), default);
        await store.WriteAsync("session", 1, "late"u8.ToArray(), default);
        Assert.Equal("new", Encoding.UTF8.GetString((await store.ReadAsync("session", default))!));
        // The next start's store reads the stored revision from the record's header.
        var next = new MobileCheckpointStore(data);
        await next.WriteAsync("session", 2, "same revision"u8.ToArray(), default);
        Assert.Equal("new", Encoding.UTF8.GetString((await next.ReadAsync("session", default))!));
        // A 256 KiB payload is too large: the record is dropped and the read returns null rather
        // than the earlier new.
        await next.WriteAsync("session", 3, new byte[256 * 1024], default);
        Assert.Null(await next.ReadAsync("session", default));
        // A three-byte file is read as no record and returns null.
        File.WriteAllBytes(Path.Combine(data, "checkpoints", "short.record"), [0, 0, 1]);
        Assert.Null(await next.ReadAsync("short", default));
        // A token that climbs out with ../ throws at the call itself, before any await.
        Assert.Throws<InvalidOperationException>(() => next.ReadAsync("../session", default));
        // A write whose token cannot name a record does not stop the writes queued after it.
        await next.WriteAsync("../session", 4, "lost"u8.ToArray(), default);
        // The write queued after the refused one must finish within five seconds and be read back
        // as after.
        await next.WriteAsync("session", 4, "after"u8.ToArray(), default).AsTask().WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal("after", Encoding.UTF8.GetString((await next.ReadAsync("session", default))!));
        Directory.Delete(data, true);
    }

    // The process itself: reset empties the data folders before anything starts, and a debug pipe
    // nobody listens on ends the launch with exit code 2.
    [Fact]
    public void ResetRunsBeforeTheStartAndAnUnheardDebugPipeExitsWith2()
    {
        // Seeds one old file in each data folder and a resources folder that the reset must leave
        // alone.
        var data = Directory.CreateTempSubdirectory().FullName;
        var resources = Directory.CreateDirectory(Path.Combine(data, "Resources")).FullName;
        File.WriteAllText(Path.Combine(resources, "app.objoc"), "{}");
        foreach (var folder in new[] { "Documents", "ApplicationData/checkpoints", "Temporary/cache" })
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(data, folder)).FullName, "old.txt"), "x");
        var start = new ProcessStartInfo("dotnet") { RedirectStandardError = true, RedirectStandardOutput = true };
        foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Telsaren.Host.Mobile.dll"), "--resources", resources, "--debug-pipe", "telsaren-nobody-" + Guid.NewGuid().ToString("N") })
            start.ArgumentList.Add(arg);
        start.Environment["TELSAREN_MOBILE_PREVIEW_DATA"] = data;
        // Setting TELSAREN_MOBILE_PREVIEW_RESET to 1 asks the process to empty its data folders
        // before it starts.
        start.Environment["TELSAREN_MOBILE_PREVIEW_RESET"] = "1";
        using var process = Process.Start(start)!;
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        Assert.Equal(2, process.ExitCode);
        // No Studio listens on the fresh pipe name, so the connect fails with code 2; the folder
        // checks below hold even though the app never ran.
        Assert.StartsWith("mob.debug.start.failed: Mobile Preview could not connect to Studio: ", error);
        // The host recreates its empty checkpoints folder after the reset.
        foreach (var folder in new[] { "Documents", "ApplicationData", "Temporary" })
            Assert.Empty(Directory.EnumerateFiles(Path.Combine(data, folder), "*", SearchOption.AllDirectories));
        Assert.False(Directory.Exists(Path.Combine(data, "Temporary", "cache")));
        Assert.True(File.Exists(Path.Combine(resources, "app.objoc")));
        Directory.Delete(data, true);
    }
}
