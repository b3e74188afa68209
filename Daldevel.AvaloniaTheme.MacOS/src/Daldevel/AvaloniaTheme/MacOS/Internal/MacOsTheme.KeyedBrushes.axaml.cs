/*
 * Supplies the theme's XAML with brush values through static builder methods that each take the
 * XAML service provider and return an object. Most builders hand a fixed resource key to
 * StaticResource. The accent builders instead create a new SolidColorBrush whose Color is bound to
 * a dynamic resource, so that brush follows later changes to the color resource. Builders that
 * share a key also share one constant, so editing a constant retargets every builder that uses it.
 * The class holds only constants, and nothing here requires the builders to be called in any
 * particular order.
 */
using System;
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Styling;
using Daldevel.AvaloniaControls;

namespace Daldevel.AvaloniaTheme.MacOS.Internal;

partial class MacOsTheme : Styles
{
    private static partial class XamlResourceBuilders
    {
        /// <summary>
        /// Keys used by more than one builder are kept as constants. ForegroundBaseHighKey alone
        /// feeds nine builders, DisabledBaseMediumLowKey four, and TransparentKey twenty-nine, so a
        /// typo in one of these strings breaks every builder that uses it.
        /// </summary>
        private const string ForegroundBaseHighKey = "SystemControlForegroundBaseHighBrush";
        private const string DisabledBaseMediumLowKey = "SystemControlDisabledBaseMediumLowBrush";
        private const string TransparentKey = "SystemControlTransparentBrush";
        private const string BackgroundBaseMediumLowKey = "SystemControlBackgroundBaseMediumLowBrush";
        private const string HighlightAccentKey = "SystemControlHighlightAccentBrush";
        private const string HighlightAltChromeWhiteKey = "SystemControlHighlightAltChromeWhiteBrush";
        /// <summary>
        /// Unlike the keys above, which go to StaticResource, these two are passed only to
        /// AccentColorBrush, where the resource they name is bound as the brush's Color. They must
        /// therefore resolve to a Color value, not to a brush.
        /// </summary>
        private const string AccentDark1Key = "SystemAccentColorDark1";
        private const string AccentLight1Key = "SystemAccentColorLight1";

        /// <summary>
        /// Builds a brush whose color is looked up by colorKey, instead of returning a stored
        /// brush. Each call creates a new SolidColorBrush. Two builders with the same key, such as
        /// CreateAccentDark1ColorBrush1 and CreateAccentDark1ColorBrush2, therefore never return
        /// the same instance, and changing one returned brush does not affect another.
        /// </summary>
        private static object AccentColorBrush(IServiceProvider serviceProvider, string colorKey)
        {
            var brush = new SolidColorBrush();
            // ProvideValue uses the service provider to produce a binding to the dynamic resource
            // rather than the color it currently holds. This binding is what lets later changes to
            // that resource reach the brush.
            var binding = new DynamicResourceExtension(colorKey).ProvideValue(serviceProvider);
            // Binding ColorProperty, rather than assigning a color once, keeps the brush in step
            // with the resource. Without this call the brush would keep the default color a new
            // SolidColorBrush starts with.
            brush.Bind(SolidColorBrush.ColorProperty, binding);
            return brush;
        }

