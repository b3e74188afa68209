/*
 * Routes pointer presses, moves and releases on registered targets through a per-pointer input
 * sequence, and turns each sequence decision into gesture, scroll, decision and cancellation
 * events. Each pointer id maps to a Contact that holds its sequence, target, long-press timer and
 * recent scroll samples. A new press on a page cancels every other contact on that page and stops
 * its glide, so a page has at most one live contact. Releasing a touch scroll fast enough starts a
 * per-page momentum glide, driven by a frame scheduler, until it decays, the target's token
 * changes or five seconds pass. Clocks and schedulers can be injected and default to the tick
 * count and one-shot Avalonia dispatcher timers. A separate small tracker turns changes in
 * visibility and interactivity into named lifecycle events, and needs Start before Observe.
 */
using Avalonia.Threading;
using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

public sealed class MobileInputRouter
{
    /// <summary>
    /// A second tap on the same canvas target counts as a double press only when it comes no more
    /// than this many milliseconds after the first.
    /// </summary>
    public const double DoubleTapMilliseconds = 350;
    /// <summary>
    /// Decay rate per millisecond for the glide; after a 16 ms frame the velocity is multiplied by
    /// e^-0.032, about 0.9685.
    /// </summary>
    private const double MomentumDecay = 0.002;
    /// <summary>
    /// The glide ends once its absolute velocity, in units per millisecond, drops below this.
    /// </summary>
    private const double MomentumStopSpeed = 0.01;
    /// <summary>
    /// Only samples from the last 100 ms are kept for estimating release velocity.
    /// </summary>
    private const long MomentumSampleMilliseconds = 100;
    /// <summary>
    /// Release velocity is clamped to plus or minus 8 units per millisecond.
    /// </summary>
    private const double MomentumSpeedLimit = 8;
    /// <summary>
    /// Releases slower than this start no glide.
    /// </summary>
    private const double MomentumMinStart = 0.05;

    private MobileInteractionMetrics _metrics;
    private readonly Func<long> _clock;
    private readonly Func<Action, double, IDisposable> _schedule;
    private readonly Func<Action, IDisposable> _scheduleFrame;
    private readonly Func<double> _animationClock;
    /// <summary>
    /// Keyed by page id, so each page has at most one glide and a new one replaces the old.
    /// </summary>
    private readonly Dictionary<Guid, Momentum> _momentum = new();
    /// <summary>
    /// Keyed by pointer id; entries are removed whenever a contact ends or is cancelled.
    /// </summary>
    private readonly Dictionary<long, Contact> _contacts = new();
    private readonly Dictionary<Guid, MobileInputTarget> _targets = new();
    /// <summary>
    /// Last tap time and position for each target, used to detect double presses.
    /// </summary>
    private readonly Dictionary<Guid, (long TimestampMilliseconds, MobileInputPoint Position)> _lastTaps = new();
    /// <summary>
    /// Incremented on every accepted press, so each contact gets a distinct SequenceId for its
    /// gesture and scroll events.
    /// </summary>
    private long _nextSequence;

    public event Action<MobileGestureRecognition>? GestureRecognised;
    public event Action<MobileScrollUpdate>? Scrolled;
    public event Action<MobileInputDecision, MobileInputTarget, long>? ContactDecided;
    public event Action<MobileInputCancellationReason, long>? SequenceCancelled;

    /// <summary>
    /// Unlike UpdateMetrics, the constructor does not validate metrics. The default frame scheduler
    /// goes through _schedule with a 16 ms delay, so an injected schedule also drives glide frames,
    /// and the animation clock falls back to the tick clock.
    /// </summary>
    public MobileInputRouter(
        MobileInteractionMetrics metrics,
        Func<long>? now = null,
        Func<Action, double, IDisposable>? schedule = null,
        Func<Action, IDisposable>? scheduleScrollFrame = null,
        Func<double>? monotonicMilliseconds = null)
    {
        _metrics = metrics;
        _clock = now ?? (() => Environment.TickCount64);
        _schedule = schedule ?? ScheduleOnDispatcher;
        _scheduleFrame = scheduleScrollFrame ?? (action => _schedule(action, 16));
        _animationClock = monotonicMilliseconds ?? (() => _clock());
    }

