/*
 * Lays out a vertical stack of mobile controls in two passes, then handles focus. Plan walks the
 * primary and then the secondary control ids. It turns every row, grid, section column, expander
 * and leaf into a horizontal slot (X and width) from sizing rules, intrinsic widths and
 * touch-target bounds, adding width notices to one shared list. The host measures each control's
 * height at exactly its assigned width and passes those heights, tagged with the plan's revision,
 * to Arrange. Arrange stacks rows with row and group spacing, expands nested content into frames
 * and clamps the scroll. RevealFocus then picks a scroll offset that best shows a focused control
 * past any keyboard.
 */
using Telsaren.Mobile.Layout;

namespace Telsaren.Mobile.Layout;

/// <summary>Deterministic stack width planner, arranger, and focus reveal calculator.</summary>
public static class MobileStackLayout
{
    /// <summary>
    /// Height given to an empty row, stacked row, section column or expander body when
    /// reserveEmptyRows is set, so an empty container still takes up space.
    /// </summary>
    public const double EmptyRowPlaceholderHeight = 44;
    /// <summary>
    /// Horizontal inset of expanded expander content from the expander's left edge; the
    /// empty-content placeholder is inset by this amount on both sides.
    /// </summary>
    public const double ExpanderContentInset = 16;
    /// <summary>
    /// Inset on each side of a section's content: planning narrows section content by twice this
    /// value, and arranging uses it, capped at half the row width, as the left and right margin.
    /// </summary>
    private const double SectionContentInset = 32;
    /// <summary>
    /// Gap added both above and below a section's content, so a section's height includes twice
    /// this value on top of its chrome and column height.
    /// </summary>
    private const double SectionVerticalPadding = 6;
    /// <summary>
    /// Width held in a flowing row for a column whose natural width is zero, used only when
    /// reserveEmptyRows is set.
    /// </summary>
    public const double EmptyColumnPlaceholderWidth = 120;

    /// <summary>Plans stable slot widths and line placement.</summary>
    public static MobileStackWidthPlan Plan(
        MobileLayoutRuntimeProjection projection,
        MobileLayoutEnvironment environment,
        long revision,
        IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic,
        bool reserveEmptyRows = false)
    {
        ArgumentNullException.ThrowIfNull(projection);
        ArgumentNullException.ThrowIfNull(intrinsic);
        // Geometry supplies the padded content area; its diagnostics seed the notices list that
        // every planning step below appends to.
        var geometry = MobileContentGeometry.Resolve(environment, projection.Spacing);
        var notices = geometry.Diagnostics.ToList();
        // With no usable content area no rows are planned, but the plan still carries the
        // revision, touch target and notices, so Arrange can return an empty result.
        if (geometry.IsEmpty)
            return new MobileStackWidthPlan(
                revision,
                environment.Interaction.MinimumTouchTarget,
                geometry,
                [],
                notices);

        // Rows are collected in order, primary group first, and this order becomes the
        // top-to-bottom order that Arrange stacks.
        var rows = new List<MobilePlannedRow>();
        // Lookup tables of rows, columns and expanders by id, built once and shared by every
        // nested planning call.
        var tables = MobileContainerTables.From(projection);
        PlanGroup(projection.PrimaryControlIds, MobileLayoutGroupSlot.Primary, projection.Sizing, projection.PrimaryGroupSize);
        PlanGroup(projection.SecondaryControlIds, MobileLayoutGroupSlot.Secondary, projection.Sizing, projection.SecondaryGroupSize);
        return new MobileStackWidthPlan(
            revision,
            environment.Interaction.MinimumTouchTarget,
            geometry,
            rows,
            notices);

        // Centres a group no wider than its preferred maximum inside the padded width. For
        // example, a padded width of 400 and a preferred maximum of 320 give a group width of 320
        // at X 40; when the padded width is the smaller value, X is 0.
        void PlanGroup(
            IReadOnlyList<Guid> ids,
            MobileLayoutGroupSlot group,
            IReadOnlyDictionary<Guid, MobileControlSizing> sizing,
            MobileLayoutGroupSize groupSize)
        {
            var groupWidth = Math.Min(geometry.Padded.Width, groupSize.PreferredMaximumWidth);
            var groupX = (geometry.Padded.Width - groupWidth) / 2;
            rows.AddRange(PlanGroupRows(
                ids,
                group,
                sizing,
                tables,
                intrinsic,
                environment.Interaction,
                environment.Direction,
                groupX,
                groupWidth,
                notices,
                reserveEmptyRows));
        }
    }

