/*
 * Turns script requests for file and folder import, pull-to-refresh, markdown link presses and
 * navigation intents into asynchronous work, and supplies the natives behind a list control.
 * Begin, as shown, runs a Func<Task<bool>> as a script task that is listed in _pendingTasks and
 * rooted until it finishes. Several helpers capture _presentation.Token when they are created and
 * check _presentation.IsCurrent before acting, so a surface that has since been replaced gets no
 * late callbacks. ListControlNatives keeps a control state's ListRows, ListRowDetails and
 * ListRowTags index-aligned, and releases tag values from native storage as rows are removed.
 */
using Telsaren.VM;
using Telsaren.Compiler;
using Telsaren.Mobile.Layout;
namespace Telsaren.StdLib.Mobile
{
    public sealed partial class MobileExecutionSession
    {
        /// <summary>
        /// Fire-and-forget runner: the task is listed in _pendingTasks and rooted through Retain
        /// while the operation is awaited, so the VM keeps it alive. Its bool result becomes the
        /// task's value. Exceptions that are not RuntimeError are wrapped through Error(message).
        /// Once _ending is set, the task is neither completed nor faulted. The finally block
        /// unlists and unroots the task in every case.
        /// </summary>
        private async void Begin(Func<Task<bool>> operation)
        {
            var task = new TelsarenTask();
            _pendingTasks.Add(task);
            var root = Retain(Value.Task(task));
            try
            {
                var result = await operation();
                if (!_ending) task.Complete(Value.Bool(result));
            }
            catch (Exception error) { if (!_ending) task.Fault(error as RuntimeError ?? Error(error.Message)); }
            finally { _pendingTasks.Remove(task); root.Dispose(); }
        }

        /// <summary>
        /// Registers shared methods on "&lt;root module name&gt;.FilePicker". PickFolder takes 0 or
        /// 1 arguments, and its single argument goes to the third BeginImport slot. PickFile and
        /// PickFiles take 0 to 2 arguments, passed as args[0] and args[1] in order. Any argument
        /// that is missing becomes NothingValue, and the raw args are always forwarded as well.
        /// </summary>
        private void BindFileImport()
        {
            var pickerName = $"{_rootDocumentModule!.Name}.FilePicker";
            var picker = new NativeFn((_, args) =>
                BeginImport(MobileImportKind.Folder, Value.NothingValue, Value.NothingValue, args));
            _vm.RegisterNativeSharedMethod(pickerName, "PickFolder", 0, picker);
            _vm.RegisterNativeSharedMethod(pickerName, "PickFolder", 1, new NativeFn((_, args) =>
                BeginImport(MobileImportKind.Folder, Value.NothingValue, args[0], args)));
            void Register(string method, MobileImportKind kind)
            {
                _vm.RegisterNativeSharedMethod(pickerName, method, 0, new NativeFn((_, args) =>
                    BeginImport(kind, Value.NothingValue, Value.NothingValue, args)));
                _vm.RegisterNativeSharedMethod(pickerName, method, 1, new NativeFn((_, args) =>
                    BeginImport(kind, args[0], Value.NothingValue, args)));
                _vm.RegisterNativeSharedMethod(pickerName, method, 2, new NativeFn((_, args) =>
                    BeginImport(kind, args[0], args[1], args)));
            }

            Register("PickFile", MobileImportKind.File);
            Register("PickFiles", MobileImportKind.Files);
            // Returns the running byte total through Interlocked.Read, because the copy in
            // ImportAsync adds to it from a thread-pool thread.
            _vm.RegisterNativeSharedMethod(pickerName, "NativeImportBytesCopied", 0, new NativeFn((_, _) =>
                Value.Int(Interlocked.Read(ref _importBytesCopied))));
        }

        /// <summary>
        /// Sources are picked on the presentation, and the copy into the application data directory
        /// then runs on the thread pool, reporting progress into _importBytesCopied. The returned
        /// function builds the script result later, against whichever execution consumes it.
        /// </summary>
        private async Task<Func<ITelsarenExecution, Value>> ImportAsync(MobileImportRequest request, CancellationToken token)
        {
            var sources = await PickImportSourcesAsync(request, token);
            var paths = await Task.Run(() => MobileDocumentImport.Copy(_host.Paths.ApplicationData, request, sources,
                count => Interlocked.Add(ref _importBytesCopied, count), token));
            return execution => CreateImportResult(execution, request.Kind, paths);
        }

