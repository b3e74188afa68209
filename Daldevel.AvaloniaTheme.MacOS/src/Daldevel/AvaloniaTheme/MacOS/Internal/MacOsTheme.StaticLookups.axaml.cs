/*
 * Resolves theme resources for the macOS theme's XAML by key, through one-line accessor methods
 * that each pass a fixed key string to a shared helper. Each accessor takes the caller's
 * IServiceProvider. ProvideStaticResource turns that provider into a context with CreateContext,
 * then asks a fresh StaticResourceExtension for the value stored under the key. Nothing is cached
 * between calls, so every call repeats the lookup against whatever resources the supplied context
 * can reach. Many accessors differ only in their numeric suffix and pass an identical key, so for
 * the same context they resolve the same key in the same way.
 */
using System;
using Avalonia.Styling;
using Avalonia.Markup.Xaml.MarkupExtensions;

namespace Daldevel.AvaloniaTheme.MacOS.Internal {

    internal partial class MacOsTheme : Styles
    {
        private partial class XamlResourceBuilders
        {
            /// <summary>
            /// Every accessor below funnels through here. The key string is passed on unchecked, so
            /// a misspelt or absent key surfaces only when StaticResourceExtension tries to resolve
            /// it, not when the class loads. The result is typed as object, and callers must cast
            /// it to the brush or value type they expect.
            /// </summary>
            private static object ProvideStaticResource(IServiceProvider serviceProvider, string resourceKey)
            {
                // ProvideValue receives the context built by CreateContext rather than
                // serviceProvider itself, so the lookup scope is whatever that context exposes.
                var context = CreateContext(serviceProvider);
                // A new extension instance is built per call and then dropped, so repeated or
                // concurrent calls share no extension state. ResourceKey must be set in the
                // initializer before ProvideValue runs, because the extension resolves whatever
                // key it holds at that moment.
                return new StaticResourceExtension { ResourceKey = resourceKey }.ProvideValue(context);
            }