    /// <summary>
    /// Plans one horizontal frame per top-level id, in order. Each id is tried as a row, then as a
    /// column with a section, then as an expander, and otherwise treated as a leaf control, so a
    /// column without a section takes the leaf path. Frames have zero Y and height here, because
    /// vertical placement waits for measured heights in Arrange. Any id without sizing or a valid
    /// intrinsic measurement throws a MobileLayoutFormatException.
    /// </summary>
    internal static IReadOnlyList<MobilePlannedRow> PlanGroupRows(
        IReadOnlyList<Guid> ids,
        MobileLayoutGroupSlot group,
        IReadOnlyDictionary<Guid, MobileControlSizing> sizing,
        MobileContainerTables containers,
        IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic,
        MobileInteractionMetrics interaction,
        MobileLayoutDirection direction,
        double rowX,
        double rowWidth,
        List<MobileLayoutNotice> notes,
        bool reserveEmptyRows = false)
    {
        var rows = new List<MobilePlannedRow>();
        foreach (var id in ids)
        {
            if (containers.Rows.TryGetValue(id, out var row))
            {
                // A row keeps the full group width, and its cells are placed within it. A row with
                // no visible cells is dropped, or kept as a fixed-height placeholder when
                // reserveEmptyRows is set.
                var cells = PlanRowCells(row, sizing, containers, intrinsic, interaction, direction, rowWidth, notes, reserveEmptyRows);
                if (cells.Count > 0)
                    rows.Add(new MobilePlannedRow(id, group, new(rowX, 0, rowWidth, 0), false, row.Sizing, cells));
                else if (reserveEmptyRows)
                    rows.Add(new MobilePlannedRow(id, group, new(rowX, 0, rowWidth, 0), false, row.Sizing, ReservedHeight: EmptyRowPlaceholderHeight));
                continue;
            }

            if (containers.Columns.TryGetValue(id, out var columnProjection) &&
                columnProjection.Section is not null)
            {
                // Section content is narrowed by the inset on both sides and never drops below
                // zero, so a 300-wide row leaves 236 for its children.
                var contentWidth = Math.Max(0, rowWidth - SectionContentInset * 2);
                var children = PlanStackedChildren(
                    columnProjection.ChildIds,
                    contentWidth,
                    sizing,
                    containers,
                    intrinsic,
                    interaction,
                    direction,
                    notes,
                    reserveEmptyRows);
                // An empty section is skipped unless placeholders are reserved, in which case its
                // column carries the placeholder height instead of children.
                if (children.Count == 0 && !reserveEmptyRows)
                    continue;
                var column = new MobilePlannedColumn(
                    id,
                    columnProjection.Sizing,
                    children,
                    children.Count == 0 ? EmptyRowPlaceholderHeight : (double?)null);
                rows.Add(new MobilePlannedRow(id, group, new(rowX, 0, rowWidth, 0), false, Section: column));
                continue;
            }

            if (containers.Expanders.TryGetValue(id, out var expanderProjection))
            {
                // Expanders are validated through the intrinsic table like leaves, and a hidden
                // expander contributes nothing.
                var expanderIntrinsic = ValidatedIntrinsic(id, intrinsic);
                if (!expanderIntrinsic.Visible)
                    continue;
                // A collapsed expander gets no MobilePlannedExpander, so Arrange later measures it
                // as a plain leaf from its own height entry.
                MobilePlannedExpander? planned = null;
                if (expanderIntrinsic.Expanded)
                {
                    // Expanded children are planned as a stack whose width is the row width less
                    // one SectionContentInset.
                    var expandedChildren = PlanStackedChildren(
                        expanderProjection.ChildIds,
                        rowWidth - SectionContentInset,
                        sizing,
                        containers,
                        intrinsic,
                        interaction,
                        direction,
                        notes,
                        reserveEmptyRows);
                    // With no visible children the expander keeps a null child list. It reserves
                    // placeholder content height only when reserveEmptyRows is set; otherwise it
                    // is just its header.
                    planned = new MobilePlannedExpander(
                        id,
                        expanderProjection.Sizing.ChildSpacing,
                        expandedChildren.Count == 0 ? null : expandedChildren,
                        expandedChildren.Count == 0 && reserveEmptyRows ? EmptyRowPlaceholderHeight : (double?)null);
                }

                // The expander header row is always marked interactive, so its measured height is
                // raised to at least the minimum touch target.
                rows.Add(new MobilePlannedRow(id, group, new(rowX, 0, rowWidth, 0), true, Expander: planned));
                continue;
            }

            var chromeIntrinsic = ValidatedIntrinsic(id, intrinsic);
            if (!chromeIntrinsic.Visible)
                continue;
            // A leaf must have sizing; without it the whole plan fails instead of guessing a
            // width.
            if (!sizing.TryGetValue(id, out var controlSizing))
                throw Invalid(id, "Missing control sizing");
            // WidthBounds gives the minimum and maximum width for this sizing and interactivity. A
            // minimum wider than the row is reported but not enforced, because the width is
            // clamped back to the row further down.
            var bounds = interaction.WidthBounds(controlSizing, chromeIntrinsic.Interactive);
            var minimum = bounds.Minimum;
            var maximum = bounds.Maximum;
            if (minimum > rowWidth)
                notes.Add(new("mob.layout.width-constrained", id, minimum, rowWidth));
            // Fill takes the row width up to the maximum. Preferred clamps the declared preferred
            // width, which must exist, into bounds. Any other mode clamps the intrinsic width into
            // bounds.
            var width = controlSizing.WidthMode switch
            {
                MobileWidthMode.Fill => Math.Min(rowWidth, maximum),
                MobileWidthMode.Preferred => Math.Clamp(
                    controlSizing.PreferredWidth ?? throw Invalid(id, "Missing preferred width"),
                    minimum,
                    maximum),
                _ => Math.Clamp(chromeIntrinsic.Width, minimum, maximum)
            };
            // A control never exceeds its row, even when its minimum asks for more; the overflow
            // is recorded as a notice with the wanted and available widths.
            if (width > rowWidth)
            {
                notes.Add(new("mob.layout.width-constrained", id, width, rowWidth));
                width = rowWidth;
            }

            // Alignment is logical: Start and End swap sides in right-to-left layout, while Centre
            // does not. For a row at X 0, width 300 and a 200-wide control, the surplus is 100.
            // Centre places it at 50, End at 100 in left-to-right and at 0 in right-to-left, and
            // the default start alignment does the reverse of End.
            var surplus = rowWidth - width;
            var physicalLeftToRight = direction == MobileLayoutDirection.LeftToRight;
            var offset = controlSizing.HorizontalAlignment switch
            {
                MobileHorizontalAlignment.Centre => rowX + surplus / 2,
                MobileHorizontalAlignment.End => rowX + (physicalLeftToRight ? surplus : 0),
                _ => rowX + (physicalLeftToRight ? 0 : surplus)
            };
            // A top-level leaf's X is measured from the padded area, unlike nested cells and
            // children, whose X is relative to their container.
            rows.Add(new MobilePlannedRow(id, group, new(offset, 0, width, 0), chromeIntrinsic.Interactive));
        }

        return rows;
    }

    /// <summary>
    /// Decides visibility recursively. A column or row is visible if any descendant is, so an empty
    /// container counts as hidden. Any other id, including an expander, is looked up as a leaf and
    /// must have a valid intrinsic measurement.
    /// </summary>
    internal static bool ContainerChildVisible(
        Guid id,
        MobileContainerTables containers,
        IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic)
    {
        if (containers.Columns.TryGetValue(id, out var column))
            return column.ChildIds.Any(childId => ContainerChildVisible(childId, containers, intrinsic));
        if (containers.Rows.TryGetValue(id, out var row))
            return row.ChildIds.Any(childId => ContainerChildVisible(childId, containers, intrinsic));
        return ValidatedIntrinsic(id, intrinsic).Visible;
    }

