/*
 * A ComboBox shows a list of rows and a selection that are both pushed in through ApplyState, and
 * it reports each accepted selection through SelectionObserved. Disabled rows and separator rows
 * can never stay selected: ClampSelection maps them to -1, the SelectionChanged handler reverts
 * them, arrow keys skip them and their item containers are disabled. The _projecting flag hides
 * the view's own edits from the handler, and _tagged marks a selection that a revision drives, so
 * the report carries that revision. The drop-down is fitted to the enclosing form or window each
 * time it opens, and it closes on resize, on detach or when interaction stops.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.VisualTree;

namespace Telsaren.StdLib.Mobile;

/// <summary>Form-local iOS action sheet projected from PopupMenu state.</summary>
public sealed class MobilePopupMenuView : ComboBox, IMobileControlAdapter
{
    /// <summary>
    /// Set while the view itself rewrites ItemsSource or SelectedIndex, so the SelectionChanged
    /// handler neither reverts nor reports those changes.
    /// </summary>
    private bool _projecting;
    /// <summary>
    /// Last index accepted as selectable, or -1; a pick of a disabled or separator row snaps back
    /// to it.
    /// </summary>
    private int _lastValidSelection = -1;
    /// <summary>
    /// True only inside the revision block of ApplyState; while it is set the handler passes
    /// _revision as the third event argument and bypasses the InteractionAllowed check.
    /// </summary>
    private bool _tagged;
    private long _revision;
    private IReadOnlyList<MobileListRowSnapshot>? _rows;
    private Popup? _popup;
    private TopLevel? _root;

    public Guid ControlId { get; }
    public Guid LayoutId { get; }
    MobileInputSourceKind IMobileControlAdapter.Source => MobileInputSourceKind.PopupMenu;
    Control IMobileControlAdapter.View => this;
    /// <summary>
    /// Arguments are the selected index, the row's Id (null when nothing is selected) and the
    /// revision (null for user-driven changes).
    /// </summary>
    public event Action<int, Guid?, long?>? SelectionObserved;
    /// <summary>True when the interactive tree can accept PopupMenu activation.</summary>
    public bool InteractionAllowed => IsEffectivelyEnabled && IsEffectivelyVisible;

    protected override Type StyleKeyOverride => typeof(ComboBox);

    public MobilePopupMenuView(MobileControlViewBinding binding)
    {
        ControlId = binding.ControlId;
        LayoutId = binding.LayoutId;
        MinHeight = 44;
        Focusable = true;
        IsEditable = false;
        HorizontalContentAlignment = HorizontalAlignment.Left;
        // Separator rows render as a Separator with 4 units of vertical margin; other rows render
        // as single-line text trimmed with an ellipsis.
        ItemTemplate = new FuncDataTemplate<MobileListRowSnapshot>((row, _) => row is null ? null : row.IsSeparator ? new Separator { Margin = new Thickness(0, 4) } : new TextBlock { Text = row.Text, TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center });
        SelectionChanged += (_, _) =>
        {
            if (_projecting) return;
            // Disabled menus, Forms, and the window remain
            // non-interactive even before KeyDown or Popup.Opened fires;
            // an internal revision-tagged projection is the sole exception.
            if (!_tagged && !InteractionAllowed) return;
            // Resolves to null when nothing is selected (-1) or the index lies outside the current
            // rows.
            var row = SelectedIndex >= 0 && SelectedIndex < (_rows?.Count ?? 0) ? _rows![SelectedIndex] : null;
            if (row is not null && (!row.Enabled || row.IsSeparator))
            {
                _projecting = true; try { SelectedIndex = ClampSelection(_lastValidSelection); } finally { _projecting = false; }
                return;
            }
            // Only selectable rows and the empty selection reach this point, so
            // _lastValidSelection never holds a disabled or separator index.
            _lastValidSelection = SelectedIndex;
            SelectionObserved?.Invoke(SelectedIndex, row?.Id, _tagged ? _revision : null);
        };
        // Recomputed on every open, so the popup's limits follow the root's current size.
        DropDownOpened += (_, _) => ConstrainPopup();
        AttachedToVisualTree += (_, _) =>
        {
            _root = TopLevel.GetTopLevel(this);
            // The handler is removed again on detach, so a top level this view has left does not
            // keep it alive.
            if (_root is not null) _root.SizeChanged += RootSizeChanged;
        };
        DetachedFromVisualTree += (_, _) =>
        {
            if (_root is not null) _root.SizeChanged -= RootSizeChanged;
            _root = null;
            Dismiss();
        };
        ((IMobileControlAdapter)this).ApplyState(binding.State);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        this.GetVisualChildren().OfType<Control>().FirstOrDefault()?.Measure(finalSize);
        return base.ArrangeOverride(finalSize);
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        // Stays null if the template has no part of this name; ConstrainPopup then only sets
        // MaxDropDownHeight.
        _popup = e.NameScope.Find<Popup>("PART_Popup");
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Up or Down without Alt while the list is closed walks the selection; Alt combinations
        // and keys pressed while the list is open go to the base ComboBox.
        if (!IsDropDownOpen && !e.KeyModifiers.HasFlag(KeyModifiers.Alt)
            && e.Key is Key.Down or Key.Up)
        {
            var direction = e.Key == Key.Down ? 1 : -1;
            // With nothing selected, Down starts at row 0 and Up starts at the last row.
            var index = SelectedIndex < 0
                ? (direction > 0 ? 0 : (_rows?.Count ?? 0) - 1)
                : SelectedIndex + direction;
            // Skips disabled and separator rows, e.g. rows [A, separator, C] with A selected: Down
            // tests index 1, skips it, and selects 2. If no row qualifies, the selection stays and
            // the key is still consumed.
            while (index >= 0 && index < (_rows?.Count ?? 0))
            {
                var candidate = _rows![index];
                if (candidate is not null && candidate.Enabled && !candidate.IsSeparator)
                {
                    SelectedIndex = index;
                    break;
                }
                index += direction;
            }
            e.Handled = true;
            return;
        }
        base.OnKeyDown(e);
    }

    protected override void PrepareContainerForItemOverride(Control container, object? item, int index)
    {
        base.PrepareContainerForItemOverride(container, item, index);
        if (item is not MobileListRowSnapshot row) return;
        container.IsEnabled = row.Enabled && !row.IsSeparator;
        if (container is ComboBoxItem comboItem)
        {
            // Separator containers are 9 units high and other rows 44; the row text becomes the
            // automation name.
            comboItem.MinHeight = row.IsSeparator ? 9 : 44;
            AutomationProperties.SetName(comboItem, row.Text);
        }
    }

    private void RootSizeChanged(object? sender, SizeChangedEventArgs args) => Dismiss();

    protected override void OnPropertyChanged(Avalonia.AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property == BoundsProperty && IsDropDownOpen) Dismiss();
    }

    /// <summary>Keep the real popup inside its Form/window.</summary>
    private void ConstrainPopup()
    {
        // Bounds come from the nearest MobileFormContentHost, else the top level, else this
        // control.
        var root = this.GetVisualAncestors().OfType<MobileFormContentHost>().FirstOrDefault() as Control ?? TopLevel.GetTopLevel(this) as Control ?? this;
        // Example: root height 600 gives available 584, and MaxDropDownHeight becomes Clamp(556,
        // 44, 360) = 360; root height 100 gives 84 and a cap of 56.
        var available = Math.Max(44, root.Bounds.Height - 16);
        var availableWidth = Math.Max(44, root.Bounds.Width - 32);
        MaxDropDownHeight = Math.Clamp(available - 28, 44, 360);
        if (_popup?.Child is not { } sheet) return;
        _popup.MaxWidth = availableWidth;
        _popup.MaxHeight = available;
        sheet.MaxHeight = available;
        // The 360 dp cap belongs to the scroller, not the chrome.
        if (sheet.GetVisualDescendants().OfType<ScrollViewer>().FirstOrDefault() is { } scroller)
            scroller.MaxHeight = MaxDropDownHeight;
        // The sheet is measured first so that its real height, capped at available, decides how
        // far the top may be pushed up.
        sheet.Measure(new Size(availableWidth, available));
        var desired = Math.Min(available, sheet.DesiredSize.Height);
        var origin = this.TranslatePoint(new Point(), root) ?? new Point();
        // Opens just below the control, kept 8 units inside the root, e.g. origin.Y 400, height
        // 44, desired 300 in a 600 root: 444 is clamped to 292.
        var top = Math.Clamp(origin.Y + Bounds.Height,
            8, Math.Max(8, root.Bounds.Height - desired - 8));
        _popup.PlacementTarget = root;
        _popup.Placement = PlacementMode.AnchorAndGravity;
        // A 1×1 anchor at the control's right edge, held 8 units inside the root's width; with a
        // TopLeft anchor and BottomLeft gravity the sheet grows down and to the left of it, and
        // only horizontal slide or resize is allowed.
        _popup.PlacementRect = new Rect(new Point(Math.Min(root.Bounds.Width - 8, origin.X + Bounds.Width), top), new Size(1, 1));
        _popup.PlacementAnchor = Avalonia.Controls.Primitives.PopupPositioning.PopupAnchor.TopLeft;
        _popup.PlacementGravity = Avalonia.Controls.Primitives.PopupPositioning.PopupGravity.BottomLeft; _popup.PlacementConstraintAdjustment = Avalonia.Controls.Primitives.PopupPositioning.PopupPositionerConstraintAdjustment.SlideX | Avalonia.Controls.Primitives.PopupPositioning.PopupPositionerConstraintAdjustment.ResizeX;
    }

    public void Dismiss() => IsDropDownOpen = false;

    void IMobileControlAdapter.ApplyState(MobileControlVisualState state)
    {
        IsEnabled = state.Enabled;
        IsVisible = state.Visible;
        MobileLabelView.ApplyAccessibility(this, state);
        // A disabled/hidden PopupMenu cannot remain summoned.
        if (!InteractionAllowed) Dismiss();
        // Rows are rebuilt only when a different list instance arrives; the same instances keep
        // the current items and selection.
        if (!_hasProjection || !ReferenceEquals(_projectedDetails, state.ListRowDetails) || !ReferenceEquals(_texts, state.ListRows))
        {
            Dismiss();
            _projecting = true;
            try
            {
                _hasProjection = true;
                _projectedDetails = state.ListRowDetails; _texts = state.ListRows;
                // Detailed rows are used only when they are non-empty and match ListRows in count;
                // otherwise plain rows are built from the texts, with new Ids on each rebuild.
                _rows = (state.ListRowDetails is { Count: > 0 } details && details.Count == state.ListRows?.Count ? details : null) ?? (state.ListRows ?? Array.Empty<string>()).Select(text => new MobileListRowSnapshot(Guid.NewGuid(), text, "", "", null, false, false, false, false, null, null, false, true, false)).ToArray();
                ItemsSource = _rows; SelectedIndex = ClampSelection(state.ListSelectedIndex);
                _lastValidSelection = SelectedIndex;
            }
            finally { _projecting = false; }
        }
        if (state.SelectionRevision is { } revision)
        {
            _tagged = true; _revision = revision;
            // When a new revision is applied, the selection is reported even if it matches the
            // rebuilt one; an unchanged index fires no SelectionChanged, so it is reported here.
            var index = ClampSelection(state.ListSelectedIndex);
            // Setting the same index raises no SelectionChanged, so an unchanged index is reported
            // directly; a changed one goes through the handler with _tagged set.
            try { if (index == SelectedIndex) SelectionObserved?.Invoke(index, index >= 0 ? _rows![index].Id : null, revision); else SelectedIndex = index; }
            finally { _tagged = false; }
        }
    }

    private bool _hasProjection;
    private IReadOnlyList<MobileListRowSnapshot>? _projectedDetails;
    private IReadOnlyList<string>? _texts;

    /// <summary>
    /// Returns the index only if it names an enabled non-separator row, else -1; e.g. 5 with three
    /// rows, or the index of a separator, gives -1.
    /// </summary>
    private int ClampSelection(int index) =>
        index >= 0 && index < (_rows?.Count ?? 0) && _rows![index] is { Enabled: true, IsSeparator: false } ? index : -1;

    /// <summary>
    /// Typography tokens have no effect on this view.
    /// </summary>
    void IMobileControlAdapter.ApplyTypography(string textScaleToken) { }
}