    /// <summary>
    /// Returns a copied array, so callers can register or unregister targets while enumerating it.
    /// </summary>
    public IReadOnlyCollection<MobileInputTarget> Targets => _targets.Values.ToArray();
    public int ActiveContacts => _contacts.Count;
    /// <summary>
    /// A page counts as scrolling while it has a glide, or a live contact whose sequence is owned
    /// by scroll.
    /// </summary>
    internal bool IsScrolling(Guid pageId) =>
        _momentum.ContainsKey(pageId) ||
        _contacts.Values.Any(contact => contact.Target.PageId == pageId && contact.Sequence.Owner == MobileInputOwner.Scroll);
    public MobileInteractionMetrics Metrics => _metrics;

    /// <summary>
    /// Invalid metrics throw, and metrics equal to the current ones are ignored. Otherwise every
    /// contact and glide is cancelled with CoordinateSpace before the swap, because each live
    /// sequence was built with the old metrics.
    /// </summary>
    public void UpdateMetrics(MobileInteractionMetrics metrics)
    {
        ArgumentNullException.ThrowIfNull(metrics);
        if (metrics.Validate().Count > 0) throw new ArgumentException("The interaction metrics are invalid.", nameof(metrics));
        if (metrics == _metrics) return;
        Cancel(MobileInputCancellationReason.CoordinateSpace);
        _metrics = metrics;
    }

    public void RegisterTarget(MobileInputTarget target)
    {
        ArgumentNullException.ThrowIfNull(target);
        ArgumentNullException.ThrowIfNull(target.Token);
        _targets[target.TargetId] = target;
    }

    /// <summary>
    /// Returns false when the id is unknown or belongs to another page. A successful call cancels
    /// every contact and glide on that page, not only those on this target.
    /// </summary>
    public bool UnregisterTarget(Guid targetId, Guid pageId)
    {
        if (!_targets.TryGetValue(targetId, out var target) || target.PageId != pageId) return false;
        Cancel(MobileInputCancellationReason.Disposal, pageId);
        return _targets.Remove(targetId);
    }

    /// <summary>
    /// A reused pointer id first cancels its old contact with CaptureLoss, even when the press is
    /// then rejected. Returns null without creating a contact if the target is unknown or its token
    /// yields null; otherwise it stops the page's glide and cancels the page's other contacts with
    /// SecondContact.
    /// </summary>
    public MobileInputDecision? Press(
        long pointerId,
        Guid targetId,
        MobileInputPoint position,
        MobileInputKind inputKind,
        MobileLayoutGroupSlot group,
        bool isInside,
        bool gestureEligible = true,
        long? timestampMs = null,
        double? sourceLocalY = null)
    {
        if (_contacts.TryGetValue(pointerId, out var previous))
        {
            CancelContact(previous, MobileInputCancellationReason.CaptureLoss);
            _contacts.Remove(pointerId);
        }

        if (!_targets.TryGetValue(targetId, out var target) || target.Token() is not { } token) return null;
        StopScrollMomentum(target.PageId);
        foreach (var other in _contacts.Values.Where(c => c.Target.PageId == target.PageId).ToArray())
        {
            CancelContact(other, MobileInputCancellationReason.SecondContact);
            _contacts.Remove(other.Sequence.Begin.PointerId);
        }
        // A target is drag-capable only if it says so and its horizontal predicate does not return
        // false; a missing predicate counts as eligible.
        var sequence = new MobileInputSequence(
            _metrics,
            target.ClaimsContact?.Invoke() == true,
            target.DragCapable && target.HorizontalDragEligible?.Invoke(position) != false);
        var snapshot = new MobileInputSample(
            pointerId,
            target.Source,
            inputKind,
            MobileInputPhase.Began,
            position,
            timestampMs ?? _clock(),
            token,
            isInside);
        var decision = sequence.BeginContact(snapshot);
        var contact = new Contact(
            sequence,
            target,
            inputKind,
            group,
            ++_nextSequence,
            gestureEligible && target.GestureEligible,
            sequence.ClaimsAllDrags,
            sourceLocalY ?? position.Y);
        // Seeds the sample history with the press time and start Y, so velocity can be measured
        // after a single move.
        contact.ScrollSamples.Add((snapshot.TimestampMilliseconds, contact.LastY));
        _contacts.Add(pointerId, contact);
        // Contacts that are not gesture-eligible report every decision through ContactDecided
        // instead of gesture events.
        if (!contact.GestureEligible) ContactDecided?.Invoke(decision, target, pointerId);
        if (contact.ClaimsContact && !decision.Cancelled)
            EmitGesture(contact, MobileGestureKind.TouchPressed, snapshot);
        // The due time is stored as an absolute timestamp so LongPressDue can reschedule if its
        // timer fires early; a press at 1000 with 500 ms metrics is due at 1500.
        if (contact.GestureEligible && MobileInputSequence.IsLongPressSource(target.Source))
        {
            var dueAt = snapshot.TimestampMilliseconds + (long)_metrics.LongPressMilliseconds;
            contact.LongPressTimer = _schedule(
                () => LongPressDue(pointerId, dueAt),
                _metrics.LongPressMilliseconds);
        }
        return decision;
    }

