/*
 * Turns pointer press, move, release and capture-loss calls into per-pointer input sequences bound
 * to registered targets, and reports the results as gesture, scroll, decision and cancellation
 * events. Each pointer id maps to one Contact that wraps a MobileInputSequence. Press creates the
 * contact, Move and Release pass it through Feed and Apply, and every cancellation path goes
 * through CancelContact before the entry is removed. A new press cancels any other contact on the
 * same page, so each page holds at most one contact. When a scroll is released, a per-page
 * Momentum can take over and tick on scheduled frames until its velocity decays or something stops
 * it.
 */
using Avalonia.Threading;
using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

public sealed class MobileInputRouter
{
    /// <summary>
    /// Maximum gap in milliseconds between two canvas taps on the same target for them to count as
    /// a double press; EmitDoublePress also requires the taps to land within MovementSlop.
    /// </summary>
    public const double DoubleTapMilliseconds = 350;
    /// <summary>
    /// Exponential decay rate per millisecond of animation clock, used by TickMomentum; at this
    /// rate the velocity halves about every 347 ms.
    /// </summary>
    private const double MomentumDecay = .002;
    /// <summary>
    /// Momentum ends once the absolute velocity, in scroll units per millisecond, drops below this.
    /// </summary>
    private const double MomentumStopSpeed = .01;
    /// <summary>
    /// UpdateMetrics can replace this value; sequences read it when they are created in Press.
    /// </summary>
    private MobileInteractionMetrics _metrics;
    private readonly Func<long> _clock;
    /// <summary>
    /// Takes an action and a delay in milliseconds; callers dispose the returned handle to drop a
    /// pending long-press or frame callback.
    /// </summary>
    private readonly Func<Action, double, IDisposable> _schedule;
    private readonly Func<Action, IDisposable> _scheduleFrame;
    private readonly Func<double> _animationClock;
    private readonly Dictionary<Guid, Momentum> _momentum = new();
    /// <summary>
    /// Keyed by pointer id, so each pointer has one live contact.
    /// </summary>
    private readonly Dictionary<long, Contact> _contacts = new();
    private readonly Dictionary<Guid, MobileInputTarget> _targets = new();
    private readonly Dictionary<Guid, (long At, MobileInputPoint Position)> _lastTaps = new();
    /// <summary>
    /// Incremented on each press to give every contact a SequenceId that ties its gestures and
    /// scroll updates together.
    /// </summary>
    private long _nextSequence;

    public event Action<MobileGestureRecognition>? GestureRecognised;
    public event Action<MobileScrollUpdate>? Scrolled;
    public event Action<MobileInputDecision, MobileInputTarget, long>? ContactDecided;
    public event Action<MobileInputCancellationReason, long>? SequenceCancelled;

