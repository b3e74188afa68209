// This project's own device contract of duplex audio, not a stand-in: it is written from what the
// mobile standard library (006) calls. A mobile host implements it for the mobile standard library.
namespace Telsaren.VM;

/// <summary>One captured block of PCM audio, numbered in capture order.</summary>
public sealed record MobileAudioCaptureFrame(long Sequence, byte[] PCM);

/// <summary>A full-duplex audio device: captures frames and plays queued PCM.</summary>
public interface IMobileDuplexAudioDevice
{
    bool Available { get; }
    bool Running { get; }
    bool Muted { get; set; }
    bool BargeInEnabled { get; set; }
    bool AllowsBackgroundAudio { get; }
    long PlaybackGeneration { get; }
    long RenderedFrames { get; }
    event Action<string> StateChanged;
    event Action<long, long> BargeIn;
    Task<bool> StartAsync();
    Task<MobileAudioCaptureFrame?> ReceiveAsync();
    void Stop();
    bool TryQueuePlayback(byte[] pcm, long sequence);
    long FlushPlayback();
    void SetForeground(bool foreground);
}
