/*
 * Empties the project's documents, application-data and temporary roots while keeping the root
 * folders themselves.
 */
using Telsaren.VM.Hosting;

namespace Telsaren.StdLib.Mobile;

/// <summary>Explicit project-data reset.</summary>
public static class MobileStorageReset
{
    /// <summary>Removes the contents of the project-data roots.</summary>
    public static void ClearProjectData(MobileStoragePaths paths)
    {
        ClearContents(paths.Documents);
        ClearContents(paths.ApplicationData);
        ClearContents(paths.Temporary);
    }

    private static void ClearContents(string? root)
    {
        // A null or missing root is skipped.
        if (!Directory.Exists(root)) return;
        foreach (var child in Directory.EnumerateFileSystemEntries(root))
        {
            // Directories are deleted recursively with everything in them; any other entry is
            // deleted as a file.
            if (Directory.Exists(child) && !File.Exists(child)) Directory.Delete(child, true);
            else File.Delete(child);
        }
    }
}