    public MobileInputRouter(MobileInteractionMetrics metrics, Func<long>? clock = null,
        Func<Action, double, IDisposable>? schedule = null,
        Func<Action, IDisposable>? scheduleFrame = null,
        Func<double>? animationClock = null)
    {
        _metrics = metrics;
        _clock = clock ?? (() => Environment.TickCount64);
        _schedule = schedule ?? ScheduleOnDispatcher;
        // Without a frame scheduler, momentum frames run on a 16 ms timer, about 60 per second.
        _scheduleFrame = scheduleFrame ?? (action => _schedule(action, 16));
        // Defaults to the tick clock, so momentum timing is in milliseconds unless a separate
        // clock is injected.
        _animationClock = animationClock ?? (() => _clock());
    }
    /// <summary>
    /// Returns a copied array, so callers can enumerate it while targets are registered or removed.
    /// </summary>
    public IReadOnlyCollection<MobileInputTarget> Targets => _targets.Values.ToArray();
    public int ActiveContacts => _contacts.Count;
    public MobileInteractionMetrics Metrics => _metrics;
    public void UpdateMetrics(MobileInteractionMetrics metrics)
    {
        ArgumentNullException.ThrowIfNull(metrics);
        if (metrics.Validate().Count > 0) throw new ArgumentException("The interaction metrics are invalid.", nameof(metrics));
        if (metrics == _metrics) return;
        // Cancels every contact and momentum before the swap, so no in-flight sequence keeps
        // running on the old metrics.
        Cancel(MobileInputCancellationReason.CoordinateSpace);
        _metrics = metrics;
    }
    public void RegisterTarget(MobileInputTarget target)
    { ArgumentNullException.ThrowIfNull(target); ArgumentNullException.ThrowIfNull(target.Token); _targets[target.TargetId] = target; }
    public bool UnregisterTarget(Guid targetId, Guid pageId)
    {
        if (!_targets.TryGetValue(targetId, out var target) || target.PageId != pageId) return false;
        // Cancels every contact and momentum on the page, not just this target's.
        Cancel(MobileInputCancellationReason.Disposal, pageId);
        return _targets.Remove(targetId);
    }
    public MobileInputDecision? Press(long pointerId, Guid targetId, MobileInputPoint position, MobileInputKind inputKind,
        MobileLayoutGroupSlot? group, bool isInside, bool gestureEligible = true, long? timestampMs = null, double? scrollY = null)
    {
        // A contact left over on the same pointer id, for example after a missed release, is
        // cancelled as capture loss before the new one starts.
        if (_contacts.TryGetValue(pointerId, out var stale))
        {
            CancelContact(stale, MobileInputCancellationReason.CaptureLoss);
            _contacts.Remove(pointerId);
        }
        // An unknown target or a null token yields null without starting a sequence.
        if (!_targets.TryGetValue(targetId, out var target) || target.Token() is not { } token) return null;
        StopScrollMomentum(target.PageId);
        // ToArray takes a snapshot because the loop removes from the dictionary it enumerates.
        foreach (var existing in _contacts.Values.Where(c => c.Target.PageId == target.PageId).ToArray())
        {
            CancelContact(existing, MobileInputCancellationReason.SecondContact);
            _contacts.Remove(existing.Sequence.Begin.PointerId);
        }
        // When the target is drag-capable, an unset HorizontalDragEligible callback counts as
        // eligible, because only an explicit false rejects it.
        var sequence = new MobileInputSequence(_metrics, target.ClaimsContact?.Invoke() == true,
            target.DragCapable ? target.HorizontalDragEligible?.Invoke(position) != false : false);
        var sample = new MobileInputSample(pointerId, target.Source, inputKind, MobileInputPhase.Began, position,
            timestampMs ?? _clock(), token, isInside);
        var decision = sequence.BeginContact(sample);
        var contact = new Contact(sequence, target, inputKind, group, ++_nextSequence,
            gestureEligible && target.GestureEligible, sequence.ClaimsAllDrags)
        {
            LastY = scrollY ?? position.Y
        };
        // Seeds the scroll-sample window with the press position, so release velocity can span the
        // whole gesture when it is shorter than 100 ms.
        contact.ScrollSamples.Add((sample.TimestampMilliseconds, contact.LastY));
        _contacts.Add(pointerId, contact);
        // Contacts that are not gesture-eligible report each decision through ContactDecided
        // instead of through gesture events.
        if (!contact.GestureEligible) ContactDecided?.Invoke(decision, target, pointerId);
        if (contact.ClaimsContact && !decision.Cancelled) EmitGesture(contact, MobileGestureKind.TouchPressed, sample);
        if (contact.GestureEligible && MobileInputSequence.IsLongPressSource(target.Source))
        {
            // The due time is fixed from the press timestamp; for example, a press at 10000 with a
            // 500 ms long press is due at 10500. LongPressDue uses it to reschedule if the timer
            // fires early.
            var dueAt = sample.TimestampMilliseconds + (long)_metrics.LongPressMilliseconds;
            contact.LongPressTimer = _schedule(() => LongPressDue(pointerId, dueAt), _metrics.LongPressMilliseconds);
        }
        return decision;
    }
    public MobileInputDecision? Move(long pointerId, MobileInputPoint position, bool isInside, long? timestampMs = null, double? scrollY = null) =>
        Feed(pointerId, position, isInside, MobileInputPhase.Moved, (contact, token, timestamp) =>
            contact.Sequence.MoveContact(Sample(contact, pointerId, MobileInputPhase.Moved, position, timestamp, token, isInside)), timestampMs, scrollY);
    public MobileInputDecision? Release(long pointerId, MobileInputPoint position, bool isInside, long? timestampMs = null, double? scrollY = null)
    {
        var result = Feed(pointerId, position, isInside, MobileInputPhase.Ended, (contact, token, timestamp) =>
            contact.Sequence.EndContact(Sample(contact, pointerId, MobileInputPhase.Ended, position, timestamp, token, isInside)), timestampMs, scrollY);
        // Release removes the contact whenever the pointer was known, whether the sequence ended
        // normally or was cancelled.
        if (result is not null) _contacts.Remove(pointerId);
        return result;
    }
    public MobileInputCancellationReason? CaptureLost(long pointerId)
    {
        if (!_contacts.TryGetValue(pointerId, out var contact)) return null;
        CancelContact(contact, MobileInputCancellationReason.CaptureLoss);
        _contacts.Remove(pointerId);
        return MobileInputCancellationReason.CaptureLoss;
    }
    public int Cancel(MobileInputCancellationReason reason, Guid? pageId = null)
    {
        // Momentum on the matching pages stops first; the returned count covers contacts only.
        foreach (var page in _momentum.Keys.Where(page => !pageId.HasValue || page == pageId.Value).ToArray()) StopScrollMomentum(page);
        var count = 0;
        foreach (var contact in _contacts.Values.Where(c => !pageId.HasValue || c.Target.PageId == pageId.Value).ToArray())
        { CancelContact(contact, reason); _contacts.Remove(contact.Sequence.Begin.PointerId); count++; }
        return count;
    }
    public void DisposeAll()
    {
        Cancel(MobileInputCancellationReason.Disposal);
        _targets.Clear();
    }

