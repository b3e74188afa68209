/*
 * Connects a mobile app launched for debugging back to the native IDE and acts as the app's host
 * services while doing so. ConnectForNativeLaunch reads the launch arguments and a one-time secret
 * file, which is deleted after reading. It hashes the bytecode and opens an authenticated
 * transport with a pinned certificate. AttachToApplication then installs this object as the boot
 * host and installs PrepareAsync. PrepareAsync claims the single execution and blocks until the
 * IDE sends initial breakpoint configuration. ObservedTransport watches every message: a stop
 * command, end of stream or I/O failure stops the execution, and the last two mark the session
 * lost. ObserveCompletionAsync turns the execution's end into a MobileNativeTermination and
 * completes Completion.
 */
using System.Security.Cryptography;
using Telsaren.DebugProtocol;
using Telsaren.VM;
using Telsaren.VM.Debugging;
using Telsaren.VM.Hosting;

namespace Telsaren.StdLib.Mobile;

/// <summary>Terminal state owned by the native app’s debugger driver.</summary>
public sealed record MobileNativeTermination(int ExitCode, string? Error);

/// <summary>Bridges a mobile VM’s complete debugger protocol to the native IDE.</summary>
public sealed class MobileNativeDebugger : IMobileHostServices, IMobileDuplexAudioHost, IDisposable
{
    /// <summary>
    /// Each of these flags must be followed by its value as the next launch argument.
    /// </summary>
    public const string HostArgument = "--telsaren-debug-host";
    public const string PortArgument = "--telsaren-debug-port";
    public const string SessionArgument = "--telsaren-debug-session";
    public const string CertificatePinArgument = "--telsaren-debug-cert-sha256";
    public const string SecretLaunchFileName = "telsaren-debug-launch-secret";

    private readonly IMobileHostServices _host;
    private readonly RemoteDebugger _debugger;
    private readonly CancellationTokenSource _cancel = new();
    /// <summary>
    /// Continuations run asynchronously, so code awaiting Completion never runs inline inside
    /// ObserveCompletionAsync.
    /// </summary>
    private readonly TaskCompletionSource<MobileNativeTermination> _completion = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private readonly TimeSpan _configurationTimeout;
    private MobileExecutionSession? _execution;
    /// <summary>
    /// These are 0/1 flags shared across threads, so they are accessed only through Volatile or
    /// Interlocked.
    /// </summary>
    private int _stopped, _lost, _disposed;

    internal Task<MobileNativeTermination> Completion => _completion.Task;
    public MobileStoragePaths Paths => _host.Paths;
    public IMobileCheckpointStore Checkpoints => _host.Checkpoints;
    /// <summary>The audio device of the host this debugger wraps; none when that host offers none.</summary>
    public Func<IMobileDuplexAudioDevice> CreateDuplexAudioDevice => (_host as IMobileDuplexAudioHost)?.CreateDuplexAudioDevice;

    internal MobileNativeDebugger(IMobileHostServices host, IDebugTransport transport, TimeSpan configurationTimeout)
    {
        _host = host;
        _configurationTimeout = configurationTimeout;
        // Wrapping the transport lets every read and write detect stop commands and connection
        // failures.
        _debugger = new(new ObservedTransport(this, transport), false);
    }

