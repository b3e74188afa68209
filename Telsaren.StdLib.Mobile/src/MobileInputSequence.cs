/*
 * Follows a single pointer contact from Began through Moved to Ended and decides which interaction
 * owns it: tap, long press, drag or scroll. BeginContact must come first. MoveContact and
 * EndContact then check each sample against the saved begin and last samples. Ownership starts
 * Pending and is settled at most once, either during moves or at release. EndContact or Cancel
 * ends the sequence, and only the next BeginContact reopens it.
 */
using System.Runtime.CompilerServices;
using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

public sealed class MobileInputSequence
{
    private readonly double _longPressMilliseconds;
    private readonly double _allowableLongPressMovement;
    /// <summary>
    /// Set from the same MovementSlop as the long-press movement limit, so one distance bounds both
    /// long-press tolerance and the drag/scroll claim.
    /// </summary>
    private readonly double _ownershipSlop;
    private readonly bool _claimsAllDrags;
    private readonly bool? _horizontalDragCapable;
    private MobileInputSample _begin;
    private MobileInputSample _last;
    private MobileInputOwner _owner;
    private bool _active;
    /// <summary>
    /// Set when a long press has already been reported, so EndContact does not report it again.
    /// </summary>
    private bool _longPressDelivered;
    /// <summary>
    /// Once set, MoveContact and EndContact throw, and Cancel only returns a plain decision.
    /// </summary>
    private bool _terminalDelivered;

    public MobileInputSequence(
        MobileInteractionMetrics metrics,
        bool claimsAllDrags = false,
        bool? horizontalDragCapable = null)
    {
        ArgumentNullException.ThrowIfNull(metrics);
        // Any validation error rejects the metrics, so the thresholds below always come from
        // validated values.
        IReadOnlyList<MobileLayoutValidationError> errors = metrics.Validate();
        if (errors.Count > 0)
        {
            throw new ArgumentException("The interaction metrics are invalid.", nameof(metrics));
        }
        _longPressMilliseconds = metrics.LongPressMilliseconds;
        _allowableLongPressMovement = metrics.MovementSlop;
        _ownershipSlop = metrics.MovementSlop;
        _claimsAllDrags = claimsAllDrags;
        _horizontalDragCapable = horizontalDragCapable;
    }

    public bool ClaimsAllDrags => _claimsAllDrags;

    public bool IsActive => _active;

    public MobileInputOwner Owner => _owner;

    public MobileInputSample Begin => _begin;

    public static bool IsLongPressSource(MobileInputSourceKind source)
    {
        // Only these three source kinds can ever become long-press owners.
        return source is MobileInputSourceKind.Button or MobileInputSourceKind.Link or MobileInputSourceKind.ListRow;
    }

    public MobileInputDecision BeginContact(MobileInputSample sample)
    {
        RequirePhase(sample, MobileInputPhase.Began);
        // A second Began during an active contact cancels the current sequence and does not start
        // a new one. The caller must send Began again once this one has ended.
        if (_active)
        {
            return Cancel(MobileInputCancellationReason.SecondContact, sample);
        }
        _begin = sample;
        _last = sample;
        _owner = MobileInputOwner.Pending;
        _active = true;
        _longPressDelivered = false;
        _terminalDelivered = false;
        return Decision(sample);
    }

    public MobileInputDecision MoveContact(MobileInputSample sample)
    {
        RequirePhase(sample, MobileInputPhase.Moved);
        EnsureActive(sample);
        // Updated before the binding check so that a later Cancel without a sample reports the
        // newest position.
        _last = sample;
        if (sample.Binding != _begin.Binding)
        {
            return Cancel(MobileInputCancellationReason.PageReplacement, sample);
        }
        double distance = DistanceFromBegin(sample);
        long elapsed = sample.TimestampMilliseconds - _begin.TimestampMilliseconds;
        // The long press can only be claimed while Pending. For example, with 500 ms and a slop of
        // 10, a Button held 600 ms and moved 4 units becomes LongPress.
        if (_owner == MobileInputOwner.Pending
            && IsLongPressSource(_begin.Source)
            && elapsed >= _longPressMilliseconds
            && distance <= _allowableLongPressMovement)
        {
            _owner = MobileInputOwner.LongPress;
            _longPressDelivered = true;
            return Decision(sample, longPress: true);
        }
        // At or beyond the slop the owner is fixed and later moves keep it. For example, dx 12 and
        // dy 5 give a distance of 13, and horizontal beats vertical. That makes Drag when
        // horizontal dragging applies; a null setting means "is the source a Slider". Otherwise
        // the owner is Scroll.
        if (_owner == MobileInputOwner.Pending && distance >= _ownershipSlop)
        {
            double horizontal = Math.Abs(sample.SourceLocalPosition.X - _begin.SourceLocalPosition.X);
            double vertical = Math.Abs(sample.SourceLocalPosition.Y - _begin.SourceLocalPosition.Y);
            _owner = (_claimsAllDrags || ((_horizontalDragCapable ?? _begin.Source == MobileInputSourceKind.Slider) && horizontal > vertical))
                ? MobileInputOwner.Drag
                : MobileInputOwner.Scroll;
        }
        // Reports a drag change on every move while Drag owns the contact, including the move that
        // claimed it.
        return Decision(sample, dragChanged: _owner == MobileInputOwner.Drag);
    }

