/*
 * Exposes a script-visible Clipboard module whose shared Text and Picture properties,
 * HasText/HasPicture checks and Clear method are backed by the platform clipboard. Every access
 * goes through UseClipboard, which posts the async work to the session's presentation and blocks
 * the calling VM thread until that work finishes or the session stops. Pictures cross as PNG
 * bytes: bitmaps that are read are saved as PNG and decoded by MobilePictureCodec, and pictures
 * that are written are encoded to PNG and reloaded as a Bitmap. Writes flush the clipboard after
 * each change. Failures other than cancellation become RuntimeError.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using Avalonia;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Media.Imaging;
using Telsaren.Compiler;
using Telsaren.VM;

namespace Telsaren.StdLib.Mobile;

public sealed partial class MobileExecutionSession
{
    private void RegisterClipboardRuntime()
    {
        _vm.RegisterBuiltInClass(new TelsarenClass("Clipboard")
        {
            IsAbstract = true,
            IsModule = true
        });
        _vm.RegisterNativeSharedProperty("Clipboard", "HasText",
            (_, _) => Value.Bool(ClipboardHasFormat(DataFormat.Text)));
        _vm.RegisterNativeSharedProperty("Clipboard", "Text",
            (_, _) => Value.Str(UseClipboard(clipboard => clipboard.TryGetTextAsync()) ?? ""));
        _vm.RegisterNativeSharedPropertySetter("Clipboard", "Text",
            (_, args) =>
            {
                var text = args[0].AsString;
                WriteClipboard(clipboard => clipboard.SetTextAsync(text));
                return Value.NothingValue;
            });
        _vm.RegisterNativeSharedProperty("Clipboard", "HasPicture",
            (_, _) => Value.Bool(ClipboardHasFormat(DataFormat.Bitmap)));
        _vm.RegisterNativeSharedProperty("Clipboard", "Picture", (_, _) =>
        {
            var png = UseClipboard(ReadClipboardPictureAsync);
            // No bitmap on the clipboard yields Nothing rather than an error.
            return png is null
                ? Value.NothingValue
                : CreatePictureValue(MobilePictureCodec.Decode(png, "the clipboard"));
        });
        _vm.RegisterNativeSharedPropertySetter("Clipboard", "Picture",
            (_, args) =>
            {
                var picture = AsPicture(args[0], "Clipboard.Picture");
                // Encoding happens here on the VM thread, so only the finished byte array is
                // captured by the posted clipboard work.
                var png = MobilePictureCodec.Encode(picture, null, "Clipboard.Picture");
                WriteClipboard(clipboard => WriteClipboardPictureAsync(clipboard, png));
                return Value.NothingValue;
            });
        _vm.RegisterNativeSharedMethod("Clipboard", "Clear", 0,
            (_, _) =>
            {
                WriteClipboard(clipboard => clipboard.ClearAsync());
                return Value.NothingValue;
            });
    }

    private bool ClipboardHasFormat(DataFormat format) => UseClipboard(async clipboard =>
        (await clipboard.GetDataFormatsAsync()).Contains(format));

    /// <summary>
    /// Returns true only so the write fits UseClipboard's generic result.
    /// </summary>
    private void WriteClipboard(Func<IClipboard, Task> write) => UseClipboard(async clipboard =>
    {
        await write(clipboard);
        await clipboard.FlushAsync();
        return true;
    });

    private static async Task<byte[]?> ReadClipboardPictureAsync(IClipboard clipboard)
    {
        var bitmap = await clipboard.TryGetBitmapAsync();
        if (bitmap is null)
            return null;
        using var stream = new MemoryStream();
        bitmap.Save(stream, new PngBitmapEncoderOptions());
        return stream.ToArray();
    }

    private static async Task WriteClipboardPictureAsync(IClipboard clipboard, byte[] png)
    {
        using var stream = new MemoryStream(png, writable: false);
        var bitmap = new Bitmap(stream);
        await clipboard.SetBitmapAsync(bitmap);
    }

    private T UseClipboard<T>(Func<IClipboard, Task<T>> action)
    {
        // Asynchronous continuations keep the waiter below from resuming inline on the
        // presentation thread that completes the task.
        var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        var presentation = _presentation.Token;
        var stopped = _stop.Token;
        try
        {
            _presentation.Post(
                presentation,
                sessionPresentation =>
                {
                    // Once the session has stopped, the work is skipped; the wait below then ends
                    // through the stop token.
                    if (stopped.IsCancellationRequested)
                        return;
                    Task<T> pending;
                    try
                    {
                        // A presentation that is not an IMobileExecutionPresentation, or that has
                        // no clipboard, fails the call instead of hanging it.
                        var clipboard = (sessionPresentation as IMobileExecutionPresentation)?.Clipboard
                                        ?? throw new InvalidOperationException(
                                            "The clipboard is not available.");
                        pending = action(clipboard);
                    }
                    catch (Exception exception)
                    {
                        completion.TrySetException(exception);
                        return;
                    }
                    _ = ObserveClipboardAsync(pending, completion, stopped);
                },
                () => completion.TrySetCanceled(stopped));
            // Blocks synchronously, so callers get a plain value; cancellation from the stop token
            // propagates unwrapped.
            return completion.Task.WaitAsync(stopped).GetAwaiter().GetResult();
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            throw new RuntimeError(
                "Could not access the clipboard: " + exception.Message,
                SourceLocation.None,
                ErrorCategory.Application);
        }
    }
}
