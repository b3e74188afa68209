// Stand-in for the Telsaren VM's object model: classes, instances (a class plus a field table),
// arrays, tasks, methods, errors and the names the runtime gives event fields.
using Telsaren.Compiler;

namespace Telsaren.VM;

public enum ErrorCategory { Runtime, Application, ArgumentCount, IO, IOError, Type, TypeMismatch }
public enum InterpretResult { Ok, Error }
public enum VmCompletionStatus { Completed, Faulted }
public enum VMExecutionEntryPoint { ScriptBody }
public enum TaskState { Pending, Completed, Faulted, Cancelled }

/// <summary>A native method, property getter or setter. Instance members get the receiver as args[0].</summary>
public delegate Value NativeFn(VM vm, Value[] args);

/// <summary>A runtime error raised by a script or by native code.</summary>
public class RuntimeError : Exception
{
    public RuntimeError(string message) : this(message, SourceLocation.None) { }
    public RuntimeError(string message, SourceLocation location, ErrorCategory category = ErrorCategory.Runtime) : base(message) => Category = category;

    public ErrorCategory Category { get; }
    public string DiagnosticMessage => $"{Category} error: {Message}";
}

/// <summary>The debugger the VM reports to.</summary>
public interface IDebugger
{
    /// <summary>Records an error that ended a run.</summary>
    void ReportError(RuntimeError error);
}

public static class EventRuntimeNames
{
    /// <summary>The field of an instance that holds the handler array of an event.</summary>
    public static string EventField(string declaringType, string eventName) => $"$event:{declaringType}.{eventName}";
}

public static class HostClassNames
{
    public const string Timer = "Timer";
    internal const string MemoryBlock = "MemoryBlock";
    internal const string BytesField = "$bytes";
}

/// <summary>A method body. The stand-in's bodies are a native function, a construction of one
/// declared class, or the image's top-level definitions; it runs no Telsaren statements.</summary>
public sealed class TelsarenFunction
{
    internal TelsarenFunction(string name, int arity) { Name = name; Arity = arity; }
    public string Name { get; }
    public int Arity { get; }
    internal NativeFn? Native { get; init; }
    internal bool IsShared { get; init; }
    internal string? Constructs { get; init; }
    internal Serialisation.ImageDefinition? Definitions { get; init; }
}

public sealed class TelsarenClosure(TelsarenFunction function)
{
    public TelsarenFunction Function { get; } = function;
}

public abstract class TelsarenObject(TelsarenClass type)
{
    public TelsarenClass Class { get; } = type;
}

public sealed class TelsarenClass(string name, TelsarenClass? superclass = null)
{
    internal readonly List<(string Name, Value Initial)> DeclaredFields = [];
    internal readonly List<string> Events = [];
    internal readonly Dictionary<(string Name, int Arity), TelsarenClosure> SharedMethods = new();

    public string Name { get; } = name;
    /// <summary>The name by which the class is known at run time.</summary>
    public string EffectiveName => Name;
    public TelsarenClass? Superclass { get; private set; } = superclass;
    public bool IsAbstract { get; set; }
    public bool IsModule { get; set; }

    public void InheritFrom(TelsarenClass superclass) => Superclass = superclass;
    public void DeclareEvent(string name) => Events.Add(name);
    public void AddDeclaredField(string name, Value initial) => DeclaredFields.Add((name, initial));

    internal IEnumerable<TelsarenClass> Chain()
    {
        for (var type = this; type != null; type = type.Superclass) yield return type;
    }

    public bool TryGetSharedMethodByArityRange(string name, int arity, out TelsarenClosure method)
    {
        foreach (var type in Chain())
            if (type.SharedMethods.TryGetValue((name, arity), out method!)) return true;
        method = null!;
        return false;
    }
}

/// <summary>An object: its class and a field table holding the declared fields and event handlers.</summary>
public sealed class TelsarenInstance : TelsarenObject
{
    private readonly VM _vm;

    internal TelsarenInstance(TelsarenClass type, VM vm) : base(type)
    {
        _vm = vm;
        foreach (var owner in type.Chain().Reverse())
        {
            foreach (var (name, initial) in owner.DeclaredFields) Fields[name] = initial;
            foreach (var name in owner.Events) Fields[EventRuntimeNames.EventField(owner.Name, name)] = Value.NothingValue;
        }
    }

    public Dictionary<string, Value> Fields { get; } = new(StringComparer.OrdinalIgnoreCase);

    public bool TryGetField(string name, out Value value) => Fields.TryGetValue(name, out value);

    public Value GetField(string name) => Fields.TryGetValue(name, out var value)
        ? value
        : throw new RuntimeError($"{Class.Name} has no field '{name}'.", SourceLocation.None, ErrorCategory.Type);

    /// <summary>Sets a field; replacing an event's handler array tells the VM's listeners.</summary>
    public void SetField(string name, Value value)
    {
        Fields[name] = value;
        if (name.StartsWith("$event:", StringComparison.Ordinal))
            _vm.OnEventHandlersChanged(this, name, value.IsArray ? value.AsArray.Count : 0);
    }

    /// <summary>A field, or else a native property of the class.</summary>
    public Value GetProperty(string name)
    {
        if (Fields.TryGetValue(name, out var value)) return value;
        if (_vm.FindGetter(Class, name) is { } getter) return getter(_vm, [Value.Obj(this)]);
        throw new RuntimeError($"{Class.Name} has no property '{name}'.", SourceLocation.None, ErrorCategory.Type);
    }
}

public sealed class TelsarenArray : IEnumerable<Value>
{
    private readonly List<Value> _items;
    internal TelsarenArray(IEnumerable<Value> items) => _items = [.. items];
    public int Count => _items.Count;
    public Value this[int index] { get => _items[index]; set => _items[index] = value; }
    public void Add(Value value) => _items.Add(value);
    public void Insert(int index, Value value) => _items.Insert(index, value);
    public void RemoveAt(int index) => _items.RemoveAt(index);
    public void Clear() => _items.Clear();
    public Value[] ToArray() => [.. _items];
    public IEnumerator<Value> GetEnumerator() => _items.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}

/// <summary>A script task. It settles once; continuations run on the thread that settles it.</summary>
public sealed class TelsarenTask
{
    private readonly TaskCompletionSource<Value> _host = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private List<Action<TelsarenTask>>? _continuations = [];

    public TaskState State { get; private set; }
    public Value Result { get; private set; }
    public RuntimeError? Error { get; private set; }
    /// <summary>A .NET task that ends the way this task ends.</summary>
    public Task<Value> HostCompletion => _host.Task;

    public void Complete(Value result) { if (Settle(TaskState.Completed)) { Result = result; _host.TrySetResult(result); Continue(); } }
    public void Fault(RuntimeError error) { if (Settle(TaskState.Faulted)) { Error = error; _host.TrySetException(error); Continue(); } }
    public void Cancel() { if (Settle(TaskState.Cancelled)) { _host.TrySetCanceled(); Continue(); } }

    public void OnCompleted(Action<TelsarenTask> continuation)
    {
        if (_continuations != null) _continuations.Add(continuation);
        else continuation(this);
    }

    private bool Settle(TaskState state)
    {
        if (State != TaskState.Pending) return false;
        State = state;
        return true;
    }

    private void Continue()
    {
        var continuations = _continuations!;
        _continuations = null;
        foreach (var continuation in continuations) continuation(this);
    }
}
