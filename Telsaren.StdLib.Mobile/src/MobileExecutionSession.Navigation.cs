/*
 * Adds the MarkdownViewer and Picture built-ins to the VM and runs the navigation stacks that sit
 * behind the mobile display. Stacks come from the manifest root. Pages are built by factory
 * methods, then owned by a stack, then opened, and ReleasePage undoes that ownership. Navigation
 * and markdown-link requests are checked against session and input state and then queued as VM
 * work. Present posts a snapshot to the surface and settles its task from a reply that is posted
 * back as Lifecycle work; a committed reply publishes `_committedSnapshot`, which the
 * intent-building RequestNavigation reads. Picture state lives in `_pictures`, keyed by the VM
 * object, and every Picture member looks it up there.
 */
using Telsaren.MarkdownCore;
using Telsaren.Mobile.Layout;
using Telsaren.Runtime.UI;
using Telsaren.VM;
using Telsaren.VM.Hosting;
using SkiaSharp;
using Svg.Skia;

namespace Telsaren.StdLib.Mobile;

public sealed partial class MobileExecutionSession
{
    /// <summary>
    /// Each setter returns a copy of the content record made with a `with` expression, changing one
    /// field and leaving the rest as they were.
    /// </summary>
    private void RegisterMarkdownViewer(TelsarenClass control)
    {
        var viewer = new TelsarenClass(MarkdownViewerType);
        viewer.InheritFrom(control);
        viewer.DeclareEvent("LinkPressed");
        _vm.RegisterBuiltInClass(viewer);

        Property("MarkdownText", content => Value.Str(content.Text), (content, value) => content with { Text = value.AsString });
        Property("PreferredHeight", content => Value.Dbl(content.PreferredHeight), (content, value) =>
        {
            // With NaN both comparisons in the pattern are false, so the IsFinite test is what
            // rejects NaN; infinities already fail the range. For example, 43.5 is rejected, while
            // 44 and 1024 are accepted.
            if (value.AsDouble is < 44 or > 1024 || !double.IsFinite(value.AsDouble))
                throw Error("MarkdownViewer.PreferredHeight must be between 44 and 1024 points.");
            return content with { PreferredHeight = value.AsDouble };
        });
        Property("FillRemainingHeight", content => Value.Bool(content.FillRemainingHeight), (content, value) => content with { FillRemainingHeight = value.AsBool });
        Property("OpenLinksInBrowser", content => Value.Bool(content.OpenLinksInBrowser), (content, value) => content with { OpenLinksInBrowser = value.AsBool });
        Property("PreserveScrollPosition", content => Value.Bool(content.PreserveScrollPosition), (content, value) => content with { PreserveScrollPosition = value.AsBool });
        Property("MaximumImageDownloadSize", content => Value.Int(content.MaximumImageDownloadSize), (content, value) =>
        {
            // The upper bound is int.MaxValue, so the (int) cast below cannot wrap; 3000000000 is
            // rejected here instead of turning negative.
            if (value.AsInt is < 0 or > int.MaxValue)
                throw Error("MarkdownViewer.MaximumImageDownloadSize must be between 0 and 2147483647 bytes.");
            return content with { MaximumImageDownloadSize = (int)value.AsInt };
        });

        NullaryFunction("PlainText", "ToPlainText", text => MarkdownDocumentService.ToPlainText(text, false));
        NullaryFunction("HTML", "ToHTML", text => MarkdownDocumentService.ToHtml(text, false));
        NullaryFunction("HTMLDocument", "ToHTMLDocument", text => MarkdownDocumentService.ToHtmlDocument(
            text,
            false,
            MarkdownViewerDefaults.LightDefaults with { BaseFontSize = 17, CodeFontSize = 17 }));

        // All three go through Reset. Clear changes only the text, ScrollToTop passes the content
        // unchanged, and ScrollToBottom adds true as the extra argument.
        Method("Clear", content => Reset(content with { Text = "" }));
        Method("ScrollToTop", content => Reset(content));
        Method("ScrollToBottom", content => Reset(content, true));
    }

