/*
 * Supplies brush and color values for the theme, either by looking up named system resources or by
 * building SolidColorBrush objects directly. Each method first passes its service provider to
 * CreateContext. Most then hand that context to a new StaticResourceExtension and return its
 * result untouched. The Create methods instead make a brush from a fixed packed color, some at
 * 0.75 opacity. CreateFaintBaseHighBrush combines both: it builds a brush at 0.1 opacity and fills
 * its Color from a looked-up resource. Every method takes an IServiceProvider, returns object, and
 * keeps its working values in locals only, so no state passes from one call to the next.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Chrome;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Notifications;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Media.Immutable;
using Avalonia.Media.Transformation;
using Avalonia.Metadata;
using Avalonia.Styling;
using Daldevel.AvaloniaControls;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Data.Core;
using Avalonia.Data.Core.Plugins;
using Avalonia.Diagnostics;
#nullable restore
#pragma warning restore

namespace Daldevel.AvaloniaTheme.MacOS.Internal;

partial class MacOsTheme : global::Avalonia.Styling.Styles
{
    private partial class XamlResourceBuilders
    {
        /// <summary>
        /// Looks up "SystemControlHighlightAltChromeWhiteBrush" and returns the lookup result as a
        /// plain object with no cast to a brush type, so whatever is stored under that key passes
        /// straight through. Six more methods below repeat this exact lookup under numbered names.
        /// </summary>
        public static object ResolveHighlightAltChromeWhiteBrush(global::System.IServiceProvider serviceProvider)
        {
            // CreateContext turns the incoming provider into the context object that ProvideValue
            // needs; this is the only use of the provider in the method.
            var closure = CreateContext(serviceProvider);
            // A new extension is built on every call, and its key is cast to object because
            // ResourceKey is object-typed. The string must match the stored key exactly, since
            // nothing here trims, prefixes or falls back to another key.
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlHighlightAltChromeWhiteBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Identical to ResolveHighlightAltChromeWhiteBrush, key included. The two methods share no
        /// objects, so changing the key here changes only this method's result.
        /// </summary>
        public static object ResolveHighlightAltChromeWhiteBrushSecond(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlHighlightAltChromeWhiteBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Third copy of the same lookup. Each copy creates its own context and extension, so
        /// calling them in any order gives the same result.
        /// </summary>
        public static object ResolveHighlightAltChromeWhiteBrushThird(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlHighlightAltChromeWhiteBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Fourth copy of the alt-chrome-white lookup; it has no dependence on the earlier copies
        /// having run.
        /// </summary>
        public static object ResolveHighlightAltChromeWhiteBrushFourth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlHighlightAltChromeWhiteBrush"),
            }.ProvideValue(closure);
        }
        public static object ResolveHighlightAltChromeWhiteBrushFifth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlHighlightAltChromeWhiteBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Sixth copy of the alt-chrome-white lookup; the seventh copy follows
        /// ResolveHighlightBaseMediumBrush further down.
        /// </summary>
        public static object ResolveHighlightAltChromeWhiteBrushSixth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlHighlightAltChromeWhiteBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves the medium list-accent key. This lookup and the high list-accent one just below
        /// are separate, and nothing here makes either fall back to the other when its key is
        /// absent.
        /// </summary>
        public static object ResolveHighlightListAccentMediumBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlHighlightListAccentMediumBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves the high list-accent key by the same create-context, build-extension,
        /// ProvideValue sequence as its neighbours.
        /// </summary>
        public static object ResolveHighlightListAccentHighBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlHighlightListAccentHighBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves the accent highlight key; ResolveHighlightAccentBrushSecond at the end of the
        /// class repeats this key unchanged.
        /// </summary>
        public static object ResolveHighlightAccentBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlHighlightAccentBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves the medium-low base highlight key. It is a different key from
        /// "SystemControlBackgroundBaseMediumLowBrush" resolved near the end, even though the names
        /// are close.
        /// </summary>
        public static object ResolveHighlightBaseMediumLowBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlHighlightBaseMediumLowBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves the medium base highlight key; the medium-high and high variants are read by
        /// separate methods further down.
        /// </summary>
        public static object ResolveHighlightBaseMediumBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlHighlightBaseMediumBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Seventh copy of the alt-chrome-white lookup, placed apart from the first six but doing
        /// exactly the same work.
        /// </summary>
        public static object ResolveHighlightAltChromeWhiteBrushSeventh(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlHighlightAltChromeWhiteBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves "SystemControlDisabledBaseMediumLowBrush". Five later methods numbered Second
        /// to Sixth repeat this key, so a renamed resource has to be renamed in all six.
        /// </summary>
        public static object ResolveDisabledBaseMediumLowBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlDisabledBaseMediumLowBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves the high hyperlink key; the medium-high hyperlink key is looked up separately
        /// below.
        /// </summary>
        public static object ResolveHyperlinkBaseHighBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlHyperlinkBaseHighBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves "SystemControlForegroundBaseHighBrush", the key most often repeated after the
        /// transparent one; the Second to Sixth copies follow the same steps.
        /// </summary>
        public static object ResolveForegroundBaseHighBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlForegroundBaseHighBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves the medium-low disabled chrome key, which is distinct from the disabled base
        /// keys used elsewhere in this class.
        /// </summary>
        public static object ResolveDisabledChromeMediumLowBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlDisabledChromeMediumLowBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves the medium-high hyperlink key and returns the lookup result without wrapping or
        /// converting it.
        /// </summary>
        public static object ResolveHyperlinkBaseMediumHighBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlHyperlinkBaseMediumHighBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves the alt-high background key through the same single ProvideValue call.
        /// </summary>
        public static object ResolveBackgroundAltHighBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlBackgroundAltHighBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves the medium chrome foreground key; the value comes back as object, exactly as
        /// the lookup produced it.
        /// </summary>
        public static object ResolveForegroundChromeMediumBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlForegroundChromeMediumBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Second copy of the disabled medium-low base lookup.
        /// </summary>
        public static object ResolveDisabledBaseMediumLowBrushSecond(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlDisabledBaseMediumLowBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves "SystemControlTransparentBrush", the most repeated key here; the copies up to
        /// Thirteenth all use this same string.
        /// </summary>
        public static object ResolveTransparentBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlTransparentBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Second copy of the high base foreground lookup; it shares no context or extension with
        /// the first.
        /// </summary>
        public static object ResolveForegroundBaseHighBrushSecond(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlForegroundBaseHighBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves the medium base foreground key; ResolveForegroundBaseMediumBrushSecond repeats
        /// it further down.
        /// </summary>
        public static object ResolveForegroundBaseMediumBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlForegroundBaseMediumBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves the transparent reveal background key. It is a separate resource from the plain
        /// transparent brush key, so the two can hold different values.
        /// </summary>
        public static object ResolveTransparentRevealBackgroundBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlTransparentRevealBackgroundBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves the transparent reveal border key, which is the companion of the background key
        /// above but a separate lookup.
        /// </summary>
        public static object ResolveTransparentRevealBorderBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlTransparentRevealBorderBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves "SystemControlHighlightTransparentBrush", which is not the same key as
        /// "SystemControlTransparentBrush" despite the similar method names.
        /// </summary>
        public static object ResolveHighlightTransparentBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlHighlightTransparentBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Second copy of the plain transparent lookup.
        /// </summary>
        public static object ResolveTransparentBrushSecond(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlTransparentBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// The key ends in Color rather than Brush. Unlike CreateFaintBaseHighBrush, this method
        /// returns the lookup as it stands and does not place it in a brush.
        /// </summary>
        public static object ResolveAltMediumHighColor(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemAltMediumHighColor"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Second copy of the alt medium-high color lookup; there are four copies in a row.
        /// </summary>
        public static object ResolveAltMediumHighColorSecond(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemAltMediumHighColor"),
            }.ProvideValue(closure);
        }
        public static object ResolveAltMediumHighColorThird(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemAltMediumHighColor"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Fourth and last copy of the alt medium-high color lookup.
        /// </summary>
        public static object ResolveAltMediumHighColorFourth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemAltMediumHighColor"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves "SystemBaseHighColor", the same key that CreateFaintBaseHighBrush reads, but
        /// here the value is returned directly instead of being set onto a new brush.
        /// </summary>
        public static object ResolveBaseHighColor(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemBaseHighColor"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Second copy of the high base color lookup; six methods here return it directly.
        /// </summary>
        public static object ResolveBaseHighColorSecond(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemBaseHighColor"),
            }.ProvideValue(closure);
        }
        public static object ResolveBaseHighColorThird(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemBaseHighColor"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Third copy of the disabled medium-low base lookup, placed between the color lookups.
        /// </summary>
        public static object ResolveDisabledBaseMediumLowBrushThird(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlDisabledBaseMediumLowBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves "SystemBaseLowColor"; four methods repeat this key, the last being
        /// ResolveBaseLowColorFourth.
        /// </summary>
        public static object ResolveBaseLowColor(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemBaseLowColor"),
            }.ProvideValue(closure);
        }
        public static object ResolveBaseLowColorSecond(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemBaseLowColor"),
            }.ProvideValue(closure);
        }
        public static object ResolveBaseLowColorThird(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemBaseLowColor"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves the low disabled base key, a different resource from the medium-low disabled
        /// base key repeated elsewhere.
        /// </summary>
        public static object ResolveDisabledBaseLowBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlDisabledBaseLowBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Builds a new brush from a fixed packed value and performs no resource lookup. The brush
        /// therefore ignores later resource changes, and every call returns a separate instance, so
        /// a change made to one caller's brush leaves the others untouched.
        /// </summary>
        public static object CreateWhiteSolidBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            // Color.FromUInt32 reads the number as packed ARGB with alpha in the top byte. Brush
            // Opacity is left at its default of 1, so the color's own alpha alone sets how much
            // the brush covers.
            return new SolidColorBrush()
            {
               Color = (global::Avalonia.Media.Color)(
              Avalonia.Media.Color.FromUInt32(16777215))
            };
        }
        /// <summary>
        /// Produces a brush whose Color comes from a resource while its Opacity is fixed at 0.1.
        /// Brush opacity scales the color's own alpha: a color with alpha 255 draws at about 26 of
        /// 255, and one with alpha 128 at about 13.
        /// </summary>
        public static object CreateFaintBaseHighBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            // Opacity is set at construction time, but Color keeps its default until SetBrushColor
            // runs below, so the brush is incomplete until then.
            var brush = new SolidColorBrush() {
                Opacity=0.1,
            };
            // The brush is pushed as the current parent so the lookup treats it as the object
            // being filled in.
            // The push must come before ProvideValue and be matched by the PopParent below. A
            // missing pop leaves this brush as the parent for later lookups that share this
            // context.
            closure.PushParent(brush);
            // This key names a color resource, not a brush, so its result goes into the brush's
            // Color rather than being returned on its own.
            var resourceExtension = new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemBaseHighColor"),
            };
            // Naming SolidColorBrush.ColorProperty as the target tells the extension which
            // property of the pushed parent the value is meant for. It is set only for the span of
            // this single lookup.
            closure.ProvideTargetProperty = global::Avalonia.Media.SolidColorBrush.ColorProperty;
            var provideValueResult = resourceExtension.ProvideValue(closure);
            // The target property is cleared as soon as the value is obtained, so a later lookup
            // on the same context does not see ColorProperty as its target.
            closure.ProvideTargetProperty = null;
            // The resolved value is still typed as object at this point; SetBrushColor receives it
            // together with the brush being filled.
            SetBrushColor(brush, provideValueResult);
            // The pop comes after the color is stored, so the brush is the parent for the whole of
            // the lookup and assignment.
            closure.PopParent();
            // The returned object is the same instance that was pushed and filled, with both the
            // 0.1 opacity and the resolved color applied.
            return brush;
        }
        /// <summary>
        /// Same fixed packed value as CreateWhiteSolidBrush. The number is written out separately
        /// in each copy, so changing the color means editing every one of them.
        /// </summary>
        public static object CreateWhiteSolidBrushSecond(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new SolidColorBrush()
            {
               Color = (global::Avalonia.Media.Color)(
              Avalonia.Media.Color.FromUInt32(16777215))
            };
        }
        /// <summary>
        /// Third copy of the fixed-value brush; it is a new instance on every call, like the
        /// others.
        /// </summary>
        public static object CreateWhiteSolidBrushThird(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new SolidColorBrush()
            {
               Color = (global::Avalonia.Media.Color)(
              Avalonia.Media.Color.FromUInt32(16777215))
            };
        }
        /// <summary>
        /// Fourth copy of the high base color lookup, returned directly without a brush.
        /// </summary>
        public static object ResolveBaseHighColorFourth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemBaseHighColor"),
            }.ProvideValue(closure);
        }
        public static object ResolveBaseHighColorFifth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemBaseHighColor"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Sixth and last copy of the high base color lookup.
        /// </summary>
        public static object ResolveBaseHighColorSixth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemBaseHighColor"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Fourth copy of the disabled medium-low base lookup.
        /// </summary>
        public static object ResolveDisabledBaseMediumLowBrushFourth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlDisabledBaseMediumLowBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Fourth copy of the fixed-value brush; the fifth to seventh copies follow with the same
        /// literal.
        /// </summary>
        public static object CreateWhiteSolidBrushFourth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new SolidColorBrush()
            {
               Color = (global::Avalonia.Media.Color)(
              Avalonia.Media.Color.FromUInt32(16777215))
            };
        }
        public static object CreateWhiteSolidBrushFifth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new SolidColorBrush()
            {
               Color = (global::Avalonia.Media.Color)(
              Avalonia.Media.Color.FromUInt32(16777215))
            };
        }
        public static object CreateWhiteSolidBrushSixth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new SolidColorBrush()
            {
               Color = (global::Avalonia.Media.Color)(
              Avalonia.Media.Color.FromUInt32(16777215))
            };
        }
        /// <summary>
        /// Seventh copy of the fixed-value brush and the last one to use that literal.
        /// </summary>
        public static object CreateWhiteSolidBrushSeventh(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new SolidColorBrush()
            {
               Color = (global::Avalonia.Media.Color)(
              Avalonia.Media.Color.FromUInt32(16777215))
            };
        }
        /// <summary>
        /// Resolves the medium-low chrome color key, a color resource returned as is.
        /// </summary>
        public static object ResolveChromeMediumLowColor(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemChromeMediumLowColor"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Fourth copy of the low base color lookup.
        /// </summary>
        public static object ResolveBaseLowColorFourth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemBaseLowColor"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Builds a fully opaque-opacity brush from its own fixed packed value; it performs no
        /// lookup, so it does not follow theme resource changes.
        /// </summary>
        public static object CreateSolidColorBrushA(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new SolidColorBrush()
            {
               Color = (global::Avalonia.Media.Color)(
              Avalonia.Media.Color.FromUInt32(4282664004))
            };
        }
        /// <summary>
        /// Third copy of the high base foreground lookup, placed between the fixed-color brush
        /// builders.
        /// </summary>
        public static object ResolveForegroundBaseHighBrushThird(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlForegroundBaseHighBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Same pattern as CreateSolidColorBrushA, differing only in the packed value passed to
        /// FromUInt32.
        /// </summary>
        public static object CreateSolidColorBrushB(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new SolidColorBrush()
            {
               Color = (global::Avalonia.Media.Color)(
              Avalonia.Media.Color.FromUInt32(4288322202))
            };
        }
        /// <summary>
        /// Sets Opacity to 0.75 together with a fixed color, so the brush draws at three quarters
        /// of the color's own alpha; for example, an alpha of 255 renders at about 191.
        /// </summary>
        public static object CreateSolidColorBrushOpacityA(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new SolidColorBrush() {
                Opacity=((double)((0.75))),
                Color = (global::Avalonia.Media.Color)(
              Avalonia.Media.Color.FromUInt32(4278221516))
            };
        }
        /// <summary>
        /// Same 0.75 opacity as CreateSolidColorBrushOpacityA; only the packed color differs, so a
        /// change to the shared opacity has to be made in all four of these methods.
        /// </summary>
        public static object CreateSolidColorBrushOpacityB(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new SolidColorBrush() {
                Opacity=((double)((0.75))),
                Color = (global::Avalonia.Media.Color)(
              Avalonia.Media.Color.FromUInt32(4280262213))
            };
        }
        /// <summary>
        /// Third brush with 0.75 opacity and its own fixed color; it is independent of the others
        /// and built anew on each call.
        /// </summary>
        public static object CreateSolidColorBrushOpacityC(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new SolidColorBrush() {
                Opacity=((double)((0.75))),
                Color = (global::Avalonia.Media.Color)(
              Avalonia.Media.Color.FromUInt32(4294816552))
            };
        }
        /// <summary>
        /// Fourth and last brush with 0.75 opacity; in the initializer Opacity and Color are set
        /// independently, so their order does not affect the result.
        /// </summary>
        public static object CreateSolidColorBrushOpacityD(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new SolidColorBrush() {
                Opacity=((double)((0.75))),
                Color = (global::Avalonia.Media.Color)(
              Avalonia.Media.Color.FromUInt32(4290584620))
            };
        }
        /// <summary>
        /// Fourth copy of the high base foreground lookup.
        /// </summary>
        public static object ResolveForegroundBaseHighBrushFourth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlForegroundBaseHighBrush"),
            }.ProvideValue(closure);
        }
        public static object ResolveForegroundBaseHighBrushFifth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlForegroundBaseHighBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Sixth and last copy of the high base foreground lookup.
        /// </summary>
        public static object ResolveForegroundBaseHighBrushSixth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlForegroundBaseHighBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Fifth copy of the disabled medium-low base lookup.
        /// </summary>
        public static object ResolveDisabledBaseMediumLowBrushFifth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlDisabledBaseMediumLowBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Third copy of the plain transparent lookup; Fourth to Tenth follow in a row and do
        /// exactly the same.
        /// </summary>
        public static object ResolveTransparentBrushThird(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlTransparentBrush"),
            }.ProvideValue(closure);
        }
        public static object ResolveTransparentBrushFourth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlTransparentBrush"),
            }.ProvideValue(closure);
        }
        public static object ResolveTransparentBrushFifth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlTransparentBrush"),
            }.ProvideValue(closure);
        }
        public static object ResolveTransparentBrushSixth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlTransparentBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Seventh copy of the plain transparent lookup, with no dependence on the earlier copies.
        /// </summary>
        public static object ResolveTransparentBrushSeventh(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlTransparentBrush"),
            }.ProvideValue(closure);
        }
        public static object ResolveTransparentBrushEighth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlTransparentBrush"),
            }.ProvideValue(closure);
        }
        public static object ResolveTransparentBrushNinth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlTransparentBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Tenth copy of the plain transparent lookup; Eleventh to Thirteenth come after the
        /// highlight and disabled lookups below.
        /// </summary>
        public static object ResolveTransparentBrushTenth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlTransparentBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Second copy of the medium base foreground lookup, separate from the first.
        /// </summary>
        public static object ResolveForegroundBaseMediumBrushSecond(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlForegroundBaseMediumBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves the medium-high base highlight key, which sits between the medium and high
        /// highlight keys read elsewhere.
        /// </summary>
        public static object ResolveHighlightBaseMediumHighBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlHighlightBaseMediumHighBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves the high base highlight key; no other method in this class reads this key.
        /// </summary>
        public static object ResolveHighlightBaseHighBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlHighlightBaseHighBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Sixth and last copy of the disabled medium-low base lookup.
        /// </summary>
        public static object ResolveDisabledBaseMediumLowBrushSixth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlDisabledBaseMediumLowBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Eleventh copy of the plain transparent lookup.
        /// </summary>
        public static object ResolveTransparentBrushEleventh(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlTransparentBrush"),
            }.ProvideValue(closure);
        }
        public static object ResolveTransparentBrushTwelfth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlTransparentBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Resolves the medium-low background base key, a different resource from the highlight key
        /// of almost the same name near the top.
        /// </summary>
        public static object ResolveBackgroundBaseMediumLowBrush(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlBackgroundBaseMediumLowBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Thirteenth and last copy of the plain transparent lookup.
        /// </summary>
        public static object ResolveTransparentBrushThirteenth(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlTransparentBrush"),
            }.ProvideValue(closure);
        }
        /// <summary>
        /// Second copy of the accent highlight lookup and the last method in this class; it shares
        /// no objects with ResolveHighlightAccentBrush.
        /// </summary>
        public static object ResolveHighlightAccentBrushSecond(global::System.IServiceProvider serviceProvider)
        {
            var closure = CreateContext(serviceProvider);
            return new StaticResourceExtension()
            {
               ResourceKey = (global::System.Object)(
              "SystemControlHighlightAccentBrush"),
            }.ProvideValue(closure);
        }
    }
}
