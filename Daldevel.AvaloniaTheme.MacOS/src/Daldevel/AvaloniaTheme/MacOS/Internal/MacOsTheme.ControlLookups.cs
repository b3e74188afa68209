/*
 * Supplies factory methods for the macOS theme's brush resources. Each one takes an
 * IServiceProvider and returns an object. Most methods build a StaticResourceExtension for one
 * fixed SystemControl key and return whatever its ProvideValue yields, using the context that
 * CreateContext makes from param. Four methods instead build a new SolidColorBrush whose Color is
 * bound through a DynamicResourceExtension to an accent color key. These four push the brush onto
 * the context's parent stack, set and then clear the target property, and pop the brush before
 * returning. None of the methods here store anything between calls, and many of them resolve the
 * same key as another method.
 */
using System;
using CompiledAvaloniaXaml;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Styling;
namespace Daldevel.AvaloniaTheme.MacOS.Internal
{
    internal partial class MacOsTheme : Avalonia.Styling.Styles {
        partial class XamlResourceBuilders
        {
            /// <summary>
            /// Every call builds and returns a fresh SolidColorBrush, not a shared one. Its Color
            /// comes through a dynamic binding, so a later change to the SystemAccentColorLight1
            /// resource reaches the brush without this method being called again.
            /// CreateAccentLight1BrushAlt repeats these steps for the same key.
            /// </summary>
            public static object CreateAccentLight1Brush(global::System.IServiceProvider param)
            {
                // The context is the service provider the markup extension reads from. The next
                // lines adjust its parent stack and its target property.
                var context = CreateContext(param);
                // The brush is created with no color. Until the binding below is applied, its
                // Color property holds the SolidColorBrush default.
                var brush = new global::Avalonia.Media.SolidColorBrush();
                // Pushing the brush makes it the innermost parent while the extension runs. It
                // must be matched by the PopParent before the brush is returned.
                context.PushParent(brush);
                // Setting the target property tells the extension that the value is for a Color
                // property. It has to be set before ProvideValue is called, because the extension
                // reads the target from the context during that call.
                context.ProvideTargetProperty = global::Avalonia.Media.SolidColorBrush.ColorProperty;
                // ProvideValue on a DynamicResourceExtension yields a binding object, not a Color.
                // The SystemAccentColorLight1 resource is looked up when that binding is applied,
                // and again whenever the resource changes.
                var binding = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((Object) ("SystemAccentColorLight1")).ProvideValue(context);
                // The target property is cleared right after the call, so later extensions run
                // against the same context do not see ColorProperty as their target.
                context.ProvideTargetProperty = null;
                // Applying the binding is the step that connects the brush to the resource. The
                // subscription that Bind returns is not kept, so nothing here ever removes the
                // binding from the brush.
                brush.Bind(global::Avalonia.Media.SolidColorBrush.ColorProperty, binding);
                // Popping the brush restores the parent stack to its state on entry. If this were
                // skipped, the brush would remain the innermost parent for whatever the caller
                // resolves next through the same context.
                context.PopParent();
                // The return type is object, so the caller must cast the result to a brush type to
                // use it as one.
                return brush;
            }
            
            /// <summary>
            /// This method follows the same steps as CreateAccentLight1Brush but binds to
            /// SystemAccentColorDark1 instead. Only the key string differs, so the two brushes
            /// react separately when either accent resource changes.
            /// </summary>
            public static object CreateAccentDark1Brush(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                var brush = new global::Avalonia.Media.SolidColorBrush();
                context.PushParent(brush);
                context.ProvideTargetProperty = global::Avalonia.Media.SolidColorBrush.ColorProperty;
                // The key is matched as this string alone. The method's name plays no part in
                // which resource is found, so renaming the method changes nothing, while a change
                // to the string changes the result.
                var binding = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((Object) ("SystemAccentColorDark1")).ProvideValue(context);
                context.ProvideTargetProperty = null;
                brush.Bind(global::Avalonia.Media.SolidColorBrush.ColorProperty, binding);
                context.PopParent();
                return brush;
            }
            
