/*
 * Lays out a mobile screen in two passes. Plan turns the projection's primary and secondary
 * control lists into rows that have widths but no heights. A row can be a full-width leaf, a
 * side-by-side container whose cells wrap into lines, or an expander with stacked children, and
 * cells can hold columns of their own. Width-constrained notices go into one list that is passed
 * down and appended to. The caller then measures every planned control at its assigned width and
 * passes those heights to Arrange with the same revision. Arrange stacks everything vertically,
 * clamps the scroll offset and clips each entry to the viewport. RevealFocus works on that result
 * and picks a scroll offset that shows a focused row around keyboard rectangles.
 */
using System.Runtime;

namespace Telsaren.Mobile.Layout;

public static class MobileStackLayout
{
    /// <summary>
    /// Height kept by a row, column or expander body that has no planned children when
    /// reserveEmptyRows is set, so the empty container still takes up vertical space.
    /// </summary>
    public const double EmptyRowPlaceholderHeight = 44d;
    /// <summary>
    /// Inset applied on both sides of an expander's body. Children are planned at the row width
    /// minus twice this value, and ExpanderEntries shifts them right by this value. For example, a
    /// 320-wide row gives its children 288.
    /// </summary>
    public const double ExpanderContentInset = 16d;
    /// <summary>
    /// Width given to a column cell whose natural width is zero when reserveEmptyRows is set. Like
    /// any column width, it is still capped at the row width.
    /// </summary>
    public const double EmptyColumnPlaceholderWidth = 120d;
    /// <summary>
    /// Margin added above and below the focused rectangle before RevealFocus judges whether it is
    /// visible.
    /// </summary>
    private const double FocusRevealMargin = 8d;

    /// <summary>
    /// Entry point of the width pass. The returned plan carries the revision, and Arrange rejects
    /// heights measured for any other revision.
    /// </summary>
    public static MobileStackWidthPlan Plan(MobileLayoutRuntimeProjection projection, MobileLayoutEnvironment environment,
        long revision, IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic, bool reserveEmptyRows = false)
    {
        ArgumentNullException.ThrowIfNull(projection);
        ArgumentNullException.ThrowIfNull(intrinsic);
        var geometry = MobileContentGeometry.Resolve(environment, projection.Spacing);
        // Diagnostics from resolving the geometry start the notice list, so they come before any
        // width-constrained notices in the plan.
        var notes = geometry.Diagnostics.ToList();
        // When the geometry is empty the plan has no rows, and Arrange then returns no rows
        // either.
        if (geometry.IsEmpty) return new(revision, environment.Interaction.MinimumTouchTarget, geometry, [], notes);

        var rows = new List<MobilePlannedRow>();
        var tables = MobileContainerTables.From(projection);
        // Primary rows are appended before secondary rows. Arrange stacks rows in list order and
        // inserts the inter-group gap where the group changes.
        Plan(projection.PrimaryControlIds, MobileLayoutGroupSlot.Primary, projection.PrimaryGroupSize);
        Plan(projection.SecondaryControlIds, MobileLayoutGroupSlot.Secondary, projection.SecondaryGroupSize);
        return new(revision, environment.Interaction.MinimumTouchTarget, geometry, rows, notes);

        void Plan(IReadOnlyList<Guid> ids, MobileLayoutGroupSlot group, MobileLayoutGroupSize groupSize)
        {
            // Each group is capped at its preferred maximum width and centred in the padded area.
            // For example, with a padded width of 400 and a maximum of 320, boundedWidth is 320
            // and rowX is 40. When the maximum is larger than the padded width, rowX is 0. rowX is
            // relative to the padded area, and Arrange later adds the padded origin.
            var boundedWidth = Math.Min(geometry.Padded.Width, groupSize.PreferredMaximumWidth);
            var rowX = (geometry.Padded.Width - boundedWidth) / 2d;
            rows.AddRange(PlanGroupRows(ids, group, projection.Sizing, tables, intrinsic, environment.Interaction,
                environment.Direction, rowX, boundedWidth, notes, reserveEmptyRows));
        }
    }

