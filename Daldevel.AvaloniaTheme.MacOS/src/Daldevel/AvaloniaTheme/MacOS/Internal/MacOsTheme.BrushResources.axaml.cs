/*
 * Supplies the theme's brush and color values from static methods that each take the
 * IServiceProvider of the XAML context where a value is needed and return it as an object. Most
 * methods pass a fixed key to the StaticResource helper and return what it finds. A few pass a
 * color key to StaticColorBrush or DynamicColorBrush, and two of those lower the opacity of the
 * result. The rest build brushes from fixed ARGB literals and never use the provider. The methods
 * keep no fields, so no call depends on another and they can run in any order; the Alt-suffixed
 * variants repeat an earlier method's key and give the same lookup.
 */
using System;
using Avalonia;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

namespace Daldevel.AvaloniaTheme.MacOS.Internal;

internal partial class MacOsTheme : Styles
{
    /// <summary>
    /// Builders for the theme's deferred brush and color resources.
    /// </summary>
    private partial class XamlResourceBuilders
    {

        /// <summary>
        /// Resolves its brush by key through StaticResource with the caller's service provider, so
        /// the result depends on which resources are reachable from the XAML scope that asks for
        /// it; the key string must match a defined resource exactly.
        /// </summary>
        public static object TransparentRevealBorderBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlBackgroundTransparentRevealBorderBrush");
        }

        /// <summary>
        /// Passes the same key as TransparentRevealBorderBrushResource, so both give the same
        /// lookup; if one key is changed, the other must change too or the two will differ.
        /// </summary>
        public static object TransparentRevealBorderBrushFallback(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlBackgroundTransparentRevealBorderBrush");
        }

