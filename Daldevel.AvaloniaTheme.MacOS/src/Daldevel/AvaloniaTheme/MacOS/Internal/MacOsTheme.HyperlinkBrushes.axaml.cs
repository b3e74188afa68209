/*
 * Supplies brush and color values for the MacOsTheme styles through factory methods that each take
 * the XAML service provider and return an object. Most factories pass a fixed key to
 * ResolveStatic, which does a one-time StaticResource lookup. The rest create SolidColorBrush
 * instances in one of three ways: filled once from a looked-up Color, bound through
 * DynamicResource so they follow later resource changes, or given a literal ARGB color. The nested
 * class keeps no state of its own. Every call does its own lookup or creates a new brush, so
 * results depend only on the provider passed in and the resources it can reach.
 */
namespace Daldevel.AvaloniaTheme.MacOS.Internal;

using System;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;

/// <summary>
/// Interaction logic for MacOsTheme.axaml
/// </summary>
internal partial class MacOsTheme : Styles
{
    private static partial class XamlResourceBuilders
    {
        /// <summary>
        /// Wraps Avalonia's StaticResourceExtension so a key is looked up as a {StaticResource}
        /// reference would be at this point, with the provider giving the context used to find a
        /// dictionary holding the key. The value comes back untyped, so callers receive whatever
        /// the dictionary stores, whether a brush, a color or anything else.
        /// </summary>
        private static object ResolveStatic(IServiceProvider serviceProvider, string resourceKey)
        {
            // A new extension is built on each call and the lookup happens inside ProvideValue, so
            // nothing is cached between calls here.
            return new StaticResourceExtension { ResourceKey = resourceKey }.ProvideValue(serviceProvider);
        }

        /// <summary>
        /// Produces a brush whose Color is read once from a static resource. Later changes to that
        /// resource do not reach this brush, unlike brushes from CreateDynamicColorBrush.
        /// </summary>
        private static SolidColorBrush CreateStaticColorBrush(IServiceProvider serviceProvider, string resourceKey)
        {
            var brush = new SolidColorBrush();
            // The pattern match covers a key whose value is not a Color, such as a brush. In that
            // case the assignment is skipped and the brush keeps SolidColorBrush's default Color
            // instead of failing on a cast.
            if (ResolveStatic(serviceProvider, resourceKey) is Color color)
            {
                brush.Color = color;
            }

            return brush;
        }

        /// <summary>
        /// Produces a brush whose Color tracks a resource over time.
        /// DynamicResourceExtension.ProvideValue yields a binding rather than a plain value, and
        /// binding it to ColorProperty lets the brush pick up a new color whenever the resource
        /// under the key changes, for example when the theme variant switches.
        /// </summary>
        private static SolidColorBrush CreateDynamicColorBrush(IServiceProvider serviceProvider, string resourceKey)
        {
            var brush = new SolidColorBrush();
            var binding = new DynamicResourceExtension(resourceKey).ProvideValue(serviceProvider);
            // Binding rather than assigning once is what keeps the color in step with the
            // resource; the brush is handed back already bound.
            brush.Bind(SolidColorBrush.ColorProperty, binding);
            return brush;
        }

        /// <summary>
        /// From here on, most factories are one-line static lookups that differ only in their key.
        /// Several resolve the same key under different method names, and each call still performs
        /// its own lookup. All are public only within this private nested class, so they are
        /// reachable only from code inside MacOsTheme.
        /// </summary>
        public static object ResolveHighlightAltChromeWhiteBrush4(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightAltChromeWhiteBrush");
        }

        public static object ResolveDisabledBaseMediumLowBrush4(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
        }

        public static object ResolveForegroundBaseHighBrush4(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlForegroundBaseHighBrush");
        }

        public static object ResolveHighlightBaseHighBrush4(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightBaseHighBrush");
        }

        /// <summary>
        /// Uses the same key as ResolveHighlightBaseHighBrush4, but as a separate entry point that
        /// performs a separate lookup.
        /// </summary>
        public static object ResolveHighlightBaseHighBrushSecond3(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightBaseHighBrush");
        }

        public static object ResolveDisabledBaseMediumLowBrushSecond4(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
        }

        public static object ResolveForegroundTransparentBrush2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlForegroundTransparentBrush");
        }