            /// <summary>
            /// Unlike the brush builders, this kind of method creates no brush of its own. It hands
            /// back whatever the resource system holds under
            /// SystemControlDisabledChromeDisabledHighBrush. A static resource is resolved once,
            /// when ProvideValue runs, so the lookup is not repeated when the key is later
            /// redefined.
            /// </summary>
            public static object ResolveDisabledChromeDisabledHighBrush2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                // Nothing here catches a failed lookup or supplies a default value. A missing key
                // is handled entirely by StaticResourceExtension, and its outcome passes straight
                // to the caller.
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlDisabledChromeDisabledHighBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlForegroundBaseMediumLowBrush.
            /// ResolveForegroundBaseMediumLowBrushAlt and ResolveForegroundBaseMediumLowBrushAlt2
            /// use the same key, so the three differ only in the context each call receives.
            /// </summary>
            public static object ResolveForegroundBaseMediumLowBrush3(global::System.IServiceProvider param)
            {
                // No parent is pushed here, unlike in the brush builders. The lookup relies only
                // on what CreateContext placed in the context.
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlForegroundBaseMediumLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlForegroundBaseMediumBrush. Three more methods
            /// (ResolveForegroundBaseMediumBrushAlt, Alt2 and Alt3) share the key, so a change to
            /// this string must be repeated in each of them if they are to stay in step.
            /// </summary>
            public static object ResolveForegroundBaseMediumBrush8(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlForegroundBaseMediumBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the second of the three methods for
            /// SystemControlForegroundBaseMediumLowBrush. It builds its own extension, so it does
            /// not depend on ResolveForegroundBaseMediumLowBrush3 having run first.
            /// </summary>
            public static object ResolveForegroundBaseMediumLowBrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlForegroundBaseMediumLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the second of the three methods for
            /// SystemControlDisabledChromeDisabledHighBrush, alongside
            /// ResolveDisabledChromeDisabledHighBrush2 and
            /// ResolveDisabledChromeDisabledHighBrushAlt2. Each one creates its own
            /// StaticResourceExtension, so they can be called in any order.
            /// </summary>
            public static object ResolveDisabledChromeDisabledHighBrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlDisabledChromeDisabledHighBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlHighlightAccentBrush, the key also used by
            /// ResolveHighlightAccentBrushAlt, Alt2 and Alt3. Those four methods are the ones to
            /// edit together if this key changes.
            /// </summary>
            public static object ResolveHighlightAccentBrush7(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightAccentBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the same lookup as ResolveHighlightAccentBrush7. Two calls can still produce
            /// different results if their param values lead CreateContext to different contexts.
            /// </summary>
            public static object ResolveHighlightAccentBrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightAccentBrush")}.ProvideValue(context);
            }
            
            public static object ResolveHighlightAccentBrushAlt2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightAccentBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the third and last method for SystemControlDisabledChromeDisabledHighBrush.
            /// </summary>
            public static object ResolveDisabledChromeDisabledHighBrushAlt2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlDisabledChromeDisabledHighBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the third method for SystemControlForegroundBaseMediumLowBrush. All three
            /// methods for this key use the same string, so the lookup is identical.
            /// </summary>
            public static object ResolveForegroundBaseMediumLowBrushAlt2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlForegroundBaseMediumLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlDisabledBaseMediumLowBrush. It is one of the two keys
            /// with six methods each here; the others for this key are
            /// ResolveDisabledBaseMediumLowBrushAlt through Alt5.
            /// </summary>
            public static object ResolveDisabledBaseMediumLowBrush10(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlDisabledBaseMediumLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the only method here for SystemControlBackgroundAltHighBrush.
            /// </summary>
            public static object ResolveBackgroundAltHighBrush5(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlBackgroundAltHighBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlForegroundBaseHighBrush, which it shares with four other
            /// methods: ResolveForegroundBaseHighBrushAlt through Alt4.
            /// </summary>
            public static object ResolveForegroundBaseHighBrush16(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlForegroundBaseHighBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the second of the six methods for SystemControlDisabledBaseMediumLowBrush.
            /// </summary>
            public static object ResolveDisabledBaseMediumLowBrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlDisabledBaseMediumLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlTransparentBrush. Together with
            /// ResolveTransparentBrushAlt through Alt5, that makes six methods for this key, the
            /// other six-method key besides SystemControlDisabledBaseMediumLowBrush.
            /// </summary>
            public static object ResolveTransparentBrush21(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlTransparentBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This uses the same transparent key as ResolveTransparentBrush21. The Alt suffixes do
            /// not change the lookup.
            /// </summary>
            public static object ResolveTransparentBrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlTransparentBrush")}.ProvideValue(context);
            }
            
            public static object ResolveTransparentBrushAlt2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlTransparentBrush")}.ProvideValue(context);
            }
            
            public static object ResolveTransparentBrushAlt3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlTransparentBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the fifth method for SystemControlTransparentBrush. The sixth,
            /// ResolveTransparentBrushAlt5, appears further down.
            /// </summary>
            public static object ResolveTransparentBrushAlt4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlTransparentBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the only method here for SystemControlHighlightBaseMediumLowBrush. That key
            /// is different from SystemControlHighlightBaseMediumBrush and
            /// SystemControlHighlightBaseMediumHighBrush, which also appear below.
            /// </summary>
            public static object ResolveHighlightBaseMediumLowBrush5(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightBaseMediumLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the second of the four methods for SystemControlForegroundBaseMediumBrush.
            /// </summary>
            public static object ResolveForegroundBaseMediumBrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlForegroundBaseMediumBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlHighlightBaseMediumHighBrush.
            /// ResolveHighlightBaseMediumHighBrushAlt uses the same key.
            /// </summary>
            public static object ResolveHighlightBaseMediumHighBrush6(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightBaseMediumHighBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the second of the five methods for SystemControlForegroundBaseHighBrush.
            /// </summary>
            public static object ResolveForegroundBaseHighBrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlForegroundBaseHighBrush")}.ProvideValue(context);
            }
            
            public static object ResolveDisabledBaseMediumLowBrushAlt2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlDisabledBaseMediumLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the fourth and last method for SystemControlHighlightAccentBrush.
            /// </summary>
            public static object ResolveHighlightAccentBrushAlt3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightAccentBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This repeats CreateAccentLight1Brush step for step. Because each call creates its
            /// own brush, the two methods never return the same instance.
            /// </summary>
            public static object CreateAccentLight1BrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                var brush = new global::Avalonia.Media.SolidColorBrush();
                // The push must come before ProvideValue and must be paired with the PopParent
                // below, just as in CreateAccentLight1Brush.
                context.PushParent(brush);
                context.ProvideTargetProperty = global::Avalonia.Media.SolidColorBrush.ColorProperty;
                var binding = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((Object) ("SystemAccentColorLight1")).ProvideValue(context);
                // The target property is reset before the brush is bound, so the context is clean
                // for the next extension even though the brush is still on the parent stack.
                context.ProvideTargetProperty = null;
                brush.Bind(global::Avalonia.Media.SolidColorBrush.ColorProperty, binding);
                context.PopParent();
                return brush;
            }
            
            /// <summary>
            /// This repeats CreateAccentDark1Brush, bound to SystemAccentColorDark1 and yielding a
            /// separate brush on each call.
            /// </summary>
            public static object CreateAccentDark1BrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                var brush = new global::Avalonia.Media.SolidColorBrush();
                context.PushParent(brush);
                context.ProvideTargetProperty = global::Avalonia.Media.SolidColorBrush.ColorProperty;
                // As in the other three brush builders, the result is a binding rather than a
                // color. It only takes effect once Bind applies it on the next lines.
                var binding = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((Object) ("SystemAccentColorDark1")).ProvideValue(context);
                context.ProvideTargetProperty = null;
                brush.Bind(global::Avalonia.Media.SolidColorBrush.ColorProperty, binding);
                // Popping the brush here keeps the parent stack balanced for the caller, matching
                // the push above.
                context.PopParent();
                return brush;
            }
            
            /// <summary>
            /// This resolves SystemControlDisabledBaseLowBrush. Three more methods share the key:
            /// ResolveDisabledBaseLowBrushAlt, Alt2 and Alt22.
            /// </summary>
            public static object ResolveDisabledBaseLowBrush5(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlDisabledBaseLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlHighlightBaseHighBrush, one of the five-method keys; the
            /// others are ResolveHighlightBaseHighBrushAlt through Alt4.
            /// </summary>
            public static object ResolveHighlightBaseHighBrush7(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightBaseHighBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the only method here for SystemControlHighlightListAccentHighBrush. The
            /// similar SystemControlHighlightListAccentLowBrush is resolved separately further
            /// down.
            /// </summary>
            public static object ResolveHighlightListAccentHighBrush4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightListAccentHighBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlHighlightBaseMediumBrush.
            /// ResolveHighlightBaseMediumBrushAlt uses the same key.
            /// </summary>
            public static object ResolveHighlightBaseMediumBrush4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightBaseMediumBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the third of the six methods for SystemControlDisabledBaseMediumLowBrush.
            /// </summary>
            public static object ResolveDisabledBaseMediumLowBrushAlt3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlDisabledBaseMediumLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the third of the five methods for SystemControlForegroundBaseHighBrush.
            /// </summary>
            public static object ResolveForegroundBaseHighBrushAlt2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlForegroundBaseHighBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the second of the five methods for SystemControlHighlightBaseHighBrush.
            /// </summary>
            public static object ResolveHighlightBaseHighBrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightBaseHighBrush")}.ProvideValue(context);
            }
            
            public static object ResolveHighlightBaseHighBrushAlt2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightBaseHighBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the fourth of the six methods for SystemControlDisabledBaseMediumLowBrush.
            /// </summary>
            public static object ResolveDisabledBaseMediumLowBrushAlt4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlDisabledBaseMediumLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlHighlightAltChromeWhiteBrush. The Alt inside that key
            /// string is part of the resource name and is unrelated to the Alt suffix on method
            /// names. ResolveHighlightAltChromeWhiteBrushAlt uses the same key.
            /// </summary>
            public static object ResolveHighlightAltChromeWhiteBrush7(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightAltChromeWhiteBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlHighlightChromeWhiteBrush, which is a different key from
            /// the one in the methods on either side, despite the similar names.
            /// </summary>
            public static object ResolveHighlightChromeWhiteBrush2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightChromeWhiteBrush")}.ProvideValue(context);
            }
            
            public static object ResolveHighlightAltChromeWhiteBrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightAltChromeWhiteBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlPageBackgroundBaseLowBrush. It is a separate key from
            /// SystemControlBackgroundBaseLowBrush, which two methods further down resolve.
            /// </summary>
            public static object ResolvePageBackgroundBaseLowBrush(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlPageBackgroundBaseLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the fourth of the five methods for SystemControlForegroundBaseHighBrush.
            /// </summary>
            public static object ResolveForegroundBaseHighBrushAlt3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlForegroundBaseHighBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the only method here for SystemControlBackgroundChromeMediumLowBrush.
            /// </summary>
            public static object ResolveBackgroundChromeMediumLowBrush(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlBackgroundChromeMediumLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlTransientBorderBrush. ResolveTransientBorderBrushAlt uses
            /// the same key, while ResolveTransientBackgroundBrush4 resolves a different one.
            /// </summary>
            public static object ResolveTransientBorderBrush4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlTransientBorderBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlForegroundBaseLowBrush. ResolveForegroundBaseLowBrushAlt
            /// and Alt2 share the key.
            /// </summary>
            public static object ResolveForegroundBaseLowBrush(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlForegroundBaseLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the second of the four methods for SystemControlDisabledBaseLowBrush.
            /// </summary>
            public static object ResolveDisabledBaseLowBrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlDisabledBaseLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the third of the four methods for SystemControlForegroundBaseMediumBrush.
            /// </summary>
            public static object ResolveForegroundBaseMediumBrushAlt2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlForegroundBaseMediumBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the second method for SystemControlHighlightBaseMediumHighBrush.
            /// </summary>
            public static object ResolveHighlightBaseMediumHighBrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightBaseMediumHighBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the second method for SystemControlHighlightBaseMediumBrush.
            /// </summary>
            public static object ResolveHighlightBaseMediumBrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightBaseMediumBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the third of the four methods for SystemControlDisabledBaseLowBrush.
            /// </summary>
            public static object ResolveDisabledBaseLowBrushAlt2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlDisabledBaseLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the only method here for SystemControlBackgroundAltMediumLowBrush.
            /// </summary>
            public static object ResolveBackgroundAltMediumLowBrush4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlBackgroundAltMediumLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the only method here for SystemControlPageBackgroundAltMediumBrush.
            /// </summary>
            public static object ResolvePageBackgroundAltMediumBrush3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlPageBackgroundAltMediumBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlBackgroundBaseLowBrush, and
            /// ResolveBackgroundBaseLowBrushAlt does the same. Do not confuse this key with
            /// SystemControlPageBackgroundBaseLowBrush above.
            /// </summary>
            public static object ResolveBackgroundBaseLowBrush5(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlBackgroundBaseLowBrush")}.ProvideValue(context);
            }
            
            public static object ResolveBackgroundBaseLowBrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlBackgroundBaseLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the fifth and last method for SystemControlForegroundBaseHighBrush.
            /// </summary>
            public static object ResolveForegroundBaseHighBrushAlt4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlForegroundBaseHighBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the fourth of the five methods for SystemControlHighlightBaseHighBrush.
            /// ResolveHighlightBaseHighBrushAlt4 follows with the same key.
            /// </summary>
            public static object ResolveHighlightBaseHighBrushAlt3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightBaseHighBrush")}.ProvideValue(context);
            }
            
            public static object ResolveHighlightBaseHighBrushAlt4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightBaseHighBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the sixth and last method for SystemControlDisabledBaseMediumLowBrush.
            /// </summary>
            public static object ResolveDisabledBaseMediumLowBrushAlt5(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlDisabledBaseMediumLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the only method here for SystemControlTransientBackgroundBrush.
            /// </summary>
            public static object ResolveTransientBackgroundBrush4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlTransientBackgroundBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the second method for SystemControlTransientBorderBrush.
            /// </summary>
            public static object ResolveTransientBorderBrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlTransientBorderBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the second of the three methods for SystemControlForegroundBaseLowBrush.
            /// </summary>
            public static object ResolveForegroundBaseLowBrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlForegroundBaseLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the only method here for SystemControlHighlightListAccentLowBrush.
            /// </summary>
            public static object ResolveHighlightListAccentLowBrush3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightListAccentLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the sixth and last method for SystemControlTransparentBrush.
            /// </summary>
            public static object ResolveTransparentBrushAlt5(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlTransparentBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlHighlightListLowBrush. Its only neighbor in the list
            /// family is SystemControlHighlightListMediumBrush, resolved next.
            /// </summary>
            public static object ResolveHighlightListLowBrush3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightListLowBrush")}.ProvideValue(context);
            }
            
            public static object ResolveHighlightListMediumBrush3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightListMediumBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlForegroundTransparentBrush, which is distinct from both
            /// SystemControlTransparentBrush and SystemControlHighlightTransparentBrush. The three
            /// keys are never interchanged by any method here.
            /// </summary>
            public static object ResolveForegroundTransparentBrush3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlForegroundTransparentBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlHighlightTransparentBrush.
            /// ResolveHighlightTransparentBrushAlt uses the same key.
            /// </summary>
            public static object ResolveHighlightTransparentBrush6(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightTransparentBrush")}.ProvideValue(context);
            }
            
            public static object ResolveHighlightTransparentBrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightTransparentBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This resolves SystemControlHighlightAltBaseHighBrush, a different key from
            /// SystemControlHighlightBaseHighBrush. ResolveHighlightAltBaseHighBrushAlt repeats
            /// this lookup.
            /// </summary>
            public static object ResolveHighlightAltBaseHighBrush8(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightAltBaseHighBrush")}.ProvideValue(context);
            }
            
            public static object ResolveHighlightAltBaseHighBrushAlt(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlHighlightAltBaseHighBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the third and last method for SystemControlForegroundBaseLowBrush.
            /// </summary>
            public static object ResolveForegroundBaseLowBrushAlt2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlForegroundBaseLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the fourth and last method for SystemControlDisabledBaseLowBrush, despite
            /// the Alt22 suffix.
            /// </summary>
            public static object ResolveDisabledBaseLowBrushAlt22(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlDisabledBaseLowBrush")}.ProvideValue(context);
            }
            
            /// <summary>
            /// This is the fourth and last method for SystemControlForegroundBaseMediumBrush. Like
            /// every static lookup here, its result reflects the resource present when the call is
            /// made.
            /// </summary>
            public static object ResolveForegroundBaseMediumBrushAlt3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension() {ResourceKey = (Object) ("SystemControlForegroundBaseMediumBrush")}.ProvideValue(context);
            }
        }
    }
}