    /// <summary>
    /// Places the visible children of one row into cells whose X is relative to the row's left
    /// edge. A row with a fixed column count becomes a grid of equal slots. Otherwise children flow
    /// in logical order and wrap to a new line when the next one would overflow. Cells that are
    /// columns carry their own planned contents, sized to the cell width.
    /// </summary>
    internal static IReadOnlyList<MobilePlannedCell> PlanRowCells(
        MobileRowProjection row,
        IReadOnlyDictionary<Guid, MobileControlSizing> sizing,
        MobileContainerTables containers,
        IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic,
        MobileInteractionMetrics interaction,
        MobileLayoutDirection direction,
        double rowWidth,
        List<MobileLayoutNotice> notes,
        bool reserveEmptyRows = false)
    {
        var spacing = row.Sizing.ChildSpacing;
        if (row.Sizing.Columns is { } columns)
        {
            // Equal slots share the width left after the gaps between columns. For a width of 300,
            // three columns and spacing 12, each slot is 92; the slot width is floored at zero
            // when the gaps alone exceed the width.
            var slotWidth = Math.Max(0, (rowWidth - (columns - 1) * spacing) / columns);
            var gridLeftToRight = direction == MobileLayoutDirection.LeftToRight;
            var gridCells = new List<MobilePlannedCell>();
            var visibleIndex = 0;
            foreach (var childId in row.ChildIds)
            {
                if (!ChildVisible(childId))
                    continue;
                // Grid slots ignore each leaf's own width mode. The minimum is checked only so
                // that a slot that is too narrow is reported, and column cells are not checked.
                if (!containers.Columns.ContainsKey(childId))
                {
                    var childIntrinsic = ValidatedIntrinsic(childId, intrinsic);
                    if (!sizing.TryGetValue(childId, out var controlSizing))
                        throw Invalid(childId, "Missing control sizing");
                    var minimum = interaction.WidthBounds(controlSizing, childIntrinsic.Interactive).Minimum;
                    if (minimum > slotWidth)
                        notes.Add(new("mob.layout.width-constrained", childId, minimum, slotWidth));
                }

                var visibleLogicalX = visibleIndex % columns * (slotWidth + spacing);
                var x = gridLeftToRight ? visibleLogicalX : rowWidth - visibleLogicalX - slotWidth;
                gridCells.Add(PlannedCell(childId, visibleIndex / columns, x, slotWidth));
                visibleIndex++;
            }
            return gridCells;
        }

        // Flow state: the finished lines, the width occupied on each, and the line being built
        // with its running used width, spacing included.
        var lines = new List<List<ChildSlot>>();
        var occupiedByLine = new List<double>();
        var current = new List<ChildSlot>();
        var used = 0.0;

        // Closes the current line if it holds anything, keeping lines and their occupied widths
        // aligned by index.
        void FlushLine()
        {
            if (current.Count == 0)
                return;
            lines.Add(current);
            occupiedByLine.Add(used);
            current = [];
            used = 0;
        }

        foreach (var childId in row.ChildIds)
        {
            if (!ChildVisible(childId))
                continue;
            // A nested column takes its natural width, which is the widest of its visible
            // children, and is clamped to the row like a leaf.
            if (containers.Columns.TryGetValue(childId, out var columnProjection))
            {
                var columnWidth = ColumnNaturalWidth(columnProjection, sizing, containers, intrinsic, interaction);
                if (columnWidth <= 0 && reserveEmptyRows)
                    columnWidth = EmptyColumnPlaceholderWidth;
                if (columnWidth > rowWidth)
                {
                    notes.Add(new("mob.layout.width-constrained", childId, columnWidth, rowWidth));
                    columnWidth = rowWidth;
                }

                // Wrapping rule shared with leaves: a child starts a new line only if the line
                // already holds something and the spacing plus the child would exceed the row, so
                // a lone child is never pushed off an empty line. With width 300, spacing 10 and
                // widths 120, 120, 80, the first two fit in 250 and the third wraps because 340 is
                // too wide.
                if (current.Count > 0 && used + spacing + columnWidth > rowWidth)
                    FlushLine();
                if (current.Count > 0)
                    used += spacing;
                current.Add(new ChildSlot(childId, columnWidth, false, false));
                used += columnWidth;
                continue;
            }

            if (!sizing.TryGetValue(childId, out var controlSizing))
                throw Invalid(childId, "Missing control sizing");
            var childIntrinsic = ValidatedIntrinsic(childId, intrinsic);
            // Fill children take width zero for now and only reserve spacing; their real width is
            // a share of the line's leftover width, worked out after all lines are known.
            if (controlSizing.WidthMode == MobileWidthMode.Fill)
            {
                // A fill child wraps only when even the spacing no longer fits. Its spacing is
                // added after it joins, so a fill child that opens a line adds none.
                if (current.Count > 0 && used + spacing > rowWidth)
                    FlushLine();
                current.Add(new ChildSlot(childId, 0, true, childIntrinsic.Interactive));
                if (current.Count > 1)
                    used += spacing;
                continue;
            }
            var bounds = interaction.WidthBounds(controlSizing, childIntrinsic.Interactive);
            var minimum = bounds.Minimum;
            var maximum = bounds.Maximum;
            if (minimum > rowWidth)
                notes.Add(new("mob.layout.width-constrained", childId, minimum, rowWidth));
            // Non-fill children here are sized like top-level leaves, except that the Fill case
            // has already been handled.
            var width = controlSizing.WidthMode switch
            {
                MobileWidthMode.Preferred => Math.Clamp(
                    controlSizing.PreferredWidth ?? throw Invalid(childId, "Missing preferred width"),
                    minimum,
                    maximum),
                _ => Math.Clamp(childIntrinsic.Width, minimum, maximum)
            };
            if (width > rowWidth)
            {
                notes.Add(new("mob.layout.width-constrained", childId, width, rowWidth));
                width = rowWidth;
            }

            if (current.Count > 0 && used + spacing + width > rowWidth)
                FlushLine();
            if (current.Count > 0)
                used += spacing;
            current.Add(new ChildSlot(childId, width, false, childIntrinsic.Interactive));
            used += width;
        }
        // The last line is still open after the loop and must be flushed, or its children would
        // get no cells.
        FlushLine();

        var cells = new List<MobilePlannedCell>();
        var leftToRight = direction == MobileLayoutDirection.LeftToRight;
        for (var line = 0; line < lines.Count; line++)
        {
            var slots = lines[line];
            // Fill children on a line share equally the width not used by fixed children and
            // spacing, each capped at its own maximum. On a 300-wide line with a 120-wide fixed
            // child, one fill child and spacing 10, the occupied width is 130 and the fill child
            // gets up to 170. Width left over by a capped fill child is not handed to the others.
            var fillWidths = new Dictionary<Guid, double>();
            var fillSlots = slots.Where(child => child.Fill).ToArray();
            if (fillSlots.Length > 0)
            {
                var share = Math.Max(0, rowWidth - occupiedByLine[line]) / fillSlots.Length;
                foreach (var slot in fillSlots)
                {
                    var maximum = interaction.WidthBounds(
                        sizing[slot.Id],
                        slot.Interactive).Maximum;
                    fillWidths[slot.Id] = Math.Min(share, maximum);
                }
            }
            // Cells are laid out in logical order from X 0 with spacing between neighbours, and
            // mirrored in right-to-left so that the first child sits at the right edge.
            var logicalX = 0.0;
            for (var index = 0; index < slots.Count; index++)
            {
                var slot = slots[index];
                var width = slot.Fill ? fillWidths[slot.Id] : slot.Width;
                cells.Add(PlannedCell(
                    slot.Id,
                    line,
                    leftToRight ? logicalX : rowWidth - logicalX - width,
                    width));
                logicalX += width;
                if (index < slots.Count - 1)
                    logicalX += spacing;
            }
        }
        return cells;

        // A column child is visible if any of its descendants is, or whenever placeholders are
        // reserved; any other child is visible by its own intrinsic flag.
        bool ChildVisible(Guid candidateId) =>
            containers.Columns.TryGetValue(candidateId, out var candidateColumn)
                ? candidateColumn.ChildIds.Any(nestedId => ContainerChildVisible(nestedId, containers, intrinsic)) | reserveEmptyRows
                : ValidatedIntrinsic(candidateId, intrinsic).Visible;

        // Column cells carry their contents, planned as a stack at the cell width, and are never
        // interactive themselves; leaf cells take interactivity from their intrinsic measurement.
        MobilePlannedCell PlannedCell(Guid cellId, int cellLine, double cellX, double cellWidth) =>
            containers.Columns.TryGetValue(cellId, out var cellColumn)
                ? new MobilePlannedCell(
                    cellId,
                    cellLine,
                    cellX,
                    cellWidth,
                    false,
                    PlanColumnContents(cellColumn, cellWidth, sizing, containers, intrinsic, interaction, direction, notes, reserveEmptyRows))
                : new MobilePlannedCell(
                    cellId,
                    cellLine,
                    cellX,
                    cellWidth,
                    ValidatedIntrinsic(cellId, intrinsic).Interactive,
                    null);
    }

