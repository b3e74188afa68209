// Stand-in for the Telsaren VM. It runs no Telsaren statements: it keeps the natives its host
// registers and calls them, creates instances of the classes an image declares, runs callbacks on
// its own thread, and completes, faults and cancels tasks.
using System.Collections.Concurrent;
using Telsaren.Compiler;
using Telsaren.VM.Hosting;

namespace Telsaren.VM;

/// <summary>What native code may do with the execution that runs it.</summary>
public interface ITelsarenExecution
{
    Value CreateArray(Value[] values);
    Value CreateNativeInstance(string className);
    void RetainValue(Value value);
    void ReleaseValue(Value value);
}

public sealed class VM : ITelsarenExecution
{
    public static readonly string DefaultTelsarenVersion = "1.0";

    private readonly Dictionary<string, TelsarenClass> _classes = new(StringComparer.OrdinalIgnoreCase);
    private readonly HashSet<TelsarenClass> _builtIn = [];
    private readonly Dictionary<(string Type, string Name, int Arity), NativeFn> _methods = new(Comparer3.Instance);
    private readonly Dictionary<(string Type, string Name), NativeFn> _getters = new(Comparer2.Instance);
    private readonly Dictionary<(string Type, string Name), NativeFn> _setters = new(Comparer2.Instance);
    private readonly Dictionary<string, TelsarenClosure> _functions = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, IReadOnlyList<Serialisation.ImageField>> _declaredFields = new(StringComparer.OrdinalIgnoreCase);
    private readonly ConcurrentQueue<(Action<VM> Callback, bool Lifecycle)> _callbacks = new();
    private readonly List<(Action<VM> Callback, bool Lifecycle)> _deferred = [];
    private readonly AutoResetEvent _wake = new(false);
    private volatile Thread? _thread;
    private volatile bool _stopRequested;
    private bool _schedulerSuspended;
    private TelsarenInstance? _application;

    public VM() => NativeExecution = new NativeExecution(this);

    public string AppName { get; set; } = "";
    public int AppMajorVersion { get; set; }
    public int AppMinorVersion { get; set; }
    public int AppPatchVersion { get; set; }
    public string AppBundleIdentifier { get; set; } = "";
    public string[] AppSupportedLocaleIdentifiers { get; set; } = [];
    public string[] CommandLineArgs { get; set; } = [];
    public MobileStoragePaths? MobileStoragePaths { get; set; }
    public IDebugger? Debugger { get; set; }
    public Func<bool>? IsDarkModeProvider { get; set; }
    /// <summary>Called before a Timer starts; throwing refuses the start.</summary>
    public Action<TelsarenInstance>? NativeTimerStarting { get; set; }
    public NativeExecution NativeExecution { get; }

    public RuntimeError? LastError { get; private set; }
    public int ExitCode { get; private set; }
    public bool IsExecuting { get; private set; }
    public bool IsStopRequested => _stopRequested;
    public bool IsOnVmThread => Thread.CurrentThread == _thread;
    internal bool ForegroundTimersSuspended { get; private set; }

    public event Action<string>? OnOutput;
    public event Action<string>? OnErrorOutput;
    /// <summary>Raised when an event field of an instance gets a new handler array.</summary>
    public event Action<TelsarenInstance, string, int>? NativeEventHandlersChanged;

    internal void WriteOutput(string text, bool isError) => (isError ? OnErrorOutput : OnOutput)?.Invoke(text);
    internal void OnEventHandlersChanged(TelsarenInstance instance, string field, int count) => NativeEventHandlersChanged?.Invoke(instance, field, count);

    // ---- Registration ----

    public void RegisterBuiltInClass(TelsarenClass type)
    {
        // Shared members registered before their class move over to it.
        if (_classes.TryGetValue(type.Name, out var earlier) && earlier != type)
            foreach (var (key, method) in earlier.SharedMethods) type.SharedMethods.TryAdd(key, method);
        _classes[type.Name] = type;
        _builtIn.Add(type);
    }

    public void RegisterNativeMethod(string type, string name, int arity, NativeFn fn) => _methods[(type, name, arity)] = fn;

    public void RegisterNativeSharedMethod(string type, string name, int arity, NativeFn fn) =>
        SharedClass(type).SharedMethods[(name, arity)] = new TelsarenClosure(new TelsarenFunction(name, arity) { Native = fn, IsShared = true });

    public void RegisterNativeProperty(string type, string name, NativeFn getter) => _getters[(type, name)] = getter;
    public void RegisterNativePropertySetter(string type, string name, NativeFn setter) => _setters[(type, name)] = setter;
    public void RegisterNativeSharedProperty(string type, string name, NativeFn getter) => _getters[("shared:" + type, name)] = getter;
    public void RegisterNativeSharedPropertySetter(string type, string name, NativeFn setter) => _setters[("shared:" + type, name)] = setter;

