/*
 * Tracks at most one back gesture at a time, identified by increasing tokens: Begin opens a
 * Provisional gesture, Progress reports clamped fractions, and Cancel or BeginCommit end the
 * Provisional phase. A CommitPending gesture is finished only by Resolve or by a later Begin.
 * Every finish goes through Complete, which clears state before raising Completed.
 */
namespace Telsaren.StdLib.Mobile;

public sealed class MobileBackGesture
{
    /// <summary>
    /// Tokens start at 1 and only increase, so a token from an earlier gesture never equals _live
    /// again.
    /// </summary>
    private long _nextToken;
    private long? _live;
    private MobileBackPhase _phase = MobileBackPhase.Idle;

    public MobileBackPhase Phase => _phase;

    public long? LiveToken => _live;

    public event Action<long, double>? Progressed;

    public event Action<long, MobileBackOutcome>? Completed;

    public long Begin()
    {
        // A still-live gesture, provisional or committing, is closed as Superseded before the new
        // token is issued.
        if (_live is { } old)
            Complete(old, MobileBackOutcome.Superseded);

        _live = ++_nextToken;
        _phase = MobileBackPhase.Provisional;
        return _live.Value;
    }

    public bool Progress(long token, double fraction)
    {
        // A stale token, such as 1 after Begin has issued 2, or a gesture already committing is
        // ignored and raises no event.
        if (_live != token || _phase != MobileBackPhase.Provisional)
            return false;

        Progressed?.Invoke(token, Math.Clamp(fraction, 0, 1));
        return true;
    }

    public bool Cancel(long token)
    {
        if (_live != token || _phase != MobileBackPhase.Provisional)
            return false;

        Complete(token, MobileBackOutcome.Cancelled);
        return true;
    }

    public bool BeginCommit(long token)
    {
        if (_live != token || _phase != MobileBackPhase.Provisional)
            return false;

        _phase = MobileBackPhase.CommitPending;
        return true;
    }

    public void Resolve(long token, MobileBackOutcome outcome)
    {
        // The outcome is checked before the token, so Cancelled throws even when the token is
        // stale.
        if (outcome is not (MobileBackOutcome.Committed or MobileBackOutcome.Vetoed or MobileBackOutcome.Superseded))
            throw new ArgumentOutOfRangeException(nameof(outcome));
        if (_live != token || _phase != MobileBackPhase.CommitPending)
            return;

        Complete(token, outcome);
    }

    public void Reset()
    {
        // A CommitPending gesture is left live here and still waits for Resolve.
        if (_live is { } old && _phase == MobileBackPhase.Provisional)
            Complete(old, MobileBackOutcome.Superseded);
    }

    private void Complete(long token, MobileBackOutcome outcome)
    {
        // State is cleared before the event, so a handler that calls Begin finds nothing live and
        // does not supersede this token.
        _live = null;
        _phase = MobileBackPhase.Idle;
        Completed?.Invoke(token, outcome);
    }
}
