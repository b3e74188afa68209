using System.Text.Json;
using System.Text.Json.Serialization;
using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// One scroll step for a layout group; Terminal marks the final step of the sequence.
/// </summary>
public sealed record MobileScrollUpdate(
    long SequenceId,
    Guid PageId,
    MobileLayoutGroupSlot Group,
    double Delta,
    bool Terminal,
    MobileInputKind InputKind)
{
    /// <summary>The touch pull of this step, for pull-to-refresh; null for other input.</summary>
    public MobileScrollPull? Pull { get; init; }
}