    /// <summary>
    /// Returns null when the pointer has no contact; the work happens in Feed.
    /// </summary>
    public MobileInputDecision? Move(
        long pointerId,
        MobileInputPoint position,
        bool isInside,
        long? timestampMs = null,
        double? sourceLocalY = null) =>
        Feed(
            pointerId,
            position,
            isInside,
            MobileInputPhase.Moved,
            (contact, token, timestamp) => contact.Sequence.MoveContact(
                Sample(contact, pointerId, MobileInputPhase.Moved, position, timestamp, token, isInside)),
            timestampMs,
            sourceLocalY);

    /// <summary>
    /// A non-null decision ends the contact; Feed has already removed it if the sequence cancelled.
    /// </summary>
    public MobileInputDecision? Release(
        long pointerId,
        MobileInputPoint position,
        bool isInside,
        long? timestampMs = null,
        double? sourceLocalY = null)
    {
        var decision = Feed(
            pointerId,
            position,
            isInside,
            MobileInputPhase.Ended,
            (contact, token, timestamp) => contact.Sequence.EndContact(Sample(
                contact,
                pointerId,
                MobileInputPhase.Ended,
                position,
                timestamp,
                token,
                isInside)),
            timestampMs,
            sourceLocalY);
        if (decision is not null) _contacts.Remove(pointerId);
        return decision;
    }

    /// <summary>
    /// Returns null when the pointer has no contact; otherwise cancels it with CaptureLoss and
    /// removes it.
    /// </summary>
    public MobileInputCancellationReason? CaptureLost(long pointerId)
    {
        if (!_contacts.TryGetValue(pointerId, out var contact)) return null;
        CancelContact(contact, MobileInputCancellationReason.CaptureLoss);
        _contacts.Remove(pointerId);
        return MobileInputCancellationReason.CaptureLoss;
    }

    /// <summary>
    /// Stops matching glides, then cancels matching contacts, optionally limited to one page. The
    /// returned count covers contacts only, not glides. Both loops iterate copied arrays because
    /// they remove entries from the dictionaries they read.
    /// </summary>
    public int Cancel(MobileInputCancellationReason reason, Guid? pageId = null)
    {
        foreach (var page in _momentum.Keys.Where(p => pageId is null || p == pageId).ToArray())
            StopScrollMomentum(page);
        var count = 0;
        foreach (var contact in _contacts.Values.Where(c => pageId is null || c.Target.PageId == pageId).ToArray())
        {
            CancelContact(contact, reason);
            _contacts.Remove(contact.Sequence.Begin.PointerId);
            count++;
        }
        return count;
    }

    /// <summary>
    /// Cancels all contacts and glides with Disposal, then forgets all targets.
    /// </summary>
    public void DisposeAll()
    {
        Cancel(MobileInputCancellationReason.Disposal);
        _targets.Clear();
    }

    /// <summary>
    /// Shared path for move and release. An unknown pointer gives null. If the target's token now
    /// yields null, the contact is cancelled with PageReplacement and dropped. Otherwise the step
    /// runs with the given or current timestamp, Apply raises the events, and a cancelled contact
    /// is dropped.
    /// </summary>
    private MobileInputDecision? Feed(
        long pointerId,
        MobileInputPoint position,
        bool isInside,
        MobileInputPhase phase,
        Func<Contact, MobileBindingToken, long, MobileInputDecision> step,
        long? timestampMs,
        double? sourceLocalY)
    {
        if (!_contacts.TryGetValue(pointerId, out var contact)) return null;
        if (contact.Target.Token() is not { } token)
        {
            CancelContact(contact, MobileInputCancellationReason.PageReplacement);
            _contacts.Remove(pointerId);
            return null;
        }
        var decision = step(contact, token, timestampMs ?? _clock());
        Apply(contact, decision, sourceLocalY ?? position.Y);
        if (decision.Cancelled) _contacts.Remove(pointerId);
        return decision;
    }

