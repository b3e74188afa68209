/*
 * Wraps host-supplied callbacks for reading files, optionally listing directories, and releasing
 * access. Read checks cancellation and then hands the path resolution to the host. Dispose runs
 * the release callback once. FromLocalPath builds a source over a directory on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// An already-authorised, read-only import root with a host token-release
/// callback. The callback runs at most once, when the source is disposed.
/// </summary>
public sealed class MobileImportSource : IDisposable
{
    private Action<string, Action<string>, CancellationToken> _read;
    private Func<string, IEnumerable<string>>? _enumerate;
    private Action? _release;

    public MobileImportSource(
        string name, Action<string, Action<string>, CancellationToken> read,
        Action? release = null, Func<string, IEnumerable<string>>? enumerate = null)
    {
        _read = read;
        _enumerate = enumerate;
        _release = release;
        Name = name;
    }

    public string Name { get; }
    /// <summary>
    /// Cancellation is checked only before delegating; after that, honouring the token is up to the
    /// read callback.
    /// </summary>
    internal void Read(string relativePath, Action<string> access, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        _read(relativePath, access, token);
    }
    /// <summary>
    /// Interlocked.Exchange clears the callback atomically, so repeated or concurrent Dispose calls
    /// invoke release at most once.
    /// </summary>
    public void Dispose() => Interlocked.Exchange(ref _release, null)?.Invoke();
    /// <summary>
    /// With no enumerate callback, the real file system is listed at the given path.
    /// </summary>
    internal IEnumerable<string> EnumerateDirectory(string path) =>
        _enumerate?.Invoke(path) ?? Directory.EnumerateFileSystemEntries(path);

    internal static MobileImportSource FromLocalPath(string path, Action? release = null)
    {
        // Trimming the trailing separator makes GetFileName return the folder's last segment; for
        // example, "/data/photos/" is named "photos". No enumerate callback is supplied, so
        // listing falls back to the file system.
        path = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path));
        return new MobileImportSource(Path.GetFileName(path), (relative, access, _) =>
            access(Path.Combine(path, relative)), release);
    }
}
