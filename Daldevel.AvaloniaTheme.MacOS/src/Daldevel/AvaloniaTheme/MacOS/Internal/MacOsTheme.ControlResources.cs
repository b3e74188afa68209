/*
 * Supplies theme values as factory methods that each take the XAML loader's service provider and
 * return an object, either a resource looked up by key or a new SolidColorBrush built from a color
 * resource. There are three routes: a plain static lookup that returns whatever is stored under
 * the key, a new brush whose color is resolved once, and a new brush whose color is bound so it
 * follows later resource changes. A few factories then lower the brush's Opacity or skip lookup
 * and use a fixed ARGB color. Every lookup depends on the provider reaching a resource scope that
 * holds the key.
 */
using System;
using Avalonia;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;

namespace Daldevel.AvaloniaTheme.MacOS.Internal;

internal partial class MacOsTheme : Styles
{
    private static partial class XamlResourceBuilders
    {
        /// <summary>
        /// Resolves a key the way a StaticResource markup extension would in XAML, so the result is
        /// fixed at the time the factory runs and later changes to the resource are not seen.
        /// </summary>
        private static object StaticResource(IServiceProvider serviceProvider, string key)
        {
            // ProvideValue needs the loader's service provider to find the enclosing resource
            // dictionaries, so a provider without that context cannot resolve the key.
            return new StaticResourceExtension(key).ProvideValue(serviceProvider);
        }

        /// <summary>
        /// Takes the untyped result of a static lookup and stores it as the brush's color.
        /// </summary>
        private static void SetColor(SolidColorBrush brush, object value)
        {
            // A resolved Color is assigned directly through the typed property.
            if (value is Color color)
            {
                brush.Color = color;
            }
            else
            {
                // Any other resolved value goes through the untyped SetValue, so the Avalonia
                // property system decides whether to convert or reject it, rather than a cast
                // failing here.
                brush.SetValue(SolidColorBrush.ColorProperty, value);
            }
        }

        /// <summary>
        /// Builds a new brush on each call and fills its color from a one-time static lookup of a
        /// color key, so the brush will not follow a later theme or accent change.
        /// </summary>
        private static SolidColorBrush StaticColorBrush(IServiceProvider serviceProvider, string colorKey)
        {
            // Starts with a default brush; its color is only meaningful after SetColor runs on the
            // next line.
            var brush = new SolidColorBrush();
            SetColor(brush, StaticResource(serviceProvider, colorKey));
            return brush;
        }

        /// <summary>
        /// Builds a new brush whose color stays linked to a color resource, so it repaints when
        /// that resource changes, for example when the accent color or theme variant switches.
        /// </summary>
        private static SolidColorBrush DynamicColorBrush(IServiceProvider serviceProvider, string colorKey)
        {
            var brush = new SolidColorBrush();
            // For a dynamic resource, ProvideValue returns a binding, not the color itself, which
            // is why it is passed to Bind below instead of being assigned.
            var binding = new DynamicResourceExtension(colorKey).ProvideValue(serviceProvider);
            // Binding ColorProperty keeps the brush subscribed to the resource key; setting Color
            // afterwards would override the bound value.
            brush.Bind(SolidColorBrush.ColorProperty, binding);
            return brush;
        }

        /// <summary>
        /// Produces a faint version of the base high color by keeping the resolved color and
        /// scaling the whole brush with Opacity.
        /// </summary>
        public static object BaseHighColorBrushOpacity10(IServiceProvider serviceProvider)
        {
            var brush = StaticColorBrush(serviceProvider, "SystemBaseHighColor");
            // Opacity multiplies with the color's own alpha, so a fully opaque color at 255
            // renders at about 255 × 0.1 ≈ 25.5, roughly a tenth as strong. Because the color
            // comes from a static lookup, the result does not track later theme changes.
            brush.Opacity = 0.1;
            return brush;
        }

