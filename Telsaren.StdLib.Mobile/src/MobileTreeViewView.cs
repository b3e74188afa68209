/*
 * Adapts an Avalonia TreeView to the mobile control contract: state snapshots are reconciled into
 * a live tree of MobileTreeViewItem objects, and user selection, expansion and row taps are
 * reported back through three events. While the control is detached from the logical tree, its
 * content is a static StackPanel preview built straight from the snapshot, and on attach it swaps
 * in the native tree. Two flags mark programmatic changes, so a projection raises no observed
 * events and a tagged selection echoes its revision. The height is always the visible row count
 * times RowHeight, whichever content is shown.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.VisualTree;

namespace Telsaren.StdLib.Mobile;

public sealed class MobileTreeViewView : ContentControl, IMobileControlAdapter
{
    private readonly ObservableCollection<MobileTreeViewItem> _roots = new();
    private readonly TreeView _native = new();
    /// <summary>
    /// True only while Reconcile and the selection that follows it run, so HandleSelectionChanged
    /// and HandleItemChanged stay silent about changes made by the snapshot itself.
    /// </summary>
    private bool _applyingProjection;
    private bool _applyingTaggedSelection;
    /// <summary>
    /// Revision reported with selections raised during ApplyTaggedSelection; it is not cleared
    /// afterwards, only the flag is.
    /// </summary>
    private long _echoRevision;
    private MobileTreeNodeSnapshot? _tree;
    private bool _logicallyAttached;
    public const double RowHeight = 44;
    /// <summary>
    /// Default 0, not inherited, one-way by default; only RefreshVisibleRows writes it through the
    /// private setter.
    /// </summary>
    public static readonly StyledProperty<int> VisibleRowsProperty = AvaloniaProperty.Register<MobileTreeViewView, int>(nameof(VisibleRows), 0, false, BindingMode.OneWay);
    private Geometry? _chevronGeometry;

    public MobileTreeViewView(MobileControlViewBinding binding)
    {
        ArgumentNullException.ThrowIfNull(binding);
        ControlId = binding.ControlId;
        LayoutId = binding.LayoutId;
        _native.Focusable = true;
        _native.Margin = new(0);
        _native.ItemsSource = _roots;
        // The template reads Children as each item's child list, and passes this control as owner
        // so header bitmaps can be created for it.
        _native.ItemTemplate = new FuncTreeDataTemplate<MobileTreeViewItem>((item, _) => BuildHeader(item, this), item => item.Children);
        _native.SelectionChanged += (_, _) => HandleSelectionChanged();
        _native.ContainerPrepared += (_, e) => WireContainer(e.Container);
        // handledEventsToo is needed because TreeViewItem marks pointer events handled, and row
        // taps must still be reported.
        _native.AddHandler(InputElement.PointerReleasedEvent, HandleNodePointerReleased, RoutingStrategies.Bubble, handledEventsToo: true);
        Focusable = true;
        // TreeView only handles selection/movement keys when its own item containers
        // already have focus. Forward focus from the outer control to the native tree.
        AddHandler(InputElement.GotFocusEvent, (_, e) => { if (ReferenceEquals(e.Source, this) && _logicallyAttached && _native.IsVisible && _native.IsEnabled) _native.Focus(NavigationMethod.Unspecified); }, RoutingStrategies.Bubble, handledEventsToo: false);
        ((IMobileControlAdapter)this).ApplyState(binding.State);
    }

    public Guid ControlId { get; }
    public Guid LayoutId { get; }
    MobileInputSourceKind IMobileControlAdapter.Source => MobileInputSourceKind.TreeView;
    Control IMobileControlAdapter.View => this;
    public bool InteractionAllowed => IsEnabled && IsVisible && _native.IsEnabled && _native.IsVisible;
    public int VisibleRows { get => GetValue(VisibleRowsProperty); private set => SetValue(VisibleRowsProperty, value); }
    public event Action<Guid?, long?>? SelectionObserved;
    public event Action<Guid, bool>? ExpansionObserved;
    public event Action<Guid>? NodePressedObserved;

    protected override void OnAttachedToLogicalTree(LogicalTreeAttachmentEventArgs e)
    {
        base.OnAttachedToLogicalTree(e);
        _logicallyAttached = true;
        Content = _native;
    }

    protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
    {
        _logicallyAttached = false;
        // The flag is cleared first; the preview is rebuilt only when the native tree was the
        // content, and is set to null if no snapshot has arrived yet.
        if (ReferenceEquals(Content, _native)) Content = _tree is null ? null : BuildDesignerRows(_tree);
        base.OnDetachedFromLogicalTree(e);
    }

    void IMobileControlAdapter.ApplyState(MobileControlVisualState state)
    {
        IsEnabled = state.Enabled;
        IsVisible = state.Visible;
        _native.IsEnabled = state.Enabled;
        _native.IsVisible = state.Visible;
        MobileLabelView.ApplyAccessibility(this, state);
        MobileLabelView.ApplyAccessibility(_native, state);
        // The reference comparison means a new snapshot instance is needed to update the tree;
        // reapplying the same instance skips reconciliation and selection.
        if (state.Tree is { } tree && !ReferenceEquals(_tree, tree))
        {
            _tree = tree;
            _applyingProjection = true;
            try { Reconcile(_roots, tree.Children, null); ApplySelection(state.TreeSelectedNodeId); }
            finally { _applyingProjection = false; }
            RefreshVisibleRows();
            // Detached controls have no native tree in Content, so the preview must be rebuilt for
            // each new snapshot.
            if (!_logicallyAttached) Content = BuildDesignerRows(tree);
        }
        // This runs after any projection, so the selection change it may cause is reported with
        // the revision instead of being suppressed.
        if (state.TreeSelectionRevision is { } revision) ApplyTaggedSelection(state.TreeSelectedNodeId, revision);
    }
    void IMobileControlAdapter.ApplyTypography(string textScaleToken) { }
    public void ApplyTaggedSelection(Guid? nodeId, long revision)
    {
        _applyingTaggedSelection = true; _echoRevision = revision;
        try { ApplySelection(nodeId); }
        finally { _applyingTaggedSelection = false; }
    }
    protected override Size MeasureOverride(Size availableSize)
    {
        // An infinite width, as inside a horizontal scroller, measures as 0 rather than
        // propagating infinity.
        var width = double.IsFinite(availableSize.Width) ? Math.Max(0, availableSize.Width) : 0;
        // For example, three roots with one expanded holding two children give 5 rows, so 220.
        var height = CountVisible(_roots) * RowHeight;
        // The native tree is only measured while attached; the preview or a null content is
        // measured at any time.
        if (_logicallyAttached || !ReferenceEquals(Content, _native)) base.MeasureOverride(new Size(width, height));
        return new Size(width, height);
    }
    public IReadOnlyList<MobileTreeViewItem> RootItems => _roots;
    public TreeView NativeTree => _native;
    private Guid? SelectedNodeId => _native.SelectedItem is MobileTreeViewItem item ? item.NodeId : null;

    private void HandleSelectionChanged()
    {
        if (_applyingProjection) return;
        // A null node id means nothing is selected.
        SelectionObserved?.Invoke(SelectedNodeId, _applyingTaggedSelection ? _echoRevision : null);
    }
    private static Control BuildHeader(MobileTreeViewItem item, MobileTreeViewView owner)
    {
        const double headerIconSize = 29;
        var icon = new Image { Width = headerIconSize, Height = headerIconSize, Stretch = Stretch.Uniform, VerticalAlignment = VerticalAlignment.Center, Margin = new(0, 0, 14, 0) };
        var label = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center };
        label.Bind(TextBlock.TextProperty, CompiledBinding.Create<MobileTreeViewItem, string>(value => value.Text));
        var grid = new Grid { ColumnDefinitions = new() { new() { Width = new(0, GridUnitType.Auto) }, new() { Width = new(1, GridUnitType.Star) } } };
        Grid.SetColumn(label, 1);
        // Icon changes on the item replace the bitmap in place, so the header is not rebuilt.
        item.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(MobileTreeViewItem.Icon)) ApplyHeaderIcon(icon, item.Icon, owner); };
        ApplyHeaderIcon(icon, item.Icon, owner);
        grid.Children.Add(icon); grid.Children.Add(label);
        return grid;
    }

    private static void ApplyHeaderIcon(Image icon, MobileImagePayload? payload, MobileTreeViewView owner)
    {
        // The old bitmap is detached from the Image before disposal so the control never renders a
        // disposed source.
        var previous = icon.Source as Bitmap;
        icon.Source = null;
        previous?.Dispose();
        if (payload is null) { icon.IsVisible = false; return; }
        const double headerIconSize = 29;
        icon.Source = MobileDisplayBitmap.Create(payload, owner, headerIconSize);
        icon.IsVisible = true;
    }
    private void WireContainer(Control? container)
    {
        if (container is not TreeViewItem header) return;
        // Nested containers are prepared by their parent item rather than by the TreeView, so
        // wiring recurses to reach every level.
        header.ContainerPrepared += (_, e) => WireContainer(e.Container);
        // Indent grows 16 per level: a level 2 item gets a left padding of 40.
        header.Padding = new Thickness(8 + (header.Level * 16), 0, 8, 0);
        header.Bind(TreeViewItem.IsExpandedProperty, CompiledBinding.Create<MobileTreeViewItem, bool>(value => value.Expanded, null, null, BindingMode.TwoWay));
        // Removing before adding keeps at most one handler per item when a container is prepared
        // again for the same item.
        if (header.DataContext is MobileTreeViewItem item) { item.PropertyChanged -= HandleItemChanged; item.PropertyChanged += HandleItemChanged; }
    }
    private void HandleItemChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (sender is not MobileTreeViewItem item || e.PropertyName != nameof(MobileTreeViewItem.Expanded)) return;
        RefreshVisibleRows();
        // RefreshVisibleRows still runs during projection so height follows snapshot expansion,
        // but only user expansion is reported.
        if (!_applyingProjection) ExpansionObserved?.Invoke(item.NodeId, item.Expanded);
    }

    private void HandleNodePointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        // Only left-button releases on an enabled, visible control count as presses.
        if (!InteractionAllowed
            || e.GetCurrentPoint(_native).Properties.PointerUpdateKind != PointerUpdateKind.LeftButtonReleased
            || e.Source is not Visual source)
            return;
        // The converted header owns the whole row; the chevron is not a separate
        // Cupertino tap target on mobile.
        if (source.FindAncestorOfType<TreeViewItem>(includeSelf: true)?.DataContext
            is MobileTreeViewItem item)
            NodePressedObserved?.Invoke(item.NodeId);
    }
    private void ApplySelection(Guid? nodeId) => _native.SelectedItem = nodeId is { } id ? Find(id, _roots) : null;
    /// <summary>
    /// Depth-first pre-order search that descends into collapsed children too, returning the first
    /// match or null.
    /// </summary>
    private static MobileTreeViewItem? Find(Guid id, IEnumerable<MobileTreeViewItem> nodes)
    {
        foreach (var node in nodes)
        {
            if (node.NodeId == id) return node;
            if (Find(id, node.Children) is { } match) return match;
        }
        return null;
    }
    /// <summary>
    /// Matches items to snapshot nodes by id within one sibling list only; a node that changes
    /// parent is removed and detached from its old list and created anew under the new parent.
    /// </summary>
    private void Reconcile(ObservableCollection<MobileTreeViewItem> list, IReadOnlyList<MobileTreeNodeSnapshot> target, MobileTreeViewItem? parent)
    {
        var ids = target.Select(node => node.Id).ToHashSet();
        // Iterating backwards keeps indices valid while removing.
        for (var i = list.Count - 1; i >= 0; --i) if (!ids.Contains(list[i].NodeId)) { Detach(list[i]); list.RemoveAt(i); }
        // After this pass positions 0 to target.Count-1 hold items in snapshot order; Parent is
        // set only on newly inserted items.
        for (var i = 0; i < target.Count; ++i)
        {
            var snapshot = target[i];
            var existing = IndexOf(list, snapshot.Id);
            if (existing == -1) list.Insert(i, new MobileTreeViewItem { NodeId = snapshot.Id, Parent = parent });
            else if (existing != i) list.Move(existing, i);
        }
        // Properties are copied after ordering so moves happen before nested reconciliation;
        // Expanded changes raise HandleItemChanged while projection is still flagged.
        for (var i = 0; i < target.Count; ++i)
        {
            var item = list[i]; var snapshot = target[i];
            item.Text = snapshot.Text;
            item.Icon = snapshot.Icon;
            item.Expanded = snapshot.Expanded;
            Reconcile(item.Children, snapshot.Children, item);
        }
    }
    private static int IndexOf(IEnumerable<MobileTreeViewItem> list, Guid id)
    {
        var i = 0; foreach (var item in list) { if (item.NodeId == id) return i; ++i; } return -1;
    }
    /// <summary>
    /// Unsubscribes the whole removed subtree so detached items no longer drive row counts or
    /// expansion events.
    /// </summary>
    private void Detach(MobileTreeViewItem node)
    {
        node.PropertyChanged -= HandleItemChanged;
        foreach (var child in node.Children) Detach(child);
        node.Parent = null;
    }
    private void RefreshVisibleRows()
    {
        var count = CountVisible(_roots);
        // The property is written only on change, but measure is always invalidated because the
        // native tree may need relayout anyway.
        if (VisibleRows != count) VisibleRows = count;
        InvalidateMeasure();
    }
    private static int CountVisible(IEnumerable<MobileTreeViewItem> nodes)
    {
        var count = 0;
        // Children of a collapsed node are skipped even if they are themselves expanded.
        foreach (var node in nodes) { ++count; if (node.Expanded) count += CountVisible(node.Children); }
        return count;
    }
    private Control BuildDesignerRows(MobileTreeNodeSnapshot tree)
    {
        var rows = new StackPanel();
        foreach (var child in tree.Children) Build(rows, child, 0);
        return rows;
    }
    /// <summary>
    /// A failed lookup leaves the cache null, so it is retried; a found geometry is kept for the
    /// current theme variant at lookup time.
    /// </summary>
    private Geometry? ChevronGeometry => _chevronGeometry ??= this.TryFindResource("CupertinoChevronRightGeometry", ActualThemeVariant, out var resource) ? resource as Geometry : null;
    private void Build(StackPanel rows, MobileTreeNodeSnapshot node, int depth)
    {
        const double headerIconSize = 29;
        // Rows mirror the native header padding, 8 plus 16 per depth.
        var row = new Border { MinHeight = RowHeight, Padding = new(8 + depth * 16, 0, 16, 0), Background = Brushes.Transparent };
        var grid = new Grid { ColumnDefinitions = new() { new() { Width = new(0, GridUnitType.Auto) }, new() { Width = new(1, GridUnitType.Star) } } };
        if (node.Children.Count > 0)
        {
            // The chevron rotates 90 degrees about its center when the node is expanded.
            var chevron = new Avalonia.Controls.Shapes.Path { Data = ChevronGeometry, Width = 16, Height = 16, VerticalAlignment = VerticalAlignment.Center, RenderTransform = new RotateTransform { Angle = node.Expanded ? 90 : 0 }, RenderTransformOrigin = RelativePoint.Center, StrokeThickness = 2 };
            chevron.Bind(Shape.StrokeProperty, this.GetResourceObservable("CupertinoTertiaryLabelBrush"));
            grid.Children.Add(chevron);
        }
        var text = new TextBlock { Text = node.Text, TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center };
        if (node.Icon is { } iconPayload)
        {
            // A leaf's icon is shifted 24 so it lines up past the chevron column that parent rows
            // have.
            var icon = new Image { Source = MobileDisplayBitmap.Create(iconPayload, this, headerIconSize), Width = headerIconSize, Height = headerIconSize, Stretch = Stretch.Uniform, VerticalAlignment = VerticalAlignment.Center, Margin = new(node.Children.Count > 0 ? 0 : 24, 0, 14, 0) };
            grid.Children.Add(icon);
        }
        else
        {
            text.Margin = new(node.Children.Count > 0 ? 0 : 24, 0, 0, 0);
        }
        Grid.SetColumn(text, 1);
        // The designer preview has no mobile resource scope; keep labels styled.
        text.Bind(TextElement.ForegroundProperty, this.GetResourceObservable("CupertinoLabelBrush"));
        text.Bind(TextElement.FontSizeProperty, this.GetResourceObservable("CupertinoFontSize17"));
        grid.Children.Add(text);
        row.Child = grid; rows.Children.Add(row);
        // Collapsed subtrees are left out, matching CountVisible.
        if (node.Expanded) foreach (var child in node.Children) Build(rows, child, depth + 1);
    }
}
