namespace Telsaren.StdLib.Mobile;

/// <summary>
/// After a delivered value, the binding takes Value instead and runs Reset (a return key that
/// clears its field).
/// </summary>
public sealed record MobileValueReset<T>(T Value, Action Reset);

/// <summary>
/// One value shared between a native view and the VM owner. The owner writes it with Set, which
/// hands it to the native side; the view reports its changes through Observe, which queues them for
/// the owner under the binding's token. Either way a value that differs from the last one runs
/// changed (the control's change event).
/// A token is current while the binding is bound (not invalidated or disposed), its generation
/// matches and input is allowed. Each owner write takes a new revision; a view report carrying an
/// older revision is an echo of an earlier write and is refused.
/// </summary>
public sealed class MobileValueBinding<T>
{
    private readonly object _gate = new();
    private readonly MobileVmOwnerQueue _queue;
    private readonly Func<bool> _isOnOwner;
    private readonly Action<MobileBindingToken, T, long>? _postNative;
    private readonly Action? _changed;
    private readonly Func<bool> _inputAllowed;
    private readonly long _lifetime;
    private long _generation = 1, _revision;
    private bool _bound = true, _isDisposed;
    private T _value;

    public MobileValueBinding(long lifetime, T initial, MobileVmOwnerQueue queue, Func<bool> isOnOwner,
        Action<MobileBindingToken, T, long>? postNative, Action? changed, Func<bool> inputAllowed)
    {
        (_lifetime, _value, _queue, _isOnOwner, _postNative, _changed, _inputAllowed) =
            (lifetime, initial, queue, isOnOwner, postNative, changed, inputAllowed);
    }

    public T Value { get { lock (_gate) return _value; } }
    public MobileBindingToken Token { get { lock (_gate) return new(_lifetime, _generation); } }
    public long Revision { get { lock (_gate) return _revision; } }

    public bool IsCurrent(MobileBindingToken token)
    {
        lock (_gate)
            if (_isDisposed || !_bound || token.Lifetime != _lifetime || token.Generation != _generation) return false;
        return _inputAllowed();
    }

    /// <summary>An owner write: the new value takes a new revision and is handed to the native side.</summary>
    public void Set(T value)
    {
        RequireOwner();
        MobileBindingToken token; long revision; bool differs;
        lock (_gate)
        {
            if (_isDisposed) return;
            differs = !EqualityComparer<T>.Default.Equals(_value, value);
            _value = value; revision = ++_revision; token = new(_lifetime, _generation);
        }
        _postNative?.Invoke(token, value, revision);
        if (differs) _changed?.Invoke();
    }

    /// <summary>Stops delivery under the current token until Rebind.</summary>
    public void Invalidate() { lock (_gate) { _bound = false; _generation++; } }

    /// <summary>Issues a new token and hands the current value to the native side again.</summary>
    public void Rebind()
    {
        MobileBindingToken token; T value; long revision;
        lock (_gate)
        {
            if (_isDisposed) return;
            _bound = true; token = new(_lifetime, ++_generation); value = _value; revision = _revision;
        }
        _postNative?.Invoke(token, value, revision);
    }

    public void DisposeOnOwner()
    {
        lock (_gate) { if (_isDisposed) return; _isDisposed = true; _generation++; }
    }

    /// <summary>
    /// A value reported by the native side. Tracking values are coalesced (only the latest of a
    /// drag is applied) and terminal ends a tracking run. On the owner the value is applied, then
    /// commit, delivered and completed run in that order. resolve, when given, decides at delivery
    /// whether and as what the value is accepted.
    /// </summary>
    public MobileEnqueueStatus Observe(MobileBindingToken token, T value, bool tracking = false, bool terminal = false,
        long? revision = null, Action? commit = null, Action? delivered = null, Action? completed = null,
        Func<(bool Accepted, T Value)>? resolve = null, MobileValueReset<T>? reset = null,
        bool expectingSuspendedEcho = false)
    {
        if (!IsCurrent(token)) return MobileEnqueueStatus.RejectedStale;
        // A report answering an owner write older than the latest one is an echo: the owner's value
        // already supersedes it.
        if (revision is { } echo && echo < Revision) return MobileEnqueueStatus.RejectedStale;
        var category = tracking || terminal ? MobileVmWorkCategory.HighFrequencyValue : MobileVmWorkCategory.ValueEvent;
        return _queue.Admit(new MobileVmWork(token, category, "value:" + _lifetime, () =>
        {
            if (!IsCurrent(token)) return;
            var accepted = value;
            if (resolve != null)
            {
                var (ok, resolved) = resolve();
                if (!ok) return;
                accepted = resolved;
            }
            bool differs;
            lock (_gate)
            {
                differs = !EqualityComparer<T>.Default.Equals(_value, accepted);
                _value = accepted;
            }
            if (differs) _changed?.Invoke();
            commit?.Invoke();
            delivered?.Invoke();
            completed?.Invoke();
            if (reset != null) { Set(reset.Value); reset.Reset(); }
        }, terminal));
    }

    private void RequireOwner()
    {
        if (!_isOnOwner()) throw new InvalidOperationException("Binding values are written by the VM owner.");
    }
}
