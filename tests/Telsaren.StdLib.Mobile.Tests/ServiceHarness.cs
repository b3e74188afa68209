using System.Collections.Concurrent;
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Threading;
using Telsaren.MobileAudioDevice;
using Telsaren.VM;
using Telsaren.VM.Hosting;
using Xunit;
using Vm = Telsaren.VM.VM;

namespace Telsaren.StdLib.Mobile.Tests;

/// <summary>
/// The host the Mobile Preview gives one app: a sample app copied (and edited) into Resources, the
/// storage roots under a temporary folder, checkpoints kept in memory, output collected, and the
/// in-memory audio device.
/// </summary>
internal sealed class ServiceHost : IMobileHostServices, IMobileCheckpointStore, IMobileDuplexAudioHost
{
    private readonly ConcurrentDictionary<string, byte[]> _records = new();
    private readonly ConcurrentQueue<string> _output = new();

    /// <summary>A host with no app; the test application starts with it, so its start boots nothing.</summary>
    public static readonly ServiceHost None = new(null);

    public ServiceHost(string? sample, Func<string, string>? image = null, Func<string, string>? manifest = null)
    {
        var root = Directory.CreateTempSubdirectory("telsaren-services-").FullName;
        string Folder(string name) => Directory.CreateDirectory(Path.Combine(root, name)).FullName;
        Paths = new MobileStoragePaths(Folder("Documents"), Folder("ApplicationData"), Folder("Temporary"), Folder("Resources"));
        if (sample == null) return;
        var source = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(source, "stubs", "sample-app"))) source = Path.GetDirectoryName(source)!;
        source = Path.Combine(source, "stubs", "sample-app", sample);
        File.WriteAllText(Path.Combine(Paths.Resources, "app.objoc"), (image ?? (s => s))(File.ReadAllText(Path.Combine(source, "app.objoc"))));
        File.WriteAllText(Path.Combine(Paths.Resources, "mobile-manifest.json"), (manifest ?? (s => s))(File.ReadAllText(Path.Combine(source, "mobile-manifest.json"))));
    }

    public MobileStoragePaths Paths { get; }
    public IMobileCheckpointStore Checkpoints => this;
    public MemoryDuplexAudioDevice Audio { get; } = new();
    public Func<IMobileDuplexAudioDevice> CreateDuplexAudioDevice => () => Audio;
    public string Output => string.Concat(_output);
    public void WriteOutput(string text, bool isError) => _output.Enqueue(text);

    public byte[]? Record { get => _records.GetValueOrDefault("session"); set => _records["session"] = value!; }
    public ValueTask<byte[]?> ReadAsync(string token, CancellationToken cancellationToken = default) => new(_records.GetValueOrDefault(token));
    public ValueTask WriteAsync(string token, long revision, ReadOnlyMemory<byte> record, CancellationToken cancellationToken = default)
    { _records[token] = record.ToArray(); return default; }
    public ValueTask InvalidateAsync(string token, CancellationToken cancellationToken = default) { _records.TryRemove(token, out _); return default; }
    public Task FlushAsync() => Task.CompletedTask;
}

/// <summary>
/// One run of an app, started as the Mobile Preview starts it (MobileBootApplication with the
/// desktop lifetime and a shown window). The test plays the app's part through the natives that
/// the library registered in the VM, on the VM's thread.
/// </summary>
internal sealed class ServiceApp
{
    private ServiceApp(ServiceHost host, MobileBootApplication boot, MobileExecutionSession session, Window window) =>
        (Host, Boot, Session, Window) = (host, boot, session, window);

    public ServiceHost Host { get; }
    public MobileBootApplication Boot { get; }
    public MobileExecutionSession Session { get; }
    public Window Window { get; }

    /// <param name="services">What the boot is handed instead of the host, such as a native debugger wrapping it.</param>
    public static async Task<ServiceApp> StartAsync(ServiceHost host, IMobileHostServices? services = null)
    {
        MobileExecutionSession? session = null;
        MobileBootApplication.CreateHost = () => services ?? host;
        // The boot keeps the first window's geometry provider it meets; this run's window is the one.
        MobileBootApplication.NativeGeometryProvider = null;
        MobileBootApplication.ExecutionCreatedForQualification = (_, created) => session = created;
        var boot = new MobileBootApplication { ApplicationLifetime = new ClassicDesktopStyleApplicationLifetime() };
        boot.OnFrameworkInitializationCompleted();
        var window = ((IClassicDesktopStyleApplicationLifetime)boot.ApplicationLifetime).MainWindow!;
        window.Show();
        boot.ObserveVisibility(new MobileVisibility(true, true));
        await session!.Ready.WaitAsync(TimeSpan.FromSeconds(20));
        return new ServiceApp(host, boot, session, window);
    }

