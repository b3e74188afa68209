using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json.Serialization;

namespace Telsaren.Mobile.Layout;

/// <summary>Spacing metrics for one SwiftUI <c>VStack</c> built from row components.</summary>
public sealed record MobileColumnSizing
{
    /// <summary>
    /// Allowed range for Spacing in points; this record stores whatever value it is given.
    /// </summary>
    public const double SpacingMinimum = 0;
    public const double SpacingMaximum = 64;
    /// <summary>Matches SwiftUI's default VStack spacing (<c>8</c>).</summary>
    public const double DefaultSpacing = 8;

    /// <summary>Vertical gap between stacked row views.</summary>
    public double Spacing { get; init; }

    /// <summary>Whether the column stretches to bottom area via a trailing Spacer.</summary>
    public bool FillHeight { get; init; }

    /// <summary>
    /// A single shared instance; it cannot be changed after construction, so handing it out is
    /// harmless.
    /// </summary>
    public static MobileColumnSizing Default { get; } = new();

    /// <summary>
    /// Exact double comparison, so a spacing of 8.0001 already counts as non-default.
    /// </summary>
    public bool IsDefault => Spacing == DefaultSpacing && FillHeight == false;

    /// <summary>Parameterless default (Spacing = <see cref="DefaultSpacing"/>, FillHeight = false).</summary>
    public MobileColumnSizing()
    {
        // System.Text.Json uses this constructor, so a payload without Spacing keeps 8 rather than
        // 0.
        Spacing = DefaultSpacing;
    }
}

/// <summary>Root column of the mobile layout. The YAML mirror and machine projection
/// carry Id, ChildIds, and Sizing.
/// ChildIds ordered top-to-bottom matching compiler root column ComponentIds.</summary>
[DebuggerDisplay("{Name} (Column)")]
public sealed class MobileLayoutColumn
{
    public required Guid Id { get; init; }

    public required string Name { get; set; }

    public bool IsDesignerLocked { get; set; }

    /// <summary>Editor-only presentation leaf marker (mirror <c>section.header</c> /
    /// <c>section.footer</c>). Null for regular columns.</summary>
    public MobileSectionText? Section { get; set; }

    /// <summary>Marks this column as a presentation <c>section.header</c> or <c>section.footer</c>
    /// leaf. The header and footer text are read from <see cref="Section"/>; this is
    /// only the boolean presence flag.</summary>
    public bool IsSection => Section != null;

    public MobileLayoutColumn DeepClone()
    {
        // Sizing and Section are copied by reference; both are records with only init setters, so
        // the clone and the source can share them.
        var c = new MobileLayoutColumn { Id = Id, Name = Name, Sizing = Sizing, IsDesignerLocked = IsDesignerLocked, Section = Section };
        // ChildIds has no setter, so ids are copied into the clone's own list in the same
        // top-to-bottom order; later edits to either list stay separate.
        c.ChildIds.AddRange(ChildIds);
        return c;
    }

    /// <summary>VStack spacing metrics.</summary>
    public MobileColumnSizing Sizing { get; set; } = new();

    /// <summary>Ordered child ids, top-to-bottom.</summary>
    public List<Guid> ChildIds { get; } = new();
}

/// <summary>Text of a section marker. <c>Header</c> is the SwiftUI section header text;
/// <c>Footer</c> is the section footer text.</summary>
public sealed record MobileSectionText(
    string Header = "",
    string Footer = "");

/// <summary>Surfaced view of the <c>"Column"</c> YAML mirror branch.
/// Drives the Builder column list, outline label, and inspector.</summary>
/// <param name="Id">Column id.</param>
/// <param name="ChildIds">Ordered sibling UUIDs, top-to-bottom, mirroring VStack child order.</param>
/// <param name="Sizing">VStack spacing / trailing-spacer metrics.</param>
/// <param name="Section">Editor-only section header/footer marker carried from the YAML
/// mirror (<c>section.header</c>/<c>section.footer</c>). Null for regular columns.</param>
public sealed record MobileColumnProjection(
    Guid Id,
    IReadOnlyList<Guid> ChildIds,
    MobileColumnSizing Sizing,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    MobileSectionText? Section = null);

/// <summary>Sizing metrics for the <c>expander</c> disclosure container (SwiftUI <c>DisclosureGroup</c>).</summary>
public sealed record MobileExpanderSizing
{
    public const double SpacingMinimum = 0;
    public const double SpacingMaximum = 64;
    public const double DefaultChildSpacing = 8;

    /// <summary>Spacing between children within an expander body, defaulting to 8.</summary>
    public double ChildSpacing { get; init; }

    public static MobileExpanderSizing Default { get; } = new();

    /// <summary>
    /// Exact double comparison against 8.
    /// </summary>
    public bool IsDefault => ChildSpacing == DefaultChildSpacing;

    /// <summary>Parameterless default (ChildSpacing = <see cref="DefaultChildSpacing"/>).</summary>
    public MobileExpanderSizing()
    {
        // System.Text.Json uses this constructor, so a payload without ChildSpacing keeps 8 rather
        // than 0.
        ChildSpacing = DefaultChildSpacing;
    }
}

/// <summary>Node-level projection for the reusable <c>expander</c> leaf.</summary>
public sealed record MobileExpanderProjection(
    Guid Id,
    IReadOnlyList<Guid> ChildIds,
    MobileExpanderSizing Sizing);

/// <summary>Node-level projection for a horizontal row container.</summary>
public sealed record MobileRowProjection(
    Guid Id,
    IReadOnlyList<Guid> ChildIds,
    MobileRowSizing Sizing);

/// <summary>Padding and spacing metrics for the mobile layout, in logical points.</summary>
public sealed record MobileLayoutSpacing
{
    /// <summary>
    /// Shared range for every padding and gap value below.
    /// </summary>
    public const double Minimum = 0;
    public const double Maximum = 64;

    public const double DefaultPadding = 16;
    public const double DefaultInterGroupGap = 16;
    public const double DefaultRowSpacing = 12;

    public double PaddingTop { get; init; }
    public double PaddingLeading { get; init; }
    public double PaddingBottom { get; init; }
    public double PaddingTrailing { get; init; }
    public double InterGroupGap { get; init; }
    public double RowSpacing { get; init; }

    public static MobileLayoutSpacing Default { get; } = new();

    /// <summary>
    /// True only when all six values equal their defaults exactly; changing any single edge, such
    /// as PaddingTop 16 to 20, makes the whole value non-default.
    /// </summary>
    public bool IsDefault =>
        PaddingTop == DefaultPadding &&
        PaddingLeading == DefaultPadding &&
        PaddingBottom == DefaultPadding &&
        PaddingTrailing == DefaultPadding &&
        InterGroupGap == DefaultInterGroupGap &&
        RowSpacing == DefaultRowSpacing;

    /// <summary>Defaults: 16 on each padding edge, 16 inter-group, 12 rows inside VStack.</summary>
    public MobileLayoutSpacing()
    {
        // Set here so that a bare new(), Default and a JSON payload with missing fields all start
        // from the same defaults.
        PaddingTop = DefaultPadding;
        PaddingLeading = DefaultPadding;
        PaddingBottom = DefaultPadding;
        PaddingTrailing = DefaultPadding;
        InterGroupGap = DefaultInterGroupGap;
        RowSpacing = DefaultRowSpacing;
    }
}
