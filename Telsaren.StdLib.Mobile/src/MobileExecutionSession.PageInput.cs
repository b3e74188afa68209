/*
 * Provides the script-facing native methods for importing documents and editing list rows, helpers
 * that turn script values into Skia drawing values, and the entry points that admit user input
 * into the VM work queue. Each page gets an input lifetime and a generation, stored in shared
 * dictionaries, and the pair forms a binding token. Input is checked against that token when it is
 * admitted and checked again when the queued work runs. The work is dropped if the page was
 * released, its generation was bumped, or it left the committed navigation snapshot. An import
 * starts in BeginImport, which hands the script a task at once. ImportAsync then picks and copies
 * the files in the background and posts a result, a cancellation or a failure back to that task.
 */
using Avalonia;
using Avalonia.Media;
using Telsaren.Compiler;
using Telsaren.Mobile.Layout;
using Telsaren.VM;
using SkiaSharp;
using System.Collections.Concurrent;
using System.Collections;

namespace Telsaren.StdLib.Mobile
{
    public sealed partial class MobileExecutionSession
    {
        /// <summary>
        /// Reads a flat script array of alternating offset and colour values into typed stops. For
        /// example, [0.0, red, 1.0, blue] gives two stops. An empty array or an odd count such as
        /// [0.5] is rejected before any element is read.
        /// </summary>
        private static IReadOnlyList<(float Offset, SKColor Colour)> GradientStops(Value stops)
        {
            TelsarenArray array = stops.AsArray;
            if (array.Count == 0 || array.Count % 2 != 0)
            {
                throw new RuntimeError("Gradient stops must be [offset, colour, ...] pairs.", SourceLocation.None, ErrorCategory.TypeMismatch);
            }
            var result = new List<(float Offset, SKColor Colour)>(array.Count / 2);
            for (int index = 0; index < array.Count; index += 2)
            {
                double offset = array[index].AsDouble;
                // NaN and infinities fail IsFinite, so only finite offsets in the inclusive range
                // 0 to 1 get through; 1.5 or -0.1 throws.
                if (!double.IsFinite(offset) || offset < 0.0 || offset > 1.0)
                {
                    throw new RuntimeError("Gradient stop offsets must be between 0 and 1.", SourceLocation.None, ErrorCategory.TypeMismatch);
                }
                result.Add(((float)offset, ColourOf(array[index + 1])));
            }
            return result;
        }
        /// <summary>
        /// Keeps only the low 32 bits of the script colour before building the Skia colour, so
        /// 0x1FF000000 becomes 0xFF000000.
        /// </summary>
        private static SKColor ColourOf(Value value) => new((uint)(value.AsColour & 0xFFFFFFFFL));

        private static SKRect SkiaRect(Value x, Value y, Value w, Value h) =>
            SKRect.Create((float)x.AsDouble, (float)y.AsDouble, (float)w.AsDouble, (float)h.AsDouble);

        /// <summary>
        /// Copies each array element as a double in the same order without pairing them, so [x1,
        /// y1, x2, y2] stays four numbers; an empty array gives an empty result.
        /// </summary>
        private static double[] FlatPoints(Value arrayValue)
        {
            TelsarenArray array = arrayValue.AsArray;
            var result = new double[array.Count];
            for (int index = 0; index < array.Count; index++) result[index] = array[index].AsDouble;
            return result;
        }

        /// <summary>
        /// Both bounds are inclusive: with maximum 2, the values 0, 1 and 2 pass and 3 throws. The
        /// range check runs before the narrowing cast, so that cast cannot overflow.
        /// </summary>
        private static int ValidateChoice(long value, int maximum, string name)
        {
            if (value < 0 || value > maximum) throw new RuntimeError($"{name} must be between 0 and {maximum}.", SourceLocation.None, ErrorCategory.TypeMismatch);
            return (int)value;
        }

