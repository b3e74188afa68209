/*
 * Tests the mobile layout library on documents built in memory. Document, Add, AddFooter and
 * FullPage build a MobileLayoutDocument. CreateRuntimeProjection turns it into a runtime layout,
 * Plan assigns widths for an environment and intrinsic sizes, Heights gives a measurement for each
 * planned width, and Arrange turns the plan into rows with bounds. Measurements, the number passed
 * to Plan and the spacing must all match the plan, or Arrange throws. Further tests cover content
 * geometry around insets and keyboards, manifest JSON and which features each version allows,
 * designer property canonicalisation and symbols, toolbar actions, and the preview scenario and
 * command wire formats. The only state shared between tests is the static Phone environment.
 */
using System.Text;
using System.Text.Json;
using Xunit;

namespace Telsaren.Mobile.Layout.Tests;

public class MobileLayoutTests
{
    /// <summary>
    /// The default environment: a 390 × 844 viewport.
    /// </summary>
    static readonly MobileLayoutEnvironment Phone = Env(390, 844);

    /// <summary>
    /// Insets put 47 at the top and 34 at the bottom, as the local-keyboard safe height of 763 (844
    /// − 47 − 34) shows; the keyboard defaults to none.
    /// </summary>
    static MobileLayoutEnvironment Env(double width, double height, MobileKeyboardState? keyboard = null) =>
        new(new(width, height), 3, new(47, 0, 34, 0), MobileLayoutDirection.LeftToRight, "default",
            keyboard ?? MobileKeyboardState.None, [], MobileInteractionMetrics.IosBaseline);

    /// <summary>
    /// Each document gets a new random PageId.
    /// </summary>
    static MobileLayoutDocument Document() => new() { PageId = Guid.NewGuid() };

    /// <summary>
    /// The name is the type plus the current control count, so names in one document differ:
    /// FullPage makes Label0, Expander1, TextField2, ToggleSwitch3 and Button4. Without a group,
    /// the control is placed only if a container lists it.
    /// </summary>
    static MobileLayoutControl Add(MobileLayoutDocument doc, MobileLayoutControlType type, List<Guid>? group = null)
    {
        var control = new MobileLayoutControl
        {
            Id = Guid.NewGuid(), Name = $"{type}{doc.Controls.Count}", Type = type, Sizing = MobileControlSizing.ForType(type),
        };
        doc.Controls.Add(control.Id, control);
        group?.Add(control.Id);
        return control;
    }

    /// <summary>
    /// Returns the footer button's id, not the row's id, since the tests look for the button among
    /// the footer rows.
    /// </summary>
    static Guid AddFooter(MobileLayoutDocument doc)
    {
        var row = new MobileLayoutRow { Id = Guid.NewGuid(), Name = "Footer" };
        row.ChildIds.Add(Add(doc, MobileLayoutControlType.Button).Id);
        doc.Rows.Add(row.Id, row);
        doc.FooterRowId = row.Id;
        return row.ChildIds[0];
    }

    // A label and an expander in the primary group, a Section in the secondary group, a footer row.
    static MobileLayoutDocument FullPage()
    {
        // Controls are added in page order, so LeafControlIdsInOrder and the projection's leaf
        // order can be compared directly.
        var doc = Document();
        Add(doc, MobileLayoutControlType.Label, doc.PrimaryControlIds);
        var expander = Add(doc, MobileLayoutControlType.Expander, doc.PrimaryControlIds);
        expander.ExpanderChildIds.Add(Add(doc, MobileLayoutControlType.TextField).Id);
        var section = new MobileLayoutColumn { Id = Guid.NewGuid(), Name = "Details", Section = new("Head", "Foot") };
        section.ChildIds.Add(Add(doc, MobileLayoutControlType.ToggleSwitch).Id);
        doc.Columns.Add(section.Id, section);
        doc.SecondaryControlIds.Add(section.Id);
        AddFooter(doc);
        return doc;
    }

