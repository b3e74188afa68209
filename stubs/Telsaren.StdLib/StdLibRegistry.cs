// Stand-in for the Telsaren core standard library: registers Application, Timer, FileSystemItem
// and MemoryBlock with the few members the mobile library relies on.
using System.Runtime.CompilerServices;
using System.Text;
using Telsaren.Compiler;
using Telsaren.Runtime.UI;
using Telsaren.VM;

namespace Telsaren.StdLib;

public static class StdLibRegistry
{
    public static void RegisterMobileExecutionCore(VM.VM vm)
    {
        var application = new TelsarenClass("Application") { IsAbstract = true };
        application.DeclareEvent("UnhandledException");
        application.DeclareEvent("AppearanceChanged");
        vm.RegisterBuiltInClass(application);
        vm.RegisterNativeSharedProperty("Application", "IsDarkMode", (v, _) => Value.Bool(v.IsDarkModeProvider?.Invoke() ?? false));

        TimerRuntime.Register(vm);
        FileSystemItemMethods.Register(vm);
        vm.RegisterBuiltInClass(new TelsarenClass(HostClassNames.MemoryBlock));
    }
}

/// <summary>A Timer raises Action every Period milliseconds on the VM thread while it runs.</summary>
internal static class TimerRuntime
{
    private sealed class State { public long Period = 1000; public Timer? Ticker; }
    private static readonly ConditionalWeakTable<TelsarenInstance, State> States = new();

    public static void Register(VM.VM vm)
    {
        var timer = new TelsarenClass(HostClassNames.Timer);
        timer.DeclareEvent("Action");
        vm.RegisterBuiltInClass(timer);
        vm.RegisterNativePropertySetter(HostClassNames.Timer, "Period", (_, a) =>
        {
            Of(a[0]).Period = a[1].AsInt > 0 ? a[1].AsInt : throw new RuntimeError("Timer.Period must be positive.", SourceLocation.None, ErrorCategory.Runtime);
            return a[1];
        });
        vm.RegisterNativeProperty(HostClassNames.Timer, "Enabled", (_, a) => Value.Bool(Of(a[0]).Ticker != null));
        vm.RegisterNativeMethod(HostClassNames.Timer, "Start", 0, (v, a) =>
        {
            var instance = a[0].AsObject;
            var state = Of(a[0]);
            if (state.Ticker != null) return Value.NothingValue;
            v.NativeTimerStarting?.Invoke(instance);
            Timer? ticker = null;
            ticker = new Timer(_ => v.EnqueueCallback(owner =>
            {
                // A tick queued before Stop, or while foreground timers are suspended, is dropped.
                if (state.Ticker == ticker && !owner.ForegroundTimersSuspended)
                    NativeEventInvocation.InvokeAll(owner, instance, HostClassNames.Timer, "Action");
            }));
            state.Ticker = ticker;
            ticker.Change(state.Period, state.Period);
            return Value.NothingValue;
        });
        vm.RegisterNativeMethod(HostClassNames.Timer, "Stop", 0, (_, a) =>
        {
            var state = Of(a[0]);
            state.Ticker?.Dispose();
            state.Ticker = null;
            return Value.NothingValue;
        });
    }

    private static State Of(Value timer) => States.GetValue(timer.AsObject, _ => new State());
}

/// <summary>A FileSystemItem names a path on disk, stored in its "$path" field.</summary>
public static class FileSystemItemMethods
{
    private const string Type = "FileSystemItem";

    public static Value CreateInstance(ITelsarenExecution execution, string path)
    {
        var item = execution.CreateNativeInstance(Type);
        item.AsObject.SetField("$path", Value.Str(path));
        return item;
    }

    internal static void Register(VM.VM vm)
    {
        var type = new TelsarenClass(Type);
        type.AddDeclaredField("$path", Value.Str(""));
        vm.RegisterBuiltInClass(type);
        vm.RegisterNativeMethod(Type, "Constructor", 1, (_, a) => { a[0].AsObject.SetField("$path", Value.Str(a[1].AsString)); return a[0]; });
        vm.RegisterNativeProperty(Type, "Path", (_, a) => Value.Str(PathOf(a[0])));
        vm.RegisterNativeMethod(Type, "ReadAllText", 0, (_, a) =>
        {
            try { return Value.Str(File.ReadAllText(PathOf(a[0]), Encoding.UTF8)); }
            catch (Exception error) when (error is IOException or UnauthorizedAccessException)
            { throw new RuntimeError(error.Message, SourceLocation.None, ErrorCategory.IO); }
        });
    }

    private static string PathOf(Value item) => item.AsObject.GetField("$path").AsString;
}

/// <summary>A MemoryBlock holds bytes in its "$bytes" field.</summary>
public static class MemoryBlockMethods
{
    /// <summary>A MemoryBlock over <paramref name="bytes"/>: adopted as they are, or copied.</summary>
    public static Value CreateInstance(VM.VM vm, byte[] bytes, bool adopt, bool littleEndian)
    {
        var block = vm.CreateBuiltInInstanceForHost(HostClassNames.MemoryBlock);
        block.AsObject.SetField(HostClassNames.BytesField, Value.Bytes(adopt ? bytes : [.. bytes]));
        return block;
    }

    public static bool IsMemoryBlock(Value value) => value.IsObject && value.AsObject.Class.Name == HostClassNames.MemoryBlock;

    public static byte[] GetBytes(Value value) => IsMemoryBlock(value)
        ? value.AsByteArray()
        : throw new RuntimeError("Expected a MemoryBlock.", SourceLocation.None, ErrorCategory.TypeMismatch);
}
