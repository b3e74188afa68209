/*
 * Computes a mobile page layout in two passes. Plan uses the projection, the environment and the
 * intrinsic widths to choose side-by-side columns or one compact column, and to fix each group's
 * width and row frames. Arrange takes that plan and the measured heights, stacks the rows,
 * resolves scroll offsets from remembered bookmarks, can scroll to reveal focus, and produces the
 * next continuity state. ObserveScroll writes a user scroll back into that state as bookmarks, so
 * the next Arrange can restore the position. Arrange must receive the revision and spacing that
 * Plan used.
 */
using Telsaren.Compiler;

namespace Telsaren.Mobile.Layout;

public static class MobileArrangementLayout
{
    public static MobileArrangementWidthPlan Plan(
        MobileLayoutRuntimeProjection projection,
        MobileLayoutEnvironment environment,
        long revision,
        IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic,
        MobileLayoutContinuityState previous,
        string presentationKey,
        bool reserveEmptyRows = false)
    {
        ArgumentNullException.ThrowIfNull(projection);
        ArgumentNullException.ThrowIfNull(intrinsic);
        ArgumentNullException.ThrowIfNull(previous);
        ArgumentException.ThrowIfNullOrEmpty(presentationKey);
        // Continuity carries over only for the same presentation key. A new key starts from the
        // empty state, so bookmarks and focus from another presentation are never reused.
        var continuity = previous.PresentationKey == presentationKey
            ? previous
            : MobileLayoutContinuityState.Empty with { PresentationKey = presentationKey };
        var geometry = MobileContentGeometry.Resolve(environment, projection.Spacing);
        var notes = geometry.Diagnostics.ToList();
        var zero = new MobileLayoutRect(0, 0, 0, 0);
        // An empty geometry short-circuits with zero viewports and no rows. Arrange recognises
        // this case by the Empty arrangement.
        if (geometry.IsEmpty)
            return new MobileArrangementWidthPlan(
                revision,
                geometry,
                MobileLayoutArrangement.Empty,
                zero,
                zero,
                0,
                0,
                [],
                [],
                [],
                [],
                continuity,
                environment,
                projection.Spacing,
                notes);

        var containers = MobileContainerTables.From(projection);
        // True only for an id that is a container row with at least one child, whether or not any
        // child is visible.
        bool NonEmpty(Guid id) => containers.Rows.TryGetValue(id, out var row) && row.ChildIds.Count > 0;
        // Filters a top-level id list in its given order. A row is kept if any child is visible,
        // or always when keepEmptyRows is set. A leaf is kept only when its measurement says it is
        // visible. Every leaf needs a finite, non-negative intrinsic width, even a hidden one, or
        // planning throws.
        List<Guid> Canonical(IReadOnlyList<Guid> ids, bool keepEmptyRows)
        {
            var result = new List<Guid>();
            foreach (var id in ids)
            {
                if (containers.Rows.TryGetValue(id, out var row))
                {
                    if (keepEmptyRows || row.ChildIds.Any(childId => MobileStackLayout.ContainerChildVisible(childId, containers, intrinsic)))
                        result.Add(id);
                    continue;
                }
                // A missing entry short-circuits to true here, so it throws before the width is
                // read.
                if (!(intrinsic.TryGetValue(id, out var measure) && double.IsFinite(measure.Width)) || measure.Width < 0)
                    throw Invalid(id, "Missing or invalid intrinsic measurement");
                if (measure.Visible)
                    result.Add(id);
            }
            return result;
        }
        (double minimumExtent, double preferredExtent) GroupSize(IReadOnlyList<Guid> ids, MobileLayoutGroupSize size)
        {
            if (ids.Count == 0) return (0, 0);
            var minimum = size.MinimumColumnWidth;
            foreach (var id in ids)
            {
                if (containers.Rows.ContainsKey(id) || containers.Expanders.ContainsKey(id)) continue;
                if (!projection.Sizing.TryGetValue(id, out var sizing))
                    throw Invalid(id, "Missing control sizing");
                minimum = Math.Max(minimum, environment.Interaction.WidthBounds(sizing, intrinsic[id].Interactive).Item1);
            }
            var preferred = Math.Max(minimum, size.PreferredMaximumWidth);
            if (preferred > size.PreferredMaximumWidth)
                notes.Add(new MobileLayoutNotice("mob.layout.group-width-raised", ids[0], preferred, size.PreferredMaximumWidth));
            return (minimum, preferred);
        }
        // These base lists never keep empty rows. They decide whether a group has authored
        // content, which is what column mode and the compact branch test.
        var primaryBase = Canonical(projection.PrimaryControlIds, false);
        var secondaryBase = Canonical(projection.SecondaryControlIds, false);
        var primaryHasAuthoredItems = primaryBase.Count > 0;
        var secondaryHasAuthoredItems = secondaryBase.Count > 0;
        var hasVisibleProjection = projection.PrimaryControlIds.Concat(projection.SecondaryControlIds).Any(NonEmpty);
        // Empty rows are reserved only when the page has something to show, so a fully empty
        // projection does not produce placeholder rows.
        var reserve = reserveEmptyRows && (primaryHasAuthoredItems || secondaryHasAuthoredItems || hasVisibleProjection);
        var primary = reserve ? Canonical(projection.PrimaryControlIds, true) : primaryBase;
        var secondary = reserve ? Canonical(projection.SecondaryControlIds, true) : secondaryBase;
        var primarySize = GroupSize(primary, projection.PrimaryGroupSize);
        var secondarySize = GroupSize(secondary, projection.SecondaryGroupSize);
        var paddedExt = geometry.Padded;
        var hasBoth = primaryHasAuthoredItems && secondaryHasAuthoredItems;
        // Columns need content in both groups and room for both minimums plus the gap. For
        // example, a padded width of 700 with minimums 320 and 300 and a gap of 24 needs 644, so
        // columns are used.
        var columns = hasBoth && paddedExt.Width >= primarySize.minimumExtent + projection.Spacing.InterGroupGap + secondarySize.minimumExtent;
        var arrangement = columns ? MobileLayoutArrangement.Columns : MobileLayoutArrangement.Compact;
        var primaryViewport = zero;
        var secondaryViewport = zero;
        double primaryWidth = 0, secondaryWidth = 0;
        if (columns)
        {
            // The clamp bounds are always ordered: column mode guarantees available is at least
            // the sum of the minimums, and available never exceeds the sum of the preferred
            // widths. For example, 676 available with preferred widths 400 and 360 and minimums
            // 320 and 300 gives half 338 within [320, 376], so each group gets 338.
            var available = Math.Min(paddedExt.Width - projection.Spacing.InterGroupGap, primarySize.preferredExtent + secondarySize.preferredExtent);
            primaryWidth = Math.Clamp(available / 2, Math.Max(primarySize.minimumExtent, available - secondarySize.preferredExtent), Math.Min(primarySize.preferredExtent, available - secondarySize.minimumExtent));
            secondaryWidth = available - primaryWidth;
            // Centres the two columns plus the gap inside the padded area. When available is
            // capped at the preferred sum, the leftover space is split equally on both sides.
            var start = paddedExt.X + (paddedExt.Width - available - projection.Spacing.InterGroupGap) / 2;
            // Right-to-left reading order places the secondary group first, mirroring the column
            // positions.
            var primaryX = environment.Direction == MobileLayoutDirection.LeftToRight ? start : start + secondaryWidth + projection.Spacing.InterGroupGap;
            var secondaryX = environment.Direction == MobileLayoutDirection.LeftToRight
                ? start + primaryWidth + projection.Spacing.InterGroupGap
                : start;
            primaryViewport = new MobileLayoutRect(primaryX, paddedExt.Y, primaryWidth, paddedExt.Height);
            secondaryViewport = new MobileLayoutRect(secondaryX, paddedExt.Y, secondaryWidth, paddedExt.Height);
        }
        else
        {
            // In compact mode both groups share one centred viewport, as wide as the wider
            // preferred width but no wider than the padded area.
            var commonWidth = Math.Min(paddedExt.Width, Math.Max(primarySize.preferredExtent, secondarySize.preferredExtent));
            var common = new MobileLayoutRect(paddedExt.X + (paddedExt.Width - commonWidth) / 2, paddedExt.Y, commonWidth, paddedExt.Height);
            // A group counts as present if it has authored items or, when reserving, only empty
            // placeholder rows.
            var primaryHasItems = primaryHasAuthoredItems || primary.Count > 0;
            var secondaryHasItems = secondaryHasAuthoredItems || secondary.Count > 0;
            primaryWidth = primaryHasItems ? Math.Min(commonWidth, primarySize.preferredExtent) : 0;
            secondaryWidth = secondaryHasItems ? Math.Min(commonWidth, secondarySize.preferredExtent) : 0;
            primaryViewport = primaryHasItems ? common : zero;
            secondaryViewport = secondaryHasItems ? common : zero;
        }
        var rows = new List<MobilePlannedRow>();
        // Row frames are computed relative to the group viewport. In columns the width fills the
        // viewport; in compact mode a narrower group is centred inside the common viewport by the
        // offset. The reserveEmptyRows argument is passed through as given.
        void Plan(IReadOnlyList<Guid> ids, MobileLayoutGroupSlot slot, MobileLayoutRect vp, double width)
        {
            if (ids.Count == 0) return;
            var offset = columns ? 0 : (vp.Width - width) / 2;
            rows.AddRange(MobileStackLayout.PlanGroupRows(ids, slot, projection.Sizing, containers, intrinsic, environment.Interaction, environment.Direction, offset, width, notes, reserveEmptyRows));
        }
        Plan(primary, MobileLayoutGroupSlot.Primary, primaryViewport, primaryWidth);
        Plan(secondary, MobileLayoutGroupSlot.Secondary, secondaryViewport, secondaryWidth);
        // Focus-eligible ids are taken from all leaf controls in the projection, not only the
        // visible ones. Arrange later checks them against the planned rows.
        return new MobileArrangementWidthPlan(revision, geometry, arrangement, primaryViewport, secondaryViewport, primaryWidth, secondaryWidth, rows, primary, secondary, projection.LeafControlIds().Where(id => intrinsic.TryGetValue(id, out var measure) && measure.FocusEligible).ToArray(), continuity, environment, projection.Spacing, notes);
    }