    public MobileInputDecision EndContact(MobileInputSample sample)
    {
        RequirePhase(sample, MobileInputPhase.Ended);
        EnsureActive(sample);
        _last = sample;
        if (sample.Binding != _begin.Binding)
        {
            return Cancel(MobileInputCancellationReason.PageReplacement, sample);
        }
        // A release outside cancels only non-moving owners. Drag and Scroll end normally wherever
        // they are released.
        if (!sample.IsInside
            && (_owner == MobileInputOwner.Pending || _owner == MobileInputOwner.LongPress || _owner == MobileInputOwner.Tap))
        {
            return Cancel(MobileInputCancellationReason.ReleasedOutside, sample);
        }
        double distance = DistanceFromBegin(sample);
        long elapsed = sample.TimestampMilliseconds - _begin.TimestampMilliseconds;
        bool tap = false;
        bool longPress = false;
        // Read before the Pending case is resolved, because a Pending contact never becomes Drag
        // at release.
        bool dragFinal = _owner == MobileInputOwner.Drag;
        if (_owner == MobileInputOwner.Pending)
        {
            // Covers a long press that no Moved sample ever reached, such as a still hold released
            // after the threshold.
            if (IsLongPressSource(_begin.Source)
                && elapsed >= _longPressMilliseconds
                && distance <= _allowableLongPressMovement)
            {
                _owner = MobileInputOwner.LongPress;
                longPress = !_longPressDelivered;
                _longPressDelivered = true;
            }
            else if (distance < _ownershipSlop)
            {
                _owner = MobileInputOwner.Tap;
                tap = true;
            }
            else
            {
                // Travelled past the slop without an earlier claim, so the contact ends as Scroll
                // with no tap or long press.
                _owner = MobileInputOwner.Scroll;
            }
        }
        _active = false;
        _terminalDelivered = true;
        return Decision(sample, tap: tap, longPress: longPress, dragFinal: dragFinal);
    }

    public MobileInputDecision Cancel(
        MobileInputCancellationReason reason,
        MobileInputSample? sample = null)
    {
        MobileInputSample current = sample ?? _last;
        // Calling Cancel again, or after EndContact, has no effect. It returns the current owner
        // without the cancel flag.
        if (!_active || _terminalDelivered)
        {
            return Decision(current);
        }
        _active = false;
        _terminalDelivered = true;
        MobileInputOwner previousOwner = _owner;
        _owner = MobileInputOwner.None;
        // Carries the owner that was cancelled, not None, so the receiver knows which interaction
        // to undo.
        return new MobileInputDecision(previousOwner, false, false, false, false, true, reason, current);
    }

    private double DistanceFromBegin(MobileInputSample sample)
    {
        double dx = sample.SourceLocalPosition.X - _begin.SourceLocalPosition.X;
        double dy = sample.SourceLocalPosition.Y - _begin.SourceLocalPosition.Y;
        // Euclidean distance in source-local coordinates; for example, dx 3 and dy 4 give 5.
        return Math.Sqrt((dx * dx) + (dy * dy));
    }

    private MobileInputDecision Decision(
        MobileInputSample sample,
        bool tap = false,
        bool longPress = false,
        bool dragChanged = false,
        bool dragFinal = false)
    {
        // Always a non-cancel decision with no reason; only Cancel builds one with that flag set.
        return new MobileInputDecision(_owner, tap, longPress, dragChanged, dragFinal, false, null, sample);
    }

    private static void RequirePhase(MobileInputSample sample, MobileInputPhase expected)
    {
        if (sample.Phase != expected)
        {
            throw new ArgumentException($"Expected {expected}, got {sample.Phase}.", nameof(sample));
        }
    }

    private void EnsureActive(MobileInputSample sample)
    {
        // Equal timestamps are allowed. Only a sample older than the last one, a different pointer
        // or source, or an ended sequence is rejected.
        if (!_active || _terminalDelivered)
        {
            throw new InvalidOperationException("The input sequence is not active.");
        }
        if (sample.PointerId != _begin.PointerId || sample.Source != _begin.Source)
        {
            throw new InvalidOperationException("The sample does not belong to the active input sequence.");
        }
        if (sample.TimestampMilliseconds < _last.TimestampMilliseconds)
        {
            throw new InvalidOperationException("Input timestamps must be monotonic.");
        }
    }
}