    /// <summary>
    /// Returns RejectedStale without queueing when the page has no input token, input is not
    /// allowed, or the debugger is suppressing input. Otherwise it admits one Activation work item
    /// labelled "markdownlink" and returns the queue's status.
    /// </summary>
    internal MobileEnqueueStatus ObserveMarkdownLink(MobileMarkdownLinkPress press)
    {
        MobileBindingToken? token = PageInputToken(press.PageId);
        return token is not { } value || !_inputAllowed || _debuggerSuppressingInput
            ? MobileEnqueueStatus.RejectedStale
            : Queue.Admit([new MobileVmWork(value, MobileVmWorkCategory.Activation, "markdownlink",
                // The page and control are re-resolved when the work runs, because they may have
                // been released after admission. If they no longer resolve, the press is dropped.
                MarkdownLinkPressed(press, token))]);
    }

    /// <summary>
    /// Icons are cached per reference and display scale, so a new scale builds a new entry rather
    /// than reusing the bitmap made for the old scale. A symbol reference gives the symbol value
    /// with no image. Any other reference must match exactly one manifest image by logical path,
    /// ignoring case, or Single throws, and nothing is cached in that case because Add comes after
    /// construction.
    /// </summary>
    private MobileTabIconSnapshot TabIcon(string reference)
    {
        // An empty reference means no icon and yields null.
        if (reference.Length == 0) return null;
        double scale = _presentation.LatestDisplayScale;
        var key = (reference, scale);
        if (_tabIcons.TryGetValue(key, out var snapshot)) return snapshot;
        snapshot = MobileNavigationIcons.TryGetSymbol(reference, out Telsaren.Compiler.SystemSymbolDefinition symbol)
            ? new MobileTabIconSnapshot(symbol.Value, null)
            : new MobileTabIconSnapshot(
                0,
                MobileImagePayload.FromAsset(
                    _manifest.Images.Single(image => image.LogicalPath.Equals(reference, StringComparison.OrdinalIgnoreCase)),
                    _manifest.Resources,
                    scale));
        _tabIcons.Add(key, snapshot);
        return snapshot;
    }

    /// <summary>
    /// Builds an intent that targets the top page of the selected stack, as last committed by
    /// Present, together with the current presentation token.
    /// </summary>
    internal Task<bool> RequestNavigation(MobileNavigationKind kind, int tabIndex, MobileNavigationRoute route)
    {
        // Pairs with the Volatile.Write in Present's reply, so the snapshot is read as a whole
        // published object. Before any commit it is null and the request returns false.
        MobileNavigationSnapshot snapshot = System.Threading.Volatile.Read(ref _committedSnapshot);
        if (snapshot == null) return Task.FromResult(false);
        MobileStackSnapshot stack = snapshot.Stacks[snapshot.SelectedIndex];
        // The top of a stack is its last page, because Own appends.
        MobilePageSnapshot current = stack.Pages[^1];
        return RequestNavigation(new MobileNavigationIntent(
            _presentation.Token,
            current.InstanceId,
            current.Generation,
            kind,
            tabIndex,
            route));
    }

    public Task<bool> RequestNavigation(MobileNavigationIntent intent)
    {
        // Programmatic routes are refused here with an exception; only the other routes may enter
        // through this method.
        if (intent.Route == MobileNavigationRoute.Programmatic)
            throw new ArgumentException("Telsaren programmatic navigation uses the VM binding.");
        // The request returns false when the session is ending, closing or busy, when it is not
        // interactive, or when the intent carries a presentation token that is no longer current.
        lock (_observationGate)
            if (_ending || _closing || _busy || !_observed.Interactive || !_presentation.IsCurrent(intent.Presentation))
                return Task.FromResult(false);

        // Continuations run asynchronously, so awaiters never resume inline inside the VM work
        // that completes the task. Stopping the session resolves the task as false.
        var (completion, navigate) = NavigationRequest(intent, _stop.Token);
        // The navigation itself runs later as Activation work, and the caller gets the completion
        // from NavigationRequest.
        Post(navigate, MobileVmWorkCategory.Activation);
        return completion;
    }

