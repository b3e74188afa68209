/*
 * Copies user-picked document sources into a new, uniquely named folder under the application data
 * "Imports" directory. Copy holds an exclusive lock file in a hidden workspace for the whole run.
 * It checks names and extensions, and it walks folders through DiscoverFolder into a flat entry
 * list. It then writes each file into a staging folder using one pooled buffer, reporting byte
 * counts through the callback. Only after every entry is written is staging moved into place with
 * a single Directory.Move, and staging is always cleaned up, so a failed or cancelled run leaves
 * no partial import.
 */
namespace Telsaren.StdLib.Mobile;

using System.Buffers;

internal static class MobileDocumentImport
{
    /// <summary>
    /// RelativePath is what Source.Read opens inside the source; Destination is relative to the
    /// staging folder and starts with the source's own name.
    /// </summary>
    private sealed record Entry(MobileImportSource Source, string RelativePath, string Destination, bool IsFolder);

    public static string[] Copy(string applicationData, MobileImportRequest request,
        IReadOnlyList<MobileImportSource> sources, Action<int> copied, CancellationToken token)
    {
        // Every kind other than Files needs exactly one source, so an empty list also fails here.
        if (request.Kind != MobileImportKind.Files && sources.Count != 1)
            throw new IOException("The document picker returned more than one item.");
        string imports = Path.Combine(applicationData, ".telsaren-import");
        string target = Path.Combine(applicationData, "Imports");
        EnsureDirectory(imports);
        string staging, destination;
        List<Entry> entries;
        HashSet<string> names;
        string[] importedPaths;
        // The lock file is opened with FileShare.None, so a second concurrent import fails here
        // instead of sharing the staging folder.
        using (AcquireLease(imports)) {
            staging = Path.Combine(imports, "staging");
            // Staging left behind by an interrupted earlier run is deleted before reuse.
            RemoveStaging(staging);
            entries = [];
            // Case-insensitive, so "Report.txt" and "report.TXT" are rejected as duplicates.
            names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var source in sources) {
                CheckName(source.Name, names);
                // An empty extension list accepts anything; the dot is trimmed before comparing,
                // so "notes.TXT" matches "txt".
                if (request.Extensions.Count > 0 && !request.Extensions.Contains(
                    Path.GetExtension(source.Name).TrimStart('.'), StringComparer.OrdinalIgnoreCase))
                    throw new IOException($"'{source.Name}' does not match the requested file extensions.");
                if (request.Kind == MobileImportKind.Folder) DiscoverFolder(source, "", source.Name, entries, token);
                else entries.Add(new Entry(source, "", source.Name, false));
            }
            EnsureDirectory(target);
            // New GUID names are tried until one names nothing that exists yet.
            do {
                destination = Path.Combine(target, Guid.NewGuid().ToString("N"));
            } while (TryGetAttributes(destination) is not null);
            // One path per source, computed before copying; nested files aren't listed.
            importedPaths = sources.Select(source => Path.Combine(destination, source.Name)).ToArray();
            token.ThrowIfCancellationRequested();
            // Rent may hand back a larger array, and CopyFile reads into the whole array.
            byte[] buffer = ArrayPool<byte>.Shared.Rent(128 * 1024);
            try {
                Directory.CreateDirectory(staging);
                foreach (var entry in entries) {
                    token.ThrowIfCancellationRequested();
                    string item = Path.Combine(staging, entry.Destination);
                    if (entry.IsFolder) {
                        // DiscoverFolder adds a folder before its contents, so parents are created
                        // first; an existing path here means a name collision.
                        if (TryGetAttributes(item) is not null) throw new IOException($"Duplicate name '{Path.GetFileName(item)}'.");
                        Directory.CreateDirectory(item);
                    } else entry.Source.Read(entry.RelativePath, path => CopyFile(path, item, buffer, copied, token), token);
                }
                token.ThrowIfCancellationRequested();
                // Runs only after every entry is written, so the destination never appears
                // half-filled.
                Directory.Move(staging, destination);
            } finally {
                ArrayPool<byte>.Shared.Return(buffer, false);
                // Cleanup errors are swallowed so they don't hide the original exception; after a
                // successful move there is no staging folder left, so this returns at once.
                try { RemoveStaging(staging); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            }
        }
        return importedPaths;
    }

