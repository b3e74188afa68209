using System.IO.Pipes;
using Telsaren.DebugProtocol;
using Telsaren.StdLib.Mobile;
using Telsaren.VM.Debugging;
using Telsaren.VM.Hosting;

namespace Telsaren.Host.Mobile;

/// <summary>
/// Connects the Mobile Preview to the Studio's debugger over the local named pipe the Studio
/// created (a Unix domain socket on Linux and macOS), carrying the debug protocol's frames: the
/// preview sends output and its termination, the Studio sends configurationDone and stop. As host
/// services it passes paths and checkpoints to the wrapped services and output to the Studio.
/// </summary>
internal sealed class MobilePreviewDebugger : IMobileHostServices, IDisposable
{
    private const int ConnectTimeoutMilliseconds = 5000;
    private static readonly TimeSpan ConfigurationTimeout = TimeSpan.FromSeconds(15);
    private static readonly TimeSpan TerminationTimeout = TimeSpan.FromSeconds(5);

    private readonly IMobileHostServices _host;
    private readonly RemoteDebugger _debugger;
    private readonly CancellationTokenSource _cancel = new();
    private readonly TaskCompletionSource<MobileNativeTermination> _completion = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private MobileExecutionSession? _execution;
    private int _stopped, _lost, _disposed;

    private MobilePreviewDebugger(IMobileHostServices host, NamedPipeClientStream pipe)
    {
        _host = host;
        _debugger = new RemoteDebugger(new PipeTransport(this, pipe));
    }

    /// <summary>The end of the app's run; its exit code is 0 unless an error or a lost connection ended it.</summary>
    public Task<MobileNativeTermination> Completion => _completion.Task;
    public MobileStoragePaths Paths => _host.Paths;
    public IMobileCheckpointStore Checkpoints => _host.Checkpoints;
    public void WriteOutput(string text, bool isError) => _debugger.NotifyOutput(text, isError);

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
            if (Volatile.Read(ref debugger._execution) is not null)
                await Task.WhenAny(debugger.Completion, Task.Delay(TerminationTimeout)).ConfigureAwait(false);
            if (!debugger.Completion.IsCompleted) debugger._debugger.NotifyTerminated(exitCode, null);
            return exitCode;
        }
    }

    /// <summary>Gives the execution the debugger, then waits for the Studio's initial configuration.</summary>
    internal async Task PrepareAsync(MobileExecutionSession execution)
    {
        ObjectDisposedException.ThrowIf(Volatile.Read(ref _disposed) != 0, this);
        if (Interlocked.CompareExchange(ref _execution, execution, null) is not null)
            throw new InvalidOperationException("The Mobile Preview debugger owns exactly one execution.");
        execution.SetDebuggerBeforeStart(_debugger);
        _ = ObserveCompletionAsync(execution);
        if (Volatile.Read(ref _stopped) != 0)
        {
            execution.Stop();
            throw new IOException("mob.debug.session.lost: The Mobile Preview stopped before debugger configuration.");
        }
        bool configured = await Task.Run(() => _debugger.WaitForInitialConfiguration(ConfigurationTimeout, _cancel.Token));
        if (!configured)
        {
            Volatile.Write(ref _lost, 1);
            execution.Stop();
            throw new IOException("mob.debug.start.failed: The Mobile Preview did not receive its initial breakpoint and watchpoint configuration.");
        }
    }

    private async Task ObserveCompletionAsync(MobileExecutionSession execution)
    {
        string? error = null;
        try { await execution.Completion; }
        catch (Exception failure) { error = failure.Message; }
        error ??= execution.TerminalDiagnostic ?? _debugger.CapturedError?.DiagnosticMessage;
        if (Volatile.Read(ref _lost) != 0 && error is null) error = "mob.debug.session.lost: The Mobile Preview lost its debugger connection.";
        var result = new MobileNativeTermination(error is null ? 0 : 1, error);
        _debugger.NotifyTerminated(result.ExitCode, result.Error);
        _completion.TrySetResult(result);
    }

    private void Stop(bool lost)
    {
        if (lost && Volatile.Read(ref _disposed) == 0) Volatile.Write(ref _lost, 1);
        Volatile.Write(ref _stopped, 1);
        Volatile.Read(ref _execution)?.Stop();
    }

    public void Dispose()
    {
        if (Interlocked.Exchange(ref _disposed, 1) != 0) return;
        _cancel.Cancel();
        Stop(lost: false);
        _debugger.Dispose();
        _cancel.Dispose();
    }

    /// <summary>The pipe as the debugger's transport; a stop, an ended stream or a failure stops the execution.</summary>
    private sealed class PipeTransport(MobilePreviewDebugger owner, NamedPipeClientStream pipe) : IDebugMessageTransport, IDisposable
    {
        public bool IsConnected => pipe.IsConnected;

        public DebugMessage? ReadMessage()
        {
            try
            {
                var message = DebugProtocolSerializer.ReadMessage(pipe);
                if (message is null or StopCommand) owner.Stop(lost: message is null);
                return message;
            }
            catch
            {
                owner.Stop(lost: true);
                throw;
            }
        }

        public void WriteMessage(DebugMessage message)
        {
            try { DebugProtocolSerializer.WriteMessage(pipe, message); }
            catch
            {
                owner.Stop(lost: true);
                throw;
            }
        }

        public void Dispose() => pipe.Dispose();
    }
}
