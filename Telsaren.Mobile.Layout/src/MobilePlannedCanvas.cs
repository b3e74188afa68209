/*
 * Immutable records for a planned layout: cells sit on numbered lines with an X position and a
 * width, a cell may hold a column, and column or expander children can be rows of further cells.
 */
using System;
using System.Collections.Generic;

namespace Telsaren.Mobile.Layout;

public sealed record MobilePlannedCell(
    Guid ControlId,
    int Line,
    double X,
    double Width,
    bool Interactive,
    MobilePlannedColumn? Column = null)
{
    /// <summary>
    /// A cell counts as a column only when Column is set.
    /// </summary>
    public bool IsColumn => Column is not null;
}

public sealed record MobilePlannedColumn(
    Guid ColumnId,
    MobileColumnSizing Sizing,
    IReadOnlyList<MobilePlannedColumnChild> Children,
    double? ReservedHeight = null);

public sealed record MobilePlannedColumnChild(
    Guid ControlId,
    double X,
    double Width,
    bool Interactive,
    MobileRowSizing? RowSizing = null,
    IReadOnlyList<MobilePlannedCell>? Cells = null,
    double? ReservedHeight = null)
{
    /// <summary>
    /// A child with a reserved height but no cells still counts as a row.
    /// </summary>
    public bool IsRow => Cells is not null || ReservedHeight is not null;
}

public sealed record MobilePlannedExpander(
    Guid ExpanderId,
    double ChildSpacing,
    IReadOnlyList<MobilePlannedColumnChild>? Children = null,
    double? ReservedContentHeight = null);
