/*
 * Replaces a file's contents by writing a uniquely named temporary sibling file, flushing it, then
 * moving it over the destination with overwrite. On any failure, including cancellation, the
 * temporary file is deleted and the exception rethrown. Because the new bytes are complete and
 * flushed before the move, a failed write leaves the destination as it was.
 */
namespace Telsaren.StdLib.Mobile;

public static class MobileAtomicFile {
    private const string TempSuffix = ".telsaren-save-";

    public static void Replace(string destination, ReadOnlySpan<byte> bytes) {
        var temp = TempSibling(destination);
        try {
            // CreateNew fails rather than overwrite if the temporary name already exists. The
            // random suffix makes a clash unlikely.
            using (var stream = new FileStream(temp, new FileStreamOptions {
                       Mode = FileMode.CreateNew,
                       Access = FileAccess.Write,
                       Options = FileOptions.WriteThrough,
                       PreallocationSize = bytes.Length
                   })) {
                stream.Write(bytes);
                // Flush(true) also flushes operating-system buffers to disk before the move.
                stream.Flush(true);
            }
            File.Move(temp, destination, overwrite: true);
        } catch {
            TryDelete(temp);
            throw;
        }
    }

    public static async Task ReplaceAsync(
        string destination,
        string content,
        System.Text.Encoding encoding,
        CancellationToken cancellationToken) {
        var temp = TempSibling(destination);
        try {
            var bytes = encoding.GetBytes(content);
            await using (var stream = new FileStream(temp, new FileStreamOptions {
                             Mode = FileMode.CreateNew,
                             Access = FileAccess.Write,
                             Options = FileOptions.WriteThrough | FileOptions.Asynchronous,
                             PreallocationSize = bytes.Length
                         })) {
                await stream.WriteAsync(bytes, cancellationToken);
                await stream.FlushAsync(cancellationToken);
            }
            // A cancellation arriving after the write still aborts before the move; the catch then
            // deletes the temporary file.
            cancellationToken.ThrowIfCancellationRequested();
            File.Move(temp, destination, overwrite: true);
        } catch {
            TryDelete(temp);
            throw;
        }
    }

    /// <summary>
    /// The temporary file sits beside the destination, named as the destination plus the suffix
    /// plus a 32-digit hexadecimal GUID.
    /// </summary>
    private static string TempSibling(string destination) =>
        destination + TempSuffix + Guid.NewGuid().ToString("N");

    private static void TryDelete(string path) {
        // Cleanup errors are swallowed so that the original exception is the one rethrown.
        try { File.Delete(path); }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
    }
}