    /// <summary>A global native function such as MessageBox.</summary>
    public void DefineNative(string name, int arity, NativeFn fn) =>
        _functions[name] = new TelsarenClosure(new TelsarenFunction(name, arity) { Native = fn, IsShared = true });

    /// <summary>Shared members may be registered before their class; such a class is made a module.</summary>
    private TelsarenClass SharedClass(string type)
    {
        if (!_classes.TryGetValue(type, out var owner))
            RegisterBuiltInClass(owner = new TelsarenClass(type) { IsAbstract = true, IsModule = true });
        return owner;
    }

    internal NativeFn? FindGetter(TelsarenClass type, string name) => Find(_getters, type, name);
    private NativeFn? Find(Dictionary<(string, string), NativeFn> table, TelsarenClass type, string name)
    {
        foreach (var owner in type.Chain())
            if (table.TryGetValue((owner.Name, name), out var fn)) return fn;
        return null;
    }

    private NativeFn? FindMethod(TelsarenClass type, string name, int arity)
    {
        foreach (var owner in type.Chain())
            if (_methods.TryGetValue((owner.Name, name, arity), out var fn)) return fn;
        return null;
    }

    // ---- Globals, types and instances ----

    public bool TryGetGlobal(string name, out Value value)
    {
        if (_classes.TryGetValue(name, out var type)) value = Value.Class(type);
        else if (_functions.TryGetValue(name, out var function)) value = Value.Method(function);
        else { value = Value.NothingValue; return false; }
        return true;
    }

    public bool IsRuntimeTypeAssignableTo(string typeName, string baseName) =>
        _classes.TryGetValue(typeName, out var type) && type.Chain().Any(owner => string.Equals(owner.Name, baseName, StringComparison.OrdinalIgnoreCase));

    internal void DeclareClass(TelsarenClass type, IReadOnlyList<Serialisation.ImageField> fields)
    {
        _classes[type.Name] = type;
        _declaredFields[type.Name] = fields;
    }

    private TelsarenClass RequireClass(string name) => _classes.TryGetValue(name, out var type)
        ? type
        : throw new RuntimeError($"The class '{name}' is not defined.", SourceLocation.None, ErrorCategory.Type);

    /// <summary>An instance of a registered class, made without running a constructor.</summary>
    public Value CreateBuiltInInstanceForHost(string className) => Value.Obj(new TelsarenInstance(RequireClass(className), this));
    public Value CreateNativeInstance(string className) => CreateBuiltInInstanceForHost(className);

    /// <summary>Constructs a class the image declares, as the script would.</summary>
    public Value CreateInstanceForHost(string className) => Construct(RequireClass(className), []);

    /// <summary>Makes an instance and runs the native constructor taking these arguments.</summary>
    public Value CreateInstanceFromNative(TelsarenClass type, Value[] args) => Construct(type, args);

    /// <summary>
    /// Runs the nearest native constructor up the class chain (args[0] is the new instance). A
    /// constructor that returns another object has made the instance itself. Then every declared
    /// field whose class is native is created and given its initial property values.
    /// </summary>
    private Value Construct(TelsarenClass type, Value[] args)
    {
        if (type.IsAbstract || type.IsModule)
            throw new RuntimeError($"The class '{type.Name}' cannot be instantiated.", SourceLocation.None, ErrorCategory.Type);
        var instance = new TelsarenInstance(type, this);
        var self = Value.Obj(instance);
        if (FindMethod(type, "Constructor", args.Length) is { } constructor)
        {
            var made = constructor(this, [self, .. args]);
            if (made.IsObject) self = made;
        }
        else if (args.Length > 0)
            throw new RuntimeError($"{type.Name} has no constructor taking {args.Length} arguments.", SourceLocation.None, ErrorCategory.ArgumentCount);
        foreach (var owner in type.Chain().Reverse())
            if (_declaredFields.TryGetValue(owner.Name, out var fields))
                foreach (var field in fields)
                    if (_classes.TryGetValue(field.Class, out var fieldType) && fieldType.Chain().Any(_builtIn.Contains))
                        self.AsObject.SetField(field.Name, CreateField(fieldType, field));
        return self;
    }

