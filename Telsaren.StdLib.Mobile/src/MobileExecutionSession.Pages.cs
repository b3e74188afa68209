using SkiaSharp;
using Telsaren.Compiler;
using Telsaren.Mobile.Layout;
using Telsaren.VM;
using Telsaren.VM.Hosting;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Pages and navigation: the MobilePage constructor registers each page, Navigate carries out every
/// navigation (script, display and system back), plus the small value helpers the natives name.
/// </summary>
public sealed partial class MobileExecutionSession
{
    /// <summary>The module whose FilePicker BindFileImport registers (none in the mobile runtime).</summary>
    TelsarenClass? _rootDocumentModule;

    /// <summary>
    /// The MobilePage native constructor: the page gets its state, with the header, title style and
    /// toolbar of the manifest entry of its class.
    /// </summary>
    private Value RegisterPage(Value instance)
    {
        if (!instance.IsObject) throw Error("A MobilePage requires an instance.");
        var entry = _manifest.Pages.FirstOrDefault(page => string.Equals(page.TypeName, instance.AsObject.Class.Name, StringComparison.OrdinalIgnoreCase));
        var page = new PageState(instance.AsObject, entry?.SourceId)
        {
            Header = entry?.DefaultHeader ?? "",
            TitleStyle = entry?.DefaultTitleStyle ?? default,
            ToolbarActions = entry?.ToolbarActions ?? [],
            ToolbarPlacement = entry?.ToolbarPlacement ?? default
        };
        _pages.AddOrUpdate(instance.AsObject, page);
        return instance;
    }

    private sealed partial class PageState
    {
        /// <summary>Enables or disables the toolbar action at the index (in the page's toolbar order).</summary>
        public void SetToolbarEnabled(long index, bool enabled)
        {
            if (index < 0 || index >= ToolbarActions.Count) throw Error($"Toolbar action index {index} is outside 0..<{ToolbarActions.Count}.");
            if (enabled) DisabledToolbarActions.Remove(ToolbarActions[(int)index].Name);
            else DisabledToolbarActions.Add(ToolbarActions[(int)index].Name);
        }

        public void RequestRestorationState(string state)
        {
            ValidateRestorationState(state);
            RestorationState = state;
        }
    }

    /// <summary>Selects the tab at the index, as MobileTabs.Select does.</summary>
    private Task<bool> Select(long index)
    {
        if (_tabs.IsNothing) throw Error("The app has no tabs.");
        if (index < 0 || index >= _stacks.Count) throw Error($"Tab index {index} is outside 0..<{_stacks.Count}.");
        return Navigate(MobileNavigationKind.TabSwitch, null, (int)index, MobileNavigationRoute.Programmatic, null);
    }

    /// <summary>
    /// One navigation on the owner: Navigating (which may cancel), the change of the stack (or the
    /// selected tab), the presentation of the result, then NavigatedFrom and NavigatedTo. Push and
    /// Replace take a page that no stack owns; Pop and PopToRoot need a page to go back to. The
    /// result says whether the display committed it; false when it was cancelled or had nothing to
    /// do.
    /// </summary>
    private async Task<bool> Navigate(MobileNavigationKind kind, PageState? page, int tabIndex, MobileNavigationRoute route, StackState? navigator)
    {
        if (_ending || _closing) return false;
        if (_busy)
        {
            if (route == MobileNavigationRoute.Programmatic) throw Error("A Mobile navigation is already in progress.");
            return false;
        }
        var stack = navigator ?? _stacks[_selected];
        var source = Current;
        PageState? destination;
        switch (kind)
        {
            case MobileNavigationKind.Push or MobileNavigationKind.Replace:
                if (page is null) throw Error($"{kind} requires a page.");
                if (page.Stack is not null) throw Error("This page is already owned by a navigation stack.");
                destination = page;
                break;
            case MobileNavigationKind.Pop:
                if (stack.Pages.Count < 2) return false;
                destination = stack.Pages[^2];
                break;
            case MobileNavigationKind.PopToRoot:
                if (stack.Pages.Count < 2) return false;
                destination = stack.Pages[0];
                break;
            case MobileNavigationKind.TabSwitch:
                if (_tabs.IsNothing || tabIndex < 0 || tabIndex >= _stacks.Count || tabIndex == _selected) return false;
                stack = _stacks[tabIndex];
                destination = stack.Pages.LastOrDefault();
                break;
            default:
                return false;
        }
        _busy = true;
        SetInteraction(false);
        try
        {
            if (await NavigationEvent(source, "Navigating", kind, source, destination)) return false;
            switch (kind)
            {
                case MobileNavigationKind.Push:
                    Own(destination!, stack);
                    await Open(destination!);
                    break;
                case MobileNavigationKind.Replace:
                    var replaced = stack.Pages[^1];
                    ReleasePage(replaced);
                    Own(destination!, stack);
                    await Open(destination!);
                    break;
                case MobileNavigationKind.Pop or MobileNavigationKind.PopToRoot:
                    foreach (var removed in stack.Pages.Skip(stack.Pages.IndexOf(destination!) + 1).Reverse().ToArray())
                        ReleasePage(removed);
                    break;
                case MobileNavigationKind.TabSwitch:
                    _selected = tabIndex;
                    await EnsureRoot(stack);
                    destination = stack.Pages[^1];
                    break;
            }
            source.Active = false;
            var committed = await Present(kind);
            destination!.Active = true;
            await FireControlOpening(destination);
            await NavigationEvent(source, "NavigatedFrom", kind, source, destination);
            await NavigationEvent(destination, "NavigatedTo", kind, source, destination);
            if (kind == MobileNavigationKind.TabSwitch) await Fire(_tabs, "MobileTabs", "SelectionChanged");
            return committed;
        }
        finally
        {
            _busy = false;
            // Taken once the navigation is over: CaptureOnOwner skips a navigation in progress.
            CaptureOnOwner();
            SetInteraction(_observed.Interactive);
            RequestReprojection();
        }
    }

