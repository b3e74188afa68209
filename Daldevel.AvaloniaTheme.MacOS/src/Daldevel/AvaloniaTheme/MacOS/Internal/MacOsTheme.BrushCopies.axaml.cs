/*
 * Supplies brush values for the theme's XAML resources. Each public factory takes an
 * IServiceProvider and returns an object, produced in one of three ways: a brush built from a
 * color key, an existing brush fetched by key, or a fully transparent white brush made here. Most
 * factories only pass the provider and a string key to StaticResource, StaticColorBrush or
 * DynamicColorBrush, so the key is the only thing that tells them apart. Many factories differ in
 * name alone and make an identical call. Four of them set Opacity on the brush they get back
 * before returning it.
 */
using System;
using Avalonia;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;

namespace Daldevel.AvaloniaTheme.MacOS.Internal
{
    internal partial class MacOsTheme : Styles
    {
        private static partial class XamlResourceBuilders
        {
            /// <summary>
            /// Packed ARGB value read by Color.FromUInt32: alpha is 0x00 and red, green and blue
            /// are each 0xFF, so the color is white with zero alpha and draws nothing on its own.
            /// </summary>
            private const uint TransparentWhite = 0x00FFFFFF;

            /// <summary>
            /// Creates a new SolidColorBrush on every call, so each factory that returns it hands
            /// out its own instance. Changing Color or Opacity on one of these brushes never
            /// reaches the brushes given out by the others.
            /// </summary>
            private static SolidColorBrush TransparentWhiteBrush()
            {
                return new SolidColorBrush { Color = Color.FromUInt32(TransparentWhite) };
            }

            /// <summary>
            /// Takes the brush DynamicColorBrush builds for the accent color key and lowers its
            /// Opacity to 0.8. Brush opacity multiplies with the color's own alpha when drawn, so
            /// an accent color with alpha 255 is painted at about 204 out of 255.
            /// </summary>
            public static object AccentColorOpacityBrush(IServiceProvider provider)
            {
                var brush = DynamicColorBrush(provider, "SystemAccentColor");
                brush.Opacity = 0.8;
                return brush;
            }

            /// <summary>
            /// Builds a brush from the SystemChromeWhiteColor key through StaticColorBrush and
            /// passes the provider on unchanged. Only the key separates this factory from the other
            /// StaticColorBrush callers in this class.
            /// </summary>
            public static object ChromeWhiteColorBrush2(IServiceProvider provider)
            {
                return StaticColorBrush(provider, "SystemChromeWhiteColor");
            }

            /// <summary>
            /// Ignores the provider and returns a transparent white brush from
            /// TransparentWhiteBrush, not an opaque white one, whatever the name suggests.
            /// </summary>
            public static object WhiteSolidBrush(IServiceProvider provider)
            {
                return TransparentWhiteBrush();
            }

            /// <summary>
            /// Gives the same color as WhiteSolidBrush but as a different object, so setting a
            /// property on one leaves the other as it was; Copy3 and Copy4 below behave the same
            /// way.
            /// </summary>
            public static object WhiteSolidBrushCopy2(IServiceProvider provider)
            {
                return TransparentWhiteBrush();
            }

            public static object MediumLowColorBrush(IServiceProvider provider)
            {
                return StaticColorBrush(provider, "SystemChromeMediumLowColor");
            }

            /// <summary>
            /// Passes a brush key rather than a color key. Whatever StaticResource yields is
            /// returned as is, typed only as object, with no wrapping and no opacity change.
            /// </summary>
            public static object PageTextBaseMediumBrush(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlPageTextBaseMediumBrush");
            }

            public static object WhiteSolidBrushCopy3(IServiceProvider provider)
            {
                return TransparentWhiteBrush();
            }

            public static object WhiteSolidBrushCopy4(IServiceProvider provider)
            {
                return TransparentWhiteBrush();
            }

            public static object RegionColorBrush(IServiceProvider provider)
            {
                return StaticColorBrush(provider, "SystemRegionColor");
            }

            public static object BackgroundAccentBrush(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundAccentBrush");
            }

            /// <summary>
            /// Calls DynamicColorBrush like AccentColorOpacityBrush does, but with the Light1 key
            /// and without touching Opacity. AccentColorDark1Brush2 follows the same pattern with
            /// the Dark1 key.
            /// </summary>
            public static object AccentColorLight1Brush2(IServiceProvider provider)
            {
                return DynamicColorBrush(provider, "SystemAccentColorLight1");
            }