    /// <summary>
    /// A Tabs root yields one stack per child, in manifest order; any other root yields a single
    /// stack for itself. Snapshot and `_selected` index into `_stacks` in that order.
    /// </summary>
    private void BuildStacks()
    {
        IReadOnlyList<MobileNavigationProjection> projections = _manifest.Root.Kind == MobileNavigationNodeKind.Tabs
            ? _manifest.Root.Children
            : [_manifest.Root];
        foreach (MobileNavigationProjection projection in projections)
        {
            // Content projections get no navigator. The other stacks get a MobileNavigation host
            // object, which is mapped back to its stack and retained.
            Value navigator = projection.Kind == MobileNavigationNodeKind.Content ? Value.NothingValue : NewHostObject("MobileNavigation");
            var state = new StackState(projection, navigator);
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
            // FindIndex gives -1 when no child has InitialTabId. For a non-Tabs root, `_selected`
            // is not set here.
            _selected = _stacks.FindIndex(stack => stack.Definition.Id == _manifest.Root.InitialTabId);
        }
    }

    /// <summary>
    /// Does nothing once the stack has pages. A Content stack is itself the root page's projection,
    /// while other stacks use their first child.
    /// </summary>
    private async Task EnsureRoot(StackState stack)
    {
        if (stack.Pages.Count > 0) return;
        MobileNavigationProjection content = stack.Definition.Kind == MobileNavigationNodeKind.Content
            ? stack.Definition
            : stack.Definition.Children[0];
        PageState page = CreatePage(content.FactoryMethod);
        // Own runs before Open, so the page already has its stack, input lifetime and bindings
        // when Opening fires.
        Own(page, stack);
        await Open(page);
    }

    /// <summary>
    /// Looks up the factory as a shared method on the FactoryModule global class and calls it with
    /// no arguments. The object it returns must already be registered in `_pages`, otherwise this
    /// throws.
    /// </summary>
    private PageState CreatePage(string factory)
    {
        if (!_vm.TryGetGlobal(_manifest.FactoryModule, out Value module) || !module.IsClass ||
            !module.AsClass.TryGetSharedMethodByArityRange(factory, 0, out TelsarenClosure method))
            throw Error("The Mobile page factory is missing.");
        Value instance = _vm.InvokeMethod(method, module, []);
        if (!instance.IsObject || !_pages.TryGetValue(instance.AsObject, out PageState page))
            throw Error("A Mobile factory must construct a page.");
        return page;
    }

    /// <summary>
    /// Refuses a page that already has a stack, then appends it as the new top. It records the page
    /// by id, registers and rebinds each binding lease by its lifetime, and retains the page
    /// instance as a native root. `_pageRoots.Add` throws if the id is already present. ReleasePage
    /// reverses these steps.
    /// </summary>
    private void Own(PageState page, StackState stack)
    {
        if (page.Stack is not null) throw Error("This page is already owned by a navigation stack.");
        page.Stack = stack;
        stack.Pages.Add(page);
        _pageStates[page.Id] = page;
        AllocatePageInputLifetime(page);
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
        // Opened is set before the await, so a second Open during the Opening handler returns at
        // once instead of firing again.
        if (page.Opened) return;
        page.Opened = true;
        await Fire(Value.Obj(page.Instance), "MobilePage", "Opening");
    }