    /// <summary>
    /// Wraps the page in a one-page manifest whose navigation root holds a single content node
    /// pointing at it. The version passed in decides which features the serializer accepts.
    /// </summary>
    static MobileCompilationManifest Manifest(MobileLayoutDocument doc, int version,
        MobileToolbarPlacement placement = MobileToolbarPlacement.Top)
    {
        var layout = doc.CreateRuntimeProjection();
        // Gives one binding per leaf control, in projection order, with the control's name and
        // type taken from the document.
        var controls = layout.LeafControlIds()
            .Select(id => new MobileControlBinding(id, doc.Controls[id].Name, doc.Controls[id].Type.ToString())).ToArray();
        var page = new MobilePageCompilationEntry(doc.PageId, "MainPage", layout, controls, "Main", ToolbarPlacement: placement);
        var content = new MobileNavigationProjection(Guid.NewGuid(), MobileNavigationNodeKind.Content, "Main", "",
            doc.PageId, "CreateMainPage", null, []);
        var root = new MobileNavigationProjection(Guid.NewGuid(), MobileNavigationNodeKind.Navigation, "App",
            "symbol:ChevronLeft", null, null, null, [content]);
        return new(version, "AppModule", root, [page], [], []);
    }

    /// <summary>
    /// Gives every control the same intrinsic entry, so differences between planned widths come
    /// only from the environment and each control's sizing.
    /// </summary>
    static Dictionary<Guid, MobileControlIntrinsic> Intrinsic(MobileLayoutDocument doc) =>
        doc.Controls.Keys.ToDictionary(id => id, _ => new MobileControlIntrinsic(100, true, true));

    // Every planned row and row cell measured at its assigned width.
    static Dictionary<Guid, MobileControlHeight> Heights(IEnumerable<MobilePlannedRow> rows, double height)
    {
        // Arrange checks each measurement's width against the planned width, so rows, row cells
        // and section children are all keyed with exactly the width they were planned at, and all
        // get the same height.
        var heights = new Dictionary<Guid, MobileControlHeight>();
        foreach (var row in rows)
        {
            heights[row.ControlId] = new(row.WidthFrame.Width, height);
            // Cells and Section may be null; ?? [] makes those loops run zero times.
            foreach (var cell in row.Cells ?? []) heights[cell.ControlId] = new(cell.Width, height);
            foreach (var child in row.Section?.Children ?? []) heights[child.ControlId] = new(child.Width, height);
        }
        return heights;
    }

    [Fact]
    public void ManifestRoundTripsAndRefusesUnsupportedVersion()
    {
        var doc = FullPage();
        var bytes = MobileManifestJson.Serialize(Manifest(doc, 10));
        var read = MobileManifestJson.Deserialize(bytes);
        var layout = read.Pages[0].Layout;
        // After the round trip the FullPage layout is at version 6 and keeps its footer row.
        Assert.Equal((6, doc.FooterRowId), (layout.Version, layout.FooterRowId));
        Assert.Equal(new MobileSectionText("Head", "Foot"), Assert.Single(layout.Columns).Section);
        Assert.Single(layout.Expanders);
        // Serializing what was read gives the same bytes, so the round trip neither loses nor
        // reorders anything.
        Assert.Equal(bytes, MobileManifestJson.Serialize(read));
        // The replace relies on Version being the first property written; version 4 must then be
        // refused on reading.
        var old = Encoding.UTF8.GetString(bytes).Replace("{\"Version\":10", "{\"Version\":4");
        Assert.Throws<InvalidDataException>(() => MobileManifestJson.Deserialize(Encoding.UTF8.GetBytes(old)));
    }

    [Fact]
    public void DocumentValidatesAndProjects()
    {
        var doc = FullPage();
        Assert.Empty(doc.Validate());
        var projection = doc.CreateRuntimeProjection();
        Assert.Equal(MobileLayoutDocument.SectionRuntimeVersion, projection.Version);
        // The projection keeps the document's leaf order.
        Assert.Equal(doc.LeafControlIdsInOrder(), projection.LeafControlIds());
        var section = doc.Columns.Values.Single();
        // ContainerOf returns the Section column for its child.
        Assert.Same(section, doc.ContainerOf(section.ChildIds[0]));

        // Renaming Label0 to "footer" must give exactly one error naming 'Footer', and projection
        // must then refuse the document.
        doc.Controls.Values.First().Name = "footer";
        Assert.Contains("named 'Footer'", Assert.Single(doc.Validate()).Message);
        Assert.Throws<MobileLayoutFormatException>(doc.CreateRuntimeProjection);
    }