        /// <summary>
        /// Every StaticResource-based method below follows this pattern: one key, one lookup, no
        /// transformation, so renaming a key in the resource dictionaries means updating the
        /// matching string here.
        /// </summary>
        public static object TransparentBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlTransparentBrush");
        }

        public static object BackgroundBaseLowBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlBackgroundBaseLowBrush");
        }

        /// <summary>
        /// Wraps a color resource in a brush instead of looking up a ready-made brush, so the alpha
        /// can be tuned here and not in the shared dictionaries.
        /// </summary>
        public static object BaseHighColorTranslucentBrush(IServiceProvider serviceProvider)
        {
            var brush = StaticColorBrush(serviceProvider, "SystemBaseHighColor");
            // Brush opacity scales the color's own alpha, so an opaque color (alpha 255) is drawn
            // at about 26 of 255, i.e. roughly one tenth coverage; the translucency comes from
            // this line, not from the color resource.
            brush.Opacity = 0.1;
            return brush;
        }

        public static object BackgroundBaseMediumLowBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlBackgroundBaseMediumLowBrush");
        }

        /// <summary>
        /// Forwards the same key as BackgroundBaseLowBrushResource; the Alt, Alt2, Alt3 and Alt4
        /// variants of this and the other methods are separate entry points that all give the same
        /// lookup.
        /// </summary>
        public static object BackgroundBaseLowBrushResourceAlt(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlBackgroundBaseLowBrush");
        }

        public static object HighlightAccentBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightAccentBrush");
        }

        /// <summary>
        /// Looks up a color key rather than a brush key and goes through DynamicColorBrush, unlike
        /// the StaticResource methods around it; AccentColorDark1Binding and AccentColorBinding
        /// follow the same route.
        /// </summary>
        public static object AccentColorLight1Binding(IServiceProvider serviceProvider)
        {
            return DynamicColorBrush(serviceProvider, "SystemAccentColorLight1");
        }

        public static object AccentColorDark1Binding(IServiceProvider serviceProvider)
        {
            return DynamicColorBrush(serviceProvider, "SystemAccentColorDark1");
        }

        public static object BackgroundBaseLowBrushResourceAlt2(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlBackgroundBaseLowBrush");
        }

        public static object ForegroundBaseHighBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");
        }

        public static object HighlightBaseHighBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightBaseHighBrush");
        }

        public static object HighlightBaseHighBrushResourceAlt(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightBaseHighBrush");
        }

        public static object DisabledBaseMediumLowBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
        }

        public static object HighlightAltChromeWhiteBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightAltChromeWhiteBrush");
        }

        public static object HighlightAltChromeWhiteBrushResourceAlt(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightAltChromeWhiteBrush");
        }

        public static object HighlightAltChromeWhiteBrushResourceAlt2(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightAltChromeWhiteBrush");
        }

        public static object DisabledBaseMediumLowBrushResourceAlt(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
        }

        public static object ForegroundTransparentBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlForegroundTransparentBrush");
        }

        public static object ForegroundTransparentBrushResourceAlt(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlForegroundTransparentBrush");
        }

        public static object HighlightTransparentBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightTransparentBrush");
        }

        public static object DisabledTransparentBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlDisabledTransparentBrush");
        }

        public static object HighlightAltTransparentBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightAltTransparentBrush");
        }

        public static object HighlightAltTransparentBrushResourceAlt(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightAltTransparentBrush");
        }

        public static object HighlightAltTransparentBrushResourceAlt2(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightAltTransparentBrush");
        }

        public static object DisabledTransparentBrushResourceAlt(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlDisabledTransparentBrush");
        }

        public static object PageBackgroundMediumAltMediumBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlPageBackgroundMediumAltMediumBrush");
        }

        public static object ForegroundBaseHighBrushResourceAlt(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");
        }

        public static object DisabledBaseMediumLowBrushResourceAlt2(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
        }

        public static object ForegroundBaseMediumHighBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlForegroundBaseMediumHighBrush");
        }

        public static object DisabledBaseMediumLowBrushResourceAlt3(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
        }

        public static object ForegroundBaseMediumBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlForegroundBaseMediumBrush");
        }

        public static object DisabledBaseMediumLowBrushResourceAlt4(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
        }

        public static object ForegroundBaseHighBrushResourceAlt3(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");
        }

        public static object BackgroundAltMediumLowBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlBackgroundAltMediumLowBrush");
        }

        public static object PageBackgroundAltMediumBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlPageBackgroundAltMediumBrush");
        }

        public static object BackgroundBaseLowBrushResourceAlt3(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlBackgroundBaseLowBrush");
        }

        public static object BackgroundBaseLowBrushResourceAlt4(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlBackgroundBaseLowBrush");
        }

        public static object HighlightListAccentLowBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightListAccentLowBrush");
        }

        public static object ForegroundBaseMediumBrushResourceAlt(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlForegroundBaseMediumBrush");
        }

        public static object HighlightBaseMediumHighBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightBaseMediumHighBrush");
        }

        public static object HighlightBaseMediumBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightBaseMediumBrush");
        }

        public static object DisabledBaseLowBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlDisabledBaseLowBrush");
        }

        public static object PageBackgroundMediumAltMediumBrushResourceAlt(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlPageBackgroundMediumAltMediumBrush");
        }

        public static object BackgroundChromeMediumLowBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlBackgroundChromeMediumLowBrush");
        }

        public static object TransientBorderBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlTransientBorderBrush");
        }

        /// <summary>
        /// Like BaseHighColorTranslucentBrush, turns a color resource into a brush so its opacity
        /// can be set locally.
        /// </summary>
        public static object ChromeMediumColorTranslucentBrush(IServiceProvider serviceProvider)
        {
            var brush = StaticColorBrush(serviceProvider, "SystemChromeMediumColor");
            // At 0.9 an opaque color ends up at about 230 of 255, so the surface lets about a
            // tenth of what lies beneath show through.
            brush.Opacity = 0.9;
            return brush;
        }

        /// <summary>
        /// Builds a new SolidColorBrush on every call from a literal, so the value ignores the
        /// service provider and the theme's resource dictionaries.
        /// </summary>
        public static object OpaqueBlackSolidBrush(IServiceProvider serviceProvider)
        {
            // Color.FromUInt32 reads the value as 0xAARRGGBB: alpha FF is fully opaque and red,
            // green and blue 00 give black.
            return new SolidColorBrush { Color = Color.FromUInt32(0xFF000000) };
        }

        public static object TransparentWhiteSolidBrush(IServiceProvider serviceProvider)
        {
            // Alpha 00 makes this brush fully transparent; the FFFFFF red, green and blue channels
            // only matter if the alpha is raised later.
            return new SolidColorBrush { Color = Color.FromUInt32(0x00FFFFFF) };
        }

        /// <summary>
        /// Same literal as OpaqueBlackSolidBrush, but each call returns its own new brush instance.
        /// </summary>
        public static object OpaqueBlackSolidBrushAlt(IServiceProvider serviceProvider)
        {
            return new SolidColorBrush { Color = Color.FromUInt32(0xFF000000) };
        }

        public static object LightNeutralSolidBrush(IServiceProvider serviceProvider)
        {
            // Alpha FF with each channel at E5 (229) gives an opaque light gray with equal red,
            // green and blue.
            return new SolidColorBrush { Color = Color.FromUInt32(0xFFE5E5E5) };
        }

        public static object NeutralGraySolidBrush(IServiceProvider serviceProvider)
        {
            // Alpha FF with each channel at CA (202) gives an opaque gray a step darker than
            // LightNeutralSolidBrush.
            return new SolidColorBrush { Color = Color.FromUInt32(0xFFCACACA) };
        }

        public static object BackgroundAltHighBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlBackgroundAltHighBrush");
        }

        /// <summary>
        /// The key names a color, not a brush, so callers get whatever StaticResource returns for
        /// that color key rather than a brush.
        /// </summary>
        public static object BaseLowColorResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemBaseLowColor");
        }

        /// <summary>
        /// Builds an ImmutableSolidColorBrush from a packed ARGB value; its properties can't be
        /// changed afterwards, unlike the SolidColorBrush instances above.
        /// </summary>
        public static object ImmutableWhiteBrush(IServiceProvider serviceProvider)
        {
            // In 0x00FFFFFF the leading alpha byte is 00, so although the channels are white the
            // brush paints nothing visible.
            return new ImmutableSolidColorBrush(0x00FFFFFF);
        }

        public static object ImmutableWhiteBrushAlt(IServiceProvider serviceProvider)
        {
            // Same literal as ImmutableWhiteBrush, so both give equal brushes.
            return new ImmutableSolidColorBrush(0x00FFFFFF);
        }

        public static object DisabledBaseMediumLowBrushResourceAlt5(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
        }

        public static object HighlightListLowBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightListLowBrush");
        }

        /// <summary>
        /// This key and HighlightListAccentLowBrush each have several Alt methods below; the list
        /// and accent brush methods sit between them, so editing one key does not change the
        /// others.
        /// </summary>
        public static object HighlightAltBaseHighBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightAltBaseHighBrush");
        }

        public static object HighlightListMediumBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightListMediumBrush");
        }

        public static object HighlightAltBaseHighBrushResourceAlt(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightAltBaseHighBrush");
        }

        public static object HighlightListAccentLowBrushResourceAlt(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightListAccentLowBrush");
        }

        public static object HighlightAltBaseHighBrushResourceAlt2(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightAltBaseHighBrush");
        }

        public static object HighlightListAccentMediumBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightListAccentMediumBrush");
        }

        public static object HighlightAltBaseHighBrushResourceAlt3(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightAltBaseHighBrush");
        }

        public static object HighlightListAccentHighBrushResource(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightListAccentHighBrush");
        }

        public static object HighlightAltBaseHighBrushResourceAlt4(IServiceProvider serviceProvider)
        {
            return StaticResource(serviceProvider, "SystemControlHighlightAltBaseHighBrush");
        }

        /// <summary>
        /// Takes the base accent color key through DynamicColorBrush, matching
        /// AccentColorLight1Binding and AccentColorDark1Binding apart from the key.
        /// </summary>
        public static object AccentColorBinding(IServiceProvider serviceProvider)
        {
            return DynamicColorBrush(serviceProvider, "SystemAccentColor");
        }

        public static object AltHighColorBrush2(IServiceProvider serviceProvider)
        {
            // Returns StaticColorBrush's result as is, with no opacity change, unlike the two
            // translucent builders that also call it.
            return StaticColorBrush(serviceProvider, "SystemAltHighColor");
        }
    }
}