        /// <summary>
        /// Each lookup-only factory from here on returns the value stored under a system brush key
        /// unchanged and builds no new brush.
        /// </summary>
        public static object ControlBackgroundBaseMediumLowResource(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlBackgroundBaseMediumLowBrush");

        public static object ControlBackgroundBaseLowResource(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlBackgroundBaseLowBrush");

        public static object ControlHighlightAccentResource(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightAccentBrush");

        public static object AccentColorDark1Brush(IServiceProvider serviceProvider)
            => DynamicColorBrush(serviceProvider, "SystemAccentColorDark1");

        public static object ControlHighlightBaseMediumLowResource(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightBaseMediumLowBrush");

        /// <summary>
        /// This and the other factories named with Second, Third and later suffixes resolve the
        /// same key as the factory without a suffix and differ only in name.
        /// </summary>
        public static object ControlBackgroundBaseLowResourceSecond(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlBackgroundBaseLowBrush");

        public static object ControlBackgroundBaseLowResourceThird(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlBackgroundBaseLowBrush");

        public static object ControlBackgroundBaseLowResourceFourth(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlBackgroundBaseLowBrush");

        public static object ControlBackgroundBaseMediumLowResourceSecond(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlBackgroundBaseMediumLowBrush");

        public static object ControlBackgroundBaseLowResourceFifth(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlBackgroundBaseLowBrush");

        public static object ControlForegroundBaseHighResource(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");

        public static object ControlHighlightBaseHighResource(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightBaseHighBrush");

        public static object ControlHighlightBaseHighResourceSecond(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightBaseHighBrush");

        public static object ControlDisabledBaseMediumLowResource(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");

        public static object ControlHighlightAltChromeWhiteResource(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightAltChromeWhiteBrush");

        public static object ControlHighlightAltChromeWhiteResourceSecond(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightAltChromeWhiteBrush");

        public static object ControlHighlightAltChromeWhiteResourceThird(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightAltChromeWhiteBrush");

        public static object ControlDisabledBaseMediumLowResourceSecond(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");

        public static object ControlForegroundBaseHighResourceSecond(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");

        public static object ControlHighlightBaseHighResourceThird(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightBaseHighBrush");

        public static object ControlHighlightBaseHighResourceFourth(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightBaseHighBrush");

        public static object ControlDisabledBaseMediumLowResourceThird(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");

        public static object ControlForegroundTransparentResource(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlForegroundTransparentBrush");

        public static object ControlForegroundTransparentResourceSecond(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlForegroundTransparentBrush");

        public static object ControlHighlightTransparentResource(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightTransparentBrush");

        public static object ControlDisabledTransparentResource(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlDisabledTransparentBrush");

        public static object ControlHighlightAltTransparentResource(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightAltTransparentBrush");

        public static object ControlHighlightAltTransparentResourceSecond(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightAltTransparentBrush");

        public static object ControlTransparentResource(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlTransparentBrush");

        public static object ControlDisabledTransparentResourceSecond(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlDisabledTransparentBrush");

        public static object ControlForegroundTransparentResourceThird(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlForegroundTransparentBrush");

        public static object ControlHighlightBaseMediumLowResourceSecond(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightBaseMediumLowBrush");

        public static object ControlHighlightTransparentResourceSecond(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightTransparentBrush");

        public static object ControlDisabledTransparentResourceThird(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlDisabledTransparentBrush");

        /// <summary>
        /// Color.FromUInt32 reads the value as ARGB, so the top byte 0x00 is alpha zero and this
        /// brush is white with full transparency. A new brush is made on every call and no resource
        /// is looked up.
        /// </summary>
        public static object WhiteBrush(IServiceProvider serviceProvider)
            => new SolidColorBrush { Color = Color.FromUInt32(0x00FFFFFFu) };

        public static object ControlForegroundBaseMediumResource(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlForegroundBaseMediumBrush");

        /// <summary>
        /// Returns the resolved color value itself, not a brush, so it suits only properties that
        /// take a Color.
        /// </summary>
        public static object BaseHighColorResource(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemBaseHighColor");

        /// <summary>
        /// Wraps the HyperlinkVisitedColor resource in a new brush, fixed at load time.
        /// </summary>
        public static object HyperlinkVisitedBrush(IServiceProvider serviceProvider)
            => StaticColorBrush(serviceProvider, "HyperlinkVisitedColor");

        /// <summary>
        /// Stays linked to SystemAccentColor, so a change to the accent resource reaches every
        /// brush built here.
        /// </summary>
        public static object AccentColorBrush(IServiceProvider serviceProvider)
            => DynamicColorBrush(serviceProvider, "SystemAccentColor");

        public static object AccentColorBrushSecond(IServiceProvider serviceProvider)
            => DynamicColorBrush(serviceProvider, "SystemAccentColor");

        /// <summary>
        /// Same live binding as the accent brush, but to the lighter SystemAccentColorLight1 key.
        /// </summary>
        public static object AccentColorLight1Brush(IServiceProvider serviceProvider)
            => DynamicColorBrush(serviceProvider, "SystemAccentColorLight1");

        public static object ControlDisabledBaseMediumLowResourceFourth(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");

        public static object HyperlinkVisitedBrushSecond(IServiceProvider serviceProvider)
            => StaticColorBrush(serviceProvider, "HyperlinkVisitedColor");

        public static object HyperlinkVisitedBrushThird(IServiceProvider serviceProvider)
            => StaticColorBrush(serviceProvider, "HyperlinkVisitedColor");

        /// <summary>
        /// Same visited-link color as the brushes above, drawn at 90 percent: with an opaque color,
        /// 255 × 0.9 ≈ 229.5 of 255.
        /// </summary>
        public static object HyperlinkVisitedBrushOpacity90(IServiceProvider serviceProvider)
        {
            var brush = StaticColorBrush(serviceProvider, "HyperlinkVisitedColor");
            brush.Opacity = 0.9;
            return brush;
        }

        public static object ControlTransparentResourceSecond(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlTransparentBrush");

        /// <summary>
        /// The alpha byte 0x0F is 15 of 255, about 6 percent, over full white RGB channels.
        /// </summary>
        public static object TransparentWhiteBrush(IServiceProvider serviceProvider)
            => new SolidColorBrush { Color = Color.FromUInt32(0x0FFFFFFFu) };

        /// <summary>
        /// The alpha byte 0x0A is 10 of 255, about 4 percent, so this white is fainter than the one
        /// above.
        /// </summary>
        public static object TranslucentWhiteBrush(IServiceProvider serviceProvider)
            => new SolidColorBrush { Color = Color.FromUInt32(0x0AFFFFFFu) };

        public static object ControlTransparentResourceThird(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlTransparentBrush");

        public static object ControlTransparentResourceFourth(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlTransparentBrush");

        public static object ControlTransparentResourceFifth(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlTransparentBrush");

        public static object ControlTransparentResourceSixth(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlTransparentBrush");

        public static object ControlTransparentResourceSeventh(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlTransparentBrush");

        public static object ControlForegroundBaseHighResourceThird(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");

        /// <summary>
        /// Every SystemControlHighlightAltBaseHighBrush factory below resolves to the same key,
        /// whatever its suffix.
        /// </summary>
        public static object ControlHighlightAltBaseHighResource(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightAltBaseHighBrush");

        public static object ControlHighlightAltBaseHighResourceSecond(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightAltBaseHighBrush");

        public static object ControlDisabledBaseMediumLowResourceFifth(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");

        public static object ControlHighlightAltBaseHighResourceThird(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightAltBaseHighBrush");

        public static object ControlHighlightAltBaseHighResourceFourth(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightAltBaseHighBrush");

        public static object ControlHighlightAltBaseHighResourceFifth(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightAltBaseHighBrush");

        public static object ControlDisabledBaseMediumLowResourceSixth(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");

        public static object ControlTransparentResourceEighth(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlTransparentBrush");

        /// <summary>
        /// The last two factories look up the list highlight brushes, medium and low, with the same
        /// one-time static lookup as the rest.
        /// </summary>
        public static object ControlHighlightListMediumResource(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightListMediumBrush");

        public static object ControlHighlightListLowResource(IServiceProvider serviceProvider)
            => StaticResource(serviceProvider, "SystemControlHighlightListLowBrush");
    }
}
