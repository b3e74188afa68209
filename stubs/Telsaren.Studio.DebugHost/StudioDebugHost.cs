// Stand-in and example of the Studio's side of a mobile debug session. The Studio's debugger is the
// host: it listens and the app connects. On the Mobile Preview's debug pipe the app is local and sends
// no hello; on the loopback TCP port a native app first proves, with its hello, that it holds the
// launch secret the Studio wrote into its data container. The example sets no breakpoints or
// watchpoints: its initial configuration is configurationDone alone.
using System.IO.Pipes;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Telsaren.DebugProtocol;

namespace Telsaren.Studio.DebugHost;

/// <summary>Where the Studio waits for one app to connect: a named pipe or a loopback TCP port.</summary>
public sealed class StudioDebugListener : IDisposable
{
    private readonly NamedPipeServerStream? _pipe;
    private readonly TcpListener? _tcp;
    private readonly string _sessionKey = "";
    private readonly byte[] _secret = [];

    private StudioDebugListener(NamedPipeServerStream pipe) => _pipe = pipe;

    private StudioDebugListener(TcpListener tcp, string sessionKey, byte[] secret)
    {
        _tcp = tcp;
        _sessionKey = sessionKey;
        _secret = secret;
    }

    /// <summary>Creates the pipe the Mobile Preview is started with (<c>--debug-pipe name</c>).</summary>
    public static StudioDebugListener ListenOnPipe(string pipeName) =>
        new(new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous));

    /// <summary>
    /// Listens on a loopback port the OS chooses, and writes a fresh launch secret (base64) into the
    /// native app's data container, as the file its debugger reads and deletes.
    /// </summary>
    public static StudioDebugListener ListenForNativeApp(string dataContainerPath)
    {
        var secret = RandomNumberGenerator.GetBytes(32);
        Directory.CreateDirectory(dataContainerPath);
        File.WriteAllText(Path.Combine(dataContainerPath, "telsaren-debug-launch-secret"), Convert.ToBase64String(secret));
        var tcp = new TcpListener(IPAddress.Loopback, 0);
        tcp.Start();
        return new(tcp, Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(), secret);
    }

    /// <summary>The <c>--telsaren-debug-*</c> arguments the native app is launched with. The plain-TCP
    /// stand-in has no certificate, so its pin is "none".</summary>
    public string[] NativeLaunchArguments =>
    [
        "--telsaren-debug-host", IPAddress.Loopback.ToString(),
        "--telsaren-debug-port", ((IPEndPoint)_tcp!.LocalEndpoint).Port.ToString(),
        "--telsaren-debug-session", _sessionKey,
        "--telsaren-debug-cert-sha256", "none",
    ];

    /// <summary>Waits for the app. A native app whose hello does not prove this session's secret is refused.</summary>
    public async Task<StudioDebugSession> AcceptAsync(CancellationToken cancellationToken)
    {
        if (_pipe is not null)
        {
            await _pipe.WaitForConnectionAsync(cancellationToken);
            return new(_pipe, _pipe, null);
        }
        var client = await _tcp!.AcceptTcpClientAsync(cancellationToken);
        try
        {
            var hello = DebugProtocolSerializer.ReadMessage(client.GetStream()) as ClientHello
                ?? throw new InvalidDataException("The app did not begin with its hello.");
            var expected = HMACSHA256.HashData(_secret, Encoding.UTF8.GetBytes(_sessionKey));
            if (hello.SessionKey != _sessionKey || !CryptographicOperations.FixedTimeEquals(expected, Convert.FromBase64String(hello.Proof)))
                throw new InvalidDataException("The app's hello does not prove this session's launch secret.");
            return new(client.GetStream(), client, hello);
        }
        catch
        {
            client.Dispose();
            throw;
        }
    }

    public void Dispose()
    {
        _pipe?.Dispose();
        _tcp?.Stop();
    }
}

/// <summary>One connected app: the Studio sends configurationDone and stop, and reads output and the termination notice.</summary>
public sealed class StudioDebugSession(Stream stream, IDisposable connection, ClientHello? hello) : IDisposable
{
    private readonly object _writeGate = new();

    /// <summary>The native app's hello; null on the preview's pipe.</summary>
    public ClientHello? Hello { get; } = hello;

    public void SendConfigurationDone() => Send(new ConfigurationDoneCommand());
    public void SendStop() => Send(new StopCommand());

    private void Send(DebugMessage message)
    {
        lock (_writeGate) DebugProtocolSerializer.WriteMessage(stream, message);
    }

    /// <summary>Hands each output to <paramref name="output"/> until the app's termination notice;
    /// null when the connection ends without one.</summary>
    public TerminatedEvent? ReadUntilTerminated(Action<OutputEvent> output)
    {
        while (DebugProtocolSerializer.ReadMessage(stream) is { } message)
            if (message is OutputEvent text) output(text);
            else if (message is TerminatedEvent terminated) return terminated;
        return null;
    }

    public void Dispose() => connection.Dispose();
}