    private static MobileInputSample Sample(
        Contact contact,
        long pointerId,
        MobileInputPhase phase,
        MobileInputPoint position,
        long timestamp,
        MobileBindingToken token,
        bool isInside) =>
        new(pointerId, contact.Target.Source, contact.InputKind, phase, position, timestamp, token, isInside);

    /// <summary>
    /// Does nothing if the contact is gone or its sequence already has an owner. A timer that fires
    /// early is rescheduled for the remaining time; due at 1500 but fired at 1480 waits another 20
    /// ms.
    /// </summary>
    private void LongPressDue(long pointerId, long dueAt)
    {
        if (!_contacts.TryGetValue(pointerId, out var contact) || contact.Sequence.Owner != MobileInputOwner.Pending) return;
        var now = _clock();
        if (now < dueAt)
        {
            contact.LongPressTimer = _schedule(() => LongPressDue(pointerId, dueAt), dueAt - now);
            return;
        }
        var begin = contact.Sequence.Begin;
        // Feeds a synthetic move at the press position with the press binding, so the sequence
        // itself decides the long press from elapsed time; the timestamp is never earlier than the
        // press.
        var decision = contact.Sequence.MoveContact(Sample(
            contact,
            pointerId,
            MobileInputPhase.Moved,
            begin.SourceLocalPosition,
            Math.Max(now, begin.TimestampMilliseconds),
            begin.Binding,
            true));
        // This decision is not passed through Apply; only the LongPressed gesture is raised here.
        if (!decision.LongPress) return;
        contact.LongPressTimer?.Dispose();
        contact.LongPressTimer = null;
        EmitGesture(contact, MobileGestureKind.LongPressed, decision.Snapshot);
    }

