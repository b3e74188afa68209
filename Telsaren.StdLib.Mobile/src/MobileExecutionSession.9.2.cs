/*
 * Nested helper types for the session: per-stack navigation state, a handle that keeps a VM value
 * pinned while native code holds it, a synchronization context that queues work onto the session,
 * and mutable navigation-event arguments.
 */
using Telsaren.Mobile.Layout;
using Telsaren.VM;

namespace Telsaren.StdLib.Mobile;

public sealed partial class MobileExecutionSession
{
    sealed class StackState(MobileNavigationProjection definition, Value navigator)
    {
        public readonly MobileNavigationProjection Definition = definition;
        public readonly Value Navigator = navigator;
        public readonly List<PageState> Pages = [];
    }

    sealed class NativeRoot : IDisposable
    {
        readonly MobileExecutionSession _session;
        readonly Value _value;
        public NativeRoot(MobileExecutionSession session, Value value)
        {
            // Retains the value in the VM and registers this handle in the session's root set
            // together, so Dispose can undo both.
            _session = session; _value = value; session._vm.RetainValueForNativeStorage(value); session._roots.Add(this);
        }
        /// <summary>
        /// Releases only if the handle was still registered, so a second Dispose releases nothing.
        /// </summary>
        public void Dispose() { if (_session._roots.Remove(this)) _session._vm.ReleaseValueFromNativeStorage(_value); }
    }

    sealed class OwnerContext(MobileExecutionSession session) : SynchronizationContext
    {
        /// <summary>
        /// Queues callbacks as Lifecycle work, while Send throws, so only asynchronous dispatch is
        /// supported.
        /// </summary>
        public override void Post(SendOrPostCallback callback, object? state) =>
            session.Post(() => callback(state), MobileVmWorkCategory.Lifecycle);
        public override void Send(SendOrPostCallback callback, object? state) =>
            throw new InvalidOperationException("Synchronous VM dispatch is forbidden.");
    }

    sealed class NavigationArgs(MobileNavigationKind kind)
    {
        public readonly MobileNavigationKind Kind = kind;
        /// <summary>
        /// Both flags are plain mutable fields that start false.
        /// </summary>
        public bool Writable, Cancel;
    }
}