    /// <summary>Hands a binding's write snapshot to the native view of the control.</summary>
    private void PostControlWrite(MobileControlVisualState value)
    {
        if (value.PageId == Guid.Empty) return;
        _presentation.Post(_presentation.Token, surface => { if (surface is IMobileExecutionPresentation native) native.ApplyControlState(value); });
    }

    /// <summary>Releases a control's tag from native storage (Nothing holds none).</summary>
    private void ReleaseTag(MobileControlState state)
    {
        if (!state.Tag.IsNothing) _vm.ReleaseValueFromNativeStorage(state.Tag);
    }

    private void RetainTag(MobileControlState state) => RetainValueForNativeStorage(state.Tag);

    /// <summary>Retains a value for native storage (Nothing holds none) and gives it back.</summary>
    private Value RetainValueForNativeStorage(Value value)
    {
        if (!value.IsNothing) _vm.RetainValueForNativeStorage(value);
        return value;
    }

    private static void SetRowTagForVm(MobileControlState state, int index, Value tag) =>
        state.ListRowTags[ListRowIndex(state, index)] = tag;

    /// <summary>The row details, one per row, in row order; rows without details get plain ones.</summary>
    private static MobileListRowSnapshot[] RowDetails(MobileControlState state) =>
        state.ListRows.Select((text, index) => index < state.ListRowDetails.Count
            ? state.ListRowDetails[index] with { Text = text }
            : new MobileListRowSnapshot(Guid.NewGuid(), text)).ToArray();

    /// <summary>An index for an argument in 0..&lt;count; anything else throws.</summary>
    private static int Index(Value value, int count = int.MaxValue)
    {
        var index = value.AsInt;
        if (index < 0 || index >= count) throw Error($"Index {index} is outside 0..<{count}.");
        return (int)index;
    }

    /// <summary>A time value (or a date-time, whose time of day counts) as a time of day.</summary>
    private static TimeSpan ExpectTime(Value value, string name) => value.Type switch
    {
        TelsarenType.Time or TelsarenType.DateTime => value.AsDateTime.TimeOfDay,
        _ => throw new RuntimeError($"{name} requires a time.", SourceLocation.None, ErrorCategory.TypeMismatch)
    };

    /// <summary>A date value (or a date-time, whose date counts) as a date.</summary>
    private static DateTime ExpectDate(Value value, string name) => value.Type switch
    {
        TelsarenType.Date or TelsarenType.DateTime => value.AsDateTime.Date,
        _ => throw new RuntimeError($"{name} requires a date.", SourceLocation.None, ErrorCategory.TypeMismatch)
    };

    private static bool TimeChanged(MobileControlState state, TimeSpan time) => Time(state) != time;
    private static bool DateChanged(MobileControlState state, DateTime date) => Date(state) != date.Date;

    private MobilePictureState AsPicture(Value value, string name) =>
        (value.IsObject ? PictureState(value) : null)
        ?? throw new RuntimeError($"{name} requires a Picture.", SourceLocation.None, ErrorCategory.TypeMismatch);

    /// <summary>Hands the clipboard task's outcome to the waiting script (unless the session stopped).</summary>
    private static async Task ObserveClipboardAsync<T>(Task<T> pending, TaskCompletionSource<T> completion, CancellationToken stopped)
    {
        try { completion.TrySetResult(await pending.WaitAsync(stopped)); }
        catch (OperationCanceledException) when (stopped.IsCancellationRequested) { completion.TrySetCanceled(stopped); }
        catch (Exception error) { completion.TrySetException(error); }
    }

    /// <summary>The colour of the pixel at (x, y) in points of the picture.</summary>
    private static SKColor PicturePixel(MobilePictureState state, int x, int y)
    {
        MobileSvgImages.Rasterise(state);
        var (px, py) = PixelOf(state, x, y);
        return state.Raster.Bitmap.GetPixel(px, py);
    }

    private static void SetPicturePixel(MobilePictureState state, int x, int y, SKColor colour)
    {
        MobileSvgImages.Rasterise(state);
        var (px, py) = PixelOf(state, x, y);
        MobilePictureCodec.CopyOnWrite(state).Bitmap.SetPixel(px, py, colour);
    }

    private static (int X, int Y) PixelOf(MobilePictureState state, int x, int y)
    {
        if (x < 0 || y < 0 || x >= state.Width || y >= state.Height)
            throw new RuntimeError($"Pixel ({x}, {y}) is outside the picture.", SourceLocation.None, ErrorCategory.Runtime);
        return (Math.Min(state.Raster.Bitmap.Width - 1, (int)(x * state.ScaleFactor)), Math.Min(state.Raster.Bitmap.Height - 1, (int)(y * state.ScaleFactor)));
    }
}

/// <summary>The MessageBox native's argument as the request the host shows.</summary>
internal static class MobileMessageBoxProtocol
{
    public static MobileMessageBoxRequest Request(Value message) =>
        new(message.IsString ? message.AsString : message.ToString());
}
