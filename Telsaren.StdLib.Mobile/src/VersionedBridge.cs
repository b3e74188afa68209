/*
 * Runs VM work items one at a time on a single owner thread. Admit checks and coalesces each batch
 * under a lock, and DrainOnOwner runs the queued items outside it. Stop, an overload or a throwing
 * item cancels whatever is queued and runs the cleanup callback once. Admit and Stop hand
 * DrainOnOwner to the scheduler only while no drain is marked scheduled.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace Telsaren.StdLib.Mobile;

public sealed record MobileQueueSnapshot(int Essential, int Lifecycle, long Accepted, long Coalesced, long Executed, long Stale, long Cancelled, bool Stopped, bool Faulted);

public sealed class MobileVmOwnerQueue
{
    public const int EssentialCapacity = 256;
    public const int LifecycleCapacity = 32;
    public const string OverloadDiagnostic = "mob.runtime.queue.overloaded";
    private readonly object _gate = new();
    private readonly Action<Action> _schedule;
    private readonly Func<MobileBindingToken, bool> _current;
    private readonly Action<string> _fault;
    private readonly Action _cleanup;
    private readonly LinkedList<MobileVmWork> _pending = new();
    private readonly int _essentialLimit;
    private readonly int _lifecycleLimit;
    /// <summary>
    /// _scheduled stays true from the request for a drain until a drain finds nothing left.
    /// _cleaned keeps cleanup to a single run. _owner is 0 until the first drain records its thread
    /// id.
    /// </summary>
    private bool _scheduled, _stopped, _faulted, _cleanupPending, _cleaned; private int _owner;
    private long _accepted, _coalesced, _executed, _stale, _cancelled;
    public MobileVmOwnerQueue(Action<Action> schedule, Func<MobileBindingToken, bool> current, Action<string> fault, Action cleanup, int essentialCapacity = EssentialCapacity, int lifecycleCapacity = LifecycleCapacity)
    {
        ArgumentNullException.ThrowIfNull(schedule); ArgumentNullException.ThrowIfNull(current); ArgumentNullException.ThrowIfNull(fault); ArgumentNullException.ThrowIfNull(cleanup);
        if (essentialCapacity < 1 || lifecycleCapacity < 1) throw new ArgumentOutOfRangeException(nameof(essentialCapacity));
        (_schedule, _current, _fault, _cleanup, _essentialLimit, _lifecycleLimit) = (schedule, current, fault, cleanup, essentialCapacity, lifecycleCapacity);
    }
    public MobileEnqueueStatus Admit(params MobileVmWork[] batch)
    {
        if (batch.Length == 0) throw new ArgumentException("An admission batch cannot be empty.", nameof(batch));
        foreach (var item in batch) { ArgumentNullException.ThrowIfNull(item); ArgumentNullException.ThrowIfNull(item.Apply); ArgumentNullException.ThrowIfNull(item.Key); if (!Enum.IsDefined(item.Category)) throw new ArgumentOutOfRangeException(nameof(batch)); }
        bool overload=false; bool schedule = false; MobileEnqueueStatus result; lock (_gate)
        {
            if (_stopped) return MobileEnqueueStatus.RejectedStopped;
            // One stale token rejects the whole batch and counts every item in it as stale.
            if (batch.Any(item => !_current(item.Token))) { _stale += batch.Length; return MobileEnqueueStatus.RejectedStale; }
            // The batch is applied to a copy, so either all of it is committed or, on overload,
            // none of it is.
            var proposal = _pending.ToList(); var coalesced = 0;
            foreach (var item in batch)
            {
                // A new high-frequency value, or a terminal item, drops earlier high-frequency
                // items with the same token and key. For example, a queued value for key k
                // followed by a new value for k leaves one item, so coalesced is 1 and the result
                // is Coalesced.
                if (item.Category == MobileVmWorkCategory.HighFrequencyValue || item.Terminal)
                    coalesced += proposal.RemoveAll(old => old.Category == MobileVmWorkCategory.HighFrequencyValue && old.Token == item.Token && old.Key == item.Key);
                proposal.Add(item);
                // Past the combined limit, one of the checks below must fail, so the rest of the
                // batch is skipped. With the default limits this happens at 289 items.
                if (proposal.Count > _essentialLimit + _lifecycleLimit)
                    break;
            }
            var reliable = proposal.Count(item => item.Category == MobileVmWorkCategory.Lifecycle);
            // Overload faults and stops the queue instead of dropping items, and StopLocked marks
            // cleanup as pending.
            if (reliable > _lifecycleLimit || proposal.Count - reliable > _essentialLimit)
            {
                (_faulted, overload, result) = (true, true, MobileEnqueueStatus.Faulted);
                StopLocked();
            }
            else
            {
                _pending.Clear();
                foreach (var work in proposal) _pending.AddLast(work);
                _accepted += batch.Length; _coalesced += coalesced;
                result = coalesced == 0 ? MobileEnqueueStatus.Accepted : MobileEnqueueStatus.Coalesced;
            }
            schedule = MarkScheduled();
        }
        // The fault callback runs outside the lock. The finally still schedules the drain if that
        // callback throws, so cleanup is not lost.
        try { if (overload) _fault(OverloadDiagnostic); }
        finally { if (schedule) Schedule(); }
        return result;
    }
    public void Stop() { bool schedule; lock (_gate) { StopLocked(); schedule = MarkScheduled(); } if (schedule) Schedule(); }
    public MobileQueueSnapshot Snapshot() { lock (_gate) { var lifecycle = _pending.Count(item => item.Category == MobileVmWorkCategory.Lifecycle); return new(_pending.Count - lifecycle, lifecycle, _accepted, _coalesced, _executed, _stale, _cancelled, _stopped, _faulted); } }
    /// <summary>
    /// Discarded items count as cancelled. Cleanup is requested only if it has not run yet.
    /// </summary>
    private void StopLocked() { _stopped = true; _cancelled += _pending.Count; _pending.Clear(); _cleanupPending = !_cleaned; }
    /// <summary>
    /// The embedded assignment makes this true only for the call that sets _scheduled.
    /// </summary>
    private bool MarkScheduled() => !_scheduled && (_pending.Count != 0 || _cleanupPending) && (_scheduled = true);
    /// <summary>
    /// If the scheduler throws, the flag is reset and the queue is stopped, so a later Stop can
    /// retry scheduling cleanup.
    /// </summary>
    private void Schedule() { try { _schedule(DrainOnOwner); } catch { lock (_gate) { _scheduled = false; StopLocked(); } throw; } }
    public void DrainOnOwner()
    {
        var id = Environment.CurrentManagedThreadId;
        // The first drain fixes the owner thread. A drain from any other thread throws.
        lock (_gate) { if (_owner != 0 && _owner != id) throw new InvalidOperationException("Mobile VM owner changed threads."); _owner = id; }
        while (true)
        {
            MobileVmWork? work = null;
            bool cleanup;
            lock (_gate)
            {
                // Pending cleanup is taken before queued work.
                cleanup = _cleanupPending;
                if (cleanup) { _cleanupPending = false; _cleaned = true; }
                else if (_pending.First is { } first) { work = first.Value; _pending.RemoveFirst(); }
                else { _scheduled = false; return; }
            }
            if (cleanup) { _cleanup(); continue; }
            // Tokens are checked again at run time, because they may have gone stale after
            // admission.
            if (!_current(work!.Token)) { lock (_gate) _stale++; continue; }
            try { work.Apply(); lock (_gate) _executed++; }
            catch { lock (_gate) { _faulted = true; StopLocked(); _scheduled = false; } try { _fault("mob.runtime.callback.failed"); } finally { DrainOnOwner(); } throw; }
        }
    }
}
