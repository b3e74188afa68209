using System;
using System.Collections.Generic;

namespace Telsaren.Mobile.Layout;

/// <summary>
/// Mobile resident planner row carrying its width frame and whether it
/// is interactive.
/// </summary>
public sealed record MobilePlannedRow(
    Guid ControlId,
    MobileLayoutGroupSlot Group,
    MobileLayoutRect WidthFrame,
    bool Interactive,
    MobileRowSizing? RowSizing = null,
    IReadOnlyList<MobilePlannedCell>? Cells = null,
    double? ReservedHeight = null,
    MobilePlannedExpander? Expander = null,
    MobilePlannedColumn? Section = null)
{
    /// <summary>
    /// True when this planned item materializes as a row, that is when it
    /// carries at least one cell of its own.
    /// </summary>
    public bool IsRow => Cells is not null && Cells.Count > 0;
}

/// <summary>
/// Rendered extent for a visible row.
/// </summary>
public sealed record MobileMeasuredRow(
    Guid ControlId,
    MobileLayoutGroupSlot Group,
    MobileLayoutRect ContentBounds,
    MobileLayoutRect VisibleBounds,
    Guid? ParentRowId = null,
    bool IsPlaceholderRow = false)
{
    /// <summary>
    /// A measured row counts as a cell of a row exactly when it names a parent row; a null
    /// ParentRowId marks a top-level item. This is independent of IsPlaceholderRow, so a
    /// placeholder may still be a cell or stand alone, and no check here ties the parent identifier
    /// to any row actually present in the result.
    /// </summary>
    public bool IsRowCell => ParentRowId is not null;
}

/// <summary>Stack result for one screen.</summary>
public sealed record MobileStackResult(
    MobileContentGeometry Geometry,
    IReadOnlyList<MobileMeasuredRow> Rows,
    double ContentHeight,
    double MaximumScroll,
    double ActualScroll,
    IReadOnlyList<MobileLayoutNotice> Diagnostics);

/// <summary>Focus reveal result with its extra target clearance.</summary>
public sealed record MobileFocusReveal(
    double ScrollOffset,
    double ExtraClearance,
    IReadOnlyList<MobileLayoutNotice> Diagnostics);
