/*
 * Supplies resources to the theme's markup by looking up named entries at load time through
 * Avalonia's StaticResourceExtension, using the IServiceProvider handed in by the XAML loader.
 * Each public method resolves one fixed key and returns the found object unchanged, or builds a
 * new SolidColorBrush from a color resource. Many methods resolve the same key, so together they
 * form a set of separately named entry points over a smaller set of resources. The class keeps no
 * state: every method is static, and its result depends only on the key and on what the provider's
 * resource scopes hold when it is called.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;

namespace Daldevel.AvaloniaTheme.MacOS.Internal;

internal partial class MacOsTheme : Styles
{
    private partial class XamlResourceBuilders
    {
        /// <summary>
        /// Builds a fresh StaticResourceExtension for the key on every call and asks it for a value
        /// through the given provider, so the lookup searches whichever resource scopes that
        /// provider exposes at that moment. The result is typed as object, and callers get whatever
        /// the key maps to, whether that is a brush, a color or anything else.
        /// </summary>
        private static object Resolve(IServiceProvider serviceProvider, string key)
            => new StaticResourceExtension(key).ProvideValue(serviceProvider);

        /// <summary>
        /// Turns a color resource into a brand-new brush on every call, so two callers never share
        /// a brush instance. For example, ("SystemChromeMediumColor", 0.9) yields a brush with that
        /// color and an Opacity of 0.9.
        /// </summary>
        private static SolidColorBrush CreateBrush(IServiceProvider serviceProvider, string colorKey, double? opacity)
        {
            // Starts from a default brush so that the method still returns a usable object when
            // the lookup does not produce a color.
            var brush = new SolidColorBrush();
            // The pattern match copies the color only when the resolved value really is a Color. A
            // key that holds a brush, or anything else, leaves the brush at its default color.
            if (Resolve(serviceProvider, colorKey) is Color color)
            {
                brush.Color = color;
            }
            // A null opacity leaves the brush's default opacity untouched instead of overwriting
            // it.
            if (opacity.HasValue)
            {
                brush.Opacity = opacity.Value;
            }
            return brush;
        }

        /// <summary>
        /// Each method of this form returns the object stored under its key as is. The letters and
        /// numbers at the end of a method's name only tell apart methods that look up the same key.
        /// </summary>
        public static object ResolveHighlightBaseMediumHighBrush7(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightBaseMediumHighBrush");

        public static object ResolveHighlightBaseMediumBrush5(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightBaseMediumBrush");

        public static object ResolveDisabledBaseLowBrush6(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlDisabledBaseLowBrush");

        public static object ResolveBackgroundAltMediumLowBrush5(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlBackgroundAltMediumLowBrush");

        public static object ResolvePageBackgroundAltMediumBrush4(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlPageBackgroundAltMediumBrush");

        public static object ResolveBackgroundBaseLowBrush6(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlBackgroundBaseLowBrush");

        /// <summary>
        /// Resolves the same key as ResolveBackgroundBaseLowBrush6, so both return whatever that
        /// single resource holds.
        /// </summary>
        public static object ResolveBackgroundBaseLowBrushSecond2(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlBackgroundBaseLowBrush");

        /// <summary>
        /// SystemControlForegroundBaseHighBrush is also resolved by the Second5, Third4 and Fourth3
        /// variants below. If the resource changes, all four change with it.
        /// </summary>
        public static object ResolveForegroundBaseHighBrush17(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlForegroundBaseHighBrush");

        public static object ResolveHighlightBaseHighBrush8(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightBaseHighBrush");

        public static object ResolveHighlightBaseHighBrushSecond4(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightBaseHighBrush");

        /// <summary>
        /// The key SystemControlDisabledBaseMediumLowBrush is shared with four later methods, whose
        /// suffixes run from Second5 to Fifth5.
        /// </summary>
        public static object ResolveDisabledBaseMediumLowBrush11(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");

        public static object ResolveTransientBackgroundBrush5(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransientBackgroundBrush");

        public static object ResolveTransientBorderBrush5(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransientBorderBrush");

        public static object ResolveForegroundBaseLowBrush2(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlForegroundBaseLowBrush");

        public static object ResolveHighlightListAccentLowBrush4(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightListAccentLowBrush");

        /// <summary>
        /// SystemControlTransparentBrush is the most widely used key here, resolved by sixteen
        /// methods from this one through ResolveTransparentBrushSixteenth2. Editing the key string
        /// in one of them redirects only that method.
        /// </summary>
        public static object ResolveTransparentBrush23(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransparentBrush");

        public static object ResolveTransparentBrushSecond5(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransparentBrush");

        /// <summary>
        /// This method and the next four, Second2 through Fifth, all resolve
        /// SystemControlHighlightTransparentBrush.
        /// </summary>
        public static object ResolveHighlightTransparentBrush7(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightTransparentBrush");

        public static object ResolveHighlightTransparentBrushSecond2(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightTransparentBrush");

        public static object ResolveHighlightTransparentBrushThird2(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightTransparentBrush");

        public static object ResolveHighlightTransparentBrushFourth(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightTransparentBrush");

        public static object ResolveHighlightTransparentBrushFifth(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightTransparentBrush");

        public static object ResolveTransparentBrushThird5(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransparentBrush");

        public static object ResolveForegroundBaseMediumBrush9(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlForegroundBaseMediumBrush");

        /// <summary>
        /// SystemControlHighlightAltBaseMediumHighBrush is resolved by four methods: this one plus
        /// the Second, Third and Fourth variants.
        /// </summary>
        public static object ResolveHighlightAltBaseMediumHighBrush3(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightAltBaseMediumHighBrush");

        public static object ResolveHighlightAltBaseMediumHighBrushSecond(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightAltBaseMediumHighBrush");

        /// <summary>
        /// SystemControlHighlightAltBaseHighBrush is resolved here and again by the Second3 through
        /// Sixth2 variants further down, six methods in all.
        /// </summary>
        public static object ResolveHighlightAltBaseHighBrush9(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightAltBaseHighBrush");

        public static object ResolveHighlightAltBaseMediumHighBrushThird(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightAltBaseMediumHighBrush");

        public static object ResolveHighlightAltBaseMediumHighBrushFourth(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightAltBaseMediumHighBrush");

        public static object ResolveDisabledBaseMediumLowBrushSecond5(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");

        public static object ResolveHighlightAltAccentBrush(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightAltAccentBrush");

        public static object ResolveTransparentBrushFourth5(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransparentBrush");

        public static object ResolveTransparentBrushFifth5(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransparentBrush");

        public static object ResolveTransparentBrushSixth4(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransparentBrush");

        public static object ResolveTransparentBrushSeventh4(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransparentBrush");

        public static object ResolveTransparentBrushEighth4(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransparentBrush");

        /// <summary>
        /// The list and base-medium background keys are plain lookups.
        /// ResolveBackgroundBaseMediumBrushSecond repeats the key of the next method.
        /// </summary>
        public static object ResolveBackgroundListLowBrush(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlBackgroundListLowBrush");

        public static object ResolveBackgroundBaseMediumBrush(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlBackgroundBaseMediumBrush");

        public static object ResolveTransparentBrushNinth4(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransparentBrush");

        public static object ResolveTransparentBrushTenth4(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransparentBrush");

        public static object ResolveTransparentBrushEleventh4(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransparentBrush");

        public static object ResolveTransparentBrushTwelfth4(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransparentBrush");

        public static object ResolveForegroundBaseHighBrushSecond5(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlForegroundBaseHighBrush");

        public static object ResolveForegroundBaseHighBrushThird4(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlForegroundBaseHighBrush");

        public static object ResolveForegroundAltHighBrush(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlForegroundAltHighBrush");

        public static object ResolveForegroundBaseLowBrushSecond(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlForegroundBaseLowBrush");

        public static object ResolveBackgroundBaseMediumLowBrush6(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlBackgroundBaseMediumLowBrush");

        public static object ResolveBackgroundBaseMediumBrushSecond(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlBackgroundBaseMediumBrush");

        public static object ResolveDisabledTransparentBrush3(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlDisabledTransparentBrush");

        /// <summary>
        /// Unlike the lookups around it, this method reads the color resource
        /// SystemChromeMediumColor and wraps it in a new brush at 0.9 opacity. It does not fetch an
        /// existing brush.
        /// </summary>
        public static object ResolveTranslucentChromeMediumBrush(IServiceProvider serviceProvider)
            => CreateBrush(serviceProvider, "SystemChromeMediumColor", 0.9);

        /// <summary>
        /// Produces the same color and 0.9 opacity as the method above, but as a separate brush
        /// instance on each call.
        /// </summary>
        public static object ResolveTranslucentChromeMediumBrushSecond(IServiceProvider serviceProvider)
            => CreateBrush(serviceProvider, "SystemChromeMediumColor", 0.9);

        /// <summary>
        /// Both ForegroundTransparentBrush methods resolve one key and return what it holds.
        /// </summary>
        public static object ResolveForegroundTransparentBrush4(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlForegroundTransparentBrush");

        public static object ResolveForegroundTransparentBrushSecond3(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlForegroundTransparentBrush");

        /// <summary>
        /// This key and the one in the next method name color resources, so these methods return
        /// whatever those color entries hold rather than a brush.
        /// </summary>
        public static object ResolveBaseLowColor4(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemBaseLowColor");

        public static object ResolveChromeDisabledLowColor2(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemChromeDisabledLowColor");

        /// <summary>
        /// Passes a null opacity, so only the color is copied from
        /// ScrollBarPanningThumbBackgroundColor and the brush keeps its default opacity. If that
        /// key holds something other than a Color, the brush keeps its default color as well.
        /// </summary>
        public static object ResolveScrollBarPanningThumbBrush2(IServiceProvider serviceProvider)
            => CreateBrush(serviceProvider, "ScrollBarPanningThumbBackgroundColor", null);

        /// <summary>
        /// The reveal-style keys from here on are looked up like any other. The method adds no
        /// effect of its own and returns the stored resource.
        /// </summary>
        public static object ResolveTransparentRevealBackgroundBrush4(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransparentRevealBackgroundBrush");

        public static object ResolveHighlightListLowRevealBackgroundBrush2(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightListLowRevealBackgroundBrush");

        public static object ResolveHighlightListMediumRevealBackgroundBrush2(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightListMediumRevealBackgroundBrush");

        public static object ResolveTransparentBrushThirteenth4(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransparentBrush");

        public static object ResolveHighlightAccent3RevealBackgroundBrush2(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightAccent3RevealBackgroundBrush");

        public static object ResolveHighlightAccent2RevealBackgroundBrush2(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightAccent2RevealBackgroundBrush");

        /// <summary>
        /// Repeats the key of ResolveHighlightListMediumRevealBackgroundBrush2, so both methods
        /// give the same resource.
        /// </summary>
        public static object ResolveHighlightListMediumRevealBackgroundBrushSecond2(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightListMediumRevealBackgroundBrush");

        public static object ResolveDisabledBaseMediumLowBrushThird5(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");

        public static object ResolveForegroundBaseHighBrushFourth3(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlForegroundBaseHighBrush");

        public static object ResolveHighlightAltBaseHighBrushSecond3(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightAltBaseHighBrush");

        public static object ResolveHighlightAltBaseHighBrushThird3(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightAltBaseHighBrush");

        public static object ResolveDisabledBaseMediumLowBrushFourth5(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");

        public static object ResolveHighlightAltBaseHighBrushFourth3(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightAltBaseHighBrush");

        public static object ResolveHighlightAltBaseHighBrushFifth3(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightAltBaseHighBrush");

        public static object ResolveHighlightAltBaseHighBrushSixth2(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightAltBaseHighBrush");

        public static object ResolveDisabledBaseMediumLowBrushFifth5(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");

        public static object ResolveTransparentBrushFourteenth2(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransparentBrush");

        /// <summary>
        /// This method and the next resolve the same border key,
        /// SystemControlHighlightAltTransparentRevealBorderBrush.
        /// </summary>
        public static object ResolveHighlightAltTransparentRevealBorderBrush2(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightAltTransparentRevealBorderBrush");

        public static object ResolveHighlightAltTransparentRevealBorderBrushSecond2(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlHighlightAltTransparentRevealBorderBrush");

        public static object ResolveTransparentBrushFifteenth2(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransparentBrush");

        /// <summary>
        /// This is the last of the sixteen methods that resolve SystemControlTransparentBrush.
        /// </summary>
        public static object ResolveTransparentBrushSixteenth2(IServiceProvider serviceProvider)
            => Resolve(serviceProvider, "SystemControlTransparentBrush");
    }
}
