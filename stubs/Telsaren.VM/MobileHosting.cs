// This project's own VM hosting contract, not a stand-in: it is written from what the Mobile Preview
// (001) and the mobile standard library (006) call. Through it a mobile host (the Mobile Preview, a
// native app) gives the mobile standard library its storage roots, checkpoint storage and output.
namespace Telsaren.VM.Hosting;

/// <summary>The storage roots of one mobile app. Resources is the read-only bundle.</summary>
public sealed record MobileStoragePaths(string Documents, string ApplicationData, string Temporary, string Resources);

/// <summary>A message box the script asked for that the presentation could not show.</summary>
public sealed record MobileMessageBoxRequest(string Message);

/// <summary>Services a mobile host supplies to the execution it runs.</summary>
public interface IMobileHostServices
{
    MobileStoragePaths Paths { get; }
    IMobileCheckpointStore Checkpoints { get; }
    void WriteOutput(string text, bool isError);

    /// <summary>True when the host has no presentation attached, so messages go to the host.</summary>
    bool Detached => false;

    /// <summary>Shows a message without the app's presentation; by default it goes to the output.</summary>
    void MessageBox(MobileMessageBoxRequest request) => WriteOutput(request.Message + Environment.NewLine, false);
}

/// <summary>Durable storage of tagged checkpoint records, one record per token.</summary>
public interface IMobileCheckpointStore
{
    ValueTask<byte[]?> ReadAsync(string token, CancellationToken cancellationToken = default);
    ValueTask WriteAsync(string token, long revision, ReadOnlyMemory<byte> record, CancellationToken cancellationToken = default);
    ValueTask InvalidateAsync(string token, CancellationToken cancellationToken = default);
    Task FlushAsync();
}

/// <summary>A host that owns a duplex audio device (microphone and speaker).</summary>
public interface IMobileDuplexAudioHost
{
    Func<IMobileDuplexAudioDevice> CreateDuplexAudioDevice { get; }
}