    /// <summary>
    /// Applies one sequence decision to a contact and raises the matching events, including scroll
    /// deltas and the start of a glide.
    /// </summary>
    private void Apply(Contact contact, MobileInputDecision decision, double sourceLocalY)
    {
        var timestamp = decision.Snapshot.TimestampMilliseconds;
        contact.ScrollSamples.Add((timestamp, sourceLocalY));
        // Keeps at least one sample and drops those more than 100 ms older than the current one.
        // With samples at 0, 40, 90 and 150, the 0 and 40 samples go and 90 stays.
        while (contact.ScrollSamples.Count > 1 && timestamp - contact.ScrollSamples[0].Timestamp > MomentumSampleMilliseconds)
            contact.ScrollSamples.RemoveAt(0);
        var ended = decision.Snapshot.Phase == MobileInputPhase.Ended;
        // Once the sequence has cancelled, recognised a tap or long press, or taken an owner, the
        // long-press timer is no longer needed.
        var classified = decision.Cancelled || decision.LongPress || decision.Tap ||
            decision.Owner != MobileInputOwner.Pending;
        if (classified)
        {
            contact.LongPressTimer?.Dispose();
            contact.LongPressTimer = null;
        }
        // A cancelled decision raises no gestures; a scroll owner still gets a terminal zero-delta
        // update so consumers can finish.
        if (decision.Cancelled)
        {
            SequenceCancelled?.Invoke(decision.CancellationReason!.Value, contact.Sequence.Begin.PointerId);
            if (!contact.GestureEligible)
                ContactDecided?.Invoke(decision, contact.Target, contact.Sequence.Begin.PointerId);
            if (decision.Owner == MobileInputOwner.Scroll)
                Scrolled?.Invoke(Scroll(contact, 0, true));
            return;
        }
        // Contacts that claim the contact receive raw move and release gestures alongside any
        // recognised ones.
        if (contact.ClaimsContact)
        {
            if (decision.Snapshot.Phase == MobileInputPhase.Moved)
                EmitGesture(contact, MobileGestureKind.TouchMoved, decision.Snapshot);
            else if (decision.Snapshot.Phase == MobileInputPhase.Ended)
                EmitGesture(contact, MobileGestureKind.TouchReleased, decision.Snapshot);
        }
        // A long press takes precedence over a tap, and only taps are checked for double press.
        if (decision.LongPress) EmitGesture(contact, MobileGestureKind.LongPressed, decision.Snapshot);
        else if (decision.Tap)
        {
            EmitGesture(contact, MobileGestureKind.Tapped, decision.Snapshot);
            EmitDoublePress(contact, decision.Snapshot);
        }
        if (!contact.GestureEligible) ContactDecided?.Invoke(decision, contact.Target, contact.Sequence.Begin.PointerId);
        if (decision.Owner == MobileInputOwner.Scroll)
        {
            // Delta is previous Y minus current Y, so a finger moving from 200 to 180 gives +20.
            var delta = contact.LastY - sourceLocalY;
            contact.LastY = sourceLocalY;
            // The glide is created before the Scrolled event so the final update can be sent as
            // non-terminal when a glide follows.
            var momentum = ended ? BeginMomentum(contact, decision.Snapshot.Binding!, timestamp) : null;
            // Momentum carries the glide; the final release must stop there.
            MobileScrollPull? pull = null;
            if (contact.InputKind == MobileInputKind.Touch)
            {
                // Pull data is touch-only: vertical offset from the press, whether it is larger
                // than the horizontal travel, whether this is the first scroll update, and whether
                // the contact ended.
                var offset = sourceLocalY - contact.StartY;
                var travel = decision.Snapshot.SourceLocalPosition.X -
                    contact.Sequence.Begin.SourceLocalPosition.X;
                pull = new MobileScrollPull(offset, Math.Abs(offset) > Math.Abs(travel),
                    !contact.HasScrolled, ended, decision.Snapshot.Binding!);
            }
            contact.HasScrolled = true;
            // Terminal only when the contact ended with no glide; otherwise StopScrollMomentum
            // sends the terminal update later.
            Scrolled?.Invoke(Scroll(contact, delta, ended && momentum is null, pull));
            if (momentum is not null) ScheduleMomentum(momentum);
        }
    }

    /// <summary>
    /// Needs touch input, at least two samples and positive elapsed time. Velocity keeps the same
    /// sign as scroll deltas: oldest Y 300 at 900 ms and last Y 240 at release 1000 ms gives 60/100
    /// = 0.6 per ms, clamped to ±8, and below 0.05 no glide starts.
    /// </summary>
    private Momentum? BeginMomentum(Contact contact, MobileBindingToken token, long timestamp)
    {
        if (contact.InputKind != MobileInputKind.Touch || contact.ScrollSamples.Count < 2) return null;
        var oldest = contact.ScrollSamples[0];
        var elapsed = timestamp - oldest.Timestamp;
        if (elapsed <= 0) return null;
        var velocity = Math.Clamp(
            (oldest.ScrollY - contact.LastY) / elapsed,
            -MomentumSpeedLimit,
            MomentumSpeedLimit);
        if (Math.Abs(velocity) < MomentumMinStart) return null;
        var momentum = new Momentum(contact, token, velocity, _animationClock());
        _momentum[contact.Target.PageId] = momentum;
        return momentum;
    }

    /// <summary>
    /// A glide that is no longer the page's current one is not rescheduled, which lets replaced or
    /// stopped glides die out.
    /// </summary>
    private void ScheduleMomentum(Momentum momentum)
    {
        var pageId = momentum.Contact.Target.PageId;
        if (_momentum.GetValueOrDefault(pageId) != momentum) return;
        momentum.Timer = _scheduleFrame(() => TickMomentum(momentum));
    }