    /// <summary>
    /// Estimates the width a column wants inside a flowing row as the width of its widest visible
    /// child. A child row counts as the sum of its visible leaves' natural widths plus the spacing
    /// between them. A Fill leaf counts as its minimum width, and other leaves use the same clamp
    /// as planning. A column with no visible children yields 0.
    /// </summary>
    private static double ColumnNaturalWidth(
        MobileColumnProjection column,
        IReadOnlyDictionary<Guid, MobileControlSizing> sizing,
        MobileContainerTables containers,
        IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic,
        MobileInteractionMetrics interaction)
    {
        var width = 0.0;
        foreach (var childId in column.ChildIds)
        {
            if (!ContainerChildVisible(childId, containers, intrinsic))
                continue;
            double childWidth;
            if (containers.Rows.TryGetValue(childId, out var row))
            {
                childWidth = 0;
                var visibleIndex = 0;
                foreach (var nestedId in row.ChildIds)
                {
                    if (!ContainerChildVisible(nestedId, containers, intrinsic))
                        continue;
                    if (visibleIndex > 0)
                        childWidth += row.Sizing.ChildSpacing;
                    childWidth += LeafNaturalWidth(nestedId);
                    visibleIndex++;
                }
            }
            else
            {
                childWidth = LeafNaturalWidth(childId);
            }
            width = Math.Max(width, childWidth);
        }
        return width;

        double LeafNaturalWidth(Guid leafId)
        {
            var leafIntrinsic = ValidatedIntrinsic(leafId, intrinsic);
            if (!sizing.TryGetValue(leafId, out var controlSizing))
                throw Invalid(leafId, "Missing control sizing");
            var bounds = interaction.WidthBounds(controlSizing, leafIntrinsic.Interactive);
            var minimum = bounds.Minimum;
            var maximum = bounds.Maximum;
            return controlSizing.WidthMode switch
            {
                MobileWidthMode.Fill => minimum,
                MobileWidthMode.Preferred => Math.Clamp(
                    controlSizing.PreferredWidth
                        ?? throw Invalid(leafId, "Missing preferred width"),
                    minimum,
                    maximum),
                _ => Math.Clamp(leafIntrinsic.Width, minimum, maximum)
            };
        }
    }

    /// <summary>
    /// Plans a column's children as a vertical stack at the given width. An empty result becomes a
    /// column with no children and either the placeholder height or no reserved height, depending
    /// on reserveEmptyRows.
    /// </summary>
    internal static MobilePlannedColumn PlanColumnContents(
        MobileColumnProjection column,
        double contentWidth,
        IReadOnlyDictionary<Guid, MobileControlSizing> sizing,
        MobileContainerTables containers,
        IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic,
        MobileInteractionMetrics interaction,
        MobileLayoutDirection direction,
        List<MobileLayoutNotice> notes,
        bool reserveEmptyRows)
    {
        var children = PlanStackedChildren(
            column.ChildIds,
            contentWidth,
            sizing,
            containers,
            intrinsic,
            interaction,
            direction,
            notes,
            reserveEmptyRows);
        if (children.Count == 0)
            return new MobilePlannedColumn(
                column.Id,
                column.Sizing,
                [],
                reserveEmptyRows ? EmptyRowPlaceholderHeight : (double?)null);
        return new MobilePlannedColumn(column.Id, column.Sizing, children, null);
    }

    /// <summary>
    /// Stacks children vertically at one content width, giving each an X within the content and a
    /// width. Row children become row entries whose cells span the full content width. Other
    /// children are sized like top-level leaves and aligned within the content. Nothing here has a
    /// Y; Arrange assigns it from measured heights.
    /// </summary>
    internal static IReadOnlyList<MobilePlannedColumnChild> PlanStackedChildren(
        IReadOnlyList<Guid> childIds,
        double contentWidth,
        IReadOnlyDictionary<Guid, MobileControlSizing> sizing,
        MobileContainerTables containers,
        IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic,
        MobileInteractionMetrics interaction,
        MobileLayoutDirection direction,
        List<MobileLayoutNotice> notes,
        bool reserveEmptyRows)
    {
        var children = new List<MobilePlannedColumnChild>();
        foreach (var childId in childIds)
        {
            if (containers.Rows.TryGetValue(childId, out var row))
            {
                // When placeholders are reserved, a row is planned even if nothing in it is
                // visible, and it falls back to a placeholder child when it yields no cells.
                if (!reserveEmptyRows && !ContainerChildVisible(childId, containers, intrinsic))
                    continue;
                var cells = PlanRowCells(row, sizing, containers, intrinsic, interaction, direction, contentWidth, notes, reserveEmptyRows);
                if (cells.Count > 0)
                    children.Add(new MobilePlannedColumnChild(childId, 0, contentWidth, false, row.Sizing, cells, null));
                else if (reserveEmptyRows)
                    children.Add(new MobilePlannedColumnChild(childId, 0, contentWidth, false, null, null, EmptyRowPlaceholderHeight));
                continue;
            }

            // Non-row children are skipped when ContainerChildVisible reports them hidden.
            if (!ContainerChildVisible(childId, containers, intrinsic))
                continue;
            var childIntrinsic = ValidatedIntrinsic(childId, intrinsic);
            if (!sizing.TryGetValue(childId, out var controlSizing))
                throw Invalid(childId, "Missing control sizing");
            var bounds = interaction.WidthBounds(controlSizing, childIntrinsic.Interactive);
            var minimum = bounds.Minimum;
            var maximum = bounds.Maximum;
            if (minimum > contentWidth)
                notes.Add(new("mob.layout.width-constrained", childId, minimum, contentWidth));
            var width = controlSizing.WidthMode switch
            {
                MobileWidthMode.Fill => Math.Min(contentWidth, maximum),
                MobileWidthMode.Preferred => Math.Clamp(
                    controlSizing.PreferredWidth ?? throw Invalid(childId, "Missing preferred width"),
                    minimum,
                    maximum),
                _ => Math.Clamp(childIntrinsic.Width, minimum, maximum)
            };
            if (width > contentWidth)
            {
                notes.Add(new("mob.layout.width-constrained", childId, width, contentWidth));
                width = contentWidth;
            }

            // Offsets are relative to the content's left edge, and the alignment rules match those
            // for top-level leaves.
            var surplus = contentWidth - width;
            var leftToRight = direction == MobileLayoutDirection.LeftToRight;
            var offset = controlSizing.HorizontalAlignment switch
            {
                MobileHorizontalAlignment.Centre => surplus / 2,
                MobileHorizontalAlignment.End => leftToRight ? surplus : 0,
                _ => leftToRight ? 0 : surplus
            };
            children.Add(new MobilePlannedColumnChild(childId, offset, width, childIntrinsic.Interactive, null, null, null));
        }
        return children;
    }

    /// <summary>
    /// Looks up a control's intrinsic measurement and rejects a missing entry or a width that is
    /// NaN, infinite or negative, so later clamps always work on a real width.
    /// </summary>
    private static MobileControlIntrinsic ValidatedIntrinsic(
        Guid id,
        IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic)
    {
        if (!intrinsic.TryGetValue(id, out var measurement))
            throw Invalid(id, "Missing intrinsic measurement");
        if (!double.IsFinite(measurement.Width) || measurement.Width < 0)
            throw Invalid(id, "Intrinsic width must be finite and non-negative");
        return measurement;
    }