    private Value CreateField(TelsarenClass type, Serialisation.ImageField field)
    {
        var value = Construct(type, []);
        foreach (var (property, initial) in field.Properties)
        {
            var setter = Find(_setters, type, property)
                ?? throw new RuntimeError($"{type.Name} has no settable property '{property}' (field '{field.Name}').", SourceLocation.None, ErrorCategory.Type);
            setter(this, [value, initial(this)]);
        }
        foreach (var call in field.Calls) Call(value, call);
        return value;
    }

    private void Call(Value target, Serialisation.ImageCall call)
    {
        var result = InvokeByName(target, call.Method, call.Args.Select(arg => arg(this)).ToArray());
        foreach (var nested in call.Calls) Call(result, nested);
    }

    /// <summary>Calls a shared method of a registered class, as <c>Picture.FromAsset("logo")</c> would.</summary>
    internal Value InvokeShared(string className, string name, Value[] args) =>
        RequireClass(className).TryGetSharedMethodByArityRange(name, args.Length, out var method)
            ? InvokeMethod(method, Value.NothingValue, args)
            : throw new RuntimeError($"{className} has no shared method '{name}' taking {args.Length} arguments.", SourceLocation.None, ErrorCategory.Type);

    public Value CreateArray(Value[] values) => Value.Array(new TelsarenArray(values));

    public void SetApplicationForHost(TelsarenInstance application) => _application = application;

    // ---- Invocation ----

    public Value InvokeMethod(TelsarenClosure method, Value receiver, Value[] args)
    {
        var function = method.Function;
        if (function.Constructs != null) return Construct(RequireClass(function.Constructs), args);
        if (function.Native != null) return function.Native(this, function.IsShared ? args : [receiver, .. args]);
        if (function.Definitions != null) { Define(function.Definitions); return Value.NothingValue; }
        throw new RuntimeError($"'{function.Name}' has no body.", SourceLocation.None);
    }

    /// <summary>Calls a native instance method of the receiver's class by name and argument count.</summary>
    public Value InvokeByName(Value receiver, string name, ReadOnlySpan<Value> args)
    {
        var type = receiver.AsObject.Class;
        var method = FindMethod(type, name, args.Length)
            ?? throw new RuntimeError($"{type.Name} has no method '{name}' taking {args.Length} arguments.", SourceLocation.None, ErrorCategory.Type);
        return method(this, [receiver, .. args]);
    }

    // ---- Running ----

    /// <summary>Runs an image's top-level definitions: its classes and modules become globals.</summary>
    public InterpretResult Execute(TelsarenClosure closure) =>
        Execute(closure, VMExecutionEntryPoint.ScriptBody) == VmCompletionStatus.Completed ? InterpretResult.Ok : InterpretResult.Error;

    public VmCompletionStatus Execute(TelsarenClosure closure, VMExecutionEntryPoint entryPoint)
    {
        _thread ??= Thread.CurrentThread;
        IsExecuting = true;
        try
        {
            InvokeMethod(closure, Value.NothingValue, []);
            return VmCompletionStatus.Completed;
        }
        catch (RuntimeError error)
        {
            LastError = error;
            ExitCode = 1;
            Debugger?.ReportError(error);
            WriteOutput(error.DiagnosticMessage + Environment.NewLine, true);
            return VmCompletionStatus.Faulted;
        }
        finally { IsExecuting = false; }
    }

    private void Define(Serialisation.ImageDefinition image)
    {
        var declared = new List<(TelsarenClass Type, string Base)>();
        foreach (var entry in image.Classes)
        {
            var type = new TelsarenClass(entry.Name);
            foreach (var field in entry.Fields) type.AddDeclaredField(field.Name, Value.NothingValue);
            DeclareClass(type, entry.Fields);
            declared.Add((type, entry.Base));
        }
        foreach (var (type, baseName) in declared)
            if (!string.IsNullOrEmpty(baseName)) type.InheritFrom(RequireClass(baseName));
        foreach (var module in image.Modules)
        {
            var type = new TelsarenClass(module.Name) { IsAbstract = true, IsModule = true };
            foreach (var method in module.Methods)
            {
                RequireClass(method.Constructs);
                type.SharedMethods[(method.Name, 0)] = new TelsarenClosure(new TelsarenFunction(method.Name, 0) { Constructs = method.Constructs, IsShared = true });
            }
            DeclareClass(type, []);
        }
    }

    /// <summary>
    /// Runs <paramref name="started"/>, then queued and lifecycle callbacks in order on this thread
    /// until <paramref name="keepRunning"/> turns false or a stop is requested; then
    /// <paramref name="stopping"/>. While the scheduler is suspended only lifecycle callbacks run.
    /// </summary>
    public void RunApplicationForHost(Action started, Func<bool> keepRunning, Action stopping)
    {
        _thread = Thread.CurrentThread;
        IsExecuting = true;
        try
        {
            started();
            while (keepRunning() && !_stopRequested)
            {
                if (!RunNextCallback()) _wake.WaitOne(50);
            }
        }
        catch (RuntimeError error)
        {
            LastError = error;
            Debugger?.ReportError(error);
            throw;
        }
        finally
        {
            IsExecuting = false;
            stopping();
        }
    }

