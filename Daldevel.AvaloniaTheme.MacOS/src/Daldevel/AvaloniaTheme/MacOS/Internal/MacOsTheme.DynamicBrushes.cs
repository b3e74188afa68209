/*
 * Supplies factory methods that each take an IServiceProvider and return a new SolidColorBrush for
 * a system color resource key. Most builders pass their key to CreateStaticBrush. The ones with
 * "Bound" in their name go through CreateDynamicBrush instead, which ties the brush's Color to the
 * resource so it follows later changes. One builder ignores the provider and returns a fixed
 * color. Every call creates its own brush object, so builders that share a key still hand out
 * separate instances.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
#pragma warning disable 0105
using Avalonia.Controls.Presenters;
using Avalonia.Input;
using Avalonia.Input.GestureRecognizers;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
#pragma warning restore 0105
#nullable disable

namespace Daldevel.AvaloniaTheme.MacOS.Internal;

internal partial class MacOsTheme : Styles
{
    private partial class XamlResourceBuilders
    {

        /// <summary>
        /// Turns colorKey into a live binding and attaches it to a new brush. Because the brush's
        /// Color stays bound to the resource, a change to the value stored under colorKey (for
        /// example, after a theme variant switch) repaints every user of that brush without
        /// rebuilding it.
        /// </summary>
        private static SolidColorBrush CreateDynamicBrush(IServiceProvider serviceProvider, string colorKey)
        {
            // The brush starts with a default Color. The binding on the next lines supplies the
            // real one.
            var brush = new SolidColorBrush();
            // ProvideValue needs the caller's serviceProvider to know where in the resource tree
            // the lookup starts. Without that context, the dynamic resource could not be resolved
            // against the surrounding styles.
            var binding = new DynamicResourceExtension(colorKey).ProvideValue(serviceProvider);
            // Binding the Color property, rather than copying a value once, is what keeps the
            // brush in step with the resource.
            brush.Bind(SolidColorBrush.ColorProperty, binding);
            // The brush is returned with its binding still attached. The binding is not detached
            // here, so the brush keeps listening for changes to the resource.
            return brush;
        }

        /// <summary>
        /// Uses the same key as BuildBaseMediumLowColorBrushAlternate. Each builder still yields
        /// its own brush instance.
        /// </summary>
        public static object BuildBaseMediumLowColorBrush(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemBaseMediumLowColor");

        public static object BuildChromeBlackHighColorBrush(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemChromeBlackHighColor");

        public static object BuildChromeBlackMediumColorBrush(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemChromeBlackMediumColor");

        public static object BuildChromeBlackLowColorBrush(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemChromeBlackLowColor");

        public static object BuildChromeBlackMediumLowColorBrush2(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemChromeBlackMediumLowColor");

        public static object BuildChromeMediumColorBrush(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemChromeMediumColor");

        public static object BuildChromeMediumLowColorBrush2(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemChromeMediumLowColor");

        public static object BuildChromeWhiteColorBrush2(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemChromeWhiteColor");

        public static object BuildListLowColorBrush(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemListLowColor");

        public static object BuildListMediumColorBrush2(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemListMediumColor");

        /// <summary>
        /// This builder and the two later AccentColor builders all bind to SystemAccentColor. A
        /// change to the accent updates all three brushes, yet each stays a distinct object.
        /// </summary>
        public static object BuildBoundAccentColorBrush(IServiceProvider serviceProvider)
            => CreateDynamicBrush(serviceProvider, "SystemAccentColor");

        public static object BuildBaseHighColorBrush(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemBaseHighColor");

        public static object BuildBaseLowColorBrush(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemBaseLowColor");

        public static object BuildBaseMediumLowColorBrushAlternate(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemBaseMediumLowColor");

        public static object BuildChromeDisabledHighColorBrush(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemChromeDisabledHighColor");

        public static object BuildChromeDisabledLowColorBrush(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemChromeDisabledLowColor");

        public static object BuildChromeHighColorBrush(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemChromeHighColor");

        public static object BuildChromeMediumLowColorBrushAlternate(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemChromeMediumLowColor");

        public static object BuildListMediumColorBrushAlternate(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemListMediumColor");

        /// <summary>
        /// Color.FromUInt32 reads the value as ARGB, so the leading 0x00 alpha byte makes this
        /// white fully transparent. Unlike the other builders, it never consults serviceProvider or
        /// any resource.
        /// </summary>
        public static object BuildWhiteBrush2(IServiceProvider serviceProvider)
            => new SolidColorBrush { Color = Color.FromUInt32(0x00FFFFFFu) };

        /// <summary>
        /// Dynamic counterpart of BuildBaseHighColorBrush, which takes the CreateStaticBrush route
        /// for the same key.
        /// </summary>
        public static object BuildBoundBaseHighColorBrush(IServiceProvider serviceProvider)
            => CreateDynamicBrush(serviceProvider, "SystemBaseHighColor");

        public static object BuildBoundAltMediumColorBrush(IServiceProvider serviceProvider)
            => CreateDynamicBrush(serviceProvider, "SystemAltMediumColor");

        public static object BuildBoundAccentColorBrushAlternate(IServiceProvider serviceProvider)
            => CreateDynamicBrush(serviceProvider, "SystemAccentColor");

        public static object BuildBoundAccentColorBrushAlternateTwo(IServiceProvider serviceProvider)
            => CreateDynamicBrush(serviceProvider, "SystemAccentColor");

        public static object BuildAltHighColorBrush(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemAltHighColor");

        public static object BuildAltMediumHighColorBrush(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemAltMediumHighColor");

        /// <summary>
        /// Uses the same key as BuildBaseHighColorBrush. It returns a separate brush and, unlike
        /// BuildBoundBaseHighColorBrush, goes through CreateStaticBrush.
        /// </summary>
        public static object BuildBaseHighColorBrushAlternate(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemBaseHighColor");

        public static object BuildBaseLowColorBrushAlternate(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemBaseLowColor");

        public static object BuildBaseMediumColorBrush2(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemBaseMediumColor");

        /// <summary>
        /// Like the other builders, it returns object rather than SolidColorBrush, so callers
        /// receive the brush untyped.
        /// </summary>
        public static object BuildBaseMediumHighColorBrush(IServiceProvider serviceProvider)
            => CreateStaticBrush(serviceProvider, "SystemBaseMediumHighColor");
    }
}