        private Task<IReadOnlyList<MobileImportSource>> PickImportSourcesAsync(MobileImportRequest request, CancellationToken token)
        {
            // RunContinuationsAsynchronously keeps awaiters from running inline inside the
            // presentation callback or the cancellation callback that settles this source.
            var completion = new TaskCompletionSource<IReadOnlyList<MobileImportSource>>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Captured before posting, so a surface swapped in while the post is queued is
            // detected by IsCurrent.
            var presentation = _presentation.Token;
            token.Register(() => completion.TrySetCanceled(token));
            _presentation.Post(presentation, surface =>
            {
                // The result of PickAsync is discarded; it routes every exception into completion
                // itself.
                if (surface is IMobileExecutionPresentation execution) _ = PickAsync(execution);
                else Unavailable();
            });
            return completion.Task;

            void Unavailable() =>
                completion.TrySetException(new IOException("The Mobile presentation is unavailable for document picking."));

            async Task PickAsync(IMobileExecutionPresentation execution)
            {
                try
                {
                    token.ThrowIfCancellationRequested();
                    var sources = await execution.PickImportSourcesAsync(request, token);
                    // If the presentation changed during picking, Unavailable faults the
                    // completion first. The TrySetResult below then returns false and the sources
                    // are disposed.
                    if (!_presentation.IsCurrent(presentation)) Unavailable();
                    // The sources are disposed whenever the completion was already settled, for
                    // example by cancellation or a stale presentation, because no awaiter will
                    // receive them.
                    if (!completion.TrySetResult(sources)) DisposeImportSources(sources);
                }
                catch (Exception error)
                {
                    completion.TrySetException(error);
                }
            }
        }

        /// <summary>
        /// Builds the refresh callback for a page. The presentation token is captured now, so
        /// requests arriving after the surface is replaced are rejected.
        /// </summary>
        private Action PageRefreshRequest(Guid pageId, MobileBindingToken binding)
        {
            var presentation = _presentation.Token;

            bool CanScheduleRefresh() =>
                !_ending && !_closing && _inputAllowed && !_debuggerSuppressingInput &&
                _presentation.IsCurrent(presentation) && PageInputTokenIsCurrent(pageId, binding);

            void RefreshStateChanged(bool refreshing) => _presentation.Post(presentation, surface =>
                (surface as IMobileExecutionPresentation)?.SetPageRefreshing(pageId, binding, refreshing));

            void BeginRequestedRefresh()
            {
                // A rejected request still posts SetPageRefreshing(false), so the surface's
                // refresh indicator is turned off rather than left spinning.
                if (!CanScheduleRefresh() || _busy
                    || !_pageStates.TryGetValue(pageId, out var page)
                    || !page.Active || !page.PullToRefreshEnabled || page.RefreshInProgress)
                {
                    RefreshStateChanged(false);
                    return;
                }

                // RefreshStateChanged is handed to the refresh so it can report its own start and
                // finish to the same captured presentation.
                Begin(RefreshPageAsync(page, RefreshStateChanged));
            }

            return BeginRequestedRefresh;
        }

