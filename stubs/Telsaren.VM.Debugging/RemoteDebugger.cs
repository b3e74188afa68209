// Stand-in for the Telsaren remote debugger: connects to the tooling, sends output and the end of
// the run, and waits for the tooling's initial configuration. It sets no breakpoints or watchpoints.
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Telsaren.DebugProtocol;

namespace Telsaren.VM.Debugging;

public interface IDebugTransport : IDisposable
{
    bool IsConnected { get; }
    Stream Stream { get; }
}

/// <summary>
/// A TCP connection to the tooling at the host and port the app was launched with. Its first frame
/// is a <see cref="ClientHello"/> carrying an HMAC-SHA256 of the session key keyed with the launch
/// secret. The stand-in speaks plain TCP: it does not check the certificate pin.
/// </summary>
public sealed class AuthenticatedMobileDebugClientTransport(string host, int port, string certificatePin, MobileDebugClientIdentity identity)
    : IDebugTransport
{
    private TcpClient? _client;

    /// <summary>The pin the tooling's certificate should match; the plain-TCP stand-in does not check it.</summary>
    public string CertificatePin { get; } = certificatePin;
    public bool IsConnected => _client?.Connected == true;
    public Stream Stream => _client?.GetStream() ?? throw new InvalidOperationException("The debug transport is not connected.");

    public void Connect(int timeoutMilliseconds)
    {
        _client = new TcpClient { NoDelay = true };
        if (!_client.ConnectAsync(host, port).Wait(timeoutMilliseconds))
            throw new TimeoutException($"The debugger at {host}:{port} did not answer within {timeoutMilliseconds} ms.");
        var proof = Convert.ToBase64String(HMACSHA256.HashData(identity.Secret, Encoding.UTF8.GetBytes(identity.SessionKey)));
        DebugProtocolSerializer.WriteMessage(Stream, new ClientHello(identity.SessionKey, identity.TelsarenVersion, identity.BundleIdentifier, identity.BytecodeSha256, proof));
    }

    public void Dispose() => _client?.Dispose();
}

/// <summary>The VM's debugger: reads the tooling's commands on its own thread and reports the run.</summary>
public sealed class RemoteDebugger : IDebugger, IDisposable
{
    private readonly IDebugMessageTransport _transport;
    private readonly ManualResetEventSlim _configured = new();
    private readonly object _writeGate = new();
    private volatile bool _disposed;

    /// <param name="ownsTransport">Ignored: the one caller keeps its transport (false), so the debugger never closes it.</param>
    public RemoteDebugger(IDebugMessageTransport transport, bool ownsTransport)
    {
        _transport = transport;
        new Thread(ReadCommands) { IsBackground = true, Name = "Telsaren debugger" }.Start();
    }

    /// <summary>The error that ended the run, when the VM reported one.</summary>
    public RuntimeError? CapturedError { get; private set; }

    public void ReportError(RuntimeError error) => CapturedError ??= error;

    public bool WaitForInitialConfiguration(TimeSpan timeout, CancellationToken cancellationToken)
    {
        try { return _configured.Wait(timeout, cancellationToken); }
        catch (OperationCanceledException) { return false; }
    }

    public void NotifyOutput(string text, bool isError) => Send(new OutputEvent(text, isError));
    public void NotifyTerminated(int exitCode, string? error) => Send(new TerminatedEvent(exitCode, error));

    /// <summary>A message the lost connection cannot carry is dropped; the transport reports the loss.</summary>
    private void Send(DebugMessage message)
    {
        if (_disposed || !_transport.IsConnected) return;
        try { lock (_writeGate) _transport.WriteMessage(message); }
        catch (Exception error) when (error is IOException or ObjectDisposedException or InvalidOperationException) { }
    }

    private void ReadCommands()
    {
        try
        {
            while (!_disposed && _transport.ReadMessage() is { } message)
                if (message is ConfigurationDoneCommand) _configured.Set();
                else if (message is StopCommand) return;
        }
        catch (Exception error) when (error is IOException or ObjectDisposedException or InvalidOperationException or InvalidDataException or System.Text.Json.JsonException) { }
    }

    public void Dispose() => _disposed = true;
}