        /// <summary>
        /// Registers the document picker as an abstract module class with shared methods only.
        /// Every import method goes through BeginImport, so the single-import rule and the byte
        /// counter are shared by all of them.
        /// </summary>
        private void RegisterImportRuntime()
        {
            string picker = TypeSymbol.MobileDocumentPicker.Name;
            _vm.RegisterBuiltInClass(new TelsarenClass(picker, null) { IsAbstract = true, IsModule = true });

            // Local helper that registers a two-argument import method (extensions, cancellation
            // token) for either the single-file or the multi-file kind.
            void ImportFile(string value, MobileImportKind kind)
            {
                _vm.RegisterNativeSharedMethod(picker, value, 2, (execution, inputs) => {
                    // A Nothing extension list counts as zero types. The limit of 64 is checked on
                    // the raw array, before duplicates are removed.
                    int count = inputs[0].IsNothing ? 0 : inputs[0].AsArray.Count;
                    if (count > 64) throw new RuntimeError("Select no more than 64 file types; use All Files for broader import sets.", SourceLocation.None, ErrorCategory.TypeMismatch);
                    return BeginImport(kind, inputs[0], inputs[1], inputs);
                });
            }
            ImportFile("ImportFile", MobileImportKind.File);
            ImportFile("ImportFiles", MobileImportKind.Files);
            // The folder variants take no extension filter. The one-argument form treats its only
            // argument as the cancellation token.
            _vm.RegisterNativeSharedMethod(picker, "ImportFolder", 0, (execution, _) => BeginImport(MobileImportKind.Folder, Value.NothingValue, Value.NothingValue, []));
            _vm.RegisterNativeSharedMethod(picker, "ImportFolder", 1, (execution, inputs) => BeginImport(MobileImportKind.Folder, Value.NothingValue, inputs[0], inputs));
            // Reads the counter atomically because background copy progress adds to it from
            // another thread.
            _vm.RegisterNativeSharedProperty(picker, "ImportBytesCopied",
                (_, _) => Value.Int(Interlocked.Read(ref _importBytesCopied)));
        }

        /// <summary>
        /// Returns the task the script awaits. A new import starts only when no cancellation is
        /// pending, the session is not closing or stopping, and no other import is running.
        /// </summary>
        private Value BeginImport(MobileImportKind kind, Value extensions, Value tokenValue, ReadOnlySpan<Value> inputs)
        {
            // Builds the extension list first, so an invalid extension throws to the caller before
            // any operation or state change.
            var request = new MobileImportRequest(kind, ImportExtensions(extensions));
            CancellationToken requestToken = _vm.NativeExecution.GetCancellationToken(tokenValue);
            if (requestToken.IsCancellationRequested || _closing || _stop.IsCancellationRequested || _importRunning)
            {
                // The script still receives a task, which ends straight away: as cancelled if a
                // token, closing or stop caused the refusal, or as a failed IO error if another
                // import is in progress.
                IExecutionNativeOperation cancelled = _vm.NativeExecution.BeginNativeOperation();
                if (requestToken.IsCancellationRequested || _closing || _stop.IsCancellationRequested) cancelled.Cancel();
                else cancelled.Fail(new RuntimeError("A Mobile import is already in progress.", SourceLocation.None, ErrorCategory.IOError));
                return cancelled.BorrowedTask;
            }
            // The completion callback clears _importRunning when this operation ends, which lets
            // the next import start.
            IExecutionNativeOperation operation = _vm.NativeExecution.BeginNativeOperation(inputs, () => _importRunning = false);
            _importRunning = true;
            // Resets the shared progress counter so ImportBytesCopied reports only this import's
            // bytes.
            Interlocked.Exchange(ref _importBytesCopied, 0);
            // Deliberately not awaited. ImportAsync reports its outcome through the operation, so
            // the script sees it only through the returned task.
            _ = ImportAsync(request, requestToken, operation);
            return operation.BorrowedTask;
        }

        /// <summary>
        /// Normalises script extensions: trims them, removes one leading dot and lowercases them,
        /// so " .PNG" becomes "png". A Nothing list gives an empty array, meaning no filter.
        /// </summary>
        private static string[] ImportExtensions(Value extensions)
        {
            if (extensions.IsNothing) return [];
            // The case-insensitive set drops duplicates such as "png" and "PNG", so each extension
            // appears once.
            var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (Value value in extensions.AsArray)
            {
                // Non-string elements become empty strings so they fail the check below with the
                // same message.
                string extension = value.IsString ? value.AsString.Trim() : "";
                if (extension.StartsWith('.')) extension = extension[1..];
                // Only ASCII letters and digits are allowed after the dot is removed, so "*.png",
                // "tar.gz" and "" are rejected.
                if (extension.Length == 0 || extension.Any(c => !char.IsAsciiLetterOrDigit(c)))
                    throw new RuntimeError("Use file extensions such as 'sqlite' or '.png' without wildcards.", SourceLocation.None, ErrorCategory.TypeMismatch);
                result.Add(extension.ToLowerInvariant());
            }
            return [.. result];
        }