    /// <summary>
    /// Plans one group's top-level rows: a row container lays its children side by side, an expander stacks its
    /// expanded children beneath its header, and a leaf control is sized and aligned within the group width.
    /// </summary>
    internal static IReadOnlyList<MobilePlannedRow> PlanGroupRows(IReadOnlyList<Guid> ids, MobileLayoutGroupSlot group,
        IReadOnlyDictionary<Guid, MobileControlSizing> sizing, MobileContainerTables containers,
        IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic, MobileInteractionMetrics interaction,
        MobileLayoutDirection direction, double rowX, double rowWidth, List<MobileLayoutNotice> notes,
        bool reserveEmptyRows = false)
    {
        // Every row frame here has a height of 0. Arrange replaces it with the measured height.
        var rows = new List<MobilePlannedRow>();
        // Each id is looked up in the row table first, then in the expander table. Anything found
        // in neither is treated as a leaf and must have both an intrinsic measurement and a sizing
        // entry, or the method throws.
        foreach (var id in ids)
            if (containers.Rows.TryGetValue(id, out var row))
            {
                var cells = PlanRowCells(row, sizing, containers, intrinsic, interaction, direction, rowWidth, notes,
                    reserveEmptyRows);
                // A row container whose children are all hidden produces no cells. It is dropped
                // unless empty rows are reserved, in which case it becomes a placeholder row with
                // no cells.
                if (cells.Count == 0)
                {
                    if (reserveEmptyRows) // Empty row container placeholder
                        rows.Add(new(id, group, new(rowX, 0, rowWidth, 0), false, row.Sizing, null,
                            EmptyRowPlaceholderHeight, null));
                    continue;
                }

                rows.Add(new(id, group, new(rowX, 0, rowWidth, 0), false, row.Sizing, cells, null, null));
            }
            else if (containers.Expanders.TryGetValue(id, out var expander))
            {
                // The expander's own intrinsic measurement decides its visibility, so a hidden
                // expander drops its whole subtree without planning its children.
                var header = ValidatedIntrinsic(id, intrinsic);
                if (!header.Visible) continue;
                MobilePlannedExpander? expanded = null;
                // A collapsed expander keeps expanded as null, so Arrange sizes it as a header
                // only.
                if (header.Expanded)
                {
                    var children = PlanStackedChildren(expander.ChildIds, rowWidth - ExpanderContentInset * 2,
                        sizing, containers, intrinsic, interaction, direction, notes, reserveEmptyRows);
                    // Children that are present are stored. An expanded expander with no planned
                    // children gets a reserved content height only under reserveEmptyRows;
                    // otherwise both are null and the expander measures as its header.
                    expanded = new(id, expander.Sizing.ChildSpacing, children.Count > 0 ? children : null,
                        children.Count == 0 && reserveEmptyRows ? EmptyRowPlaceholderHeight : null);
                }

                // Expander rows are always marked interactive, so Arrange raises their header
                // height to at least the minimum touch target.
                rows.Add(new(id, group, new(rowX, 0, rowWidth, 0), true, null, null, null, expanded));
            }
            else
            {
                var intrinsicValue = ValidatedIntrinsic(id, intrinsic);
                if (!intrinsicValue.Visible) continue;
                if (!sizing.TryGetValue(id, out var controlSizing))
                    throw Invalid(id, "Missing control sizing");
                // The bounds come from the interaction metrics for this control's sizing and
                // interactivity. Every width mode below is kept inside them, except that Fill
                // applies only the maximum.
                var (minimum, maximum) = interaction.WidthBounds(controlSizing, intrinsicValue.Interactive);
                // This notice records a minimum that cannot fit. Layout continues, and the width
                // is capped at the row width further down.
                if (minimum > rowWidth)
                    notes.Add(new("mob.layout.width-constrained", id, minimum, rowWidth));
                // Fill takes the whole row width up to the maximum. Preferred clamps the preferred
                // width, which is required here. Any other mode clamps the intrinsic width. Each
                // result is then checked against the row width.
                var width = controlSizing.WidthMode switch
                {
                    MobileWidthMode.Fill => Math.Min(rowWidth, maximum),
                    MobileWidthMode.Preferred => Math.Clamp(controlSizing.PreferredWidth ??
                                                            throw Invalid(id, "Missing preferred width"), minimum,
                        maximum),
                    _ => Math.Clamp(intrinsicValue.Width, minimum, maximum)
                };
                // A width larger than the row is reported and cut down to fit. A control whose
                // minimum already exceeded the row can therefore add two notices, one for the
                // minimum and one for the width.
                if (width > rowWidth)
                {
                    notes.Add(new("mob.layout.width-constrained", id, width, rowWidth));
                    width = rowWidth;
                }

                var remainder = rowWidth - width;
                var ltr = direction == MobileLayoutDirection.LeftToRight;
                // Start and End swap with direction. For example, with rowX 40, rowWidth 320 and
                // width 200, the remainder is 120. Centre gives 100. End gives 160 left-to-right
                // and 40 right-to-left. The default case gives 40 left-to-right and 160
                // right-to-left.
                var x = controlSizing.HorizontalAlignment switch
                {
                    MobileHorizontalAlignment.Centre => rowX + remainder / 2d,
                    MobileHorizontalAlignment.End => rowX + (ltr ? remainder : 0),
                    _ => rowX + (ltr ? 0 : remainder)
                };
                rows.Add(new(id, group, new(x, 0, width, 0), intrinsicValue.Interactive, null, null, null, null));
            }

        return rows;
    }

    /// <summary>
    /// A column or row is visible when any of its children is, recursively; any other control uses its own measured
    /// visibility.
    /// </summary>
    internal static bool ContainerChildVisible(Guid id, MobileContainerTables containers,
        IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic)
    {
        // Containers have no visibility of their own. A column or row with no children, or with
        // only hidden children, counts as hidden. Because Any stops at the first visible child,
        // later siblings are not validated by this call.
        if (containers.Columns.TryGetValue(id, out var column))
            return column.ChildIds.Any(childId => ContainerChildVisible(childId, containers, intrinsic));
        if (containers.Rows.TryGetValue(id, out var nestedRow))
            return nestedRow.ChildIds.Any(childId => ContainerChildVisible(childId, containers, intrinsic));
        return ValidatedIntrinsic(id, intrinsic).Visible;
    }

