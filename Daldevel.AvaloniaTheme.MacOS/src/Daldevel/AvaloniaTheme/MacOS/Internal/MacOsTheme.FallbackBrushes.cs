/*
 * Builds brushes for the theme's resources, each method taking the service provider it is given.
 * Most hand off to one of two helpers: CreateStaticBrush with a fixed "System…Color" key string,
 * or CreateAccentBrush with no key. Two accent methods then lower Opacity on the brush they get
 * back, and one method builds its brush from a literal color instead of a key. Several methods
 * make exactly the same call, so each such group yields the same kind of brush.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Transformation;
using Avalonia.Styling;

namespace Daldevel.AvaloniaTheme.MacOS.Internal;

internal partial class MacOsTheme : Styles
{
    private partial class XamlResourceBuilders
    {
        /// <summary>
        /// Passes only the service provider, so the result depends entirely on what
        /// CreateAccentBrush reads from it. BindAccentColorBrushCopy and
        /// BindAccentColorBrushAlternate make this identical call.
        /// </summary>
        public static object BindAccentColorBrush(IServiceProvider serviceProvider)
        {
            return CreateAccentBrush(serviceProvider);
        }

        public static object AltHighColorBrush(IServiceProvider serviceProvider)
        {
            // The key is a plain string, so a misspelled name still compiles and only matters once
            // CreateStaticBrush uses it.
            return CreateStaticBrush(serviceProvider, "SystemAltHighColor");
        }

        public static object AltMediumHighColorBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemAltMediumHighColor");
        }

        public static object BaseHighColorBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseHighColor");
        }

        public static object BaseLowColorBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseLowColor");
        }

        public static object BaseMediumColorBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseMediumColor");
        }

        public static object BaseMediumHighColorBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseMediumHighColor");
        }

        public static object BaseMediumLowColorBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseMediumLowColor");
        }

        public static object ChromeBlackHighColorBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeBlackHighColor");
        }

        public static object ChromeHighColorBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeHighColor");
        }

        public static object ChromeMediumColorBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeMediumColor");
        }

        public static object ChromeWhiteColorBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeWhiteColor");
        }

        public static object ChromeDisabledLowColorBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeDisabledLowColor");
        }

        public static object ChromeGrayColorBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeGrayColor");
        }

        public static object ListLowColorBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemListLowColor");
        }

        public static object ListMediumColorBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemListMediumColor");
        }

        public static object WhiteColorBrush(IServiceProvider serviceProvider)
        {
            // FromUInt32 reads the value as ARGB, so 0x00FFFFFF gives alpha 0 with red, green and
            // blue at 255, which is a fully transparent white. Unlike the other methods, this one
            // ignores serviceProvider and creates a new SolidColorBrush on every call.
            return new SolidColorBrush { Color = Color.FromUInt32(0x00FFFFFFu) };
        }

        public static object ChromeBlackMediumColorBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeBlackMediumColor");
        }

        public static object ChromeBlackMediumLowColorBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeBlackMediumLowColor");
        }

        /// <summary>
        /// Same call as BindAccentColorBrush, so it yields the same kind of accent brush.
        /// </summary>
        public static object BindAccentColorBrushCopy(IServiceProvider serviceProvider)
        {
            return CreateAccentBrush(serviceProvider);
        }

        public static object BindAccentColorBrushAlternate(IServiceProvider serviceProvider)
        {
            return CreateAccentBrush(serviceProvider);
        }

        /// <summary>
        /// Each Fallback method passes the same key as its counterpart without the suffix. For
        /// example, this method and AltHighColorBrush both pass "SystemAltHighColor".
        /// </summary>
        public static object AltHighColorFallbackBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemAltHighColor");
        }

        public static object BaseHighColorFallbackBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseHighColor");
        }

        public static object BaseLowColorFallbackBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseLowColor");
        }

        public static object BaseMediumColorFallbackBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseMediumColor");
        }

        public static object BaseMediumHighColorFallbackBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseMediumHighColor");
        }

        public static object AltMediumHighColorFallbackBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemAltMediumHighColor");
        }

        public static object BaseMediumLowColorFallbackBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseMediumLowColor");
        }

        /// <summary>
        /// The opacity is applied after the helper returns, so any opacity CreateAccentBrush itself
        /// set is replaced, not combined.
        /// </summary>
        public static object AccentColorBrushSemiOpaque(IServiceProvider serviceProvider)
        {
            // The brush has whatever type CreateAccentBrush returns, and that type must expose a
            // settable Opacity for the next line to compile.
            var brush = CreateAccentBrush(serviceProvider);
            // Brush opacity scales the color's alpha when drawn. An accent color with alpha 255
            // renders at about 230 here, since 255 × 0.9 = 229.5.
            brush.Opacity = 0.9;
            return brush;
        }

        public static object AccentColorBrushTranslucent(IServiceProvider serviceProvider)
        {
            var brush = CreateAccentBrush(serviceProvider);
            // With a fully opaque accent color this gives 255 × 0.6 = 153, so noticeably more of
            // the background shows through than with the 0.9 variant.
            brush.Opacity = 0.6;
            return brush;
        }

    }
}
