/*
 * Keeps one file per token, each holding an 8-byte big-endian revision followed by the caller's
 * payload. Writes, invalidations and flushes are queued as closures under _gate, and each enqueue
 * releases _signal once. A single background loop started by the constructor runs the queued items
 * one at a time in FIFO order. Reads skip the queue and go straight to disk. _persistedRevisions
 * caches the last revision written per token, so that stale writes can be dropped without reading
 * the file header.
 */
using System.Collections.Concurrent;
using System.Buffers.Binary;
using Telsaren.StdLib.Mobile;
using Telsaren.VM.Hosting;

namespace Telsaren.Host.Mobile;

/// <summary>
/// Native storage for tagged checkpoint records.
/// Writes are queued and performed off the interpreter thread.
/// </summary>
public sealed class MobileCheckpointStore : IMobileCheckpointStore
{
    /// <summary>
    /// The limit covers the framed record, header included: a 262,137-byte payload plus 8 is
    /// 262,145, which is over 262,144 and is rejected.
    /// </summary>
    private const int MaximumRecordBytes = 256 * 1024;
    private readonly string _directory;
    private readonly object _gate = new();
    private readonly Queue<Func<Task>> _work = new();
    private readonly SemaphoreSlim _signal = new(0);
    /// <summary>
    /// A token missing here falls back to the revision stored in its file's header.
    /// </summary>
    private readonly Dictionary<string, long> _persistedRevisions =
        new(StringComparer.Ordinal);

    public MobileCheckpointStore(string applicationDataRoot)
    {
        _directory = Path.Combine(applicationDataRoot, "checkpoints");
        Directory.CreateDirectory(_directory);
        _ = Task.Run(DrainAsync);
    }

    /// <summary>
    /// Items run in queue order, so this completion fires only after every item queued before it
    /// has finished.
    /// </summary>
    public Task FlushAsync()
    {
        var completion = new TaskCompletionSource(
            TaskCreationOptions.RunContinuationsAsynchronously);
        lock (_gate)
        {
            _work.Enqueue(() =>
            {
                completion.TrySetResult();
                return Task.CompletedTask;
            });
        }
        _signal.Release();
        return completion.Task;
    }

    /// <summary>
    /// Runs synchronously outside the queue, so it can miss writes that are still queued unless
    /// FlushAsync is awaited first. A missing file, a file shorter than the header, or an I/O error
    /// gives null. An invalid token throws before the try.
    /// </summary>
    public ValueTask<byte[]?> ReadAsync(
        string token,
        CancellationToken cancellationToken)
    {
        string path = RecordPath(token);
        byte[]? payload = null;
        try
        {
            if (File.Exists(path))
            {
                byte[] record = File.ReadAllBytes(path);
                if (record.Length >= sizeof(long))
                    payload = record.AsSpan(sizeof(long)).ToArray();
            }
        }
        catch (IOException)
        {
            payload = null;
        }
        catch (UnauthorizedAccessException)
        {
            payload = null;
        }
        return ValueTask.FromResult(payload);
    }