        /// <summary>
        /// Each builder from here on passes only its key to StaticResource or AccentColorBrush.
        /// Builders whose names differ only by the trailing number, such as
        /// ForegroundBaseHighBrush1 to ForegroundBaseHighBrush9, behave identically.
        /// </summary>
        public static object ForegroundBaseHighBrush1(IServiceProvider serviceProvider) => StaticResource(serviceProvider, ForegroundBaseHighKey);
        public static object ForegroundBaseHighBrush2(IServiceProvider serviceProvider) => StaticResource(serviceProvider, ForegroundBaseHighKey);
        public static object ForegroundBaseHighBrush3(IServiceProvider serviceProvider) => StaticResource(serviceProvider, ForegroundBaseHighKey);
        /// <summary>
        /// The DisabledBaseMediumLowKey builders are interleaved with the foreground ones after
        /// every third entry. The fourth one sits further down, next to the highlight keys.
        /// </summary>
        public static object DisabledBaseMediumLowBrush1(IServiceProvider serviceProvider) => StaticResource(serviceProvider, DisabledBaseMediumLowKey);
        public static object ForegroundBaseHighBrush4(IServiceProvider serviceProvider) => StaticResource(serviceProvider, ForegroundBaseHighKey);
        public static object ForegroundBaseHighBrush5(IServiceProvider serviceProvider) => StaticResource(serviceProvider, ForegroundBaseHighKey);
        public static object ForegroundBaseHighBrush6(IServiceProvider serviceProvider) => StaticResource(serviceProvider, ForegroundBaseHighKey);
        public static object DisabledBaseMediumLowBrush2(IServiceProvider serviceProvider) => StaticResource(serviceProvider, DisabledBaseMediumLowKey);
        public static object ForegroundBaseHighBrush7(IServiceProvider serviceProvider) => StaticResource(serviceProvider, ForegroundBaseHighKey);
        public static object ForegroundBaseHighBrush8(IServiceProvider serviceProvider) => StaticResource(serviceProvider, ForegroundBaseHighKey);
        public static object ForegroundBaseHighBrush9(IServiceProvider serviceProvider) => StaticResource(serviceProvider, ForegroundBaseHighKey);
        public static object DisabledBaseMediumLowBrush3(IServiceProvider serviceProvider) => StaticResource(serviceProvider, DisabledBaseMediumLowKey);
        /// <summary>
        /// TransparentKey backs TransparentBrush1 through TransparentBrush29. The first twenty-four
        /// form this unbroken run, and the remaining five are scattered among the accent builders
        /// below.
        /// </summary>
        public static object TransparentBrush1(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush2(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush3(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush4(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush5(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush6(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush7(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush8(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush9(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush10(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush11(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush12(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush13(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush14(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush15(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush16(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush17(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush18(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush19(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush20(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush21(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush22(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush23(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush24(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        /// <summary>
        /// These three keys are written inline because each is used by a single builder here.
        /// Reusing one of them elsewhere would mean repeating the literal or introducing a
        /// constant.
        /// </summary>
        public static object ForegroundBaseMediumBrush(IServiceProvider serviceProvider) => StaticResource(serviceProvider, "SystemControlForegroundBaseMediumBrush");
        public static object HighlightBaseMediumHighBrush(IServiceProvider serviceProvider) => StaticResource(serviceProvider, "SystemControlHighlightBaseMediumHighBrush");
        public static object HighlightBaseHighBrush(IServiceProvider serviceProvider) => StaticResource(serviceProvider, "SystemControlHighlightBaseHighBrush");
        public static object DisabledBaseMediumLowBrush4(IServiceProvider serviceProvider) => StaticResource(serviceProvider, DisabledBaseMediumLowKey);
        /// <summary>
        /// From here, accent builders alternate with StaticResource ones. Each CreateAccent builder
        /// returns a fresh bound brush on every call. The StaticResource builders return whatever
        /// StaticResource yields for their key.
        /// </summary>
        public static object CreateAccentDark1ColorBrush1(IServiceProvider serviceProvider) => AccentColorBrush(serviceProvider, AccentDark1Key);
        public static object CreateAccentLight1ColorBrush1(IServiceProvider serviceProvider) => AccentColorBrush(serviceProvider, AccentLight1Key);
        public static object TransparentBrush25(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        /// <summary>
        /// Another inline key, used only by this builder.
        /// </summary>
        public static object ForegroundAccentBrush(IServiceProvider serviceProvider) => StaticResource(serviceProvider, "SystemControlForegroundAccentBrush");
        public static object CreateAccentLight1ColorBrush2(IServiceProvider serviceProvider) => AccentColorBrush(serviceProvider, AccentLight1Key);
        public static object CreateAccentDark1ColorBrush2(IServiceProvider serviceProvider) => AccentColorBrush(serviceProvider, AccentDark1Key);
        public static object TransparentBrush26(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush27(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object TransparentBrush28(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        /// <summary>
        /// This group runs BackgroundBaseMediumLow, Transparent, HighlightAccent, then the Light1
        /// and Dark1 accent brushes. Here Light1 comes before Dark1, the reverse of the pair at
        /// CreateAccentDark1ColorBrush1.
        /// </summary>
        public static object BackgroundBaseMediumLowBrush1(IServiceProvider serviceProvider) => StaticResource(serviceProvider, BackgroundBaseMediumLowKey);
        public static object TransparentBrush29(IServiceProvider serviceProvider) => StaticResource(serviceProvider, TransparentKey);
        public static object HighlightAccentBrush1(IServiceProvider serviceProvider) => StaticResource(serviceProvider, HighlightAccentKey);
        public static object CreateAccentLight1ColorBrush3(IServiceProvider serviceProvider) => AccentColorBrush(serviceProvider, AccentLight1Key);
        public static object CreateAccentDark1ColorBrush3(IServiceProvider serviceProvider) => AccentColorBrush(serviceProvider, AccentDark1Key);
        /// <summary>
        /// This group repeats the key order of the group above, minus the transparent entry.
        /// BackgroundBaseMediumLowBrush3 then starts a third run that goes straight on to the white
        /// highlight builders.
        /// </summary>
        public static object BackgroundBaseMediumLowBrush2(IServiceProvider serviceProvider) => StaticResource(serviceProvider, BackgroundBaseMediumLowKey);
        public static object HighlightAccentBrush2(IServiceProvider serviceProvider) => StaticResource(serviceProvider, HighlightAccentKey);
        public static object CreateAccentLight1ColorBrush4(IServiceProvider serviceProvider) => AccentColorBrush(serviceProvider, AccentLight1Key);
        public static object CreateAccentDark1ColorBrush4(IServiceProvider serviceProvider) => AccentColorBrush(serviceProvider, AccentDark1Key);
        public static object BackgroundBaseMediumLowBrush3(IServiceProvider serviceProvider) => StaticResource(serviceProvider, BackgroundBaseMediumLowKey);
        /// <summary>
        /// The six HighlightAltChromeWhite builders close the list. All of them give StaticResource
        /// the same HighlightAltChromeWhiteKey argument, so they are interchangeable apart from
        /// their names.
        /// </summary>
        public static object HighlightAltChromeWhiteBrush1(IServiceProvider serviceProvider) => StaticResource(serviceProvider, HighlightAltChromeWhiteKey);
        public static object HighlightAltChromeWhiteBrush2(IServiceProvider serviceProvider) => StaticResource(serviceProvider, HighlightAltChromeWhiteKey);
        public static object HighlightAltChromeWhiteBrush3(IServiceProvider serviceProvider) => StaticResource(serviceProvider, HighlightAltChromeWhiteKey);
        public static object HighlightAltChromeWhiteBrush4(IServiceProvider serviceProvider) => StaticResource(serviceProvider, HighlightAltChromeWhiteKey);
        public static object HighlightAltChromeWhiteBrush5(IServiceProvider serviceProvider) => StaticResource(serviceProvider, HighlightAltChromeWhiteKey);
        public static object HighlightAltChromeWhiteBrush6(IServiceProvider serviceProvider) => StaticResource(serviceProvider, HighlightAltChromeWhiteKey);
    }
}