    [Fact]
    public void StackPlacesRowsInOrderAndRevealsFocus()
    {
        var doc = Document();
        for (var i = 0; i < 5; i++) Add(doc, MobileLayoutControlType.Button, doc.PrimaryControlIds);
        var section = new MobileLayoutColumn { Id = Guid.NewGuid(), Name = "Details", Section = new("Head", "Foot") };
        var focused = Add(doc, MobileLayoutControlType.Button).Id;
        section.ChildIds.Add(focused);
        doc.Columns.Add(section.Id, section);
        doc.PrimaryControlIds.Add(section.Id);
        // The 1 passed here must also be passed to Arrange; the stale-height test shows a mismatch
        // is refused.
        var plan = MobileStackLayout.Plan(doc.CreateRuntimeProjection(), Phone, 1, Intrinsic(doc));
        var result = MobileStackLayout.Arrange(plan, doc.Spacing, 1, Heights(plan.Rows, 200));
        // Seven rows: the five buttons, the section's own row and then its child.
        Assert.Equal([.. doc.PrimaryControlIds, focused], result.Rows.Select(row => row.ControlId));
        // With 200-point heights the buttons step by 212 (200 plus 12 between rows); the section
        // row starts at 1060 and its child 6 points lower, at 1066.
        Assert.Equal([0, 212, 424, 636, 848, 1060, 1066], result.Rows.Select(row => row.ContentBounds.Y));
        // The focused button (1066-1266) with 8 points either side ends at the bottom of the
        // 731-point viewport.
        var reveal = MobileStackLayout.RevealFocus(result, focused);
        Assert.Equal(1066 + 200 + 8 - 731, reveal.ScrollOffset);
    }

    [Fact]
    public void ArrangementStacksOrPlacesColumnsAboveAPinnedFooter()
    {
        var doc = Document();
        Add(doc, MobileLayoutControlType.Label, doc.PrimaryControlIds);
        var secondary = Add(doc, MobileLayoutControlType.Label, doc.SecondaryControlIds).Id;
        var submit = AddFooter(doc);
        var projection = doc.CreateRuntimeProjection();
        // At 390 wide the page is Compact and the secondary label stacks 66 below the top (a
        // 50-point row plus 16); at 1024 it is Columns and the secondary column starts at the top.
        foreach (var (width, arrangement, secondaryY) in new[] { (390.0, MobileLayoutArrangement.Compact, 66.0), (1024.0, MobileLayoutArrangement.Columns, 0.0) })
        {
            // Planned from an empty continuity state under the key "page".
            var plan = MobileArrangementLayout.Plan(projection, Env(width, 768), 1, Intrinsic(doc), MobileLayoutContinuityState.Empty, "page");
            var result = MobileArrangementLayout.Arrange(plan, doc.Spacing, 1, Heights(plan.Rows, 50));
            Assert.Equal(arrangement, result.Arrangement);
            Assert.Equal(secondaryY, result.Rows.Single(row => row.ControlId == secondary).ContentBounds.Y);
            // In both arrangements the footer's bottom sits on the padded area's bottom.
            Assert.Equal(result.Geometry.Padded.Bottom, result.Footer!.Bounds.Bottom);
            Assert.Contains(result.Footer.Rows, row => row.ControlId == submit && row.IsRowCell);
            if (arrangement == MobileLayoutArrangement.Columns)
                Assert.True(result.Primary.Bounds.Right < result.Secondary.Bounds.X);
        }
    }

    [Fact]
    public void GeometryGivesSafeAndPaddedAreasAroundInsetsAndKeyboard()
    {
        Assert.Empty(Phone.Validate());
        // The keyboard covers y 544 to 844 of the 844-point viewport.
        var keyboard = new MobileKeyboardState(MobileKeyboardClassification.Docked, [new(0, 544, 390, 300)]);
        var docked = MobileContentGeometry.Resolve(Env(390, 844, keyboard), new());
        // A docked keyboard cuts the safe area off at its top: from 47 down to 544, a height of
        // 497.
        Assert.Equal(new MobileLayoutRect(0, 47, 390, 497), docked.Safe);
        // The padded area is the safe area inset by 16 on each side: 63 = 47 + 16 and 465 = 497 −
        // 32.
        Assert.Equal(new MobileLayoutRect(16, 63, 358, 465), docked.Padded);
        var local = MobileContentGeometry.Resolve(Env(390, 844, keyboard with { Classification = MobileKeyboardClassification.Local }), new());
        // A local keyboard leaves the safe height at 763, and its rectangle is clipped to the safe
        // bottom: 844 − 34 − 544 = 266.
        Assert.Equal(763, local.Safe.Height);
        Assert.Equal(new MobileLayoutRect(0, 544, 390, 266), Assert.Single(local.LocalKeyboard));

        // A NaN width must fail validation with a viewport-width message, and Resolve must throw
        // on it.
        var broken = Env(double.NaN, 844);
        Assert.Contains(broken.Validate(), error => error.Message.Contains("viewport width"));
        Assert.Throws<MobileLayoutFormatException>(() => MobileContentGeometry.Resolve(broken, new()));
    }

