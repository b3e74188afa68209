/*
 * Holds the mobile layout settings: sizing records with defaults and bound constants, a mutable
 * column node that lists child ids in order, and read-only projection records that pair an id with
 * child ids and a sizing. Each sizing record offers a shared Default instance and an IsDefault
 * check that compares every property exactly with its default constant.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Telsaren.Compiler;

namespace Telsaren.Mobile.Layout;

public sealed record MobileColumnSizing
{
    public double Spacing { get; init; } = DefaultSpacing;
    public bool FillHeight { get; init; }
    /// <summary>
    /// The constant pattern tests exact double equality, so a spacing of 8.0 counts as default but
    /// 8.0001 does not.
    /// </summary>
    public bool IsDefault => Spacing is DefaultSpacing && !FillHeight;
    /// <summary>
    /// Its properties are init-only, so this shared instance cannot be changed through them, and
    /// variants are made with a with expression.
    /// </summary>
    public static MobileColumnSizing Default { get; } = new();
    public const double SpacingMinimum = 0;
    public const double SpacingMaximum = 64;
    public const double DefaultSpacing = 8;
}

[DebuggerDisplay("{Name} (Column)")]
public sealed class MobileLayoutColumn
{
    public required Guid Id { get; init; }
    public required string Name { get; set; }
    public bool IsDesignerLocked { get; set; }
    /// <summary>
    /// Starts as a separate instance, but record value equality makes it equal to
    /// MobileColumnSizing.Default.
    /// </summary>
    public MobileColumnSizing Sizing { get; set; } = new();
    public List<Guid> ChildIds { get; } = new();

    /// <summary>
    /// Gives the clone its own ChildIds list, so reordering or adding children on one column leaves
    /// the other unchanged.
    /// </summary>
    public MobileLayoutColumn DeepClone()
    {
        var clone = new MobileLayoutColumn
        {
            Id = Id,
            Name = Name,
            Sizing = Sizing,
            IsDesignerLocked = IsDesignerLocked
        };
        clone.ChildIds.AddRange(ChildIds);
        return clone;
    }
}

public sealed record MobileColumnProjection(
    Guid Id,
    IReadOnlyList<Guid> ChildIds,
    MobileColumnSizing Sizing
);

public sealed record MobileExpanderSizing
{
    public double ChildSpacing { get; init; } = DefaultChildSpacing;
    public bool IsDefault => ChildSpacing is DefaultChildSpacing;
    public static MobileExpanderSizing Default { get; } = new();
    public const double SpacingMinimum = 0;
    public const double SpacingMaximum = 64;
    public const double DefaultChildSpacing = 8;
}

public sealed record MobileExpanderProjection(
    Guid Id,
    IReadOnlyList<Guid> ChildIds,
    MobileExpanderSizing Sizing
);

public sealed record MobileRowProjection(
    Guid Id,
    IReadOnlyList<Guid> ChildIds,
    MobileRowSizing Sizing
);

public sealed record MobileLayoutSpacing
{
    public double PaddingTop { get; init; } = DefaultPadding;
    public double PaddingLeading { get; init; } = DefaultPadding;
    public double PaddingBottom { get; init; } = DefaultPadding;
    public double PaddingTrailing { get; init; } = DefaultPadding;
    public double InterGroupGap { get; init; } = DefaultInterGroupGap;
    public double RowSpacing { get; init; } = DefaultRowSpacing;
    /// <summary>
    /// True only when all six values match their defaults exactly, for example PaddingTop 16 and
    /// RowSpacing 12.
    /// </summary>
    public bool IsDefault => PaddingTop is DefaultPadding
        && PaddingLeading is DefaultPadding
        && PaddingBottom is DefaultPadding
        && PaddingTrailing is DefaultPadding
        && InterGroupGap is DefaultInterGroupGap
        && RowSpacing is DefaultRowSpacing;
    public static MobileLayoutSpacing Default { get; } = new();
    public const double Minimum = 0;
    public const double Maximum = 64;
    public const double DefaultPadding = 16;
    public const double DefaultInterGroupGap = 16;
    public const double DefaultRowSpacing = 12;
}

public sealed record MobileLayoutGroupSize
{
    public double MinimumColumnWidth { get; init; } = DefaultMinimumColumnWidth;
    public double PreferredMaximumWidth { get; init; } = DefaultPreferredMaximumWidth;
    public bool IsDefault => MinimumColumnWidth is DefaultMinimumColumnWidth
        && PreferredMaximumWidth is DefaultPreferredMaximumWidth;
    public static MobileLayoutGroupSize Default { get; } = new();
    /// <summary>
    /// Bounds for both widths, and the defaults of 280 and 560 lie inside them.
    /// </summary>
    public const double MinimumWidth = 44;
    public const double MaximumWidth = 1024;
    public const double DefaultMinimumColumnWidth = 280;
    public const double DefaultPreferredMaximumWidth = 560;
}