        /// <summary>
        /// Links the script's token to the session stop token, so either one cancels both the
        /// picking and the copying.
        /// </summary>
        private async Task ImportAsync(MobileImportRequest request, CancellationToken requested, IExecutionNativeOperation operation)
        {
            using CancellationTokenSource cancellation = CancellationTokenSource.CreateLinkedTokenSource(requested, _stop.Token);
            try
            {
                CancellationToken token = cancellation.Token;
                // Shows the picker and waits for the user. Cancellation during picking reaches the
                // catch below.
                IReadOnlyList<MobileImportSource> sources = await PickImportSourcesAsync(request, token).ConfigureAwait(false);
                string[] paths;
                try
                {
                    token.ThrowIfCancellationRequested();
                    // An empty selection skips copying. Each import is copied into its own
                    // GUID-named folder under the app data's Imports folder. The progress callback
                    // adds each copied count to the running total.
                    paths = sources.Count == 0 ? [] : await Task.Run(() =>
                        MobileDocumentImport.Copy(_host.Paths.ApplicationData, request, sources,
                            count => Interlocked.Add(ref _importBytesCopied, count), token)).ConfigureAwait(false);
                }
                finally { DisposeImportSources(sources); }
                // The result value is built inside the posted callback, on the execution, rather
                // than on this background thread.
                operation.PostResult(
                    execution => CreateImportResult(execution, request.Kind, paths));
            }
            catch (OperationCanceledException) when (cancellation.IsCancellationRequested)
            {
                // Only an OperationCanceledException from the linked source counts as
                // cancellation. Any other exception, including an unrelated cancellation, becomes
                // an import failure.
                operation.PostCancellation();
            }
            catch (Exception error)
            {
                // Wraps any error in an IO runtime error whose message includes the underlying
                // text.
                operation.PostFailure(new RuntimeError("Could not import the selected documents: " + error.Message,
                    SourceLocation.None, ErrorCategory.IOError));
            }
        }

        /// <summary>
        /// Runs in the finally block of ImportAsync, so picked sources are disposed whether copying
        /// succeeds, fails or is cancelled.
        /// </summary>
        private static void DisposeImportSources(IReadOnlyList<MobileImportSource> sources)
        {
            foreach (MobileImportSource source in sources) source.Dispose();
        }

        /// <summary>
        /// Single-file and folder imports produce one item, or Nothing when the picker returned no
        /// paths. Only the multi-file kind produces an array.
        /// </summary>
        private static Value CreateImportResult(ITelsarenExecution execution, MobileImportKind kind, string[] paths)
        {
            if (kind != MobileImportKind.Files)
                return paths.Length == 0 ? Value.NothingValue : FileSystemItemMethods.CreateInstance(execution, paths[0]);
            var values = new Value[paths.Length];
            // Counts how many instances are currently held. The finally block uses it to release
            // exactly those, even when a later creation throws.
            int retained = 0;
            try
            {
                for (; retained < paths.Length; retained++)
                {
                    values[retained] = FileSystemItemMethods.CreateInstance(execution, paths[retained]);
                    // Each new instance stays retained while the remaining instances and the array
                    // are created. The releases in finally drop these extra holds once the array
                    // owns the values.
                    execution.RetainValue(values[retained]);
                }
                return execution.CreateArray(values);
            }
            finally
            {
                while (retained > 0) execution.ReleaseValue(values[--retained]);
            }
        }

        /// <summary>
        /// Returns the page's current lifetime and generation as a token. Returns null if either is
        /// missing or the page is not in the committed navigation snapshot.
        /// </summary>
        public MobileBindingToken? PageInputToken(Guid pageId)
        {
            // The committed snapshot is published by reference from elsewhere. Volatile.Read makes
            // sure this method sees the latest one.
            MobileNavigationSnapshot? snapshot = Volatile.Read(ref _committedSnapshot);
            if (snapshot == null || !_pageInputLifetimes.TryGetValue(pageId, out long lifetime)
                || !_pageInputGenerations.TryGetValue(pageId, out long generation))
                return null;
            foreach (MobileStackSnapshot stack in snapshot.Stacks)
                foreach (MobilePageSnapshot page in stack.Pages)
                    if (page.InstanceId == pageId) return new MobileBindingToken(lifetime, generation);
            return null;
        }

