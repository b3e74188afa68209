/*
 * Headless Avalonia tests that check stock controls come out with Cupertino templates and
 * resources once they are live in a window. Show puts the given controls in a stack panel inside a
 * shown window so their templates are applied before a test inspects the visual tree. Parts then
 * lists the named template parts that belong directly to one control. The tests cover the text box
 * classes, the colour picker swatch, the colour view palette, the theme resources in both variants
 * and the prompt styling of a masked text box.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.VisualTree;
using Cupertino.Controls;
using Xunit;

namespace Cupertino.Tests;

public class ThemeTests
{
    /// <summary>
    /// Showing the window attaches and lays out the controls, which is when their templates are
    /// applied and the visual descendants the tests search come into being.
    /// </summary>
    private static Window Show(params Control[] controls)
    {
        var panel = new StackPanel();
        panel.Children.AddRange(controls);
        var window = new Window { Content = panel };
        window.Show();
        return window;
    }

    /// <summary>
    /// Keeps only named descendants whose TemplatedParent is this control, so parts from nested
    /// templates are left out; the plain text box, for example, yields FlatBg but no SearchGlyph.
    /// </summary>
    private static string[] Parts(Control control) =>
        control.GetVisualDescendants().OfType<Control>().Where(c => c.TemplatedParent == control && c.Name != null).Select(c => c.Name!).ToArray();

    [AvaloniaFact]
    public void App_with_the_theme_gets_cupertino_text_boxes_colour_swatch_and_resources()
    {
        var plain = new TextBox { Classes = { "plain" } };
        var search = new TextBox { Classes = { "search" }, PlaceholderText = "Search" };
        var glass = new TextBox { Classes = { "glass" } };
        var picker = new ColorPicker();
        var window = Show(plain, search, glass, picker);

        Assert.Contains("FlatBg", Parts(plain));
        Assert.DoesNotContain("SearchGlyph", Parts(plain));
        // The search class is expected to raise the minimum height to exactly 47.
        Assert.Equal(47, search.MinHeight);
        // Superset passes when every expected name is among the search box's parts; further parts
        // are allowed.
        Assert.Superset(new[] { "GlassBg", "FlatBg", "SearchGlyph", "SearchCaret", "ClearButton", "PART_TextPresenter" }.ToHashSet(), Parts(search).ToHashSet());
        Assert.True(search.GetVisualDescendants().OfType<Avalonia.Controls.Shapes.Path>().Single(p => p.Name == "SearchGlyph").IsVisible);
        Assert.True(glass.GetVisualDescendants().OfType<GlassSurface>().Single().IsVisible);
        var swatch = picker.GetVisualDescendants().OfType<Button>().Single(b => b.Name == "PART_SwatchButton");
        // The swatch's flyout must be a Flyout (the cast fails the test otherwise) whose content
        // is a ColorView.
        Assert.IsType<ColorView>(((Flyout)swatch.Flyout!).Content);

        // Each key must resolve under both the Light and the Dark variant; the failure message
        // names the key and variant that did not.
        string[] keys = ["CupertinoLabelBrush", "CupertinoGroupedBackgroundBrush", "CupertinoTabAccentBrush", "CupertinoSegmentTrackBrush",
            "CupertinoTabBarTint", "CupertinoTertiaryLabelBrush", "CupertinoCardBrush", "CupertinoFontSize17", "CupertinoChevronRightGeometry"];
        foreach (var variant in new[] { ThemeVariant.Light, ThemeVariant.Dark })
            foreach (var key in keys)
                Assert.True(window.TryFindResource(key, variant, out _), $"{key} ({variant})");
        // The label brush resolves to black in Light and white in Dark, so the variants really
        // supply different values.
        window.TryFindResource("CupertinoLabelBrush", ThemeVariant.Light, out var light);
        window.TryFindResource("CupertinoLabelBrush", ThemeVariant.Dark, out var dark);
        Assert.Equal(Colors.Black, ((ISolidColorBrush)light!).Color);
        Assert.Equal(Colors.White, ((ISolidColorBrush)dark!).Color);
    }

    [AvaloniaFact]
    public void Colour_view_palette_picks_a_colour_and_a_cleared_selection_keeps_it()
    {
        // Selecting index 1 sets the view's Color to Green; clearing the selection afterwards must
        // leave Green in place rather than reset it.
        var view = new ColorView { PaletteColors = [Colors.Red, Colors.Green] };
        Show(view);
        var palette = view.GetVisualDescendants().OfType<ListBox>().First();
        // The palette list lays its swatches out in a WrapPanel.
        Assert.IsType<WrapPanel>(palette.ItemsPanelRoot);
        palette.SelectedIndex = 1;
        Assert.Equal(Colors.Green, view.Color);
        palette.SelectedItem = null;
        Assert.Equal(Colors.Green, view.Color);
    }

    [AvaloniaFact]
    public void Masked_text_box_shows_its_bare_prompt_as_a_placeholder()
    {
        // With mask 00-00 and no text the box carries the cupertino-prompt class and a non-black
        // foreground; filling the mask as 12-34 removes the class and turns the foreground black.
        var box = new MaskedTextBox { Mask = "00-00" };
        Show(box);
        Assert.Contains("cupertino-prompt", box.Classes);
        Assert.NotEqual(Colors.Black, ((ISolidColorBrush)box.Foreground!).Color);
        box.Text = "12-34";
        Assert.DoesNotContain("cupertino-prompt", box.Classes);
        Assert.Equal(Colors.Black, ((ISolidColorBrush)box.Foreground!).Color);
    }
}
