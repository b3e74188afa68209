/*
 * Builds SolidColorBrush objects for theme resources from named system color keys. Each public
 * builder takes the IServiceProvider of the XAML load and returns the brush as object. Most
 * builders pass a fixed key to CreateStaticBrush, which looks the key up once through
 * StaticResourceExtension and then either copies the color or binds to it. The accent, base-high
 * and alt-medium builders go to CreateDynamicBrush instead, and one builder returns a fixed color
 * without any lookup. The class holds no state, so every call yields a new brush and the builders
 * can be called in any order.
 */
using System;
using Avalonia;
using Avalonia.Data;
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
        /// The brush is created before the lookup so that both kinds of result fill the same
        /// instance. A value that is neither a Color nor a BindingBase leaves the brush with its
        /// default Color instead of failing here.
        /// </summary>
        private static SolidColorBrush CreateStaticBrush(IServiceProvider serviceProvider, string colorKey)
        {
            var brush = new SolidColorBrush();
            // The lookup goes through the given service provider, so the key is resolved against
            // the resources reachable from where the builder runs in the XAML. The result is read
            // only once, at this call.
            var value = new StaticResourceExtension(colorKey).ProvideValue(serviceProvider);
            if (value is Color color)
            {
                brush.Color = color;
            }
            else if (value is BindingBase binding)
            {
                // When the resource resolves to a binding, the brush color is bound instead of
                // copied, so later changes pushed through that binding reach this brush. A plain
                // Color is copied and stays fixed.
                brush.Bind(SolidColorBrush.ColorProperty, binding);
            }
            return brush;
        }

        /// <summary>
        /// The static builders differ only in the key they pass. For example, this one resolves
        /// "SystemAltMediumHighColor" and returns whatever CreateStaticBrush makes of that value.
        /// </summary>
        public static object BuildAltMediumHighStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemAltMediumHighColor");
        }

        public static object BuildAltMediumStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemAltMediumColor");
        }

        public static object BuildAltMediumLowStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemAltMediumLowColor");
        }

        public static object BuildBaseHighStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseHighColor");
        }

        public static object BuildBaseLowStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseLowColor");
        }

        public static object BuildBaseMediumStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseMediumColor");
        }

        public static object BuildBaseMediumHighStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseMediumHighColor");
        }

        public static object BuildBaseMediumLowStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseMediumLowColor");
        }

        public static object BuildChromeBlackHighStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeBlackHighColor");
        }

        public static object BuildChromeBlackMediumStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeBlackMediumColor");
        }

        public static object BuildChromeBlackLowStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeBlackLowColor");
        }

        public static object BuildChromeBlackMediumLowStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeBlackMediumLowColor");
        }

        public static object BuildChromeMediumStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeMediumColor");
        }

        public static object BuildChromeMediumLowStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeMediumLowColor");
        }

        public static object BuildChromeWhiteStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeWhiteColor");
        }

        public static object BuildListLowStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemListLowColor");
        }

        public static object BuildListMediumStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemListMediumColor");
        }

        /// <summary>
        /// Unlike the builders above, this one hands the key to CreateDynamicBrush instead of the
        /// static lookup.
        /// </summary>
        public static object BuildAccentDynamicBrush(IServiceProvider serviceProvider)
        {
            return CreateDynamicBrush(serviceProvider, "SystemAccentColor");
        }

        /// <summary>
        /// Resolves the same key as BuildBaseHighStaticBrush but through a separate call, so the
        /// two builders return distinct brush objects that share no instance.
        /// </summary>
        public static object BuildBaseHighStaticBrushRepeat(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseHighColor");
        }

        public static object BuildBaseLowStaticBrushRepeat(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseLowColor");
        }

        public static object BuildBaseMediumLowStaticBrushRepeat(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseMediumLowColor");
        }

        public static object BuildChromeDisabledHighStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeDisabledHighColor");
        }

        public static object BuildChromeDisabledLowStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeDisabledLowColor");
        }

        public static object BuildChromeHighStaticBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeHighColor");
        }

        public static object BuildChromeMediumLowStaticBrushRepeat(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeMediumLowColor");
        }

        public static object BuildListMediumStaticBrushRepeat(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemListMediumColor");
        }

        /// <summary>
        /// Ignores the service provider, because the color comes from the literal and not from any
        /// resource key.
        /// </summary>
        public static object BuildWhiteSolidBrush(IServiceProvider serviceProvider)
        {
            return new SolidColorBrush { Color = Color.FromUInt32(0x00FFFFFFu) };
        }

        /// <summary>
        /// Uses the same key as BuildBaseHighStaticBrush but goes through CreateDynamicBrush. The
        /// helper chosen, not the key, decides how these two brushes get their color.
        /// </summary>
        public static object BuildBaseHighDynamicBrush(IServiceProvider serviceProvider)
        {
            return CreateDynamicBrush(serviceProvider, "SystemBaseHighColor");
        }

        public static object BuildAltMediumDynamicBrush(IServiceProvider serviceProvider)
        {
            return CreateDynamicBrush(serviceProvider, "SystemAltMediumColor");
        }

        /// <summary>
        /// Repeats BuildAccentDynamicBrush with the same key, and each call still returns a fresh
        /// brush from CreateDynamicBrush.
        /// </summary>
        public static object BuildAccentDynamicBrushRepeat(IServiceProvider serviceProvider)
        {
            return CreateDynamicBrush(serviceProvider, "SystemAccentColor");
        }
    }
}
