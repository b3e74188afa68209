/*
 * Connects a native mobile app to a debugger over an authenticated TCP transport described by
 * launch arguments and a one-shot secret file, and then acts as the app's host services.
 * ConnectForNativeLaunch parses the arguments, consumes the secret, hashes the bytecode and
 * connects; AttachToApplication then installs this instance as the boot host and PrepareAsync as
 * the pre-start hook. PrepareAsync binds exactly one execution and holds it until the debugger
 * delivers its initial breakpoint configuration. ObserveCompletionAsync turns the execution's end
 * into a termination result that is sent to the debugger and exposed through Completion. The
 * wrapped transport calls Stop on a stop command, end of stream or I/O failure, so the int flags
 * are accessed through Volatile and Interlocked across threads.
 */
using System.Security.Cryptography;
using Telsaren.DebugProtocol;
using Telsaren.VM;
using Telsaren.VM.Debugging;
using Telsaren.VM.Hosting;

namespace Telsaren.StdLib.Mobile;

/// <summary>Mobile host for a debugger-owned .NET native app.</summary>
public sealed class MobileNativeDebugger : IMobileHostServices, IDisposable
{
    public const string HostArgument = "--telsaren-debug-host";
    public const string PortArgument = "--telsaren-debug-port";
    public const string SessionArgument = "--telsaren-debug-session";
    public const string CertificatePinArgument = "--telsaren-debug-cert-sha256";
    public const string SecretLaunchFileName = "telsaren-debug-launch-secret";
    private static readonly TimeSpan DefaultConnectTimeout = TimeSpan.FromSeconds(30);
    private static readonly TimeSpan DefaultConfigurationTimeout = TimeSpan.FromSeconds(15);

    private readonly IMobileHostServices _host;
    private readonly RemoteDebugger _debugger;
    private readonly CancellationTokenSource _cancel = new();
    /// <summary>
    /// Continuations run asynchronously, so code awaiting Completion does not run inline on the
    /// thread that calls TrySetResult.
    /// </summary>
    private readonly TaskCompletionSource<MobileNativeTermination> _completion = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private readonly TimeSpan _configurationTimeout;
    private MobileExecutionSession? _execution;
    /// <summary>
    /// These three flags are 0 or 1 ints so they can be used with Volatile and Interlocked; once
    /// set, they are never reset.
    /// </summary>
    private int _stopped;
    private int _lost;
    private int _disposed;

    internal Task<MobileNativeTermination> Completion => _completion.Task;

    public MobileStoragePaths Paths => _host.Paths;
    public IMobileCheckpointStore Checkpoints => _host.Checkpoints;

    private MobileNativeDebugger(IMobileHostServices host, AuthenticatedMobileDebugClientTransport transport, TimeSpan configurationTimeout)
    {
        _host = host;
        _configurationTimeout = configurationTimeout;
        // The wrapper lets this instance see stop commands, pause and resume events, and transport
        // failures.
        var observed = new ObservedTransport(this, transport);
        _debugger = new RemoteDebugger(observed);
    }

    public static bool IsRequested(IEnumerable<string> arguments) => arguments.Contains(HostArgument, StringComparer.Ordinal);