    private bool RunNextCallback()
    {
        if (!_schedulerSuspended && _deferred.Count > 0)
        {
            var waiting = _deferred[0];
            _deferred.RemoveAt(0);
            waiting.Callback(this);
            return true;
        }
        while (_callbacks.TryDequeue(out var next))
        {
            if (_schedulerSuspended && !next.Lifecycle) { _deferred.Add(next); continue; }
            next.Callback(this);
            return true;
        }
        return false;
    }

    public void EnqueueCallback(Action<VM> callback) { _callbacks.Enqueue((callback, false)); _wake.Set(); }
    public void EnqueueLifecycleCallback(Action<VM> callback) { _callbacks.Enqueue((callback, true)); _wake.Set(); }
    public void RequestApplicationStopForHost() { _stopRequested = true; _wake.Set(); }
    /// <summary>The run loop ends on keepRunning alone, so pending work needs no count.</summary>
    public void RegisterPendingAsyncOp() { }
    public void CompletePendingAsyncOp() { }
    public void SuspendForegroundTimersForHost() => ForegroundTimersSuspended = true;
    public void ResumeForegroundTimersForHost() => ForegroundTimersSuspended = false;
    public void SuspendSchedulerForHost() => _schedulerSuspended = true;
    public void ResumeSchedulerForHost() { _schedulerSuspended = false; _wake.Set(); }
    /// <summary>The stand-in debugger sets no breakpoints, so it has no commands for the VM to apply.</summary>
    public void PumpDebuggerCommands() { }

    /// <summary>Fires the application's AppearanceChanged handlers.</summary>
    public void NotifyAppearanceChanged()
    {
        var application = _application;
        if (application != null)
            EnqueueLifecycleCallback(vm => Runtime.UI.NativeEventInvocation.InvokeAll(vm, application, "Application", "AppearanceChanged"));
    }

    // ---- Tasks ----

    public TelsarenTask CreateTaskForHost() => new();
    public void ResolveRuntimeTask(TelsarenTask task, Value result) => task.Complete(result);

    public void RejectRuntimeTask(TelsarenTask task, Exception error)
    {
        if (error is OperationCanceledException) task.Cancel();
        else task.Fault(error as RuntimeError ?? new RuntimeError(error.Message));
    }

    // ---- Native storage roots ----

    /// <summary>The stand-in has no garbage collector, so a native root keeps nothing alive and is not recorded.</summary>
    public void RetainValueForNativeStorage(Value value) { }
    public void ReleaseValueFromNativeStorage(Value value) { }

    /// <summary>The exception object handed to Application.UnhandledException.</summary>
    public Value RetainUnhandledExceptionForHost(RuntimeError error)
    {
        var instance = new TelsarenInstance(new TelsarenClass("RuntimeException"), this);
        instance.Fields["Message"] = Value.Str(error.Message);
        return Value.Obj(instance);
    }

    void ITelsarenExecution.RetainValue(Value value) => RetainValueForNativeStorage(value);
    void ITelsarenExecution.ReleaseValue(Value value) => ReleaseValueFromNativeStorage(value);

    private sealed class Comparer2 : IEqualityComparer<(string, string)>
    {
        public static readonly Comparer2 Instance = new();
        public bool Equals((string, string) x, (string, string) y) =>
            StringComparer.OrdinalIgnoreCase.Equals(x.Item1, y.Item1) && StringComparer.OrdinalIgnoreCase.Equals(x.Item2, y.Item2);
        public int GetHashCode((string, string) key) =>
            HashCode.Combine(StringComparer.OrdinalIgnoreCase.GetHashCode(key.Item1), StringComparer.OrdinalIgnoreCase.GetHashCode(key.Item2));
    }

    private sealed class Comparer3 : IEqualityComparer<(string, string, int)>
    {
        public static readonly Comparer3 Instance = new();
        public bool Equals((string, string, int) x, (string, string, int) y) =>
            x.Item3 == y.Item3 && Comparer2.Instance.Equals((x.Item1, x.Item2), (y.Item1, y.Item2));
        public int GetHashCode((string, string, int) key) => HashCode.Combine(Comparer2.Instance.GetHashCode((key.Item1, key.Item2)), key.Item3);
    }
}
