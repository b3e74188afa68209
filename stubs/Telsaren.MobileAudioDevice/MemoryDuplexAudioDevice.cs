// Stand-in for a phone's full-duplex audio device (microphone and speaker), the
// IMobileDuplexAudioDevice a mobile host creates for DuplexAudio. There is no sound hardware: the
// microphone is a buffer the host feeds with Capture, the speaker is a buffer that Render fills
// from the queued playback. PCM is 16-bit mono, so one frame is 2 bytes.
using System.Threading.Channels;
using Telsaren.VM;

namespace Telsaren.MobileAudioDevice;

public sealed class MemoryDuplexAudioDevice : IMobileDuplexAudioDevice
{
    private const int BytesPerFrame = 2;
    private readonly object _gate = new();
    private readonly Queue<byte[]> _pending = new();
    private Channel<MobileAudioCaptureFrame> _captured = Channel.CreateUnbounded<MobileAudioCaptureFrame>();
    private long _sequence;
    private bool _muted;

    public bool Available => true;
    public bool Running { get; private set; }
    public bool AllowsBackgroundAudio => false;
    public bool BargeInEnabled { get; set; }
    public long PlaybackGeneration { get; private set; }
    public long RenderedFrames { get; private set; }
    /// <summary>What the speaker has played, in order.</summary>
    public MemoryStream Played { get; } = new();

    public event Action<string>? StateChanged;
    public event Action<long, long>? BargeIn;

    public bool Muted
    {
        get => _muted;
        set { if (_muted == value) return; _muted = value; if (Running) StateChanged?.Invoke(value ? "muted" : "running"); }
    }

    public Task<bool> StartAsync()
    {
        lock (_gate)
        {
            if (Running) return Task.FromResult(true);
            Running = true;
            _captured = Channel.CreateUnbounded<MobileAudioCaptureFrame>();
        }
        StateChanged?.Invoke(_muted ? "muted" : "running");
        return Task.FromResult(true);
    }

    public void Stop()
    {
        lock (_gate)
        {
            if (!Running) return;
            Running = false;
            _pending.Clear();
            _captured.Writer.TryComplete();
        }
        StateChanged?.Invoke("stopped");
    }

    /// <summary>The next captured frame, or null once the device has stopped.</summary>
    public async Task<MobileAudioCaptureFrame?> ReceiveAsync()
    {
        var captured = _captured;
        try { return await captured.Reader.ReadAsync().ConfigureAwait(false); }
        catch (ChannelClosedException) { return null; }
    }

    /// <summary>
    /// The microphone hears <paramref name="pcm"/>. A muted or stopped device drops it. With barge-in
    /// on, speech over queued playback flushes that playback and raises BargeIn.
    /// </summary>
    public void Capture(byte[] pcm)
    {
        bool interrupted;
        lock (_gate)
        {
            if (!Running || _muted) return;
            _captured.Writer.TryWrite(new MobileAudioCaptureFrame(++_sequence, [.. pcm]));
            interrupted = BargeInEnabled && _pending.Count > 0;
            if (interrupted) FlushLocked();
        }
        if (interrupted) BargeIn?.Invoke(PlaybackGeneration, RenderedFrames);
    }

    public bool TryQueuePlayback(byte[] pcm, long sequence)
    {
        lock (_gate)
        {
            if (!Running || pcm.Length % BytesPerFrame != 0) return false;
            _pending.Enqueue([.. pcm]);
            return true;
        }
    }

    /// <summary>The speaker plays everything queued; returns the frames it rendered.</summary>
    public long Render()
    {
        lock (_gate)
        {
            long frames = 0;
            while (_pending.TryDequeue(out var pcm))
            {
                Played.Write(pcm);
                frames += pcm.Length / BytesPerFrame;
            }
            RenderedFrames += frames;
            return frames;
        }
    }

    /// <summary>Drops queued playback and starts a new playback generation, which it returns.</summary>
    public long FlushPlayback()
    {
        lock (_gate) return FlushLocked();
    }

    private long FlushLocked()
    {
        _pending.Clear();
        return ++PlaybackGeneration;
    }

    /// <summary>The in-memory device works the same in the foreground and the background.</summary>
    public void SetForeground(bool foreground) { }
}