    /// <summary>Positions one container's side-by-side children within its assigned slot, growing fill cells equally.</summary>
    /// <param name="reserveEmptyRows">Empty columns hold a minimum width.</param>
    internal static IReadOnlyList<MobilePlannedCell> PlanRowCells(MobileRowProjection row,
        IReadOnlyDictionary<Guid, MobileControlSizing> sizing, MobileContainerTables containers,
        IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic, MobileInteractionMetrics interaction,
        MobileLayoutDirection direction, double rowWidth, List<MobileLayoutNotice> notes, bool reserveEmptyRows = false)
    {
        // Cells are laid out in one of two ways: a fixed column grid when the row sizing gives a
        // column count, or otherwise greedy wrapping of children into lines. Cell x values are
        // relative to the start of the row.
        var spacing = row.Sizing.ChildSpacing;
        if (row.Sizing.Columns is { } columns)
        {
            // Every grid cell has the same width. For example, a 320 row with 3 columns and
            // spacing 10 gives (320 - 20) / 3 = 100. A negative result is floored at 0.
            var cellWidth = Math.Max(0, (rowWidth - (columns - 1) * spacing) / columns);
            var ltr = direction == MobileLayoutDirection.LeftToRight;
            var gridCells = new List<MobilePlannedCell>();
            var index = 0;
            foreach (var childId in row.ChildIds)
            {
                // Hidden children do not use up a grid index, so the visible children fill the
                // grid with no gaps.
                if (!ChildPlanned(childId)) continue;
                // Only leaves are checked against the cell width here. Column children instead
                // have their contents planned at the cell width inside PlannedCell.
                if (!containers.Columns.ContainsKey(childId))
                {
                    // A leaf whose minimum width exceeds its cell is reported rather than rejected.
                    var cellIntrinsic = ValidatedIntrinsic(childId, intrinsic);
                    if (!sizing.TryGetValue(childId, out var cellSizing))
                        throw Invalid(childId, "Missing control sizing");
                    var minimum = interaction.WidthBounds(cellSizing, cellIntrinsic.Interactive).Minimum;
                    if (minimum > cellWidth)
                        notes.Add(new("mob.layout.width-constrained", childId, minimum, cellWidth));
                }

                var position = index % columns * (cellWidth + spacing);
                var x = ltr ? position : rowWidth - position - cellWidth;
                gridCells.Add(PlannedCell(childId, index / columns, x, cellWidth));
                index++;
            }

            return gridCells;
        }

        // Flow layout builds lines greedily. A child starts a new line when adding it, plus the
        // spacing in front of it, would overflow the current line. occupiedByLine keeps each
        // line's used width, spacing included, so fill children can share what is left.
        var lines = new List<List<ChildSlot>>();
        var occupiedByLine = new List<double>();
        var current = new List<ChildSlot>();
        var used = 0d;
        foreach (var childId in row.ChildIds)
        {
            if (!ChildPlanned(childId)) continue;
            if (containers.Columns.TryGetValue(childId, out var column))
            {
                // A column's flow width is its natural width, meaning its widest visible child,
                // rather than the row width.
                var contentWidth = ColumnNaturalWidth(column, sizing, containers, intrinsic, interaction);
                if (contentWidth <= 0 && reserveEmptyRows) // Empty column placeholder
                    contentWidth = EmptyColumnPlaceholderWidth;
                if (contentWidth > rowWidth)
                {
                    notes.Add(new("mob.layout.width-constrained", childId, contentWidth, rowWidth));
                    contentWidth = rowWidth;
                }

                // Every child is capped at the row width before this test, so a child that starts
                // a fresh line always fits, and no line is ever left empty.
                if (current.Count > 0 && used + spacing + contentWidth > rowWidth)
                    Break();
                if (current.Count > 0) used += spacing;
                current.Add(new(childId, contentWidth, false, false));
                used += contentWidth;
                continue;
            }

            if (!sizing.TryGetValue(childId, out var childSizing))
                throw Invalid(childId, "Missing control sizing");
            var childIntrinsic = ValidatedIntrinsic(childId, intrinsic);
            // Fill children count as zero width while lines are being broken, and only their
            // spacing counts. Their real width comes from the leftover width once each line is
            // complete. Testing Count > 1 after the add has the same effect as testing Count > 0
            // before it.
            if (childSizing.WidthMode == MobileWidthMode.Fill)
            {
                // A fill child forces a new line only when the spacing alone would not fit.
                if (current.Count > 0 && used + spacing > rowWidth) Break();
                current.Add(new(childId, 0, true, childIntrinsic.Interactive));
                if (current.Count > 1) used += spacing;
                continue;
            }

            var (minimum, maximum) = interaction.WidthBounds(childSizing, childIntrinsic.Interactive);
            if (minimum > rowWidth)
                notes.Add(new("mob.layout.width-constrained", childId, minimum, rowWidth));
            var width = childSizing.WidthMode switch
            {
                MobileWidthMode.Preferred => Math.Clamp(childSizing.PreferredWidth ??
                                                        throw Invalid(childId, "Missing preferred width"), minimum,
                    maximum),
                _ => Math.Clamp(childIntrinsic.Width, minimum, maximum)
            };
            if (width > rowWidth)
            {
                notes.Add(new("mob.layout.width-constrained", childId, width, rowWidth));
                width = rowWidth;
            }

            if (current.Count > 0 && used + spacing + width > rowWidth) Break();
            if (current.Count > 0) used += spacing;
            current.Add(new(childId, width, false, childIntrinsic.Interactive));
            used += width;
        }

        // This flushes the last line still being built. Break does nothing when that line is
        // empty.
        Break();
        var cells = new List<MobilePlannedCell>();
        var directionLtr = direction == MobileLayoutDirection.LeftToRight;
        for (var lineIndex = 0; lineIndex < lines.Count; lineIndex++)
        {
            var lineChildren = lines[lineIndex];
            var fillWidths = new Dictionary<Guid, double>();
            var fillChildren = lineChildren.Where(child => child.Fill).ToArray();
            if (fillChildren.Length > 0)
            {
                // Fill children split the leftover width equally, each capped at its own maximum.
                // For example, a 320 row with 200 occupied and two fill children gives each 60. If
                // a maximum caps one of them, the width it gives up stays unused and is not handed
                // to the others.
                var share = Math.Max(0, rowWidth - occupiedByLine[lineIndex]) / fillChildren.Length;
                foreach (var child in fillChildren)
                {
                    // This lookup cannot miss, because a fill child got its Fill flag only after
                    // its sizing entry was found.
                    var maximum = interaction.WidthBounds(sizing[child.Id], child.Interactive).Maximum;
                    fillWidths[child.Id] = Math.Min(share, maximum);
                }
            }

            var offset = 0d;
            for (var index = 0; index < lineChildren.Count; index++)
            {
                var child = lineChildren[index];
                var childWidth = child.Fill ? fillWidths[child.Id] : child.Width;
                // Right-to-left mirrors each offset inside the row as rowWidth - offset - width,
                // so the first child of a line sits at the right edge.
                cells.Add(PlannedCell(child.Id, lineIndex, directionLtr ? offset : rowWidth - offset - childWidth,
                    childWidth));
                offset += childWidth;
                if (index < lineChildren.Count - 1)
                    offset += spacing;
            }
        }

        return cells;

        // Closes the current line and records its used width. Because an empty line is ignored,
        // calling this after the loop is safe even if the last child already caused a break.
        void Break()
        {
            if (current.Count == 0) return;
            lines.Add(current);
            occupiedByLine.Add(used);
            current = [];
            used = 0;
        }

        // A column cell plans its own stacked contents at the cell width and is never interactive
        // itself. A leaf cell takes its interactivity from its intrinsic measurement.
        MobilePlannedCell PlannedCell(Guid childId, int line, double x, double width)
        {
            if (containers.Columns.TryGetValue(childId, out var column))
            {
                var contents = PlanColumnContents(column, width, sizing, containers, intrinsic, interaction, direction,
                    notes, reserveEmptyRows);
                return new(childId, line, x, width, false, contents);
            }

            var isInteractive = ValidatedIntrinsic(childId, intrinsic).Interactive;
            return new(childId, line, x, width, isInteractive, null);
        }

        // A column is planned if any descendant is visible, or always under reserveEmptyRows. Any
        // other child is judged by its own visibility, which also validates its intrinsic
        // measurement.
        bool ChildPlanned(Guid child)
        {
            if (containers.Columns.TryGetValue(child, out var column))
                return column.ChildIds.Any(nestedId => ContainerChildVisible(nestedId, containers, intrinsic)) ||
                       reserveEmptyRows;
            return ValidatedIntrinsic(child, intrinsic).Visible;
        }
    }

