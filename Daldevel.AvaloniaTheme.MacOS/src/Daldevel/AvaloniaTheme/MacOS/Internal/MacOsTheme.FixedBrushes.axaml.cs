/*
 * Supplies individual resource values for the MacOsTheme styles: each static method takes the
 * IServiceProvider passed by its caller and returns one object. Most methods build a context with
 * CreateContext and look up a named System* resource once through StaticResourceExtension, so the
 * returned value is fixed at the moment of lookup. Several keys, such as
 * SystemControlTransparentBrush and SystemBaseHighColor, are looked up by many methods whose
 * bodies are identical. The other methods do one of three things: construct a new SolidColorBrush
 * from a packed ARGB constant, derive one faded brush from SystemBaseHighColor, or, in four cases,
 * bind a new brush's Color to an accent color through DynamicResourceExtension. The methods keep
 * no fields and never call one another, so they can run in any order.
 */
using System;
using Avalonia;

namespace Daldevel.AvaloniaTheme.MacOS.Internal
{
    internal partial class MacOsTheme : global::Avalonia.Styling.Styles
    {
        private partial class XamlResourceBuilders
        {
            /// <summary>
            /// Returns whatever object is found under SystemControlHighlightTransparentBrush. The
            /// return type is object because ProvideValue is untyped, so the receiving property
            /// decides whether the value is usable as a brush.
            /// </summary>
            public static global::System.Object ResolveHighlightTransparentBrush5(global::System.IServiceProvider serviceProvider)
            {
                // ProvideValue is given this context rather than the raw service provider, so the
                // key search runs through whatever CreateContext builds from the caller's
                // provider.
                var context = CreateContext(serviceProvider);
                // A static lookup reads the resource once, here. If the resource is replaced
                // afterwards, for example when the theme variant changes, the object already
                // returned is not updated. CreateAccentLight1Binding shows the dynamic
                // alternative.
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlHighlightTransparentBrush"}.ProvideValue(context);
            }
            /// <summary>
            /// Looks up SystemControlTransparentBrush. ResolveTransparentBrushTwo through
            /// ResolveTransparentBrushTwenty repeat this exact body, so changing the key here alone
            /// would leave the other nineteen entry points resolving the old one.
            /// </summary>
            public static global::System.Object ResolveTransparentBrush20(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            /// <summary>
            /// Looks up SystemAltMediumHighColor. The three methods that follow resolve the same
            /// key with the same body. The result is whatever the key holds, which the name
            /// suggests is a Color rather than a brush.
            /// </summary>
            public static global::System.Object ResolveAltMediumHighColor2(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemAltMediumHighColor"}.ProvideValue(context);
            }
            /// <summary>
            /// Each duplicate builds its own context from its own argument on every call, so two
            /// duplicates given different service providers may resolve the key in different
            /// scopes.
            /// </summary>
            public static global::System.Object ResolveAltMediumHighColorTwo(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemAltMediumHighColor"}.ProvideValue(context);
            }
            public static global::System.Object ResolveAltMediumHighColorThree(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemAltMediumHighColor"}.ProvideValue(context);
            }
            public static global::System.Object ResolveAltMediumHighColorFour(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemAltMediumHighColor"}.ProvideValue(context);
            }
            /// <summary>
            /// Looks up SystemBaseHighColor. ResolveBaseHighColorTwo through
            /// ResolveBaseHighColorSix do the same, and CreateFadedBaseHighBrush reads the same key
            /// to tint its brush.
            /// </summary>
            public static global::System.Object ResolveBaseHighColor2(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemBaseHighColor"}.ProvideValue(context);
            }
            public static global::System.Object ResolveBaseHighColorTwo(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemBaseHighColor"}.ProvideValue(context);
            }
            public static global::System.Object ResolveBaseHighColorThree(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemBaseHighColor"}.ProvideValue(context);
            }
            /// <summary>
            /// Looks up SystemControlDisabledBaseMediumLowBrush.
            /// ResolveDisabledBaseMediumLowBrushTwo through ResolveDisabledBaseMediumLowBrushFive
            /// share this body.
            /// </summary>
            public static global::System.Object ResolveDisabledBaseMediumLowBrush9(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlDisabledBaseMediumLowBrush"}.ProvideValue(context);
            }
            /// <summary>
            /// Looks up SystemBaseLowColor. ResolveBaseLowColorTwo, Three and Four are identical,
            /// so all four return the same lookup for the same provider.
            /// </summary>
            public static global::System.Object ResolveBaseLowColor3(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemBaseLowColor"}.ProvideValue(context);
            }
            public static global::System.Object ResolveBaseLowColorTwo(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemBaseLowColor"}.ProvideValue(context);
            }
            public static global::System.Object ResolveBaseLowColorThree(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemBaseLowColor"}.ProvideValue(context);
            }
            /// <summary>
            /// This is the only method in the class that resolves
            /// SystemControlDisabledBaseLowBrush. It is distinct from the DisabledBaseMediumLow key
            /// used by the methods above.
            /// </summary>
            public static global::System.Object ResolveDisabledBaseLowBrush4(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlDisabledBaseLowBrush"}.ProvideValue(context);
            }
            /// <summary>
            /// Builds a fresh brush on every call instead of looking up a shared resource, so each
            /// caller owns its instance and can change it without affecting other users.
            /// Color.FromUInt32 reads the constant as packed ARGB, with alpha in the top byte and
            /// blue in the bottom byte.
            /// </summary>
            public static global::System.Object CreateWhiteBrush2(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Media.SolidColorBrush{Color=global::Avalonia.Media.Color.FromUInt32(16777215u)};
            }
            /// <summary>
            /// Produces a new brush that carries SystemBaseHighColor at reduced opacity. The color
            /// is a static lookup, so later changes to SystemBaseHighColor do not reach a brush
            /// that has already been built.
            /// </summary>
            public static global::System.Object CreateFadedBaseHighBrush(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                // The brush is created before the lookup so that a brush is still returned when
                // the key does not resolve to a Color.
                var brush = new global::Avalonia.Media.SolidColorBrush();
                var value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemBaseHighColor"}.ProvideValue(context);
                // The pattern match accepts only a Color value. If the key yields anything else,
                // such as a brush, the assignment is skipped and the brush keeps its default
                // Color.
                if (value is global::Avalonia.Media.Color baseHighColor)
                {
                    brush.Color = baseHighColor;
                }
                // Brush opacity scales the color's alpha when the brush is drawn. A fully opaque
                // base-high color (alpha 255) therefore renders at about 25.5 of 255. The opacity
                // is set whether or not the color assignment ran.
                brush.Opacity = 0.1;
                return brush;
            }
            /// <summary>
            /// Uses the same packed constant as CreateWhiteBrush2, as do CreateWhiteBrushThree
            /// through CreateWhiteBrushSeven. Their colors are equal, but every call returns a
            /// separate object, so the brushes are never reference-equal.
            /// </summary>
            public static global::System.Object CreateWhiteBrushTwo(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Media.SolidColorBrush{Color=global::Avalonia.Media.Color.FromUInt32(16777215u)};
            }
            public static global::System.Object CreateWhiteBrushThree(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Media.SolidColorBrush{Color=global::Avalonia.Media.Color.FromUInt32(16777215u)};
            }
            /// <summary>
            /// This repeats the SystemBaseHighColor lookup of ResolveBaseHighColor2, as do Five and
            /// Six below.
            /// </summary>
            public static global::System.Object ResolveBaseHighColorFour(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemBaseHighColor"}.ProvideValue(context);
            }
            public static global::System.Object ResolveBaseHighColorFive(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemBaseHighColor"}.ProvideValue(context);
            }
            public static global::System.Object ResolveBaseHighColorSix(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemBaseHighColor"}.ProvideValue(context);
            }
            /// <summary>
            /// This repeats ResolveDisabledBaseMediumLowBrush9. The copies at Three, Four and Five
            /// follow later in the class.
            /// </summary>
            public static global::System.Object ResolveDisabledBaseMediumLowBrushTwo(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlDisabledBaseMediumLowBrush"}.ProvideValue(context);
            }
            /// <summary>
            /// Same constant as CreateWhiteBrush2, giving another independent instance. Editing the
            /// constant here changes only the consumers that call this particular method.
            /// </summary>
            public static global::System.Object CreateWhiteBrushFour(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Media.SolidColorBrush{Color=global::Avalonia.Media.Color.FromUInt32(16777215u)};
            }
            public static global::System.Object CreateWhiteBrushFive(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Media.SolidColorBrush{Color=global::Avalonia.Media.Color.FromUInt32(16777215u)};
            }
            public static global::System.Object CreateWhiteBrushSix(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Media.SolidColorBrush{Color=global::Avalonia.Media.Color.FromUInt32(16777215u)};
            }
            public static global::System.Object CreateWhiteBrushSeven(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Media.SolidColorBrush{Color=global::Avalonia.Media.Color.FromUInt32(16777215u)};
            }
            /// <summary>
            /// This is the only lookup of SystemChromeMediumLowColor in the class. Like the other
            /// Color-keyed methods, it returns the raw resource value without wrapping it in a
            /// brush.
            /// </summary>
            public static global::System.Object ResolveChromeMediumLowColor2(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemChromeMediumLowColor"}.ProvideValue(context);
            }
            /// <summary>
            /// This is the fourth method resolving SystemBaseLowColor, with the same body as
            /// ResolveBaseLowColor3.
            /// </summary>
            public static global::System.Object ResolveBaseLowColorFour(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemBaseLowColor"}.ProvideValue(context);
            }
            /// <summary>
            /// Uses a packed constant different from the one in the CreateWhiteBrush methods, so
            /// its color does not equal theirs even though both sets of names mention white.
            /// </summary>
            public static global::System.Object CreateMaxWhiteBrush(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Media.SolidColorBrush{Color=global::Avalonia.Media.Color.FromUInt32(4294967295u)};
            }
            /// <summary>
            /// Looks up SystemControlForegroundBaseHighBrush. ResolveForegroundBaseHighBrushTwo,
            /// Three and Four repeat it. Since this is a static lookup, the returned object is
            /// whatever brush the key holds at call time.
            /// </summary>
            public static global::System.Object ResolveForegroundBaseHighBrush15(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlForegroundBaseHighBrush"}.ProvideValue(context);
            }
            /// <summary>
            /// This is the first of five fixed-color brushes, each built from its own packed ARGB
            /// constant. Unlike the Resolve methods, these consult no theme resource, so their
            /// colors do not follow any resource change.
            /// </summary>
            public static global::System.Object CreateFixedColorBrush(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Media.SolidColorBrush{Color=global::Avalonia.Media.Color.FromUInt32(4288322202u)};
            }
            /// <summary>
            /// A fixed brush with its own constant, independent of CreateFixedColorBrush. Each call
            /// allocates a new brush.
            /// </summary>
            public static global::System.Object CreateFixedColorBrushTwo(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Media.SolidColorBrush{Color=global::Avalonia.Media.Color.FromUInt32(4278221012u)};
            }
            public static global::System.Object CreateFixedColorBrushThree(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Media.SolidColorBrush{Color=global::Avalonia.Media.Color.FromUInt32(4279405380u)};
            }
            /// <summary>
            /// A fixed brush like the others. Changing its constant affects only the callers of
            /// this method.
            /// </summary>
            public static global::System.Object CreateFixedColorBrushFour(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Media.SolidColorBrush{Color=global::Avalonia.Media.Color.FromUInt32(4294951702u)};
            }
            public static global::System.Object CreateFixedColorBrushFive(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Media.SolidColorBrush{Color=global::Avalonia.Media.Color.FromUInt32(4293933334u)};
            }
            /// <summary>
            /// This repeats the SystemControlForegroundBaseHighBrush lookup of
            /// ResolveForegroundBaseHighBrush15, as do the next two methods.
            /// </summary>
            public static global::System.Object ResolveForegroundBaseHighBrushTwo(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlForegroundBaseHighBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveForegroundBaseHighBrushThree(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlForegroundBaseHighBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveForegroundBaseHighBrushFour(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlForegroundBaseHighBrush"}.ProvideValue(context);
            }
            /// <summary>
            /// This is a third copy of the SystemControlDisabledBaseMediumLowBrush lookup.
            /// </summary>
            public static global::System.Object ResolveDisabledBaseMediumLowBrushThree(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlDisabledBaseMediumLowBrush"}.ProvideValue(context);
            }
            /// <summary>
            /// This is one of the nineteen numbered copies of ResolveTransparentBrush20. All of
            /// them return the SystemControlTransparentBrush lookup.
            /// </summary>
            public static global::System.Object ResolveTransparentBrushTwo(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveTransparentBrushThree(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveTransparentBrushFour(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveTransparentBrushFive(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveTransparentBrushSix(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveTransparentBrushSeven(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveTransparentBrushEight(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveTransparentBrushNine(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            /// <summary>
            /// This is the only lookup of SystemControlForegroundBaseMediumBrush here. It is a
            /// different key from the ForegroundBaseHigh methods above.
            /// </summary>
            public static global::System.Object ResolveForegroundBaseMediumBrush7(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlForegroundBaseMediumBrush"}.ProvideValue(context);
            }
            /// <summary>
            /// Resolves SystemControlHighlightBaseMediumHighBrush once and is not shared with any
            /// other method in the class.
            /// </summary>
            public static global::System.Object ResolveHighlightBaseMediumHighBrush5(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlHighlightBaseMediumHighBrush"}.ProvideValue(context);
            }
            /// <summary>
            /// Resolves SystemControlHighlightBaseHighBrush. Note the key: HighlightBaseHigh, not
            /// the HighlightBaseMediumHigh used just above.
            /// </summary>
            public static global::System.Object ResolveHighlightBaseHighBrush6(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlHighlightBaseHighBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveDisabledBaseMediumLowBrushFour(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlDisabledBaseMediumLowBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveTransparentBrushTen(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveTransparentBrushEleven(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            /// <summary>
            /// Looks up SystemControlBackgroundBaseMediumLowBrush.
            /// ResolveBackgroundBaseMediumLowBrushTwo is the only other method using this key.
            /// </summary>
            public static global::System.Object ResolveBackgroundBaseMediumLowBrush5(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlBackgroundBaseMediumLowBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveTransparentBrushTwelve(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            /// <summary>
            /// Static lookup of SystemControlHighlightAccentBrush, repeated by
            /// ResolveHighlightAccentBrushTwo. The accent-binding methods that follow differ: they
            /// build their own brush rather than reusing this one.
            /// </summary>
            public static global::System.Object ResolveHighlightAccentBrush6(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlHighlightAccentBrush"}.ProvideValue(context);
            }
            /// <summary>
            /// Returns a new brush whose Color follows SystemAccentColorLight1 for as long as the
            /// binding lives, rather than the value at call time.
            /// </summary>
            public static global::System.Object CreateAccentLight1Binding(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                // The brush must exist before the binding is attached, because Bind targets the
                // brush's own ColorProperty.
                var brush = new global::Avalonia.Media.SolidColorBrush();
                // DynamicResourceExtension.ProvideValue returns a binding rather than a color. The
                // key is resolved through the binding, and the resource is re-read whenever the
                // resource changes.
                var binding = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension{ResourceKey="SystemAccentColorLight1"}.ProvideValue(context);
                // Binding ColorProperty makes the brush repaint with the new accent color when the
                // resource changes. The static lookups in this class never do this.
                brush.Bind(global::Avalonia.Media.SolidColorBrush.ColorProperty, binding);
                return brush;
            }
            /// <summary>
            /// Same pattern as CreateAccentLight1Binding, but the color follows
            /// SystemAccentColorDark1.
            /// </summary>
            public static global::System.Object CreateAccentDark1Binding(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                var brush = new global::Avalonia.Media.SolidColorBrush();
                var binding = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension{ResourceKey="SystemAccentColorDark1"}.ProvideValue(context);
                brush.Bind(global::Avalonia.Media.SolidColorBrush.ColorProperty, binding);
                return brush;
            }
            /// <summary>
            /// This is the fifth and last copy of the SystemControlDisabledBaseMediumLowBrush
            /// lookup.
            /// </summary>
            public static global::System.Object ResolveDisabledBaseMediumLowBrushFive(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlDisabledBaseMediumLowBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveHighlightAccentBrushTwo(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlHighlightAccentBrush"}.ProvideValue(context);
            }
            /// <summary>
            /// Repeats CreateAccentLight1Binding. Each call creates its own brush and its own
            /// binding, so the two methods never hand out the same brush object.
            /// </summary>
            public static global::System.Object CreateAccentLight1BindingTwo(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                var brush = new global::Avalonia.Media.SolidColorBrush();
                var binding = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension{ResourceKey="SystemAccentColorLight1"}.ProvideValue(context);
                brush.Bind(global::Avalonia.Media.SolidColorBrush.ColorProperty, binding);
                return brush;
            }
            /// <summary>
            /// Repeats CreateAccentDark1Binding, again with a separate brush and binding per call.
            /// </summary>
            public static global::System.Object CreateAccentDark1BindingTwo(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                var brush = new global::Avalonia.Media.SolidColorBrush();
                var binding = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension{ResourceKey="SystemAccentColorDark1"}.ProvideValue(context);
                brush.Bind(global::Avalonia.Media.SolidColorBrush.ColorProperty, binding);
                return brush;
            }
            public static global::System.Object ResolveBackgroundBaseMediumLowBrushTwo(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlBackgroundBaseMediumLowBrush"}.ProvideValue(context);
            }
            /// <summary>
            /// Looks up SystemControlForegroundChromeWhiteBrush. ResolveChromeWhiteBrushTwo, Three
            /// and Four repeat it. This is a resource lookup, unlike the CreateWhiteBrush methods,
            /// which build their own brushes from a constant.
            /// </summary>
            public static global::System.Object ResolveChromeWhiteBrush(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlForegroundChromeWhiteBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveChromeWhiteBrushTwo(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlForegroundChromeWhiteBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveChromeWhiteBrushThree(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlForegroundChromeWhiteBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveChromeWhiteBrushFour(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlForegroundChromeWhiteBrush"}.ProvideValue(context);
            }
            /// <summary>
            /// This transparent-brush copy and the seven after it, through
            /// ResolveTransparentBrushTwenty, all resolve the same key as
            /// ResolveTransparentBrush20.
            /// </summary>
            public static global::System.Object ResolveTransparentBrushThirteen(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveTransparentBrushFourteen(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveTransparentBrushFifteen(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveTransparentBrushSixteen(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveTransparentBrushSeventeen(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveTransparentBrushEighteen(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveTransparentBrushNineteen(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            public static global::System.Object ResolveTransparentBrushTwenty(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlTransparentBrush"}.ProvideValue(context);
            }
            /// <summary>
            /// Returns the brush stored under SystemControlForegroundAccentBrush, read once. It
            /// does not build a new brush bound to an accent color the way
            /// CreateAccentLight1Binding does.
            /// </summary>
            public static global::System.Object ResolveAccentForegroundBrush(global::System.IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension{ResourceKey="SystemControlForegroundAccentBrush"}.ProvideValue(context);
            }
        }
    }
}
