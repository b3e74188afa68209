// Stand-in for the Telsaren debug protocol: the messages between a running app and the tooling,
// each framed as a 4-byte big-endian length followed by that many bytes of UTF-8 JSON.
using System.Buffers.Binary;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Telsaren.DebugProtocol;

[JsonPolymorphic(TypeDiscriminatorPropertyName = "type")]
[JsonDerivedType(typeof(ClientHello), "hello")]
[JsonDerivedType(typeof(ConfigurationDoneCommand), "configurationDone")]
[JsonDerivedType(typeof(StopCommand), "stop")]
[JsonDerivedType(typeof(OutputEvent), "output")]
[JsonDerivedType(typeof(TerminatedEvent), "terminated")]
public abstract record DebugMessage;

/// <summary>The app's first message: who it is, and proof that it holds the launch secret.</summary>
public sealed record ClientHello(string SessionKey, string TelsarenVersion, string BundleIdentifier, string BytecodeSha256, string Proof) : DebugMessage;
/// <summary>The tooling has sent its initial breakpoint and watchpoint configuration.</summary>
public sealed record ConfigurationDoneCommand : DebugMessage;
public sealed record StopCommand : DebugMessage;
public sealed record OutputEvent(string Text, bool IsError) : DebugMessage;
public sealed record TerminatedEvent(int ExitCode, string? Error) : DebugMessage;
/// <summary>Pause and resume events: the stand-in never pauses, so it never sends them.</summary>
public sealed record PausedEvent : DebugMessage;
public sealed record ResumedEvent : DebugMessage;

public interface IDebugMessageTransport
{
    bool IsConnected { get; }
    /// <summary>The next message, or null once the stream has ended.</summary>
    DebugMessage? ReadMessage();
    void WriteMessage(DebugMessage message);
}

public static class DebugProtocolSerializer
{
    private const int MaximumFrameBytes = 16 * 1024 * 1024;

    /// <summary>Reads one frame; null when the stream ends before a frame starts.</summary>
    public static DebugMessage? ReadMessage(Stream stream)
    {
        Span<byte> header = stackalloc byte[sizeof(int)];
        var read = stream.ReadAtLeast(header, header.Length, throwOnEndOfStream: false);
        if (read == 0) return null;
        if (read < header.Length) throw new EndOfStreamException("The debug stream ended inside a frame header.");
        var length = BinaryPrimitives.ReadInt32BigEndian(header);
        if (length is < 0 or > MaximumFrameBytes) throw new InvalidDataException($"A debug frame of {length} bytes is out of range.");
        var body = new byte[length];
        stream.ReadExactly(body);
        return JsonSerializer.Deserialize<DebugMessage>(body) ?? throw new InvalidDataException("A debug frame held no message.");
    }

    public static void WriteMessage(Stream stream, DebugMessage message)
    {
        var body = JsonSerializer.SerializeToUtf8Bytes(message);
        var frame = new byte[sizeof(int) + body.Length];
        BinaryPrimitives.WriteInt32BigEndian(frame, body.Length);
        body.CopyTo(frame, sizeof(int));
        stream.Write(frame);
        stream.Flush();
    }
}

/// <summary>Who a debugged mobile app is, and the launch secret it was given.</summary>
public sealed class MobileDebugClientIdentity(string sessionKey, string telsarenVersion, string bundleIdentifier, string bytecodeSha256, byte[] secret)
{
    public string SessionKey { get; } = sessionKey;
    public string TelsarenVersion { get; } = telsarenVersion;
    public string BundleIdentifier { get; } = bundleIdentifier;
    public string BytecodeSha256 { get; } = bytecodeSha256;
    /// <summary>The caller's buffer, not a copy: the caller zeroes it once connected.</summary>
    public byte[] Secret { get; } = secret;
}

public static class MobileDebugTransportContract
{
    /// <summary>The launch secret is base64 text, with surrounding whitespace ignored.</summary>
    public static byte[] ParseSecret(string encoded)
    {
        try { return Convert.FromBase64String(encoded.Trim()); }
        catch (FormatException error) { throw new InvalidOperationException("The mobile debug launch secret is not base64.", error); }
    }
}
