/*
 * Defines default width settings for mobile layout controls and reads and writes a version-5
 * compilation manifest as UTF-8 JSON, checking the manifest on both paths. For each page the check
 * rebuilds a version-8 layout document from the page projection, adding rows, columns, typed
 * controls and expander contents and dropping spinner controls, and then runs that document's own
 * validation. It then walks the navigation tree, sharing one set of node ids and the set of page
 * ids gathered earlier. Last, it checks that resource paths are unique and that every image
 * variant points at one of them. Any failure throws InvalidDataException.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Linq;
using System.IO;

namespace Telsaren.Mobile.Layout;

public sealed record MobileControlSizing
{
    public const double WidthMinimum = 44;
    public const double WidthMaximum = 1024;
    public const double DefaultMinimumWidth = WidthMinimum;
    public const double DefaultMaximumWidth = WidthMaximum;
    public const double DefaultPreferredWidth = 160;
    public const double DefaultImageMaximumHeight = 240;

    public MobileWidthMode WidthMode { get; init; }
    public MobileHorizontalAlignment HorizontalAlignment { get; init; }
    public double MinimumWidth { get; init; } = DefaultMinimumWidth;
    public double MaximumWidth { get; init; } = DefaultMaximumWidth;
    public double? PreferredWidth { get; init; }
    public double? ImageMaximumHeight { get; init; }

    /// <summary>
    /// Label, Image and ColourPicker keep the enum defaults for width mode and alignment. Every
    /// other type fills the width and uses Fill alignment. Both keep the 44 to 1024 width range.
    /// </summary>
    public static MobileControlSizing ForType(MobileLayoutControlType type) => type switch
    {
        MobileLayoutControlType.Label or MobileLayoutControlType.Image or MobileLayoutControlType.ColourPicker => new(),
        _ => new() { WidthMode = MobileWidthMode.Fill, HorizontalAlignment = MobileHorizontalAlignment.Fill }
    };
}

/// <summary>
/// JSON format v5 containing each page projection, resource identity, asset
/// bytes, and the top-level navigation.
/// </summary>
public static class MobileManifestJson
{
    /// <summary>Serializes with the source-generated JSON context.</summary>
    public static byte[] Serialize(MobileCompilationManifest manifest)
    {
        // Validating first means an invalid manifest is never turned into bytes.
        Validate(manifest);
        return JsonSerializer.SerializeToUtf8Bytes(manifest, MobileManifestJsonContext.Default.MobileCompilationManifest);
    }

    /// <summary>Deserializes with the source-generated JSON context.</summary>
    public static MobileCompilationManifest Deserialize(ReadOnlySpan<byte> bytes)
    {
        // A JSON literal null deserializes to null, and that case is reported as a missing
        // manifest.
        MobileCompilationManifest manifest = JsonSerializer.Deserialize(bytes, MobileManifestJsonContext.Default.MobileCompilationManifest)
            ?? throw new InvalidDataException("Missing Mobile construction manifest.");
        Validate(manifest);
        return manifest;
    }

    static void Validate(MobileCompilationManifest manifest)
    {
        // The version must be exactly 5, and each required collection must be present before the
        // loops below enumerate it.
        if (manifest.Version != 5 || string.IsNullOrWhiteSpace(manifest.FactoryModule)
            || manifest.Root is null || manifest.Pages is null || manifest.Images is null || manifest.Resources is null)
        {
            throw new InvalidDataException("Invalid Mobile construction manifest version or required fields.");
        }

        // Collects page source ids. The navigation check later uses them to confirm each content
        // node names a real page.
        HashSet<Guid> pages = [];
        foreach (MobilePageCompilationEntry page in manifest.Pages)
        {
            // A page id that is empty or repeated fails here, as does a layout whose PageId
            // differs or whose version is not 4.
            if (page.SourceId == Guid.Empty || !pages.Add(page.SourceId) || page.Layout is null || page.Layout.PageId != page.SourceId
                || page.Layout.Version != 4 || page.Controls is null || string.IsNullOrWhiteSpace(page.TypeName))
            {
                throw new InvalidDataException("Invalid Mobile page construction identity.");
            }

            Guid[] controlIds = page.Controls.Select(control => control.Id).ToArray();
            // Controls must match the layout's leaf ids one for one. Leaves {A,B} with controls
            // {B,A} pass after ordering, while controls {A} or {A,A} fail.
            if (controlIds.Contains(Guid.Empty) || controlIds.Distinct().Count() != controlIds.Length
                || !page.Layout.LeafControlIds().Order().SequenceEqual(controlIds.Order()))
            {
                throw new InvalidDataException("Invalid Mobile control construction identities.");
            }

            // Sizing needs one entry per control, spinners included, even though spinners never
            // look one up.
            if (page.Layout.Sizing is null || page.Layout.Sizing.Count != controlIds.Length || page.Layout.Spacing is null
                || page.Layout.PrimaryGroupSize is null || page.Layout.SecondaryGroupSize is null)
            {
                throw new InvalidDataException("Invalid Mobile layout construction fields.");
            }

            // Rebuilds a layout document so that the document's own Validate can judge the
            // projected values.
            MobileLayoutDocument document = new()
            {
                Version = 8,
                PageId = page.SourceId,
                Spacing = page.Layout.Spacing,
                PrimaryGroupSize = page.Layout.PrimaryGroupSize,
                SecondaryGroupSize = page.Layout.SecondaryGroupSize
            };
            document.PrimaryControlIds.AddRange(page.Layout.PrimaryControlIds);
            document.SecondaryControlIds.AddRange(page.Layout.SecondaryControlIds);
            int rowNumber = 0;
            foreach (MobileRowProjection row in page.Layout.Rows)
            {
                // Rows get generated names in projection order, such as __manifestRow0, then
                // __manifestRow1.
                MobileLayoutRow parsed = new() { Id = row.Id, Name = $"__manifestRow{rowNumber++}", Sizing = row.Sizing };
                parsed.ChildIds.AddRange(row.ChildIds);
                document.Rows.Add(row.Id, parsed);
            }

            int columnNumber = 0;
            foreach (MobileColumnProjection column in page.Layout.Columns)
            {
                MobileLayoutColumn parsed = new() { Id = column.Id, Name = $"__manifestColumn{columnNumber++}", Sizing = column.Sizing };
                parsed.ChildIds.AddRange(column.ChildIds);
                document.Columns.Add(column.Id, parsed);
            }

            List<Guid> spinnerIds = [];
            foreach (MobileControlBinding binding in page.Controls)
            {
                // Spinner bindings skip the enum parse and sizing lookup and are never added to
                // Controls. Their ids are passed to RemoveControl only after expanders are
                // attached.
                if (string.Equals(binding.TypeName, "Spinner", System.StringComparison.Ordinal))
                {
                    spinnerIds.Add(binding.Id);
                    continue;
                }

                // Enum.TryParse also accepts numeric strings. IsDefined rejects a number such as
                // "99" that maps to no member.
                if (!Enum.TryParse(binding.TypeName, out MobileLayoutControlType type) || !Enum.IsDefined(type)
                    || !page.Layout.Sizing.TryGetValue(binding.Id, out MobileControlSizing? sizing)
                    || sizing is null)
                {
                    throw new InvalidDataException("Invalid Mobile control type or sizing.");
                }

                document.Controls.Add(binding.Id, new MobileLayoutControl
                {
                    Id = binding.Id,
                    Name = binding.MemberName,
                    Type = type,
                    Sizing = sizing
                });
            }

            foreach (MobileExpanderProjection expander in page.Layout.Expanders)
            {
                // An expander id must name a control already added with the Expander type, so a
                // spinner id can never be an expander here.
                if (!document.Controls.TryGetValue(expander.Id, out MobileLayoutControl? control)
                    || control.Type != MobileLayoutControlType.Expander)
                {
                    throw new InvalidDataException("Invalid Mobile expander construction identity.");
                }

                control.ExpanderSizing = expander.Sizing;
                control.ExpanderChildIds.AddRange(expander.ChildIds);
            }

            foreach (Guid spinnerId in spinnerIds)
            {
                document.RemoveControl(spinnerId);
            }

            // Any entry in the document's validation result rejects the whole manifest.
            if (document.Validate().Count != 0)
            {
                throw new InvalidDataException("Invalid Mobile layout construction values.");
            }
        }

        HashSet<Guid> nodes = [];
        // The root starts at depth 1. The nodes set is shared by the whole walk, so ids must be
        // unique across the entire tree.
        Validate(manifest.Root, 1, manifest, pages, nodes);
        // Matching ignores case, so "img/A.png" and "IMG/a.png" count as duplicates. Variant
        // lookups below use the same rule.
        HashSet<string> resourcePaths = new(System.StringComparer.OrdinalIgnoreCase);
        foreach (MobileResource resource in manifest.Resources)
        {
            if (!IsResourcePath(resource.RelativePath) || resource.Data is null || !resourcePaths.Add(resource.RelativePath))
            {
                throw new InvalidDataException("Invalid or duplicate Mobile resource path.");
            }
        }

        foreach (MobileImageReference image in manifest.Images)
        {
            foreach (MobileImageVariantReference variant in image.Variants)
            {
                // The scale must be finite and positive, so 0, negative values, NaN and infinity
                // all fail.
                if (!resourcePaths.Contains(variant.ResourcePath) || !double.IsFinite(variant.Scale) || variant.Scale <= 0)
                {
                    throw new InvalidDataException("Invalid Mobile image resource reference.");
                }
            }
        }
    }

    /// <summary>
    /// Accepts only relative forward-slash paths with no empty or dot segments. "img/a.png" passes;
    /// "img//a.png", "./a.png", "/a.png" and "c:a.png" fail.
    /// </summary>
    public static bool IsResourcePath(string path) => !string.IsNullOrWhiteSpace(path)
        && !path.Contains('\\')
        && !path.Contains(':')
        && !path.StartsWith('/')
        && path.Split('/').All(static part => part is not ("" or "." or ".."));

    static void Validate(MobileNavigationProjection node, int depth, MobileCompilationManifest manifest,
        HashSet<Guid> pages, HashSet<Guid> nodes)
    {
        // Depth above 3 fails. Together with the tabs rule this allows at most tabs, then
        // navigation, then content.
        if (depth > 3 || node.Id == Guid.Empty || !nodes.Add(node.Id) || node.Children is null
            || !System.Enum.IsDefined(node.Kind))
        {
            throw new InvalidDataException("Invalid Mobile composition identity or depth.");
        }

        // A null icon fails and an empty icon passes. A symbol icon must resolve, and any other
        // icon must match the logical path of exactly one image, ignoring case.
        if (node.Icon is null || node.Icon.Length != 0
            && (MobileNavigationIcons.IsSymbol(node.Icon)
                ? !MobileNavigationIcons.TryGetSymbol(node.Icon, out _)
                : manifest.Images.Count(image => image.LogicalPath.Equals(node.Icon, System.StringComparison.OrdinalIgnoreCase)) != 1))
        {
            throw new InvalidDataException("Invalid Mobile navigation icon reference.");
        }

        // A content node is a leaf that names a known page and has a factory method.
        if (node.Kind == MobileNavigationNodeKind.Content && (!node.SourceId.HasValue || !pages.Contains(node.SourceId.Value)
            || string.IsNullOrWhiteSpace(node.FactoryMethod) || node.Children.Count != 0))
        {
            throw new InvalidDataException("Invalid Mobile content factory.");
        }

        // A navigation node wraps exactly one content node.
        if (node.Kind == MobileNavigationNodeKind.Navigation
            && (node.Children.Count != 1 || node.Children[0].Kind != MobileNavigationNodeKind.Content))
        {
            throw new InvalidDataException("Invalid Mobile navigation root.");
        }

        // Tabs may appear only at the root, with 2 to 5 navigation children, and InitialTabId must
        // be one of them.
        if (node.Kind == MobileNavigationNodeKind.Tabs && (depth != 1 || node.Children.Count is < 2 or > 5
            || !node.Children.Any(child => child.Id == node.InitialTabId)
            || node.Children.Any(child => child.Kind != MobileNavigationNodeKind.Navigation)))
        {
            throw new InvalidDataException("Invalid Mobile tabs root.");
        }

        // Children are checked after their parent's own rules, one level deeper each time.
        foreach (MobileNavigationProjection child in node.Children)
        {
            Validate(child, depth + 1, manifest, pages, nodes);
        }
    }
}