            /// <summary>
            /// Six other accessors pass this same SystemControlHighlightAltBaseHighBrush key: the
            /// suffixes 22, 32, 4, 5, 6 and 7. They are interchangeable, and editing the key string
            /// here changes only this method, not its siblings.
            /// </summary>
            public static object ResolveHighlightAltBaseHighBrush3(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightAltBaseHighBrush");
            /// <summary>
            /// The only accessor for SystemControlPageTextBaseHighBrush. The related
            /// PageTextBaseMedium key is handled by two accessors further down.
            /// </summary>
            public static object ResolvePageTextBaseHighBrush(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlPageTextBaseHighBrush");
            public static object ResolveHighlightAltBaseHighBrush22(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightAltBaseHighBrush");
            /// <summary>
            /// Shares its key with the 22 and 32 suffixed ForegroundBaseMedium accessors, so all
            /// three resolve the same resource for a given context.
            /// </summary>
            public static object ResolveForegroundBaseMediumBrush5(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseMediumBrush");
            /// <summary>
            /// Paired with the 22 suffix further down, which passes the identical
            /// HighlightBaseMediumHigh key.
            /// </summary>
            public static object ResolveHighlightBaseMediumHighBrush3(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightBaseMediumHighBrush");
            public static object ResolveHighlightBaseMediumBrush2(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightBaseMediumBrush");
            /// <summary>
            /// Paired with the 22 suffix further down. Both resolve
            /// SystemControlDisabledBaseLowBrush.
            /// </summary>
            public static object ResolveDisabledBaseLowBrush3(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlDisabledBaseLowBrush");
            /// <summary>
            /// The suffixes 22 and 3 further down pass this same ForegroundBaseMediumHigh key,
            /// giving three equivalent accessors.
            /// </summary>
            public static object ResolveForegroundBaseMediumHighBrush2(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseMediumHighBrush");
            /// <summary>
            /// The first of seven accessors for SystemControlDisabledBaseMediumLowBrush, with the
            /// suffixes 5, 22, 32, 42, 52, 6 and 7. A change meant for all of them must be repeated
            /// in each.
            /// </summary>
            public static object ResolveDisabledBaseMediumLowBrush5(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
            /// <summary>
            /// This accessor and the next pass the same key, so either can be called with identical
            /// effect.
            /// </summary>
            public static object ResolveHighlightAltBaseMediumHighBrush(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightAltBaseMediumHighBrush");
            public static object ResolveHighlightAltBaseMediumHighBrush2(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightAltBaseMediumHighBrush");
            /// <summary>
            /// The transient background and border keys come in three matching pairs: this pair,
            /// the suffix 2 pair and the suffix 3 pair. Each pair resolves the same two keys.
            /// </summary>
            public static object ResolveTransientBackgroundBrush(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransientBackgroundBrush");
            public static object ResolveTransientBorderBrush(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransientBorderBrush");
            /// <summary>
            /// The first of eighteen accessors for SystemControlTransparentBrush, the most repeated
            /// key in this class. Suffixes 5, 22, 32, 42, 52, 6 and 7 are spread through the class,
            /// and 8 to 18 form a run at the end.
            /// </summary>
            public static object ResolveTransparentBrush5(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransparentBrush");
            /// <summary>
            /// The list highlight keys, low and medium, each appear in exactly one accessor, here
            /// and on the next line.
            /// </summary>
            public static object ResolveHighlightListLowBrush2(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightListLowBrush");
            public static object ResolveHighlightListMediumBrush2(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightListMediumBrush");
            public static object ResolveTransparentBrush22(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransparentBrush");
            /// <summary>
            /// The first of thirteen accessors for SystemControlForegroundBaseHighBrush. The others
            /// are the suffixes 22, 32, 42, 52 and 6 to 13.
            /// </summary>
            public static object ResolveForegroundBaseHighBrush5(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");
            public static object ResolveHighlightAltBaseHighBrush32(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightAltBaseHighBrush");
            public static object ResolveHighlightAltBaseHighBrush4(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightAltBaseHighBrush");
            public static object ResolveDisabledBaseMediumLowBrush22(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
            public static object ResolveForegroundBaseMediumHighBrush22(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseMediumHighBrush");
            /// <summary>
            /// Three consecutive accessors, with the suffixes 5, 6 and 7, repeat the
            /// HighlightAltBaseHigh key already used above. The suffix picks the method, not the
            /// resource.
            /// </summary>
            public static object ResolveHighlightAltBaseHighBrush5(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightAltBaseHighBrush");
            public static object ResolveHighlightAltBaseHighBrush6(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightAltBaseHighBrush");
            public static object ResolveHighlightAltBaseHighBrush7(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightAltBaseHighBrush");
            public static object ResolveDisabledBaseMediumLowBrush32(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
            public static object ResolveForegroundBaseMediumBrush22(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseMediumBrush");
            /// <summary>
            /// This accessor and the next both resolve SystemControlHighlightAltBaseMediumBrush.
            /// </summary>
            public static object ResolveHighlightAltBaseMediumBrush(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightAltBaseMediumBrush");
            public static object ResolveHighlightAltBaseMediumBrush2(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightAltBaseMediumBrush");
            public static object ResolveDisabledBaseMediumLowBrush42(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
            /// <summary>
            /// The second transient pair repeats the background and border keys resolved earlier.
            /// </summary>
            public static object ResolveTransientBackgroundBrush2(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransientBackgroundBrush");
            public static object ResolveTransientBorderBrush2(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransientBorderBrush");
            public static object ResolveForegroundBaseHighBrush22(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");
            public static object ResolveForegroundBaseHighBrush32(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");
            /// <summary>
            /// Paired with the suffix 2 accessor further down. Both resolve
            /// SystemControlDisabledChromeDisabledLowBrush.
            /// </summary>
            public static object ResolveDisabledChromeDisabledLowBrush(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlDisabledChromeDisabledLowBrush");
            /// <summary>
            /// The three background keys here, alt medium low, alt medium and base low, each have a
            /// single accessor.
            /// </summary>
            public static object ResolveBackgroundAltMediumLowBrush3(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlBackgroundAltMediumLowBrush");
            public static object ResolveBackgroundAltMediumBrush(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlBackgroundAltMediumBrush");
            public static object ResolveBackgroundBaseLowBrush3(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlBackgroundBaseLowBrush");
            /// <summary>
            /// The first of four accessors for SystemControlHighlightAccentBrush, with the suffixes
            /// 4, 22, 32 and 42.
            /// </summary>
            public static object ResolveHighlightAccentBrush4(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightAccentBrush");
            public static object ResolveDisabledBaseLowBrush22(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlDisabledBaseLowBrush");
            /// <summary>
            /// Both PageTextBaseMedium accessors are adjacent and pass the same key.
            /// </summary>
            public static object ResolvePageTextBaseMediumBrush(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlPageTextBaseMediumBrush");
            public static object ResolvePageTextBaseMediumBrush2(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlPageTextBaseMediumBrush");
            public static object ResolveDisabledChromeDisabledLowBrush2(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlDisabledChromeDisabledLowBrush");
            public static object ResolveHighlightAccentBrush22(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightAccentBrush");
            /// <summary>
            /// Five accessors across the next six lines resolve the transparent brush again, broken
            /// only by one accent brush accessor.
            /// </summary>
            public static object ResolveTransparentBrush32(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransparentBrush");
            public static object ResolveTransparentBrush42(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransparentBrush");
            public static object ResolveHighlightAccentBrush32(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightAccentBrush");
            public static object ResolveTransparentBrush52(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransparentBrush");
            public static object ResolveTransparentBrush6(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransparentBrush");
            public static object ResolveTransparentBrush7(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransparentBrush");
            public static object ResolveHighlightAccentBrush42(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightAccentBrush");
            /// <summary>
            /// A single accessor each for the alt chrome white highlight and the alt high
            /// background keys.
            /// </summary>
            public static object ResolveHighlightAltChromeWhiteBrush5(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightAltChromeWhiteBrush");
            public static object ResolveBackgroundAltHighBrush3(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlBackgroundAltHighBrush");
            public static object ResolveForegroundBaseMediumBrush32(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseMediumBrush");
            /// <summary>
            /// Completes the HighlightBaseMediumHigh pair begun above.
            /// </summary>
            public static object ResolveHighlightBaseMediumHighBrush22(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlHighlightBaseMediumHighBrush");
            public static object ResolveForegroundBaseMediumHighBrush3(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseMediumHighBrush");
            public static object ResolveForegroundBaseHighBrush42(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");
            /// <summary>
            /// The only accessor for SystemControlForegroundBaseMediumLowBrush.
            /// </summary>
            public static object ResolveForegroundBaseMediumLowBrush2(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseMediumLowBrush");
            /// <summary>
            /// The third transient pair. Its background and border keys match the two earlier
            /// pairs.
            /// </summary>
            public static object ResolveTransientBackgroundBrush3(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransientBackgroundBrush");
            public static object ResolveTransientBorderBrush3(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransientBorderBrush");
            /// <summary>
            /// From here to the transparent run, ForegroundBaseHigh accessors are interleaved with
            /// two DisabledBaseMediumLow ones, the suffixes 6 and 7.
            /// </summary>
            public static object ResolveForegroundBaseHighBrush52(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");
            public static object ResolveForegroundBaseHighBrush6(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");
            public static object ResolveForegroundBaseHighBrush7(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");
            public static object ResolveDisabledBaseMediumLowBrush52(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
            public static object ResolveForegroundBaseHighBrush8(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");
            public static object ResolveForegroundBaseHighBrush9(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");
            public static object ResolveForegroundBaseHighBrush10(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");
            /// <summary>
            /// Another DisabledBaseMediumLow accessor in the middle of the ForegroundBaseHigh run,
            /// resolving the same key as its six siblings.
            /// </summary>
            public static object ResolveDisabledBaseMediumLowBrush6(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
            public static object ResolveForegroundBaseHighBrush11(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");
            public static object ResolveForegroundBaseHighBrush12(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");
            public static object ResolveForegroundBaseHighBrush13(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlForegroundBaseHighBrush");
            public static object ResolveDisabledBaseMediumLowBrush7(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlDisabledBaseMediumLowBrush");
            /// <summary>
            /// The start of eleven consecutive accessors, with the suffixes 8 to 18, that pass the
            /// same SystemControlTransparentBrush key and so resolve identically for a given
            /// context.
            /// </summary>
            public static object ResolveTransparentBrush8(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransparentBrush");
            public static object ResolveTransparentBrush9(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransparentBrush");
            public static object ResolveTransparentBrush10(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransparentBrush");
            public static object ResolveTransparentBrush11(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransparentBrush");
            public static object ResolveTransparentBrush12(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransparentBrush");
            /// <summary>
            /// The run continues unchanged. Each of these methods builds its own extension and
            /// repeats the lookup, with no result reused between them.
            /// </summary>
            public static object ResolveTransparentBrush13(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransparentBrush");
            public static object ResolveTransparentBrush14(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransparentBrush");
            public static object ResolveTransparentBrush15(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransparentBrush");
            public static object ResolveTransparentBrush16(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransparentBrush");
            public static object ResolveTransparentBrush17(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransparentBrush");
            /// <summary>
            /// The last accessor in the class. Like every other one here, it only supplies a key to
            /// ProvideStaticResource and adds no behaviour of its own.
            /// </summary>
            public static object ResolveTransparentBrush18(IServiceProvider serviceProvider) => ProvideStaticResource(serviceProvider, "SystemControlTransparentBrush");
        }
    }
}