    public static MobileNativeDebugger? ConnectForNativeLaunch(
        IMobileHostServices host,
        IEnumerable<string> arguments,
        string bundleIdentifier,
        string bytecodePath,
        string dataContainerPath,
        TimeSpan? connectTimeout = null,
        TimeSpan? configurationTimeout = null)
    {
        ArgumentNullException.ThrowIfNull(host);
        ArgumentNullException.ThrowIfNull(arguments);
        // A null result means a normal launch without debugging.
        if (!IsRequested(arguments)) return null;

        var values = ParseArguments(arguments);
        var host0 = Required(values, HostArgument);
        // A non-numeric port throws FormatException.
        var port = int.Parse(Required(values, PortArgument));
        var key = Required(values, SessionArgument);
        var pin = Required(values, CertificatePinArgument);

        // The launch secret file is consumed once: it is deleted whether or not
        // it could be read, and the parsed bytes are zeroed after use.
        var secretPath = Path.Combine(dataContainerPath, SecretLaunchFileName);
        string encoded;
        try
        {
            encoded = File.ReadAllText(secretPath);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or NotSupportedException)
        {
            throw new InvalidOperationException("The authenticated mobile debug launch secret is unavailable.", e);
        }
        finally
        {
            // The delete runs in finally even when the read failed; only an IOException from the
            // delete is ignored.
            try { File.Delete(secretPath); } catch (IOException) { }
        }

        var secret = MobileDebugTransportContract.ParseSecret(encoded);
        try
        {
            // The lowercase hex SHA-256 of the bytecode file (64 characters) identifies the exact
            // program to the debugger.
            var digest = Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(bytecodePath))).ToLowerInvariant();
            var identity = new MobileDebugClientIdentity(
                key,
                VM.VM.DefaultTelsarenVersion,
                bundleIdentifier,
                digest,
                secret);
            var transport = new AuthenticatedMobileDebugClientTransport(host0, port, pin, identity);
            try
            {
                var timeout = connectTimeout ?? DefaultConnectTimeout;
                // With the default of 30 seconds this passes 30000; the cast truncates any
                // fractional milliseconds.
                transport.Connect((int)timeout.TotalMilliseconds);
            }
            catch
            {
                // The transport is disposed here because no debugger has taken ownership of it
                // yet.
                transport.Dispose();
                throw;
            }
            return new MobileNativeDebugger(host, transport, configurationTimeout ?? DefaultConfigurationTimeout);
        }
        finally
        {
            CryptographicOperations.ZeroMemory(secret);
        }
    }

    /// <summary>Route the production iOS host singleton through the native debugger.</summary>
    public void AttachToApplication()
    {
        ObjectDisposedException.ThrowIf(Volatile.Read(ref _disposed) != 0, this);
        MobileBootApplication.CreateHost = () => this;
        MobileBootApplication.PrepareExecutionBeforeStart = PrepareAsync;
    }

    /// <summary>Publish native stdout/stderr while preserving stream kind.</summary>
    public void WriteOutput(string text, bool isError) => _debugger.NotifyOutput(text, isError);

    internal async Task PrepareAsync(MobileExecutionSession execution)
    {
        ObjectDisposedException.ThrowIf(Volatile.Read(ref _disposed) != 0, this);
        // The compare-exchange makes a second call throw without replacing the execution that is
        // already bound.
        if (Interlocked.CompareExchange(ref _execution, execution, null) != null)
            throw new InvalidOperationException("A native Mobile debugger owns exactly one execution.");
        execution.SetDebuggerBeforeStart(_debugger);
        // The observer is started before any early exit below, so a stopped execution still
        // produces a termination result.
        _ = ObserveCompletionAsync(execution);

        // If the transport stopped before any execution was bound, Stop had nothing to stop, so it
        // is stopped here.
        if (Volatile.Read(ref _stopped) != 0)
        {
            execution.Stop();
            throw new IOException("mob.debug.session.lost: The native app stopped before debugger configuration.");
        }
        // The blocking wait runs off the caller's thread, and Dispose can cancel it through
        // _cancel.
        var configured = await Task.Run(
            () => _debugger.WaitForInitialConfiguration(_configurationTimeout, _cancel.Token));
        if (!configured)
        {
            // The app never observed a complete breakpoint/watchpoint snapshot.
            // Treat the connected tooling as lost and refuse to run without its
            // configured stops, rather than falling back to detached execution.
            Volatile.Write(ref _lost, 1);
            execution.Stop();
            throw new IOException(
                "mob.debug.start.failed: The native app did not receive its initial breakpoint and watchpoint configuration.");
        }
    }

    private async Task ObserveCompletionAsync(MobileExecutionSession execution)
    {
        string? runtimeError = null;
        try { await execution.Completion; }
        catch (Exception e) { runtimeError = e.Message; }
        // Precedence: a thrown exception's message, then the execution's terminal diagnostic, then
        // the debugger's captured error.
        runtimeError ??= execution.TerminalDiagnostic ?? _debugger.CapturedError?.DiagnosticMessage;
        var lost = Volatile.Read(ref _lost) != 0;
        if (lost && runtimeError == null)
            runtimeError = "mob.debug.session.lost: The native app lost its debugger connection.";
        // The exit code is 0 only when no error was found. For example, a lost connection with no
        // other error gives code 1 with the session-lost message.
        var result = new MobileNativeTermination(runtimeError == null ? 0 : 1, runtimeError);
        _debugger.NotifyTerminated(result.ExitCode, result.Error);
        _completion.TrySetResult(result);
    }

    private void Stop(bool lost)
    {
        // Dispose sets _disposed before calling Stop(false), so transport failures during teardown
        // are not reported as a lost session.
        if (lost && Volatile.Read(ref _disposed) == 0) Volatile.Write(ref _lost, 1);
        Volatile.Write(ref _stopped, 1);
        // Before PrepareAsync binds an execution this does nothing, and the _stopped flag lets
        // PrepareAsync stop the execution later.
        Volatile.Read(ref _execution)?.Stop();
    }

    public void Dispose()
    {
        // Only the first call disposes; later calls return immediately.
        if (Interlocked.Exchange(ref _disposed, 1) != 0) return;
        // Cancelling first wakes a pending configuration wait before the debugger is disposed.
        _cancel.Cancel();
        Stop(false);
        _debugger.Dispose();
        _cancel.Dispose();
    }

    private static Dictionary<string, string> ParseArguments(IEnumerable<string> arguments)
    {
        // The arguments are materialised once so the index loop does not re-enumerate them.
        var values = arguments as IList<string> ?? arguments.ToList();
        var result = new Dictionary<string, string>(StringComparer.Ordinal);
        for (var i = 0; i < values.Count; i++)
        {
            if (!string.Equals(values[i], HostArgument, StringComparison.Ordinal) &&
                !string.Equals(values[i], PortArgument, StringComparison.Ordinal) &&
                !string.Equals(values[i], SessionArgument, StringComparison.Ordinal) &&
                !string.Equals(values[i], CertificatePinArgument, StringComparison.Ordinal))
                continue;
            // A recognised flag that is the last element has no value and throws.
            if (i + 1 >= values.Count) throw new ArgumentException($"Missing value for mobile debug argument '{values[i]}'.");
            // The ++i skips the value. A repeated flag keeps its last value, and unrecognised
            // tokens are ignored, so ["x", "--telsaren-debug-port", "5000"] yields port "5000".
            result[values[i]] = values[++i];
        }
        return result;
    }

    private static string Required(Dictionary<string, string> values, string name)
    {
        // A value that is empty or only whitespace counts as missing.
        if (!values.TryGetValue(name, out var value) || string.IsNullOrWhiteSpace(value))
            throw new ArgumentException($"Missing mobile debug launch argument '{name}'.");
        return value;
    }

    /// <summary>Observe the single command that detaches the authenticated TCP transport.</summary>
    private sealed class ObservedTransport(MobileNativeDebugger owner, IDebugTransport inner) : IDebugMessageTransport, IDisposable
    {
        public bool IsConnected => inner.IsConnected;

        public DebugMessage? ReadMessage()
        {
            try
            {
                var message = DebugProtocolSerializer.ReadMessage(inner.Stream);
                // A null message means the stream ended, which counts as a lost session; a
                // StopCommand is a requested stop. The message is still returned to the debugger.
                if (message is null or StopCommand) owner.Stop(message is null);
                return message;
            }
            catch { owner.Stop(lost: true); throw; }
        }

        public void WriteMessage(DebugMessage message)
        {
            // The pause state is updated before the write, so it changes even if sending the event
            // then fails.
            if (message is PausedEvent) owner._execution?.ObserveDebuggerPause(true);
            else if (message is ResumedEvent) owner._execution?.ObserveDebuggerPause(false);
            // A failed write stops the execution as a lost session and rethrows.
            try { DebugProtocolSerializer.WriteMessage(inner.Stream, message); }
            catch { owner.Stop(lost: true); throw; }
        }

        public void Dispose() => ((IDisposable)inner).Dispose();
    }
}