            public static object AccentColorDark1Brush2(IServiceProvider provider)
            {
                return DynamicColorBrush(provider, "SystemAccentColorDark1");
            }

            public static object BackgroundBaseLowBrush(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundBaseLowBrush");
            }

            public static object BackgroundChromeWhiteBrush(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundChromeWhiteBrush");
            }

            /// <summary>
            /// BackgroundChromeWhiteBrush, this method and Copy3 make the same StaticResource call
            /// with the same key. Any difference between their results can come only from what
            /// StaticResource does on each call.
            /// </summary>
            public static object BackgroundChromeWhiteBrushCopy2(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundChromeWhiteBrush");
            }

            public static object BackgroundChromeWhiteBrushCopy3(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundChromeWhiteBrush");
            }

            public static object DisabledBaseMediumLowBrush(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlDisabledBaseMediumLowBrush");
            }

            /// <summary>
            /// ForegroundTransparentBrush and Copy2 through Copy6 all use this one key. Changing
            /// the key here alone makes this factory diverge from the five others.
            /// </summary>
            public static object ForegroundTransparentBrush(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlForegroundTransparentBrush");
            }

            public static object ForegroundTransparentBrushCopy2(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlForegroundTransparentBrush");
            }

            /// <summary>
            /// HighlightTransparentBrush, DisabledTransparentBrush and their Copy2 and Copy3
            /// variants form two groups, and each group repeats a single key.
            /// </summary>
            public static object HighlightTransparentBrush(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlHighlightTransparentBrush");
            }

            public static object DisabledTransparentBrush(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlDisabledTransparentBrush");
            }

            public static object BackgroundBaseLowBrushCopy2(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundBaseLowBrush");
            }

            /// <summary>
            /// Takes the brush StaticColorBrush builds for SystemBaseHighColor and sets Opacity to
            /// 0.1. A base color with alpha 255 is then drawn at about 25.5 out of 255, a faint
            /// tint over whatever lies beneath.
            /// </summary>
            public static object BaseHighOpacityBrush(IServiceProvider provider)
            {
                var brush = StaticColorBrush(provider, "SystemBaseHighColor");
                // The assignment changes the object the helper returned, so it must follow the
                // call and come before the return.
                brush.Opacity = 0.1;
                return brush;
            }

            /// <summary>
            /// BackgroundBaseMediumLowBrush and Copy2 through Copy4 all pass this same key to
            /// StaticResource.
            /// </summary>
            public static object BackgroundBaseMediumLowBrush(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundBaseMediumLowBrush");
            }

            public static object BackgroundBaseLowBrushCopy3(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundBaseLowBrush");
            }

            public static object ForegroundBaseHighBrush(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlForegroundBaseHighBrush");
            }

            /// <summary>
            /// Despite the trailing 2 in its name, this is the first factory for
            /// SystemControlHighlightBaseHighBrush. HighlightBaseHighBrushCopy2 through Copy6
            /// repeat the same call.
            /// </summary>
            public static object HighlightBaseHighBrush2(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlHighlightBaseHighBrush");
            }

            public static object HighlightBaseHighBrushCopy2(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlHighlightBaseHighBrush");
            }

            /// <summary>
            /// Shares its key with DisabledBaseMediumLowBrush and with Copy3 and Copy4 further
            /// down.
            /// </summary>
            public static object DisabledBaseMediumLowBrushCopy2(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlDisabledBaseMediumLowBrush");
            }

            public static object ForegroundTransparentBrushCopy3(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlForegroundTransparentBrush");
            }

            public static object ForegroundTransparentBrushCopy4(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlForegroundTransparentBrush");
            }

            public static object HighlightTransparentBrushCopy2(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlHighlightTransparentBrush");
            }

            public static object DisabledTransparentBrushCopy2(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlDisabledTransparentBrush");
            }

            public static object BackgroundBaseLowBrushCopy4(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundBaseLowBrush");
            }

            /// <summary>
            /// Repeats BaseHighOpacityBrush step for step, with the same key and the same 0.1
            /// opacity. A change to any of the three such factories has to be copied to the others
            /// if they are to stay alike.
            /// </summary>
            public static object BaseHighOpacityBrushCopy2(IServiceProvider provider)
            {
                var brush = StaticColorBrush(provider, "SystemBaseHighColor");
                brush.Opacity = 0.1;
                return brush;
            }