    /// <summary>
    /// A column's natural width is that of its widest visible child; a nested row counts its visible children side by
    /// side with its child spacing.
    /// </summary>
    private static double ColumnNaturalWidth(MobileColumnProjection column,
        IReadOnlyDictionary<Guid, MobileControlSizing> sizing, MobileContainerTables containers,
        IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic, MobileInteractionMetrics interaction)
    {
        // The width starts at 0, so a column with nothing visible has a natural width of 0. That
        // is the case PlanRowCells replaces with the placeholder width.
        var width = 0d;
        foreach (var child in column.ChildIds)
        {
            if (!ContainerChildVisible(child, containers, intrinsic)) continue;
            double childWidth;
            // A nested row contributes the sum of its visible children plus spacing between them.
            // For example, leaves of 80 and 60 with spacing 8 give 148.
            if (containers.Rows.TryGetValue(child, out var nestedRow))
            {
                childWidth = 0;
                var visible = 0;
                foreach (var nestedId in nestedRow.ChildIds)
                {
                    if (!ContainerChildVisible(nestedId, containers, intrinsic)) continue;
                    if (visible > 0) childWidth += nestedRow.Sizing.ChildSpacing;
                    childWidth += LeafWidth(nestedId);
                    visible++;
                }
            }
            else
            {
                childWidth = LeafWidth(child);
            }

            if (childWidth > width) width = childWidth;
        }

        return width;

        // A leaf's natural width uses the same clamps as layout, except that a fill leaf counts
        // only its minimum, since its final width depends on the space around it.
        double LeafWidth(Guid leafId)
        {
            var leafIntrinsic = ValidatedIntrinsic(leafId, intrinsic);
            if (!sizing.TryGetValue(leafId, out var leafSizing)) throw Invalid(leafId, "Missing control sizing");
            var (minimum, maximum) = interaction.WidthBounds(leafSizing, leafIntrinsic.Interactive);
            return leafSizing.WidthMode switch
            {
                MobileWidthMode.Fill => minimum,
                MobileWidthMode.Preferred => Math.Clamp(leafSizing.PreferredWidth ??
                                                        throw Invalid(leafId, "Missing preferred width"), minimum,
                    maximum),
                _ => Math.Clamp(leafIntrinsic.Width, minimum, maximum)
            };
        }
    }

    /// <summary>
    /// Plans a column cell's stacked children at the cell's width; a column with no planned children keeps a
    /// placeholder height when empty rows are reserved.
    /// </summary>
    internal static MobilePlannedColumn PlanColumnContents(MobileColumnProjection column, double contentWidth,
        IReadOnlyDictionary<Guid, MobileControlSizing> sizing, MobileContainerTables containers,
        IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic, MobileInteractionMetrics interaction,
        MobileLayoutDirection direction, List<MobileLayoutNotice> notes, bool reserveEmptyRows)
    {
        // Stacked children are planned at the cell's width. A column that ends up empty stores the
        // placeholder height only under reserveEmptyRows, and null otherwise.
        var children = PlanStackedChildren(column.ChildIds, contentWidth, sizing, containers, intrinsic, interaction,
            direction, notes, reserveEmptyRows);
        return children.Count == 0
            ? new(column.Id, column.Sizing, [], reserveEmptyRows ? EmptyRowPlaceholderHeight : null)
            : new MobilePlannedColumn(column.Id, column.Sizing, children, null);
    }

    /// <summary>
    /// Lays out one container's stacked children at its assigned width: a leaf is sized from its width mode and
    /// aligned horizontally, and a stacked row child lays out its own children side by side.
    /// </summary>
    internal static IReadOnlyList<MobilePlannedColumnChild> PlanStackedChildren(IReadOnlyList<Guid> childIds,
        double contentWidth, IReadOnlyDictionary<Guid, MobileControlSizing> sizing, MobileContainerTables containers,
        IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic, MobileInteractionMetrics interaction,
        MobileLayoutDirection direction, List<MobileLayoutNotice> notes, bool reserveEmptyRows)
    {
        var children = new List<MobilePlannedColumnChild>();
        foreach (var child in childIds)
        {
            // Under reserveEmptyRows a nested row is planned even when all its children are
            // hidden, and then becomes a placeholder child with the reserved height.
            if (containers.Rows.TryGetValue(child, out var nestedRow))
            {
                if (!reserveEmptyRows && !ContainerChildVisible(child, containers, intrinsic)) continue;
                var cells = PlanRowCells(nestedRow, sizing, containers, intrinsic, interaction, direction, contentWidth,
                    notes, reserveEmptyRows);
                if (cells.Count == 0)
                {
                    if (reserveEmptyRows)
                        children.Add(new(child, 0, contentWidth, false, null, null, EmptyRowPlaceholderHeight));
                    continue;
                }

                children.Add(new(child, 0, contentWidth, false, nestedRow.Sizing, cells, null));
                continue;
            }

            // Leaf children are validated and sized like top-level leaf rows, but their x is
            // relative to the stack's own start instead of a row offset.
            if (!ContainerChildVisible(child, containers, intrinsic)) continue;
            var selected = ValidatedIntrinsic(child, intrinsic);
            if (!sizing.TryGetValue(child, out var measuredSizing)) throw Invalid(child, "Missing control sizing");
            var (minimum, maximum) = interaction.WidthBounds(measuredSizing, selected.Interactive);
            if (minimum > contentWidth)
                notes.Add(new("mob.layout.width-constrained", child, minimum, contentWidth));
            var width = measuredSizing.WidthMode switch
            {
                MobileWidthMode.Fill => Math.Min(contentWidth, maximum),
                MobileWidthMode.Preferred => Math.Clamp(measuredSizing.PreferredWidth ??
                                                        throw Invalid(child, "Missing preferred width"), minimum,
                    maximum),
                _ => Math.Clamp(selected.Width, minimum, maximum)
            };
            if (width > contentWidth)
            {
                notes.Add(new("mob.layout.width-constrained", child, width, contentWidth));
                width = contentWidth;
            }

            // The alignment works the same way as for top-level rows. For example, content width
            // 288 and width 188 give a remainder of 100, so Centre sits at 50, and End sits at 100
            // left-to-right and 0 right-to-left.
            var remainder = contentWidth - width;
            var ltr = direction == MobileLayoutDirection.LeftToRight;
            var alignmentX = measuredSizing.HorizontalAlignment switch
            {
                MobileHorizontalAlignment.Centre => remainder / 2d,
                MobileHorizontalAlignment.End => ltr ? remainder : 0,
                _ => ltr ? 0 : remainder
            };
            children.Add(new(child, alignmentX, width, selected.Interactive, null, null, null));
        }

        return children;
    }

    /// <summary>
    /// Every intrinsic lookup goes through this check. A missing entry, NaN, infinity or a negative
    /// width throws, and a width of zero is accepted.
    /// </summary>
    private static MobileControlIntrinsic ValidatedIntrinsic(Guid id, IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic)
    {
        if (!intrinsic.TryGetValue(id, out var value)) throw Invalid(id, "Missing intrinsic measurement");
        if (!double.IsFinite(value.Width) || value.Width < 0) throw Invalid(id, "Intrinsic width must be finite and non-negative");
        return value;
    }

