/*
 * Provides factory methods that each take an IServiceProvider and return a brush for the theme's
 * resources. Most of them pass a fixed system color key to CreateStaticBrush. The accent variants
 * build a new SolidColorBrush whose Color is bound to the SystemAccentColor dynamic resource, and
 * some of them also scale that brush with Opacity. Two return a transparent white brush. The
 * methods keep no shared state and can be called in any order.
 */
using System;
using Avalonia;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;

namespace Daldevel.AvaloniaTheme.MacOS.Internal
{
    internal partial class MacOsTheme : Avalonia.Styling.Styles
    {
        private partial class XamlResourceBuilders
        {

            /// <summary>
            /// The brush is created empty and its Color is bound afterward, so the color follows
            /// whatever SystemAccentColor resolves to and updates when that resource changes. The
            /// method returns the concrete SolidColorBrush type so callers can set Opacity before
            /// handing it out.
            /// </summary>
            private static SolidColorBrush CreateAccentBrush(IServiceProvider provider)
            {
                var brush = new SolidColorBrush();
                // The provider supplies the context the dynamic resource is looked up from, which
                // is why every accent builder forwards its provider unchanged.
                var binding = new DynamicResourceExtension("SystemAccentColor").ProvideValue(provider);
                // Binding the ColorProperty, rather than assigning a Color once, keeps the brush
                // live. Each call creates its own binding on its own new brush.
                brush.Bind(SolidColorBrush.ColorProperty, binding);
                return brush;
            }

            /// <summary>
            /// Builders like this one only forward a fixed color key. Some keys recur under other
            /// builder names, for example SystemBaseMediumLowColor here and in the two
            /// BaseMediumLow "Alt" builders, so those builders perform the same lookup.
            /// </summary>
            public static object BuildBaseMediumLowBrush(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemBaseMediumLowColor");
            }

            public static object BuildChromeBlackHighBrush(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemChromeBlackHighColor");
            }

            public static object BuildChromeHighBrush(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemChromeHighColor");
            }

            public static object BuildChromeMediumBrush(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemChromeMediumColor");
            }

            public static object BuildChromeDisabledLowBrush(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemChromeDisabledLowColor");
            }

            public static object BuildChromeWhiteBrush(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemChromeWhiteColor");
            }

            public static object BuildChromeBlackMediumBrush(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemChromeBlackMediumColor");
            }

            public static object BuildChromeBlackMediumLowBrush(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemChromeBlackMediumLowColor");
            }

            public static object BuildChromeGrayBrush(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemChromeGrayColor");
            }

            public static object BuildListLowBrush(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemListLowColor");
            }

            public static object BuildListMediumBrush(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemListMediumColor");
            }

            public static object BuildWhiteBrush3(IServiceProvider provider)
            {
                // Color.FromUInt32 reads the value as ARGB. The top byte 0x00 gives alpha 0, so
                // the brush is fully transparent even though its RGB channels are white.
                return new SolidColorBrush { Color = Color.FromUInt32(0x00FFFFFFu) };
            }

            public static object BuildBoundAccentBrush(IServiceProvider provider)
            {
                // This and the Secondary builder each call CreateAccentBrush, so they return two
                // independent brush objects bound to the same accent color.
                return CreateAccentBrush(provider);
            }

            public static object BuildBoundAccentBrushSecondary(IServiceProvider provider)
            {
                return CreateAccentBrush(provider);
            }

            public static object BuildAltHighBrush2(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemAltHighColor");
            }

            public static object BuildBaseHighBrush2(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemBaseHighColor");
            }

            public static object BuildBaseLowBrush2(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemBaseLowColor");
            }

            public static object BuildBaseMediumBrush2(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemBaseMediumColor");
            }

            public static object BuildBaseMediumHighBrush2(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemBaseMediumHighColor");
            }

            public static object BuildAltMediumHighBrush2(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemAltMediumHighColor");
            }

            public static object BuildBaseMediumLowBrushAlt(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemBaseMediumLowColor");
            }

            public static object BuildBoundAccentBrushOpacity70(IServiceProvider provider)
            {
                var brush = CreateAccentBrush(provider);
                // Opacity is applied on top of the bound color's alpha. An opaque accent (alpha
                // 255) draws at about 178 effective alpha at 0.7, and the tint still tracks accent
                // changes because the Color stays bound.
                brush.Opacity = 0.7;
                return brush;
            }

            public static object BuildBoundAccentBrushOpacity40(IServiceProvider provider)
            {
                var brush = CreateAccentBrush(provider);
                // At 0.4, an opaque accent renders at roughly 102 of 255 alpha, the faintest of
                // the three accent variants.
                brush.Opacity = 0.4;
                return brush;
            }

            public static object BuildBoundAccentBrushOpacity60(IServiceProvider provider)
            {
                var brush = CreateAccentBrush(provider);
                // At 0.6, an opaque accent renders at about 153 of 255 alpha, between the 0.4 and
                // 0.7 variants.
                brush.Opacity = 0.6;
                return brush;
            }

            public static object BuildChromeWhiteBrushAlt(IServiceProvider provider)
            {
                // Uses the same SystemChromeWhiteColor key as BuildChromeWhiteBrush, so both
                // resolve the same color.
                return CreateStaticBrush(provider, "SystemChromeWhiteColor");
            }

            public static object BuildWhiteBrushAlt2(IServiceProvider provider)
            {
                // Produces the same transparent white as BuildWhiteBrush3, but as a separately
                // constructed brush object.
                return new SolidColorBrush { Color = Color.FromUInt32(0x00FFFFFFu) };
            }

            public static object BuildBaseHighBrushAlt(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemBaseHighColor");
            }

            public static object BuildBaseLowBrushAlt(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemBaseLowColor");
            }

            public static object BuildBaseMediumBrushAlt(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemBaseMediumColor");
            }

            public static object BuildBaseMediumHighBrushAlt(IServiceProvider provider)
            {
                return CreateStaticBrush(provider, "SystemBaseMediumHighColor");
            }

            public static object BuildBaseMediumLowBrushAlt2(IServiceProvider provider)
            {
                // This is the third builder for the SystemBaseMediumLowColor key, after
                // BuildBaseMediumLowBrush and BuildBaseMediumLowBrushAlt.
                return CreateStaticBrush(provider, "SystemBaseMediumLowColor");
            }
        }
    }
}