    /// <summary>
    /// Each frame first drops stale glides, then stops if the target token changed or 5000 ms have
    /// passed since the glide started.
    /// </summary>
    private void TickMomentum(Momentum momentum)
    {
        var pageId = momentum.Contact.Target.PageId;
        if (_momentum.GetValueOrDefault(pageId) != momentum) return;
        momentum.Timer?.Dispose();
        momentum.Timer = null;
        var now = _animationClock();
        if (momentum.Contact.Target.Token() != momentum.Token ||
            now - momentum.Started >= 5000)
        {
            StopScrollMomentum(pageId);
            return;
        }
        // A clock that steps backwards gives zero elapsed time and so a zero delta.
        var elapsedMs = Math.Max(0, now - momentum.LastTick);
        momentum.LastTick = now;
        // Exponential glide: v = v0*e^(-k*t) at k = 0.002/ms. The delta is
        // the integral since the last tick so consumers still see additive
        // deltas.
        var factor = Math.Exp(-MomentumDecay * elapsedMs);
        // With velocity 1 and 16 ms elapsed, factor ≈ 0.9685 and delta ≈ 0.0315/0.002 ≈ 15.75; the
        // velocity falls from 1 to below 0.01 after about 2300 ms.
        var delta = momentum.Velocity * (1 - factor) / MomentumDecay;
        momentum.Velocity *= factor;
        Scrolled?.Invoke(Scroll(momentum.Contact, delta, false));
        if (Math.Abs(momentum.Velocity) < MomentumStopSpeed) StopScrollMomentum(pageId);
        else ScheduleMomentum(momentum);
    }

    /// <summary>
    /// Does nothing when the page has no glide. Removing the entry first makes any pending frame
    /// fail the identity check in TickMomentum; consumers then get a terminal zero-delta update.
    /// </summary>
    internal void StopScrollMomentum(Guid pageId)
    {
        if (!_momentum.Remove(pageId, out var momentum)) return;
        momentum.Timer?.Dispose();
        Scrolled?.Invoke(Scroll(momentum.Contact, 0, true));
    }

    /// <summary>
    /// Leaves the contact in _contacts, so callers remove it. SequenceCancelled is raised whatever
    /// the sequence returns, but ContactDecided only when it reports cancellation for a non-gesture
    /// contact. Returns the reason it was given.
    /// </summary>
    private MobileInputCancellationReason CancelContact(Contact contact, MobileInputCancellationReason reason)
    {
        contact.LongPressTimer?.Dispose();
        contact.LongPressTimer = null;
        var decision = contact.Sequence.Cancel(reason);
        SequenceCancelled?.Invoke(reason, contact.Sequence.Begin.PointerId);
        if (decision.Cancelled && !contact.GestureEligible)
            ContactDecided?.Invoke(decision, contact.Target, contact.Sequence.Begin.PointerId);
        if (decision.Owner == MobileInputOwner.Scroll) Scrolled?.Invoke(Scroll(contact, 0, true));
        return reason;
    }

    /// <summary>
    /// Tags each update with the contact's sequence id, page and group slot.
    /// </summary>
    private MobileScrollUpdate Scroll(Contact contact, double delta, bool terminal, MobileScrollPull? pull = null) =>
        new(contact.SequenceId, contact.Target.PageId, contact.Group, delta, terminal,
            contact.InputKind) { Pull = pull };

    /// <summary>
    /// Only canvas targets get double presses. Taps at 1000 and 1300 ms within MovementSlop of each
    /// other give one; taps at 1000 and 1400 ms do not. Every tap is recorded, so a quick third tap
    /// pairs with the second.
    /// </summary>
    private void EmitDoublePress(Contact contact, MobileInputSample sample)
    {
        if (contact.Target.Source != MobileInputSourceKind.Canvas) return;
        var timestamp = sample.TimestampMilliseconds;
        if (_lastTaps.TryGetValue(contact.Target.TargetId, out var previous) &&
            timestamp - previous.TimestampMilliseconds <= DoubleTapMilliseconds &&
            Math.Sqrt(
                Math.Pow(sample.SourceLocalPosition.X - previous.Position.X, 2) +
                Math.Pow(sample.SourceLocalPosition.Y - previous.Position.Y, 2)) <= _metrics.MovementSlop)
            EmitGesture(contact, MobileGestureKind.DoublePressed, sample);
        _lastTaps[contact.Target.TargetId] = (timestamp, sample.SourceLocalPosition);
    }

    private void EmitGesture(Contact contact, MobileGestureKind kind, MobileInputSample sample)
    {
        // Gestures from contacts that are not gesture-eligible are dropped here, so every emit
        // path respects the flag.
        if (!contact.GestureEligible) return;
        GestureRecognised?.Invoke(new MobileGestureRecognition(
            contact.SequenceId,
            contact.Target.PageId,
            contact.Target.TargetId,
            contact.Target.Source,
            kind,
            contact.InputKind,
            sample.SourceLocalPosition.X,
            sample.SourceLocalPosition.Y,
            sample.TimestampMilliseconds,
            sample.Binding));
    }