        /// <summary>
        /// Before any script code runs, the press must match the page's current input token and a
        /// live MarkdownViewer control. The script's LinkPressed handler gets the URL first, and a
        /// true result means it handled the press.
        /// </summary>
        private Action MarkdownLinkPressed(MobileMarkdownLinkPress press, MobileBindingToken? token) => () =>
        {
            if (!PageInputTokenIsCurrent(press.PageId, token.Value)
                || !_controlsByPage.TryGetValue(press.PageId, out var controls)
                || !controls.TryGetValue(press.ControlId, out var control)
                || control.Type != MobileLayoutControlType.MarkdownViewer
                || !control.LiveForDelivery) return;
            Begin(DeliverAsync());

            async Task DeliverAsync()
            {
                var handled = await Fire(Value.Obj(control.Instance), MarkdownViewerType, "LinkPressed",
                    new[] { Value.Str(press.Url) }, null);
                if (handled || !control.Markdown.OpenLinksInBrowser || !control.LiveForDelivery
                    || !PageInputTokenIsCurrent(press.PageId, token.Value)
                    || !Uri.TryCreate(press.Url, UriKind.Absolute, out var uri)
                    || uri.Scheme is not ("https" or "http" or "mailto")) return;
                // This uses the token current at post time, not one captured when the press
                // arrived.
                _presentation.Post(_presentation.Token, surface =>
                    (surface as IMobileExecutionPresentation)?.OpenMarkdownLink(press.PageId, press.ControlId, uri));
            }
        };

