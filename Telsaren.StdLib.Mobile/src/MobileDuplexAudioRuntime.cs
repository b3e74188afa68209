/*
 * Bridges a mobile full-duplex audio device into the VM as the DuplexAudio class and the
 * AudioCaptureFrame values it produces. Register declares the classes, events and native members.
 * Most members find the receiver's device through Device and fall back to false, 0 or a completed
 * task when there is none. The async calls begin a native operation, run the device work detached,
 * and later post a result or a failure back. Live registrations are tracked so that SetForeground
 * and Shutdown can reach each one under _gate.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Telsaren.VM;

namespace Telsaren.StdLib.Mobile;

internal sealed partial class MobileDuplexAudioRuntime(Func<IMobileDuplexAudioDevice> createDevice, Action backgroundAudioChanged)
{
    private const string Audio = "DuplexAudio";
    private const string Capture = "AudioCaptureFrame";
    /// <summary>
    /// Weak tables key data by script instance without keeping that instance alive. _frames links
    /// each AudioCaptureFrame instance to the frame that was captured for it.
    /// </summary>
    private readonly ConditionalWeakTable<TelsarenInstance, DeviceRegistration> _devices = new();
    private readonly ConditionalWeakTable<TelsarenInstance, MobileAudioCaptureFrame> _frames = new();
    /// <summary>
    /// The keys are the live registrations; the byte value only fills the slot.
    /// </summary>
    private readonly ConcurrentDictionary<DeviceRegistration, byte> _liveDevices = new();
    private readonly object _gate = new();
    private bool _foreground;

    internal bool HasRunningBackgroundAudio => _liveDevices.Keys.Any(registration =>
        registration.Device.AllowsBackgroundAudio && registration.Device.Running);

    internal void Register(Telsaren.VM.VM vm)
    {
        var audioClass = new TelsarenClass(Audio);
        audioClass.DeclareEvent("StateChanged");
        audioClass.DeclareEvent("BargeIn");
        vm.RegisterBuiltInClass(audioClass);
        vm.RegisterBuiltInClass(new TelsarenClass(Capture) { IsAbstract = true });
        vm.RegisterNativeMethod(Audio, "Constructor", 0, Construct);
        RegisterStateProperties(vm);
        // With no device, the task completes with false at once. Otherwise the receiver goes to
        // BeginNativeOperation, StartAsync runs detached, and the returned task settles when
        // StartAsync posts its result.
        vm.RegisterNativeMethod(Audio, "StartAsync", 0, (owner, args) =>
        {
            IMobileDuplexAudioDevice? device = Device(args);
            if (device is null) return owner.NativeExecution.CreateCompletedTask(Value.Bool(false));
            IExecutionNativeOperation operation = owner.NativeExecution.BeginNativeOperation([args[0]]);
            _ = StartAsync(operation, device);
            return operation.BorrowedTask;
        });
        vm.RegisterNativeMethod(Audio, "StopAsync", 0, (owner, args) =>
        {
            // Stop is called synchronously, so the task is already complete when it is returned.
            Device(args)?.Stop();
            return owner.NativeExecution.CreateCompletedTask();
        });
        vm.RegisterNativeMethod(Audio, "ReceiveAsync", 0, (owner, args) =>
        {
            IMobileDuplexAudioDevice? device = Device(args);
            // With no device, an already completed task is returned without a frame.
            if (device is null) return owner.NativeExecution.CreateCompletedTask();
            IExecutionNativeOperation operation = owner.NativeExecution.BeginNativeOperation([args[0]]);
            _ = this.ReceiveAsync(operation, device);
            return operation.BorrowedTask;
        });
        // Arity 2: args[1] is a frame whose PCM holds the bytes and args[2] is a long;
        // no device gives false.
        vm.RegisterNativeMethod(Audio, "TryQueuePlayback", 2, (_, args) =>
            Value.Bool(Device(args)?.TryQueuePlayback(args[1].AsObject.GetProperty("PCM").AsByteArray(), args[2].ToLong()) ?? false));
        vm.RegisterNativeMethod(Audio, "FlushPlayback", 0, (_, args) => Value.Int(Device(args)?.FlushPlayback() ?? 0));
        RegisterFrame(vm);
    }

    internal void SetForeground(bool foreground)
    {
        lock (_gate)
        {
            _foreground = foreground;
            // Each live device gets the new state while _gate is held, so this cannot interleave
            // with Shutdown.
            foreach (DeviceRegistration registration in _liveDevices.Keys)
                registration.Device.SetForeground(foreground);
        }
    }

    internal void Shutdown()
    {
        lock (_gate)
        {
            _foreground = false;
            // ConcurrentDictionary.Keys returns a snapshot, so Release may remove entries while
            // this loop runs.
            foreach (DeviceRegistration registration in _liveDevices.Keys)
                this.Release(registration);
        }
    }

    private void Release(DeviceRegistration registration)
    {
        _liveDevices.TryRemove(registration, out _);
        // Unsubscribing only works with the same delegate instances that were subscribed, which is
        // why the registration stores them.
        registration.Device.StateChanged -= registration.Changed;
        registration.Device.BargeIn -= registration.Interrupted;
        registration.Callbacks.Dispose();
    }

    /// <summary>
    /// Acts as the GetValue factory for _frames, so an instance with no frame raises a script
    /// error.
    /// </summary>
    private static MobileAudioCaptureFrame MissingFrame(TelsarenInstance _) =>
        throw new RuntimeError("Expected an audio capture frame supplied by DuplexAudio.");

    private static async Task StartAsync(IExecutionNativeOperation operation, IMobileDuplexAudioDevice device)
    {
        try
        {
            bool started = await device.StartAsync().ConfigureAwait(false);
            operation.PostResult(_ => Value.Bool(started));
        }
        catch (Exception error)
        {
            // Only the exception's message is passed into the VM.
            operation.PostFailure(new RuntimeError(error.Message));
        }
    }

    private async Task ReceiveAsync(IExecutionNativeOperation operation, IMobileDuplexAudioDevice device)
    {
        try
        {
            MobileAudioCaptureFrame? frame = await device.ReceiveAsync().ConfigureAwait(false);
            // The instance is built inside the posted callback, which supplies the execution. A
            // null frame gives the default value.
            operation.PostResult(execution =>
            {
                if (frame is null) return default;
                Value instance = execution.CreateNativeInstance(Capture);
                _frames.Add(instance.AsObject, frame);
                return instance;
            });
        }
        catch (Exception error)
        {
            operation.PostFailure(new RuntimeError(error.Message));
        }
    }

    /// <summary>
    /// Because this is a record, registrations used as dictionary keys compare by all four members.
    /// </summary>
    private sealed record DeviceRegistration(IMobileDuplexAudioDevice Device, IExecutionNativeCallbacks Callbacks,
        Action<string> Changed, Action<long, long> Interrupted);
}