    public static MobileArrangementResult Arrange(
        MobileArrangementWidthPlan plan,
        MobileLayoutSpacing spacing,
        long measurementRevision,
        IReadOnlyDictionary<Guid, MobileControlHeight> heights,
        MobileLayoutRect? focusWithinRow = null,
        bool revealFocus = true)
    {
        ArgumentNullException.ThrowIfNull(plan);
        ArgumentNullException.ThrowIfNull(heights);
        // The heights must come from the same revision the widths were planned for, and spacing
        // must match, because row frames and gaps were fixed during planning.
        if (measurementRevision != plan.Revision)
            throw Invalid(null, "The measurement revision is stale");
        if (spacing != plan.Spacing)
            throw Invalid(null, "The page spacing changed after width planning");
        if (plan.Arrangement == MobileLayoutArrangement.Empty)
            return new MobileArrangementResult(plan.Arrangement, plan.Geometry, null, null, new(0, 0, 0, 0), 0, 0, 0, 0, [], plan.Previous, plan.Diagnostics);
        var diagnostics = plan.Diagnostics.ToList();
        (IReadOnlyList<MobileMeasuredRow> Rows, double Height) Stack(IEnumerable<MobilePlannedRow> planned)
        {
            var measured = new List<MobileMeasuredRow>();
            double y = 0;
            var minimumTouchTarget = plan.Environment.Interaction.MinimumTouchTarget;
            foreach (var row in planned)
            {
                if (measured.Count > 0) y += spacing.RowSpacing;
                var height = MobileStackLayout.ValidatedRowHeight(row, heights, minimumTouchTarget);
                var bounds = new MobileLayoutRect(row.WidthFrame.X, y, row.WidthFrame.Width, height);
                measured.Add(new MobileMeasuredRow(row.ControlId, row.Group, bounds, new MobileLayoutRect(0, 0, 0, 0), null, row.ReservedHeight.HasValue));
                if (row.Cells is { Count: > 0 })
                {
                    foreach (var (cell, cellBounds) in MobileStackLayout.CellBounds(row, bounds, heights, minimumTouchTarget))
                    {
                        measured.Add(new MobileMeasuredRow(cell.ControlId, row.Group, cellBounds, new MobileLayoutRect(0, 0, 0, 0), row.ControlId, cell.Column?.ReservedHeight.HasValue == true));
                        if (cell.Column is { } column)
                        {
                            foreach (var entry in MobileStackLayout.ColumnEntries(column, cellBounds, row.Group, heights, minimumTouchTarget))
                                measured.Add(new MobileMeasuredRow(entry.ControlId, entry.Group, entry.Bounds, new MobileLayoutRect(0, 0, 0, 0), entry.ParentId, entry.IsPlaceholder));
                        }
                    }
                }
                if (row.Expander is { } expander)
                {
                    foreach (var entry in MobileStackLayout.ExpanderEntries(expander, row, bounds, row.Group, heights, minimumTouchTarget))
                        measured.Add(new MobileMeasuredRow(entry.ControlId, entry.Group, entry.Bounds, new MobileLayoutRect(0, 0, 0, 0), entry.ParentId, entry.IsPlaceholder));
                }
                // The running extent is checked after each row, so an overflow to infinity is
                // reported against the row that caused it.
                y += height;
                if (!double.IsFinite(y))
                    throw Invalid(row.ControlId, "The measured content extent is not finite");
            }
            return (measured, y);
        }
        var (primaryRows, primaryHeight) = Stack(plan.Rows.Where(row => row.Group == MobileLayoutGroupSlot.Primary));
        var (secondaryRows, secondaryHeight) = Stack(plan.Rows.Where(row => row.Group == MobileLayoutGroupSlot.Secondary));
        // Despite the prev prefix, these are the visible orders of the current plan. Remap moves
        // old bookmarks from the prior orders onto them.
        var prevPrimaryOrder = plan.VisiblePrimaryOrder;
        var prevSecondaryOrder = plan.VisibleSecondaryOrder;
        var previous = plan.Previous;
        var rememberedPrimary = Remap(previous.PrimaryBookmark, previous.PriorVisiblePrimaryOrder, prevPrimaryOrder);
        var rememberedSecondary = Remap(previous.SecondaryBookmark, previous.PriorVisibleSecondaryOrder, prevSecondaryOrder);
        // A compact flow-edge layout may intentionally copy its common scroll position into one presentation's
        // private bookmark. If that presentation later returns to columns, restore only the control if it is
        // currently visible in that presentation; otherwise keep the page's normal first-visible bias.
        var imported = previous.PrimaryBookmark ?? previous.SecondaryBookmark;
        if (imported is not null && prevPrimaryOrder.Contains(imported.ControlId))
            rememberedPrimary = imported;
        var importedSecondary = previous.SecondaryBookmark ?? previous.PrimaryBookmark;
        if (importedSecondary is not null && prevSecondaryOrder.Contains(importedSecondary.ControlId))
            rememberedSecondary = importedSecondary;
        // Without any bookmark, a group starts at its first visible control with offset 0.
        rememberedPrimary ??= First(prevPrimaryOrder);
        rememberedSecondary ??= First(prevSecondaryOrder);
        var combined = prevPrimaryOrder.Concat(prevSecondaryOrder).ToArray();
        // Coming from columns, compact mode restores from the primary bookmark, or the secondary
        // one if there is none. Otherwise the compact bookmark is remapped across the concatenated
        // prior and current orders.
        var compactRemembered = previous.LastUsableArrangement == MobileLayoutArrangement.Columns
            ? rememberedPrimary ?? rememberedSecondary
            : Remap(previous.CompactBookmark, previous.PriorVisiblePrimaryOrder.Concat(previous.PriorVisibleSecondaryOrder).ToArray(), combined) ?? rememberedPrimary ?? rememberedSecondary;
        // The shared viewport is the primary viewport unless it is empty. In compact mode both are
        // the same common rectangle, or one is zero.
        var shared = plan.PrimaryViewport.IsEmpty ? plan.SecondaryViewport : plan.PrimaryViewport;
        var primaryViewport = plan.PrimaryViewport;
        // In columns the viewport width equals the group width, so the centring offset is 0. In
        // compact mode a narrower group is centred in the common viewport.
        var primary = new MobileLayoutRect(primaryViewport.X + (primaryViewport.Width - plan.PrimaryWidth) / 2, primaryViewport.Y, plan.PrimaryWidth, primaryViewport.Height);
        var secondaryViewport = plan.SecondaryViewport;
        var secondary = new MobileLayoutRect(secondaryViewport.X + (secondaryViewport.Width - plan.SecondaryWidth) / 2, secondaryViewport.Y, plan.SecondaryWidth, secondaryViewport.Height);
        double primaryMaximum = 0, secondaryMaximum = 0, compactContentExtent = 0, compactMaximum = 0, pScroll = 0, sScroll = 0, compactScroll = 0, extraClearance = 0;
        IReadOnlyList<MobileMeasuredRow> rows;
        if (plan.Arrangement == MobileLayoutArrangement.Columns)
        {
            // Maximum scroll is the content height beyond the viewport height, and never negative.
            primaryMaximum = Math.Max(0, primaryHeight - primary.Height);
            secondaryMaximum = Math.Max(0, secondaryHeight - secondary.Height);
            pScroll = Resolve(rememberedPrimary, primaryRows, primaryMaximum);
            sScroll = Resolve(rememberedSecondary, secondaryRows, secondaryMaximum);
            // Moves content-space bounds into the viewport, subtracts the scroll offset, and clips
            // to the viewport.
            MobileMeasuredRow Visible(MobileMeasuredRow row, MobileLayoutRect viewport, double offset) =>
                row with
                {
                    VisibleBounds = MobileContentGeometry.Clip(new(
                        viewport.X + row.ContentBounds.X,
                        viewport.Y + row.ContentBounds.Y - offset,
                        row.ContentBounds.Width,
                        row.ContentBounds.Height), viewport),
                };
            rows = [
                .. primaryRows.Select(row => Visible(row, plan.PrimaryViewport, pScroll)),
                .. secondaryRows.Select(row => Visible(row, plan.SecondaryViewport, sScroll))];
        }
        else
        {
            // Preserve an explicit inter-group boundary in the one-column projection.
            var separator = primaryRows.Count > 0 && secondaryRows.Count > 0 ? spacing.InterGroupGap : 0;
            // Secondary rows are shifted below the primary content and the separator. For example,
            // primary content of 172 and a gap of 24 move the secondary rows down by 196.
            var secondaryY = primaryHeight + separator;
            secondaryRows = secondaryRows.Select(row => row with { ContentBounds = row.ContentBounds with { Y = row.ContentBounds.Y + secondaryY } }).ToArray();
            compactContentExtent = primaryHeight + separator + secondaryHeight;
            compactMaximum = Math.Max(0, compactContentExtent - shared.Height);
            var ordered = primaryRows.Concat(secondaryRows).ToArray();
            // One scroll offset serves both groups in compact mode, so both group offsets and
            // maximums are set to the compact values.
            compactScroll = Resolve(compactRemembered, ordered, compactMaximum);
            pScroll = sScroll = compactScroll;
            primaryMaximum = secondaryMaximum = compactMaximum;
            // In compact mode the group rectangles describe each group's content span in the
            // stacked column rather than a scrollable viewport.
            primary = primary with { Y = shared.Y, Height = primaryHeight };
            secondary = secondary with { Y = shared.Y + secondaryY, Height = secondaryHeight };
            MobileMeasuredRow Visible(MobileMeasuredRow row) => row with
            {
                VisibleBounds = MobileContentGeometry.Clip(new(
                    shared.X + row.ContentBounds.X,
                    shared.Y + row.ContentBounds.Y - compactScroll,
                    row.ContentBounds.Width,
                    row.ContentBounds.Height), shared)
            };
            rows = ordered.Select(Visible).ToArray();
        }
        // Focus survives only if the previously focused control is still a leaf in the planned
        // rows and is focus eligible. Otherwise it is dropped, and the text editing token is
        // cleared below.
        Guid? focusId = previous.FocusedControlId is { } focused && MobileStackLayout.PlannedRowsContainLeaf(plan.Rows, focused) && plan.FocusEligibleIds.Contains(focused) ? focused : null;
        if (revealFocus && focusId is { } revealedId)
        {
            // In columns, focus counts as primary unless its row is found in the secondary group,
            // so a focus row that is not found falls back to primary. In compact mode this value
            // is not used.
            var focusInPrimary = plan.Arrangement != MobileLayoutArrangement.Compact &&
                rows.FirstOrDefault(row => row.ControlId == focusId)?.Group == MobileLayoutGroupSlot.Secondary ? false : true;
            var group = plan.Arrangement == MobileLayoutArrangement.Compact ? shared : focusInPrimary ? plan.PrimaryViewport : plan.SecondaryViewport;
            var inGroup = plan.Arrangement == MobileLayoutArrangement.Compact ? rows : rows.Where(row => row.Group == (focusInPrimary ? MobileLayoutGroupSlot.Primary : MobileLayoutGroupSlot.Secondary)).ToArray();
            var offset = plan.Arrangement == MobileLayoutArrangement.Compact ? compactMaximum : focusInPrimary ? primaryMaximum : secondaryMaximum;
            var currentScroll = plan.Arrangement == MobileLayoutArrangement.Compact ? compactScroll : focusInPrimary ? pScroll : sScroll;
            // Reveal works on a geometry whose padded area is the focused group's viewport. The
            // maximum scroll is passed as the limit and the current scroll as the starting point.
            var reveal = MobileStackLayout.RevealFocus(new(plan.Geometry with { Padded = group }, inGroup, 0, offset, currentScroll, []), focusId.Value, focusWithinRow);
            diagnostics.AddRange(reveal.Diagnostics);
            extraClearance = reveal.ExtraClearance;
            if (plan.Arrangement == MobileLayoutArrangement.Compact)
            {
                pScroll = sScroll = compactScroll = reveal.ScrollOffset;
                // Both row lists are rebuilt with the revealed offset. The secondary rows already
                // carry their compact shift.
                rows = [.. primaryRows.Concat(secondaryRows).Select(row => MobileArrangementLayout.Visible(row, shared, compactScroll))];
            }
            else if (focusInPrimary)
            {
                pScroll = reveal.ScrollOffset;
                rows = [.. primaryRows.Select(row => Visible(row, plan.PrimaryViewport, pScroll)), .. secondaryRows.Select(row => Visible(row, plan.SecondaryViewport, sScroll))];
            }
            else
            {
                sScroll = reveal.ScrollOffset;
                rows = [.. primaryRows.Select(row => Visible(row, plan.PrimaryViewport, pScroll)), .. secondaryRows.Select(row => Visible(row, plan.SecondaryViewport, sScroll))];
            }
        }
        var next = previous with
        {
            LastUsableArrangement = plan.Arrangement,
            PrimaryBookmark = rememberedPrimary,
            SecondaryBookmark = rememberedSecondary,
            PriorVisiblePrimaryOrder = prevPrimaryOrder.SequenceEqual(previous.PriorVisiblePrimaryOrder) ? previous.PriorVisiblePrimaryOrder : prevPrimaryOrder.ToArray(),
            PriorVisibleSecondaryOrder = prevSecondaryOrder.SequenceEqual(previous.PriorVisibleSecondaryOrder) ? previous.PriorVisibleSecondaryOrder : prevSecondaryOrder.ToArray(),
            PrimaryScrollOffset = prevPrimaryOrder.Count == 0 ? null : pScroll,
            SecondaryScrollOffset = prevSecondaryOrder.Count == 0 ? null : sScroll,
            CompactBookmark = compactRemembered,
            CompactScrollOffset = plan.Arrangement == MobileLayoutArrangement.Compact ? compactScroll : previous.CompactScrollOffset,
            FocusedControlId = focusId,
            TextEditingToken = focusId is null ? null : previous.TextEditingToken,
        };
        return new(plan.Arrangement, plan.Geometry,
            primaryRows.Count == 0 ? null : new(primary, primaryHeight, primaryMaximum, pScroll, rows.Where(row => row.Group == MobileLayoutGroupSlot.Primary).ToArray()),
            secondaryRows.Count == 0 ? null : new(secondary, secondaryHeight, secondaryMaximum, sScroll, rows.Where(row => row.Group == MobileLayoutGroupSlot.Secondary).ToArray()),
            shared, compactContentExtent, compactMaximum, compactScroll, extraClearance, rows, next, diagnostics);
    }

