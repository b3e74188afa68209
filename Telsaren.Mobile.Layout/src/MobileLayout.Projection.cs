/*
 * Bundles a runtime layout projection's row, column and expander lookups, each keyed by Guid, into
 * one read-only value.
 */
namespace Telsaren.Mobile.Layout;

using System;
using System.Collections.Generic;

internal readonly record struct MobileContainerTables(
    IReadOnlyDictionary<Guid, MobileRowProjection> Rows,
    IReadOnlyDictionary<Guid, MobileColumnProjection> Columns,
    IReadOnlyDictionary<Guid, MobileExpanderProjection> Expanders)
{
    /// <summary>
    /// Passes the projection's three maps positionally, so their order must match the Rows,
    /// Columns, Expanders parameter order.
    /// </summary>
    public static MobileContainerTables From(MobileLayoutRuntimeProjection projection) => new(projection.RowMap, projection.ColumnMap, projection.ExpanderMap);
}