        public static object ResolveForegroundTransparentBrushSecond2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlForegroundTransparentBrush");
        }

        public static object ResolveHighlightTransparentBrush3(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightTransparentBrush");
        }

        public static object ResolveDisabledTransparentBrush2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlDisabledTransparentBrush");
        }

        public static object ResolveHighlightAltTransparentBrush2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightAltTransparentBrush");
        }

        public static object ResolveHighlightAltTransparentBrushSecond2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightAltTransparentBrush");
        }

        public static object ResolveTransparentBrush4(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlTransparentBrush");
        }

        public static object ResolveDisabledTransparentBrushSecond2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlDisabledTransparentBrush");
        }

        public static object ResolveForegroundTransparentBrushThird2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlForegroundTransparentBrush");
        }

        public static object ResolveHighlightBaseMediumLowBrush3(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightBaseMediumLowBrush");
        }

        public static object ResolveHighlightTransparentBrushSecond(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightTransparentBrush");
        }

        public static object ResolveDisabledTransparentBrushThird2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlDisabledTransparentBrush");
        }

        /// <summary>
        /// Built from a literal rather than a resource, so its color does not change with theme
        /// resources.
        /// </summary>
        public static object CreateWhiteSolidBrush2(IServiceProvider serviceProvider)
        {
            // Color.FromUInt32 reads the value as 0xAARRGGBB. Here alpha is 0x00 and red, green
            // and blue are 0xFF, which gives white at zero opacity and so paints nothing visible.
            return new SolidColorBrush { Color = Color.FromUInt32(0x00FFFFFFu) };
        }

        public static object ResolveForegroundBaseMediumBrush4(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlForegroundBaseMediumBrush");
        }

        /// <summary>
        /// The value under this key is returned exactly as stored, without being wrapped in a
        /// brush. The HyperlinkVisitedColor factories below instead build a brush from their key's
        /// value.
        /// </summary>
        public static object ResolveSystemBaseHighColor(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemBaseHighColor");
        }

        /// <summary>
        /// Three factories build separate static brushes from the same key. Each call returns its
        /// own SolidColorBrush instance, so changing one brush's properties does not affect the
        /// others.
        /// </summary>
        public static object CreateHyperlinkVisitedColorBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticColorBrush(serviceProvider, "HyperlinkVisitedColor");
        }

        /// <summary>
        /// Two factories bind to SystemAccentColor and one to SystemAccentColorDark1. Each call
        /// creates a new brush with its own binding, so each brush follows its key independently.
        /// </summary>
        public static object CreateAccentColorBoundBrush(IServiceProvider serviceProvider)
        {
            return CreateDynamicColorBrush(serviceProvider, "SystemAccentColor");
        }

        public static object CreateAccentColorBoundBrushSecond(IServiceProvider serviceProvider)
        {
            return CreateDynamicColorBrush(serviceProvider, "SystemAccentColor");
        }

        public static object CreateAccentDark1BoundBrush(IServiceProvider serviceProvider)
        {
            return CreateDynamicColorBrush(serviceProvider, "SystemAccentColorDark1");
        }

        public static object ResolveDisabledBaseMediumLowBrushThird4(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
        }

        public static object CreateHyperlinkVisitedColorBrushSecond(IServiceProvider serviceProvider)
        {
            return CreateStaticColorBrush(serviceProvider, "HyperlinkVisitedColor");
        }

        public static object CreateHyperlinkVisitedColorBrushThird(IServiceProvider serviceProvider)
        {
            return CreateStaticColorBrush(serviceProvider, "HyperlinkVisitedColor");
        }

        /// <summary>
        /// Starts from the same static color as the plain HyperlinkVisitedColor brushes, then
        /// lowers the opacity of the whole brush.
        /// </summary>
        public static object CreateHyperlinkVisitedColorBrushWithOpacity(IServiceProvider serviceProvider)
        {
            var brush = CreateStaticColorBrush(serviceProvider, "HyperlinkVisitedColor");
            // Opacity multiplies with the color's own alpha when drawn. A fully opaque color with
            // alpha 255 renders at about 0.9 × 255 ≈ 230, while an already translucent color
            // becomes fainter still.
            brush.Opacity = 0.9;
            return brush;
        }

        public static object ResolveTransparentBrushSecond4(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlTransparentBrush");
        }

        /// <summary>
        /// Like CreateWhiteSolidBrush2, these use literal colors that stay fixed regardless of
        /// theme resources.
        /// </summary>
        public static object CreateFaintBlackBrush(IServiceProvider serviceProvider)
        {
            // The alpha byte 0x09 is 9 of 255, about 3.5% opacity, and red, green and blue are all
            // zero, giving a faint black.
            return new SolidColorBrush { Color = Color.FromUInt32(0x09000000u) };
        }

        public static object CreateFainterBlackBrush(IServiceProvider serviceProvider)
        {
            // The alpha byte 0x06 is 6 of 255, about 2.4% opacity, so this black is slightly
            // fainter than the 0x09 brush above.
            return new SolidColorBrush { Color = Color.FromUInt32(0x06000000u) };
        }

        /// <summary>
        /// Each SystemControlTransparentBrush factory in this file uses the same key. Any of them
        /// returns the same looked-up value as the others, though each remains a distinct method
        /// with its own lookup.
        /// </summary>
        public static object ResolveTransparentBrushThird4(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlTransparentBrush");
        }

        public static object ResolveTransparentBrushFourth4(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlTransparentBrush");
        }

        public static object ResolveTransparentBrushFifth4(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlTransparentBrush");
        }

        public static object ResolveTransparentBrushSixth3(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlTransparentBrush");
        }

        public static object ResolveTransparentBrushSeventh3(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlTransparentBrush");
        }

        /// <summary>
        /// Uses the same key as ResolveForegroundBaseHighBrush4 and
        /// ResolveForegroundBaseHighBrushThird3; each of the three performs its own lookup.
        /// </summary>
        public static object ResolveForegroundBaseHighBrushSecond4(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlForegroundBaseHighBrush");
        }

        public static object ResolveHighlightAltBaseHighBrush2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightAltBaseHighBrush");
        }

        public static object ResolveHighlightAltBaseHighBrushSecond2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightAltBaseHighBrush");
        }

        public static object ResolveDisabledBaseMediumLowBrushFourth4(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
        }

        public static object ResolveHighlightAltBaseHighBrushThird2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightAltBaseHighBrush");
        }

        public static object ResolveHighlightAltBaseHighBrushFourth2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightAltBaseHighBrush");
        }

        public static object ResolveHighlightAltBaseHighBrushFifth2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightAltBaseHighBrush");
        }

        public static object ResolveDisabledBaseMediumLowBrushFifth4(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
        }

        public static object ResolveTransparentBrushEighth3(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlTransparentBrush");
        }

        /// <summary>
        /// List highlight and list accent keys begin here. They go through the same static lookup
        /// as the rest, so their values are fixed at the time of the call.
        /// </summary>
        public static object ResolveHighlightListMediumBrush(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightListMediumBrush");
        }

        public static object ResolveHighlightListLowBrush(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightListLowBrush");
        }

        public static object ResolveTransparentBrushNinth3(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlTransparentBrush");
        }

        public static object ResolveHighlightListAccentLowBrush2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightListAccentLowBrush");
        }

        public static object ResolveHighlightListAccentHighBrush2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightListAccentHighBrush");
        }

        public static object ResolveHighlightListAccentMediumBrush2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightListAccentMediumBrush");
        }

        public static object ResolveTransparentBrushTenth3(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlTransparentBrush");
        }

        public static object ResolveTransparentBrushEleventh3(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlTransparentBrush");
        }

        public static object ResolveTransparentBrushTwelfth3(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlTransparentBrush");
        }

        public static object ResolveTransparentBrushThirteenth3(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlTransparentBrush");
        }

        public static object ResolveTransparentBrushFourteenth(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlTransparentBrush");
        }

        public static object ResolveTransparentBrushFifteenth(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlTransparentBrush");
        }

        public static object ResolveTransparentBrushSixteenth(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlTransparentBrush");
        }

        public static object ResolveTransparentBrushSeventeenth(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlTransparentBrush");
        }

        /// <summary>
        /// Background keys are looked up statically like the others, so a resource change after the
        /// call is not reflected in what these methods returned.
        /// </summary>
        public static object ResolveBackgroundAltMediumLowBrush2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlBackgroundAltMediumLowBrush");
        }

        public static object ResolvePageBackgroundAltMediumBrush2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlPageBackgroundAltMediumBrush");
        }

        public static object ResolveBackgroundListMediumBrush(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlBackgroundListMediumBrush");
        }

        public static object ResolveBackgroundBaseLowBrush2(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlBackgroundBaseLowBrush");
        }

        /// <summary>
        /// Repeats the key used by ResolveHighlightListAccentLowBrush2 above, as a separate method
        /// with its own lookup.
        /// </summary>
        public static object ResolveHighlightListAccentLowBrushSecond(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightListAccentLowBrush");
        }

        public static object ResolveHighlightTransparentBrushThird(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightTransparentBrush");
        }

        public static object ResolveHighlightBaseMediumLowBrushSecond(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightBaseMediumLowBrush");
        }

        public static object ResolveForegroundBaseHighBrushThird3(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlForegroundBaseHighBrush");
        }

        public static object ResolveDisabledBaseMediumLowBrushSixth4(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
        }

        /// <summary>
        /// Keys are fixed strings inside each method rather than parameters, so supporting a
        /// further key means adding another method shaped like this one.
        /// </summary>
        public static object ResolveHighlightAltBaseHighBrushSixth(IServiceProvider serviceProvider)
        {
            return ResolveStatic(serviceProvider, "SystemControlHighlightAltBaseHighBrush");
        }
    }
}