        /// <summary>
        /// Checks the admission conditions now and again inside the queued work, because
        /// navigation, debugger pauses or page changes can happen between admission and execution.
        /// </summary>
        public MobileEnqueueStatus AdmitToolbarAction(MobilePresentationToken presentation, Guid pageId,
            long generation, string actionName)
        {
            MobileBindingToken? input = PageInputToken(pageId);
            // A generation that differs from the caller's means the toolbar belongs to an older
            // state of the page, so it is reported as stale.
            if (_ending
                || _closing || !_inputAllowed || _debuggerSuppressingInput || !_presentation.IsCurrent(presentation)
                || input is not { } token || token.Generation != generation)
                return MobileEnqueueStatus.RejectedStale;
            return Queue.Admit([new MobileVmWork(
                token, MobileVmWorkCategory.Activation, "toolbar:" + actionName,
                () =>
                {
                    // When the work runs, the action must still be visible, not disabled, and
                    // present by name on the active page. Otherwise the press is ignored without
                    // raising an event.
                    if (_ending
                        || _closing || !_inputAllowed || _debuggerSuppressingInput || !_presentation.IsCurrent(presentation)
                        || !PageInputTokenIsCurrent(pageId, token)
                        || !_pageStates.TryGetValue(pageId, out PageState? currentPage)
                        || !currentPage.Active || !currentPage.ToolbarActionsVisible
                        || currentPage.DisabledToolbarActions.Contains(actionName)
                        || !currentPage.ToolbarActions.Any(action => action.Name == actionName))
                        return;
                    Begin(Fire(Value.Obj(currentPage.Instance), "MobilePage", "ToolbarActionPressed",
                        new[] { Value.Str(actionName) }));
                })]);
        }

        /// <summary>
        /// Refuses a refresh while one is already running or pull-to-refresh is off, so each page
        /// has at most one refresh admitted at a time.
        /// </summary>
        internal MobileEnqueueStatus AdmitPageRefresh(
            MobilePresentationToken presentation, Guid pageId, MobileBindingToken binding)
        {
            if (_ending || _closing || !_inputAllowed || _debuggerSuppressingInput
                || !_presentation.IsCurrent(presentation) || !PageInputTokenIsCurrent(pageId, binding)
                || !_pageStates.TryGetValue(pageId, out PageState? page) || !page.Active || page.RefreshInProgress
                || !page.PullToRefreshEnabled)
                return MobileEnqueueStatus.RejectedStale;
            return Queue.Admit([new MobileVmWork(binding, MobileVmWorkCategory.Activation,
                "page-refresh", PageRefreshRequest(pageId, binding))]);
        }

        /// <summary>
        /// The flag is set before the indicator shows and the script event fires, so
        /// AdmitPageRefresh rejects repeats while the handler runs.
        /// </summary>
        private async Task RefreshPageAsync(PageState page, Action<bool> showIndicator)
        {
            page.RefreshInProgress = true;
            try
            {
                showIndicator(true);
                await Fire(Value.Obj(page.Instance), "MobilePage", "RefreshRequested");
            }
            finally
            {
                // Runs in finally, so the flag clears and the indicator hides even if the
                // RefreshRequested handler throws.
                page.RefreshInProgress = false;
                showIndicator(false);
            }
        }

