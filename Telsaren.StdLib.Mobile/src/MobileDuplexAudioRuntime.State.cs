/*
 * Exposes a DuplexAudio device's state to scripts as native getters and setters, and exposes
 * AudioCaptureFrame's Sequence and PCM as read-only properties looked up in the _frames table.
 */
using Telsaren.VM;

namespace Telsaren.StdLib.Mobile;

partial class MobileDuplexAudioRuntime
{
    private void RegisterStateProperties(Telsaren.VM.VM vm)
    {
        // When Device yields null, each of these getters reports false or 0 instead of failing.
        vm.RegisterNativeProperty(Audio, "Available", (_, args) => Value.Bool(Device(args)?.Available is true));
        vm.RegisterNativeProperty(Audio, "Running", (_, args) => Value.Bool(Device(args)?.Running is true));
        vm.RegisterNativeProperty(Audio, "Muted", (_, args) => Value.Bool(Device(args)?.Muted is true));
        vm.RegisterNativeProperty(Audio, "BargeInEnabled", (_, args) => Value.Bool(Device(args)?.BargeInEnabled is true));
        vm.RegisterNativePropertySetter(Audio, "BargeInEnabled", (_, args) =>
        {
            // The setter takes the truthiness of args[1] and is silently ignored when there is no
            // device.
            if (Device(args) is { } device) device.BargeInEnabled = args[1].IsTruthy;
            return default;
        });
        vm.RegisterNativePropertySetter(Audio, "Muted", (_, args) =>
        {
            if (Device(args) is { } device) device.Muted = args[1].IsTruthy;
            return default;
        });
        vm.RegisterNativeProperty(Audio, "PlaybackGeneration", (_, args) => Value.Int(Device(args)?.PlaybackGeneration ?? 0));
        vm.RegisterNativeProperty(Audio, "RenderedFrames", (_, args) => Value.Int(Device(args)?.RenderedFrames ?? 0));
    }

    private void RegisterFrame(Telsaren.VM.VM vm)
    {
        // Looking up an instance that is absent from _frames calls MissingFrame, which throws, so
        // no entry is ever added here.
        vm.RegisterNativeProperty(Capture, "Sequence", (_, args) =>
            Value.Int(_frames.GetValue(args[0].AsObject, MissingFrame).Sequence));
        vm.RegisterNativeProperty(Capture, "PCM", (owner, args) =>
            owner.NativeExecution.CreateBytesCopy(_frames.GetValue(args[0].AsObject, MissingFrame).PCM)!.Value);
    }
}
