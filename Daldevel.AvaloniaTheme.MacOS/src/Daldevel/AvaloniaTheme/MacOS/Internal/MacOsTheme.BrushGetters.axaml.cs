/*
 * Supplies the theme's brush resources as factory methods that each take the XAML service provider
 * and return an object. Three patterns recur. Some methods build a new SolidColorBrush whose Color
 * is read once from a named color resource through StaticResourceExtension. Others build a new
 * brush whose Color is bound through DynamicResourceExtension, so it tracks later resource
 * changes. The rest hand back an existing named brush resource without wrapping it. A few builders
 * use fixed ARGB literals and ignore the provider, and every method suffixed Alt, AltTwo,
 * AltThree, AltFour or AltFive has the same body as the method without the suffix.
 */
using Avalonia;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;

namespace Daldevel.AvaloniaTheme.MacOS.Internal
{
    partial class MacOsTheme : global::Avalonia.Styling.Styles
    {
        private partial class XamlResourceBuilders
        {
            /// <summary>
            /// Resolves SystemBaseMediumColor once, using param as the lookup context, and wraps it
            /// in a fresh brush. The cast needs the resolved value to be a boxed Color; a null or
            /// any other type makes the cast throw.
            /// </summary>
            public static global::System.Object BuildBaseMediumColorBrush(global::System.IServiceProvider param)
            {
                return new SolidColorBrush
                {
                    Color = (Color)new StaticResourceExtension("SystemBaseMediumColor").ProvideValue(param)
                };
            }
            /// <summary>
            /// Same static pattern for SystemChromeBlackMediumLowColor. Color is a struct copied
            /// into the brush at build time, so a later change to that resource does not reach
            /// brushes already built.
            /// </summary>
            public static global::System.Object BuildChromeBlackMediumLowColorBrush(global::System.IServiceProvider param)
            {
                return new SolidColorBrush
                {
                    Color = (Color)new StaticResourceExtension("SystemChromeBlackMediumLowColor").ProvideValue(param)
                };
            }
            /// <summary>
            /// Each call returns a new brush for SystemErrorTextColor, so a caller can change that
            /// brush without affecting brushes handed to other consumers.
            /// </summary>
            public static global::System.Object BuildErrorTextColorBrush(global::System.IServiceProvider param)
            {
                return new SolidColorBrush
                {
                    Color = (Color)new StaticResourceExtension("SystemErrorTextColor").ProvideValue(param)
                };
            }
            /// <summary>
            /// FromUInt32 reads ARGB, so alpha 0xff with zero RGB is opaque black. The brush
            /// Opacity of 0.36 then scales it, giving a painted alpha of about 0.36 × 255 ≈ 92.
            /// param is not used.
            /// </summary>
            public static global::System.Object BuildBlackTranslucentBrush(global::System.IServiceProvider param)
            {
                return new SolidColorBrush
                {
                    Color = global::Avalonia.Media.Color.FromUInt32(0xff000000),
                    Opacity = 0.36
                };
            }
            /// <summary>
            /// Static read of SystemListMediumColor into a new brush; the color will not follow
            /// later changes to that resource.
            /// </summary>
            public static global::System.Object BuildListMediumColorBrush(global::System.IServiceProvider param)
            {
                return new SolidColorBrush
                {
                    Color = (Color)new StaticResourceExtension("SystemListMediumColor").ProvideValue(param)
                };
            }
            /// <summary>
            /// Same body as BuildListMediumColorBrush, but each call still creates its own brush,
            /// so the two never share an instance.
            /// </summary>
            public static global::System.Object BuildListMediumColorBrushAlt(global::System.IServiceProvider param)
            {
                return new SolidColorBrush
                {
                    Color = (Color)new StaticResourceExtension("SystemListMediumColor").ProvideValue(param)
                };
            }
            /// <summary>
            /// Creates the brush empty and binds its Color instead of assigning it, so the color
            /// follows SystemAccentColor when that resource changes after the brush is built.
            /// </summary>
            public static global::System.Object BuildAccentColorBinding(global::System.IServiceProvider param)
            {
                var brush = new SolidColorBrush();
                // DynamicResourceExtension.ProvideValue yields a binding rather than a Color
                // value. That is why it goes through Bind on ColorProperty, where the static
                // builders use the Color setter with a cast.
                brush.Bind(SolidColorBrush.ColorProperty, new DynamicResourceExtension("SystemAccentColor").ProvideValue(param));
                return brush;
            }
            /// <summary>
            /// Same accent binding as BuildAccentColorBinding, with a fixed Opacity added
            /// afterwards.
            /// </summary>
            public static global::System.Object BuildAccentColorBindingSixtyOpacity(global::System.IServiceProvider param)
            {
                var brush = new SolidColorBrush();
                brush.Bind(SolidColorBrush.ColorProperty, new DynamicResourceExtension("SystemAccentColor").ProvideValue(param));
                // Opacity is a separate property from the bound Color, so it stays at 0.6 whenever
                // the accent color updates. An opaque accent ends up painted at about 0.6 × 255 ≈
                // 153 alpha.
                brush.Opacity = 0.6;
                return brush;
            }
            /// <summary>
            /// Same as the 0.6 variant except for the opacity factor.
            /// </summary>
            public static global::System.Object BuildAccentColorBindingEightyOpacity(global::System.IServiceProvider param)
            {
                var brush = new SolidColorBrush();
                brush.Bind(SolidColorBrush.ColorProperty, new DynamicResourceExtension("SystemAccentColor").ProvideValue(param));
                // With an opaque accent this gives about 0.8 × 255 ≈ 204 alpha; the binding can
                // change the color but not this factor.
                brush.Opacity = 0.8;
                return brush;
            }
            /// <summary>
            /// Static read of SystemChromeWhiteColor into a new brush.
            /// </summary>
            public static global::System.Object BuildChromeWhiteColorBrush(global::System.IServiceProvider param)
            {
                return new SolidColorBrush
                {
                    Color = (Color)new StaticResourceExtension("SystemChromeWhiteColor").ProvideValue(param)
                };
            }
            /// <summary>
            /// In ARGB, 0x00ffffff has alpha 0x00 and all three color channels at 0xff, so the
            /// brush paints fully transparent even though its channels are white. param is not
            /// used.
            /// </summary>
            public static global::System.Object BuildWhiteBrush(global::System.IServiceProvider param)
            {
                return new SolidColorBrush
                {
                    Color = global::Avalonia.Media.Color.FromUInt32(0x00ffffff)
                };
            }
            /// <summary>
            /// Same body as BuildWhiteBrush; a separate instance is created on each call.
            /// </summary>
            public static global::System.Object BuildWhiteBrushAlt(global::System.IServiceProvider param)
            {
                return new SolidColorBrush
                {
                    Color = global::Avalonia.Media.Color.FromUInt32(0x00ffffff)
                };
            }
            /// <summary>
            /// Static read of SystemChromeMediumLowColor into a new brush.
            /// </summary>
            public static global::System.Object BuildChromeMediumLowColorBrush(global::System.IServiceProvider param)
            {
                return new SolidColorBrush
                {
                    Color = (Color)new StaticResourceExtension("SystemChromeMediumLowColor").ProvideValue(param)
                };
            }
            /// <summary>
            /// Unlike the Build methods, returns the result of the
            /// SystemControlPageTextBaseMediumBrush lookup directly, with no new brush and no cast.
            /// The caller therefore receives whatever type that resource holds.
            /// </summary>
            public static global::System.Object GetPageTextBaseMediumBrush(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlPageTextBaseMediumBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as BuildWhiteBrush: transparent white, and param is ignored.
            /// </summary>
            public static global::System.Object BuildWhiteBrushAltTwo(global::System.IServiceProvider param)
            {
                return new SolidColorBrush
                {
                    Color = global::Avalonia.Media.Color.FromUInt32(0x00ffffff)
                };
            }
            /// <summary>
            /// Same body as BuildWhiteBrush; each call allocates its own brush.
            /// </summary>
            public static global::System.Object BuildWhiteBrushAltThree(global::System.IServiceProvider param)
            {
                return new SolidColorBrush
                {
                    Color = global::Avalonia.Media.Color.FromUInt32(0x00ffffff)
                };
            }
            /// <summary>
            /// Static read of SystemRegionColor. The cast rule from BuildBaseMediumColorBrush
            /// applies here as well.
            /// </summary>
            public static global::System.Object BuildRegionColorBrush(global::System.IServiceProvider param)
            {
                return new SolidColorBrush
                {
                    Color = (Color)new StaticResourceExtension("SystemRegionColor").ProvideValue(param)
                };
            }
            /// <summary>
            /// Returns the SystemControlBackgroundAccentBrush resource as resolved at call time,
            /// not a newly built brush.
            /// </summary>
            public static global::System.Object GetBackgroundAccentBrush(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlBackgroundAccentBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Dynamic binding like BuildAccentColorBinding, but to SystemAccentColorLight1, so the
            /// brush follows that resource instead.
            /// </summary>
            public static global::System.Object BuildAccentColorLight1Binding(global::System.IServiceProvider param)
            {
                var brush = new SolidColorBrush();
                brush.Bind(SolidColorBrush.ColorProperty, new DynamicResourceExtension("SystemAccentColorLight1").ProvideValue(param));
                return brush;
            }
            /// <summary>
            /// Dynamic binding to SystemAccentColorDark1; it has no opacity of its own.
            /// </summary>
            public static global::System.Object BuildAccentColorDark1Binding(global::System.IServiceProvider param)
            {
                var brush = new SolidColorBrush();
                brush.Bind(SolidColorBrush.ColorProperty, new DynamicResourceExtension("SystemAccentColorDark1").ProvideValue(param));
                return brush;
            }
            /// <summary>
            /// Passes through the SystemControlBackgroundBaseLowBrush lookup result unchanged.
            /// </summary>
            public static global::System.Object GetBackgroundBaseLowBrush(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlBackgroundBaseLowBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Passes through the SystemControlBackgroundChromeWhiteBrush lookup result.
            /// </summary>
            public static global::System.Object GetBackgroundChromeWhiteBrush(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlBackgroundChromeWhiteBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetBackgroundChromeWhiteBrush.
            /// </summary>
            public static global::System.Object GetBackgroundChromeWhiteBrushAlt(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlBackgroundChromeWhiteBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetBackgroundChromeWhiteBrush.
            /// </summary>
            public static global::System.Object GetBackgroundChromeWhiteBrushAltTwo(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlBackgroundChromeWhiteBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Passes through the SystemControlDisabledBaseMediumLowBrush lookup result.
            /// </summary>
            public static global::System.Object GetDisabledBaseMediumLowBrush(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlDisabledBaseMediumLowBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Passes through the SystemControlForegroundTransparentBrush lookup result.
            /// </summary>
            public static global::System.Object GetForegroundTransparentBrush(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlForegroundTransparentBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetForegroundTransparentBrush.
            /// </summary>
            public static global::System.Object GetForegroundTransparentBrushAlt(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlForegroundTransparentBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Passes through the SystemControlHighlightTransparentBrush lookup result.
            /// </summary>
            public static global::System.Object GetHighlightTransparentBrush(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlHighlightTransparentBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Passes through the SystemControlDisabledTransparentBrush lookup result.
            /// </summary>
            public static global::System.Object GetDisabledTransparentBrush(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlDisabledTransparentBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetBackgroundBaseLowBrush.
            /// </summary>
            public static global::System.Object GetBackgroundBaseLowBrushAlt(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlBackgroundBaseLowBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Reads SystemBaseHighColor statically into a new brush at Opacity 0.1. That color's
            /// alpha is scaled by 0.1, so an opaque color paints at about 26 of 255. The opacity
            /// belongs to this new brush only, and the named color itself is unchanged.
            /// </summary>
            public static global::System.Object BuildBaseHighColorBrushTranslucent(global::System.IServiceProvider param)
            {
                return new SolidColorBrush
                {
                    Color = (Color)new StaticResourceExtension("SystemBaseHighColor").ProvideValue(param),
                    Opacity = 0.1
                };
            }
            /// <summary>
            /// Passes through the SystemControlBackgroundBaseMediumLowBrush lookup result.
            /// </summary>
            public static global::System.Object GetBackgroundBaseMediumLowBrush(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlBackgroundBaseMediumLowBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetBackgroundBaseLowBrush.
            /// </summary>
            public static global::System.Object GetBackgroundBaseLowBrushAltTwo(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlBackgroundBaseLowBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Passes through the SystemControlForegroundBaseHighBrush lookup result.
            /// </summary>
            public static global::System.Object GetForegroundBaseHighBrush(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlForegroundBaseHighBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Passes through the SystemControlHighlightBaseHighBrush lookup result.
            /// </summary>
            public static global::System.Object GetHighlightBaseHighBrush(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlHighlightBaseHighBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetHighlightBaseHighBrush.
            /// </summary>
            public static global::System.Object GetHighlightBaseHighBrushAlt(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlHighlightBaseHighBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetDisabledBaseMediumLowBrush.
            /// </summary>
            public static global::System.Object GetDisabledBaseMediumLowBrushAlt(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlDisabledBaseMediumLowBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetForegroundTransparentBrush.
            /// </summary>
            public static global::System.Object GetForegroundTransparentBrushAltTwo(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlForegroundTransparentBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetForegroundTransparentBrush.
            /// </summary>
            public static global::System.Object GetForegroundTransparentBrushAltThree(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlForegroundTransparentBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetHighlightTransparentBrush.
            /// </summary>
            public static global::System.Object GetHighlightTransparentBrushAlt(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlHighlightTransparentBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetDisabledTransparentBrush.
            /// </summary>
            public static global::System.Object GetDisabledTransparentBrushAlt(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlDisabledTransparentBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetBackgroundBaseLowBrush.
            /// </summary>
            public static global::System.Object GetBackgroundBaseLowBrushAltThree(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlBackgroundBaseLowBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as BuildBaseHighColorBrushTranslucent, with its own new brush at Opacity
            /// 0.1 on each call.
            /// </summary>
            public static global::System.Object BuildBaseHighColorBrushTranslucentAlt(global::System.IServiceProvider param)
            {
                return new SolidColorBrush
                {
                    Color = (Color)new StaticResourceExtension("SystemBaseHighColor").ProvideValue(param),
                    Opacity = 0.1
                };
            }
            /// <summary>
            /// Same body as GetBackgroundBaseMediumLowBrush.
            /// </summary>
            public static global::System.Object GetBackgroundBaseMediumLowBrushAlt(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlBackgroundBaseMediumLowBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetBackgroundBaseLowBrush.
            /// </summary>
            public static global::System.Object GetBackgroundBaseLowBrushAltFour(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlBackgroundBaseLowBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetForegroundBaseHighBrush.
            /// </summary>
            public static global::System.Object GetForegroundBaseHighBrushAlt(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlForegroundBaseHighBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetHighlightBaseHighBrush.
            /// </summary>
            public static global::System.Object GetHighlightBaseHighBrushAltTwo(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlHighlightBaseHighBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetHighlightBaseHighBrush.
            /// </summary>
            public static global::System.Object GetHighlightBaseHighBrushAltThree(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlHighlightBaseHighBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetDisabledBaseMediumLowBrush.
            /// </summary>
            public static global::System.Object GetDisabledBaseMediumLowBrushAltTwo(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlDisabledBaseMediumLowBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetForegroundTransparentBrush.
            /// </summary>
            public static global::System.Object GetForegroundTransparentBrushAltFour(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlForegroundTransparentBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetForegroundTransparentBrush.
            /// </summary>
            public static global::System.Object GetForegroundTransparentBrushAltFive(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlForegroundTransparentBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetHighlightTransparentBrush.
            /// </summary>
            public static global::System.Object GetHighlightTransparentBrushAltTwo(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlHighlightTransparentBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetDisabledTransparentBrush.
            /// </summary>
            public static global::System.Object GetDisabledTransparentBrushAltTwo(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlDisabledTransparentBrush")
                .ProvideValue(param);
            }
            /// <summary>
            /// Same body as GetBackgroundBaseLowBrush, resolved at call time through param like
            /// every other getter here.
            /// </summary>
            public static global::System.Object GetBackgroundBaseLowBrushAltFive(global::System.IServiceProvider param)
            {
                return new StaticResourceExtension("SystemControlBackgroundBaseLowBrush")
                .ProvideValue(param);
            }
        }
    }
}