        /// <summary>
        /// Gestures carry their own token, so only its currency is checked; no fresh token is
        /// looked up.
        /// </summary>
        public MobileEnqueueStatus AdmitGesture(MobileGestureRecognition recognition)
        {
            ArgumentNullException.ThrowIfNull(recognition);
            if (_ending || _closing || !_inputAllowed || _debuggerSuppressingInput
                || !PageInputTokenIsCurrent(recognition.PageId, recognition.Token))
                return MobileEnqueueStatus.RejectedStale;
            // TouchMoved is queued as a continuous gesture and every other gesture kind as a
            // discrete one.
            MobileVmWorkCategory category = recognition.Gesture == MobileGestureKind.TouchMoved
                ? MobileVmWorkCategory.ContinuousGesture
                : MobileVmWorkCategory.DiscreteGesture;
            return Queue.Admit([new MobileVmWork(recognition.Token, category,
                $"gesture:{recognition.SequenceId}:{recognition.Gesture}", () =>
                {
                    // Checked again when the work runs, because the page may have been released or
                    // regenerated while the work was queued.
                    if (!PageInputTokenIsCurrent(recognition.PageId, recognition.Token)) return;
                    PageState? page = _stacks.SelectMany(stack => stack.Pages).SingleOrDefault(candidate => candidate.Id == recognition.PageId);
                    // Also compares the live page's generation, in addition to the token check
                    // above, before firing anything.
                    if (page == null || page.Generation != recognition.Token.Generation) return;
                    if (recognition.Source == MobileInputSourceKind.Page)
                    {
                        // Page-level gestures raise only Tapped; any other gesture kind is
                        // reported as LongPressed. Both events carry the touch coordinates.
                        string eventName = recognition.Gesture == MobileGestureKind.Tapped ? "Tapped" : "LongPressed";
                        Begin(Fire(Value.Obj(page.Instance), "MobilePage", eventName,
                            new[] { Value.Dbl(recognition.X), Value.Dbl(recognition.Y) }));
                        return;
                    }
                    // Control gestures need the target control to still exist for this page and be
                    // live for delivery.
                    if (!_controlsByPage.TryGetValue(recognition.PageId, out Dictionary<Guid, MobileControlState>? controls)
                        || !controls.TryGetValue(recognition.TargetId, out MobileControlState? control)
                        || !control.LiveForDelivery) return;
                    // A button reacts only to a tap; other gestures on a button raise nothing.
                    if (control.Type == MobileLayoutControlType.Button && recognition.Gesture == MobileGestureKind.Tapped)
                        Begin(Fire(Value.Obj(control.Instance), "Button", "Pressed"));
                    else if (control.Type == MobileLayoutControlType.Canvas)
                    {
                        // Any canvas gesture not listed here, including a long press, falls
                        // through to TouchReleased.
                        string eventName = recognition.Gesture switch
                        {
                            MobileGestureKind.Tapped => "Pressed",
                            MobileGestureKind.DoublePressed => "DoublePressed",
                            MobileGestureKind.TouchPressed => "TouchPressed",
                            MobileGestureKind.TouchMoved => "TouchMoved",
                            _ => "TouchReleased"
                        };
                        Begin(Fire(Value.Obj(control.Instance), "Canvas", eventName,
                            new[] { Value.Dbl(recognition.X), Value.Dbl(recognition.Y) }));
                    }
                    else if (control.Type is MobileLayoutControlType.Label or MobileLayoutControlType.ImageViewer)
                    {
                        string eventName = recognition.Gesture == MobileGestureKind.Tapped ? "Tapped" : "LongPressed";
                        // The event's class name comes from the enum name, so Label and ImageViewer must
                        // match the script class names.
                        Begin(Fire(Value.Obj(control.Instance), control.Type.ToString(), eventName,
                            new[] { Value.Dbl(recognition.X), Value.Dbl(recognition.Y) }));
                    }
                })]);
        }

        /// <summary>
        /// Uses the token supplied by the caller when there is one, otherwise the page's current
        /// token. The event fires only for a live Canvas control.
        /// </summary>
        public MobileEnqueueStatus AdmitControlKey(
            Guid pageId, Guid controlId, string keyName, bool isDown, MobileBindingToken? admittedToken = null)
        {
            MobileBindingToken? token = admittedToken ?? PageInputToken(pageId);
            if (token is not { } input || !_inputAllowed || _debuggerSuppressingInput)
                return MobileEnqueueStatus.RejectedStale;
            return Queue.Admit([new MobileVmWork(input, MobileVmWorkCategory.Activation,
                $"key:{controlId}:{keyName}:{isDown}", () =>
                {
                    if (!PageInputTokenIsCurrent(pageId, input)
                        || !_controlsByPage.TryGetValue(pageId, out var controls)
                        || !controls.TryGetValue(controlId, out MobileControlState? control)
                        || control.Type != MobileLayoutControlType.Canvas || !control.LiveForDelivery) return;
                    Begin(Fire(Value.Obj(control.Instance), "Canvas",
                        isDown ? "KeyDown" : "KeyUp", new[] { Value.Str(keyName) }));
                })]);
        }