    private MobileInputDecision? Feed(long pointerId, MobileInputPoint position, bool isInside, MobileInputPhase phase,
        Func<Contact, MobileBindingToken, long, MobileInputDecision> step, long? timestampMs, double? scrollY)
    {
        if (!_contacts.TryGetValue(pointerId, out var contact)) return null;
        // A null token means the target's page binding is gone, so the contact is cancelled as a
        // page replacement.
        if (contact.Target.Token() is not { } token)
        {
            CancelContact(contact, MobileInputCancellationReason.PageReplacement);
            _contacts.Remove(pointerId);
            return null;
        }
        var decision = step(contact, token, timestampMs ?? _clock());
        Apply(contact, decision, scrollY ?? position.Y);
        // Cancelled contacts are dropped here; Release removes the others once they end.
        if (decision.Cancelled) _contacts.Remove(pointerId);
        return decision;
    }
    private static MobileInputSample Sample(Contact contact, long pointerId, MobileInputPhase phase,
        MobileInputPoint position, long timestamp, MobileBindingToken token, bool isInside) =>
        new(pointerId, contact.Target.Source, contact.InputKind, phase, position, timestamp, token, isInside);

    private void LongPressDue(long pointerId, long dueAt)
    {
        // Does nothing once the sequence has left Pending, for example because a scroll, tap or
        // cancellation already decided it.
        if (!_contacts.TryGetValue(pointerId, out var c) || c.Sequence.Owner != MobileInputOwner.Pending) return;
        var now = _clock();
        // If the timer fired before the due time, it is rescheduled for the remaining
        // milliseconds.
        if (now < dueAt)
        {
            c.LongPressTimer?.Dispose();
            c.LongPressTimer = _schedule(() => LongPressDue(pointerId, dueAt), dueAt - now);
            return;
        }
        var token = c.Sequence.Begin;
        // A synthetic Moved sample at the press position lets the sequence decide a long press by
        // elapsed time alone; its timestamp is kept no earlier than the press.
        var sample = Sample(c, pointerId, MobileInputPhase.Moved, token.SourceLocalPosition, Math.Max(now, token.TimestampMilliseconds), token.Binding, true);
        var decision = c.Sequence.MoveContact(sample);
        // This decision does not go through Apply, so LongPressed is the only event emitted here.
        if (decision.LongPress)
        {
            c.LongPressTimer?.Dispose();
            c.LongPressTimer = null;
            EmitGesture(c, MobileGestureKind.LongPressed, decision.Snapshot);
        }
    }
    private void Apply(Contact contact, MobileInputDecision decision, double scrollY)
    {
        var timestamp = decision.Snapshot.TimestampMilliseconds;
        contact.ScrollSamples.Add((timestamp, scrollY));
        // Keeps roughly the last 100 ms of samples and always at least one. With samples at 0, 50
        // and 120, the one at 0 is dropped when 120 arrives.
        while (contact.ScrollSamples.Count > 1 && timestamp - contact.ScrollSamples[0].At > 100)
            contact.ScrollSamples.RemoveAt(0);
        var terminal = decision.Snapshot.Phase == MobileInputPhase.Ended;
        // Any settled outcome makes the long-press timer pointless, so it is disposed.
        var cleanupTimer = decision.Cancelled || decision.LongPress || decision.Tap || decision.Owner != MobileInputOwner.Pending;
        if (cleanupTimer)
        { contact.LongPressTimer?.Dispose(); contact.LongPressTimer = null; }
        if (decision.Cancelled)
        {
            SequenceCancelled?.Invoke(decision.CancellationReason!.Value, contact.Sequence.Begin.PointerId);
            if (!contact.GestureEligible) ContactDecided?.Invoke(decision, contact.Target, contact.Sequence.Begin.PointerId);
            // A contact cancelled while scrolling sends a terminal update with zero delta, so
            // listeners can close the scroll.
            if (decision.Owner == MobileInputOwner.Scroll) Scrolled?.Invoke(Scroll(contact, 0, true));
            return;
        }
        if (contact.ClaimsContact)
        {
            if (decision.Snapshot.Phase == MobileInputPhase.Moved) EmitGesture(contact, MobileGestureKind.TouchMoved, decision.Snapshot);
            else if (decision.Snapshot.Phase == MobileInputPhase.Ended) EmitGesture(contact, MobileGestureKind.TouchReleased, decision.Snapshot);
        }
        if (decision.LongPress) EmitGesture(contact, MobileGestureKind.LongPressed, decision.Snapshot);
        else if (decision.Tap)
        {
            EmitGesture(contact, MobileGestureKind.Tapped, decision.Snapshot);
            EmitDoublePress(contact, decision.Snapshot);
        }
        if (!contact.GestureEligible) ContactDecided?.Invoke(decision, contact.Target, contact.Sequence.Begin.PointerId);
        if (decision.Owner == MobileInputOwner.Scroll)
        {
            // Positive when the scroll position decreases; for example, LastY 300 and scrollY 280
            // give a delta of 20.
            var delta = contact.LastY - scrollY;
            contact.LastY = scrollY;
            // When momentum starts, the release update is not terminal; StopScrollMomentum sends
            // the terminal update later.
            var momentum = terminal ? BeginMomentum(contact, decision.Snapshot.Binding, timestamp) : null;
            Scrolled?.Invoke(Scroll(contact, delta, terminal && momentum is null));
            if (momentum is not null) ScheduleMomentum(momentum);
        }
    }
    private Momentum? BeginMomentum(Contact contact, MobileBindingToken token, long timestamp)
    {
        // Flings start only for primary-action contacts with at least two samples in the window.
        if (contact.InputKind != MobileInputKind.PrimaryAction || contact.ScrollSamples.Count < 2) return null;
        var first = contact.ScrollSamples[0];
        var elapsed = timestamp - first.At;
        if (elapsed <= 0) return null;
        // Apply has already set LastY to the release position. Starting at 300 at t=1000 and
        // releasing at 240 at t=1080 gives 60/80 = 0.75, clamped to ±8.
        var velocity = Math.Clamp((first.X - contact.LastY) / elapsed, -8, 8);
        if (Math.Abs(velocity) < .05) return null;
        var momentum = new Momentum(contact, token, velocity, _animationClock());
        // Replaces any earlier momentum for the page; ticks of the replaced one then fail the
        // identity check.
        _momentum[contact.Target.PageId] = momentum;
        return momentum;
    }
    private void ScheduleMomentum(Momentum momentum)
    {
        var page = momentum.Contact.Target.PageId;
        // Schedules the next frame only if this momentum is still the current one for its page.
        if (_momentum.GetValueOrDefault(page) != momentum) return;
        momentum.Timer = _scheduleFrame(() => TickMomentum(momentum));
    }
    private void TickMomentum(Momentum momentum)
    {
        var page = momentum.Contact.Target.PageId;
        if (_momentum.GetValueOrDefault(page) != momentum) return;
        momentum.Timer?.Dispose();
        momentum.Timer = null;
        var now = _animationClock();
        // Stops if the page's token changed since the fling began or if the fling has run for 5
        // seconds.
        if (momentum.Contact.Target.Token() != momentum.Token || now - momentum.Started >= 5000)
        { StopScrollMomentum(page); return; }
        // Negative elapsed time is clamped to zero.
        var elapsed = Math.Max(0, now - momentum.LastTick);
        momentum.LastTick = now;
        var remaining = Math.Exp(-MomentumDecay * elapsed);
        // The distance is the integral of the decaying velocity over the frame. Velocity 0.75 over
        // 16 ms gives remaining ≈ 0.9685 and delta ≈ 11.8, leaving velocity ≈ 0.726.
        var delta = momentum.Velocity * (1 - remaining) / MomentumDecay;
        momentum.Velocity *= remaining;
        Scrolled?.Invoke(Scroll(momentum.Contact, delta, false));
        if (Math.Abs(momentum.Velocity) < MomentumStopSpeed) StopScrollMomentum(page);
        else ScheduleMomentum(momentum);
    }
    internal void StopScrollMomentum(Guid pageId)
    {
        if (!_momentum.Remove(pageId, out var momentum)) return;
        momentum.Timer?.Dispose();
        // Every stopped momentum ends with a terminal zero-delta update for its contact.
        Scrolled?.Invoke(Scroll(momentum.Contact, 0, true));
    }
    /// <summary>
    /// Callers must remove the contact from _contacts themselves.
    /// </summary>
    private MobileInputCancellationReason CancelContact(Contact contact, MobileInputCancellationReason reason)
    {
        contact.LongPressTimer?.Dispose();
        contact.LongPressTimer = null;
        var decision = contact.Sequence.Cancel(reason);
        // Raised unconditionally, while ContactDecided also requires the sequence to report
        // cancellation.
        SequenceCancelled?.Invoke(reason, contact.Sequence.Begin.PointerId);
        if (decision.Cancelled && !contact.GestureEligible) ContactDecided?.Invoke(decision, contact.Target, contact.Sequence.Begin.PointerId);
        if (decision.Owner == MobileInputOwner.Scroll) Scrolled?.Invoke(Scroll(contact, 0, true));
        return reason;
    }
    private MobileScrollUpdate Scroll(Contact contact, double delta, bool terminal) =>
        new(contact.SequenceId, contact.Target.PageId, contact.Group, delta, terminal, contact.InputKind);
    private void EmitDoublePress(Contact contact, MobileInputSample sample)
    {
        // Only canvas targets detect double presses.
        if (contact.Target.Source != MobileInputSourceKind.Canvas) return;
        var timestamp = sample.TimestampMilliseconds;
        if (_lastTaps.TryGetValue(contact.Target.TargetId, out var previous) &&
            timestamp - previous.At <= DoubleTapMilliseconds &&
            Math.Sqrt(Math.Pow(sample.SourceLocalPosition.X - previous.Position.X, 2) +
                Math.Pow(sample.SourceLocalPosition.Y - previous.Position.Y, 2)) <= _metrics.MovementSlop)
            EmitGesture(contact, MobileGestureKind.DoublePressed, sample);
        // Always records the current tap, so a quick third tap pairs with the second and emits
        // another double press.
        _lastTaps[contact.Target.TargetId] = (timestamp, sample.SourceLocalPosition);
    }
    private void EmitGesture(Contact contact, MobileGestureKind kind, MobileInputSample sample)
    {
        // Non-gesture-eligible contacts never raise GestureRecognised; Press and Apply report them
        // through ContactDecided.
        if (!contact.GestureEligible) return;
        GestureRecognised?.Invoke(new MobileGestureRecognition(contact.SequenceId, contact.Target.PageId, contact.Target.TargetId, contact.Target.Source,
            kind, contact.InputKind, sample.SourceLocalPosition.X, sample.SourceLocalPosition.Y,
            sample.TimestampMilliseconds, sample.Binding));
    }
    /// <summary>
    /// Avalonia's RunOnce fires the action once on the UI dispatcher after the delay; disposing the
    /// result stops it.
    /// </summary>
    private static IDisposable ScheduleOnDispatcher(Action action, double milliseconds) =>
        DispatcherTimer.RunOnce(action, TimeSpan.FromMilliseconds(milliseconds));