    public static MobileLayoutContinuityState ObserveScroll(
        MobileArrangementResult result,
        MobileLayoutGroupSlot group,
        double offset)
    {
        // The offset is validated before the empty case, so a bad offset throws even when there is
        // nothing to scroll.
        if (!double.IsFinite(offset) || offset < 0)
            throw Invalid(null, "Scroll offset must be finite and non-negative");
        if (result.Arrangement == MobileLayoutArrangement.Empty)
            return result.Next;
        var next = result.Next;
        if (result.Arrangement == MobileLayoutArrangement.Compact)
        {
            // Offsets beyond the maximum are clamped. The bookmark records the first control whose
            // bottom is below the clamped top.
            var y = Math.Min(offset, result.CompactMaximumScroll);
            var bookmark = AtTop(result.Rows, y);
            var advanced = next with
            {
                CompactBookmark = bookmark,
                CompactScrollOffset = y,
                // Familiar columns flow edge: migrate the common compact scroll to the visible group's own
                // bookmark, so returning to columns does not preserve only whichever group was active once.
                PrimaryBookmark = bookmark is not null && result.Primary?.Rows.Any(row => row.ControlId == bookmark.ControlId) == true
                    ? bookmark
                    : next.PrimaryBookmark,
                SecondaryBookmark = bookmark is not null && result.Secondary?.Rows.Any(row => row.ControlId == bookmark.ControlId) == true
                    ? bookmark with { WithinControlOffset = Math.Max(0, bookmark.WithinControlOffset) }
                    : next.SecondaryBookmark,
            };
            return advanced;
        }
        // In columns only the scrolled group's bookmark and offset change, and an absent group
        // leaves the state unchanged.
        var selected = group == MobileLayoutGroupSlot.Primary ? result.Primary : result.Secondary;
        if (selected is null) return next;
        var clamped = Math.Min(offset, selected.MaximumScroll);
        var newBookmark = AtTop(selected.Rows, clamped);
        return group == MobileLayoutGroupSlot.Primary
            ? next with { PrimaryBookmark = newBookmark, PrimaryScrollOffset = clamped }
            : next with { SecondaryBookmark = newBookmark, SecondaryScrollOffset = clamped };
    }

