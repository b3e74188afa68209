using System.IO.Pipes;
using Telsaren.DebugProtocol;
using Telsaren.StdLib.Mobile;
using Telsaren.VM.Debugging;
using Telsaren.VM.Hosting;

namespace Telsaren.Host.Mobile;

/// <summary>
/// Connects the Mobile Preview to the Studio's debugger over the local named pipe the Studio
/// created (a Unix domain socket on Linux and macOS), carrying the debug protocol's frames: the
/// preview sends output and its termination, the Studio sends configurationDone and stop. The
/// session is 006's <see cref="MobileNativeDebugger"/> over the pipe: as host services it passes
/// paths and checkpoints to the wrapped services and output to the Studio.
/// </summary>
internal sealed class MobilePreviewDebugger : IMobileHostServices, IDisposable
{
    private const int ConnectTimeoutMilliseconds = 5000;
    private static readonly TimeSpan ConfigurationTimeout = TimeSpan.FromSeconds(15);
    private static readonly TimeSpan TerminationTimeout = TimeSpan.FromSeconds(5);

    private readonly NamedPipeClientStream _pipe;
    private readonly MobileNativeDebugger _debugger;
    private int _prepared;

    private MobilePreviewDebugger(IMobileHostServices host, NamedPipeClientStream pipe)
    {
        _pipe = pipe;
        _debugger = new MobileNativeDebugger(host, new PipeTransport(pipe), ConfigurationTimeout);
    }

    /// <summary>The end of the app's run; its exit code is 0 unless an error or a lost connection ended it.</summary>
    public Task<MobileNativeTermination> Completion => _debugger.Completion;
    public MobileStoragePaths Paths => _debugger.Paths;
    public IMobileCheckpointStore Checkpoints => _debugger.Checkpoints;
    public void WriteOutput(string text, bool isError) => _debugger.WriteOutput(text, isError);

    public static MobilePreviewDebugger Connect(IMobileHostServices host, string pipeName)
    {
        var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        try { pipe.Connect(ConnectTimeoutMilliseconds); }
        catch
        {
            pipe.Dispose();
            throw;
        }
        return new(host, pipe);
    }

    /// <summary>
    /// Runs the desktop lifetime and returns its exit code. With a debugger, the app's termination
    /// is reported to the Studio before the pipe closes.
    /// </summary>
    public static async Task<int> RunDesktopLifetimeAsync(MobilePreviewDebugger? debugger, Func<int> runDesktopLifetime)
    {
        if (debugger is null) return runDesktopLifetime();
        using (debugger)
        {
            int exitCode = runDesktopLifetime();
            // Closing the window ends the execution on its own thread, which then reports its end.
            if (Volatile.Read(ref debugger._prepared) != 0)
                await Task.WhenAny(debugger.Completion, Task.Delay(TerminationTimeout)).ConfigureAwait(false);
            // An app that never started (no manifest, or the window closed first) has no execution to report it.
            if (!debugger.Completion.IsCompleted && debugger._pipe.IsConnected)
                try { DebugProtocolSerializer.WriteMessage(debugger._pipe, new TerminatedEvent(exitCode, null)); } catch (IOException) { }
            return exitCode;
        }
    }

    /// <summary>Gives the execution the debugger, then waits for the Studio's initial configuration.</summary>
    internal Task PrepareAsync(MobileExecutionSession execution)
    {
        Volatile.Write(ref _prepared, 1);
        return _debugger.PrepareAsync(execution);
    }

    public void Dispose()
    {
        _debugger.Dispose();
        _pipe.Dispose();
    }

    /// <summary>The pipe as the stream 006's debugger reads the Studio's commands from and writes its events to.</summary>
    private sealed class PipeTransport(NamedPipeClientStream pipe) : IDebugTransport
    {
        public bool IsConnected => pipe.IsConnected;
        public Stream Stream => pipe;
        public void Dispose() => pipe.Dispose();
    }
}
