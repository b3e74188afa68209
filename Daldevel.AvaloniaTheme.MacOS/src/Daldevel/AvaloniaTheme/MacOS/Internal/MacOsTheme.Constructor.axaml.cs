/*
 * Supplies the theme's constructor, which loads its XAML, and a set of static brush factories,
 * each taking the XAML service provider and returning a brush as object. Most factories forward a
 * system resource key to CreateStaticBrush. The accent factories get a brush for SystemAccentColor
 * from CreateDynamicBrush and then set its opacity. The white factories ignore the provider and
 * build a new fully transparent brush.
 */
using System;
using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;

namespace Daldevel.AvaloniaTheme.MacOS.Internal;

internal partial class MacOsTheme : Styles
{
    public MacOsTheme()
    {
        // Loads this class's XAML into this instance, filling in its styles and resources; without
        // this call the theme would stay an empty Styles collection.
        AvaloniaXamlLoader.Load(this);
    }

    private partial class XamlResourceBuilders
    {

        /// <summary>
        /// Each call returns a new brush, so callers never share or mutate one instance.
        /// </summary>
        private static SolidColorBrush CreateTransparentWhiteBrush()
        {
            // Color.FromUInt32 reads the value as ARGB, so 0x00FFFFFF is alpha 0 with red, green
            // and blue at 255: white channels but fully transparent, not visible white.
            return new SolidColorBrush { Color = Color.FromUInt32(0x00FFFFFF) };
        }

        /// <summary>
        /// Sets opacity on the brush itself, leaving the resolved colour's own alpha unchanged.
        /// </summary>
        private static SolidColorBrush CreateAccentBrushWithOpacity(IServiceProvider serviceProvider, double opacity)
        {
            // Takes the accent brush from CreateDynamicBrush, while the other factories here use
            // CreateStaticBrush.
            var brush = CreateDynamicBrush(serviceProvider, "SystemAccentColor");
            // Opacity is expected in the 0 to 1 range; the factories below pass only 0.6, 0.8 and
            // 0.9.
            brush.Opacity = opacity;
            return brush;
        }

        /// <summary>
        /// With opacity 0.8, an opaque accent colour draws at 80 percent strength.
        /// </summary>
        public static object CreateAccentBrushAt80(IServiceProvider serviceProvider)
        {
            return CreateAccentBrushWithOpacity(serviceProvider, 0.8);
        }

        /// <summary>
        /// Returns object rather than SolidColorBrush; every public factory here uses the same
        /// (IServiceProvider) to object shape.
        /// </summary>
        public static object CreateChromeWhiteBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeWhiteColor");
        }

        /// <summary>
        /// Despite the name, this brush is transparent, because it comes from
        /// CreateTransparentWhiteBrush.
        /// </summary>
        public static object CreateWhiteBrush(IServiceProvider serviceProvider)
        {
            return CreateTransparentWhiteBrush();
        }

        public static object CreateBaseHighBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseHighColor");
        }

        public static object CreateBaseLowBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseLowColor");
        }

        public static object CreateBaseMediumBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseMediumColor");
        }

        public static object CreateBaseMediumHighBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseMediumHighColor");
        }

        public static object CreateBaseMediumLowBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseMediumLowColor");
        }

        public static object CreateChromeAltLowBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeAltLowColor");
        }

        public static object CreateChromeHighBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeHighColor");
        }

        /// <summary>
        /// Same path as CreateAccentBrushAt80, but at opacity 0.9, which makes it more opaque.
        /// </summary>
        public static object CreateAccentBrushAt90(IServiceProvider serviceProvider)
        {
            return CreateAccentBrushWithOpacity(serviceProvider, 0.9);
        }

        /// <summary>
        /// At opacity 0.6 this is the faintest accent brush here.
        /// </summary>
        public static object CreateAccentBrushAt60(IServiceProvider serviceProvider)
        {
            return CreateAccentBrushWithOpacity(serviceProvider, 0.6);
        }

        /// <summary>
        /// Gives the same result as CreateAccentBrushAt80: the accent key at opacity 0.8.
        /// </summary>
        public static object CreateAccentBrushAt80Variant(IServiceProvider serviceProvider)
        {
            return CreateAccentBrushWithOpacity(serviceProvider, 0.8);
        }

        public static object CreateListMediumBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemListMediumColor");
        }

        public static object CreateListLowBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemListLowColor");
        }

        /// <summary>
        /// Uses the same key as CreateChromeWhiteBrush; a change to one does not change the other.
        /// </summary>
        public static object CreateChromeWhiteBrushVariant(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeWhiteColor");
        }

        public static object CreateWhiteBrushVariant(IServiceProvider serviceProvider)
        {
            return CreateTransparentWhiteBrush();
        }

        public static object CreateBaseHighBrushVariant(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseHighColor");
        }

        public static object CreateBaseMediumBrushVariant(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseMediumColor");
        }

        public static object CreateBaseMediumHighBrushVariant(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseMediumHighColor");
        }

        /// <summary>
        /// The Alt keys appear only in this factory, CreateAltHighBrush and
        /// CreateAltMediumBrushVariant.
        /// </summary>
        public static object CreateAltMediumBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemAltMediumColor");
        }

        public static object CreateAltHighBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemAltHighColor");
        }

        public static object CreateAltMediumBrushVariant(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemAltMediumColor");
        }

        public static object CreateBaseLowBrushVariant(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseLowColor");
        }

        /// <summary>
        /// A third factory for SystemBaseMediumColor, alongside CreateBaseMediumBrush and
        /// CreateBaseMediumBrushVariant.
        /// </summary>
        public static object CreateBaseMediumBrushVariant2(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseMediumColor");
        }

        public static object CreateListLowBrushVariant(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemListLowColor");
        }

        public static object CreateChromeLowBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeLowColor");
        }

        public static object CreateChromeMediumLowBrush(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemChromeMediumLowColor");
        }

        /// <summary>
        /// Like CreateWhiteBrush and CreateWhiteBrushVariant, this ignores serviceProvider and
        /// returns a new transparent brush.
        /// </summary>
        public static object CreateWhiteBrushVariant2(IServiceProvider serviceProvider)
        {
            return CreateTransparentWhiteBrush();
        }

        /// <summary>
        /// Resolves SystemBaseHighColor, the same key as CreateBaseHighBrush and
        /// CreateBaseHighBrushVariant.
        /// </summary>
        public static object CreateBaseHighBrushVariant2(IServiceProvider serviceProvider)
        {
            return CreateStaticBrush(serviceProvider, "SystemBaseHighColor");
        }
    }
}
