/*
 * Sets up a mobile styling profile on an Avalonia application or on a given style and resource
 * pair. The profile holds light and dark brushes, shared spacing and touch-size values, and four
 * styles that give buttons, text boxes, toggle switches and sliders a minimum height. The
 * application overload passes its Styles and Resources to the two-argument form, which does all
 * the work.
 */
namespace Telsaren.StdLib.Mobile;

public static class MobileFluentProfile
{
    public const string ThemePackage = "Avalonia.Themes.Fluent 12.1.2";
    /// <summary>
    /// Both the touch-target resource and all four minimum-height setters below read this value, so
    /// changing it changes both together.
    /// </summary>
    public const double IosTouchTarget = 44.0;

    public static void Install(Avalonia.Application app)
    {
        Install(app.Styles, app.Resources);
    }

    public static void Install(Avalonia.Styling.Styles styles, Avalonia.Controls.IResourceDictionary resources)
    {
        // Assigning by variant replaces any dictionary already stored for Light. Keep the three
        // keys matched with the Dark dictionary so each theme supplies every brush.
        resources.ThemeDictionaries[Avalonia.Styling.ThemeVariant.Light] = new Avalonia.Controls.ResourceDictionary
        {
            ["MobilePreviewBackgroundBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(242, 242, 247)),
            ["MobilePreviewObstructionBorderBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(128, 128, 128)),
            ["MobilePreviewStatusForegroundBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(32, 33, 36))
        };
        resources.ThemeDictionaries[Avalonia.Styling.ThemeVariant.Dark] = new Avalonia.Controls.ResourceDictionary
        {
            ["MobilePreviewBackgroundBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(0, 0, 0)),
            ["MobilePreviewObstructionBorderBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(160, 160, 160)),
            ["MobilePreviewStatusForegroundBrush"] = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(245, 245, 247))
        };
        // These values sit outside the theme dictionaries, so they stay the same in light and
        // dark. The indexer overwrites any earlier value under the same key.
        resources["TelsarenMobileTouchTarget"] = IosTouchTarget;
        resources["TelsarenMobileBodySpacing"] = 12.0;
        resources["TelsarenMobilePagePadding"] = 16.0;
        
        // OfType matches controls whose type is exactly Button, so subclasses get no minimum
        // height from this style. Each Add appends, so a second Install adds these four styles a
        // second time.
        styles.Add(
            new Avalonia.Styling.Style(
                (x => Avalonia.Styling.Selectors.OfType<Avalonia.Controls.Button>(x))) 
            { 
                Setters = 
                {
                    new Avalonia.Styling.Setter(Avalonia.Layout.Layoutable.MinHeightProperty, IosTouchTarget) 
                }
            }
        );

        styles.Add(
            new Avalonia.Styling.Style(
                (x => Avalonia.Styling.Selectors.OfType<Avalonia.Controls.TextBox>(x))) 
            { 
                Setters = 
                {
                    new Avalonia.Styling.Setter(Avalonia.Layout.Layoutable.MinHeightProperty, IosTouchTarget) 
                }
            }
        );

        styles.Add(
            new Avalonia.Styling.Style(
                (x => Avalonia.Styling.Selectors.OfType<Avalonia.Controls.ToggleSwitch>(x))) 
            { 
                Setters = 
                {
                    new Avalonia.Styling.Setter(Avalonia.Layout.Layoutable.MinHeightProperty, IosTouchTarget) 
                }
            }
        );

        styles.Add(
            new Avalonia.Styling.Style(
                (x => Avalonia.Styling.Selectors.OfType<Avalonia.Controls.Slider>(x))) 
            { 
                Setters = 
                {
                    new Avalonia.Styling.Setter(Avalonia.Layout.Layoutable.MinHeightProperty, IosTouchTarget) 
                }
            }
        );
    }
}
