/*
 * Keeps one navigation snapshot in a store under a single token, framed as an 8-byte big-endian
 * revision followed by UTF-8 JSON. Load reads it synchronously, validates it against this
 * service's fingerprint and limits, and builds a reconstruction, invalidating any record it
 * rejects. Capture reserves a revision under the lock, checks limits and queues the write. All
 * store writes and invalidations pass through one queue that a background loop runs in order, and
 * FlushAsync waits for everything queued before it.
 */
using System.Buffers.Binary;
using System.Text.Json;
using Telsaren.VM.Hosting;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Mediates restoration and queued overwrite of one validated checkpoint.
/// </summary>
public sealed class MobileCheckpointService
{
    public const string DefaultToken = "session";
    public const int MaximumRecordBytes = 256 * 1024;
    public const int MaximumPageEntries = 128;

    private readonly IMobileCheckpointStore _store;
    private readonly string _token;
    private readonly string _fingerprint;
    private readonly object _gate = new();
    /// <summary>
    /// Pending store operations in submission order, guarded by _gate and consumed only by
    /// DrainAsync.
    /// </summary>
    private readonly Queue<Func<Task>> _work = new();
    private readonly SemaphoreSlim _signal = new(0);
    private long _nextRevision = 1;
    private bool _closed;

    public MobileCheckpointService(
        IMobileCheckpointStore store,
        string token,
        string imageFingerprint)
    {
        _store = store;
        _token = token;
        _fingerprint = imageFingerprint;
        // Starts the single consumer that runs queued store operations one at a time.
        _ = Task.Run(DrainAsync);
    }

    public string? LastDiagnostic { get; private set; }

    public bool Restored { get; private set; }

    public MobileReconstruction? Load()
    {
        byte[]? framed = null;
        try
        {
            // Blocks on the asynchronous read; a failure is only noted, so framed stays null and
            // is treated like a missing record.
            framed = _store.ReadAsync(_token).AsTask().GetAwaiter().GetResult();
        }
        catch (Exception exception)
        {
            Note("checkpoint read failed: " + exception.Message);
        }
        if (framed is null)
        {
            Note("no checkpoint record");
            return null;
        }
        try
        {
            // The first 8 bytes hold the revision, e.g. 00 00 00 00 00 00 00 05 for revision 5,
            // and the JSON starts at offset 8.
            if (framed.Length < 8)
                throw new JsonException("truncated record framing.");
            long revision = BinaryPrimitives.ReadInt64BigEndian(
                framed.AsSpan());
            if (revision < 1)
                throw new JsonException("invalid revision framing.");
            // Parsing into a JsonDocument first enforces the depth limit of 32; its raw text is
            // then deserialized into the typed record.
            var options = new JsonDocumentOptions
            { MaxDepth = 32 };
            using var document = JsonDocument.Parse(
                framed.AsSpan(8).ToArray(), options);
            var record = JsonSerializer.Deserialize(
                document.RootElement.GetRawText(),
                CheckpointJsonContext.Default.MobileCheckpointRecordDto)!;
            // The revision counter and Restored change only after validation passes, so after
            // loading revision 5 the next capture writes 6.
            Validate(record, revision, framed.Length);
            _nextRevision = revision + 1;
            Restored = true;
            Note(null);
            MobileRestoredStack[] stacks = record.Stacks.Select(
                stack => new MobileRestoredStack(
                    Guid.Parse(stack.Id),
                    stack.Pages.Select(page => new MobileRestoredPage(
                        Guid.Parse(page.Source), page.Header, page.State, page.TitleStyle))
                        .ToArray())).ToArray();
            return new MobileReconstruction(
                Guid.Parse(record.SelectedTab), stacks);
        }
        catch (Exception exception)
        {
            Note("checkpoint rejected: " + exception.Message);
            Invalidate();
            return null;
        }
    }

    public void Capture(MobileCheckpointData data)
    {
        long revision;
        lock (_gate)
        {
            if (_closed) return;
            // The revision is taken before the limit checks, so a rejected capture still uses up a
            // number and later writes keep increasing.
            revision = _nextRevision++;
        }
        // Counts pages across all stacks, e.g. stacks of 64 and 65 pages give 129 and are
        // rejected, and the stored record is invalidated too.
        if (data.Stacks.Sum(stack => stack.Pages.Count) > MaximumPageEntries)
        {
            Note(
                $"checkpoint exceeds {MaximumPageEntries} page entries.");
            Invalidate();
            return;
        }
        byte[] framed;
        try { framed = Serialise(data, revision); }
        catch (Exception exception)
        {
            Note("checkpoint serialisation failed: " + exception.Message);
            Invalidate();
            return;
        }
        if (framed.Length > MaximumRecordBytes)
        {
            Note(
                $"checkpoint record exceeds {MaximumRecordBytes / 1024} KiB.");
            Invalidate();
            return;
        }
        // The write is queued rather than awaited, so Capture returns before the store sees the
        // data.
        Enqueue(async () => await _store.WriteAsync(_token, revision, framed));
    }

