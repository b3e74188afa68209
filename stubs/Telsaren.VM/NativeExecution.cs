// Stand-in for the Telsaren VM's native-operation protocol: a script task that native work settles
// later, through callbacks that run on the VM thread.
using Telsaren.Compiler;

namespace Telsaren.VM;

public interface IExecutionNativeOperation
{
    /// <summary>The script task the operation settles.</summary>
    Value BorrowedTask { get; }
    void Cancel();
    void Fail(RuntimeError error);
    void PostResult(Func<ITelsarenExecution, Value> result);
    void PostFailure(RuntimeError error);
    void PostCancellation();
}

public interface IExecutionNativeCallbacks : IDisposable;

public sealed class NativeExecution
{
    private readonly VM _vm;
    internal NativeExecution(VM vm) => _vm = vm;

    /// <summary>Starts an operation; the stand-in has no collector, so <paramref name="roots"/> need no rooting.</summary>
    public IExecutionNativeOperation BeginNativeOperation(ReadOnlySpan<Value> roots = default, Action? completed = null) =>
        new Operation(_vm, completed);

    public Value CreateCompletedTask(Value result = default)
    {
        var task = new TelsarenTask();
        task.Complete(result);
        return Value.Task(task);
    }

    /// <summary>A new MemoryBlock holding a copy of the bytes; null for null.</summary>
    public Value? CreateBytesCopy(byte[]? bytes)
    {
        if (bytes == null) return null;
        var block = _vm.CreateBuiltInInstanceForHost(HostClassNames.MemoryBlock);
        block.AsObject.SetField(HostClassNames.BytesField, Value.Bytes([.. bytes]));
        return block;
    }

    /// <summary>Nothing means no cancellation; the stand-in has no script cancellation tokens.</summary>
    public CancellationToken GetCancellationToken(Value token) => token.IsNothing
        ? CancellationToken.None
        : throw new RuntimeError("Expected a CancellationToken or Nothing.", SourceLocation.None, ErrorCategory.TypeMismatch);

    private sealed class Operation : IExecutionNativeOperation
    {
        private readonly VM _vm;
        private readonly Action? _completed;
        private readonly TelsarenTask _task = new();
        private int _settled;

        public Operation(VM vm, Action? completed)
        {
            (_vm, _completed) = (vm, completed);
            BorrowedTask = Value.Task(_task);
        }

        public Value BorrowedTask { get; }

        public void Cancel() => Settle(() => _task.Cancel());
        public void Fail(RuntimeError error) => Settle(() => _task.Fault(error));
        public void PostResult(Func<ITelsarenExecution, Value> result) => Post(() =>
        {
            Value value;
            try { value = result(_vm); }
            catch (RuntimeError error) { _task.Fault(error); return; }
            _task.Complete(value);
        });
        public void PostFailure(RuntimeError error) => Post(() => _task.Fault(error));
        public void PostCancellation() => Post(() => _task.Cancel());

        private void Post(Action settle) => _vm.EnqueueCallback(_ => Settle(settle));

        /// <summary>Only the first outcome counts.</summary>
        private void Settle(Action settle)
        {
            if (Interlocked.Exchange(ref _settled, 1) != 0) return;
            try { settle(); }
            finally { _completed?.Invoke(); }
        }
    }
}