    /// <summary>Uses heights returned by the versioned platform measurement boundary to arrange absolute frames.</summary>
    public static MobileStackResult Arrange(
        MobileStackWidthPlan plan,
        MobileLayoutSpacing spacing,
        long measurementRevision,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights,
        double scrollOffset = 0)
    {
        ArgumentNullException.ThrowIfNull(plan);
        ArgumentNullException.ThrowIfNull(heights);
        // Heights must come from measuring this exact plan. A different revision means widths may
        // have changed, so the call fails instead of mixing old heights with new frames.
        if (measurementRevision != plan.Revision)
            throw Invalid(null, "The measurement revision is stale");
        // The offset is range-checked here but clamped to the maximum scroll further down, so an
        // offset past the end is accepted.
        if (!double.IsFinite(scrollOffset) || scrollOffset < 0)
            throw Invalid(null, "Scroll offset must be finite and non-negative");
        var notices = plan.Diagnostics.ToList();
        // An empty content area yields no rows, zero extent and zero scroll.
        if (plan.Geometry.IsEmpty)
            return new MobileStackResult(
                plan.Geometry,
                [],
                0,
                0,
                0,
                plan.Diagnostics);

        // Top-level rows and their nested entries go into one flat list, each row followed
        // directly by its descendants; top-level entries have no parent id.
        var ready = new List<(Guid Id, MobileLayoutGroupSlot Group, MobileLayoutRect Bounds, bool Interactive, Guid? ParentId, bool IsPlaceholder)>();
        var extent = 0.0;
        MobileLayoutGroupSlot? previousSlot = null;
        foreach (var row in plan.Rows)
        {
            var height = ValidatedRowHeight(row, heights, plan.MinimumTouchTarget);
            // Spacing goes only between rows, never before the first. RowSpacing applies within a
            // group and InterGroupGap where the group changes, so the primary and secondary groups
            // are separated.
            if (previousSlot is { } previous)
                extent += previous == row.Group ? spacing.RowSpacing : spacing.InterGroupGap;

            // Row bounds are relative to the padded area, with Y set to the running content extent
            // before any scrolling.
            var bounds = new MobileLayoutRect(row.WidthFrame.X, extent, row.WidthFrame.Width, height);
            // A row counts as a placeholder when it reserves its own height or is a section whose
            // column reserves one.
            ready.Add((
                row.ControlId,
                row.Group,
                bounds,
                row.Interactive,
                null,
                row.ReservedHeight.HasValue || row.Section?.ReservedHeight.HasValue == true));
            // Nested entries are placed inside the row bounds just computed, so a row's height and
            // its descendants' frames come from the same measurements.
            foreach (var nested in NestedEntries(row, bounds, heights, plan.MinimumTouchTarget))
                ready.Add((nested.ControlId, nested.Group, nested.Bounds, nested.Interactive, nested.ParentId, nested.IsPlaceholder));
            extent += height;
            // The running extent is checked after every row, so an overflow to infinity is
            // reported against the row that caused it.
            if (!double.IsFinite(extent))
                throw Invalid(row.ControlId, "The measured content extent is not finite");
            previousSlot = row.Group;
        }

        // Maximum scroll is how far the content exceeds the padded height, floored at zero. With
        // an extent of 1200 and a padded height of 800 it is 400, and a requested offset of 500 is
        // clamped to 400.
        var maximum = Math.Max(0, extent - plan.Geometry.Padded.Height);
        var actual = Math.Min(scrollOffset, maximum);
        // Each measured row keeps its content-relative bounds plus a visible rect: the bounds
        // moved into the padded area, shifted up by the actual scroll and clipped to the padded
        // area.
        var measuredRows = ready.Select(item => new MobileMeasuredRow(
            item.Id,
            item.Group,
            item.Bounds,
            MobileContentGeometry.Clip(
                item.Bounds with
                {
                    X = plan.Geometry.Padded.X + item.Bounds.X,
                    Y = plan.Geometry.Padded.Y + item.Bounds.Y - actual
                },
                plan.Geometry.Padded),
            item.ParentId,
            item.IsPlaceholder)).ToArray();
        return new MobileStackResult(plan.Geometry, measuredRows, extent, maximum, actual, notices);
    }

    /// <summary>
    /// Reports whether leafId is an interactive control anywhere in the plan. It may appear as a
    /// top-level row, a row cell, an expander or section child, or inside columns and rows nested
    /// in those. Matches that are not interactive do not count.
    /// </summary>
    internal static bool PlannedRowsContainLeaf(IReadOnlyList<MobilePlannedRow> rows, Guid leafId)
    {
        bool CellsContain(IReadOnlyList<MobilePlannedCell>? cells) =>
            cells?.Any(cell => cell.Column is { } column
                ? ChildrenContain(column.Children)
                : cell.ControlId == leafId && cell.Interactive) == true;
        bool ChildrenContain(IReadOnlyList<MobilePlannedColumnChild>? children) =>
            children?.Any(child => child.IsRow
                ? CellsContain(child.Cells)
                : child.ControlId == leafId && child.Interactive) == true;
        return rows.Any(row => (row.ControlId == leafId && row.Interactive) ||
            CellsContain(row.Cells) || ChildrenContain(row.Expander?.Children) ||
            ChildrenContain(row.Section?.Children));
    }

    /// <summary>
    /// Computes a top-level row's height from measured heights, checking in this order: a reserved
    /// placeholder height, then cells, then an expander, then a section, and otherwise the row as a
    /// single leaf. The order matters because a collapsed expander has no planned expander and so
    /// reaches the leaf case.
    /// </summary>
    internal static double ValidatedRowHeight(
        MobilePlannedRow row,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights,
        double minimumTouchTarget)
    {
        if (row.ReservedHeight is { } reservedHeight)
        {
            if (!double.IsFinite(reservedHeight) || reservedHeight < 0)
                throw Invalid(row.ControlId, "The reserved placeholder height must be finite and non-negative");
            return reservedHeight;
        }

        if (row.Cells is { Count: > 0 } cells)
        {
            // Line heights are summed with the row's LineSpacing between lines; starting at minus
            // one spacing cancels the spacing added before the first line. Lines of 40 and 48 with
            // spacing 8 give 96.
            var cellSpacing = row.RowSizing?.LineSpacing ?? 0;
            var lineHeights = LineHeights(cells, heights, minimumTouchTarget);
            var linesHeight = -cellSpacing;
            foreach (var lineHeight in lineHeights)
                linesHeight += cellSpacing + lineHeight;
            if (!double.IsFinite(linesHeight) || linesHeight < 0)
                throw Invalid(row.ControlId, "The measured content extent is not finite");
            return linesHeight;
        }

        if (row.Expander is { } expander)
            return ExpanderHeight(row, expander, heights, minimumTouchTarget);

        // A section's height is its chrome height, plus padding above and below its content, plus
        // the natural height of its column.
        if (row.Section is { } section)
            return SectionChrome(row, heights).Height +
                SectionVerticalPadding * 2 +
                ColumnNaturalHeight(section, heights, minimumTouchTarget);

        // A leaf's height must have been measured at exactly the width planned for it; any other
        // width, or a non-finite or negative height, fails. Interactive rows are raised to the
        // minimum touch target.
        if (!heights.TryGetValue(row.ControlId, out var height) ||
            !double.IsFinite(height.AssignedWidth) ||
            !double.IsFinite(height.Height) || height.Height < 0 ||
            height.AssignedWidth != row.WidthFrame.Width)
            throw Invalid(
                row.ControlId,
                "Height must be finite and measured at its assigned width");
        return Math.Max(height.Height, row.Interactive ? minimumTouchTarget : 0);
    }

