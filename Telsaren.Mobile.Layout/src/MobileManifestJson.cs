/*
 * Converts compilation manifests to and from UTF-8 JSON through a source-generated serializer
 * context, and runs the same validation in both directions so an invalid manifest is neither
 * written nor returned. Validation checks the manifest version and required fields. For each page
 * it then checks identities and features gated by manifest version, and rebuilds a layout document
 * so that document's own Validate can be reused. After the pages it walks the navigation tree with
 * a depth limit and a shared id set, and checks resource paths and image variants. The first
 * failure throws InvalidDataException.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Telsaren.Mobile.Layout;

public static class MobileManifestJson
{
    /// <summary>
    /// Validation runs before serializing, so an invalid manifest throws and no bytes are produced.
    /// </summary>
    public static byte[] Serialize(MobileCompilationManifest manifest)
    {
        Validate(manifest);
        return JsonSerializer.SerializeToUtf8Bytes(manifest, MobileManifestJsonContext.Default.MobileCompilationManifest);
    }

    public static MobileCompilationManifest Deserialize(ReadOnlySpan<byte> bytes)
    {
        // A JSON null literal deserializes to null, which is turned into an explicit error here.
        var manifest = JsonSerializer.Deserialize(bytes, MobileManifestJsonContext.Default.MobileCompilationManifest)
            ?? throw new InvalidDataException("Missing Mobile construction manifest.");
        Validate(manifest);
        return manifest;
    }

    private static void Validate(MobileCompilationManifest manifest)
    {
        // Manifest versions 5 through 10 inclusive are accepted.
        if ((manifest.Version is < 5 or > 10) || string.IsNullOrWhiteSpace(manifest.FactoryModule) || manifest.Root is null
            || manifest.Pages is null || manifest.Images is null || manifest.Resources is null)
            throw new InvalidDataException("Invalid Mobile construction manifest version or required fields.");
        // Collects page source ids; Walk later uses this set to require that content nodes point
        // at a validated page.
        var pages = new HashSet<Guid>();
        foreach (var page in manifest.Pages)
        {
            if (page.SourceId == Guid.Empty || !pages.Add(page.SourceId) || page.Layout is null || page.Layout.PageId != page.SourceId || page.Controls is null || string.IsNullOrWhiteSpace(page.TypeName))
                throw new InvalidDataException("Invalid Mobile page construction identity.");
            bool hasColumnFooters = page.Layout.Columns.Any(static column => column.Section is not null);
            bool hasFooterRow = page.Layout.FooterRowId is not null;
            // Example: a page with a footer row but no column sections must carry layout version 5
            // and needs manifest version 9 or later; any column section instead demands layout
            // version 6 and manifest version 10.
            var expectedLayoutVersion = hasColumnFooters ? 6 : hasFooterRow ? 5 : 4;
            if (page.Layout.Version != expectedLayoutVersion || ((hasColumnFooters && manifest.Version < 10) || (hasFooterRow && manifest.Version < 9)))
                throw new InvalidDataException("Invalid Mobile layout version for page containers.");
            // Toolbar actions need manifest version 6 or later, and MobileToolbarAction.Validate
            // must return null.
            if (page.ToolbarActions is not null
                && (manifest.Version < 6 || MobileToolbarAction.Validate(page.ToolbarActions) is not null))
                throw new InvalidDataException("Invalid Mobile toolbar actions.");
            // Enum.IsDefined rejects numeric values with no named member; placements other than
            // Top need version 7, and title styles other than Compact need version 8.
            if (!Enum.IsDefined(page.ToolbarPlacement)
                || (manifest.Version < 7 && page.ToolbarPlacement != MobileToolbarPlacement.Top)) throw new InvalidDataException("Invalid Mobile toolbar placement.");
            if (!Enum.IsDefined(page.DefaultTitleStyle) || (manifest.Version < 8 && page.DefaultTitleStyle != MobilePageTitleStyle.Compact))
                throw new InvalidDataException("Invalid Mobile page title style.");
            var controlIds = page.Controls.Select(static control => control.Id).ToArray();
            // Sorting both sequences makes this an order-insensitive match between the page's
            // controls and the layout's leaf ids.
            if (controlIds.Contains(Guid.Empty) || controlIds.Distinct().Count() != controlIds.Length
                || !page.Layout.LeafControlIds().Order().SequenceEqual(controlIds.Order()))
                throw new InvalidDataException("Invalid Mobile control construction identities.");
            // The sizing count must equal the control count, but key lookup happens below and only
            // for non-Spinner controls.
            if (page.Layout.Sizing is null || page.Layout.Sizing.Count != controlIds.Length || page.Layout.Spacing is null || page.Layout.PrimaryGroupSize is null || page.Layout.SecondaryGroupSize is null)
                throw new InvalidDataException("Invalid Mobile layout construction fields.");
            // The rebuilt document uses version 14 regardless of the projected layout version, and
            // rows and columns get synthetic names from their ordinals, e.g. __manifestRow0.
            var layout = new MobileLayoutDocument
            {
                Version = 14, PageId = page.SourceId, Spacing = page.Layout.Spacing,
                PrimaryGroupSize = page.Layout.PrimaryGroupSize,
                SecondaryGroupSize = page.Layout.SecondaryGroupSize,
                FooterRowId = page.Layout.FooterRowId,
            };
            layout.PrimaryControlIds.AddRange(page.Layout.PrimaryControlIds);
            layout.SecondaryControlIds.AddRange(page.Layout.SecondaryControlIds);
            int rowOrdinal = 0;
            foreach (var projectedRow in page.Layout.Rows)
            {
                var row = new MobileLayoutRow { Id = projectedRow.Id, Name = $"__manifestRow{rowOrdinal++}", Sizing = projectedRow.Sizing }; row.ChildIds.AddRange(projectedRow.ChildIds);
                layout.Rows.Add(projectedRow.Id, row);
            }
            int columnOrdinal = 0;
            foreach (var projectedColumn in page.Layout.Columns)
            {
                var column = new MobileLayoutColumn
                {
                    Id = projectedColumn.Id, Name = $"__manifestColumn{columnOrdinal++}", Sizing = projectedColumn.Sizing,
                    Section = projectedColumn.Section,
                };
                column.ChildIds.AddRange(projectedColumn.ChildIds);
                layout.Columns.Add(projectedColumn.Id, column);
            }
            var ordinaryStacks = new List<Guid>();
            foreach (var control in page.Controls)
            {
                // Spinner controls get no layout control type; their ids are removed from the
                // rebuilt document before it is validated.
                if (string.Equals(control.TypeName, "Spinner", StringComparison.Ordinal)) ordinaryStacks.Add(control.Id);
                else
                {
                    // Enum.TryParse also accepts numeric strings, so IsDefined is needed to reject
                    // undefined numbers; Timer is rejected outright.
                    if (!Enum.TryParse(control.TypeName, out MobileLayoutControlType type) || !Enum.IsDefined(type) || type == MobileLayoutControlType.Timer || !page.Layout.Sizing.TryGetValue(control.Id, out var sizing) || sizing is null)
                        throw new InvalidDataException("Invalid Mobile control type or sizing.");
                    layout.Controls.Add(control.Id, new MobileLayoutControl { Id = control.Id, Name = control.MemberName, Type = type, Sizing = sizing });
                }
            }
            // Runs after the control loop, because each expander must already exist in
            // layout.Controls with type Expander.
            foreach (var expander in page.Layout.Expanders)
            {
                if (!layout.Controls.TryGetValue(expander.Id, out var control) || control.Type != MobileLayoutControlType.Expander)
                    throw new InvalidDataException("Invalid Mobile expander construction identity.");
                control.ExpanderSizing = expander.Sizing;
                control.ExpanderChildIds.AddRange(expander.ChildIds);
            }
            foreach (var id in ordinaryStacks) layout.RemoveControl(id);
            // Any error reported by the rebuilt document rejects the whole manifest.
            if (layout.Validate().Count != 0) throw new InvalidDataException("Invalid Mobile layout construction values.");
        }
        // Shared across the whole tree, so an id repeated anywhere, including a node reached
        // twice, fails.
        var nodes = new HashSet<Guid>();
        // Reject cyclic/recursive structures before any recursive validation or writer use.
        Walk(manifest.Root, 1); var resourcePaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // The set ignores case, so "a/B.png" and "a/b.png" count as duplicates.
        foreach (var resource in manifest.Resources)
            if (!IsResourcePath(resource.RelativePath) || resource.Data is null || !resourcePaths.Add(resource.RelativePath))
                throw new InvalidDataException("Invalid or duplicate Mobile resource path.");
        foreach (var image in manifest.Images)
        {
            // Variant lookup goes through the same case-insensitive set; the scale must be finite
            // and greater than zero.
            foreach (var variant in image.Variants)
                if (!resourcePaths.Contains(variant.ResourcePath) || !double.IsFinite(variant.Scale) || variant.Scale <= 0)
                    throw new InvalidDataException("Invalid Mobile image resource reference.");
        }
        // The depth starts at 1 and may not exceed 3, so tabs, then navigation, then content is
        // the deepest shape possible.
        void Walk(MobileNavigationProjection node, int depth)
        {
            if (depth > 3 || node.Id == Guid.Empty || !nodes.Add(node.Id) || node.Children is null || !Enum.IsDefined(node.Kind))
                throw new InvalidDataException("Invalid Mobile composition identity or depth.");
            // An empty icon is allowed; a symbol name must resolve, and any other icon must match
            // exactly one image logical path, ignoring case.
            if (node.Icon is null || (node.Icon.Length != 0 && (MobileNavigationIcons.IsSymbol(node.Icon)
                ? !MobileNavigationIcons.TryGetSymbol(node.Icon, out _)
                : manifest.Images.Count(image => image.LogicalPath.Equals(node.Icon, StringComparison.OrdinalIgnoreCase)) != 1)))
                throw new InvalidDataException("Invalid Mobile navigation icon reference.");
            // Content nodes are leaves that name a validated page and a factory method.
            if ((node.Kind == MobileNavigationNodeKind.Content && ((node.SourceId is null || !pages.Contains(node.SourceId.Value) || string.IsNullOrWhiteSpace(node.FactoryMethod)) || node.Children.Count != 0)))
                throw new InvalidDataException("Invalid Mobile content factory.");
            if (node.Kind == MobileNavigationNodeKind.Navigation && (node.Children.Count != 1 || node.Children[0].Kind != MobileNavigationNodeKind.Content))
                throw new InvalidDataException("Invalid Mobile navigation root.");
            // Tabs appear only at the root, hold 2 to 5 navigation children, and include the
            // initial tab id among them.
            if (node.Kind == MobileNavigationNodeKind.Tabs && (depth != 1 || node.Children.Count is < 2 or > 5 || !node.Children.Any(child => child.Id == node.InitialTabId)
                || node.Children.Any(child => child.Kind != MobileNavigationNodeKind.Navigation)))
                throw new InvalidDataException("Invalid Mobile tabs root.");
            foreach (var child in node.Children) Walk(child, depth + 1);
        }
    }

    /// <summary>
    /// Accepts only relative forward-slash paths without drive colons; e.g. "images/logo.png"
    /// passes, while "images//logo.png", "a/" and "./a" fail because of an empty or dot segment.
    /// </summary>
    public static bool IsResourcePath(string path) => !string.IsNullOrWhiteSpace(path) && !path.Contains('\\') && !path.Contains(':') && !path.StartsWith('/') && path.Split('/').All(static part => part is not ("" or "." or ".."));
}