    /// <summary>
    /// Gives a bookmark at the top of the first control, or null for an empty order.
    /// </summary>
    private static MobileLayoutBookmark? First(IReadOnlyList<Guid> order) =>
        order.Count == 0 ? null : new(order[0], 0);

    /// <summary>
    /// Carries a bookmark into a new visible order. A control that is still visible keeps its
    /// bookmark and within-control offset. A removed control is replaced by the nearest later
    /// survivor from the old order, then the nearest earlier one, at offset 0; otherwise the first
    /// current control is used. For example, old order [A, B, C, D], current order [A, D] and a
    /// bookmark on B give D.
    /// </summary>
    private static MobileLayoutBookmark? Remap(
        MobileLayoutBookmark? bookmark,
        IReadOnlyList<Guid> oldOrder,
        IReadOnlyList<Guid> currentOrder)
    {
        if (currentOrder.Count == 0) return null;
        if (bookmark is null) return null;
        if (currentOrder.Contains(bookmark.ControlId)) return bookmark;
        var index = -1;
        for (var i = 0; i < oldOrder.Count; i++)
            if (oldOrder[i] == bookmark.ControlId)
            {
                index = i;
                break;
            }
        if (index >= 0)
        {
            for (var i = index + 1; i < oldOrder.Count; i++)
                if (currentOrder.Contains(oldOrder[i])) return new(oldOrder[i], 0);
            for (var i = index - 1; i >= 0; i--)
                if (currentOrder.Contains(oldOrder[i])) return new(oldOrder[i], 0);
        }
        return First(currentOrder);
    }