    /// <summary>
    /// Fetches a section's chrome measurement. It must be taken at the section's width, with a
    /// header height between zero and the total chrome height, because arranging places content
    /// below the header using that value.
    /// </summary>
    private static MobileControlHeight SectionChrome(
        MobilePlannedRow row,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights)
    {
        if (!heights.TryGetValue(row.ControlId, out var chrome) ||
            chrome.AssignedWidth != row.WidthFrame.Width ||
            !double.IsFinite(chrome.Height) || chrome.Height < 0 ||
            !double.IsFinite(chrome.SectionHeaderHeight) ||
            chrome.SectionHeaderHeight < 0 ||
            chrome.SectionHeaderHeight > chrome.Height)
            throw Invalid(
                row.ControlId,
                "Section captions must be measured at the Section's assigned width");
        return chrome;
    }

    /// <summary>
    /// An expanded expander's height is its header plus either its reserved placeholder height or
    /// its children stacked with ChildSpacing between them; with neither, it is just the header.
    /// </summary>
    internal static double ExpanderHeight(
        MobilePlannedRow row,
        MobilePlannedExpander expander,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights,
        double minimumTouchTarget)
    {
        var header = ExpanderHeaderHeight(row, heights, minimumTouchTarget);
        if (expander.ReservedContentHeight is { } reservedContent)
        {
            if (!double.IsFinite(reservedContent) || reservedContent < 0)
                throw Invalid(row.ControlId, "The reserved placeholder height must be finite and non-negative");
            return header + reservedContent;
        }
        if (expander.Children is not { Count: > 0 } children)
            return header;

        // Starting at minus one spacing means spacing falls only between children, not between the
        // header and the first child.
        var height = header - expander.ChildSpacing;
        foreach (var child in children)
            height += expander.ChildSpacing + ColumnChildHeight(child, heights, minimumTouchTarget);
        if (!double.IsFinite(height) || height < 0)
            throw Invalid(row.ControlId, "The measured content extent is not finite");
        return height;
    }

    /// <summary>
    /// The header height follows the same measured-at-assigned-width rule as a leaf, and is raised
    /// to the touch target because expander rows are interactive.
    /// </summary>
    private static double ExpanderHeaderHeight(
        MobilePlannedRow row,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights,
        double minimumTouchTarget)
    {
        if (!heights.TryGetValue(row.ControlId, out var height) ||
            !double.IsFinite(height.AssignedWidth) ||
            !double.IsFinite(height.Height) || height.Height < 0 ||
            height.AssignedWidth != row.WidthFrame.Width)
            throw Invalid(
                row.ControlId,
                "Height must be finite and measured at its assigned width");
        return Math.Max(height.Height, row.Interactive ? minimumTouchTarget : 0);
    }

    /// <summary>
    /// Returns one height per line, the tallest cell on that line. The array is sized from the
    /// highest line index, and Max throws when the list is empty, so callers must pass at least one
    /// cell.
    /// </summary>
    private static double[] LineHeights(
        IReadOnlyList<MobilePlannedCell> cells,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights,
        double minimumTouchTarget)
    {
        var lines = new double[cells.Max(cell => cell.Line) + 1];
        foreach (var cell in cells)
        {
            var height = ValidatedCellHeight(cell, heights, minimumTouchTarget);
            if (height > lines[cell.Line])
                lines[cell.Line] = height;
        }
        return lines;
    }

    /// <summary>
    /// A column cell's height is its stacked natural height; a leaf cell must have been measured at
    /// the cell width.
    /// </summary>
    internal static double ValidatedCellHeight(
        MobilePlannedCell cell,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights,
        double minimumTouchTarget)
    {
        if (cell.Column is { } column)
            return ColumnNaturalHeight(column, heights, minimumTouchTarget);
        return ValidatedLeafHeight(cell.ControlId, cell.Width, cell.Interactive, heights, minimumTouchTarget);
    }

    /// <summary>
    /// Shared check for leaves: the height entry must exist, be finite and non-negative, and be
    /// measured at exactly this width. Interactive leaves get at least the minimum touch target.
    /// </summary>
    private static double ValidatedLeafHeight(
        Guid id,
        double width,
        bool interactive,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights,
        double minimumTouchTarget)
    {
        if (!heights.TryGetValue(id, out var height) ||
            !double.IsFinite(height.AssignedWidth) ||
            !double.IsFinite(height.Height) || height.Height < 0 ||
            height.AssignedWidth != width)
            throw Invalid(
                id,
                "Height must be finite and measured at its assigned width");
        return Math.Max(height.Height, interactive ? minimumTouchTarget : 0);
    }

    /// <summary>
    /// A column's natural height is its reserved placeholder height when one is set; otherwise it
    /// is its children's heights with the column's Spacing between them.
    /// </summary>
    private static double ColumnNaturalHeight(
        MobilePlannedColumn column,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights,
        double minimumTouchTarget)
    {
        if (column.ReservedHeight is { } reservedHeight)
        {
            if (!double.IsFinite(reservedHeight) || reservedHeight < 0)
                throw Invalid(column.ColumnId, "The reserved placeholder height must be finite and non-negative");
            return reservedHeight;
        }

        var height = -column.Sizing.Spacing;
        foreach (var child in column.Children)
            height += column.Sizing.Spacing + ColumnChildHeight(child, heights, minimumTouchTarget);
        if (!double.IsFinite(height) || height < 0)
            throw Invalid(column.ColumnId, "The measured content extent is not finite");
        return height;
    }

    /// <summary>
    /// A column child is a placeholder, a row of cells measured line by line like a top-level row,
    /// or a leaf measured at its planned width.
    /// </summary>
    private static double ColumnChildHeight(
        MobilePlannedColumnChild child,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights,
        double minimumTouchTarget)
    {
        if (child.ReservedHeight is { } reservedHeight)
        {
            if (!double.IsFinite(reservedHeight) || reservedHeight < 0)
                throw Invalid(child.ControlId, "The reserved placeholder height must be finite and non-negative");
            return reservedHeight;
        }

        if (child.IsRow)
        {
            var childCells = child.Cells;
            var cellSpacing = child.RowSizing?.LineSpacing ?? 0;
            var lineHeights = LineHeights(childCells, heights, minimumTouchTarget);
            var height = -cellSpacing;
            foreach (var lineHeight in lineHeights)
                height += cellSpacing + lineHeight;
            if (!double.IsFinite(height) || height < 0)
                throw Invalid(child.ControlId, "The measured content extent is not finite");
            return height;
        }
        return ValidatedLeafHeight(child.ControlId, child.Width, child.Interactive, heights, minimumTouchTarget);
    }

    /// <summary>
    /// Places a row's cells vertically. Each line starts below the previous one plus LineSpacing,
    /// and each cell is centred within its line's height; with a 48-tall line and a 40-tall cell,
    /// the cell sits 4 below the line's top. A column cell that fills height and has no placeholder
    /// takes the full line height. The cell's X is added to the row's X.
    /// </summary>
    internal static IReadOnlyList<(MobilePlannedCell Cell, MobileLayoutRect Bounds)> CellBounds(
        MobilePlannedRow row,
        MobileLayoutRect rowBounds,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights,
        double minimumTouchTarget)
    {
        var cells = row.Cells;
        var cellSpacing = row.RowSizing?.LineSpacing ?? 0;
        var lineHeights = LineHeights(cells, heights, minimumTouchTarget);
        var lineY = new double[lineHeights.Length];
        var y = rowBounds.Y;
        for (var index = 0; index < lineHeights.Length; index++)
        {
            if (index > 0)
                y += cellSpacing;
            lineY[index] = y;
            y += lineHeights[index];
        }

        var result = new List<(MobilePlannedCell, MobileLayoutRect)>(cells.Count);
        foreach (var cell in cells)
        {
            var height = ValidatedCellHeight(cell, heights, minimumTouchTarget);
            if (cell.Column is { Sizing.FillHeight: true, ReservedHeight: null })
                height = lineHeights[cell.Line];
            var lineHeight = lineHeights[cell.Line];
            result.Add((cell, new(
                rowBounds.X + cell.X,
                lineY[cell.Line] + (lineHeight - height) / 2,
                cell.Width,
                height)));
        }
        return result;
    }

