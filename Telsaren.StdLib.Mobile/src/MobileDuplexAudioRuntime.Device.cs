using Telsaren.Runtime.UI;
using Telsaren.VM;

namespace Telsaren.StdLib.Mobile;

partial class MobileDuplexAudioRuntime
{
    /// <summary>
    /// The DuplexAudio constructor: the host's device (none when the host has no audio) is bound to
    /// the instance, which stays rooted while the device can still raise its events.
    /// </summary>
    private Value Construct(Telsaren.VM.VM vm, Value[] args)
    {
        var instance = args[0].AsObject;
        if (createDevice?.Invoke() is not { } device) return args[0];
        var registration = new DeviceRegistration(device, new RootedCallbacks(vm, args[0]),
            state => vm.EnqueueCallback(_ => { Raise(vm, instance, "StateChanged", [Value.Str(state)]); backgroundAudioChanged(); }),
            (generation, frames) => vm.EnqueueCallback(_ => Raise(vm, instance, "BargeIn", [Value.Int(generation), Value.Int(frames)])));
        device.StateChanged += registration.Changed;
        device.BargeIn += registration.Interrupted;
        _devices.AddOrUpdate(instance, registration);
        lock (_gate)
        {
            _liveDevices[registration] = 0;
            device.SetForeground(_foreground);
        }
        return args[0];
    }

    /// <summary>The device bound to the receiver (args[0]), or null when it has none.</summary>
    private IMobileDuplexAudioDevice? Device(Value[] args) =>
        args[0].IsObject && _devices.TryGetValue(args[0].AsObject, out var registration) && _liveDevices.ContainsKey(registration)
            ? registration.Device
            : null;

    private static void Raise(Telsaren.VM.VM vm, TelsarenInstance instance, string name, Value[] args)
    {
        if (!instance.TryGetField(EventRuntimeNames.EventField(Audio, name), out var handlers) || !handlers.IsArray) return;
        foreach (var handler in handlers.AsArray.ToArray()) NativeEventInvocation.Invoke(vm, instance, handler, args);
    }

    /// <summary>Keeps the script instance rooted until disposed.</summary>
    private sealed class RootedCallbacks : IExecutionNativeCallbacks
    {
        private readonly Telsaren.VM.VM _vm;
        private readonly Value _root;
        private int _disposed;

        public RootedCallbacks(Telsaren.VM.VM vm, Value root)
        {
            (_vm, _root) = (vm, root);
            vm.RetainValueForNativeStorage(root);
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _disposed, 1) == 0) _vm.ReleaseValueFromNativeStorage(_root);
        }
    }
}