    private sealed class Contact(MobileInputSequence sequence, MobileInputTarget target, MobileInputKind inputKind,
        MobileLayoutGroupSlot? group, long sequenceId, bool gestureEligible, bool claimsContact)
    {
        public readonly MobileInputSequence Sequence = sequence;
        public readonly MobileInputTarget Target = target;
        public readonly MobileInputKind InputKind = inputKind;
        public readonly MobileLayoutGroupSlot? Group = group;
        public readonly long SequenceId = sequenceId;
        public readonly bool GestureEligible = gestureEligible;
        public readonly bool ClaimsContact = claimsContact;
        /// <summary>
        /// Pending long-press callback, null once it has fired, been disposed or never been
        /// scheduled.
        /// </summary>
        public IDisposable? LongPressTimer;
        /// <summary>
        /// Last reported scroll position, used for deltas and for fling velocity.
        /// </summary>
        public double LastY;
        /// <summary>
        /// Timestamped scroll positions; despite its name, the second item holds the scroll
        /// position.
        /// </summary>
        public readonly List<(long At, double X)> ScrollSamples = new();
    }
    private sealed class Momentum(Contact contact, MobileBindingToken token, double velocity, double now)
    {
        public readonly Contact Contact = contact;
        /// <summary>
        /// The target's token captured at release; TickMomentum stops the fling if the current
        /// token differs.
        /// </summary>
        public readonly MobileBindingToken Token = token;
        /// <summary>
        /// Start time on the animation clock, used for the 5-second cap.
        /// </summary>
        public readonly double Started = now;
        public double LastTick = now;
        public double Velocity = velocity;
        public IDisposable? Timer;
    }
}