    /// <summary>
    /// Queues a marker behind all earlier work; its task completes when the drain loop reaches it,
    /// even if earlier operations failed.
    /// </summary>
    public Task FlushAsync()
    {
        var completion = new TaskCompletionSource(
            TaskCreationOptions.RunContinuationsAsynchronously);
        Enqueue(() =>
        {
            completion.TrySetResult();
            return Task.CompletedTask;
        });
        return completion.Task;
    }
    public void Closed()
    {
        // Later Capture calls return without queuing, and this invalidation runs after any writes
        // already queued.
        lock (_gate) _closed = true;
        Enqueue(async () => await _store.InvalidateAsync(_token));
    }

    /// <summary>
    /// Returns the last revision handed out: 0 before any capture or load, 5 right after loading
    /// revision 5.
    /// </summary>
    internal long PendingRevisionSnapshot()
    { lock (_gate) return _nextRevision - 1; }

    private void Validate(
        MobileCheckpointRecordDto record,
        long revision,
        int framedLength)
    {
        if (record.Schema != 1)
            throw new JsonException(
                $"unsupported schema {record.Schema}.");
        if (framedLength > MaximumRecordBytes)
            throw new JsonException(
                $"record exceeds {MaximumRecordBytes / 1024} KiB.");
        if (string.IsNullOrEmpty(record.Application) ||
            string.IsNullOrEmpty(record.Fingerprint) ||
            string.IsNullOrEmpty(record.SelectedTab) ||
            record.Stacks.Length == 0)
            throw new JsonException("incomplete record.");
        if (!string.Equals(
            record.Fingerprint,
            _fingerprint,
            StringComparison.Ordinal))
            throw new JsonException("stale composition fingerprint.");
        HashSet<Guid> stacks = new();
        foreach (MobileCheckpointStackDto stack in record.Stacks)
        {
            // Stack ids must be unique in the record, while instance ids only need to be unique
            // within their own stack.
            if (!stacks.Add(Guid.Parse(stack.Id)))
                throw new JsonException("duplicate stack id.");
            HashSet<Guid> instances = new();
            foreach (MobileCheckpointPageDto page in stack.Pages)
            {
                if (!instances.Add(Guid.Parse(page.Instance)))
                    throw new JsonException("duplicate instance id.");
                MobileExecutionSession.ValidateRestorationState(page.State);
            }
        }
        if (!stacks.Contains(Guid.Parse(record.SelectedTab)))
            throw new JsonException("unknown selected tab.");
        if (record.Stacks.Sum(stack => stack.Pages.Length) >
            MaximumPageEntries)
            throw new JsonException(
                $"record exceeds {MaximumPageEntries} page entries.");
    }

    private byte[] Serialise(
        MobileCheckpointData data,
        long revision)
    {
        // The fingerprint comes from this service, not the data, so the record only loads into a
        // service built with the same fingerprint.
        MobileCheckpointRecordDto dto = new(
            1,
            data.ApplicationName,
            data.BundleIdentifier,
            _fingerprint,
            data.SelectedTabId.ToString(),
            data.Stacks.Select(stack => new MobileCheckpointStackDto(
                stack.StackId.ToString(),
                stack.Pages.Select(page => new MobileCheckpointPageDto(
                    page.InstanceId.ToString(),
                    page.SourceId.ToString(),
                    page.Header,
                    page.State,
                    page.TitleStyle)).ToArray())).ToArray());
        byte[] json = JsonSerializer.SerializeToUtf8Bytes(
            dto,
            CheckpointJsonContext.Default.MobileCheckpointRecordDto);
        byte[] framed = new byte[8 + json.Length];
        BinaryPrimitives.WriteInt64BigEndian(framed, revision);
        json.AsSpan().CopyTo(framed.AsSpan(8));
        return framed;
    }

    private void Enqueue(Func<Task> operation)
    {
        // Each item gets one signal, but the drain loop empties the whole queue per wake, so spare
        // signals find it empty.
        lock (_gate) _work.Enqueue(operation);
        _signal.Release();
    }

    private void Invalidate()
        => Enqueue(async () => await _store.InvalidateAsync(_token));

    private void Note(string? diagnostic)
        => LastDiagnostic = diagnostic;

    private async Task DrainAsync()
    {
        while (true)
        {
            await _signal.WaitAsync();
            while (true)
            {
                Func<Task>? operation;
                lock (_gate)
                {
                    // Only the dequeue is locked, so store calls run without holding _gate and
                    // never block Enqueue.
                    if (_work.Count == 0) break;
                    operation = _work.Dequeue();
                }
                // A failed operation is noted and the loop moves on to the next one.
                try { await operation(); }
                catch (Exception exception)
                {
                    Note("checkpoint write failed: " + exception.Message);
                }
            }
        }
    }
}
