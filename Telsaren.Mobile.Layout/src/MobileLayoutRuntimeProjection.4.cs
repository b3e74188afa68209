/*
 * Holds one page's mobile layout as flat lists of rows, columns and expanders, indexed by id, and
 * flattens the primary and secondary control lists into leaf control ids. LeafControlIds walks
 * each top-level id and hands rows to LeafChildrenOf, which opens columns and the rows inside
 * them; expansion stops at a fixed depth rather than recursing.
 */
namespace Telsaren.Mobile.Layout;

public sealed record MobileLayoutRuntimeProjection(
    int Version,
    Guid PageId,
    IReadOnlyList<Guid> PrimaryControlIds,
    IReadOnlyList<Guid> SecondaryControlIds,
    IReadOnlyList<MobileRowProjection> Rows,
    IReadOnlyList<MobileColumnProjection> Columns,
    IReadOnlyList<MobileExpanderProjection> Expanders,
    MobileLayoutSpacing Spacing,
    MobileLayoutGroupSize PrimaryGroupSize,
    MobileLayoutGroupSize SecondaryGroupSize,
    IReadOnlyDictionary<Guid, MobileControlSizing> Sizing)
{
    /// <summary>
    /// The maps are built once at construction from the constructor lists; a duplicate id makes
    /// ToDictionary throw.
    /// </summary>
    public IReadOnlyDictionary<Guid, MobileRowProjection> RowMap { get; } =
        Rows.ToDictionary(row => row.Id);

    public IReadOnlyDictionary<Guid, MobileColumnProjection> ColumnMap { get; } =
        Columns.ToDictionary(column => column.Id);

    public IReadOnlyDictionary<Guid, MobileExpanderProjection> ExpanderMap { get; } =
        Expanders.ToDictionary(expander => expander.Id);

    /// <summary>
    /// Lazy and order-preserving: primary ids come before secondary ones, and an id reached twice
    /// is yielded twice.
    /// </summary>
    public IEnumerable<Guid> LeafControlIds()
    {
        foreach (var id in PrimaryControlIds.Concat(SecondaryControlIds))
        {
            if (RowMap.TryGetValue(id, out var row))
            {
                foreach (var leafId in LeafChildrenOf(row))
                {
                    yield return leafId;
                }
                continue;
            }

            // Unlike a row, a non-row id is yielded itself, so an expander appears before its
            // children.
            yield return id;

            if (ExpanderMap.TryGetValue(id, out var expander))
            {
                foreach (var childId in expander.ChildIds)
                {
                    // Rows inside an expander give only their direct children; those children are
                    // not checked against ColumnMap.
                    if (RowMap.TryGetValue(childId, out var nestedRow))
                    {
                        foreach (var leafId in nestedRow.ChildIds)
                        {
                            yield return leafId;
                        }
                    }
                    else
                    {
                        yield return childId;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Example: row R with children [C, X], column C with children [R2, Y] and row R2 with children
    /// [A] yield A, Y, X.
    /// </summary>
    private IEnumerable<Guid> LeafChildrenOf(MobileRowProjection row)
    {
        foreach (var childId in row.ChildIds)
        {
            if (ColumnMap.TryGetValue(childId, out var column))
            {
                foreach (var grandChildId in column.ChildIds)
                {
                    if (RowMap.TryGetValue(grandChildId, out var nestedRow))
                    {
                        foreach (var leafId in nestedRow.ChildIds)
                        {
                            yield return leafId;
                        }
                    }
                    else
                    {
                        yield return grandChildId;
                    }
                }
            }
            else
            {
                yield return childId;
            }
        }
    }
}
