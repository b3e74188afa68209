/*
 * Handles document import, host input admission, system back, list-row runtime methods, tab icons
 * and page ownership for a Mobile session. Host input enters through the Admit and Observe
 * methods, which check the page input token and the input flags, then queue work for the VM. Each
 * queued closure checks the token again before it fires a VM event through Begin(Fire(...)),
 * because a page can be released between admission and execution. A page input token pairs a
 * per-page lifetime with a generation that ReleasePage bumps. It is current only while both match
 * the shared maps and the page appears in the committed navigation snapshot. Pages are built by a
 * factory, attached with Own, then opened; ReleasePage undoes this in a set order.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Telsaren.Compiler;
using Telsaren.DebugProtocol;
using Telsaren.Mobile.Layout;
using Telsaren.VM;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Coordinates Mobile navigation, page lifetimes, lifecycle, callbacks, and safe native presentation.
/// Executable Mobile work remains serialized through an owned VM execution.
/// </summary>
public sealed partial class MobileExecutionSession
{
    /// <summary>
    /// Returns the native operation's borrowed task at once; picking and copying run later in
    /// ImportAsync, which is not awaited. A cancelled token, a closing or stopped session, or an
    /// import already running does not throw here. Each of these comes back as a cancelled or
    /// failed task instead.
    /// </summary>
    private Value BeginImport(
        MobileImportKind kind,
        Value extensions,
        Value tokenValue,
        ReadOnlySpan<Value> inputs
    )
    {
        // Extensions are normalized before any state check, so a malformed extension list throws
        // an Argument error even when the import would have been refused anyway.
        MobileImportRequest request = new(kind, ImportExtensions(extensions));
        CancellationToken token = _vm.NativeExecution.GetCancellationToken(tokenValue);

        if (token.IsCancellationRequested || _closing || _stop.IsCancellationRequested || _importRunning)
        {
            // This operation gets no inputs and no completion callback; it exists only to carry
            // the refusal back to the caller as a task.
            IExecutionNativeOperation failed = _vm.NativeExecution.BeginNativeOperation();

            // Cancellation outranks the busy error: if the token is cancelled and an import is
            // also running, the caller sees a cancelled task, not the "already in progress"
            // failure.
            if (token.IsCancellationRequested || _closing || _stop.IsCancellationRequested)
            {
                failed.Cancel();
            }
            else
            {
                failed.Fail(
                    new RuntimeError(
                        "A Mobile import is already in progress.",
                        SourceLocation.None,
                        ErrorCategory.State
                    )
                );
            }

            return failed.BorrowedTask;
        }

        // The lambda handed to the operation is the only thing that resets _importRunning; no line
        // in this method clears the flag.
        IExecutionNativeOperation operation = _vm.NativeExecution.BeginNativeOperation(
            inputs,
            () => _importRunning = false
        );
        _importRunning = true;
        // Zeroes the progress counter so values from an earlier import are not reported for this
        // one.
        Interlocked.Exchange(ref _importBytesCopied, 0);
        // The task is discarded on purpose: ImportAsync catches its own exceptions and reports
        // every outcome through the operation's Post methods.
        _ = ImportAsync(request, token, operation);
        return operation.BorrowedTask;
    }
    /// <summary>
    /// Returns an empty array for Nothing. Otherwise each entry is trimmed, loses one leading dot,
    /// must then be non-empty ASCII letters or digits, and is lowercased with duplicates dropped.
    /// Example: ["PNG", ".png", " sqlite "] becomes the two entries "png" and "sqlite". The first
    /// bad entry throws.
    /// </summary>
    private static string[] ImportExtensions(Value extensions)
    {
        if (extensions.IsNothing)
        {
            return [];
        }

        HashSet<string> normalized = new(StringComparer.OrdinalIgnoreCase);

        foreach (Value entry in extensions.AsArray)
        {
            // Non-string entries become an empty string, which the length check below rejects with
            // the same Argument error.
            string extension = entry.IsString ? entry.AsString.Trim() : "";

            if (extension.StartsWith('.'))
            {
                extension = extension[1..];
            }

            // After one dot is stripped, anything left that is not a letter or digit is rejected.
            // "*.png", "tar.gz" and "..png" all throw.
            if (extension.Length == 0 || extension.Any(character =>
                    !char.IsAsciiLetterOrDigit(character)))
            {
                throw new RuntimeError(
                    "Use file extensions such as 'sqlite' or '.png' without wildcards.",
                    SourceLocation.None,
                    ErrorCategory.Argument
                );
            }

            normalized.Add(extension.ToLowerInvariant());
        }

        return [.. normalized];
    }
    /// <summary>
    /// Links the caller's token with the session's _stop token, so either one cancels the pick and
    /// the copy. Sources are picked first, then copied on the thread pool under
    /// MaximumSelectionBytes. The sources are disposed whether the copy succeeds or fails. The
    /// result is posted as a delegate so the script values are built against an execution supplied
    /// later.
    /// </summary>
    private async Task ImportAsync(
        MobileImportRequest request,
        CancellationToken requested,
        IExecutionNativeOperation operation)
    {
        using CancellationTokenSource cancellation =
            CancellationTokenSource.CreateLinkedTokenSource(requested, _stop.Token);
        CancellationToken token = cancellation.Token;

        try
        {
            IReadOnlyList<MobileImportSource> sources = await PickImportSourcesAsync(request, token)
                .ConfigureAwait(false);
            string[] paths;

            try
            {
                token.ThrowIfCancellationRequested();
                // An empty selection skips the copy and yields no paths. Task.Run is given
                // CancellationToken.None, so the delegate always starts and cancellation is seen
                // inside CopyMany through token. Progress is stored atomically into
                // _importBytesCopied.
                paths = sources.Count == 0 ? [] : await Task.Run(
                    () => MobileImportedFileCache.CopyMany(
                        sources,
                        MobileImportLimits.MaximumSelectionBytes,
                        progress => Interlocked.Exchange(ref _importBytesCopied, progress),
                        token),
                    CancellationToken.None).ConfigureAwait(false);
            }
            finally
            {
                // The finally block disposes the picked sources even when the copy throws or is
                // cancelled.
                DisposeImportSources(sources);
            }

            // The path list is turned into script values only when the operation calls this
            // factory with an execution, not here on the thread-pool continuation.
            operation.PostResult(
                execution => CreateImportResult(execution, request.Kind, paths),
                null
            );
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            operation.PostCancellation();
        }
        catch (Exception exception)
        {
            operation.PostFailure(
                new RuntimeError(
                    $"Could not import the selected documents: {exception.Message}",
                    SourceLocation.None,
                    ErrorCategory.State
                )
            );
        }
    }
    private static void DisposeImportSources(IReadOnlyList<MobileImportSource> sources)
    {
        foreach (MobileImportSource source in sources)
        {
            source.Dispose();
        }
    }
    /// <summary>
    /// Kinds other than Files return the first path as one file-system item, or Nothing when no
    /// path was copied; any later paths are ignored. Files returns an array. Each item is retained
    /// while later items are built, then released in the finally block, whether CreateArray
    /// succeeds or a creation throws partway.
    /// </summary>
    private static Value CreateImportResult(
        ITelsarenExecution execution,
        MobileImportKind kind,
        string[] paths)
    {
        if (kind != MobileImportKind.Files)
        {
            return paths.Length == 0
                ? Value.NothingValue
                : FileSystemItemMethods.CreateInstance(execution, paths[0]);
        }

        Value[] items = new Value[paths.Length];
        // created counts how many items were both built and retained, so the finally block
        // releases exactly those. Example: three paths, the third creation throws, created is 2,
        // and items[1] then items[0] are released.
        int created = 0;

        try
        {
            for (; created < paths.Length; created++)
            {
                items[created] = FileSystemItemMethods.CreateInstance(
                    execution,
                    paths[created]);
                execution.RetainValue(items[created]);
            }

            return execution.CreateArray(items);
        }
        finally
        {
            while (created > 0)
            {
                execution.ReleaseValue(items[--created]);
            }
        }
    }
    /// <summary>
    /// Returns the lifetime and generation for a page only when both maps have an entry and the
    /// page appears in the committed snapshot. Otherwise, including before any snapshot has been
    /// committed, it returns null.
    /// </summary>
    public MobileBindingToken? PageInputToken(Guid pageId)
    {
        // Volatile.Read makes sure the most recently published snapshot reference is seen, not a
        // stale cached one.
        MobileNavigationSnapshot snapshot = Volatile.Read(ref _committedSnapshot);

        if (snapshot is null ||
            !_pageInputLifetimes.TryGetValue(pageId, out long lifetime) ||
            !_pageInputGenerations.TryGetValue(pageId, out long generation))
        {
            return null;
        }

        foreach (MobileStackSnapshot stack in snapshot.Stacks)
        {
            foreach (MobilePageSnapshot candidate in stack.Pages)
            {
                if (candidate.InstanceId == pageId)
                {
                    return new MobileBindingToken(lifetime, generation);
                }
            }
        }

        return null;
    }
    /// <summary>
    /// Rejects stale input up front, then queues work whose closure re-checks everything, because
    /// the page may have been released or its generation bumped before the work runs. TouchMoved is
    /// queued as Movement; every other gesture is Activation.
    /// </summary>
    public MobileEnqueueStatus AdmitGesture(MobileGestureRecognition recognition)
    {
        ArgumentNullException.ThrowIfNull(recognition);
        if (_ending || _closing || !_inputAllowed || _debuggerSuppressingInput ||
            !PageInputTokenIsCurrent(recognition.PageId, recognition.Token))
        {
            return MobileEnqueueStatus.RejectedStale;
        }

        MobileVmWorkCategory category = recognition.Gesture == MobileGestureKind.TouchMoved
            ? MobileVmWorkCategory.Movement
            : MobileVmWorkCategory.Activation;

        return Queue.Admit([new MobileVmWork(
            recognition.Token,
            category,
            $"gesture:{recognition.SequenceId}:{recognition.Gesture}",
            () =>
            {
                if (!PageInputTokenIsCurrent(recognition.PageId, recognition.Token))
                {
                    return;
                }

                // Expects at most one page with this id across all stacks; SingleOrDefault throws
                // if two stacks hold the same page.
                PageState? ownerPage = _stacks.SelectMany(stack => stack.Pages)
                    .SingleOrDefault(candidate => candidate.Id == recognition.PageId);

                // Compares against the live PageState generation as well as the maps, so a page
                // whose generation moved on after admission drops the gesture.
                if (ownerPage is null ||
                    ownerPage.Generation != recognition.Token.Generation)
                {
                    return;
                }

                // Page-level gestures fire Tapped for a tap and LongPressed for every other
                // gesture kind, passing the x and y coordinates.
                if (recognition.Source == MobileInputSourceKind.Page)
                {
                    string eventName = recognition.Gesture == MobileGestureKind.Tapped
                        ? "Tapped"
                        : "LongPressed";
                    Begin(Fire(
                        Value.Obj(ownerPage.Instance),
                        "MobilePage",
                        eventName,
                        [Value.Dbl(recognition.X), Value.Dbl(recognition.Y)]
                    ));
                    return;
                }

                if (!_controlsByPage.TryGetValue(
                        recognition.PageId,
                        out Dictionary<Guid, MobileControlState>? controls) ||
                    !controls.TryGetValue(recognition.TargetId, out MobileControlState? control) ||
                    !control.LiveForDelivery)
                {
                    return;
                }

                // Buttons react only to Tapped. Any other gesture on a button falls through the
                // Canvas and Image checks below and fires nothing.
                if (control.Type == MobileLayoutControlType.Button &&
                    recognition.Gesture == MobileGestureKind.Tapped)
                {
                    Begin(Fire(Value.Obj(control.Instance), "Button", "Pressed"));
                    return;
                }

                if (control.Type == MobileLayoutControlType.Canvas)
                {
                    // Any gesture kind not listed here, not only a release, maps to TouchReleased.
                    string eventName = recognition.Gesture switch
                    {
                        MobileGestureKind.Tapped => "Pressed",
                        MobileGestureKind.DoublePressed => "DoublePressed",
                        MobileGestureKind.TouchPressed => "TouchPressed",
                        MobileGestureKind.TouchMoved => "TouchMoved",
                        _ => "TouchReleased"
                    };

                    Begin(Fire(
                        Value.Obj(control.Instance),
                        "Canvas",
                        eventName,
                        [Value.Dbl(recognition.X), Value.Dbl(recognition.Y)]
                    ));
                    return;
                }

                // Image and Icon use their enum name as the event class name. Every other control
                // type ignores gestures.
                if (control.Type is MobileLayoutControlType.Image or MobileLayoutControlType.Icon)
                {
                    string eventName = recognition.Gesture == MobileGestureKind.Tapped
                        ? "Tapped"
                        : "LongPressed";
                    Begin(Fire(
                        Value.Obj(control.Instance),
                        control.Type.ToString(),
                        eventName,
                        [Value.Dbl(recognition.X), Value.Dbl(recognition.Y)]
                    ));
                }
            },
            preferFirst: false)]);
    }
    /// <summary>
    /// Only Canvas controls receive key events, as KeyDown or KeyUp with the key name as the single
    /// argument.
    /// </summary>
    public MobileEnqueueStatus AdmitControlKey(
        Guid pageId,
        Guid controlId,
        string keyName,
        bool isDown,
        MobileBindingToken? admittedToken = null)
    {
        // A token passed in by the caller is used without checking it against current state here.
        // The PageInputTokenIsCurrent check in the queued work is where a stale token gets
        // dropped.
        MobileBindingToken? token = admittedToken ?? PageInputToken(pageId);

        if (token is null ||
            !_inputAllowed ||
            _debuggerSuppressingInput)
        {
            return MobileEnqueueStatus.RejectedStale;
        }

        return Queue.Admit([new MobileVmWork(
            token.Value,
            MobileVmWorkCategory.Activation,
            $"key:{controlId}:{keyName}:{isDown}",
            () =>
            {
                if (!PageInputTokenIsCurrent(pageId, token.Value) ||
                    !_controlsByPage.TryGetValue(pageId, out var controls) ||
                    !controls.TryGetValue(controlId, out var control) ||
                    control.Type != MobileLayoutControlType.Canvas ||
                    !control.LiveForDelivery)
                {
                    return;
                }

                Begin(Fire(
                    Value.Obj(control.Instance),
                    "Canvas",
                    isDown ? "KeyDown" : "KeyUp",
                    [Value.Str(keyName)]
                ));
            })]);
    }
    /// <summary>
    /// Sets the flag that every admission path reads, then posts to the presentation surface.
    /// Native input in progress is cancelled only when pausing. Interaction stays enabled only if
    /// the lifecycle is interactive, the session is not busy, and the debugger is not paused.
    /// </summary>
    public void ObserveDebuggerPause(bool paused)
    {
        _debuggerSuppressingInput = paused;
        // The posted callback captures paused; on resume it does nothing.
        _presentation.Post(_presentation.Token, surface =>
        {
            if (surface is IMobileExecutionPresentation execution && paused)
            {
                execution.CancelInput(MobileInputCancellationReason.DebuggerPause);
            }
        });
        SetInteraction(_lifecycle.State.Interactive && !_busy && !paused);
    }
    // Host back has exactly two meanings: leave an inner stack, or leave a non-initial tab.
    public Task<bool> RequestSystemBack()
    {
        // With no committed snapshot yet, system back is declined with false and no navigation is
        // requested.
        MobileNavigationSnapshot? snapshot = Volatile.Read(ref _committedSnapshot);

        if (snapshot is null)
        {
            return Task.FromResult(false);
        }

        // Without a tabs object, the currently selected index stands in as the initial one. With
        // tabs, it is the stack whose definition id matches InitialTabId, or -1 if none matches.
        int initial = _tabs.IsNothing
            ? snapshot.SelectedIndex
            : _stacks.FindIndex(stack => stack.Definition.Id == _manifest.Root.InitialTabId);

        // PopSelectedStack passes 0 as the navigation argument and TabSwitch targets the initial
        // index; any other resolution returns false without navigating.
        return MobileSystemBackResolver.Resolve(snapshot, initial) switch
        {
            MobileSystemBackAction.PopSelectedStack => RequestNavigation(
                MobileNavigationKind.Pop,
                0,
                MobileNavigationRoute.SystemBack),
            MobileSystemBackAction.SelectInitialTab => RequestNavigation(
                MobileNavigationKind.TabSwitch,
                initial,
                MobileNavigationRoute.SystemBack),
            _ => Task.FromResult(false)
        };
    }
    /// <summary>
    /// Mirrors the new generation into _pageInputGenerations so tokens already issued stop
    /// matching. Example: a token carrying generation 3 fails PageInputTokenIsCurrent once the page
    /// is at 4.
    /// </summary>
    private void BumpPageGeneration(PageState page)
    {
        page.Generation++;
        _pageInputGenerations[page.Id] = page.Generation;
    }
    /// <summary>
    /// A token is current only if a snapshot exists, the token is not default, its lifetime and
    /// generation both match the maps, and the page appears in the committed snapshot. A default
    /// token is rejected every time.
    /// </summary>
    private bool PageInputTokenIsCurrent(Guid pageId, MobileBindingToken token)
    {
        MobileNavigationSnapshot snapshot = Volatile.Read(ref _committedSnapshot);

        if (snapshot is null ||
            token == default ||
            !_pageInputLifetimes.TryGetValue(pageId, out long lifetime) ||
            lifetime != token.Lifetime ||
            !_pageInputGenerations.TryGetValue(pageId, out long generation) ||
            generation != token.Generation)
        {
            return false;
        }

        foreach (MobileStackSnapshot stack in snapshot.Stacks)
        {
            foreach (MobilePageSnapshot candidate in stack.Pages)
            {
                if (candidate.InstanceId == pageId)
                {
                    return true;
                }
            }
        }

        return false;
    }
    /// <summary>
    /// The lifetime comes from an atomic session counter, so each call gets a new value. The method
    /// records the lifetime and the current generation, then registers a lease for that lifetime.
    /// The lease's three other callbacks do nothing.
    /// </summary>
    private void AllocatePageInputLifetime(PageState page)
    {
        page.InputLifetime = Interlocked.Increment(ref _nextBinding);
        _pageInputLifetimes[page.Id] = page.InputLifetime;
        _pageInputGenerations[page.Id] = page.Generation;
        _bindings[page.InputLifetime] = new BindingLease(
            page.InputLifetime,
            token => token.Generation == page.Generation && page.Stack is not null,
            () => { },
            () => { },
            () => { });
    }
    /// <summary>
    /// Once this runs, PageInputToken returns null for the page and every earlier token for it
    /// fails validation.
    /// </summary>
    private void ReleasePageInputLifetime(PageState page)
    {
        _bindings.TryRemove(page.InputLifetime, out _);
        _pageInputLifetimes.TryRemove(page.Id, out _);
        _pageInputGenerations.TryRemove(page.Id, out _);
    }
    /// <summary>
    /// Registers getter and setter pairs for row properties, two row action mutations, and three
    /// ListBox native methods with arities 1, 1 and 2.
    /// </summary>
    private void RegisterListRowRuntime()
    {
        RegisterEditableRowProperty(
            "RowSecondaryTextAt",
            "SetRowSecondaryText",
            row => Value.Str(row.SecondaryText),
            (row, value) => row with { SecondaryText = value.AsString });
        RegisterEditableRowProperty(
            "RowSectionAt",
            "SetRowSection",
            row => Value.Str(row.Section),
            (row, value) => row with { Section = value.AsString });
        RegisterEditableRowProperty(
            "RowCompleted",
            "SetRowCompleted",
            row => Value.Bool(row.Completed),
            (row, value) => row with { Completed = value.AsBool });
        RegisterEditableRowProperty(
            "RowCompletionVisible",
            "SetRowCompletionVisible",
            row => Value.Bool(row.CompletionVisible),
            (row, value) => row with { CompletionVisible = value.AsBool });
        RegisterEditableRowProperty(
            "RowDetailVisible",
            "SetRowDetailVisible",
            row => Value.Bool(row.DetailVisible),
            (row, value) => row with { DetailVisible = value.AsBool });
        RegisterEditableRowProperty(
            "RowDisclosureVisible",
            "SetRowDisclosureVisible",
            row => Value.Bool(row.DisclosureVisible),
            (row, value) => row with { DisclosureVisible = value.AsBool });
        RegisterEditableRowProperty(
            "RowFullSwipeEnabled",
            "SetRowFullSwipeEnabled",
            row => Value.Bool(row.FullSwipeEnabled),
            (row, value) => row with { FullSwipeEnabled = value.AsBool });
        RegisterRowActionMutation("AddRowLeadingAction", leading: true);
        RegisterRowActionMutation("AddRowTrailingAction", leading: false);
        _vm.RegisterNativeMethod("ListBox", "RemoveAllRowActions", 1, RemoveAllRowActions);
        _vm.RegisterNativeMethod("ListBox", "RowIconAt", 1, RowIcon);
        _vm.RegisterNativeMethod("ListBox", "SetRowIcon", 2, SetRowIcon);
    }
    /// <summary>
    /// Accepts 0 up to the row count minus one and narrows to int. With 3 rows, -1 and 3 both
    /// throw. The cast cannot overflow because the index is below Count.
    /// </summary>
    private static int ListRowIndex(MobileControlState state, long index)
    {
        return index < 0 || index >= state.ListRows.Count
            ? throw Error("The row index must be between 0 and the row count minus one.")
            : (int)index;
    }
    /// <summary>
    /// Only non-Nothing icons are released from native storage; an empty slot needs no release.
    /// </summary>
    private void ReleaseRowIcon(MobileControlState state, int index)
    {
        if (!state.ListRowIcons[index].IsNothing)
        {
            _vm.ReleaseValueFromNativeStorage(state.ListRowIcons[index]);
        }
    }
    /// <summary>
    /// Looks up the control's selection binding only when a token exists, input is allowed, and the
    /// control is found; otherwise returns RejectedStale. The row is resolved by id inside the
    /// source callback, so the selection reflects the rows at delivery time, not at observation
    /// time.
    /// </summary>
    public MobileEnqueueStatus ObserveControlRowSelection(
        Guid pageId,
        Guid controlId,
        Guid? rowId,
        long? echoRevision,
        int observedIndex = -1)
    {
        // Declared outside the expression so the source lambda can capture it; whenever selection
        // is non-null, control is non-null too.
        MobileControlState? control = null;
        MobileBindingToken? token = PageInputToken(pageId);
        MobileValueBinding<int>? selection = token is not null &&
            _inputAllowed && !_debuggerSuppressingInput &&
            _controlsByPage.TryGetValue(pageId, out var controls) &&
            controls.TryGetValue(controlId, out control)
                ? control.SelectionBinding
                : null;
        return selection is null
            ? MobileEnqueueStatus.RejectedStale
            : selection.Observe(
                selection.Token,
                observedIndex,
                controlIsSupplying: false,
                clear: false,
                echoRevision,
                before: null,
                after: null,
                source: () =>
                {
                    // token! holds because selection is non-null only when token was non-null.
                    if (!PageInputTokenIsCurrent(pageId, token!.Value) || !control.LiveForDelivery)
                    {
                        return (false, -1);
                    }
                    // A null row id reports a valid cleared selection, (true, -1).
                    if (rowId is null)
                    {
                        return (true, -1);
                    }
                    // Example: with rows [A, separator, B], B gives (true, 2) and the separator
                    // gives (false, -1). A disabled or unknown row also gives (false, -1).
                    for (int index = 0; index < control.ListRowDetails.Count; index++)
                    {
                        if (control.ListRowDetails[index].Id == rowId)
                        {
                            MobileListRowSnapshot row = control.ListRowDetails[index];
                            return row is not null && row.Enabled && !row.IsSeparator
                                ? (true, index)
                                : (false, -1);
                        }
                    }
                    return (false, -1);
                });
    }
    public MobileEnqueueStatus ObserveControlRowAction(
        Guid pageId,
        Guid controlId,
        Guid rowId,
        MobileListRowAction action,
        Guid? actionId = null)
    {
        // Enum values outside the declared members are refused before any token lookup.
        if (!Enum.IsDefined(typeof(MobileListRowAction), action))
        {
            return MobileEnqueueStatus.RejectedStale;
        }
        MobileBindingToken? token = PageInputToken(pageId);

        if (token is null || !_inputAllowed || _debuggerSuppressingInput)
        {
            return MobileEnqueueStatus.RejectedStale;
        }

        return Queue.Admit([new MobileVmWork(
            token.Value,
            MobileVmWorkCategory.Activation,
            "listrow",
            () =>
            {
                // Flags and token are checked again at run time, because the debugger may have
                // paused or the page changed since admission.
                if (!_inputAllowed || _debuggerSuppressingInput ||
                    !PageInputTokenIsCurrent(pageId, token.Value) ||
                    !_controlsByPage.TryGetValue(pageId, out var controls) ||
                    !controls.TryGetValue(controlId, out var control) ||
                    !control.LiveForDelivery)
                {
                    return;
                }
                // The row is found by id at run time, so an index that shifted after insertions or
                // removals still resolves to the right row.
                int index = -1;
                for (int candidate = 0; candidate < control.ListRowDetails.Count; candidate++)
                {
                    if (control.ListRowDetails[candidate].Id == rowId)
                    {
                        index = candidate;
                        break;
                    }
                }
                if (index < 0)
                {
                    return;
                }
                MobileListRowSnapshot row = control.ListRowDetails[index];
                // Leading actions are searched before trailing ones, and a null action list counts
                // as empty.
                MobileListRowActionSnapshot? swipe = action == MobileListRowAction.Swipe
                    ? (row.LeadingActions ?? []).Concat(row.TrailingActions ?? []).FirstOrDefault(item => item.Id == actionId)
                    : null;
                // Pressed always fires. Completion and Detail fire only while their parts are
                // visible, and Swipe fires only when the action id was found. Anything else fires
                // nothing.
                string? eventName = action switch
                {
                    MobileListRowAction.Pressed => "RowPressed",
                    MobileListRowAction.Completion when row.CompletionVisible => "CompletionPressed",
                    MobileListRowAction.Detail when row.DetailVisible => "DetailPressed",
                    MobileListRowAction.Swipe when swipe is not null => "RowActionPressed",
                    _ => null
                };
                if (eventName is not null)
                {
                    // Only a swipe adds its tag after the row index; the other events pass just
                    // the index.
                    Begin(Fire(
                        Value.Obj(control.Instance),
                        "ListBox",
                        eventName,
                        swipe is null
                            ? [Value.Int(index)]
                            : [Value.Int(index), Value.Str(swipe.Tag)]));
                }
            })]);
    }
    /// <summary>
    /// Shorthand for a plain row press with no action id.
    /// </summary>
    public MobileEnqueueStatus ObserveControlRowPressed(Guid pageId, Guid controlId, Guid rowId)
        => ObserveControlRowAction(pageId, controlId, rowId, MobileListRowAction.Pressed);
    /// <summary>
    /// Returns null for an empty reference. Icons are cached by reference and the latest display
    /// scale, so a scale change builds new entries. Known symbol names need no image. Any other
    /// reference uses the Info symbol plus the manifest image whose logical path matches, ignoring
    /// case. Single throws if zero or several images match.
    /// </summary>
    private MobileTabIconSnapshot? TabIcon(string reference)
    {
        if (reference.Length == 0)
            return null;
        double scale = _presentation.LatestDisplayScale;
        var key = (reference, scale);
        if (_tabIcons.TryGetValue(key, out MobileTabIconSnapshot? existing))
            return existing;
        MobileTabIconSnapshot created = MobileNavigationIcons.TryGetSymbol(reference, out var symbol)
            ? new MobileTabIconSnapshot(symbol.Value, null)
            : new MobileTabIconSnapshot(
                MobileTabIconSymbol.Info,
                MobileImagePayload.FromAsset(
                    _manifest.Images.Single(image =>
                        image.LogicalPath.Equals(reference, StringComparison.OrdinalIgnoreCase)),
                    _manifest.Resources,
                    scale));
        _tabIcons.Add(key, created);
        return created;
    }
    /// <summary>
    /// A Tabs root yields one stack per child; any other root yields one stack. Page nodes get no
    /// navigator object. Other nodes get a retained MobileNavigation object, registered so it maps
    /// back to its stack. A Tabs root also creates a retained MobileTabs object and selects the
    /// initial tab index, which is -1 if no child matches.
    /// </summary>
    private void BuildStacks()
    {
        IEnumerable<MobileNavigationProjection> nodes = _manifest.Root.Kind == MobileNavigationNodeKind.Tabs
            ? _manifest.Root.Children
            : [_manifest.Root];
        foreach (MobileNavigationProjection node in nodes)
        {
            Value navigator = node.Kind == MobileNavigationNodeKind.Page
                ? Value.NothingValue
                : NewHostObject("MobileNavigation");
            StackState state = new(node, navigator);
            _stacks.Add(state);
            if (!navigator.IsNothing)
            {
                _navigators.Add(navigator.AsObject, state);
                Retain(navigator);
            }
        }

        if (_manifest.Root.Kind == MobileNavigationNodeKind.Tabs)
        {
            _tabs = NewHostObject("MobileTabs");
            Retain(_tabs);
            _selected = _stacks.FindIndex(stack => stack.Definition.Id == _manifest.Root.InitialTabId);
        }
    }
    /// <summary>
    /// Does nothing when the stack already has pages. The root page comes from the definition
    /// itself when it is a Page, otherwise from its first child. Own runs before Open, so the page
    /// has its stack and bindings before Opening fires.
    /// </summary>
    private async Task EnsureRoot(StackState stack)
    {
        if (stack.Pages.Count != 0)
            return;
        MobileNavigationProjection content = stack.Definition.Kind == MobileNavigationNodeKind.Page
            ? stack.Definition : stack.Definition.Children[0];
        PageState page = CreatePage(content.FactoryMethod);
        Own(page, stack);
        await Open(page);
    }
    /// <summary>
    /// The factory must be a shared method on the class held in the factory module global and is
    /// invoked with no arguments. The returned object must already be tracked in _pages; any other
    /// result throws.
    /// </summary>
    private PageState CreatePage(string factory)
    {
        if (!_vm.TryGetGlobal(_manifest.FactoryModule, out Value module) ||
            !module.IsClass ||
            !module.AsClass.TryGetSharedMethodByArityRange(factory, 0, out var method))
        {
            throw Error("The Mobile page factory is missing.");
        }
        Value value = _vm.InvokeMethod(method, module, [], needsResult: false);
        return value.IsObject && _pages.TryGetValue(value.AsObject, out PageState? page)
            ? page : throw Error("A Mobile factory must construct a page.");
    }
    /// <summary>
    /// Refuses a page that already has a stack. It sets up control bindings, republishes each lease
    /// and calls Rebind, then roots the page instance. _pageRoots.Add throws if the page id is
    /// already rooted.
    /// </summary>
    private void Own(PageState page, StackState stack)
    {
        if (page.Stack is not null)
            throw Error("This page is already owned by a navigation stack.");
        page.Stack = stack;
        stack.Pages.Add(page);
        EnsureControlValueBindings(page);
        foreach (BindingLease lease in page.Bindings)
        {
            _bindings[lease.Lifetime] = lease;
            lease.Rebind();
        }
        _pageRoots.Add(page.Id, Retain(Value.Obj(page.Instance)));
    }
    private async Task Open(PageState page)
    {
        if (page.Opened)
            return;
        // Opened is set before the await, so a second Open call made while Opening runs returns at
        // once instead of firing the event again.
        page.Opened = true;
        await Fire(Value.Obj(page.Instance), "MobilePage", "Opening", null);
    }
    /// <summary>
    /// Deactivates the page and bumps its generation first, so queued input and issued tokens fail
    /// from that point. Leases, the input lifetime, control bindings and owned timers are released
    /// next. Only then is the page detached and its root disposed. A page with no stack is
    /// tolerated through the null-conditional removal.
    /// </summary>
    private void ReleasePage(PageState page)
    {
        page.Active = false;
        BumpPageGeneration(page);
        foreach (BindingLease lease in page.Bindings)
        {
            _bindings.TryRemove(lease.Lifetime, out _);
            lease.Invalidate();
        }
        ReleasePageInputLifetime(page);
        ReleaseControlBindings(page.Id);
        StopOwnedTimers(page);
        page.Stack?.Pages.Remove(page);
        page.Stack = null;
        _pageStates.Remove(page.Id);
        // The root is disposed only when one was registered for this page.
        if (_pageRoots.Remove(page.Id, out NativeRoot? root))
            root.Dispose();
    }
}
