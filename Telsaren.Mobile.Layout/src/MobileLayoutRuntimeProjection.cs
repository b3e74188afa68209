using System.IO;
using System.Text.Json.Serialization;

namespace Telsaren.Mobile.Layout;

/// <summary>Runtime geometry projected alongside an exact Mobile structure snapshot.</summary>
/// <param name="Version">Projection version.</param>
/// <param name="PageId">Page identifier.</param>
/// <param name="PrimaryControlIds">Ordered primary Content Area direct child identifiers.</param>
/// <param name="SecondaryControlIds">Ordered secondary Content Area direct child identifiers.</param>
/// <param name="Rows">Ordered row containers and leaf row cells.</param>
/// <param name="Columns">Ordered column containers and their leaf children.</param>
/// <param name="Expanders">Native expander header and child trees.</param>
/// <param name="Spacing">Current layout spacing used by intrinsic rows.</param>
/// <param name="PrimaryGroupSize">Current primary Group Size.</param>
/// <param name="SecondaryGroupSize">Current secondary Group Size.</param>
/// <param name="Sizing">Canonical sizing declarations for containers and leaves.</param>
/// <param name="FooterRowId">Optional page-submit row identifier.</param>
public sealed record MobileLayoutRuntimeProjection(
    int Version,
    Guid PageId,
    System.Collections.Generic.IReadOnlyList<Guid> PrimaryControlIds,
    System.Collections.Generic.IReadOnlyList<Guid> SecondaryControlIds,
    System.Collections.Generic.IReadOnlyList<MobileRowProjection> Rows,
    System.Collections.Generic.IReadOnlyList<MobileColumnProjection> Columns,
    System.Collections.Generic.IReadOnlyList<MobileExpanderProjection> Expanders,
    MobileLayoutSpacing Spacing,
    MobileLayoutGroupSize PrimaryGroupSize,
    MobileLayoutGroupSize SecondaryGroupSize,
    System.Collections.Generic.IReadOnlyDictionary<Guid, MobileControlSizing> Sizing,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] Guid? FooterRowId = null
)
{
    /// <summary>Gets the projected rows keyed by identifier.</summary>
    public System.Collections.Generic.IReadOnlyDictionary<Guid, MobileRowProjection> RowMap { get; } =
        Rows.ToDictionary(row => row.Id);

    /// <summary>Gets the projected columns keyed by identifier.</summary>
    public System.Collections.Generic.IReadOnlyDictionary<Guid, MobileColumnProjection> ColumnMap { get; } =
        Columns.ToDictionary(column => column.Id);

    /// <summary>Gets the projected expanders keyed by identifier.</summary>
    public System.Collections.Generic.IReadOnlyDictionary<Guid, MobileExpanderProjection> ExpanderMap { get; } =
        Expanders.ToDictionary(expander => expander.Id);

    /// <summary>Gets projected descendant leaf controls in deterministic document order.</summary>
    public System.Collections.Generic.IEnumerable<Guid> LeafControlIds()
    {
        System.Collections.Generic.IEnumerable<Guid> ids = PrimaryControlIds.Concat(
            SecondaryControlIds
        );
        // The footer row comes last, so its leaves follow both content areas.
        if (FooterRowId is not null)
            ids = ids.Append(FooterRowId.Value);
        foreach (var id in ids)
        {
            foreach (var leafId in LeafControlIds(id, 1))
                yield return leafId;
        }
    }

    /// <summary>
    /// Flattens one id depth-first: rows and columns contribute only their children, and any other
    /// id is yielded itself. Expanders then also yield their children, so a header always precedes
    /// its subtree.
    /// </summary>
    private System.Collections.Generic.IEnumerable<Guid> LeafControlIds(Guid id, int depth)
    {
        // Top-level ids start at 1, so five levels are allowed and a sixth throws. A row or column
        // that contains itself also ends here. Being an iterator, it throws only during
        // enumeration, after earlier leaves were yielded.
        if (depth > 5)
            throw new InvalidDataException(
                "A Mobile layout container exceeds the supported nesting depth."
            );
        System.Collections.Generic.IReadOnlyList<Guid>? childIds;
        // An id present in both maps is treated as a row.
        if (RowMap.TryGetValue(id, out var row))
            childIds = row.ChildIds;
        else if (ColumnMap.TryGetValue(id, out var column))
            childIds = column.ChildIds;
        else
        {
            yield return id;
            // Plain leaves get null here and stop.
            childIds = ExpanderMap.GetValueOrDefault(id)?.ChildIds;
        }
        if (childIds is null)
            yield break;
        // Child order is kept and nothing is deduplicated, so an id reached twice is yielded
        // twice.
        foreach (var childId in childIds)
        {
            foreach (var leafId in LeafControlIds(childId, depth + 1))
                yield return leafId;
        }
    }
}

/// <summary>Runtime software-keyboard layer state.</summary>
/// <param name="Classification">Runtime classification.</param>
/// <param name="Rectangles">One or more keyboard-owned visible rectangles.</param>
public sealed record MobileKeyboardState(
    MobileKeyboardClassification Classification,
    System.Collections.Generic.IReadOnlyList<MobileLayoutRect> Rectangles
)
{
    /// <summary>Empty keyboard state.</summary>
    public static MobileKeyboardState None { get; } =
        new(MobileKeyboardClassification.None, Array.Empty<MobileLayoutRect>());
}