    /// <summary>
    /// The height pass. It throws when the heights were measured for a different revision than the
    /// plan, and when the scroll offset is negative or not finite.
    /// </summary>
    public static MobileStackResult Arrange(MobileStackWidthPlan plan, MobileLayoutSpacing spacing,
        long measurementRevision, IReadOnlyDictionary<Guid, MobileControlHeight> heights, double scrollOffset = 0)
    {
        ArgumentNullException.ThrowIfNull(plan);
        ArgumentNullException.ThrowIfNull(heights);
        if (measurementRevision != plan.Revision) throw Invalid(null, "The measurement revision is stale");
        if (!double.IsFinite(scrollOffset) || scrollOffset < 0)
            throw Invalid(null, "Scroll offset must be finite and non-negative");
        if (plan.Geometry.IsEmpty) return new(plan.Geometry, [], 0, 0, 0, plan.Diagnostics);

        var notes = plan.Diagnostics.ToList();
        // Each entry records its parent id. Top-level rows have a null parent, cells point to
        // their row, and nested children point to their column, expander or stacked row.
        var entries = new List<(Guid Id, MobileLayoutGroupSlot Group, MobileLayoutRect Bounds, bool Interactive,
            Guid? ParentId, bool IsPlaceholder)>();
        var y = 0d;
        MobileLayoutGroupSlot? previous = null;
        foreach (var row in plan.Rows)
        {
            var height = ValidatedRowHeight(row, heights, plan.MinimumTouchTarget);
            // Rows in the same group are separated by RowSpacing, a change of group adds
            // InterGroupGap instead, and nothing goes before the first row. For example, primary
            // rows of 50 and 60 with spacing 8 and a gap of 24 put the first secondary row at 142.
            if (previous is not null) y += previous == row.Group ? spacing.RowSpacing : spacing.InterGroupGap;
            var rowBounds = new MobileLayoutRect(row.WidthFrame.X, y, row.WidthFrame.Width, height);
            entries.Add((row.ControlId, row.Group, rowBounds, row.Interactive, null, row.ReservedHeight is not null));
            if (row.Cells is { Count: > 0 })
            {
                // Each cell is added, then its column's descendants straight after it, so the
                // entries list the tree in pre-order.
                foreach (var (cell, bounds) in CellBounds(row, rowBounds, heights, plan.MinimumTouchTarget))
                {
                    // A column cell is followed by its own descendants.
                    entries.Add((cell.ControlId, row.Group, bounds, cell.Interactive, row.ControlId,
                        cell.Column?.ReservedHeight is not null));
                    if (cell.Column is { } nestedColumn)
                        foreach (var entry in ColumnEntries(nestedColumn, bounds, row.Group, heights,
                                     plan.MinimumTouchTarget))
                            entries.Add((entry.ControlId, entry.Group, entry.Bounds, entry.Interactive, entry.ParentId,
                                entry.IsPlaceholder));
                }
            }

            // An expander's body entries come straight after its header row, and the row's height
            // already includes them.
            if (row.Expander is { } expander)
                foreach (var entry in ExpanderEntries(expander, row, rowBounds, row.Group, heights,
                             plan.MinimumTouchTarget))
                    entries.Add((entry.ControlId, entry.Group, entry.Bounds, entry.Interactive, entry.ParentId,
                        entry.IsPlaceholder));
            y += height;
            // The running extent is checked after every row, so an overflow is reported against
            // the row that caused it.
            if (!double.IsFinite(y)) throw Invalid(row.ControlId, "The measured content extent is not finite");
            previous = row.Group;
        }

        // Maximum scroll is the content height minus the viewport height, floored at 0, and the
        // requested offset is clamped to it. For example, content of 900 in a 600 viewport gives
        // 300, and a request for 500 becomes 300.
        var maximum = Math.Max(0, y - plan.Geometry.Padded.Height);
        var actual = Math.Min(scrollOffset, maximum);
        // Each entry keeps its content-space bounds. It also gets a viewport rectangle, moved by
        // the padded origin and up by the clamped scroll, then clipped to the padded area. Item3
        // is the Bounds element.
        var measured = entries.Select(item =>
        {
            var viewport = item.Item3;
            viewport.X = plan.Geometry.Padded.X + item.Item3.X;
            viewport.Y = plan.Geometry.Padded.Y + item.Item3.Y - actual;
            return new MobileMeasuredRow(item.Id, item.Group, item.Bounds,
                MobileContentGeometry.Clip(viewport, plan.Geometry.Padded), item.ParentId, item.IsPlaceholder);
        }).ToArray();
        return new(plan.Geometry, measured, y, maximum, actual, notes);
    }