    [Fact]
    public void DesignerPropertiesCanonicaliseAndSymbolsResolve()
    {
        var button = MobileInitialProperties.ForType(MobileLayoutControlType.Button);
        // Colours canonicalise to uppercase hex; symbol names are trimmed.
        Assert.Equal("#FF8000", button.Single(property => property.Name == "TextColour").Canonicalise("#ff8000"));
        Assert.Equal("ChevronLeft", button.Single(property => property.Name == "Symbol").Canonicalise(" ChevronLeft "));
        var control = new MobileLayoutControl { Id = Guid.NewGuid(), Name = "Ok", Type = MobileLayoutControlType.Button };
        control.InitialProperties["Enabled"] = "maybe";
        // The text "maybe" is not accepted for Enabled and gives exactly one error.
        Assert.Contains("enabled", Assert.Single(MobileInitialProperties.Validate(control)).Message);

        // Symbols are looked up with the "symbol:" prefix; unknown names and "None" are not found.
        Assert.True(MobileNavigationIcons.TryGetSymbol("symbol:ChevronLeft", out var symbol));
        Assert.Equal("ChevronLeft", symbol.Name);
        Assert.False(MobileNavigationIcons.TryGetSymbol("symbol:Nothing", out _));
        Assert.False(MobileNavigationIcons.TryGetSymbol("symbol:None", out _));
    }

    [Fact]
    public void PreviewScenarioAndCommandsRoundTrip()
    {
        var scenario = new MobilePreviewScenario(Phone, true, "Demo", "iPhone", "iphone-15", [new("iphone-15", "iPhone 15")]);
        var read = MobilePreviewScenario.Deserialize(scenario.Serialize());
        // The round trip keeps the viewport, the insets, the preset id and the device list.
        Assert.Equal((Phone.Viewport, Phone.SafeInsets, "iphone-15"), (read.Environment.Viewport, read.Environment.SafeInsets, read.DevicePresetId));
        Assert.Equal(scenario.Devices, read.Devices);
        // A 70,000-character input, a negative width and a preset id missing from the device list
        // are each refused.
        Assert.Throws<InvalidDataException>(() => MobilePreviewScenario.Deserialize(new string(' ', 70_000)));
        Assert.Throws<InvalidDataException>(() => MobilePreviewScenario.Deserialize(scenario.Serialize().Replace("\"Width\":390", "\"Width\":-1")));
        Assert.Throws<InvalidDataException>(() => (scenario with { DevicePresetId = "Not Listed" }).Serialize());

        foreach (var command in new[] { MobilePreviewCommand.Rotate, MobilePreviewCommand.ToggleKeyboard,
                     MobilePreviewCommand.ToggleAppearance, MobilePreviewCommand.SelectDevice("pixel-8") })
        {
            // A trailing "\r\n" is accepted, and each command parses back equal to the one
            // serialized.
            Assert.True(MobilePreviewCommandWire.TryParse(MobilePreviewCommandWire.Serialize(command) + "\r\n", out var parsed));
            Assert.Equal(command, parsed);
        }
        // A bare command word is not accepted, and device ids are matched case-sensitively.
        Assert.False(MobilePreviewCommandWire.TryParse("rotate", out _));
        Assert.False(MobilePreviewCommandWire.TryParse(
            MobilePreviewCommandWire.Serialize(MobilePreviewCommand.SelectDevice("pixel-8")).Replace("pixel", "Pixel"), out _));
    }