    /// <summary>
    /// The host flag alone decides whether a debug launch was requested. The other values are
    /// checked only later by Required.
    /// </summary>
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
        if (!IsRequested(arguments)) return null;
        var options = ParseArguments(arguments);
        string hostName = Required(options, HostArgument);
        // int.Parse throws when the port value is not numeric.
        int port = int.Parse(Required(options, PortArgument));
        string sessionId = Required(options, SessionArgument);
        string certificatePin = Required(options, CertificatePinArgument);
        string secretPath = Path.Combine(dataContainerPath, SecretLaunchFileName);
        string encodedSecret;
        try
        {
            encodedSecret = File.ReadAllText(secretPath);
        }
        catch (Exception failure) when (failure is IOException or UnauthorizedAccessException or NotSupportedException)
        {
            throw new InvalidOperationException("The authenticated mobile debug launch secret is unavailable.", failure);
        }
        finally
        {
            // The secret file is deleted whether or not reading succeeded, so a launch secret can
            // be consumed only once. An IOException during deletion is ignored.
            try { File.Delete(secretPath); } catch (IOException) { }
        }
        byte[] secret = MobileDebugTransportContract.ParseSecret(encodedSecret);
        try
        {
            // The lowercase hex SHA-256 of the bytecode goes into the client identity next to the
            // session, version and bundle.
            string bytecodeSha256 = Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(bytecodePath))).ToLowerInvariant();
            var identity = new MobileDebugClientIdentity(sessionId, VM.VM.DefaultTelsarenVersion, bundleIdentifier, bytecodeSha256, secret);
            var transport = new AuthenticatedMobileDebugClientTransport(hostName, port, certificatePin, identity);
            try
            {
                // The timeout is passed in milliseconds. On failure the transport is disposed
                // before rethrowing, so only a connected transport is handed to the new instance.
                transport.Connect((int)(connectTimeout ?? DefaultConnectTimeout).TotalMilliseconds);
            }
            catch
            {
                transport.Dispose();
                throw;
            }
            return new(host, transport, configurationTimeout ?? DefaultConfigurationTimeout);
        }
        finally
        {
            // The parsed secret bytes are wiped whether the connection succeeded or failed.
            CryptographicOperations.ZeroMemory(secret);
        }
    }

    /// <summary>Install host services around the application entry; execution starts from the native lifecycle.</summary>
    public void AttachToApplication()
    {
        ObjectDisposedException.ThrowIf(Volatile.Read(ref _disposed) != 0, this);
        // These are static hooks, so attaching replaces any host and prepare step installed
        // earlier.
        MobileBootApplication.CreateHost = () => this;
        MobileBootApplication.PrepareExecutionBeforeStart = PrepareAsync;
    }

    public void WriteOutput(string text, bool isError) => _debugger.NotifyOutput(text, isError);

    /// <summary>Configure the fresh session, then wait for the app lifecycle to release its worker.</summary>
    internal async Task PrepareAsync(MobileExecutionSession execution)
    {
        ObjectDisposedException.ThrowIf(Volatile.Read(ref _disposed) != 0, this);
        // Only the first execution is claimed; a second call throws without changing _execution.
        if (Interlocked.CompareExchange(ref _execution, execution, null) is not null)
            throw new InvalidOperationException("A native Mobile debugger owns exactly one execution.");
        execution.SetDebuggerBeforeStart(_debugger);
        // The completion observer starts before the failure checks below, so even a rejected start
        // still produces a termination result.
        _ = ObserveCompletionAsync(execution);
        // A stop or lost connection seen before PrepareAsync had an execution to stop is applied
        // here.
        if (Volatile.Read(ref _stopped) != 0)
        {
            execution.Stop();
            throw new IOException("mob.debug.session.lost: The native app stopped before debugger configuration.");
        }
        // The blocking wait runs on the thread pool. Dispose cancels it through _cancel.
        bool configured = await Task.Run(() => _debugger.WaitForInitialConfiguration(_configurationTimeout, _cancel.Token));
        if (!configured)
        {
            // Setting the lost flag makes ObserveCompletionAsync report a lost session unless a
            // more specific error exists.
            Volatile.Write(ref _lost, 1);
            execution.Stop();
            throw new IOException("mob.debug.start.failed: The native app did not receive its initial breakpoint and watchpoint configuration.");
        }
    }

    private async Task ObserveCompletionAsync(MobileExecutionSession execution)
    {
        string? error = null;
        try { await execution.Completion; }
        catch (Exception failure) { error = failure.Message; }
        // Error text is chosen in this order: the completion exception's message, the execution's
        // terminal diagnostic, then the debugger's captured error.
        error ??= execution.TerminalDiagnostic ?? _debugger.CapturedError?.DiagnosticMessage;
        bool lost = Volatile.Read(ref _lost) != 0;
        if (lost && error is null) error = "mob.debug.session.lost: The native app lost its debugger connection.";
        // Any error text gives exit code 1; otherwise the exit code is 0.
        var result = new MobileNativeTermination(error is null ? 0 : 1, error);
        _debugger.NotifyTerminated(result.ExitCode, result.Error);
        _completion.TrySetResult(result);
    }

    private void Stop(bool lost)
    {
        // Loss is not recorded once disposed, so transport failures caused by Dispose are not
        // reported as a lost session.
        if (lost && Volatile.Read(ref _disposed) == 0) Volatile.Write(ref _lost, 1);
        Volatile.Write(ref _stopped, 1);
        // _execution is null when the stop comes before PrepareAsync, which then sees _stopped
        // instead.
        Volatile.Read(ref _execution)?.Stop();
    }

    public void Dispose()
    {
        // Exchange makes Dispose run once. Cancelling first releases a pending configuration wait
        // before the execution is stopped.
        if (Interlocked.Exchange(ref _disposed, 1) != 0) return;
        _cancel.Cancel();
        Stop(lost: false);
        _debugger.Dispose();
        _cancel.Dispose();
    }

    private static Dictionary<string, string> ParseArguments(IEnumerable<string> arguments)
    {
        // Unrecognized tokens are skipped, and a recognized flag consumes the next token as its
        // value, so a repeated flag keeps its last value. For example, ["x",
        // "--telsaren-debug-port", "5000"] gives a port value of "5000".
        var list = arguments as IList<string> ?? arguments.ToList();
        var result = new Dictionary<string, string>(StringComparer.Ordinal);
        for (int i = 0; i < list.Count; i++)
        {
            if (!string.Equals(list[i], HostArgument, StringComparison.Ordinal)
                && !string.Equals(list[i], PortArgument, StringComparison.Ordinal)
                && !string.Equals(list[i], SessionArgument, StringComparison.Ordinal)
                && !string.Equals(list[i], CertificatePinArgument, StringComparison.Ordinal))
                continue;
            // A recognized flag in the last position has no value and throws.
            if (i + 1 >= list.Count) throw new ArgumentException($"Missing value for mobile debug argument '{list[i]}'.");
            result[list[i]] = list[++i];
        }
        return result;
    }

    private static string Required(IReadOnlyDictionary<string, string> values, string name) =>
        values.TryGetValue(name, out string? value) && !string.IsNullOrWhiteSpace(value) ? value : throw new ArgumentException($"Missing mobile debug launch argument '{name}'.");

    private static readonly TimeSpan DefaultConnectTimeout = TimeSpan.FromSeconds(30);
    private static readonly TimeSpan DefaultConfigurationTimeout = TimeSpan.FromSeconds(15);

    private sealed class ObservedTransport(MobileNativeDebugger owner, IDebugTransport inner) : IDebugMessageTransport
    {
        public bool IsConnected => inner.IsConnected;
        public DebugMessage? ReadMessage()
        {
            try
            {
                var message = DebugProtocolSerializer.ReadMessage(inner.Stream);
                // A null message means the stream ended, which counts as loss. A StopCommand is an
                // orderly stop. Either way the message is still returned to the debugger.
                if (message is null or StopCommand) owner.Stop(lost: message is null);
                return message;
            }
            catch
            {
                // Any read failure counts as loss and is rethrown to the caller.
                owner.Stop(lost: true);
                throw;
            }
        }
        public void WriteMessage(DebugMessage message)
        {
            // The pause state reaches the execution before the write, so it is updated even if
            // sending then fails.
            if (message is PausedEvent) owner._execution?.ObserveDebuggerPause(true);
            else if (message is ResumedEvent) owner._execution?.ObserveDebuggerPause(false);
            try { DebugProtocolSerializer.WriteMessage(inner.Stream, message); }
            catch
            {
                owner.Stop(lost: true);
                throw;
            }
        }
        public void Dispose() => inner.Dispose();
    }
}
