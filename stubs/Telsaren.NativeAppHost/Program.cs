// Stand-in for a native app host: the platform shell that starts a compiled mobile app on a device.
// It is the example of how such a host calls 006's MobileNativeDebugger: it hands over its launch
// arguments (the --telsaren-debug-* ones the Studio launched it with) and its data container, where
// the Studio left the launch secret file. Its "device" is Avalonia's headless platform, with the
// in-memory audio device (stubs/Telsaren.MobileAudioDevice) and the document picker that picks the
// files TELSAREN_MOBILE_PICKED_FILES names (stubs/Telsaren.MobileDocumentPicker); its storage is the
// container's Documents, ApplicationData and Temporary folders, its checkpoints stay in memory.
//   Telsaren.NativeAppHost <resources-folder> <data-container> [--telsaren-debug-* ...]
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Threading;
using Telsaren.MobileAudioDevice;
using Telsaren.MobileDocumentPicker;
using Telsaren.StdLib.Mobile;
using Telsaren.VM;
using Telsaren.VM.Hosting;
using Telsaren.VM.Serialisation;

internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: Telsaren.NativeAppHost <resources-folder> <data-container> [--telsaren-debug-* ...]");
            return 2;
        }
        string resources = Path.GetFullPath(args[0]), container = Path.GetFullPath(args[1]), image = Path.Combine(resources, "app.objoc");
        var services = new NativeHostServices(new MobileStoragePaths(Path.Combine(container, "Documents"),
            Path.Combine(container, "ApplicationData"), Path.Combine(container, "Temporary"), resources));
        MobileNativeDebugger? debugger;
        try
        {
            // The bundle identifier is the host's own; this stand-in reads it from the image.
            using var reader = new BinaryReader(File.OpenRead(image));
            debugger = MobileNativeDebugger.ConnectForNativeLaunch(services, args[2..], BytecodeSerializer.Deserialize(reader).BundleIdentifier, image, container);
        }
        catch (Exception error)
        {
            Console.Error.WriteLine("mob.debug.start.failed: " + error.Message);
            return 2;
        }
        using (debugger)
        {
            if (debugger is null) MobileBootApplication.CreateHost = () => services;
            else
            {
                debugger.AttachToApplication();
                // The run ends when the app does; its exit code is the host's.
                debugger.Completion.ContinueWith(end => Dispatcher.UIThread.Post(() =>
                    (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown(end.Result.ExitCode)), TaskScheduler.Default);
            }
            return AppBuilder.Configure<MobileBootApplication>().UseSkia()
                .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false }).UseSettingDocumentPicker().StartWithClassicDesktopLifetime([]);
        }
    }

    private sealed class NativeHostServices : IMobileHostServices, IMobileCheckpointStore, IMobileDuplexAudioHost
    {
        private readonly Dictionary<string, byte[]> _records = [];

        public NativeHostServices(MobileStoragePaths paths)
        {
            foreach (var folder in new[] { paths.Documents, paths.ApplicationData, paths.Temporary }) Directory.CreateDirectory(folder);
            Paths = paths;
        }

        public MobileStoragePaths Paths { get; }
        public IMobileCheckpointStore Checkpoints => this;
        public Func<IMobileDuplexAudioDevice> CreateDuplexAudioDevice => () => new MemoryDuplexAudioDevice();
        public void WriteOutput(string text, bool isError) => (isError ? Console.Error : Console.Out).Write(text);

        public ValueTask<byte[]?> ReadAsync(string token, CancellationToken cancellationToken = default)
        {
            lock (_records) return ValueTask.FromResult(_records.GetValueOrDefault(token));
        }

        public ValueTask WriteAsync(string token, long revision, ReadOnlyMemory<byte> record, CancellationToken cancellationToken = default)
        {
            lock (_records) _records[token] = record.ToArray();
            return ValueTask.CompletedTask;
        }

        public ValueTask InvalidateAsync(string token, CancellationToken cancellationToken = default)
        {
            lock (_records) _records.Remove(token);
            return ValueTask.CompletedTask;
        }

        public Task FlushAsync() => Task.CompletedTask;
    }
}