        /// <summary>
        /// Stores the pause flag first, so admission checks reject input at once. When pausing, it
        /// also asks the presentation surface to cancel any input it is tracking.
        /// </summary>
        public void ObserveDebuggerPause(bool paused)
        {
            _debuggerSuppressingInput = paused;
            _presentation.Post(_presentation.Token, surface =>
            {
                if (paused && surface is IMobileExecutionPresentation debuggerSurface)
                    debuggerSurface.CancelInput(MobileInputCancellationReason.DebuggerPause);
            });
            // Interaction is enabled only when the lifecycle is interactive, the session is not
            // busy and the debugger is not paused.
            SetInteraction(_lifecycle.State.Interactive && !_busy && !paused);
        }

        /// <summary>
        /// Returns false when nothing is committed yet or the resolver chooses no action. Otherwise
        /// it turns the resolver's choice into a pop or a tab switch, routed as a system back.
        /// </summary>
        public Task<bool> RequestSystemBack()
        {
            MobileNavigationSnapshot? snapshot = Volatile.Read(ref _committedSnapshot);
            if (snapshot == null) return Task.FromResult(false);
            // When _tabs is Nothing the snapshot's selected index is used. Otherwise the index of
            // the stack whose definition is the manifest's initial tab is used, or -1 if no stack
            // matches.
            int tabIndex = _tabs.IsNothing
                ? snapshot.SelectedIndex
                : _stacks.FindIndex(stack => stack.Definition.Id == _manifest.Root.InitialTabId);
            return MobileSystemBackResolver.Resolve(snapshot, tabIndex) switch
            {
                MobileSystemBackAction.PopSelectedStack =>
                    RequestNavigation(MobileNavigationKind.Pop, 0, MobileNavigationRoute.SystemBack),
                MobileSystemBackAction.SelectInitialTab =>
                    RequestNavigation(MobileNavigationKind.TabSwitch, tabIndex, MobileNavigationRoute.SystemBack),
                _ => Task.FromResult(false)
            };
        }

        /// <summary>
        /// Raising the generation makes every token issued with the old value fail
        /// PageInputTokenIsCurrent, so queued input for the earlier state is dropped.
        /// </summary>
        private void BumpPageGeneration(PageState page)
        {
            page.Generation++;
            _pageInputGenerations[page.Id] = page.Generation;
        }

        /// <summary>
        /// A token is current only if it is not default, both its lifetime and generation match the
        /// stored values, and the page is still in the committed snapshot.
        /// </summary>
        private bool PageInputTokenIsCurrent(Guid pageId, MobileBindingToken token)
        {
            MobileNavigationSnapshot? snapshot = Volatile.Read(ref _committedSnapshot);
            if (snapshot == null || token == default || !_pageInputLifetimes.TryGetValue(pageId, out long lifetime)
                || lifetime != token.Lifetime || !_pageInputGenerations.TryGetValue(pageId, out long generation)
                || generation != token.Generation) return false;
            return snapshot.Stacks.SelectMany(stack => stack.Pages).Any(page => page.InstanceId == pageId);
        }

        /// <summary>
        /// Each page gets a new, unique lifetime from an atomic counter. The lease accepts a token
        /// only while its generation matches the page's and the page is still on a stack.
        /// </summary>
        private void AllocatePageInputLifetime(PageState page)
        {
            page.InputLifetime = Interlocked.Increment(ref _nextBinding);
            _pageInputLifetimes[page.Id] = page.InputLifetime;
            _pageInputGenerations[page.Id] = page.Generation;
            _bindings[page.InputLifetime] = new BindingLease(
                page.InputLifetime, token => token.Generation == page.Generation && page.Stack != null,
                () => { }, () => { }, () => { });
        }

        /// <summary>
        /// Removing the lease and both map entries makes every token held for this page stale,
        /// including work already queued.
        /// </summary>
        private void ReleasePageInputLifetime(PageState page)
        {
            _bindings.TryRemove(page.InputLifetime, out _);
            _pageInputLifetimes.TryRemove(page.Id, out _);
            _pageInputGenerations.TryRemove(page.Id, out _);
        }