        /// <summary>
        /// Case-insensitive match on the logical path, so "Images/Logo.png" matches
        /// "images/logo.png".
        /// </summary>
        private static Func<MobileImageReference, bool> ImageReferenceMatches(string reference) =>
            image => image.LogicalPath.Equals(reference, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Returns a completion and the action that starts navigation. Because every outcome goes
        /// through TrySet, the first one wins. A cancelled token resolves the completion as false,
        /// even while Navigate keeps running.
        /// </summary>
        private (Task<bool> Completion, Action Navigate) NavigationRequest(MobileNavigationIntent intent, CancellationToken token)
        {
            var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var cancellation = token.Register(() => completion.TrySetResult(false));
            return (completion.Task, () => Begin(NavigateAsync()));

            async Task NavigateAsync()
            {
                try
                {
                    // The intent is stale if the session is ending or not yet ready, if the
                    // presentation was replaced, or if the current page's Id or Generation differs
                    // from the intent's. A stale intent yields false without navigating.
                    if (_ending || !Ready.IsCompletedSuccessfully || !_presentation.IsCurrent(intent.Presentation)
                        || Current.Id != intent.PageId || Current.Generation != intent.Generation)
                    {
                        completion.TrySetResult(false);
                        return;
                    }
                    completion.TrySetResult(await Navigate(intent.Kind, null, intent.TabIndex, intent.Route, null));
                }
                catch (Exception error)
                {
                    completion.TrySetException(error);
                }
                finally
                {
                    // The cancellation registration is released only once the navigation attempt
                    // has finished.
                    cancellation.Dispose();
                }
            }
        }

        /// <summary>
        /// Cancelled reads state.Cancel on each call rather than a snapshot. SetPage stores either
        /// the page instance or Nothing in the named field of the args object, retaining the value
        /// for native storage before it is stored.
        /// </summary>
        private (Func<bool> Cancelled, Action<string, PageState> SetPage) NavigationArgsAccess(NavigationArgs state, Value args)
        {
            void SetPage(string field, PageState page)
            {
                var value = page == null ? Value.NothingValue : Value.Obj(page.Instance);
                _vm.RetainValueForNativeStorage(value);
                args.AsObject.SetField(field, value);
            }

            return (() => state.Cancel, SetPage);
        }

        /// <summary>
        /// Builds a stack snapshot as it will look after the navigation. The change is applied only
        /// to the stack at the selected position, and only when there is a destination. Because
        /// &amp;&amp; binds tighter than ||, TabSwitch appends only to an empty stack. For a pop to
        /// A on [A,B,C]: IndexOf(A)=0 and RemoveRange(1, 3-0-1=2) leaves [A].
        /// </summary>
        private Func<StackState, int, MobileStackSnapshot> StackSnapshot(int selected, PageState destination, MobileNavigationKind? kind) =>
            (stack, position) =>
            {
                // Works on a copy, so stack.Pages itself is left unchanged.
                var pages = stack.Pages.ToList();
                if (position == selected && destination != null)
                {
                    if (kind == MobileNavigationKind.Push || kind == MobileNavigationKind.TabSwitch && pages.Count == 0)
                        pages.Add(destination);
                    else if (kind == MobileNavigationKind.Replace)
                    {
                        pages.RemoveAt(pages.Count - 1);
                        pages.Add(destination);
                    }
                    else if (kind is MobileNavigationKind.Pop or MobileNavigationKind.PopToRoot)
                        pages.RemoveRange(pages.IndexOf(destination) + 1, pages.Count - pages.IndexOf(destination) - 1);
                }

                // Hidden toolbar actions are sent as an empty array, and disabled actions are
                // sorted case-insensitively. A tab icon is included only when _tabs is not
                // Nothing.
                return new MobileStackSnapshot(stack.Definition.Id, stack.Definition.Header,
                    pages.Select(page => new MobilePageSnapshot(page.Id, page.SourceId, page.Header, page.Generation)
                    {
                        ToolbarActions = page.ToolbarActionsVisible ? page.ToolbarActions : Array.Empty<MobileToolbarAction>(),
                        PullToRefreshEnabled = page.PullToRefreshEnabled,
                        TitleStyle = page.TitleStyle,
                        ToolbarPlacement = page.ToolbarPlacement,
                        DisabledToolbarActions = page.DisabledToolbarActions.Order(StringComparer.OrdinalIgnoreCase).ToArray()
                    }).ToArray(),
                    _tabs.IsNothing ? null : TabIcon(stack.Definition.Icon));
            };

        /// <summary>
        /// Native methods for a popup-menu list. Selection is read and applied through callbacks
        /// supplied by the session. The three row collections of a state must stay the same length,
        /// with row i at index i in each.
        /// </summary>
        private sealed class ListControlNatives
        {
            private readonly MobileExecutionSession _session;
            private readonly Func<MobileLayoutControlType, Value, Value> _construct;
            private readonly Func<MobileControlState, int> _currentSelection;
            private readonly Action<MobileControlState, int> _applySelection;
            private readonly Action<MobileControlState, int> _applyRowsAndSelection;

            public ListControlNatives(MobileExecutionSession session,
                Func<MobileLayoutControlType, Value, Value> construct,
                Func<MobileControlState, int> currentSelection,
                Action<MobileControlState, int> applySelection,
                Action<MobileControlState, int> applyRowsAndSelection)
            {
                _session = session;
                _construct = construct;
                _currentSelection = currentSelection;
                _applySelection = applySelection;
                _applyRowsAndSelection = applyRowsAndSelection;
            }

            /// <summary>
            /// Always constructs a PopupMenu control type, whatever args[0] holds.
            /// </summary>
            internal Value Create(Telsaren.VM.VM vm, ReadOnlySpan<Value> args) =>
                _construct(MobileLayoutControlType.PopupMenu, args[0]);

            internal Value Count(Telsaren.VM.VM vm, ReadOnlySpan<Value> args) =>
                Value.Int(_session.State(args[0]).ListRows.Count);

            internal Value SelectedIndex(Telsaren.VM.VM vm, ReadOnlySpan<Value> args) =>
                Value.Int(_currentSelection(_session.State(args[0])));

            internal Value SetSelectedIndex(Telsaren.VM.VM vm, ReadOnlySpan<Value> args)
            {
                var state = _session.State(args[0]);
                var index = Index(state, args[1]);
                // A negative index passes straight through to the selection callback. A valid
                // index is applied only if the row is enabled. The return value is the selection
                // actually in effect, which may be unchanged.
                if (index < 0 || Enabled(state, index)) _applySelection(state, index);
                return Value.Int(_currentSelection(state));
            }

            internal Value SelectedText(Telsaren.VM.VM vm, ReadOnlySpan<Value> args)
            {
                var state = _session.State(args[0]);
                var selected = _currentSelection(state);
                // Out-of-range selection, including none (-1), yields an empty string.
                return Value.Str(selected < 0 || selected >= state.ListRows.Count ? "" : state.ListRows[selected]);
            }

            internal Value AddSeparator(Telsaren.VM.VM vm, ReadOnlySpan<Value> args)
            {
                var state = _session.State(args[0]);
                // A separator is appended as a blank row. The last two snapshot flags mark it as a
                // separator and not selectable.
                Insert(state, state.ListRows.Count, "", true);
                return Value.NothingValue;
            }

            internal Value RemoveAt(Telsaren.VM.VM vm, ReadOnlySpan<Value> args)
            {
                var state = _session.State(args[0]);
                var index = Index(state, args[1]);
                if (index < 0) return Value.NothingValue;
                var selected = _currentSelection(state);
                // The tag is released before its slot is removed, while it is still reachable.
                Release(state, index);
                state.ListRowTags.RemoveAt(index);
                state.ListRows = state.ListRows.Where((_, i) => i != index).ToArray();
                state.ListRowDetails = state.ListRowDetails.Where((_, i) => i != index).ToArray();
                // Remaps the selection. With 3 selected, removing row 1 gives 2, removing row 3
                // gives -1, and removing row 5 leaves 3.
                _applyRowsAndSelection(state, selected == index ? -1 : selected > index ? selected - 1 : selected);
                return Value.NothingValue;
            }

            internal Value RemoveAll(Telsaren.VM.VM vm, ReadOnlySpan<Value> args)
            {
                var state = _session.State(args[0]);
                // Every retained tag is released before the lists are cleared.
                for (var i = 0; i < state.ListRowTags.Count; i++) Release(state, i);
                state.ListRowTags.Clear();
                state.ListRows = Array.Empty<string>();
                state.ListRowDetails = Array.Empty<MobileListRowSnapshot>();
                _applyRowsAndSelection(state, -1);
                return Value.NothingValue;
            }

            internal Value TextAt(Telsaren.VM.VM vm, ReadOnlySpan<Value> args)
            {
                var state = _session.State(args[0]);
                var index = Index(state, args[1]);
                return Value.Str(index >= 0 ? state.ListRows[index] : "");
            }

            internal Value TagAt(Telsaren.VM.VM vm, ReadOnlySpan<Value> args)
            {
                var state = _session.State(args[0]);
                var index = Index(state, args[1]);
                return index >= 0 ? state.ListRowTags[index] : Value.NothingValue;
            }

            internal Value IsSelectable(Telsaren.VM.VM vm, ReadOnlySpan<Value> args)
            {
                var state = _session.State(args[0]);
                var index = Index(state, args[1]);
                return Value.Bool(index >= 0 && Enabled(state, index));
            }

            internal Value SelectTag(Telsaren.VM.VM vm, ReadOnlySpan<Value> args)
            {
                var state = _session.State(args[0]);
                var tag = args[1];
                // Selects the first enabled row whose tag Equals args[1]. If no row matches, the
                // selection is left as it was.
                SelectFirst(state, i => state.ListRowTags[i].Equals(tag));
                return Value.NothingValue;
            }

            internal void SelectFirst(MobileControlState state, Func<int, bool> matches)
            {
                for (var i = 0; i < state.ListRows.Count; i++)
                    if (Enabled(state, i) && matches(i))
                    {
                        _applySelection(state, i);
                        return;
                    }
            }

            /// <summary>
            /// A new row gets a fresh Guid and a Nothing tag, which needs no release. The selection
            /// shifts when the insert is at or before it. With 2 selected, inserting at 2 gives 3,
            /// inserting at 4 leaves 2, and -1 stays -1.
            /// </summary>
            internal void Insert(MobileControlState state, int index, string text, bool separator)
            {
                var rows = state.ListRows.ToList();
                rows.Insert(index, text);
                state.ListRows = rows;
                var details = state.ListRowDetails.ToList();
                details.Insert(index, new MobileListRowSnapshot(Guid.NewGuid(), text, "", "", null, false, false, false,
                    false, null, null, false, !separator, separator));
                state.ListRowDetails = details;
                state.ListRowTags.Insert(index, Value.NothingValue);
                var selected = _currentSelection(state);
                _applyRowsAndSelection(state, selected >= index ? selected + 1 : selected);
            }

            internal void Release(MobileControlState state, int index)
            {
                // Nothing tags are never retained, so only non-Nothing tags are released.
                if (!state.ListRowTags[index].IsNothing) _session._vm.ReleaseValueFromNativeStorage(state.ListRowTags[index]);
            }
        }
    }
}