    /// <summary>
    /// Marks the page inactive and bumps its generation, which RequestNavigation copies into
    /// intents. It then drops and invalidates its binding leases, frees its input lifetime, control
    /// bindings and owned timers, detaches it from any stack, and disposes its native root. The
    /// `?.` lets a page that was never owned pass through.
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
        if (_pageRoots.Remove(page.Id, out NativeRoot root)) root.Dispose();
    }

    /// <summary>
    /// Builds the event args with source and destination, using Nothing for null, and maps the args
    /// object to a NavigationArgs state. Only "Navigating" is writable, and the finally clears
    /// Writable even if a handler throws, so the args cannot be changed after the event. The return
    /// value is the final Cancel flag.
    /// </summary>
    private async Task<bool> NavigationEvent(PageState receiver, string name, MobileNavigationKind kind, PageState source, PageState destination)
    {
        Value args = NewHostObject("MobileNavigationEventArgs");
        args.AsObject.SetField("$source", source == null ? Value.NothingValue : Value.Obj(source.Instance));
        args.AsObject.SetField("$destination", destination == null ? Value.NothingValue : Value.Obj(destination.Instance));
        var state = new NavigationArgs(kind) { Writable = name == "Navigating" };
        _navigationArgs.Add(args.AsObject, state);
        try { await Fire(Value.Obj(receiver.Instance), "MobilePage", name, [args], () => state.Cancel); }
        finally { state.Writable = false; }
        return state.Cancel;
    }

    /// <summary>
    /// Builds the projection sent to the display. It can also preview a pending change: for
    /// TabSwitch the target tab is reported as selected, and the destination of a push, replace
    /// or pop shows on the selected stack (see StackSnapshot).
    /// </summary>
    private MobileNavigationSnapshot Snapshot(
        MobileNavigationKind? kind = null,
        PageState destination = null,
        int index = 0)
    {
        // For TabSwitch, index names the target tab; for other kinds index is ignored and
        // `_selected` is reported. For example, `_selected` 0 with Snapshot(TabSwitch, null, 2)
        // reports tab 2 as selected.
        int selected = kind == MobileNavigationKind.TabSwitch ? index : _selected;
        return new MobileNavigationSnapshot(
            _stacks.Select(StackSnapshot(selected, destination, kind)).ToArray(),
            selected,
            !_tabs.IsNothing,
            _manifest.Root.Kind != MobileNavigationNodeKind.Content);
    }

    /// <summary>
    /// Returns false at once when the presentation token is stale. Otherwise the completion is
    /// listed in `_presentationReplies` and settled by work posted back to the VM. A surface that
    /// is not an IMobileExecutionPresentation yields false.
    /// </summary>
    private Task<bool> Present(MobileNavigationKind kind, MobileNavigationSnapshot snapshot = null)
    {
        MobilePresentationToken token = _presentation.Token;
        if (!_presentation.IsCurrent(token)) return Task.FromResult(false);
        var completion = new TaskCompletionSource<bool>();
        _presentationReplies.Add(completion);
        MobileNavigationSnapshot projection = snapshot ?? Snapshot();
        EnsureControlBindings(projection);
        _presentation.Post(
            token,
            surface =>
            {
                if (surface is not IMobileExecutionPresentation execution)
                {
                    Post(() =>
                    {
                        _presentationReplies.Remove(completion);
                        completion.TrySetResult(false);
                    }, MobileVmWorkCategory.Lifecycle);
                    return;
                }

                execution.Present(
                    projection,
                    kind,
                    (committed, error) => Post(
                        () =>
                        {
                            // A completion that is no longer listed is ignored, so each one is
                            // settled at most once here.
                            if (!_presentationReplies.Remove(completion)) return;
                            // An error raised under a stale token is not treated as a fault; it
                            // falls through and gives false, because IsCurrent is false.
                            if (error is not null && _presentation.IsCurrent(token))
                            {
                                completion.TrySetException(error);
                                Fault(error.Message);
                                return;
                            }
                            bool result = _presentation.IsCurrent(token) && committed;
                            // Only a committed reply under the current token publishes the
                            // projection that RequestNavigation reads.
                            if (result) System.Threading.Volatile.Write(ref _committedSnapshot, projection);
                            completion.TrySetResult(result);
                        },
                        MobileVmWorkCategory.Lifecycle));
            });
        return completion.Task;
    }

    /// <summary>
    /// The first pass validates everything before any state changes: the selected tab exists, stack
    /// ids are unique and known, every page source has a restoration factory, and every saved state
    /// is valid. Bad data therefore throws before `_selected` or any page is touched.
    /// </summary>
    private async Task ReconstructAsync(MobileReconstruction reconstruction)
    {
        int selected = _stacks.FindIndex(stack => stack.Definition.Id == reconstruction.SelectedTabId);
        if (selected < 0 || reconstruction.Stacks.Select(stack => stack.StackId).Distinct().Count() != reconstruction.Stacks.Count)
            throw Error("Invalid reconstruction topology.");
        foreach (MobileRestoredStack entry in reconstruction.Stacks)
        {
            StackState stack = _stacks.FirstOrDefault(stack => stack.Definition.Id == entry.StackId)
                ?? throw Error("Unknown restoration stack.");
            foreach (MobileRestoredPage page in entry.Pages)
            {
                _ = _manifest.Pages.FirstOrDefault(source => source.SourceId == page.SourceId && source.RestorationFactoryMethod is not null)
                    ?? throw Error("No restoration factory exists for this page source.");
                ValidateRestorationState(page.State);
            }
        }
        _selected = selected;
        foreach (MobileRestoredStack entry in reconstruction.Stacks)
        {
            StackState stack = _stacks.Single(s => s.Definition.Id == entry.StackId);
            // Pages are created in saved order and Own appends them, so the last saved page ends
            // up on top.
            foreach (MobileRestoredPage saved in entry.Pages)
            {
                string factory = _manifest.Pages.Single(source => source.SourceId == saved.SourceId).RestorationFactoryMethod;
                PageState page = CreatePage(factory);
                Own(page, stack);
                await Open(page);
                // Header, title style and state are set after Opening but before Restoring fires.
                // A null saved TitleStyle keeps the value the factory set.
                page.Header = saved.Header;
                page.TitleStyle = saved.TitleStyle ?? page.TitleStyle;
                page.RestorationState = saved.State;
                page.RestorationEnabled = true;
                await Fire(Value.Obj(page.Instance), "MobilePage", "Restoring", [Value.Str(saved.State)]);
            }
        }
    }

    /// <summary>
    /// Constructors and instance members read the receiver from args[0] and their arguments from
    /// args[1] on, while shared methods start at args[0]. For example, Picture(100, 50) has width
    /// args[1], height args[2] and scale 1. The one-argument constructor always throws.
    /// </summary>
    private void RegisterPictureRuntime()
    {
        _vm.RegisterBuiltInClass(new TelsarenClass("Picture"));
        _vm.RegisterNativeMethod("Picture", "Constructor", 1, (_, args) => throw new RuntimeError("Picture(Width:, Height:) must be called with named or positional arguments.", Telsaren.Compiler.SourceLocation.None));
        _vm.RegisterNativeMethod("Picture", "Constructor", 2, (_, args) => { ValidateImageSize(args[1].AsDouble, args[2].AsDouble, 1); return CreatePictureValue(MobilePictureCodec.Blank(args[1].AsDouble, args[2].AsDouble, 1)); });
        _vm.RegisterNativeMethod("Picture", "Constructor", 3, (_, args) =>
        {
            ValidateImageSize(args[1].AsDouble, args[2].AsDouble, args[3].AsDouble);
            return CreatePictureValue(MobilePictureCodec.Blank(args[1].AsDouble, args[2].AsDouble, args[3].AsDouble));
        });
        _vm.RegisterNativeSharedMethod("Picture", "FromAsset", 1, (_, args) => CreatePictureFromAsset(args[0].AsString, 1));
        _vm.RegisterNativeSharedMethod("Picture", "FromAsset", 2, (_, args) => CreatePictureFromAsset(args[0].AsString, args[1].AsDouble));
        _vm.RegisterNativeSharedMethod("Picture", "FromBytes", 1, (_, args) =>
        {
            // FromBytes decides between SVG and raster decoding by inspecting the data, whereas
            // FromSVG always loads the bytes as SVG.
            if (!MemoryBlockMethods.IsMemoryBlock(args[0])) throw new RuntimeError("Picture.FromBytes requires a MemoryBlock.", Telsaren.Compiler.SourceLocation.None, ErrorCategory.Runtime);
            byte[] data = MemoryBlockMethods.GetBytes(args[0]);
            return MobileSvgImages.IsSvgData(data)
                ? CreatePictureValue(MobileSvgImages.LoadFromBytes(data))
                : CreatePictureValue(MobilePictureCodec.Decode(data, "the supplied bytes"));
        });
        _vm.RegisterNativeSharedMethod("Picture", "FromSVG", 1, (_, args) => CreatePictureValue(MobileSvgImages.LoadFromBytes(MemoryBlockMethods.GetBytes(args[0]))));
        // Without a size argument, symbols are drawn at point size 17.
        _vm.RegisterNativeSharedMethod("Picture", "FromSymbol", 2, (_, args) => CreatePictureValue(SymbolState(
            args[0].AsInt, args[1].AsInt, 17)));
        _vm.RegisterNativeSharedMethod("Picture", "FromSymbol", 3, (_, args) => CreatePictureValue(SymbolState(
            args[0].AsInt, args[1].AsInt, args[2].AsDouble)));

        _vm.RegisterNativeMethod("Picture", "ToPNG", 0, (_, args) => MemoryBlockFromPicture(args[0], null));
        // ToJPEG defaults to quality 90, and an explicit quality is clamped to 1–100, so 150
        // becomes 100 and 0 becomes 1. ToPNG passes null.
        _vm.RegisterNativeMethod("Picture", "ToJPEG", 0, (_, args) => MemoryBlockFromPicture(args[0], 90));
        _vm.RegisterNativeMethod("Picture", "ToJPEG", 1, (_, args) => MemoryBlockFromPicture(args[0], (int)Math.Clamp(args[1].AsInt, 1, 100)));

        // A Picture with no attached state reports width and height 0, scale 1, HasAlpha true and
        // IsVector false.
        _vm.RegisterNativeProperty("Picture", "Width", (_, args) => Value.Dbl(PictureState(args[0])?.Width ?? 0));
        _vm.RegisterNativeProperty("Picture", "Height", (_, args) => Value.Dbl(PictureState(args[0])?.Height ?? 0));
        _vm.RegisterNativeProperty("Picture", "ScaleFactor", (_, args) => Value.Dbl(PictureState(args[0])?.ScaleFactor ?? 1));
        _vm.RegisterNativeProperty("Picture", "HasAlpha", (_, args) => Value.Bool(PictureState(args[0])?.HasAlpha ?? true));
        _vm.RegisterNativeProperty("Picture", "IsVector", (_, args) => Value.Bool(PictureState(args[0])?.IsVector ?? false));
        _vm.RegisterNativeProperty("Picture", "Graphics", (_, args) =>
        {
            MobilePictureState state = PictureState(args[0]);
            if (state is null) return Value.NothingValue;
            // The picture is rasterised and its pixels made copy-on-write before a drawing context
            // is handed out.
            MobileSvgImages.Rasterise(state);
            MobilePictureCodec.CopyOnWrite(state);
            return CreateGraphicsForPicture(state);
        });

        _vm.RegisterNativeMethod("Picture", "Save", 1, (_, args) => SavePicture(args[0], args[1].AsString, null));
        _vm.RegisterNativeMethod("Picture", "Save", 2, (_, args) => SavePicture(args[0], args[1].AsString, (int)Math.Clamp(args[2].AsInt, 1, 100)));
        _vm.RegisterNativeMethod("Picture", "Pixel", 2, (_, args) =>
        {
            MobilePictureState state = PictureState(args[0]);
            if (state is null) throw new RuntimeError("Picture has not been initialised.", Telsaren.Compiler.SourceLocation.None);
            // The colour is widened through uint, so 0xFF000000 reads as 4278190080 rather than a
            // negative number.
            return Value.Int((long)(uint)PicturePixel(state, (int)args[1].AsInt, (int)args[2].AsInt));
        });
        _vm.RegisterNativeMethod("Picture", "SetPixel", 3, (_, args) =>
        {
            MobilePictureState state = PictureState(args[0]);
            if (state is null) throw new RuntimeError("Picture has not been initialised.", Telsaren.Compiler.SourceLocation.None);
            // Only the low 32 bits of the given value form the colour.
            SetPicturePixel(state, (int)args[1].AsInt, (int)args[2].AsInt, new SKColor((uint)(args[3].AsInt & 0xFFFFFFFFL)));
            return Value.NothingValue;
        });
    }

    /// <summary>
    /// Relative paths resolve against the Documents folder, so "a.png" becomes Documents/a.png;
    /// fully qualified paths are kept as they are.
    /// </summary>
    private string ResolvePicturePath(string path) =>
        Path.IsPathFullyQualified(path) ? path : Path.Combine(_host.Paths.Documents, path);

    private Value CreatePictureFromAsset(string assetName, double requestedScale)
    {
        // SVG data becomes a vector picture. Raster data is decoded and then adapted to the scale
        // of the resolved variant.
        MobileImageAssets.Resolved resolved = MobileImageAssets.Resolve(_manifest, assetName, requestedScale);
        if (MobileSvgImages.IsSvgData(resolved.Data)) return CreatePictureValue(MobileSvgImages.LoadFromBytes(resolved.Data));
        MobilePictureState decoded = MobilePictureCodec.Decode(resolved.Data, resolved.ResourcePath);
        MobilePictureState variant = MobilePictureCodec.FromVariant(decoded, resolved.Scale);
        return CreatePictureValue(variant);
    }

    /// <summary>
    /// Validates the point size and the symbol, looks up its artwork, builds SVG markup from the
    /// path data, colour and size, and loads the result as a vector picture.
    /// </summary>
    private static MobilePictureState SymbolState(long symbol, long colour, double pointSize)
    {
        SystemSymbolPictureSupport.ValidatePointSize(pointSize);
        int platformSymbol = SystemSymbolPictureSupport.ValidateSymbol(symbol);
        if (!SystemSymbolArtwork.TryGetEntry(platformSymbol, out SystemSymbolArtworkEntry artwork))
            throw new RuntimeError($"System symbol {platformSymbol} has no checked-in artwork.", Telsaren.Compiler.SourceLocation.None, ErrorCategory.Runtime);
        string markup = SystemSymbolPictureSupport.BuildSvgMarkup(artwork.SourceSize, artwork.PathData, colour, pointSize);
        return MobileSvgImages.LoadFromMarkup(markup);
    }

    private Value MemoryBlockFromPicture(Value picture, int? quality)
    {
        MobilePictureState state = PictureState(picture);
        if (state is null) throw new RuntimeError("Picture has not been initialised.", Telsaren.Compiler.SourceLocation.None);
        // Vector pictures are rasterised before encoding; a null quality is what ToPNG passes.
        MobileSvgImages.Rasterise(state);
        return MemoryBlockMethods.CreateInstance(_vm, MobilePictureCodec.Encode(state, quality, "an in-memory picture"), true, true);
    }

    private Value SavePicture(Value picture, string path, int? quality)
    {
        MobilePictureState state = PictureState(picture);
        if (state is null) throw new RuntimeError("Picture has not been initialised.", Telsaren.Compiler.SourceLocation.None);
        MobileSvgImages.Rasterise(state);
        string resolved = ResolvePicturePath(path);
        // Any failure, whether from the read-only check or from the write, is rethrown as one
        // RuntimeError that names the resolved path.
        try
        {
            MobilePersistence.RefuseReadOnlyDestination(_vm, resolved);
            File.WriteAllBytes(resolved, MobilePictureCodec.Encode(state, quality, resolved));
        }
        catch (Exception exception)
        {
            throw new RuntimeError($"Could not save picture to '{resolved}': {exception.Message}", Telsaren.Compiler.SourceLocation.None);
        }
        return Value.NothingValue;
    }

    /// <summary>
    /// The state is attached through `_pictures` and keyed by the new VM object. PictureState
    /// returns null for non-objects and for objects with no state, and callers treat that as an
    /// uninitialised picture.
    /// </summary>
    internal Value CreatePictureValue(MobilePictureState state)
    {
        Value value = _vm.CreateBuiltInInstanceForHost("Picture");
        _pictures.AddOrUpdate(value.AsObject, state);
        return value;
    }

    internal MobilePictureState PictureState(Value value) =>
        value.IsObject && _pictures.TryGetValue(value.AsObject, out MobilePictureState state) ? state : null;

    internal MobileImagePayload CreateImagePayload(Value value)
    {
        MobilePictureState state = PictureState(value);
        if (state is null)
            return null;

        if (state.Vector is null)
            MobileSvgImages.Rasterise(state);
        // A picture with graphics is sent as a copy of its bitmap, so drawing that happens
        // afterwards does not change the payload already handed to the display.
        if (state.HasGraphics)
        {
            MobilePictureState raster = new()
            {
                Raster = new MobilePictureRaster(state.Raster.Bitmap.Copy()),
                Width = state.Width,
                Height = state.Height,
                ScaleFactor = state.ScaleFactor,
                HasAlpha = state.HasAlpha,
            };
            return new MobileImagePayload(raster);
        }

        return new MobileImagePayload(state);
    }
}