        /// <summary>
        /// Each accessor pair reads one field of a row record, or replaces the row with a copy that
        /// has that field changed.
        /// </summary>
        private void RegisterListRowRuntime()
        {
            RegisterAccessor(
                "RowSecondaryTextAt", "SetRowSecondaryText",
                row => Value.Str(row.SecondaryText), (row, value) => row with { SecondaryText = value.AsString });
            RegisterAccessor(
                "RowSectionAt", "SetRowSection",
                row => Value.Str(row.Section), (row, value) => row with { Section = value.AsString });
            RegisterAccessor(
                "RowCompleted", "SetRowCompleted",
                row => Value.Bool(row.Completed), (row, value) => row with { Completed = value.AsBool });
            RegisterAccessor(
                "RowCompletionVisible", "SetRowCompletionVisible",
                row => Value.Bool(row.CompletionVisible), (row, value) => row with { CompletionVisible = value.AsBool });
            RegisterAccessor(
                "RowDetailVisible", "SetRowDetailVisible",
                row => Value.Bool(row.DetailVisible), (row, value) => row with { DetailVisible = value.AsBool });
            RegisterAccessor(
                "RowDisclosureVisible", "SetRowDisclosureVisible",
                row => Value.Bool(row.DisclosureVisible), (row, value) => row with { DisclosureVisible = value.AsBool });
            RegisterAccessor(
                "RowFullSwipeEnabled", "SetRowFullSwipeEnabled",
                row => Value.Bool(row.FullSwipeEnabled), (row, value) => row with { FullSwipeEnabled = value.AsBool });
            RegisterActionMethod("AddRowLeadingAction", leading: true);
            RegisterActionMethod("AddRowTrailingAction", leading: false);
            // Clears both swipe-action lists of a row. State is stored and posted to the view only
            // when the row actually had actions.
            _vm.RegisterNativeMethod("ListBox", "RemoveAllRowActions", 1, (execution, inputs) =>
            {
                MobileControlState state = State(inputs[0]);
                int index = ListRowIndex(state, inputs[1].AsInt);
                MobileListRowSnapshot[] rows = RowDetails(state);
                bool cleared = rows[index].LeadingActions is { Count: > 0 } || rows[index].TrailingActions is { Count: > 0 };
                if (cleared)
                {
                    rows[index] = rows[index] with { LeadingActions = null, TrailingActions = null };
                    state.ListRowDetails = rows;
                    PostControlState(state);
                }
                return Value.NothingValue;
            });
            // Returns the stored icon value itself, which is Nothing when no icon was set.
            _vm.RegisterNativeMethod("ListBox", "RowIconAt", 1, (execution, inputs) =>
            {
                MobileControlState state = State(inputs[0]);
                int index = ListRowIndex(state, inputs[1].AsInt);
                return state.ListRowIcons[index];
            });
            _vm.RegisterNativeMethod("ListBox", "SetRowIcon", 2, (execution, inputs) =>
            {
                MobileControlState state = State(inputs[0]);
                int index = ListRowIndex(state, inputs[1].AsInt);
                // The new icon is retained before the old one is released. If both are the same
                // value, it is never dropped to zero holds in between.
                Value incoming = RetainValueForNativeStorage(inputs[2]);
                ReleaseRowIcon(state, index);
                state.ListRowIcons[index] = incoming;
                PostControlState(state);
                return Value.NothingValue;
            });
        }

        /// <summary>
        /// Valid indices run from 0 to the count minus one: with 3 rows, 0 to 2 pass and 3 throws.
        /// </summary>
        private static int ListRowIndex(MobileControlState state, long index)
        {
            if (index < 0 || index >= state.ListRows.Count)
                throw Error("The row index must be between 0 and the row count minus one.");
            return (int)index;
        }

        /// <summary>
        /// Nothing marks an empty icon slot, and only a real value is released from native storage.
        /// </summary>
        private void ReleaseRowIcon(MobileControlState state, int index)
        {
            if (!state.ListRowIcons[index].IsNothing)
                _vm.ReleaseValueFromNativeStorage(state.ListRowIcons[index]);
        }