    public ValueTask WriteAsync(
        string token,
        long revision,
        ReadOnlyMemory<byte> record,
        CancellationToken cancellationToken)
    {
        // The payload is copied now because the closure runs later, after the caller's memory may
        // have changed.
        byte[] payload = record.ToArray();
        var completion = new TaskCompletionSource(
            TaskCreationOptions.RunContinuationsAsynchronously);
        lock (_gate)
        {
            _work.Enqueue(async () =>
            {
                try
                {
                    string path = RecordPath(token);
                    lock (_persistedRevisions)
                    {
                        if (!_persistedRevisions.TryGetValue(
                                token,
                                out long persistedRevision) &&
                            File.Exists(path))
                        {
                            persistedRevision = ReadRevision(path);
                        }
                        // TryGetValue leaves 0 on a miss, so a token with no cache entry and no
                        // file needs a revision above 0. If revision 5 is persisted, writes of 5
                        // or 4 are skipped. The finally block still completes the caller's task.
                        if (revision <= persistedRevision) return;
                    }
                    if (payload.Length + sizeof(long) > MaximumRecordBytes)
                    {
                        // The existing record is also removed, so an older version does not
                        // survive a rejected newer one. The exception is swallowed by the drain
                        // loop, and the caller's task still completes normally.
                        InvalidateToken(token);
                        throw new IOException(
                            $"Checkpoint record exceeds {MaximumRecordBytes / 1024} KiB for token '{token}'.");
                    }
                    var framed = new byte[sizeof(long) + payload.Length];
                    // For example, revision 3 is written as seven zero bytes followed by 03.
                    BinaryPrimitives.WriteInt64BigEndian(framed, revision);
                    payload.AsSpan().CopyTo(framed.AsSpan(sizeof(long)));
                    try
                    {
                        MobileAtomicFile.Replace(path, framed);
                    }
                    catch
                    {
                        // Dropping the cache entry and the file makes the next write start from an
                        // empty state instead of a revision that may not match what is on disk.
                        InvalidateToken(token);
                        throw;
                    }
                    // The cache moves forward only after the replace has succeeded.
                    lock (_persistedRevisions)
                        _persistedRevisions[token] = revision;
                }
                finally
                {
                    completion.TrySetResult();
                }
            });
        }
        _signal.Release();
        return new ValueTask(completion.Task);
    }

    public ValueTask InvalidateAsync(
        string token,
        CancellationToken cancellationToken)
    {
        var completion = new TaskCompletionSource(
            TaskCreationOptions.RunContinuationsAsynchronously);
        lock (_gate)
        {
            _work.Enqueue(() =>
            {
                try
                {
                    InvalidateToken(token);
                }
                finally
                {
                    completion.TrySetResult();
                }
                return Task.CompletedTask;
            });
        }
        _signal.Release();
        return new ValueTask(completion.Task);
    }

    /// <summary>
    /// Deletion errors are ignored, and File.Delete does not throw for a missing file.
    /// </summary>
    private void InvalidateToken(string token)
    {
        lock (_persistedRevisions) _persistedRevisions.Remove(token);
        try
        {
            File.Delete(RecordPath(token));
        }
        catch (IOException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }
    }

    /// <summary>
    /// A token such as "a/b" throws. Otherwise the path is the token plus ".record" inside the
    /// checkpoints directory.
    /// </summary>
    private string RecordPath(string token)
    {
        if (token.Contains('/') ||
            token.Contains('\\') ||
            token.Contains(Path.DirectorySeparatorChar))
        {
            throw new InvalidOperationException(
                "Checkpoint tokens must be simple names.");
        }
        return Path.Combine(_directory, token + ".record");
    }

    /// <summary>
    /// Returns 0 when the header is short or unreadable, so any positive revision will overwrite
    /// such a file.
    /// </summary>
    private static long ReadRevision(string path)
    {
        try
        {
            Span<byte> header = stackalloc byte[sizeof(long)];
            using var stream = new FileStream(
                path,
                FileMode.Open,
                FileAccess.Read,
                FileShare.Read);
            return stream.ReadAtLeast(header, header.Length, throwOnEndOfStream: false)
                < header.Length
                ? 0
                : BinaryPrimitives.ReadInt64BigEndian(header);
        }
        catch (IOException)
        {
            return 0;
        }
        catch (UnauthorizedAccessException)
        {
            return 0;
        }
    }

    /// <summary>
    /// Each signal wakes the loop, which then empties the queue. Extra signal counts only cause
    /// empty passes. _gate is held just for the dequeue, so enqueuers are never blocked behind file
    /// I/O.
    /// </summary>
    private async Task DrainAsync()
    {
        while (true)
        {
            await _signal.WaitAsync();
            while (true)
            {
                Func<Task>? work;
                lock (_gate)
                {
                    if (_work.Count == 0) break;
                    work = _work.Dequeue();
                }
                try
                {
                    await work();
                }
                catch (Exception)
                {
                    // A failed item, an I/O error or a token that names no record, does not end the
                    // loop: the items queued after it still run.
                }
            }
        }
    }
}
