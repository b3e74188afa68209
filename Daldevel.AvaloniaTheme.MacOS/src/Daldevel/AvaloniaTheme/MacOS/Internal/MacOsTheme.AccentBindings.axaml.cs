/*
 * Supplies resource values to the macOS theme's XAML styles through static factory methods. Each
 * method takes the loader's service provider and returns an untyped object. The methods follow two
 * patterns. The Bind methods build a new SolidColorBrush and bind its Color to a dynamically
 * looked-up accent color key, so the brush keeps following that key. The Resolve methods do a
 * one-time static lookup by key and return whatever it finds. The methods share no state and need
 * no particular call order, and many of them resolve the same key with identical bodies, differing
 * only in name.
 */
using System;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;

namespace Daldevel.AvaloniaTheme.MacOS.Internal
{
    internal partial class MacOsTheme : Styles
    {
        private partial class XamlResourceBuilders
        {
        /// <summary>
        /// Builds a new brush on every call, so no two consumers share one brush or binding. The
        /// brush starts with a default color and takes the value of SystemAccentColorLight1 once
        /// the binding resolves. It then updates whenever that resource changes, for example when a
        /// different dictionary starts supplying the key.
        /// </summary>
        public static object BindAccentLight1Brush(IServiceProvider serviceProvider)
        {
            // Created without a color on purpose: its Color comes only from the binding set two
            // lines below, so assigning one here would just be overwritten.
            var brush = new SolidColorBrush();
            // The cast to object selects the constructor that takes the resource key as an object.
            // ProvideValue turns the extension into a binding and uses the service provider as the
            // context for finding the resource later. No color is read at this point.
            var binding = new DynamicResourceExtension((object)"SystemAccentColorLight1").ProvideValue(serviceProvider);
            // Binding the Color property, rather than copying the current color into it, is what
            // keeps the brush live. If the key's value is replaced later, this brush repaints with
            // the new color. A plain assignment would freeze the first value.
            brush.Bind(SolidColorBrush.ColorProperty, binding);
            // The brush goes back as object because every factory here shares the same untyped
            // return so the loader can call them uniformly.
            return brush;
        }
        /// <summary>
        /// Same three steps as BindAccentLight1Brush, but the Color is bound to
        /// SystemAccentColorDark1. The returned brush is a separate instance from any brush made by
        /// the other builders.
        /// </summary>
        public static object BindAccentDark1Brush(IServiceProvider serviceProvider)
        {
            var brush = new SolidColorBrush();
            var binding = new DynamicResourceExtension((object)"SystemAccentColorDark1").ProvideValue(serviceProvider);
            brush.Bind(SolidColorBrush.ColorProperty, binding);
            return brush;
        }
        /// <summary>
        /// Unlike the Bind methods, this lookup resolves SystemControlDisabledBaseMediumLowBrush
        /// once, at the moment of the call, and returns the found object unchanged. A later change
        /// to that key does not reach values already returned. Six methods resolve this key: this
        /// one plus Second2, Third2, Fourth2, Fifth2 and Sixth2.
        /// </summary>
        public static object ResolveDisabledBaseMediumLowBrush2(IServiceProvider serviceProvider)
        {
            // The extension is built with its parameterless constructor, so the key must be set
            // through the initializer before ProvideValue runs; ProvideValue reads it at that
            // point.
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlDisabledBaseMediumLowBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// One-time lookup of SystemControlHighlightAccentBrush.
        /// ResolveHighlightAccentBrushSecond2, Third, Fourth and Fifth resolve the same key with
        /// the same body, so five methods in all return this resource.
        /// </summary>
        public static object ResolveHighlightAccentBrush2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlHighlightAccentBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// Body identical to BindAccentLight1Brush. Each call still creates its own brush and
        /// binding, so changing this method affects only the styles that call it by this name.
        /// </summary>
        public static object BindAccentLight1BrushSecond(IServiceProvider serviceProvider)
        {
            var brush = new SolidColorBrush();
            var binding = new DynamicResourceExtension((object)"SystemAccentColorLight1").ProvideValue(serviceProvider);
            brush.Bind(SolidColorBrush.ColorProperty, binding);
            return brush;
        }
        /// <summary>
        /// Mirrors BindAccentDark1Brush and gives another independently bound brush for
        /// SystemAccentColorDark1. It shares nothing with the brush that the first Dark1 builder
        /// returns.
        /// </summary>
        public static object BindAccentDark1BrushSecond(IServiceProvider serviceProvider)
        {
            var brush = new SolidColorBrush();
            var binding = new DynamicResourceExtension((object)"SystemAccentColorDark1").ProvideValue(serviceProvider);
            brush.Bind(SolidColorBrush.ColorProperty, binding);
            return brush;
        }
        /// <summary>
        /// Static, one-time lookup of SystemControlBackgroundBaseMediumLowBrush. It is the only
        /// method here that uses this key.
        /// </summary>
        public static object ResolveBackgroundBaseMediumLowBrush2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlBackgroundBaseMediumLowBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// First of four methods (this one plus Second, Third and Fourth) that resolve
        /// SystemControlForegroundChromeWhiteBrush with the same static lookup. Retargeting one of
        /// them to another key leaves the other three unchanged.
        /// </summary>
        public static object ResolveForegroundChromeWhiteBrush(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlForegroundChromeWhiteBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveForegroundChromeWhiteBrushSecond(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlForegroundChromeWhiteBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveForegroundChromeWhiteBrushThird(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlForegroundChromeWhiteBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveForegroundChromeWhiteBrushFourth(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlForegroundChromeWhiteBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// Begins a series of thirteen methods, from ResolveTransparentBrush2 through
        /// ResolveTransparentBrushThirteenth2, that each resolve SystemControlTransparentBrush
        /// statically. Because every method carries its own copy of the key, editing one changes
        /// only its own result.
        /// </summary>
        public static object ResolveTransparentBrush2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlTransparentBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveTransparentBrushSecond2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlTransparentBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveTransparentBrushThird2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlTransparentBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveTransparentBrushFourth2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlTransparentBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveTransparentBrushFifth2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlTransparentBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveTransparentBrushSixth2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlTransparentBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveTransparentBrushSeventh2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlTransparentBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveTransparentBrushEighth2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlTransparentBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// Static lookup of SystemControlForegroundAccentBrush. Since the value is fetched once, it
        /// does not follow accent changes the way the Bind methods' brushes do.
        /// </summary>
        public static object ResolveForegroundAccentBrush(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlForegroundAccentBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// Third SystemAccentColorLight1 builder, with the same construct, bind, return sequence as
        /// BindAccentLight1Brush. Five Light1 builders exist in total, up to
        /// BindAccentLight1BrushFifth.
        /// </summary>
        public static object BindAccentLight1BrushThird(IServiceProvider serviceProvider)
        {
            var brush = new SolidColorBrush();
            var binding = new DynamicResourceExtension((object)"SystemAccentColorLight1").ProvideValue(serviceProvider);
            brush.Bind(SolidColorBrush.ColorProperty, binding);
            return brush;
        }
        /// <summary>
        /// Third SystemAccentColorDark1 builder. As with every Bind method, the brush's color is
        /// unset until the dynamic binding supplies the resource value.
        /// </summary>
        public static object BindAccentDark1BrushThird(IServiceProvider serviceProvider)
        {
            var brush = new SolidColorBrush();
            var binding = new DynamicResourceExtension((object)"SystemAccentColorDark1").ProvideValue(serviceProvider);
            brush.Bind(SolidColorBrush.ColorProperty, binding);
            return brush;
        }
        /// <summary>
        /// Three methods resolve SystemControlDisabledChromeDisabledHighBrush: this one, Second and
        /// Third. All of them use the same one-time static lookup.
        /// </summary>
        public static object ResolveDisabledChromeDisabledHighBrush(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlDisabledChromeDisabledHighBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// Resolves SystemControlForegroundBaseMediumLowBrush, as do
        /// ResolveForegroundBaseMediumLowBrushSecond and Third.
        /// </summary>
        public static object ResolveForegroundBaseMediumLowBrush(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlForegroundBaseMediumLowBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// Static lookup of SystemControlForegroundBaseMediumBrush.
        /// ResolveForegroundBaseMediumBrushSecond2 resolves the same key.
        /// </summary>
        public static object ResolveForegroundBaseMediumBrush2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlForegroundBaseMediumBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveForegroundBaseMediumLowBrushSecond(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlForegroundBaseMediumLowBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveDisabledChromeDisabledHighBrushSecond(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlDisabledChromeDisabledHighBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// Second of the five HighlightAccent resolvers, identical in body to
        /// ResolveHighlightAccentBrush2.
        /// </summary>
        public static object ResolveHighlightAccentBrushSecond2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlHighlightAccentBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveHighlightAccentBrushThird(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlHighlightAccentBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveHighlightAccentBrushFourth(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlHighlightAccentBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveDisabledChromeDisabledHighBrushThird(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlDisabledChromeDisabledHighBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveForegroundBaseMediumLowBrushThird(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlForegroundBaseMediumLowBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveDisabledBaseMediumLowBrushSecond2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlDisabledBaseMediumLowBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// Single static lookup of SystemControlBackgroundAltHighBrush.
        /// </summary>
        public static object ResolveBackgroundAltHighBrush2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlBackgroundAltHighBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// Resolves SystemControlForegroundBaseHighBrush. ResolveForegroundBaseHighBrushSecond2
        /// returns the same key's value.
        /// </summary>
        public static object ResolveForegroundBaseHighBrush2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlForegroundBaseHighBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveDisabledBaseMediumLowBrushThird2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlDisabledBaseMediumLowBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// Continues the SystemControlTransparentBrush series; Ninth2 through Thirteenth2 repeat
        /// the same lookup.
        /// </summary>
        public static object ResolveTransparentBrushNinth2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlTransparentBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveTransparentBrushTenth2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlTransparentBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveTransparentBrushEleventh2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlTransparentBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveTransparentBrushTwelfth2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlTransparentBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveTransparentBrushThirteenth2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlTransparentBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// Static lookup of SystemControlHighlightBaseMediumLowBrush, the only method for this key.
        /// </summary>
        public static object ResolveHighlightBaseMediumLowBrush2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlHighlightBaseMediumLowBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveForegroundBaseMediumBrushSecond2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlForegroundBaseMediumBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// Static lookup of SystemControlHighlightBaseMediumHighBrush, likewise the only method for
        /// its key.
        /// </summary>
        public static object ResolveHighlightBaseMediumHighBrush2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlHighlightBaseMediumHighBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveForegroundBaseHighBrushSecond2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlForegroundBaseHighBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveDisabledBaseMediumLowBrushFourth2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlDisabledBaseMediumLowBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveHighlightAccentBrushFifth(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlHighlightAccentBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// Fourth SystemAccentColorLight1 builder. It returns a fresh brush whose color tracks the
        /// resource through its own binding.
        /// </summary>
        public static object BindAccentLight1BrushFourth(IServiceProvider serviceProvider)
        {
            var brush = new SolidColorBrush();
            var binding = new DynamicResourceExtension((object)"SystemAccentColorLight1").ProvideValue(serviceProvider);
            brush.Bind(SolidColorBrush.ColorProperty, binding);
            return brush;
        }
        /// <summary>
        /// Fourth SystemAccentColorDark1 builder, with steps identical to the others of its kind.
        /// </summary>
        public static object BindAccentDark1BrushFourth(IServiceProvider serviceProvider)
        {
            var brush = new SolidColorBrush();
            var binding = new DynamicResourceExtension((object)"SystemAccentColorDark1").ProvideValue(serviceProvider);
            brush.Bind(SolidColorBrush.ColorProperty, binding);
            return brush;
        }
        /// <summary>
        /// Resolves SystemControlDisabledBaseLowBrush, which is a different key from the
        /// DisabledBaseMediumLow one used by six other methods.
        /// </summary>
        public static object ResolveDisabledBaseLowBrush2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlDisabledBaseLowBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// First of four methods resolving SystemControlHighlightBaseHighBrush: this one plus
        /// Second, Third and Fourth.
        /// </summary>
        public static object ResolveHighlightBaseHighBrush2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlHighlightBaseHighBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// Last SystemAccentColorLight1 builder, making five brushes for this key counting all
        /// callers' separate calls.
        /// </summary>
        public static object BindAccentLight1BrushFifth(IServiceProvider serviceProvider)
        {
            var brush = new SolidColorBrush();
            var binding = new DynamicResourceExtension((object)"SystemAccentColorLight1").ProvideValue(serviceProvider);
            brush.Bind(SolidColorBrush.ColorProperty, binding);
            return brush;
        }
        /// <summary>
        /// Last SystemAccentColorDark1 builder, matching the Light1 count of five.
        /// </summary>
        public static object BindAccentDark1BrushFifth(IServiceProvider serviceProvider)
        {
            var brush = new SolidColorBrush();
            var binding = new DynamicResourceExtension((object)"SystemAccentColorDark1").ProvideValue(serviceProvider);
            brush.Bind(SolidColorBrush.ColorProperty, binding);
            return brush;
        }
        public static object ResolveDisabledBaseMediumLowBrushFifth2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlDisabledBaseMediumLowBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveHighlightBaseHighBrushSecond(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlHighlightBaseHighBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveHighlightBaseHighBrushThird(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlHighlightBaseHighBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveHighlightBaseHighBrushFourth(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlHighlightBaseHighBrush" }.ProvideValue(serviceProvider);
        }
        public static object ResolveDisabledBaseMediumLowBrushSixth2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlDisabledBaseMediumLowBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// Resolves SystemControlHighlightAltChromeWhiteBrush. Note that it differs from the key in
        /// the next method only by the "Alt" part.
        /// </summary>
        public static object ResolveHighlightAltChromeWhiteBrush2(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlHighlightAltChromeWhiteBrush" }.ProvideValue(serviceProvider);
        }
        /// <summary>
        /// Resolves SystemControlHighlightChromeWhiteBrush, a separate key from the Alt variant
        /// above. Swapping the two keys would change which resource each caller receives.
        /// </summary>
        public static object ResolveHighlightChromeWhiteBrush(IServiceProvider serviceProvider)
        {
            return new StaticResourceExtension() { ResourceKey = (object)"SystemControlHighlightChromeWhiteBrush" }.ProvideValue(serviceProvider);
        }
        }
    }
}
