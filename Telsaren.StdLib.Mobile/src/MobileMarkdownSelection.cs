/*
 * Adds text selection to a markdown viewer: a mouse press-and-drag or double-click, or a touch
 * long-press, selects text in the document panel, and a Copy/Select All flyout and Ctrl/Cmd+A and
 * +C act on it. Touch presses are only remembered as pending until a Holding event confirms them.
 * BeginSelection then captures the pointer and stores an anchor range, which Extend grows in
 * either direction as the pointer moves. Apply is the single path that writes the range into the
 * document and sets the context flyout. ReleasePointer drops capture, Clear drops the selection,
 * and Reset does both.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Telsaren.Runtime.UI;

namespace Telsaren.StdLib.Mobile;

internal sealed class MobileMarkdownSelection
{
    private readonly MobileMarkdownViewerView _viewer;
    private readonly ScrollViewer _scroll;
    private readonly StackPanel _document;
    private readonly MenuFlyout _menu = new();

    /// <summary>
    /// Primary touch pointer pressed over text, waiting for a Holding event; it is cleared on
    /// release, on capture loss, or when selection starts.
    /// </summary>
    private IPointer? _pendingTouch;
    /// <summary>
    /// Pointer currently dragging a selection and captured by the viewer; null when no drag is
    /// active.
    /// </summary>
    private IPointer? _selecting;
    /// <summary>
    /// Range fixed when the drag began; Extend never shrinks the selection below it.
    /// </summary>
    private MarkdownTextSelection.Range? _initialRange;
    /// <summary>
    /// Range last written into the document; null means nothing is applied.
    /// </summary>
    private MarkdownTextSelection.Range? _range;

    public MobileMarkdownSelection(MobileMarkdownViewerView viewer, ScrollViewer scroll, StackPanel document)
    {
        _viewer = viewer;
        _scroll = scroll;
        _document = document;

        var copy = new MenuItem { Header = "Copy", MinHeight = 44 };
        copy.Click += async (_, _) => await CopyAsync();
        var selectAll = new MenuItem { Header = "Select All", MinHeight = 44 };
        selectAll.Click += (_, _) => {
            SelectAll();
            Dispatcher.UIThread.Post(ShowMenu, DispatcherPriority.Input);
        };
        _menu.Items.Add(copy);
        _menu.Items.Add(selectAll);
        _scroll.Focusable = true;

        // Registered with handledEventsToo, so touch presses are tracked even if a child handled
        // them; mouse presses still stop at the e.Handled check below.
        _viewer.AddHandler(InputElement.PointerPressedEvent, OnPressed, RoutingStrategies.Bubble, true);
        // Tunnel routing lets the owning pointer's moves and releases be handled here before child
        // controls see them.
        _viewer.AddHandler(InputElement.PointerMovedEvent, OnMoved, RoutingStrategies.Tunnel);
        _viewer.AddHandler(InputElement.PointerReleasedEvent, OnReleased, RoutingStrategies.Tunnel);
        _viewer.AddHandler(InputElement.HoldingEvent, OnHolding, RoutingStrategies.Bubble);
        _viewer.PointerCaptureLost += OnCaptureLost;
        _viewer.AddHandler(InputElement.KeyDownEvent, OnKeyDown, RoutingStrategies.Bubble);
    }

    /// <summary>
    /// A collapsed range, such as the caret a single click applies, does not count as a selection.
    /// </summary>
    private bool HasSelection => _range is { Start: var start, End: var end } && start != end;

    internal bool OwnsPointer(IPointer pointer) => ReferenceEquals(pointer, _selecting);

    internal void Reset()
    {
        _pendingTouch = null;
        ReleasePointer();
        Clear();
    }

    private void Clear()
    {
        _menu.Hide();
        if (_range is not null) MarkdownTextSelection.Clear(_document);
        _range = null;
        _viewer.ContextFlyout = null;
    }

    private void OnPressed(object? sender, PointerPressedEventArgs e)
    {
        if (!_viewer.InteractionAllowed || !e.GetCurrentPoint(_viewer).Properties.IsLeftButtonPressed) return;
        var point = MarkdownTextSelection.TryResolve(_document, e.GetPosition(_document), out var position);
        // Touch and pen presses never select immediately; only a primary pointer landing on text
        // is remembered for a later hold.
        if (e.Pointer.Type != PointerType.Mouse)
        {
            _pendingTouch = point && e.Pointer.IsPrimary ? e.Pointer : null;
            return;
        }
        if (e.Handled) return;
        Clear();
        if (!point) return;
        _scroll.Focus();
        // A double-click selects the word without capturing the pointer, so dragging afterwards
        // does not extend it.
        if (e.ClickCount == 2) Apply(MarkdownTextSelection.WordAt(position));
        else BeginSelection(e.Pointer, new MarkdownTextSelection.Range(position, position));
        e.Handled = true;
    }

    private void OnHolding(object? sender, HoldingRoutedEventArgs e)
    {
        if (e.HoldingState != HoldingState.Started
            || _pendingTouch is not { } pointer
            || pointer.Type != e.PointerType
            || !_viewer.InteractionAllowed
            || e.Source is not Visual source
            || source.TranslatePoint(e.Position, _document) is not { } point
            || !MarkdownTextSelection.TryResolve(_document, point, out var position)) return;
        var word = MarkdownTextSelection.WordAt(position);
        // With no word under the finger, no selection starts and the pending touch stays set.
        if (word.Start == word.End) return;
        // Keep an existing selection when holding inside it; otherwise select
        // the word under the finger.
        var range = _range is { } existing
            && MarkdownTextSelection.Compare(_document, existing.Start, position) <= 0
            && MarkdownTextSelection.Compare(_document, position, existing.End) < 0
            ? existing
            : word;
        _pendingTouch = null;
        _scroll.Focus();
        BeginSelection(pointer, range);
        e.Handled = true;
    }

    private void BeginSelection(IPointer pointer, MarkdownTextSelection.Range range)
    {
        // Drops any earlier capture before the new pointer takes ownership.
        ReleasePointer();
        _selecting = pointer;
        _initialRange = range;
        Apply(range);
        // Capture keeps move and release events coming to the viewer even after the pointer leaves
        // it.
        pointer.Capture(_viewer);
    }

    private void OnMoved(object? sender, PointerEventArgs e)
    {
        if (!OwnsPointer(e.Pointer)) return;
        Extend(e);
        // Stops gestures such as scrolling from also acting on the drag.
        e.PreventGestureRecognition();
        e.Handled = true;
    }

    private void OnReleased(object? sender, PointerReleasedEventArgs e)
    {
        // A touch released before any hold acts as a tap and clears the selection; that pointer
        // never owned a drag, so the method returns below.
        if (ReferenceEquals(_pendingTouch, e.Pointer))
        {
            _pendingTouch = null;
            Clear();
        }
        if (!OwnsPointer(e.Pointer)) return;
        Extend(e);
        ReleasePointer();
        e.PreventGestureRecognition();
        e.Handled = true;
        // Touch gets the menu automatically once the release has been processed; mouse users reach
        // it through the ContextFlyout instead.
        if (e.Pointer.Type != PointerType.Mouse) Dispatcher.UIThread.Post(ShowMenu, DispatcherPriority.Input);
    }

    private void OnCaptureLost(object? sender, PointerCaptureLostEventArgs e)
    {
        if (ReferenceEquals(_pendingTouch, e.Pointer)) _pendingTouch = null;
        // Loss events are ignored while the viewer still holds the capture; only capture moving
        // elsewhere ends the drag.
        if (OwnsPointer(e.Pointer) && !ReferenceEquals(e.Pointer.Captured, _viewer)) ReleasePointer();
    }

    private void Extend(PointerEventArgs e)
    {
        if (_initialRange is not { } anchor || !MarkdownTextSelection.TryResolve(_document, e.GetPosition(_document), out var current, true)) return;
        // For example, with an anchor spanning offsets 10–15, a pointer at 3 gives 3–15, at 20
        // gives 10–20, and at 12 gives back 10–15.
        if (MarkdownTextSelection.Compare(_document, current, anchor.Start) < 0) Apply(new(current, anchor.End));
        else if (MarkdownTextSelection.Compare(_document, current, anchor.End) > 0) Apply(new(anchor.Start, current));
        else Apply(anchor);
    }

    private void Apply(MarkdownTextSelection.Range range)
    {
        // Record equality skips rewriting the document when the range is unchanged.
        if (_range == range) return;
        MarkdownTextSelection.Apply(_document, range.Start, range.End);
        _range = range;
        _viewer.ContextFlyout = HasSelection ? _menu : null;
    }

    private void SelectAll()
    {
        if (MarkdownTextSelection.WholeDocument(_document) is { } range) Apply(range);
    }

    private void ReleasePointer()
    {
        var pointer = _selecting;
        _selecting = null;
        _initialRange = null;
        // Capture is released only if the viewer still holds it, so capture taken elsewhere is
        // left alone.
        if (ReferenceEquals(pointer?.Captured, _viewer)) pointer!.Capture(null);
    }

    private void ShowMenu()
    {
        // Requires the viewer to be attached to a top-level window before showing the flyout.
        if (HasSelection && _viewer.InteractionAllowed && TopLevel.GetTopLevel(_viewer) is not null) _menu.ShowAt(_viewer, true);
    }

    private async void OnKeyDown(object? sender, KeyEventArgs e)
    {
        // Command is the modifier on macOS and iOS, Control elsewhere; the exact-match check below
        // ignores combinations such as Ctrl+Shift.
        var modifier = OperatingSystem.IsMacOS() || OperatingSystem.IsIOS() ? KeyModifiers.Meta : KeyModifiers.Control;
        if (e.KeyModifiers != modifier || !_viewer.InteractionAllowed) return;
        if (e.Key == Key.A)
        {
            SelectAll();
            // The key counts as handled only if Select All produced a non-empty selection.
            e.Handled = HasSelection;
        }
        else if (e.Key == Key.C && HasSelection)
        {
            // Handled is set before the await, so it takes effect while the event is still
            // routing.
            e.Handled = true;
            await CopyAsync();
        }
    }

    private async Task CopyAsync()
    {
        if (!_viewer.InteractionAllowed || TopLevel.GetTopLevel(_viewer)?.Clipboard is not { } clipboard) return;
        var text = MarkdownTextSelection.GetText(_document);
        // An empty selection text leaves the clipboard untouched.
        if (text.Length == 0) return;
        // Clipboard failures are swallowed, so a failed copy is silently ignored.
        try { await clipboard.SetTextAsync(text); }
        catch (Exception) { }
    }
}
