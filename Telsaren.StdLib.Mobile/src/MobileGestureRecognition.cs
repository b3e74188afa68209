/*
 * Immutable record of one recognized gesture: its sequence, page and target, source and input
 * kinds, position, timestamp and binding token.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Telsaren.StdLib.Mobile;

public sealed record MobileGestureRecognition(
    long SequenceId,
    Guid PageId,
    Guid TargetId,
    MobileInputSourceKind Source,
    MobileGestureKind Gesture,
    MobileInputKind InputKind,
    double X,
    double Y,
    long TimestampMilliseconds,
    MobileBindingToken Token);