    /// <summary>
    /// Expands a row into the frames of everything nested in it: expander content, section content
    /// or row cells. Sections place their column in the space left after the header, padding and
    /// insets.
    /// </summary>
    internal static IEnumerable<MobileNestedEntry> NestedEntries(
        MobilePlannedRow row,
        MobileLayoutRect bounds,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights,
        double minimumTouchTarget)
    {
        if (row.Expander is { } expander)
            return ExpanderEntries(
                expander,
                row,
                bounds,
                row.Group,
                heights,
                minimumTouchTarget);
        if (row.Section is { } section)
        {
            var chrome = SectionChrome(row, heights);
            // The inset is capped at half the width, so content width never goes negative. For a
            // 300-wide section, content starts 32 in and is 236 wide, and it begins below the
            // header height plus padding. Its height is the row height minus the chrome height and
            // both paddings, which equals the column's natural height used for the row height.
            var contentInset = Math.Min(SectionContentInset, bounds.Width / 2);
            var contentBounds = new MobileLayoutRect(
                bounds.X + contentInset,
                bounds.Y + chrome.SectionHeaderHeight + SectionVerticalPadding,
                bounds.Width - contentInset * 2,
                Math.Max(0, bounds.Height - chrome.Height - SectionVerticalPadding * 2));
            return ColumnEntries(
                section,
                contentBounds,
                row.Group,
                heights,
                minimumTouchTarget);
        }

        return RowCellEntries(row, bounds, heights, minimumTouchTarget);
    }

    /// <summary>
    /// Yields each cell's frame, parented to the row, followed by the frames inside any column
    /// cell, so descendants come right after their cell. A cell counts as a placeholder when it is
    /// a column with a reserved height.
    /// </summary>
    private static IEnumerable<MobileNestedEntry> RowCellEntries(
        MobilePlannedRow row,
        MobileLayoutRect frame,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights,
        double minimumTouchTarget)
    {
        if (row.Cells is not { Count: > 0 })
            yield break;

        foreach (var (cell, bounds) in CellBounds(row, frame, heights, minimumTouchTarget))
        {
            yield return new MobileNestedEntry(
                cell.ControlId,
                row.Group,
                bounds,
                cell.Interactive,
                row.ControlId,
                cell.Column is { ReservedHeight: not null });
            if (cell.Column is not { } column)
                continue;
            foreach (var entry in ColumnEntries(column, bounds, row.Group, heights, minimumTouchTarget))
                yield return entry;
        }
    }

    /// <summary>
    /// Stacks a column's children inside its rect and spreads any extra height evenly across the
    /// gaps between them. With a 200-tall rect, a natural height of 140 and three children at
    /// spacing 10, the surplus of 60 splits over two gaps, making each gap 40. A single child gets
    /// no extra and sits at the top. Placeholder columns yield nothing, since their own entry
    /// already stands for them.
    /// </summary>
    internal static IEnumerable<MobileNestedEntry> ColumnEntries(
        MobilePlannedColumn column,
        MobileLayoutRect columnRect,
        MobileLayoutGroupSlot group,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights,
        double minimumTouchTarget)
    {
        if (column.ReservedHeight is not null)
            yield break;
        var natural = ColumnNaturalHeight(column, heights, minimumTouchTarget);
        var surplus = Math.Max(0, columnRect.Height - natural);
        var gaps = column.Children.Count - 1;
        var spacing = column.Sizing.Spacing + (gaps > 0 ? surplus / gaps : 0);
        var y = columnRect.Y;
        var first = true;
        foreach (var child in column.Children)
        {
            if (!first)
                y += spacing;
            first = false;
            var childHeight = ColumnChildHeight(child, heights, minimumTouchTarget);
            var childRect = new MobileLayoutRect(columnRect.X + child.X, y, child.Width, childHeight);
            // Row children yield their own entry, never interactive, followed by their cells
            // through a temporary row built at the child's frame.
            if (child.ReservedHeight is not null)
            {
                yield return new MobileNestedEntry(child.ControlId, group, childRect, false, column.ColumnId, true);
            }
            else if (child.IsRow)
            {
                yield return new MobileNestedEntry(child.ControlId, group, childRect, false, column.ColumnId, false);
                var nestedRow = new MobilePlannedRow(child.ControlId, group, childRect, false, RowSizing: child.RowSizing, Cells: child.Cells);
                foreach (var entry in RowCellEntries(nestedRow, childRect, heights, minimumTouchTarget))
                    yield return entry;
            }
            else
            {
                yield return new MobileNestedEntry(child.ControlId, group, childRect, child.Interactive, column.ColumnId, false);
            }
            y += childHeight;
        }
        // The final Y is checked only after every child has been yielded, so this exception comes
        // at the end of enumeration.
        if (!double.IsFinite(y))
            throw Invalid(column.ColumnId, "The measured content extent is not finite");
    }

    /// <summary>
    /// Frames an expanded expander's content below its header, indented by the expander inset.
    /// Reserved content becomes one placeholder entry with an empty id spanning the inset width.
    /// Otherwise children are stacked down from the header with ChildSpacing, without the surplus
    /// spreading used for columns.
    /// </summary>
    internal static IEnumerable<MobileNestedEntry> ExpanderEntries(
        MobilePlannedExpander expander,
        MobilePlannedRow row,
        MobileLayoutRect expanderRect,
        MobileLayoutGroupSlot group,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights,
        double minimumTouchTarget)
    {
        var header = ExpanderHeaderHeight(row, heights, minimumTouchTarget);
        if (expander.ReservedContentHeight is { } reserved)
        {
            yield return new MobileNestedEntry(
                Guid.Empty,
                group,
                new(expanderRect.X + ExpanderContentInset, expanderRect.Y + header,
                    expanderRect.Width - ExpanderContentInset * 2, reserved),
                false,
                expander.ExpanderId,
                true);
            yield break;
        }
        if (expander.Children is not { Count: > 0 } children)
            yield break;

        var y = expanderRect.Y + header;
        var first = true;
        foreach (var child in children)
        {
            if (!first)
                y += expander.ChildSpacing;
            first = false;
            var childHeight = ColumnChildHeight(child, heights, minimumTouchTarget);
            // Child X is relative to the content, so both the inset and the expander's X are
            // added.
            var childRect = new MobileLayoutRect(
                expanderRect.X + ExpanderContentInset + child.X,
                y,
                child.Width,
                childHeight);
            if (child.ReservedHeight is not null)
            {
                yield return new MobileNestedEntry(
                    child.ControlId,
                    group,
                    childRect,
                    false,
                    expander.ExpanderId,
                    true);
            }
            else if (child.IsRow)
            {
                yield return new MobileNestedEntry(
                    child.ControlId,
                    group,
                    childRect,
                    false,
                    expander.ExpanderId,
                    false);
                var nestedRow = new MobilePlannedRow(
                    child.ControlId,
                    group,
                    childRect,
                    false,
                    RowSizing: child.RowSizing,
                    Cells: child.Cells);
                foreach (var entry in RowCellEntries(
                    nestedRow,
                    childRect,
                    heights,
                    minimumTouchTarget))
                    yield return entry;
            }
            else
            {
                yield return new MobileNestedEntry(
                    child.ControlId,
                    group,
                    childRect,
                    child.Interactive,
                    expander.ExpanderId,
                    false);
            }
            y += childHeight;
        }
        if (!double.IsFinite(y))
            throw Invalid(expander.ExpanderId, "The measured content extent is not finite");
    }