            public static object BackgroundBaseMediumLowBrushCopy2(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundBaseMediumLowBrush");
            }

            public static object BackgroundBaseLowBrushCopy5(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundBaseLowBrush");
            }

            public static object ForegroundBaseHighBrushCopy2(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlForegroundBaseHighBrush");
            }

            public static object HighlightBaseHighBrushCopy3(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlHighlightBaseHighBrush");
            }

            public static object HighlightBaseHighBrushCopy4(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlHighlightBaseHighBrush");
            }

            public static object DisabledBaseMediumLowBrushCopy3(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlDisabledBaseMediumLowBrush");
            }

            public static object ForegroundTransparentBrushCopy5(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlForegroundTransparentBrush");
            }

            public static object ForegroundTransparentBrushCopy6(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlForegroundTransparentBrush");
            }

            public static object HighlightTransparentBrushCopy3(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlHighlightTransparentBrush");
            }

            public static object DisabledTransparentBrushCopy3(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlDisabledTransparentBrush");
            }

            public static object BackgroundBaseLowBrushCopy6(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundBaseLowBrush");
            }

            /// <summary>
            /// The third SystemBaseHighColor factory at 0.1 opacity, identical to
            /// BaseHighOpacityBrush and its Copy2.
            /// </summary>
            public static object BaseHighOpacityBrushCopy3(IServiceProvider provider)
            {
                var brush = StaticColorBrush(provider, "SystemBaseHighColor");
                brush.Opacity = 0.1;
                return brush;
            }

            public static object BackgroundBaseMediumLowBrushCopy3(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundBaseMediumLowBrush");
            }

            public static object BackgroundBaseLowBrushCopy7(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundBaseLowBrush");
            }

            /// <summary>
            /// Fetches an existing highlight accent brush by key, whereas
            /// AccentColorLight1BrushCopy2 below builds its brush from a color key through
            /// DynamicColorBrush.
            /// </summary>
            public static object HighlightAccentBrush(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlHighlightAccentBrush");
            }

            /// <summary>
            /// Same DynamicColorBrush call and key as AccentColorLight1Brush2, again with no
            /// opacity change.
            /// </summary>
            public static object AccentColorLight1BrushCopy2(IServiceProvider provider)
            {
                return DynamicColorBrush(provider, "SystemAccentColorLight1");
            }

            public static object HighlightBaseMediumLowBrush(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlHighlightBaseMediumLowBrush");
            }

            /// <summary>
            /// BackgroundBaseLowBrushCopy8 through Copy11 use the same key as
            /// BackgroundBaseLowBrush and Copy2 through Copy7. That makes eleven factories
            /// depending on one key string.
            /// </summary>
            public static object BackgroundBaseLowBrushCopy8(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundBaseLowBrush");
            }

            public static object BackgroundBaseLowBrushCopy9(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundBaseLowBrush");
            }

            public static object BackgroundBaseLowBrushCopy10(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundBaseLowBrush");
            }

            public static object BackgroundBaseMediumLowBrushCopy4(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundBaseMediumLowBrush");
            }

            public static object BackgroundBaseLowBrushCopy11(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlBackgroundBaseLowBrush");
            }

            public static object ForegroundBaseHighBrushCopy3(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlForegroundBaseHighBrush");
            }

            public static object HighlightBaseHighBrushCopy5(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlHighlightBaseHighBrush");
            }

            public static object HighlightBaseHighBrushCopy6(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlHighlightBaseHighBrush");
            }

            public static object DisabledBaseMediumLowBrushCopy4(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlDisabledBaseMediumLowBrush");
            }

            /// <summary>
            /// Fetches an existing brush by key, like the other StaticResource callers; the
            /// provider is the only other input.
            /// </summary>
            public static object HighlightAltChromeWhiteBrush(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlHighlightAltChromeWhiteBrush");
            }

            /// <summary>
            /// Makes the same call as HighlightAltChromeWhiteBrush. Editing the key in one of the
            /// two and not the other makes them return different resources.
            /// </summary>
            public static object HighlightAltChromeWhiteBrushCopy2(IServiceProvider provider)
            {
                return StaticResource(provider, "SystemControlHighlightAltChromeWhiteBrush");
            }
        }
    }
}