    /// <summary>
    /// One-shot dispatcher timer; disposing the returned handle stops it before it fires.
    /// </summary>
    private static IDisposable ScheduleOnDispatcher(Action action, double milliseconds) =>
        DispatcherTimer.RunOnce(action, TimeSpan.FromMilliseconds(milliseconds));

    /// <summary>
    /// Per-pointer state: LastY is the Y of the last scroll update, and HasScrolled marks whether
    /// the first scroll pull has been sent.
    /// </summary>
    private sealed class Contact
    {
        public readonly MobileInputSequence Sequence;
        public readonly MobileInputTarget Target;
        public readonly MobileInputKind InputKind;
        public readonly MobileLayoutGroupSlot Group;
        public readonly long SequenceId;
        public readonly bool GestureEligible;
        public readonly bool ClaimsContact;
        public IDisposable? LongPressTimer;
        public readonly double StartY;
        public double LastY;
        public bool HasScrolled;
        /// <summary>
        /// Recent (time, Y) pairs, trimmed to about 100 ms, used only for release velocity.
        /// </summary>
        public readonly List<(long Timestamp, double ScrollY)> ScrollSamples;

        public Contact(
            MobileInputSequence sequence,
            MobileInputTarget target,
            MobileInputKind inputKind,
            MobileLayoutGroupSlot group,
            long sequenceId,
            bool gestureEligible,
            bool claimsContact,
            double startY)
        {
            Sequence = sequence;
            Target = target;
            InputKind = inputKind;
            Group = group;
            SequenceId = sequenceId;
            GestureEligible = gestureEligible;
            ClaimsContact = claimsContact;
            StartY = startY;
            LastY = startY;
            ScrollSamples = new List<(long, double)>();
        }
    }

    /// <summary>
    /// Glide state for one page. Started and LastTick are on the animation clock, and Token is the
    /// binding at release, compared each frame to detect page replacement.
    /// </summary>
    private sealed class Momentum
    {
        public readonly Contact Contact;
        public readonly MobileBindingToken Token;
        public readonly double Started;
        public double LastTick;
        public double Velocity;
        public IDisposable? Timer;

        public Momentum(Contact contact, MobileBindingToken token, double velocity, double now)
        {
            Contact = contact;
            Token = token;
            Started = now;
            LastTick = now;
            Velocity = velocity;
        }
    }
}

/// <summary>
/// Pairs visibility with interactivity; Validate throws for interactive but invisible, the one
/// combination it forbids.
/// </summary>
public readonly record struct MobileVisibility(bool Visible, bool Interactive)
{
    public void Validate()
    {
        if (Interactive && !Visible) throw new ArgumentException("An interactive presentation must be visible.");
    }
}

/// <summary>
/// Start may succeed only once and must come before Observe. Observe reports transitions in the
/// order Deactivated, Backgrounded, Foregrounded, Activated; going from visible and interactive to
/// neither gives Deactivated then Backgrounded.
/// </summary>
public sealed class MobileLifecycle
{
    private bool _started;
    public MobileVisibility State { get; private set; }

    public IReadOnlyList<string> Start(MobileVisibility initial)
    {
        initial.Validate();
        // Validation runs first, so invalid input throws ArgumentException even on a repeated
        // start.
        if (_started) throw new InvalidOperationException("Application startup already completed.");
        _started = true;
        State = initial;
        // Startup reports Activated only when the initial state is interactive, and nothing for a
        // visible-only or hidden start.
        return initial.Interactive ? new[] { "Activated" } : Array.Empty<string>();
    }

    public IReadOnlyList<string> Observe(MobileVisibility next)
    {
        next.Validate();
        if (!_started) throw new InvalidOperationException("Initial navigation must precede lifecycle delivery.");
        var previous = State;
        State = next;
        var events = new List<string>(2);
        if (previous.Interactive && !next.Interactive) events.Add("Deactivated");
        if (previous.Visible && !next.Visible) events.Add("Backgrounded");
        if (!previous.Visible && next.Visible) events.Add("Foregrounded");
        if (!previous.Interactive && next.Interactive) events.Add("Activated");
        return events;
    }
}