    /// <summary>
    /// One nested frame, with its owning row, column or expander as ParentId; Bounds use the same
    /// padded-area coordinates as top-level rows.
    /// </summary>
    internal readonly record struct MobileNestedEntry(
        Guid ControlId,
        MobileLayoutGroupSlot Group,
        MobileLayoutRect Bounds,
        bool Interactive,
        Guid ParentId,
        bool IsPlaceholder);

    /// <summary>Selects the strongest visible reveal for the focused leaf.</summary>
    public static MobileFocusReveal RevealFocus(
        MobileStackResult result,
        Guid controlId,
        MobileLayoutRect? focusWithinRow = null)
    {
        // The target is the focused rect grown by 8 above and 8 below: Y moves up by FocusMargin,
        // and the height grows by ExpanderContextInset, which is twice that margin.
        const double ExpanderContextInset = 16;
        const double FocusMargin = 8;
        // The control must appear exactly once in the result; Single throws if it is missing or
        // repeated.
        var row = result.Rows.Single(item => item.ControlId == controlId);
        var viewport = result.Geometry.Padded;
        // An empty viewport gives offset zero and no notices.
        if (viewport.IsEmpty)
            return new MobileFocusReveal(0, 0, []);

        // An optional focus rect narrows the target to part of the row, with its X and Y taken
        // relative to the row's ContentBounds.
        var localRow = focusWithinRow is { } focus
            ? focus with
            {
                X = row.ContentBounds.X + focus.X,
                Y = row.ContentBounds.Y + focus.Y
            }
            : row.ContentBounds;
        var desiredRowHeight = localRow.Height + ExpanderContextInset;
        var constrained = false;
        // When the target with its margins is taller than the viewport, its height is cut so that
        // the grown target just fits; a focus-partial notice later records the wanted and
        // available heights.
        if (localRow.Height + ExpanderContextInset > viewport.Height)
        {
            localRow = localRow with { Height = Math.Min(localRow.Height, Math.Max(0, viewport.Height - ExpanderContextInset)) };
            constrained = true;
        }
        var target = new MobileLayoutRect(
            viewport.X + localRow.X,
            localRow.Y - FocusMargin,
            localRow.Width,
            localRow.Height + ExpanderContextInset);
        // Only keyboard rects that stay inside the viewport after clipping and overlap the target
        // horizontally can hide it.
        var obstacles = result.Geometry.LocalKeyboard
            .Select(rect => MobileContentGeometry.Clip(rect, viewport))
            .Where(rect => !rect.IsEmpty && rect.X < target.Right && rect.Right > target.X)
            .ToArray();
        // Offsets may go up to one viewport height past the maximum scroll, which lets the target
        // be lifted above a keyboard near the end of the content.
        var maximumOffset = result.MaximumScroll + viewport.Height;
        var restored = result.ActualScroll;
        // Candidate offsets are the ends of both ranges, the current scroll, and offsets that
        // align the target's top or bottom with the viewport; the set drops duplicates.
        var candidates = new HashSet<double>
        {
            0,
            result.MaximumScroll,
            restored,
            maximumOffset,
            Math.Clamp(target.Y, 0, maximumOffset),
            Math.Clamp(target.Bottom - viewport.Height, 0, maximumOffset)
        };
        // For each obstacle, offsets are added that put the target's bottom at the obstacle's top
        // or its top at the obstacle's bottom, both measured relative to the viewport.
        foreach (var obstacle in obstacles)
        {
            candidates.Add(Math.Clamp(target.Bottom - (obstacle.Y - viewport.Y), 0, maximumOffset));
            candidates.Add(Math.Clamp(target.Y - (obstacle.Bottom - viewport.Y), 0, maximumOffset));
        }

        // Returns how much of the target's height is on screen at an offset: the part within the
        // viewport, minus every part covered by an obstacle. Each span is split into the pieces
        // above and below each obstacle.
        double Visible(double offset)
        {
            var targetTop = Math.Max(0, target.Y - offset);
            var targetBottom = Math.Min(viewport.Height, target.Bottom - offset);
            if (targetBottom <= targetTop)
                return 0;
            var spans = new List<(double Top, double Bottom)> { (targetTop, targetBottom) };
            foreach (var obstacle in obstacles)
            {
                var obstacleTop = obstacle.Y - viewport.Y;
                var obstacleBottom = obstacle.Bottom - viewport.Y;
                spans = spans.SelectMany(span =>
                    obstacleBottom <= span.Top || obstacleTop >= span.Bottom
                        ? [span]
                        : new (double Top, double Bottom)[]
                        {
                            (span.Top, Math.Min(span.Bottom, obstacleTop)),
                            (Math.Max(span.Top, obstacleBottom), span.Bottom)
                        }.Where(piece => piece.Bottom > piece.Top)).ToList();
            }
            return spans.Sum(span => span.Bottom - span.Top);
        }

        // Picks the offset that shows the most, then the one that moves least from the current
        // scroll, then the smallest, so ties always resolve the same way.
        var best = candidates
            .Select(offset => (Offset: offset, Visible: Visible(offset), Movement: Math.Abs(offset - restored)))
            .OrderByDescending(item => item.Visible)
            .ThenBy(item => item.Movement)
            .ThenBy(item => item.Offset)
            .First();
        var notices = new List<MobileLayoutNotice>();
        if (constrained)
            notices.Add(new("mob.layout.focus-partial", controlId, desiredRowHeight, viewport.Height));
        // A focus-obscured notice is added when even the best offset shows less than the full
        // target.
        if (best.Visible < target.Height)
            notices.Add(new("mob.layout.focus-obscured", controlId, best.Visible, target.Height));
        // The second value is the part of the offset beyond the normal maximum scroll, which is 0
        // unless the chosen offset scrolls past the end.
        return new(best.Offset, Math.Max(0, best.Offset - result.MaximumScroll), notices);
    }

    /// <summary>
    /// Builds, but does not throw, a format exception carrying one invalid-measurement error for
    /// the id, which is null for errors about the whole call; callers throw it.
    /// </summary>
    private static MobileLayoutFormatException Invalid(Guid? id, string message) =>
        new([new MobileLayoutValidationError(
            "mob.layout.invalid-measurement",
            message,
            id)]);

    /// <summary>
    /// A planned flow slot; Width is 0 for fill slots until their share is worked out per line.
    /// </summary>
    private sealed record ChildSlot(Guid Id, double Width, bool Fill, bool Interactive);
}