    /// <summary>Runs app code on the VM thread, as the script would.</summary>
    public Task<T> Run<T>(Func<Vm, T> app) => Session.InspectOnOwner(app).WaitAsync(TimeSpan.FromSeconds(20));

    /// <summary>The result of a task a native returned, once the VM settles it.</summary>
    public static async Task<Value> Await(Value task) => await task.AsTask.HostCompletion.WaitAsync(TimeSpan.FromSeconds(20));

    /// <summary>The page on top of the selected stack.</summary>
    public Task<Value> CurrentPage() => Run(_ =>
    {
        var current = typeof(MobileExecutionSession).GetProperty("Current", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(Session)!;
        return Value.Obj((TelsarenInstance)current.GetType().GetField("Instance")!.GetValue(current)!);
    });

    public void Close()
    {
        Window.Close();
        MobileBootApplication.NativeGeometryProvider = null;
    }

    /// <summary>Lets the UI and the VM run until the probe's value is done.</summary>
    public static async Task<T> UntilAsync<T>(Func<Task<T>> probe, Func<T, bool> done)
    {
        for (var wait = 0; wait < 400; wait++)
        {
            Dispatcher.UIThread.RunJobs();
            AvaloniaHeadlessPlatform.ForceRenderTimerTick();
            var value = await probe();
            if (done(value)) return value;
            await Task.Delay(25);
        }
        throw new TimeoutException("The service did not get there.");
    }

    /// <summary>Waits for a value that is not null (or for true).</summary>
    public static async Task<T> Until<T>(Func<T?> probe) => (await UntilAsync(() => Task.FromResult(probe()), value => value is not null and not false))!;

}

/// <summary>How the app reaches the natives: by class and member name, as a call site names them.</summary>
internal static class App
{
    private static T Table<T>(Vm vm, string name) => (T)typeof(Vm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(vm)!;
    private static NativeFn Getter(Vm vm, string key, string name) => Table<Dictionary<(string, string), NativeFn>>(vm, "_getters")[(key, name)];
    private static NativeFn Setter(Vm vm, string key, string name) => Table<Dictionary<(string, string), NativeFn>>(vm, "_setters")[(key, name)];

    public static Value Get(this Vm vm, string type, string name) => Getter(vm, "shared:" + type, name)(vm, []);
    public static Value Get(this Vm vm, string type, string name, Value self) => Getter(vm, type, name)(vm, [self]);
    public static void Set(this Vm vm, string type, string name, Value value) => Setter(vm, "shared:" + type, name)(vm, [value]);
    public static void Set(this Vm vm, string type, string name, Value self, Value value) => Setter(vm, type, name)(vm, [self, value]);

    /// <summary>An instance method of the class that registered it (self is args[0]).</summary>
    public static Value Call(this Vm vm, string type, string name, Value self, params Value[] args) =>
        Table<Dictionary<(string, string, int), NativeFn>>(vm, "_methods")[(type, name, args.Length)](vm, [self, .. args]);

    /// <summary>A shared method, or a global function when type is null.</summary>
    public static Value CallShared(this Vm vm, string? type, string name, params Value[] args)
    {
        vm.TryGetGlobal(type ?? name, out var global);
        if (type == null) return vm.InvokeMethod(global.AsMethod, Value.NothingValue, args);
        Assert.True(global.AsClass.TryGetSharedMethodByArityRange(name, args.Length, out var method));
        return vm.InvokeMethod(method, global, args);
    }

    public static Value New(this Vm vm, string type, params Value[] args)
    {
        vm.TryGetGlobal(type, out var global);
        return vm.CreateInstanceFromNative(global.AsClass, args);
    }

    /// <summary>Adds a handler for the event, as the script's AddHandler does.</summary>
    public static void Handle(this Vm vm, Value source, string declaringType, string eventName, Action<Value[]> handler)
    {
        var field = EventRuntimeNames.EventField(declaringType, eventName);
        var method = Value.Method(new TelsarenClosure(new TelsarenFunction(eventName, 0) { Native = (_, args) => { handler(args); return Value.NothingValue; } }));
        var handlers = source.AsObject.TryGetField(field, out var existing) && existing.IsArray ? existing.AsArray.ToArray() : [];
        source.AsObject.SetField(field, vm.CreateArray([.. handlers, method]));
    }

    public static Value Bytes(this Vm vm, byte[] bytes) => Telsaren.StdLib.MemoryBlockMethods.CreateInstance(vm, bytes, false, true);
}
