/*
 * Immutable record describing one page's mobile layout: the page id, primary and secondary control
 * ids, row, column and expander projections, spacing, group sizes and per-control sizing.
 * Init-settable lists and dictionaries default to empty and sizes to zero.
 */
using System.Text.Json.Serialization;

namespace Telsaren.Mobile.Layout;

public sealed record MobileLayoutRuntimeProjection
{
    /// <summary>
    /// Taken from the compilation manifest, so projection and manifest share one version number.
    /// </summary>
    public static int CurrentVersion => MobileCompilationManifest.CurrentVersion;

    public int Version { get; init; } = CurrentVersion;
    public Guid PageId { get; init; }
    public IReadOnlyList<Guid> PrimaryControlIds { get; init; } = [];
    public IReadOnlyList<Guid> SecondaryControlIds { get; init; } = [];
    public IReadOnlyList<MobileRowProjection> Rows { get; init; } = [];
    public IReadOnlyList<MobileColumnProjection> Columns { get; init; } = [];
    public IReadOnlyList<MobileExpanderProjection> Expanders { get; init; } = [];
    public MobileLayoutSpacing Spacing { get; init; } = new(0, 0, 0);
    public MobileLayoutGroupSize PrimaryGroupSize { get; init; } = new(0);
    public MobileLayoutGroupSize SecondaryGroupSize { get; init; } = new(0);
    public IReadOnlyDictionary<Guid, MobileControlSizing> Sizing { get; init; } = new Dictionary<Guid, MobileControlSizing>();
    /// <summary>
    /// When null, the footer row id is left out of written JSON.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Guid? FooterRowId { get; init; }

    public IReadOnlyDictionary<Guid, MobileRowProjection> RowMap { get; }
    public IReadOnlyDictionary<Guid, MobileColumnProjection> ColumnMap { get; }
    public IReadOnlyDictionary<Guid, MobileExpanderProjection> ExpanderMap { get; }
}