    private static FileStream AcquireLease(string workRoot)
    {
        string path = Path.Combine(workRoot, "lock");
        // A directory or reparse point at the lock path is refused instead of being opened.
        if (TryGetAttributes(path) is { } attributes && (attributes & (FileAttributes.Directory | FileAttributes.ReparsePoint)) != 0)
            throw new IOException("The Mobile import workspace is invalid.");
        try {
            return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
        } catch (IOException ex) {
            throw new IOException("Could not reserve the Mobile import workspace: " + ex.Message, ex);
        }
    }

    private static void DiscoverFolder(MobileImportSource source, string relative, string destination,
        List<Entry> entries, CancellationToken token)
    {
        // Subfolders are gathered during the Read callback and recursed into only after it
        // returns, so no two Read callbacks overlap.
        List<(string Source, string Destination)> folders = [];
        source.Read(relative, path => {
            if (!IsFolder(path)) throw new IOException($"'{Path.GetFileName(path)}' is not a folder.");
            entries.Add(new Entry(source, relative, destination, true));
            HashSet<string> names = new(StringComparer.OrdinalIgnoreCase);
            foreach (string item in source.EnumerateDirectory(path)) {
                token.ThrowIfCancellationRequested();
                string name = Path.GetFileName(item);
                CheckName(name, names);
                // sourcePath stays relative to the source and destinationPath stays relative to
                // staging, both one level deeper.
                string sourcePath = Path.Combine(relative, name), destinationPath = Path.Combine(destination, name);
                if (IsFolder(item)) folders.Add((sourcePath, destinationPath));
                else entries.Add(new Entry(source, sourcePath, destinationPath, false));
            }
        }, token);
        foreach (var item in folders) DiscoverFolder(source, item.Source, item.Destination, entries, token);
    }

    private static void CopyFile(string path, string target, byte[] buffer, Action<int> copied, CancellationToken token)
    {
        if (IsFolder(path)) throw new IOException($"'{Path.GetFileName(path)}' is a folder. Choose ImportFolder to import it.");
        using var input = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        // CreateNew throws if the target already exists, so a collision can never overwrite a
        // copied file.
        using var output = new FileStream(target, FileMode.CreateNew, FileAccess.Write, FileShare.None);
        while (true) {
            token.ThrowIfCancellationRequested();
            int read = input.Read(buffer);
            if (read == 0) break;
            token.ThrowIfCancellationRequested();
            output.Write(buffer, 0, read);
            // Reports only this chunk's byte count, not a running total.
            copied(read);
        }
    }

    private static bool IsFolder(string path)
    {
        var attributes = File.GetAttributes(path);
        // Links and devices are refused outright, not followed.
        if ((attributes & (FileAttributes.Device | FileAttributes.ReparsePoint)) != 0)
            throw new IOException($"'{Path.GetFileName(path)}' is a link or an unsupported file type.");
        return (attributes & FileAttributes.Directory) != 0;
    }

    private static void CheckName(string name, HashSet<string> names)
    {
        // The name must be a single path component; "a/b" fails because GetFileName returns "b".
        if (string.IsNullOrEmpty(name) || name is "." or ".." || name != Path.GetFileName(name)
            || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            throw new IOException($"The provider returned an invalid filename '{name}'.");
        // Normalizing to form C makes composed and decomposed spellings of the same name count as
        // duplicates.
        if (!names.Add(name.Normalize())) throw new IOException($"Duplicate name '{name}'.");
    }

    private static void EnsureDirectory(string path)
    {
        // A missing path is created; an existing one must be a plain directory and not a reparse
        // point.
        if (TryGetAttributes(path) is { } attributes && (attributes & (FileAttributes.Directory | FileAttributes.ReparsePoint)) != FileAttributes.Directory)
            throw new IOException($"'{Path.GetFileName(path)}' must be a local folder for Mobile imports.");
        Directory.CreateDirectory(path);
    }

    private static void RemoveStaging(string path)
    {
        if (TryGetAttributes(path) is not { } attributes) return;
        if ((attributes & FileAttributes.Directory) == 0) throw new IOException("The Mobile import staging folder is invalid.");
        // Recursive delete is used only when the folder isn't a reparse point, so the delete never
        // walks into a linked folder's contents.
        Directory.Delete(path, (attributes & FileAttributes.ReparsePoint) == 0);
    }

    private static FileAttributes? TryGetAttributes(string path)
    {
        // Only a missing file or directory gives null; any other error propagates.
        try { return File.GetAttributes(path); }
        catch (FileNotFoundException) { return null; }
        catch (DirectoryNotFoundException) { return null; }
    }
}
