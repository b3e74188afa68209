/*
 * Provides a vertical navigation rail for the preview. Its top stack holds optional status items
 * and a back capsule, and its bottom stack holds a tab capsule and, in one layout, a camera dot.
 * Present rebuilds both stacks from a navigation snapshot on every call, wiring buttons to the
 * BackRequested and TabRequested callbacks. The grid's Auto/star/Auto rows push the bottom stack
 * to the rail's lower edge, and colors come from resource bindings so they follow the active
 * theme.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Cupertino.Controls;
using Telsaren.Compiler;

namespace Telsaren.StdLib.Mobile;

internal sealed class MobilePreviewVerticalBar : Grid
{
    private readonly StackPanel _top;
    private readonly StackPanel _bottom;

    internal MobilePreviewVerticalBar()
    {
        _top = new StackPanel { Spacing = 12, HorizontalAlignment = HorizontalAlignment.Center };
        _bottom = new StackPanel { Spacing = 12, HorizontalAlignment = HorizontalAlignment.Center };
        Name = "MobileVerticalNavigationBar";
        // The star middle row absorbs spare height, keeping _top at the top and _bottom at the
        // bottom; _top stays in row 0 by default.
        RowDefinitions = new RowDefinitions("Auto,*,Auto");
        Margin = new Thickness(0, 24, 0, 16);
        Grid.SetRow(_bottom, 2);
        Children.Add(_top);
        Children.Add(_bottom);
        this.Bind(
            Avalonia.Controls.Documents.TextElement.ForegroundProperty,
            this.GetResourceObservable("CupertinoLabelBrush"));
    }

    /// <summary>
    /// Read when a button is clicked rather than when it is built, so a handler assigned after
    /// Present still receives clicks.
    /// </summary>
    public Action? BackRequested { get; set; }
    public Action<int>? TabRequested { get; set; }

    internal void Present(
        MobileNavigationSnapshot snapshot,
        bool outerDisplay,
        bool landscape)
    {
        // Each call discards the previous children, so the rail reflects only the latest snapshot.
        _top.Children.Clear();
        _bottom.Children.Clear();
        // False only for an outer display in landscape. Outer portrait shows camera, time and
        // signal at the top; inner landscape shows time and signal with a 16 top margin; inner
        // portrait shows them with no margin; outer landscape shows no status items and puts the
        // camera at the bottom.
        var phoneLandscape = !outerDisplay || !landscape;
        _top.Margin = new Thickness(0, outerDisplay || !landscape ? 0 : 16, 0, 0);
        if (phoneLandscape)
        {
            if (outerDisplay)
                _top.Children.Add(Camera());
            _top.Children.Add(new TextBlock
            {
                Name = "VerticalStatusTime",
                Text = "9:41",
                FontSize = 12,
                FontWeight = FontWeight.SemiBold,
                HorizontalAlignment = HorizontalAlignment.Center,
            });
            // Skipped when the symbol has no registry definition or no artwork.
            if (Icon("WiFiMedium", 24) is { } wifi)
                _top.Children.Add(wifi);
        }
        // Indexed without a bounds check, so SelectedIndex must be a valid index into Stacks even
        // when the snapshot has no tabs.
        var selected = snapshot.Stacks[snapshot.SelectedIndex];
        // A back button is offered only when the selected stack has a page beneath the current
        // one.
        if (snapshot.HasNavigation && selected.Pages.Count > 1)
        {
            // Falls back to a plain text glyph when the chevron symbol is unavailable.
            var back = Icon("ChevronLeft", 22) ?? new TextBlock { Text = "‹", FontSize = 28 };
            var backButton = Button(back, "Back", () => BackRequested?.Invoke());
            var backCapsule = Surface(backButton);
            backCapsule.Height = 52;
            // The extra 12 separates the capsule from the status items above it; when those items
            // are absent there is nothing to separate.
            backCapsule.Margin = new Thickness(0, phoneLandscape ? 12 : 0, 0, 0);
            _top.Children.Add(backCapsule);
        }
        if (snapshot.HasTabs)
        {
            var items = new StackPanel { Name = "VerticalTabItems", Margin = new Thickness(2, 4) };
            for (var i = 0; i < snapshot.Stacks.Count; i++)
            {
                var stack = snapshot.Stacks[i];
                // Copied per iteration so each click handler keeps its own tab index.
                var target = i;
                // Text-only headers are capped at 44 wide and trimmed with an ellipsis to fit
                // inside the 52-wide capsule.
                Control header = stack.Icon is null
                    ? new TextBlock { Text = stack.Header, FontSize = 10, MaxWidth = 44, TextTrimming = TextTrimming.CharacterEllipsis }
                    : new MobileTabHeader(stack.Header, stack.Icon, false);
                var button = Button(header, stack.Header, () => TabRequested?.Invoke(target));
                // The selected tab uses the accent brush and every other tab uses the label brush.
                button.Bind(
                    TemplatedControl.ForegroundProperty,
                    button.GetResourceObservable(i == snapshot.SelectedIndex
                        ? "CupertinoTabAccentBrush"
                        : "CupertinoLabelBrush"));
                button.Height = 50;
                // Panel overlays its children, so the selection background added first sits behind
                // the button.
                var item = new Panel();
                if (i == snapshot.SelectedIndex)
                {
                    var selectedBackground = new Border
                    {
                        Name = "VerticalTabSelection",
                        CornerRadius = new CornerRadius(24),
                        Margin = new Thickness(1),
                    };
                    selectedBackground.Bind(
                        Border.BackgroundProperty,
                        selectedBackground.GetResourceObservable("CupertinoSegmentTrackBrush"));
                    item.Children.Add(selectedBackground);
                }
                item.Children.Add(button);
                items.Children.Add(item);
            }
            var capsule = Surface(items);
            capsule.Name = "VerticalTabCapsule";
            _bottom.Children.Add(capsule);
        }
        if (outerDisplay && landscape)
            _bottom.Children.Add(Camera());
    }

    /// <summary>
    /// Returns null when the registry has no definition for the name or the catalog has no artwork
    /// for its value.
    /// </summary>
    private static Control? Icon(string name, double size)
        => SystemSymbolRegistry.TryGetDefinition(name, out var definition)
            ? MobileSystemSymbolCatalog.CreateIcon(definition.Value, size)
            : null;

    /// <summary>
    /// A corner radius of half the 36 size makes it a filled black circle.
    /// </summary>
    private static Border Camera() => new()
    {
        Name = "VerticalCamera",
        Width = 36,
        Height = 36,
        CornerRadius = new CornerRadius(18),
        Background = Brushes.Black,
        HorizontalAlignment = HorizontalAlignment.Center,
    };

    /// <summary>
    /// A corner radius of 26 on a 52-wide surface gives fully rounded ends; the tint is bound to a
    /// resource so it follows the theme.
    /// </summary>
    private static GlassSurface Surface(Control child)
    {
        var surface = new GlassSurface
        {
            Width = 52,
            CornerRadius = new CornerRadius(26),
            Child = child,
            BlurRadius = 18,
            GlassThickness = 1,
            Saturation = 1.8,
            RefractionStrength = 8,
            LightIntensity = .25,
            FresnelStrength = .25,
            ShadowOpacity = .1,
            ShadowContactWeight = 0,
            ShadowBlur = 24,
            ShadowOffset = 3,
        };
        surface.Bind(GlassSurface.TintProperty, surface.GetResourceObservable("CupertinoTabBarTint"));
        return surface;
    }

    /// <summary>
    /// The name serves as both the accessible name and the tooltip, and the 44 minimums keep the
    /// hit target from shrinking below that size.
    /// </summary>
    private static Button Button(object content, string name, Action action)
    {
        var button = new Button { Content = content, Width = 48, Height = 48, MinHeight = 44, MinWidth = 44, Padding = new Thickness(0), HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        button.Classes.Add("plain");
        button.Bind(TemplatedControl.ForegroundProperty, button.GetResourceObservable("CupertinoLabelBrush"));
        AutomationProperties.SetName(button, name);
        ToolTip.SetTip(button, name);
        button.Click += (_, _) => action();
        return button;
    }
}