        /// <summary>
        /// Sends a selection change from the view through the control's selection binding. The
        /// resolver decides, when the change is applied, whether it is accepted and at which index.
        /// </summary>
        public MobileEnqueueStatus ObserveControlRowSelection(
            Guid pageId, Guid controlId, Guid? rowId, long? echoRevision, int observedIndex = -1)
        {
            MobileBindingToken? token = PageInputToken(pageId);
            if (token == null || !_inputAllowed || _debuggerSuppressingInput
                || !_controlsByPage.TryGetValue(pageId, out Dictionary<Guid, MobileControlState>? controls)
                || !controls.TryGetValue(controlId, out MobileControlState? control)
                || control.SelectionBinding is not { } selection) return MobileEnqueueStatus.RejectedStale;
            return selection.Observe(selection.Token, observedIndex, false, false, echoRevision, null, null, null,
                () =>
                {
                    if (!PageInputTokenIsCurrent(pageId, token.Value) || !control.LiveForDelivery) return (false, -1);
                    // A null row id means the selection was cleared, so it is accepted with index
                    // -1.
                    if (rowId == null) return (true, -1);
                    // Plain text rows (added without row details) are known to the view by index only.
                    if (control.ListRowDetails.Count != control.ListRows.Count) return observedIndex >= 0 && observedIndex < control.ListRows.Count ? (true, observedIndex) : (false, -1);
                    for (int index = 0; index < control.ListRowDetails.Count; index++)
                    {
                        if (control.ListRowDetails[index].Id != rowId.Value) continue;
                        MobileListRowSnapshot row = control.ListRowDetails[index];
                        // Disabled rows and separators cannot be selected even when their id
                        // matches.
                        return row != null && row.Enabled && !row.IsSeparator ? (true, index) : (false, -1);
                    }
                    return (false, -1);
                }, null);
        }

        public MobileEnqueueStatus ObserveControlRowAction(
            Guid pageId, Guid controlId, Guid rowId, MobileListRowAction action,
            Guid? actionId = null)
        {
            // Rejects enum values outside the defined members before looking up a token.
            if (!Enum.IsDefined(action)) return MobileEnqueueStatus.RejectedStale;
            MobileBindingToken? token = PageInputToken(pageId);
            if (token is not { } input || !_inputAllowed || _debuggerSuppressingInput)
                return MobileEnqueueStatus.RejectedStale;
            return Queue.Admit([new MobileVmWork(input, MobileVmWorkCategory.Activation,
                "listrow", () => {
                    if (!_inputAllowed || _debuggerSuppressingInput || !PageInputTokenIsCurrent(pageId, input)
                        || !_controlsByPage.TryGetValue(pageId, out var controls)
                        || !controls.TryGetValue(controlId, out MobileControlState? control)
                        || !control.LiveForDelivery) return;
                    int index = -1;
                    for (int i = 0; i < control.ListRowDetails.Count; i++) if (control.ListRowDetails[i].Id == rowId) { index = i; break; }
                    if (index < 0) return;
                    MobileListRowSnapshot row = control.ListRowDetails[index];
                    // Swipe actions are found by id in the leading list first, then the trailing
                    // list. For every other action kind there is no snapshot.
                    MobileListRowActionSnapshot? actionSnapshot = action == MobileListRowAction.Swipe
                        ? (row.LeadingActions ?? []).Concat(row.TrailingActions ?? []).FirstOrDefault(item => item.Id == actionId)
                        : null;
                    // Completion and detail presses fire only while their part of the row is
                    // visible, and a swipe only when its action was found; otherwise no event is
                    // raised.
                    string? eventName = action switch
                    {
                        MobileListRowAction.Pressed => "RowPressed",
                        MobileListRowAction.Completion when row.CompletionVisible => "CompletionPressed",
                        MobileListRowAction.Detail when row.DetailVisible => "DetailPressed",
                        MobileListRowAction.Swipe when actionSnapshot != null => "RowActionPressed",
                        _ => null
                    };
                    // Only swipe actions add the action's tag after the row index; all other
                    // events carry the index alone.
                    if (eventName != null) Begin(Fire(Value.Obj(control.Instance), "ListBox", eventName,
                        actionSnapshot == null ? new[] { Value.Int(index) } : new[] { Value.Int(index), Value.Str(actionSnapshot.Tag) }));
                })]);
        }
        /// <summary>
        /// Convenience form for a plain row press, with no swipe action id.
        /// </summary>
        public MobileEnqueueStatus ObserveControlRowPressed(Guid pageId, Guid controlId, Guid rowId)
            => ObserveControlRowAction(pageId, controlId, rowId, MobileListRowAction.Pressed);
    }
}
