/*
 * Builds the SolidColorBrush values behind the theme's palette resources, each public builder
 * taking the XAML service provider and returning a new brush on every call. Most builders pass a
 * color resource key to FromStaticColor, which looks the color up once; accent builders go through
 * FromAccentColor, which binds the color to SystemAccentColor and sets only an opacity. A few
 * builders create fixed colors without any lookup. Several builders differ only in name and yield
 * identical brushes.
 */
using System;

using Avalonia;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;

namespace Daldevel.AvaloniaTheme.MacOS.Internal
{
    internal partial class MacOsTheme : Avalonia.Styling.Styles {
        private partial class XamlResourceBuilders
        {
            /// <summary>
            /// Resolves the key once at build time, so later changes to that color resource do not
            /// reach this brush; if the resolved value is not a Color, the unboxing cast throws.
            /// </summary>
            private static SolidColorBrush FromStaticColor(IServiceProvider serviceProvider, string key)
            {
                return new SolidColorBrush { Color = (Color)new StaticResourceExtension(key).ProvideValue(serviceProvider) };
            }

            /// <summary>
            /// Opacity is applied to the whole brush on top of the color's own alpha, so an opaque
            /// accent color with opacity 0.6 draws at 60 percent.
            /// </summary>
            private static SolidColorBrush FromAccentColor(IServiceProvider serviceProvider, double opacity)
            {
                var brush = new SolidColorBrush { Opacity = opacity };
                // Binding to the dynamic resource, rather than copying its value, keeps the brush
                // color following SystemAccentColor whenever that resource changes after the brush
                // is built.
                brush.Bind(SolidColorBrush.ColorProperty, new DynamicResourceExtension("SystemAccentColor").ProvideValue(serviceProvider));
                return brush;
            }

            public static object BuildChromeAltLowBrush(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemChromeAltLowColor");

            public static object BuildChromeHighBrush2(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemChromeHighColor");

            public static object BuildAccentBrush70(IServiceProvider serviceProvider) => FromAccentColor(serviceProvider, 0.7);

            public static object BuildAccentBrush40(IServiceProvider serviceProvider) => FromAccentColor(serviceProvider, 0.4);

            public static object BuildAccentBrush60(IServiceProvider serviceProvider) => FromAccentColor(serviceProvider, 0.6);

            public static object BuildListMediumBrush2(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemListMediumColor");

            public static object BuildListLowBrush2(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemListLowColor");

            public static object BuildChromeWhiteBrush2(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemChromeWhiteColor");

            /// <summary>
            /// FromUInt32 reads ARGB, so 0x00FFFFFF is white with alpha 0 and renders fully
            /// transparent.
            /// </summary>
            public static object BuildWhiteBrush4(IServiceProvider serviceProvider) => new SolidColorBrush { Color = Color.FromUInt32(0x00FFFFFF) };

            /// <summary>
            /// Opacity 1.0 leaves the accent color's own alpha as the only transparency.
            /// </summary>
            public static object BuildAccentColorBrush(IServiceProvider serviceProvider) => FromAccentColor(serviceProvider, 1.0);

            public static object BuildBaseHighBrush3(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemBaseHighColor");

            public static object BuildBaseMediumBrush3(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemBaseMediumColor");

            public static object BuildBaseMediumHighBrush3(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemBaseMediumHighColor");

            public static object BuildAltMediumBrush2(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemAltMediumColor");

            public static object BuildAltHighBrush3(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemAltHighColor");

            /// <summary>
            /// Same key as BuildAltMediumBrush2, yet each call still returns a separate brush
            /// instance.
            /// </summary>
            public static object BuildAltMediumBrushRepeat(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemAltMediumColor");

            public static object BuildBaseLowBrush3(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemBaseLowColor");

            public static object BuildBaseMediumBrushRepeat(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemBaseMediumColor");

            public static object BuildListLowBrushRepeat(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemListLowColor");

            public static object BuildChromeLowBrush(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemChromeLowColor");

            public static object BuildChromeMediumLowBrush(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemChromeMediumLowColor");

            /// <summary>
            /// Same fully transparent white as BuildWhiteBrush4.
            /// </summary>
            public static object BuildWhiteBrushRepeat(IServiceProvider serviceProvider) => new SolidColorBrush { Color = Color.FromUInt32(0x00FFFFFF) };

            public static object BuildBaseHighBrushRepeat(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemBaseHighColor");

            public static object BuildBaseMediumBrushAlt2(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemBaseMediumColor");

            public static object BuildChromeBlackMediumLowBrush2(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemChromeBlackMediumLowColor");

            public static object BuildErrorTextBrush(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemErrorTextColor");

            /// <summary>
            /// 0xFF000000 is opaque black; the 0.14 brush opacity makes it draw at 14 percent.
            /// </summary>
            public static object BuildBlackBrush14(IServiceProvider serviceProvider) => new SolidColorBrush { Color = Color.FromUInt32(0xFF000000), Opacity = 0.14 };

            public static object BuildListMediumBrushRepeat(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemListMediumColor");

            public static object BuildListMediumBrushAgain(IServiceProvider serviceProvider) => FromStaticColor(serviceProvider, "SystemListMediumColor");

            /// <summary>
            /// Same result as BuildAccentColorBrush: a full-opacity brush bound to
            /// SystemAccentColor.
            /// </summary>
            public static object BuildAccentColorBrushRepeat(IServiceProvider serviceProvider) => FromAccentColor(serviceProvider, 1.0);

            /// <summary>
            /// Same result as BuildAccentBrush60: the bound accent color at 60 percent opacity.
            /// </summary>
            public static object BuildAccentBrush60Repeat(IServiceProvider serviceProvider) => FromAccentColor(serviceProvider, 0.6);
        }
    }
}
