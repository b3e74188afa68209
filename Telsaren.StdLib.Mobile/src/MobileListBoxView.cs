using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.VisualTree;
using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Form-local grouped list projected from ListBox state. A user's selection, a row press and a
/// row's swipe action are reported; selections made by projecting state are not.
/// </summary>
public sealed class MobileListBoxView : ListBox, IMobileControlAdapter
{
    /// <summary>Horizontal travel (in points) after which a released drag counts as a swipe.</summary>
    private const double SwipeDistance = 48;
    private bool _projecting;
    private IReadOnlyList<MobileListRowSnapshot> _rows = [];

    public Guid ControlId { get; }
    public Guid LayoutId { get; }
    MobileInputSourceKind IMobileControlAdapter.Source => MobileInputSourceKind.ListBox;
    Control IMobileControlAdapter.View => this;
    public bool InteractionAllowed => IsEffectivelyEnabled && IsEffectivelyVisible;
    public bool HasProjectedRows => _rows.Count > 0;

    /// <summary>index, row id, and the revision when the selection was projected from state.</summary>
    public event Action<int, Guid?, long?>? SelectionObserved;
    public event Action<Guid>? RowPressedObserved;
    public event Action<Guid, MobileListRowAction, Guid?>? RowActionObserved;

    protected override Type StyleKeyOverride => typeof(ListBox);

    public MobileListBoxView(MobileControlViewBinding binding)
    {
        ControlId = binding.ControlId;
        LayoutId = binding.LayoutId;
        Focusable = true;
        ItemTemplate = new FuncDataTemplate<MobileListRowSnapshot>((row, _) => row is null ? null : BuildRow(row));
        SelectionChanged += (_, _) =>
        {
            if (_projecting || !InteractionAllowed) return;
            var row = Row(SelectedIndex);
            // A disabled row or a separator cannot be chosen: the projected selection comes back.
            if (row is { Enabled: false } or { IsSeparator: true }) { Project(-1); return; }
            SelectionObserved?.Invoke(SelectedIndex, row?.Id, null);
        };
        ApplyState(binding.State);
    }

    public void ApplyState(MobileControlVisualState state)
    {
        IsEnabled = state.Enabled;
        IsVisible = state.Visible;
        MobileLabelView.ApplyAccessibility(this, state);
        var texts = state.ListRows ?? [];
        var rows = state.ListRowDetails is { } details && details.Count == texts.Count
            ? details
            : texts.Select(text => new MobileListRowSnapshot(Guid.Empty, text)).ToArray();
        if (!ReferenceEquals(rows, _rows))
        {
            _rows = rows;
            _projecting = true;
            try { ItemsSource = rows; }
            finally { _projecting = false; }
        }
        Project(state.ListSelectedIndex);
    }

    void IMobileControlAdapter.ApplyTypography(string textScaleToken) { }

    /// <summary>A horizontal drag may start a swipe only on a row that has swipe actions.</summary>
    public bool CanSwipeAt(MobileInputPoint point) =>
        RowAt(point) is { } index && _rows[index] is { } row
        && ((row.LeadingActions?.Count ?? 0) > 0 || (row.TrailingActions?.Count ?? 0) > 0);

    /// <summary>
    /// A tap selects the row under it and presses it; a drag released further than the swipe
    /// distance runs the row's first action on that side (leading for a drag to the right).
    /// </summary>
    public void ApplyRowContact(MobileInputDecision decision, long pointer)
    {
        if (!InteractionAllowed || decision.Cancelled) return;
        var point = decision.Snapshot.SourceLocalPosition;
        if (RowAt(point) is not { } index) return;
        var row = _rows[index];
        if (!row.Enabled || row.IsSeparator) return;
        if (decision.Tap)
        {
            if (SelectedIndex != index) SelectedIndex = index;
            RowPressedObserved?.Invoke(row.Id);
        }
        else if (decision.DragFinal && _dragStart is { } start && Math.Abs(point.X - start.X) >= SwipeDistance)
        {
            var actions = point.X > start.X ? row.LeadingActions : row.TrailingActions;
            if (actions is { Count: > 0 }) RowActionObserved?.Invoke(row.Id, MobileListRowAction.Swipe, actions[0].Id);
        }
        _dragStart = decision.DragFinal || decision.Tap ? null : _dragStart ?? point;
    }

    private MobileInputPoint? _dragStart;

    /// <summary>The bounds of the row holding keyboard focus, in this list's coordinates.</summary>
    public MobileLayoutRect? FocusedRowBounds()
    {
        foreach (var container in this.GetVisualDescendants().OfType<ListBoxItem>())
            if (container.IsKeyboardFocusWithin && container.TranslatePoint(default, this) is { } origin)
                return new MobileLayoutRect(origin.X, origin.Y, container.Bounds.Width, container.Bounds.Height);
        return null;
    }

    private void Project(int index)
    {
        _projecting = true;
        try { SelectedIndex = index >= 0 && index < _rows.Count ? index : -1; }
        finally { _projecting = false; }
    }

    private MobileListRowSnapshot? Row(int index) => index >= 0 && index < _rows.Count ? _rows[index] : null;

    private int? RowAt(MobileInputPoint point)
    {
        for (var index = 0; index < _rows.Count; index++)
            if (ContainerFromIndex(index) is { } container && container.TranslatePoint(default, this) is { } origin
                && new Rect(origin, container.Bounds.Size).Contains(new Point(point.X, point.Y)))
                return index;
        return null;
    }

    private static Control BuildRow(MobileListRowSnapshot row)
    {
        if (row.IsSeparator) return new Separator { Margin = new Thickness(0, 4) };
        var text = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        text.Children.Add(new TextBlock { Text = row.Text, TextTrimming = TextTrimming.CharacterEllipsis });
        if (row.SecondaryText.Length > 0)
            text.Children.Add(new TextBlock { Text = row.SecondaryText, FontSize = 13, Opacity = 0.6, TextTrimming = TextTrimming.CharacterEllipsis });
        var grid = new DockPanel { MinHeight = 44, IsEnabled = row.Enabled };
        if (row.CompletionVisible)
            grid.Children.Add(new TextBlock { Text = row.Completed ? "●" : "○", Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Center });
        if (row.DisclosureVisible || row.DetailVisible)
        {
            var trailing = new TextBlock { Text = row.DetailVisible ? "ⓘ" : "›", Margin = new Thickness(12, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            DockPanel.SetDock(trailing, Dock.Right);
            grid.Children.Add(trailing);
        }
        grid.Children.Add(text);
        AutomationProperties.SetName(grid, row.Text);
        return grid;
    }
}