    /// <summary>Whether the planned rows place a leaf control as an interactive row, cell, or nested child.</summary>
    internal static bool PlannedRowsContainLeaf(IReadOnlyList<MobilePlannedRow> rows, Guid leafId)
    {
        // Checks top-level rows, expander children and the cells of their stacked rows, and row
        // cells together with column children and the cells of their stacked rows. A leaf counts
        // only where it was planned as interactive.
        foreach (var row in rows)
        {
            if (row.ControlId == leafId && row.Interactive) return true;
            if (row.Expander is { Children: { } children })
                foreach (var child in children)
                    if (child.IsRow
                            ? child.Cells is { } nestedCells &&
                              nestedCells.Any(nested => nested.ControlId == leafId && nested.Interactive)
                            : child.ControlId == leafId && child.Interactive)
                        return true;
            if (row.Cells is not { Count: > 0 }) continue;
            foreach (var cell in row.Cells)
            {
                if (cell.Column is { } column)
                {
                    foreach (var child in column.Children)
                        if (child.IsRow
                                ? child.Cells is { } childCells &&
                                  childCells.Any(nested => nested.ControlId == leafId && nested.Interactive)
                                : child.ControlId == leafId && child.Interactive)
                            return true;
                }
                else if (cell.ControlId == leafId && cell.Interactive)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Height is resolved in a fixed order: reserved placeholder, then cell lines, then expander,
    /// then a single leaf. A leaf's measurement is accepted only if its AssignedWidth exactly
    /// equals the planned frame width, so controls must be measured at exactly the width the plan
    /// gave them.
    /// </summary>
    internal static double ValidatedRowHeight(MobilePlannedRow row, IReadOnlyDictionary<Guid, MobileControlHeight> heights, double minimumTouchTarget)
    {
        // A reserved placeholder keeps its reserved height.
        if (row.ReservedHeight is { } reserved)
        {
            if (!double.IsFinite(reserved) || reserved < 0)
                throw Invalid(row.ControlId, "The reserved placeholder height must be finite and non-negative");
            return reserved;
        }

        if (row.Cells is { Count: > 0 } cells)
        {
            // Wrapped cell lines stack with the row's line spacing; the tallest cell sets each line's height.
            var lineSpacing = row.RowSizing?.LineSpacing ?? 0;
            // Starting at minus the line spacing cancels the spacing added for the first line. For
            // example, lines of 40 and 50 with spacing 6 give -6 + 6 + 40 + 6 + 50 = 96.
            var rowHeight = -lineSpacing;
            foreach (var lineHeight in LineHeights(cells, heights, minimumTouchTarget))
                rowHeight += lineSpacing + lineHeight;
            if (!double.IsFinite(rowHeight) || rowHeight < 0)
                throw Invalid(row.ControlId, "The measured content extent is not finite");
            return rowHeight;
        }

        if (row.Expander is { } expander)
            return ExpanderHeight(row, expander, heights, minimumTouchTarget);
        // An interactive leaf is raised to the minimum touch target. For example, a measured 30
        // with a target of 44 gives 44.
        return heights.TryGetValue(row.ControlId, out var height) && double.IsFinite(height.AssignedWidth) && double.IsFinite(height.Height) && height.Height >= 0 && height.AssignedWidth == row.WidthFrame.Width
            ? Math.Max(height.Height, row.Interactive ? minimumTouchTarget : 0)
            : throw Invalid(row.ControlId, "Height must be finite and measured at its assigned width");
    }

    /// <summary>
    /// An expander's row height is its header's height plus either its reserved content height or its expanded
    /// children stacked with its child spacing.
    /// </summary>
    internal static double ExpanderHeight(MobilePlannedRow row, MobilePlannedExpander expander,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights, double minimumTouchTarget)
    {
        // The first child sits directly under the header with no spacing, which matches
        // ExpanderEntries. For example, header 48, spacing 8 and children of 40 and 30 give 48 +
        // 40 + 8 + 30 = 126.
        var header = ExpanderHeaderHeight(row, heights, minimumTouchTarget);
        if (expander.ReservedContentHeight is { } reserved)
        {
            if (!double.IsFinite(reserved) || reserved < 0)
                throw Invalid(row.ControlId, "The reserved placeholder height must be finite and non-negative");
            return header + reserved;
        }

        if (expander.Children is not { } childrenChildren || childrenChildren.Count == 0) return header;
        var height = header - expander.ChildSpacing;
        foreach (var child in childrenChildren)
            height += expander.ChildSpacing + ColumnChildHeight(child, heights, minimumTouchTarget);
        if (!double.IsFinite(height) || height < 0)
            throw Invalid(row.ControlId, "The measured content extent is not finite");
        return height;
    }

    /// <summary>
    /// Expander rows are always interactive, so the header is never shorter than the minimum touch
    /// target.
    /// </summary>
    private static double ExpanderHeaderHeight(MobilePlannedRow row,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights, double minimumTouchTarget)
    {
        // The header is validated like a leaf measured at the row's full width.
        return heights.TryGetValue(row.ControlId, out var height) && double.IsFinite(height.AssignedWidth) &&
               double.IsFinite(height.Height) && height.Height >= 0 && height.AssignedWidth == row.WidthFrame.Width
            ? Math.Max(height.Height, row.Interactive ? minimumTouchTarget : 0)
            : throw Invalid(row.ControlId, "Height must be finite and measured at its assigned width");
    }

    /// <summary>
    /// Each line's height is the tallest cell on it, and the array length is the highest line index
    /// plus one. Callers pass only non-empty cell lists, since Max throws on an empty sequence.
    /// </summary>
    private static double[] LineHeights(IReadOnlyList<MobilePlannedCell> cells, IReadOnlyDictionary<Guid, MobileControlHeight> heights, double minimumTouchTarget)
    {
        var values = new double[cells.Max(cell => cell.Line) + 1];
        foreach (var cell in cells)
        {
            var height = ValidatedCellHeight(cell, heights, minimumTouchTarget);
            if (height > values[cell.Line]) values[cell.Line] = height;
        }

        return values;
    }

    /// <summary>A cell that is itself a column contributes its natural height, the sum of its children.</summary>
    internal static double ValidatedCellHeight(MobilePlannedCell cell, IReadOnlyDictionary<Guid, MobileControlHeight> heights, double minimumTouchTarget)
    {
        // Column cells add up their stacked children, and leaf cells go through the shared leaf
        // check at the cell's width.
        if (cell.Column is { } column) return ColumnNaturalHeight(column, heights, minimumTouchTarget);
        return ValidatedLeafHeight(cell.ControlId, cell.Width, cell.Interactive, heights, minimumTouchTarget);
    }

    /// <summary>
    /// Validates a leaf control's measured height against its assigned width and resolves the interactive minimum
    /// touch target — the single resolution shared by ordinary cells and column children.
    /// </summary>
    private static double ValidatedLeafHeight(Guid id, double width, bool interactive, IReadOnlyDictionary<Guid, MobileControlHeight> heights, double minimumTouchTarget)
    {
        // The same check as for rows: the height must be finite, non-negative and measured at
        // exactly the given width. An interactive control is then raised to the touch target.
        return heights.TryGetValue(id, out var height) && double.IsFinite(height.AssignedWidth) && double.IsFinite(height.Height) && height.Height >= 0 && height.AssignedWidth == width
            ? Math.Max(height.Height, interactive ? minimumTouchTarget : 0)
            : throw Invalid(id, "Height must be finite and measured at its assigned width");
    }

    /// <summary>
    /// A column's natural height: its reserved height, or its children stacked with its vertical spacing.
    /// </summary>
    private static double ColumnNaturalHeight(MobilePlannedColumn column, IReadOnlyDictionary<Guid, MobileControlHeight> heights, double minimumTouchTarget)
    {
        if (column.ReservedHeight is { } reserved)
        {
            if (!double.IsFinite(reserved) || reserved < 0)
                throw Invalid(column.ColumnId, "The reserved placeholder height must be finite and non-negative");
            return reserved;
        }

        // Starting at minus the spacing cancels the gap before the first child. For example,
        // spacing 12 with children of 40 and 44 gives 96.
        var height = -column.Sizing.Spacing;
        foreach (var child in column.Children)
            height += column.Sizing.Spacing + ColumnChildHeight(child, heights, minimumTouchTarget);
        if (!double.IsFinite(height) || height < 0)
            throw Invalid(column.ColumnId, "The measured content extent is not finite");
        return height;
    }

    /// <summary>
    /// A column child's own height: a reserved placeholder keeps its reserved height, a stacked row sums its cells'
    /// line heights like an ordinary multi-line row; otherwise the child contributes its own leaf height at its
    /// assigned width.
    /// </summary>
    private static double ColumnChildHeight(MobilePlannedColumnChild child, IReadOnlyDictionary<Guid, MobileControlHeight> heights, double minimumTouchTarget)
    {
        // The reserved check must run first, because a placeholder row child has no cells and
        // would fail the row branch below.
        if (child.ReservedHeight is { } reserved)
        {
            if (!double.IsFinite(reserved) || reserved < 0)
                throw Invalid(child.ControlId, "The reserved placeholder height must be finite and non-negative");
            return reserved;
        }

        // Stacked row children keep only non-empty cell lists, so the Cells dereference holds
        // here.
        if (child.IsRow)
        {
            var cells = child.Cells!;
            var lineSpacing = child.RowSizing?.LineSpacing ?? 0;
            var lines = LineHeights(cells, heights, minimumTouchTarget);
            var height = -lineSpacing;
            foreach (var lineHeight in lines) height += lineSpacing + lineHeight;
            if (!double.IsFinite(height) || height < 0)
                throw Invalid(child.ControlId, "The measured content extent is not finite");
            return height;
        }

        return ValidatedLeafHeight(child.ControlId, child.Width, child.Interactive, heights, minimumTouchTarget);
    }

    /// <summary>
    /// Gives every cell its bounds within its row: each cell is vertically centred within its line, and a fill-height
    /// column without a reserved height takes the whole line height.
    /// </summary>
    internal static IReadOnlyList<(MobilePlannedCell Cell, MobileLayoutRect Bounds)> CellBounds(MobilePlannedRow row, MobileLayoutRect rowBounds, IReadOnlyDictionary<Guid, MobileControlHeight> heights, double minimumTouchTarget)
    {
        // Line tops are laid down in order with line spacing between them. For example, line
        // heights of 40 and 60, spacing 6 and a row top of 100 give tops of 100 and 146.
        var cells = row.Cells!;
        var lineSpacing = row.RowSizing?.LineSpacing ?? 0;
        var lines = LineHeights(cells, heights, minimumTouchTarget);
        var tops = new double[lines.Length];
        var y = rowBounds.Y;
        for (var index = 0; index < lines.Length; index++)
        {
            if (index > 0) y += lineSpacing;
            tops[index] = y;
            y += lines[index];
        }

        var placements = new List<(MobilePlannedCell, MobileLayoutRect)>(cells.Count);
        foreach (var cell in cells)
        {
            var nested = ValidatedCellHeight(cell, heights, minimumTouchTarget);
            // A fill-height column without a reserved height stretches to its line's height. Every
            // other cell is centred within its line, so a 40 cell on a 60 line starts 10 below the
            // line top.
            if (cell.Column is { Sizing.FillHeight: true } && cell.Column.ReservedHeight is null)
                nested = lines[cell.Line];
            placements.Add((cell, new MobileLayoutRect(rowBounds.X + cell.X, tops[cell.Line] + (lines[cell.Line] - nested) / 2d, cell.Width, nested)));
        }

        return placements;
    }

    /// <summary>
    /// Yields a column's descendants within the column's bounds: every stacked child, plus the cells of each stacked
    /// row child. Height beyond the column's natural height is spread evenly over the gaps between its children.
    /// </summary>
    internal static IEnumerable<MobileNestedEntry> ColumnEntries(MobilePlannedColumn column, MobileLayoutRect columnRect,
        MobileLayoutGroupSlot group, IReadOnlyDictionary<Guid, MobileControlHeight> heights, double minimumTouchTarget)
    {
        // A reserved column yields nothing beyond its own cell entry, which is already flagged as
        // a placeholder.
        if (column.ReservedHeight is not null) yield break;
        var natural = ColumnNaturalHeight(column, heights, minimumTouchTarget);
        // Surplus height appears only when the column's bounds are taller than its natural height,
        // which happens for stretched fill-height columns. For example, bounds of 200, natural 120
        // and three children give two gaps of 40 extra each. A single child gets no extra and
        // stays at the top.
        var surplus = Math.Max(0, columnRect.Height - natural);
        var gaps = column.Children.Count - 1;
        var spacing = column.Sizing.Spacing + (gaps > 0 ? surplus / gaps : 0d);
        var y = columnRect.Y;
        var first = true;
        foreach (var child in column.Children)
        {
            if (!first) y += spacing;
            first = false;
            var childHeight = ColumnChildHeight(child, heights, minimumTouchTarget);
            // Child x values are relative to the column's left edge.
            var childRect = new MobileLayoutRect(columnRect.X + child.X, y, child.Width, childHeight);
            if (child.ReservedHeight is not null)
            {
                yield return new(child.ControlId, group, childRect, false, column.ColumnId, true);
                continue;
            }

            if (child.IsRow)
            {
                yield return new(child.ControlId, group, childRect, false, column.ColumnId, false);
                // A temporary row wraps the stacked row child so that CellBounds can place its
                // cells. Those cells take the row child as their parent.
                var nestedRow = new MobilePlannedRow(child.ControlId, group, childRect, false, child.RowSizing,
                    child.Cells, null, null);
                foreach (var (nestedCell, bounds) in CellBounds(nestedRow, childRect, heights, minimumTouchTarget))
                    yield return new(nestedCell.ControlId, group, bounds, nestedCell.Interactive, child.ControlId,
                        false);
            }
            else
            {
                yield return new(child.ControlId, group, childRect, child.Interactive, column.ColumnId, false);
            }

            y += childHeight;
        }

        // This runs as an iterator, so this check and any measurement errors raised inside are
        // thrown only while the caller enumerates, and this final check only after the last child.
        if (!double.IsFinite(y))
            throw Invalid(column.ColumnId, "The measured content extent is not finite");
    }

    /// <summary>
    /// Yields an expander's descendants below its header, inset on both sides: a reserved placeholder when its content
    /// height is reserved, otherwise every stacked child plus the cells of each stacked row child.
    /// </summary>
    internal static IEnumerable<MobileNestedEntry> ExpanderEntries(MobilePlannedExpander expander,
        MobilePlannedRow row, MobileLayoutRect expanderRect, MobileLayoutGroupSlot group,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights, double minimumTouchTarget)
    {
        // The header height is resolved again here so the body starts exactly where ExpanderHeight
        // assumed it would.
        var header = ExpanderHeaderHeight(row, heights, minimumTouchTarget);
        if (expander.ReservedContentHeight is { } reserved)
        {
            // A reserved body is yielded as one placeholder entry, inset on both sides and placed
            // under the header, with the expander as its parent.
            yield return new(Guid.Empty, group,
                new(expanderRect.X + ExpanderContentInset, expanderRect.Y + header,
                    expanderRect.Width - ExpanderContentInset * 2, reserved), false, expander.ExpanderId, true);
            yield break;
        }

        if (expander.Children is not { } children || children.Count == 0) yield break;
        var y = expanderRect.Y + header;
        var first = true;
        foreach (var child in children)
        {
            if (!first) y += expander.ChildSpacing;
            first = false;
            var childHeight = ColumnChildHeight(child, heights, minimumTouchTarget);
            // Child x values were planned relative to the inset content width, so the inset is
            // added back here.
            var childRect = new MobileLayoutRect(expanderRect.X + ExpanderContentInset + child.X, y, child.Width,
                childHeight);
            if (child.ReservedHeight is not null)
            {
                yield return new(child.ControlId, group, childRect, false, expander.ExpanderId, true);
                continue;
            }

            if (child.IsRow)
            {
                yield return new(child.ControlId, group, childRect, false, expander.ExpanderId, false);
                var nestedRow = new MobilePlannedRow(child.ControlId, group, childRect, false, child.RowSizing,
                    child.Cells, null, null);
                foreach (var (cell, bounds) in CellBounds(nestedRow, childRect, heights, minimumTouchTarget))
                    yield return new(cell.ControlId, group, bounds, cell.Interactive, child.ControlId, false);
            }
            else
            {
                yield return new(child.ControlId, group, childRect, child.Interactive, expander.ExpanderId, false);
            }

            y += childHeight;
        }

        if (!double.IsFinite(y))
            throw Invalid(expander.ExpanderId, "The measured content extent is not finite");
    }

    /// <summary>
    /// Width stays 0 for fill children until their share is set after the lines are complete.
    /// </summary>
    private sealed record ChildSlot(Guid Id, double Width, bool Fill, bool Interactive);

    /// <summary>
    /// Single throws unless exactly one row in the result carries this control id. The row's
    /// ContentBounds are in content space, not shifted by scroll, and focusWithinRow is relative to
    /// that row.
    /// </summary>
    public static MobileFocusReveal RevealFocus(MobileStackResult result, Guid controlId,
        MobileLayoutRect? focusWithinRow = null)
    {
        var row = result.Rows.Single(item => item.ControlId == controlId);
        var viewport = result.Geometry.Padded;
        if (viewport.IsEmpty) return new(0, 0, []);
        var local = focusWithinRow is { } within
            ? new MobileLayoutRect(row.ContentBounds.X + within.X, row.ContentBounds.Y + within.Y, within.Width,
                within.Height)
            : row.ContentBounds;
        // The unshrunk height including margins is kept for the partial-focus notice.
        var contentHeight = local.Height + FocusRevealMargin * 2;
        var notices = new List<MobileLayoutNotice>();
        var contentVisibleExtent = false;
        // A focus rectangle that cannot fit with its margins is cut to the viewport height minus
        // both margins. For example, a 300 viewport and a focus of 400 give 284, and the focus is
        // flagged as partial.
        if (local.Height + FocusRevealMargin * 2 > viewport.Height)
        {
            local = local with
            {
                Height = Math.Min(local.Height, Math.Max(0,
                    viewport.Height - FocusRevealMargin * 2))
            };
            contentVisibleExtent = true;
        }

        // The target's vertical position is in content space. Its x includes the viewport origin
        // so it can be compared with the clipped keyboard rectangles, and only those that overlap
        // it horizontally are kept as obstacles.
        var target = new MobileLayoutRect(viewport.X + local.X, local.Y - FocusRevealMargin,
            local.Width, local.Height + FocusRevealMargin * 2);
        var obstacles = result.Geometry.LocalKeyboard.Select(rect => MobileContentGeometry.Clip(rect, viewport))
            .Where(rect => !rect.IsEmpty && rect.X < target.Right && rect.Right > target.X).ToArray();
        // Offsets may go up to one full viewport beyond the normal scroll range. The amount past
        // MaximumScroll is returned separately. For example, a maximum of 300 and a chosen 350
        // give 50.
        var maximum = result.MaximumScroll + viewport.Height;
        var restored = result.ActualScroll;
        // The candidates are both ends of the range, the current offset, the target aligned to the
        // top and the target aligned to the bottom. Each obstacle adds two more: the target ending
        // just above it, or starting just below it. The set removes duplicate offsets.
        var candidates = new HashSet<double>
        {
            0, result.MaximumScroll, restored, maximum,
            Math.Clamp(target.Y, 0, maximum),
            Math.Clamp(target.Bottom - viewport.Height, 0, maximum)
        };
        foreach (var obstacle in obstacles)
        {
            candidates.Add(Math.Clamp(target.Bottom - (obstacle.Y - viewport.Y), 0, maximum));
            candidates.Add(Math.Clamp(target.Y - (obstacle.Bottom - viewport.Y), 0, maximum));
        }

        // The winner shows the most of the target, then moves least from the current offset, then
        // has the smallest offset, so ties always resolve the same way.
        var selected = candidates.Select(offset => (Offset: offset, Visible: VisibleHeight(offset),
                Movement: Math.Abs(offset - restored))).OrderByDescending(item => item.Visible)
            .ThenBy(item => item.Movement).ThenBy(item => item.Offset).First();
        if (contentVisibleExtent)
            notices.Add(new("mob.layout.focus-partial", controlId, contentHeight, viewport.Height));
        // The obscured notice reports the best visible height reached against the target height
        // with its margins.
        if (selected.Visible < target.Height)
            notices.Add(new("mob.layout.focus-obscured", controlId, selected.Visible, target.Height));
        return new(selected.Offset, Math.Max(0, selected.Offset - result.MaximumScroll), notices);

        double VisibleHeight(double offset)
        {
            // The target is turned into viewport coordinates for the given offset and clipped to
            // the viewport. Every obstacle then removes its interval from the remaining spans. For
            // example, a viewport of 600, a target at 100 to 200 with offset 0, and a keyboard
            // from 150 to 600 leave 50 visible.
            var viewportTop = Math.Max(0, target.Y - offset);
            var viewportBottom = Math.Min(viewport.Height, target.Bottom - offset);
            if (viewportBottom <= viewportTop) return 0;
            List<(double Top, double Bottom)> spans = [(viewportTop, viewportBottom)];
            foreach (var obstacle in obstacles)
            {
                var obstacleTop = obstacle.Y - viewport.Y;
                var obstacleBottom = obstacle.Bottom - viewport.Y;
                spans = spans.SelectMany(span =>
                {
                    if (obstacleBottom <= span.Top || obstacleTop >= span.Bottom) return new[] { span };
                    return new (double Top, double Bottom)[]
                        {
                            (span.Top, Math.Min(span.Bottom, obstacleTop)),
                            (Math.Max(span.Top, obstacleBottom), span.Bottom)
                        }.Where(piece => piece.Bottom > piece.Top);
                }).ToList();
            }

            return spans.Sum(span => span.Bottom - span.Top);
        }
    }

    /// <summary>
    /// Every measurement error becomes a format exception with a single diagnostic and one fixed
    /// code. The id is null for errors about the whole plan, such as a stale revision or a bad
    /// scroll offset.
    /// </summary>
    private static MobileLayoutFormatException Invalid(Guid? id, string message)
        => new([new("mob.layout.invalid-measurement", message, id)]);

    /// <summary>One nested descendant's absolute bounds and identity, produced by the entry generators above.</summary>
    internal readonly record struct MobileNestedEntry(Guid ControlId, MobileLayoutGroupSlot Group, MobileLayoutRect Bounds, bool Interactive, Guid ParentId, bool IsPlaceholder);
}
