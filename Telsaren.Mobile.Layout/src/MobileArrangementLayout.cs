/*
 * Lays out a page holding a primary group, a secondary group and an optional footer in two passes.
 * Plan fixes widths and chooses between side-by-side Columns and one stacked Compact viewport
 * based on horizontal room. Arrange takes measured heights for the same revision and stacks the
 * rows, pins or flows the footer, spreads spare height over fill rows and resolves scroll offsets.
 * Scroll position survives relayout as bookmarks (a control id plus an offset inside it) kept in a
 * continuity state: Plan takes it in, Arrange returns it as Next, and ObserveScroll updates it
 * after user scrolling. Arrange must receive the plan's revision and spacing, and the state
 * restarts empty whenever the presentation key changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telsaren.Mobile.Layout;

public static class MobileArrangementLayout
{
    /// <summary>
    /// First pass: only intrinsic widths are needed here, since heights come later in Arrange,
    /// which must be given this plan's revision.
    /// </summary>
    public static MobileArrangementWidthPlan Plan(MobileLayoutRuntimeProjection projection, MobileLayoutEnvironment environment, long revision, IReadOnlyDictionary<Guid, MobileControlIntrinsic> intrinsic, MobileLayoutContinuityState previous, string presentationKey, bool reserveEmptyRows = false)
    {
        ArgumentNullException.ThrowIfNull(projection); ArgumentNullException.ThrowIfNull(intrinsic); ArgumentNullException.ThrowIfNull(previous); ArgumentException.ThrowIfNullOrEmpty(presentationKey);
        // Continuity stored under another presentation key is discarded, so another screen's
        // bookmarks and focus are not applied here; only the new key goes into the fresh empty
        // state.
        MobileLayoutContinuityState latestPrevious = previous.PresentationKey == presentationKey ? previous : MobileLayoutContinuityState.Empty with { PresentationKey = presentationKey };
        var geometry = MobileContentGeometry.Resolve(environment, projection.Spacing);
        var notes = geometry.Diagnostics.ToList();
        MobileLayoutRect empty = new(0,0,0,0);
        // With no usable geometry the plan has the Empty arrangement, zero-size viewports and no
        // rows, and Arrange returns early on that arrangement.
        if (geometry.IsEmpty) return new(revision, geometry, MobileLayoutArrangement.Empty, empty, empty, 0, 0, [], [], [], [], latestPrevious, environment, projection.Spacing, notes, null);
        var containers = MobileContainerTables.From(projection);
        // These lists hold only ids with something visible, and they alone decide whether each
        // group exists and so whether Columns is possible.
        var primaryAll=Authored(projection.PrimaryControlIds, false); var secondaryAll=Authored(projection.SecondaryControlIds, false);
        bool hasPrimary=primaryAll.Count>0, hasSecondary=secondaryAll.Count>0;
        // Empty rows are kept only when reservation is requested and the page shows some content
        // or structure: a visible id in either group, a row with children, or a column carrying a
        // section.
        bool structuralRows=reserveEmptyRows && (hasPrimary || hasSecondary || projection.PrimaryControlIds.Concat(projection.SecondaryControlIds).Any(id=>containers.Rows.TryGetValue(id,out var row)&&row.ChildIds.Count>0||containers.Columns.TryGetValue(id,out var section)&&section.Section is not null));
        var primary=structuralRows?Authored(projection.PrimaryControlIds, true):primaryAll;
        var secondary=structuralRows?Authored(projection.SecondaryControlIds, true):secondaryAll;
        var pSize=Widths(primary, projection.PrimaryGroupSize); var sSize=Widths(secondary, projection.SecondaryGroupSize);
        var content=geometry.Padded;
        // Columns are used only when both groups have visible content and the padded width holds
        // both minimums plus the inter-group gap; otherwise the groups stack in Compact.
        bool columns=hasPrimary && hasSecondary && content.Width >= pSize.Min + projection.Spacing.InterGroupGap + sSize.Min;
        var selected=columns ? MobileLayoutArrangement.Columns : MobileLayoutArrangement.Compact;
        var p=empty; var s=empty; double pWidth=0,sWidth=0;
        if(columns){
            // Total column width is capped at the sum of both maximums, so any extra room becomes
            // side margin rather than wider columns.
            double total=Math.Min(content.Width-projection.Spacing.InterGroupGap,pSize.Max+sSize.Max);
            // The columns test guarantees total is at least pMin+sMin, so the clamp bounds stay
            // ordered. Example: content 700, gap 20, primary (200,400), secondary (150,250) gives
            // total min(680,650)=650, and pWidth=clamp(325,400,400)=400, leaving secondary 250.
            pWidth=Math.Clamp(total/2, Math.Max(pSize.Min, total-sSize.Max), Math.Min(pSize.Max,total-sSize.Min));
            sWidth=total-pWidth;
            // The column pair plus gap is centred in the padded content: with the numbers above,
            // (700-650-20)/2 puts the block 15 in from the left.
            double block=content.X + (content.Width-total-projection.Spacing.InterGroupGap)/2;
            // In right-to-left direction the primary column sits on the right, after the secondary
            // width and the gap.
            double pX=environment.Direction==MobileLayoutDirection.LeftToRight?block:block+sWidth+projection.Spacing.InterGroupGap;
            double sX=environment.Direction==MobileLayoutDirection.LeftToRight?block+pWidth+projection.Spacing.InterGroupGap:block;
            p=new(pX,content.Y,pWidth,content.Height); s=new(sX,content.Y,sWidth,content.Height);
        } else {
            // Compact uses one centred viewport as wide as the larger group maximum, and both
            // groups share it.
            double width=Math.Min(content.Width, Math.Max(pSize.Max,sSize.Max)); var viewport=new MobileLayoutRect(content.X+(content.Width-width)/2,content.Y,width,content.Height);
            // A group that holds only reserved empty rows still counts as visible, so those rows
            // receive a viewport and a width.
            bool visiblePrimary=hasPrimary || primary.Count>0; bool visibleSecondary=hasSecondary || secondary.Count>0;
            pWidth=visiblePrimary?Math.Min(width,pSize.Max):0; sWidth=visibleSecondary?Math.Min(width,sSize.Max):0;
            p=visiblePrimary?viewport:empty; s=visibleSecondary?viewport:empty;
        }
        List<MobilePlannedRow> rows=[];
        PlaceRows(primary,MobileLayoutGroupSlot.Primary,p,pWidth); PlaceRows(secondary,MobileLayoutGroupSlot.Secondary,s,sWidth);
        // The footer is planned as a primary-slot row with zero offset, across the full Viewport
        // width and without empty-row reservation; Arrange separates it again by FooterRowId.
        if (projection.FooterRowId is { } footerId) rows.AddRange(MobileStackLayout.PlanGroupRows([footerId], MobileLayoutGroupSlot.Primary, projection.Sizing, containers, intrinsic, environment.Interaction, environment.Direction, 0, Viewport(), notes, false));
        // Focus-eligible ids are drawn from every leaf of the projection whose intrinsic
        // measurement is marked focus-eligible, not only from visible ones.
        return new(revision, geometry, selected, p, s, pWidth, sWidth, rows, primary, secondary, projection.LeafControlIds().Where(id=>intrinsic.TryGetValue(id, out var measurement) && measurement.FocusEligible).ToArray(), latestPrevious, environment, projection.Spacing, notes, projection.FooterRowId);

        // Keeps ids in authored order when they will show: a row with a visible child, a sectioned
        // column whose container has a visible child, or an expander or leaf whose measurement is
        // visible. keepEmptyRows admits rows and sectioned columns regardless. Expanders and
        // leaves throw on a missing, non-finite or negative width, even when hidden.
        IReadOnlyList<Guid> Authored(IReadOnlyList<Guid> ids, bool keepEmptyRows = false)
        {
            var result = new List<Guid>();
            foreach (var id in ids){
                if (containers.Rows.TryGetValue(id, out var row)) { if (keepEmptyRows || row.ChildIds.Any(ChildVisible)) result.Add(id); continue; }
                if (containers.Columns.TryGetValue(id, out var column) && column.Section is not null) { if (keepEmptyRows || MobileStackLayout.ContainerChildVisible(id, containers, intrinsic)) result.Add(id); continue; }
                if (containers.Expanders.TryGetValue(id, out _)) { if(!intrinsic.TryGetValue(id,out var expanderMeasurement)||!double.IsFinite(expanderMeasurement.Width)||expanderMeasurement.Width<0) throw Invalid(id,"Missing or invalid intrinsic measurement"); if(expanderMeasurement.Visible) result.Add(id); continue; }
                if(!intrinsic.TryGetValue(id,out var measurement)||!double.IsFinite(measurement.Width)||measurement.Width<0) throw Invalid(id,"Missing or invalid intrinsic measurement"); if(measurement.Visible) result.Add(id);
            }
            return result;
        }
        bool ChildVisible(Guid childId) => MobileStackLayout.ContainerChildVisible(childId, containers, intrinsic);
        (double Min,double Max) Widths(IReadOnlyList<Guid> ids, MobileLayoutGroupSize size)
        {
            // Containers are skipped, so only leaf controls can raise the minimum above the
            // group's minimum column width. Those leaves passed Authored, so intrinsic[id] exists.
            // The maximum stays at the preferred maximum unless a leaf forces it wider, which adds
            // a group-width-raised notice. An empty list gives (0,0), and a leaf without sizing
            // throws.
            if(ids.Count==0) return (0,0); double minimum=size.MinimumColumnWidth; foreach(var id in ids){ if(containers.Rows.ContainsKey(id)||containers.Expanders.ContainsKey(id)||containers.Columns.ContainsKey(id)) continue; if(!projection.Sizing.TryGetValue(id,out var sizing)) throw Invalid(id,"Missing control sizing"); minimum=Math.Max(minimum,environment.Interaction.WidthBounds(sizing,intrinsic[id].Interactive).Minimum);} double maximum=Math.Max(minimum,size.PreferredMaximumWidth); if(maximum>size.PreferredMaximumWidth)notes.Add(new MobileLayoutNotice("mob.layout.group-width-raised",ids[0],maximum,size.PreferredMaximumWidth)); return (minimum,maximum);
        }
        // Footer width: in Columns, the span of both columns plus the gap; in Compact, the wider
        // group viewport, or when both are empty, the larger preferred maximum limited to the
        // content width.
        double Viewport()
        {
            if(columns) return pWidth+projection.Spacing.InterGroupGap+sWidth;
            double width=Math.Max(p.Width,s.Width); return width > 0 ? width : Math.Min(content.Width,Math.Max(projection.PrimaryGroupSize.PreferredMaximumWidth,projection.SecondaryGroupSize.PreferredMaximumWidth));
        }
        void PlaceRows(IReadOnlyList<Guid> ids,MobileLayoutGroupSlot slot,MobileLayoutRect viewport,double width)
        {
            // In Compact a group narrower than the shared viewport is centred in it; for example,
            // viewport 400 and group 300 give offset 50. In Columns the viewport already equals
            // the width.
            if(ids.Count==0)return; double offset=columns?0:(viewport.Width-width)/2;
            rows.AddRange(MobileStackLayout.PlanGroupRows(ids,slot,projection.Sizing,containers,intrinsic,environment.Interaction,environment.Direction,offset,width,notes,reserveEmptyRows));
        }
    }

    public static MobileArrangementResult Arrange(MobileArrangementWidthPlan plan, MobileLayoutSpacing spacing, long measurementRevision, IReadOnlyDictionary<Guid, MobileControlHeight> heights, MobileLayoutRect? focusWithinRow = null, bool revealFocus = true)
    {
        // Heights must come from the plan's revision, and spacing must match the one widths were
        // planned with, because row widths and gaps already depend on it.
        ArgumentNullException.ThrowIfNull(plan); ArgumentNullException.ThrowIfNull(heights); if(measurementRevision!=plan.Revision) throw Invalid(null,"The measurement revision is stale"); if(spacing!=plan.Spacing) throw Invalid(null,"The page spacing changed after width planning");
        if(plan.Arrangement==MobileLayoutArrangement.Empty) return new(plan.Arrangement,plan.Geometry,null,null,new(0,0,0,0),0,0,0,0,[],plan.Previous,plan.Diagnostics,null);
        var notes=plan.Diagnostics.ToList();
        // The footer was planned in the primary slot, so it is excluded from primary here. Each of
        // the three sets is stacked from y=0 by Content.
        var primary=Content(plan.Rows.Where(row=>row.Group==MobileLayoutGroupSlot.Primary&&row.ControlId!=plan.FooterRowId)); var secondary=Content(plan.Rows.Where(row=>row.Group==MobileLayoutGroupSlot.Secondary)); var footer=Content(plan.Rows.Where(row=>row.ControlId==plan.FooterRowId));
        var previousPrimary=plan.VisiblePrimaryOrder; var previousSecondary=plan.VisibleSecondaryOrder;
        // Focus carries over only while the previously focused control is still a planned leaf and
        // focus-eligible; otherwise focus is dropped.
        var previous=plan.Previous; Guid? focusId=previous.FocusedControlId is { } previousFocus && MobileStackLayout.PlannedRowsContainLeaf(plan.Rows,previousFocus)&&plan.FocusEligibleIds.Contains(previousFocus)?previousFocus:null;
        // shared is the single Compact viewport; it falls back to the secondary viewport when the
        // primary one is empty.
        var arrangement=plan.Arrangement; var primaryViewport=plan.PrimaryViewport; var secondaryViewport=plan.SecondaryViewport; var shared=primaryViewport.IsEmpty?secondaryViewport:primaryViewport;
        MobileArrangedFooter? footerResult=null; var footerRows=Array.Empty<MobileMeasuredRow>();
        if(footer.Rows.Count>0){
            // The footer stays pinned only if, after its height and the row gap, room remains for
            // a touch target (or for all group content, if that is smaller). For height 600,
            // footer 80, gap 8 and target 44, available is 468; with height 120 it would be -12,
            // and the footer flows instead.
            var content=plan.Geometry.Padded; var footerFrame=footer.Rows[0].ContentBounds; double width=footerFrame.Width; double gap=primary.Rows.Count>0||secondary.Rows.Count>0?spacing.RowSpacing:0; double minimum=Math.Min(plan.Environment.Interaction.MinimumTouchTarget,primary.Extent+secondary.Extent); double available=content.Height-footer.Extent-gap-minimum;
            // The pinned footer is centred horizontally at its planned width and rests on the
            // bottom of the padded content.
            var footerBounds=new MobileLayoutRect(content.X+(content.Width-width)/2,content.Bottom-footer.Extent,width,footer.Extent);
            if(available>=0){
                Guid? footerFocus=revealFocus && focusId is { } candidateFocus ? candidateFocus : null; var footerFocusedRow=footerFocus is { } revealFocusId ? footer.Rows.FirstOrDefault(row=>row.ControlId==revealFocusId) : null;
                // The footer is lifted clear of the keyboard only when the focused control is
                // inside it, and never by more than the spare height.
                if(footerFocusedRow!=null) footerBounds=RevealFooter(footerBounds,footerFocusedRow,available,plan.Geometry.LocalKeyboard,focusWithinRow,notes);
                footerResult=new(footerBounds,footer.Rows.Select(row=>Visible(row,footerBounds,0)).ToArray());
                // Group and shared viewports are cut to end one gap above the footer's top, so
                // group content stays clear of the pinned footer.
                primaryViewport=EndAbove(primaryViewport,footerBounds.Y-gap); secondaryViewport=EndAbove(secondaryViewport,footerBounds.Y-gap); shared=EndAbove(shared,footerBounds.Y-gap);
            } else {
                // Without enough room the layout drops to Compact in a viewport as wide as the
                // footer and as tall as the content, and the footer becomes the last scrolling
                // item.
                shared=new(footerBounds.X,content.Y,width,content.Height);
                // Column rows were laid out for their own widths, so they are shifted to sit
                // centred in the wider shared viewport.
                if(arrangement==MobileLayoutArrangement.Columns){primary.Rows=Offset(primary.Rows,(width-plan.PrimaryWidth)/2,0);secondary.Rows=Offset(secondary.Rows,(width-plan.SecondaryWidth)/2,0);primaryViewport=secondaryViewport=shared;}
                arrangement=MobileLayoutArrangement.Compact;
                // Footer rows move below both groups, the inter-group gap and the row gap.
                double compactGap=primary.Rows.Count>0&&secondary.Rows.Count>0?spacing.InterGroupGap:0; footerRows=Offset(footer.Rows,0,primary.Extent+compactGap+secondary.Extent+gap);
            }
        }
        // Spare height goes to fill-remaining rows: per column in Columns, and from one pool
        // across both groups in Compact. A flowing footer skips filling, so rows keep their
        // measured heights.
        if(arrangement==MobileLayoutArrangement.Columns){int primaryFills=Fills(primary.Rows);int secondaryFills=Fills(secondary.Rows);primary=Fill(primary,primaryViewport.Height-primary.Extent,primaryFills);secondary=Fill(secondary,secondaryViewport.Height-secondary.Extent,secondaryFills);}
        else if(footerRows.Length==0){double compactGap=primary.Rows.Count>0&&secondary.Rows.Count>0?spacing.InterGroupGap:0;double added=shared.Height-primary.Extent-secondary.Extent-compactGap;int fills=Fills(primary.Rows)+Fills(secondary.Rows);primary=Fill(primary,added,fills);secondary=Fill(secondary,added,fills);}
        var primaryBookmark=Remap(previous.PrimaryBookmark,previous.PriorVisiblePrimaryOrder,previousPrimary); var secondaryBookmark=Remap(previous.SecondaryBookmark,previous.PriorVisibleSecondaryOrder,previousSecondary);
        // A group without its own bookmark adopts the other group's bookmark when that control now
        // appears in it, so a control that moved between groups keeps its place.
        if(previous.PrimaryBookmark is null && previous.SecondaryBookmark is {} carriedSecondary && previousPrimary.Contains(carriedSecondary.ControlId)) primaryBookmark=carriedSecondary; if(previous.SecondaryBookmark is null && previous.PrimaryBookmark is {} carriedPrimary && previousSecondary.Contains(carriedPrimary.ControlId)) secondaryBookmark=carriedPrimary;
        // A group still without a bookmark starts at its first visible control with offset 0.
        primaryBookmark??=First(previousPrimary);secondaryBookmark??=First(previousSecondary);
        var footerIds=footerRows.Select(row=>row.ControlId).Take(1);
        var compactOldOrder=previous.PriorVisiblePrimaryOrder.Concat(previous.PriorVisibleSecondaryOrder);
        if(footerRows.Length>0)compactOldOrder=compactOldOrder.Append(footerRows[0].ControlId);
        // Coming from Columns, the Compact position follows the primary bookmark, or the secondary
        // one. Otherwise the previous Compact bookmark is remapped across the combined primary,
        // secondary and flowing-footer order.
        var compactBookmark=previous.LastUsableArrangement==MobileLayoutArrangement.Columns?(primaryBookmark??secondaryBookmark):Remap(previous.CompactBookmark,[.. compactOldOrder],[.. previousPrimary,.. previousSecondary,.. footerIds]) ?? primaryBookmark ?? secondaryBookmark;
        // Group rectangles are narrowed to the planned group width and centred in their viewport;
        // Compact later rewrites their Y and height to the group's slice of the scroll content.
        var pv=new MobileLayoutRect(primaryViewport.X+(primaryViewport.Width-plan.PrimaryWidth)/2,primaryViewport.Y,plan.PrimaryWidth,primaryViewport.Height);
        var sv=new MobileLayoutRect(secondaryViewport.X+(secondaryViewport.Width-plan.SecondaryWidth)/2,secondaryViewport.Y,plan.SecondaryWidth,secondaryViewport.Height);
        double primaryMaximum=0,secondaryMaximum=0,compactMaximum=0,footerExtent=0,fillClearance=0,pScroll=0,sScroll=0,compactScroll=0;
        MobileMeasuredRow[] placed;
        if(arrangement==MobileLayoutArrangement.Columns){
            // Each column scrolls on its own; its maximum is content extent minus viewport height,
            // never below 0.
            primaryMaximum=Math.Max(0,primary.Extent-primaryViewport.Height);secondaryMaximum=Math.Max(0,secondary.Extent-secondaryViewport.Height);pScroll=Resolve(primaryBookmark,primary.Rows,primaryMaximum);sScroll=Resolve(secondaryBookmark,secondary.Rows,secondaryMaximum);
            placed=[.. primary.Rows.Select(row=>Visible(row,primaryViewport,pScroll)),.. secondary.Rows.Select(row=>Visible(row,secondaryViewport,sScroll))];
        } else {
            // Compact stacks secondary below primary with the inter-group gap and scrolls
            // everything with one offset. The scroll extent ends at the bottom of the flowing
            // footer when there is one.
            double gap=primary.Rows.Count>0&&secondary.Rows.Count>0?spacing.InterGroupGap:0; double secondaryOffset=primary.Extent+gap; secondary.Rows=Offset(secondary.Rows,0,secondaryOffset); footerExtent=footerRows.Length==0?primary.Extent+gap+secondary.Extent:footerRows[0].ContentBounds.Bottom; MobileMeasuredRow[] compactRows=[.. primary.Rows,.. secondary.Rows,.. footerRows];compactMaximum=Math.Max(0,footerExtent-shared.Height);compactScroll=Resolve(compactBookmark,compactRows,compactMaximum);pScroll=sScroll=compactScroll;primaryMaximum=secondaryMaximum=compactMaximum;pv=pv with{Y=shared.Y,Height=primary.Extent};sv=sv with{Y=shared.Y+secondaryOffset,Height=secondary.Extent};placed=[.. compactRows.Select(row=>Visible(row,shared,compactScroll))];
        }
        // A focused control in a pinned footer is not in placed, so only RevealFooter above
        // handles it.
        bool focusPresent = revealFocus && focusId is { } focused && placed.Any(row=>row.ControlId==focused);
        if (focusPresent)
        {
            // In Columns the reveal works on the focused control's own column, and any group other
            // than Secondary counts as primary.
            var focusInPrimary = arrangement != MobileLayoutArrangement.Compact && placed.FirstOrDefault(row=>row.ControlId==focusId)?.Group != MobileLayoutGroupSlot.Secondary;
            var focusViewport = arrangement == MobileLayoutArrangement.Compact ? shared : focusInPrimary ? primaryViewport : secondaryViewport;
            var focusedRows = arrangement == MobileLayoutArrangement.Compact ? placed : placed.Where(row=>row.Group == (focusInPrimary ? MobileLayoutGroupSlot.Primary : MobileLayoutGroupSlot.Secondary)).ToArray();
            var maximum = arrangement == MobileLayoutArrangement.Compact ? compactMaximum : focusInPrimary ? primaryMaximum : secondaryMaximum;
            var currentOffset = arrangement == MobileLayoutArrangement.Compact ? compactScroll : focusInPrimary ? pScroll : sScroll;
            var focusedGeometry = plan.Geometry with { Padded = focusViewport };
            // RevealFocus treats the chosen viewport as the padded area and returns a new offset
            // plus extra clearance, which is passed into the result.
            var reveal = MobileStackLayout.RevealFocus(new MobileStackResult(focusedGeometry, focusedRows, 0, maximum, currentOffset, []), focusId.Value, focusWithinRow);
            notes.AddRange(reveal.Diagnostics);
            fillClearance = reveal.ExtraClearance;
            // Rows are clipped again at the new offset; in Compact all three sets share it.
            if (arrangement == MobileLayoutArrangement.Compact) { pScroll = sScroll = compactScroll = reveal.ScrollOffset; placed = [.. primary.Rows.Concat(secondary.Rows).Concat(footerRows).Select(row=>Visible(row,shared,compactScroll))]; }
            else if (focusInPrimary) { pScroll=reveal.ScrollOffset; placed=[.. primary.Rows.Select(row=>Visible(row,primaryViewport,pScroll)),.. secondary.Rows.Select(row=>Visible(row,secondaryViewport,sScroll))]; }
            else { sScroll=reveal.ScrollOffset;placed=[.. primary.Rows.Select(row=>Visible(row,primaryViewport,pScroll)),.. secondary.Rows.Select(row=>Visible(row,secondaryViewport,sScroll))]; }
        }
        // Records what this arrangement showed, so the next pass can remap bookmarks. Prior orders
        // keep the existing array when unchanged, and a group with no visible controls stores no
        // scroll offset. Columns leaves the last Compact offset as it was, and the text-editing
        // token is cleared once focus is lost.
        var next=plan.Previous with {
            LastUsableArrangement=arrangement,PrimaryBookmark=primaryBookmark,SecondaryBookmark=secondaryBookmark,CompactBookmark=compactBookmark,
            PriorVisiblePrimaryOrder=plan.Previous.PriorVisiblePrimaryOrder.SequenceEqual(previousPrimary) ? plan.Previous.PriorVisiblePrimaryOrder : previousPrimary.ToArray(),
            PriorVisibleSecondaryOrder=plan.Previous.PriorVisibleSecondaryOrder.SequenceEqual(previousSecondary) ? plan.Previous.PriorVisibleSecondaryOrder : previousSecondary.ToArray(),
            PrimaryScrollOffset=previousPrimary.Count>0?pScroll:null,SecondaryScrollOffset=previousSecondary.Count>0?sScroll:null,
            CompactScrollOffset=arrangement==MobileLayoutArrangement.Compact ? compactScroll : plan.Previous.CompactScrollOffset,
            FocusedControlId=focusId,TextEditingToken=focusId is null?null:plan.Previous.TextEditingToken};
        // placed ends with any flowing footer rows; dropping them keeps the footer out of both
        // group row lists.
        IEnumerable<MobileMeasuredRow> byId=placed.Take(placed.Length-footerRows.Length);
        var primaryGroup=primary.Rows.Count==0?null:new MobileArrangedGroup(pv,primary.Extent,primaryMaximum,pScroll,byId.Where(row=>row.Group==MobileLayoutGroupSlot.Primary).ToArray());
        var secondaryGroup=secondary.Rows.Count==0?null:new MobileArrangedGroup(sv,secondary.Extent,secondaryMaximum,sScroll,byId.Where(row=>row.Group==MobileLayoutGroupSlot.Secondary).ToArray());
        // Pinned footer rows are appended after placed; flowing footer rows are already inside
        // placed.
        return new(arrangement,plan.Geometry,primaryGroup,secondaryGroup,shared,footerExtent,compactMaximum,compactScroll,fillClearance,footerResult==null?placed:[.. placed,.. footerResult.Rows],next,notes,footerResult);

        // Only parent rows fill; a row cell never takes a share itself.
        bool FillsRemaining(MobileMeasuredRow row) => !row.IsRowCell && heights.TryGetValue(row.ControlId, out var height) && height.FillRemainingHeight;
        int Fills(IReadOnlyList<MobileMeasuredRow> rows) => rows.Count(FillsRemaining);
        (IReadOnlyList<MobileMeasuredRow> Rows, double Extent) Fill((IReadOnlyList<MobileMeasuredRow> Rows, double Extent) group, double remaining, int fillCount)
        {
            if(fillCount==0||remaining<=0) return group;
            // Splits the spare height equally among fill rows. Each later row moves down by the
            // height added so far, and a cell moves with its parent's top rather than its growth.
            // With 100 spare and two fill rows, each grows 50, the second moves down 50, and the
            // extent grows by 100.
            double share=remaining/fillCount, added=0, parentExtra=0; var result=new MobileMeasuredRow[group.Rows.Count];
            for(int i=0;i<result.Length;i++){
                var row=group.Rows[i]; double extra=FillsRemaining(row)?share:0; if(!row.IsRowCell) parentExtra=extra;
                result[i]=row with{ContentBounds=row.ContentBounds with{Y=row.ContentBounds.Y+added-(row.IsRowCell?parentExtra:0),Height=row.ContentBounds.Height+extra}};
                added+=extra;
            }
            return (result, group.Extent+added);
        }
        (IReadOnlyList<MobileMeasuredRow> Rows, double Extent) Content(IEnumerable<MobilePlannedRow> planned)
        {
            // Stacks planned rows from y=0 with row spacing between, each at its validated height.
            // Nested entries follow their row as cells that keep the parent id. A row is flagged
            // as a placeholder when it, or its section, reserves height, and Visible fills visible
            // bounds later.
            var measured=new List<MobileMeasuredRow>(); double extent=0;
            foreach(var row in planned){
                if(measured.Count>0) extent+=spacing.RowSpacing;
                double height=MobileStackLayout.ValidatedRowHeight(row,heights,plan.Environment.Interaction.MinimumTouchTarget);
                var bounds=new MobileLayoutRect(row.WidthFrame.X,extent,row.WidthFrame.Width,height);
                measured.Add(new MobileMeasuredRow(row.ControlId,row.Group,bounds,new MobileLayoutRect(0,0,0,0),null,row.ReservedHeight.HasValue||row.Section?.ReservedHeight is not null));
                foreach(var entry in MobileStackLayout.NestedEntries(row,bounds,heights,plan.Environment.Interaction.MinimumTouchTarget)) measured.Add(new MobileMeasuredRow(entry.ControlId,entry.Group,entry.Bounds,new MobileLayoutRect(0,0,0,0),entry.ParentId,entry.IsPlaceholder));
                extent+=height;
                // A non-finite running extent stops arrangement with a validation error.
                if(!double.IsFinite(extent)) throw Invalid(row.ControlId,"The measured content extent is not finite");
            }
            return (measured, extent);
        }
    }
    /// <summary>
    /// Updates continuity after user scrolling without rearranging: the offset is clamped and
    /// turned into a bookmark at the top of the viewport.
    /// </summary>
    public static MobileLayoutContinuityState ObserveScroll(MobileArrangementResult result, MobileLayoutGroupSlot group, double offset)
    {
        if(!double.IsFinite(offset)||offset<0)throw Invalid(null,"Scroll offset must be finite and non-negative");
        if(result.Arrangement==MobileLayoutArrangement.Empty)return result.Next;
        var next=result.Next;
        if(result.Arrangement == MobileLayoutArrangement.Compact)
        {
            // In Compact one offset scrolls everything, so the group argument is ignored and the
            // top row may belong to either group.
            var clamped = Math.Min(offset, result.CompactMaximumScroll);
            // The pinned footer is skipped, so it can never become the bookmark.
            var bookmark = AtTop(result.Rows, clamped, result.Footer?.Rows[0].ControlId);
            // The Compact bookmark is also written into the group owning that control, so a later
            // switch to Columns starts there.
            return next with {CompactBookmark=bookmark,CompactScrollOffset=clamped,
                PrimaryBookmark = bookmark is not null && result.Primary?.Rows.Any(row=>row.ControlId==bookmark.ControlId)==true ? bookmark : next.PrimaryBookmark,
                SecondaryBookmark = bookmark is not null && result.Secondary?.Rows.Any(row=>row.ControlId==bookmark.ControlId)==true ? bookmark with{WithinControlOffset=Math.Max(0,bookmark.WithinControlOffset)} : next.SecondaryBookmark};
        }
        // In Columns a group with no rows leaves the state unchanged.
        var arranged=group==MobileLayoutGroupSlot.Primary?result.Primary:result.Secondary; if(arranged is null)return next;
        double value=Math.Min(offset,arranged.MaximumScroll);
        var groupBookmark=AtTop(arranged.Rows,value);
        return group==MobileLayoutGroupSlot.Primary?next with {PrimaryBookmark=groupBookmark,PrimaryScrollOffset=value}:
            next with {SecondaryBookmark=groupBookmark,SecondaryScrollOffset=value};
    }

    static MobileLayoutBookmark? First(IReadOnlyList<Guid> order)=>order.Count==0?null:new(order[0],0);
    /// <summary>
    /// Keeps the bookmark if its control is still present. Otherwise it takes the nearest later
    /// control from the old order that is present, then the nearest earlier one, at offset 0, and
    /// finally the first current control. Old [A,B,C,D], bookmark B and current [A,D] give D. An
    /// empty current order or a null bookmark gives null.
    /// </summary>
    static MobileLayoutBookmark? Remap(MobileLayoutBookmark? bookmark,IReadOnlyList<Guid> oldOrder,IReadOnlyList<Guid> currentOrder)
    {
        if(currentOrder.Count==0)return null;if(bookmark is null)return null;if(currentOrder.Contains(bookmark.ControlId))return bookmark;
        int index=-1;for(int i=0;i<oldOrder.Count;i++)if(oldOrder[i]==bookmark.ControlId){index=i;break;}
        if(index>=0){for(int i=index+1;i<oldOrder.Count;i++)if(currentOrder.Contains(oldOrder[i]))return new(oldOrder[i],0);
            for(int i=index-1;i>=0;i--)if(currentOrder.Contains(oldOrder[i]))return new(oldOrder[i],0);}
        return First(currentOrder);
    }
    /// <summary>
    /// The offset is the control's top plus the in-control offset (limited to its height), clamped
    /// to [0, maximum]; an absent control gives 0. A row at y 120, height 50, offset 70 and maximum
    /// 140 gives 170, clamped to 140.
    /// </summary>
    static double Resolve(MobileLayoutBookmark? bookmark,IReadOnlyList<MobileMeasuredRow> rows,double maximum)
    {
        if(bookmark is null)return 0;if(!double.IsFinite(bookmark.WithinControlOffset))throw Invalid(bookmark.ControlId,"Bookmark offset must be finite");
        var row=rows.FirstOrDefault(item=>item.ControlId==bookmark.ControlId); return row is null?0:Math.Clamp(row.ContentBounds.Y+Math.Clamp(bookmark.WithinControlOffset,0,row.ContentBounds.Height),0,maximum);
    }
    /// <summary>
    /// Returns the first non-cell row reaching below top, skipping the pinned footer: rows at y 0
    /// and 58 of height 50 with top 70 give the second row at offset 12. Scrolled past every row,
    /// it returns the last row at its full height; with no rows it returns null.
    /// </summary>
    static MobileLayoutBookmark? AtTop(IReadOnlyList<MobileMeasuredRow> rows,double top,Guid? pinnedFooterId=null)
    {
        foreach(var row in rows)
        {
            if(row.IsRowCell||row.ControlId==pinnedFooterId)continue;
            if(row.ContentBounds.Bottom>top)return new(row.ControlId,Math.Max(0,top-row.ContentBounds.Y));
        }
        var candidate=rows.LastOrDefault(row=>!row.IsRowCell&&row.ControlId!=pinnedFooterId);
        return candidate is null?null:new(candidate.ControlId,candidate.ContentBounds.Height);
    }
    /// <summary>
    /// Shortens a viewport to end at bottom, never below zero height nor taller than it was.
    /// </summary>
    static MobileLayoutRect EndAbove(MobileLayoutRect viewport,double bottom)=>viewport with {Height=Math.Clamp(bottom-viewport.Y,0,viewport.Height)};
    static MobileMeasuredRow[] Offset(IReadOnlyList<MobileMeasuredRow> rows,double x,double y)=>[.. rows.Select(row=>row with{ContentBounds=row.ContentBounds with{X=row.ContentBounds.X+x,Y=row.ContentBounds.Y+y}})];
    static MobileLayoutRect RevealFooter(MobileLayoutRect footer,MobileMeasuredRow focused,double maximumLift,IReadOnlyList<MobileLayoutRect> keyboard,MobileLayoutRect? focusWithinRow,List<MobileLayoutNotice> notes)
    {
        // Row bounds are relative to the footer. If no keyboard rectangle overlaps the editor, the
        // footer stays where it is.
        var local=focused.ContentBounds; var editor=local with{X=footer.X+local.X,Y=footer.Y+local.Y}; if(!keyboard.Any(rect=>!MobileContentGeometry.Clip(rect,editor).IsEmpty))return footer;
        // A requested sub-rectangle within the row narrows the target; if it misses the row, the
        // whole row is used.
        var target=focusWithinRow is {IsEmpty:false} requested?MobileContentGeometry.Clip(editor,requested with{X=editor.X+requested.X,Y=editor.Y+requested.Y}):editor;
        if(target.IsEmpty)target=editor;var obstacles=keyboard.Where(rect=>rect.X<footer.Right&&rect.Right>footer.X).ToArray();
        // Candidate lifts are none, the maximum, and those that put the footer, or the target,
        // just above or just below each obstacle, all clamped to [0, maximumLift]. Target
        // candidates count only for obstacles horizontally overlapping the target.
        var candidates=new HashSet<double>{0,maximumLift};foreach(var obstacle in obstacles){candidates.Add(Math.Clamp(footer.Bottom-obstacle.Y,0,maximumLift));candidates.Add(Math.Clamp(footer.Y-obstacle.Bottom,0,maximumLift));
            if(obstacle.X>=target.Right||obstacle.Right<=target.X)continue;candidates.Add(Math.Clamp(target.Bottom-obstacle.Y,0,maximumLift));candidates.Add(Math.Clamp(target.Y-obstacle.Bottom,0,maximumLift));}
        // A lift that leaves the whole footer clear wins, then the most visible target height,
        // then the smallest lift. Covered height merges overlapping clips sorted by Y: a 40-high
        // target with overlaps at 10–30 and 20–35 is covered for 25 and shows 15.
        var best=candidates.Select(lift=>{var movedFooter=footer with{Y=footer.Y-lift};var clean=!obstacles.Any(rect=>!MobileContentGeometry.Clip(rect,movedFooter).IsEmpty);var movedTarget=target with{Y=target.Y-lift};double covered=0,drawn=movedTarget.Y;foreach(var rect in obstacles.Select(rect=>MobileContentGeometry.Clip(rect,movedTarget)).Where(rect=>!rect.IsEmpty).OrderBy(rect=>rect.Y)){covered+=Math.Max(0,rect.Bottom-Math.Max(drawn,rect.Y));drawn=Math.Max(drawn,rect.Bottom);}return (Lift:lift,Clean:clean,Visible:movedTarget.Height-covered);})
            .OrderByDescending(candidate=>candidate.Clean).ThenByDescending(candidate=>candidate.Visible).ThenBy(candidate=>candidate.Lift).First();
        // If even the best lift leaves part of the target hidden, a focus-obscured notice records
        // visible against full height.
        if(best.Visible<target.Height)notes.Add(new("mob.layout.focus-obscured",focused.ControlId,best.Visible,target.Height));
        return footer with{Y=footer.Y-best.Lift};
    }
    /// <summary>
    /// Converts a row to viewport coordinates, shifted up by the scroll offset, and clips it to the
    /// viewport to get its visible bounds.
    /// </summary>
    static MobileMeasuredRow Visible(MobileMeasuredRow row,MobileLayoutRect viewport,double offset)=>row with{VisibleBounds=MobileContentGeometry.Clip(new(viewport.X+row.ContentBounds.X,viewport.Y+row.ContentBounds.Y-offset,row.ContentBounds.Width,row.ContentBounds.Height),viewport)};
    /// <summary>
    /// Every layout validation failure shares the invalid-measurement code and carries the
    /// offending id when one applies.
    /// </summary>
    static MobileLayoutFormatException Invalid(Guid? id,string message)=>new([new MobileLayoutValidationError("mob.layout.invalid-measurement",message,id)]);
}
