/*
 * Immutable records that describe one pointer sample, an input target whose token and optional
 * eligibility checks are supplied as callbacks, and the resulting decision, which carries a
 * snapshot sample.
 */
using System;

#pragma warning disable CS1591

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// IsInside defaults to true, so callers that omit it report the pointer as inside.
/// </summary>
public readonly record struct MobileInputSample(
    long PointerId,
    MobileInputSourceKind Source,
    MobileInputKind InputKind,
    MobileInputPhase Phase,
    MobileInputPoint SourceLocalPosition,
    long TimestampMilliseconds,
    MobileBindingToken Binding,
    bool IsInside = true);

/// <summary>
/// ClaimsContact and HorizontalDragEligible default to null when not supplied.
/// </summary>
public sealed record MobileInputTarget(
    Guid PageId,
    Guid TargetId,
    MobileInputSourceKind Source,
    bool GestureEligible,
    bool DragCapable,
    Func<MobileBindingToken?> Token,
    Func<bool>? ClaimsContact = null,
    Func<MobileInputPoint, bool>? HorizontalDragEligible = null);

/// <summary>
/// CancellationReason is nullable, separate from the Cancelled flag.
/// </summary>
public sealed record MobileInputDecision(
    MobileInputOwner Owner,
    bool Tap,
    bool LongPress,
    bool DragChanged,
    bool DragFinal,
    bool Cancelled,
    MobileInputCancellationReason? CancellationReason,
    MobileInputSample Snapshot);