    /// <summary>
    /// Turns a bookmark into a scroll offset: the row's top plus the within-control offset limited
    /// to the row's height, then clamped to [0, maximum]. For example, a row at 200 with height 60
    /// and an offset of 80 gives 260, and a maximum of 240 gives 240. A null bookmark or an unknown
    /// control scrolls to 0.
    /// </summary>
    private static double Resolve(MobileLayoutBookmark? bookmark, IReadOnlyList<MobileMeasuredRow> rows, double maximum)
    {
        if (bookmark is null) return 0;
        if (!double.IsFinite(bookmark.WithinControlOffset))
            throw Invalid(bookmark.ControlId, "Bookmark offset must be finite");
        var row = rows.FirstOrDefault(item => item.ControlId == bookmark.ControlId);
        return row is null ? 0 : Math.Clamp(row.ContentBounds.Y + Math.Clamp(bookmark.WithinControlOffset, 0, row.ContentBounds.Height), 0, maximum);
    }

    /// <summary>
    /// Finds the first non-cell row whose bottom lies below the given top and records how far into
    /// it the top falls. For example, rows spanning 0–48 and 56–116 with a top of 70 give the
    /// second row with offset 14.
    /// </summary>
    private static MobileLayoutBookmark? AtTop(IReadOnlyList<MobileMeasuredRow> rows, double top)
    {
        foreach (var row in rows)
        {
            // Cells share their owning row's measured height for alignment and must not hide the owning
            // row from its parent's top bookmark.
            if (row.IsRowCell) continue;
            if (row.ContentBounds.Bottom > top) return new(row.ControlId, Math.Max(0, top - row.ContentBounds.Y));
        }
        // If the top is past every row, the bookmark sits at the bottom of the last non-cell row.
        // With no such rows it is null.
        var last = rows.LastOrDefault(row => !row.IsRowCell);
        return last is null ? null : new(last.ControlId, last.ContentBounds.Height);
    }

    /// <summary>
    /// Same translation and clipping as the local helpers, usable from any branch of Arrange.
    /// </summary>
    private static MobileMeasuredRow Visible(MobileMeasuredRow row, MobileLayoutRect viewport, double offset) =>
        row with
        {
            VisibleBounds = MobileContentGeometry.Clip(new(
                viewport.X + row.ContentBounds.X,
                viewport.Y + row.ContentBounds.Y - offset,
                row.ContentBounds.Width,
                row.ContentBounds.Height), viewport),
        };

    /// <summary>
    /// All layout validation failures share one error code. The id names the offending control when
    /// one is known.
    /// </summary>
    private static MobileLayoutFormatException Invalid(Guid? id, string message) =>
        new([new MobileLayoutValidationError("mob.layout.invalid-measurement", message, id)]);
}