    [Fact]
    public void ManifestFeaturesNeedTheirVersionAndUnknownMembersAreRefused()
    {
        var plain = Document();
        Add(plain, MobileLayoutControlType.Label, plain.PrimaryControlIds);
        // A version 5 manifest carries no placement, so it reads back with the default one.
        MobileManifestJson.Deserialize(MobileManifestJson.Serialize(Manifest(plain, 5)));
        // A Bottom toolbar placement is refused at version 6 and accepted at version 7; the
        // FullPage features are refused at version 9.
        Assert.Throws<InvalidDataException>(() => MobileManifestJson.Serialize(Manifest(plain, 6, MobileToolbarPlacement.Bottom)));
        MobileManifestJson.Serialize(Manifest(plain, 7, MobileToolbarPlacement.Bottom));
        Assert.Throws<InvalidDataException>(() => MobileManifestJson.Serialize(Manifest(FullPage(), 9)));
        var json = Encoding.UTF8.GetString(MobileManifestJson.Serialize(Manifest(plain, 10)));
        // An unknown member is refused with a JsonException even at the current version.
        Assert.Throws<JsonException>(() => MobileManifestJson.Deserialize(Encoding.UTF8.GetBytes(json.Replace("{\"Version\":10", "{\"Extra\":1,\"Version\":10"))));
    }

    [Fact]
    public void TimersStayOutOfTheLayoutAndControlSizingIsChecked()
    {
        var doc = Document();
        var label = Add(doc, MobileLayoutControlType.Label, doc.PrimaryControlIds);
        var timer = Add(doc, MobileLayoutControlType.Timer);
        // A timer that no group lists is valid and stays out of the projection's sizing.
        Assert.Empty(doc.Validate());
        Assert.DoesNotContain(timer.Id, doc.CreateRuntimeProjection().Sizing.Keys);

        doc.PrimaryControlIds.Add(timer.Id);
        label.Sizing = label.Sizing with { WidthMode = MobileWidthMode.Preferred, MinimumWidth = 300, MaximumWidth = 200 };
        // Placing the timer and giving the label a 300 minimum over a 200 maximum gives these
        // three errors, in this order.
        Assert.Collection(doc.Validate().Select(error => error.Message),
            message => Assert.Contains("cannot be placed", message),
            message => Assert.Contains("maximum width 200 is below its minimum width 300", message),
            message => Assert.Contains("no preferred width", message));
    }

    [Fact]
    public void ArrangeRefusesStaleOrMismeasuredHeights()
    {
        var doc = Document();
        Add(doc, MobileLayoutControlType.Button, doc.PrimaryControlIds);
        var projection = doc.CreateRuntimeProjection();
        var plan = MobileStackLayout.Plan(projection, Phone, 2, Intrinsic(doc));
        var heights = Heights(plan.Rows, 50);
        // The plan was made with 2, so arranging with 1 is refused even though the heights are
        // right.
        Assert.Throws<MobileLayoutFormatException>(() => MobileStackLayout.Arrange(plan, doc.Spacing, 1, heights));
        // Every measurement is 1 point wider than planned, which gives a single
        // invalid-measurement error.
        var wrong = plan.Rows.ToDictionary(row => row.ControlId, row => new MobileControlHeight(row.WidthFrame.Width + 1, 50));
        var error = Assert.Throws<MobileLayoutFormatException>(() => MobileStackLayout.Arrange(plan, doc.Spacing, 2, wrong));
        Assert.Equal("mob.layout.invalid-measurement", Assert.Single(error.Errors).Code);
        var adaptive = MobileArrangementLayout.Plan(projection, Phone, 2, Intrinsic(doc), MobileLayoutContinuityState.Empty, "page");
        // The adaptive plan is refused when arranged with a different row spacing and with heights
        // measured for the stack plan.
        Assert.Throws<MobileLayoutFormatException>(() =>
            MobileArrangementLayout.Arrange(adaptive, new MobileLayoutSpacing { RowSpacing = 4 }, 2, heights));
    }

    [Fact]
    public void ToolbarActionsNeedDistinctNamesAndKnownSymbols()
    {
        // A valid list gives null; names differing only in case are not distinct, and an unknown
        // symbol is refused.
        Assert.Null(MobileToolbarAction.Validate([new("Back", "Back", "ChevronLeft")]));
        Assert.Contains("distinct", MobileToolbarAction.Validate([new("Back", "Back", "ChevronLeft"), new("back", "Again", "ChevronLeft")]));
        Assert.Contains("system symbol", MobileToolbarAction.Validate([new("Back", "Back", "Missing")]));
    }
}
