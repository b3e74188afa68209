/*
 * Supplies the theme's brush resources as static factory methods on a nested builder class, each
 * taking the caller's service provider and wrapping it with CreateContext. Most methods resolve an
 * existing system brush by key through StaticResourceExtension and return it unchanged. The others
 * create a new SolidColorBrush and bind its Color to an accent colour key through
 * DynamicResourceExtension. The Resolve methods leave the context untouched and hold no state, so
 * they can run in any order. The Build methods change the context's parent stack and target
 * property while they run, and restore both before they return.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Animation;
using Avalonia.Media.Immutable;
using Avalonia.Metadata;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media.Transformation;
using Avalonia.Utilities;
#pragma warning disable 1591, 219, 414
namespace Daldevel.AvaloniaTheme.MacOS.Internal
{
    internal partial class MacOsTheme : global::Avalonia.Styling.Styles {
        /// <summary>
        /// Holds one factory method per resource entry of the theme. Methods with the same key
        /// differ only in name, so renaming or merging them means changing every place that refers
        /// to each name.
        /// </summary>
        private partial class XamlResourceBuilders
        {
            /// <summary>
            /// Each Resolve method looks up a shared system brush by key once, at the moment it is
            /// called. Because this is a static lookup, later changes to that key are not picked up
            /// by the value already returned, unlike the Build methods that bind to accent colours.
            /// If the key cannot be found, the result depends on StaticResourceExtension's lookup,
            /// not on anything in this class.
            /// </summary>
            public static object ResolveTransparentBrush19(global::System.IServiceProvider param)
            {
                // The context wraps the caller's service provider; the key lookup below resolves
                // relative to where the caller is in the resource tree, so the same key can yield
                // different brushes in different scopes.
                var context = CreateContext(param);
                // ProvideValue is called once and its result is returned as object, with no cast
                // or check here, so a caller that needs an IBrush must test or cast the value
                // itself.
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Same key and body as ResolveTransparentBrush19. Each numbered variant holds its own
            /// copy of the key string, so editing one leaves the others unchanged.
            /// </summary>
            public static object ResolveTransparentBrushVariant2(global::System.IServiceProvider param)
            {
                // The context lives only in this local and is rebuilt from param on every call;
                // the method writes no field, so nothing carries over from one call to the next.
                var context = CreateContext(param);
                // The looked-up value is handed back as it is; nothing in this method wraps,
                // replaces or validates it.
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// The key is a string literal, so a misspelt key still compiles and shows up only when
            /// the lookup runs.
            /// </summary>
            public static object ResolveTransparentBrushVariant3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Calling this twice performs two separate lookups; this class caches no result
            /// between calls.
            /// </summary>
            public static object ResolveTransparentBrushVariant4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// No brush is created here. Unlike the Build methods, this returns what the resource
            /// tree already holds under SystemControlTransparentBrush.
            /// </summary>
            public static object ResolveTransparentBrushVariant5(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Nothing is pushed onto the context and no target property is set, so this method
            /// leaves the context as CreateContext produced it.
            /// </summary>
            public static object ResolveTransparentBrushVariant6(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// The body matches every other transparent-brush variant. Which variant a resource
            /// entry uses is fixed by the name it refers to, not by anything in the method.
            /// </summary>
            public static object ResolveTransparentBrushVariant7(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Another copy of the SystemControlTransparentBrush lookup; it gives the same result
            /// as the other variants when called from the same place in the resource tree.
            /// </summary>
            public static object ResolveTransparentBrushVariant8(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Takes only the provider and reads nothing else, so its result depends only on the
            /// key and on where that provider sits.
            /// </summary>
            public static object ResolveTransparentBrushVariant9(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// A repeat of the transparent-brush lookup, kept separate by name only.
            /// </summary>
            public static object ResolveTransparentBrushVariant10(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Same static lookup as the other transparent variants; it has no parameters besides
            /// the provider.
            /// </summary>
            public static object ResolveTransparentBrushVariant11(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Transparent-brush lookup again; a change to its key string would affect only the
            /// entry that names this method.
            /// </summary>
            public static object ResolveTransparentBrushVariant12(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Last of the first run of SystemControlTransparentBrush methods; the run resumes with
            /// Variant14 after the methods for other keys.
            /// </summary>
            public static object ResolveTransparentBrushVariant13(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Looks up SystemControlForegroundBaseMediumBrush in the same static way as the
            /// transparent-brush methods; only the key differs.
            /// ResolveForegroundBaseMediumBrushVariant2, further down, repeats it.
            /// </summary>
            public static object ResolveForegroundBaseMediumBrush6(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlForegroundBaseMediumBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// The only method here with the key SystemControlHighlightBaseMediumHighBrush, so it
            /// is the single place that decides what its resource entry receives.
            /// </summary>
            public static object ResolveHighlightBaseMediumHighBrush4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHighlightBaseMediumHighBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// The only method here for SystemControlHighlightBaseHighBrush. It is distinct from
            /// SystemControlHighlightBaseMediumHighBrush just above, even though the names share
            /// most of their letters.
            /// </summary>
            public static object ResolveHighlightBaseHighBrush5(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHighlightBaseHighBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// First of three methods for SystemControlDisabledBaseMediumLowBrush; Variant2 and
            /// Variant3, further down, have the same body.
            /// </summary>
            public static object ResolveDisabledBaseMediumLowBrush8(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlDisabledBaseMediumLowBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Builds a new SolidColorBrush whose Color tracks the SystemAccentColorLight1
            /// resource. Each call returns a separate brush instance, so callers never share one
            /// brush object through this method.
            /// </summary>
            public static object BuildAccentLight1Brush(global::System.IServiceProvider param)
            {
                // The context is created before the brush so that the brush can be pushed onto it.
                // This one context then serves the push, the setting and clearing of the target
                // property, and the pop below.
                var context = CreateContext(param);
                // A new brush is made with no Color set here; its Color comes only through the
                // binding attached below.
                var brush = new global::Avalonia.Media.SolidColorBrush();
                // The brush is pushed as the current parent so the dynamic lookup below resolves
                // from the brush's place in the resource tree. Every PushParent must be matched by
                // the PopParent further down, or later lookups on this context resolve against the
                // wrong parent.
                context.PushParent(brush);
                {
                    // The extension object is built inside this call and used once, so no two
                    // brushes share a DynamicResourceExtension instance.
                    var bind = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension
                    {
                        // This key names a Color resource, not a Brush. That is why the target is
                        // ColorProperty and why the result goes onto the brush's Color rather than
                        // being returned itself.
                        ResourceKey = "SystemAccentColorLight1"
                    };
                    // DynamicResourceExtension needs the target property to shape its result;
                    // setting it to ColorProperty makes the value returned below bind to a Color,
                    // not a Brush.
                    context.ProvideTargetProperty = SolidColorBrush.ColorProperty;
                    // ProvideValue runs while the brush is the pushed parent and ColorProperty is
                    // the target; its result is passed to Bind as it is, without inspection.
                    var bindRes = bind.ProvideValue(context);
                    // Clear the target property straight after use so a later ProvideValue on this
                    // shared context does not see ColorProperty left over from this brush.
                    context.ProvideTargetProperty = null;
                    // Binding rather than assigning is what lets the brush follow changes to
                    // SystemAccentColorLight1; a one-time Color assignment would keep the first
                    // accent colour forever.
                    brush.Bind(global::Avalonia.Media.SolidColorBrush.ColorProperty, bindRes);
                }
                // Pops the parent pushed above; this must come after the Bind call so the binding
                // is created while the brush is still the current parent.
                context.PopParent();
                // The returned object is the brush, not bindRes. The binding lives on the brush,
                // and by this point the parent pushed above has been popped.
                return brush;
            }
            /// <summary>
            /// The key here is SystemControlHighlightTransparentBrush, not
            /// SystemControlTransparentBrush; the two names are close but are looked up as
            /// different keys.
            /// </summary>
            public static object ResolveHighlightTransparentBrush4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHighlightTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Variant14 resumes the SystemControlTransparentBrush methods after the highlight
            /// keys, with a body that matches the earlier variants.
            /// </summary>
            public static object ResolveTransparentBrushVariant14(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Static lookup of the shared accent brush: unlike the Build methods, this does not
            /// create a new brush, it hands back whatever SystemControlHighlightAccentBrush
            /// resolves to.
            /// </summary>
            public static object ResolveHighlightAccentBrush5(global::System.IServiceProvider param)
            {
                // Same context set-up as the other Resolve methods; no parent is pushed, because
                // nothing is being built.
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHighlightAccentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Same as BuildAccentLight1Brush: a fresh brush bound to SystemAccentColorLight1, kept
            /// as its own method so each resource entry gets its own brush instance.
            /// </summary>
            public static object BuildAccentLight1BrushVariant2(global::System.IServiceProvider param)
            {
                // Each call goes through its own CreateContext, so the push and pop in this method
                // affect only the context made here.
                var context = CreateContext(param);
                // This is a new brush for each call, so changes made to it through one resource
                // entry do not touch the brush of another entry.
                var brush = new global::Avalonia.Media.SolidColorBrush();
                // Push and pop must stay paired around the binding, as in BuildAccentLight1Brush.
                context.PushParent(brush);
                {
                    var bind = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension
                    {
                        // Same key as BuildAccentLight1Brush; changing it here affects only the
                        // brushes this method makes.
                        ResourceKey = "SystemAccentColorLight1"
                    };
                    // Target property must be set before ProvideValue and cleared right after, as
                    // in BuildAccentLight1Brush.
                    context.ProvideTargetProperty = SolidColorBrush.ColorProperty;
                    // Runs with the brush as parent and ColorProperty as target, the two states
                    // set just before it.
                    var bindRes = bind.ProvideValue(context);
                    context.ProvideTargetProperty = null;
                    // Bind names ColorProperty itself, so it does not rely on
                    // ProvideTargetProperty, which has already been cleared by this point.
                    brush.Bind(global::Avalonia.Media.SolidColorBrush.ColorProperty, bindRes);
                }
                // Comes after Bind, in the same order as BuildAccentLight1Brush, so the binding is
                // created while the brush is still the current parent.
                context.PopParent();
                return brush;
            }
            /// <summary>
            /// Builds a fresh SolidColorBrush whose Color stays bound to SystemAccentColorDark1, so
            /// it updates when the system accent colour changes.
            /// </summary>
            public static object BuildAccentDark1Brush(global::System.IServiceProvider param)
            {
                // A fresh context for this call; the Dark1 brush shares no state with the Light1
                // builders.
                var context = CreateContext(param);
                // This is a new SolidColorBrush for each call; its Color is supplied only by the
                // Dark1 binding below.
                var brush = new global::Avalonia.Media.SolidColorBrush();
                // The brush becomes the lookup parent for the dynamic resource below; PopParent
                // further down must always undo this.
                context.PushParent(brush);
                {
                    var bind = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension
                    {
                        // This key string is the only difference from BuildAccentLight1Brush; the
                        // push, target, bind and pop steps are the same.
                        ResourceKey = "SystemAccentColorDark1"
                    };
                    // ColorProperty is the target so the dynamic resource yields a Color binding
                    // for the brush.
                    context.ProvideTargetProperty = SolidColorBrush.ColorProperty;
                    // Moving this call outside the push, or past the target reset, would change
                    // the scope or the target it resolves against.
                    var bindRes = bind.ProvideValue(context);
                    // Reset so the shared context carries no stale target into later lookups.
                    context.ProvideTargetProperty = null;
                    // With the binding in place, a change to SystemAccentColorDark1 updates the
                    // Color of this same brush instance rather than swapping in another brush.
                    brush.Bind(global::Avalonia.Media.SolidColorBrush.ColorProperty, bindRes);
                }
                // Undoes the PushParent above once Bind is done, so the context goes back without
                // this brush as its parent.
                context.PopParent();
                return brush;
            }
            /// <summary>
            /// A further copy of the SystemControlTransparentBrush lookup, identical to Variant14.
            /// </summary>
            public static object ResolveTransparentBrushVariant15(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Transparent-brush lookup, kept distinct only by its name.
            /// </summary>
            public static object ResolveTransparentBrushVariant16(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Same body as the other transparent variants; it pushes nothing and sets no target.
            /// </summary>
            public static object ResolveTransparentBrushVariant17(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// The only method here for SystemControlBackgroundBaseMediumLowBrush. It is distinct
            /// from SystemControlBackgroundBaseLowBrush, which two methods further down use.
            /// </summary>
            public static object ResolveBackgroundBaseMediumLowBrush4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlBackgroundBaseMediumLowBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Transparent-brush lookup again, in the run that ends with Variant19 further down.
            /// </summary>
            public static object ResolveTransparentBrushVariant18(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Second method for SystemControlHighlightAccentBrush. It shares
            /// ResolveHighlightAccentBrush5's key and body, so both give the same result from the
            /// same scope.
            /// </summary>
            public static object ResolveHighlightAccentBrushVariant2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHighlightAccentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Another separate brush bound to SystemAccentColorLight1; see BuildAccentLight1Brush
            /// for the push, target and pop order.
            /// </summary>
            public static object BuildAccentLight1BrushVariant3(global::System.IServiceProvider param)
            {
                // Third Light1 builder, with a body that matches BuildAccentLight1Brush line for
                // line.
                var context = CreateContext(param);
                var brush = new global::Avalonia.Media.SolidColorBrush();
                // The push comes before the extension is asked for a value, so that ProvideValue
                // sees the brush as its parent.
                context.PushParent(brush);
                {
                    var bind = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension
                    {
                        ResourceKey = "SystemAccentColorLight1"
                    };
                    // Set immediately before ProvideValue; any other lookup placed between these
                    // two lines would also see ColorProperty as its target.
                    context.ProvideTargetProperty = SolidColorBrush.ColorProperty;
                    var bindRes = bind.ProvideValue(context);
                    context.ProvideTargetProperty = null;
                    // This attaches the Light1 binding to this brush alone; the other Light1
                    // builders each attach their own.
                    brush.Bind(global::Avalonia.Media.SolidColorBrush.ColorProperty, bindRes);
                }
                // Pop after Bind, restoring the context before the brush is returned.
                context.PopParent();
                return brush;
            }
            /// <summary>
            /// Another separate brush bound to SystemAccentColorDark1; same push, target and pop
            /// order as BuildAccentDark1Brush.
            /// </summary>
            public static object BuildAccentDark1BrushVariant2(global::System.IServiceProvider param)
            {
                // Second Dark1 builder, a copy of BuildAccentDark1Brush that produces its own
                // brush.
                var context = CreateContext(param);
                var brush = new global::Avalonia.Media.SolidColorBrush();
                context.PushParent(brush);
                {
                    var bind = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension
                    {
                        // Dark1 key. An accent change reaches this brush and the brush from
                        // BuildAccentDark1Brush separately, each through its own binding.
                        ResourceKey = "SystemAccentColorDark1"
                    };
                    context.ProvideTargetProperty = SolidColorBrush.ColorProperty;
                    var bindRes = bind.ProvideValue(context);
                    context.ProvideTargetProperty = null;
                    // The method keeps no reference to the binding or to bindRes after this; only
                    // the brush holds the binding.
                    brush.Bind(global::Avalonia.Media.SolidColorBrush.ColorProperty, bindRes);
                }
                // Restores the parent stack after Bind, as in the other builders.
                context.PopParent();
                return brush;
            }
            /// <summary>
            /// First of two methods for SystemControlBackgroundBaseLowBrush;
            /// ResolveBackgroundBaseLowBrushVariant2 below matches it.
            /// </summary>
            public static object ResolveBackgroundBaseLowBrush4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlBackgroundBaseLowBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Third method for SystemControlHighlightAccentBrush, using the same static lookup as
            /// ResolveHighlightAccentBrush5.
            /// </summary>
            public static object ResolveHighlightAccentBrushVariant3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHighlightAccentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Separate brush bound to SystemAccentColorLight1, following the same order of steps.
            /// </summary>
            public static object BuildAccentLight1BrushVariant4(global::System.IServiceProvider param)
            {
                // Fourth Light1 builder, with the same steps as the first: create, push, target,
                // resolve, clear, bind, pop, return.
                var context = CreateContext(param);
                var brush = new global::Avalonia.Media.SolidColorBrush();
                // This brush stays the current parent only until the pop after Bind.
                context.PushParent(brush);
                {
                    var bind = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension
                    {
                        ResourceKey = "SystemAccentColorLight1"
                    };
                    // The target must be set before the ProvideValue call that follows it.
                    context.ProvideTargetProperty = SolidColorBrush.ColorProperty;
                    var bindRes = bind.ProvideValue(context);
                    // Cleared before Bind, which takes the property itself, so the cleared target
                    // does not affect the binding.
                    context.ProvideTargetProperty = null;
                    brush.Bind(global::Avalonia.Media.SolidColorBrush.ColorProperty, bindRes);
                }
                // Must stay after Bind and must stay paired with the push above.
                context.PopParent();
                return brush;
            }
            /// <summary>
            /// Separate brush bound to SystemAccentColorDark1, following the same order of steps.
            /// </summary>
            public static object BuildAccentDark1BrushVariant3(global::System.IServiceProvider param)
            {
                // Third Dark1 builder; it differs from the Light1 builders only in its key.
                var context = CreateContext(param);
                var brush = new global::Avalonia.Media.SolidColorBrush();
                context.PushParent(brush);
                {
                    var bind = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension
                    {
                        // SystemAccentColorDark1 again; every Dark1 builder here refers to this
                        // same key.
                        ResourceKey = "SystemAccentColorDark1"
                    };
                    context.ProvideTargetProperty = SolidColorBrush.ColorProperty;
                    var bindRes = bind.ProvideValue(context);
                    context.ProvideTargetProperty = null;
                    // Attaches the Dark1 binding to the new brush before the pop that follows.
                    brush.Bind(global::Avalonia.Media.SolidColorBrush.ColorProperty, bindRes);
                }
                // Restores the context before returning, so later use of the context does not see
                // this brush as parent.
                context.PopParent();
                return brush;
            }
            /// <summary>
            /// Second lookup of SystemControlBackgroundBaseLowBrush, identical to
            /// ResolveBackgroundBaseLowBrush4.
            /// </summary>
            public static object ResolveBackgroundBaseLowBrushVariant2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlBackgroundBaseLowBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// First of six methods for SystemControlHighlightAltChromeWhiteBrush: this one,
            /// Variants 2 to 5 that follow, and Variant6 further down.
            /// </summary>
            public static object ResolveHighlightAltChromeWhiteBrush6(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHighlightAltChromeWhiteBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Same key and body as ResolveHighlightAltChromeWhiteBrush6.
            /// </summary>
            public static object ResolveHighlightAltChromeWhiteBrushVariant2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHighlightAltChromeWhiteBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// A repeat of the AltChromeWhite lookup, separate by name only.
            /// </summary>
            public static object ResolveHighlightAltChromeWhiteBrushVariant3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHighlightAltChromeWhiteBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// AltChromeWhite lookup; it gives the same result as its siblings when called from the
            /// same scope.
            /// </summary>
            public static object ResolveHighlightAltChromeWhiteBrushVariant4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHighlightAltChromeWhiteBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Last of the consecutive AltChromeWhite methods; one more, Variant6, comes later.
            /// </summary>
            public static object ResolveHighlightAltChromeWhiteBrushVariant5(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHighlightAltChromeWhiteBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// First of seven methods for SystemControlForegroundChromeWhiteBrush; Variants 2 to 7
            /// follow directly.
            /// </summary>
            public static object ResolveForegroundChromeWhiteBrush2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlForegroundChromeWhiteBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Same key and body as ResolveForegroundChromeWhiteBrush2.
            /// </summary>
            public static object ResolveForegroundChromeWhiteBrushVariant2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlForegroundChromeWhiteBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Foreground ChromeWhite lookup, separate only by name.
            /// </summary>
            public static object ResolveForegroundChromeWhiteBrushVariant3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlForegroundChromeWhiteBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Another copy of the same lookup; it keeps no state between calls.
            /// </summary>
            public static object ResolveForegroundChromeWhiteBrushVariant4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlForegroundChromeWhiteBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Same lookup again; its key string is independent of the copies in its siblings.
            /// </summary>
            public static object ResolveForegroundChromeWhiteBrushVariant5(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlForegroundChromeWhiteBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Foreground ChromeWhite lookup, matching the others in this run.
            /// </summary>
            public static object ResolveForegroundChromeWhiteBrushVariant6(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlForegroundChromeWhiteBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Seventh and last ForegroundChromeWhite method.
            /// </summary>
            public static object ResolveForegroundChromeWhiteBrushVariant7(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlForegroundChromeWhiteBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Each of the Medium and High list accent keys has a single method here; this one
            /// resolves the Medium key.
            /// </summary>
            public static object ResolveHighlightListAccentMediumBrush3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHighlightListAccentMediumBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Resolves the High list accent key, separately from the Medium one just above.
            /// </summary>
            public static object ResolveHighlightListAccentHighBrush3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHighlightListAccentHighBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Fourth and last method for SystemControlHighlightAccentBrush.
            /// </summary>
            public static object ResolveHighlightAccentBrushVariant4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHighlightAccentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// SystemControlHighlightBaseMediumLowBrush and SystemControlHighlightBaseMediumBrush,
            /// the key of the next method, differ by one word; mixing them up still compiles and
            /// just resolves a different brush.
            /// </summary>
            public static object ResolveHighlightBaseMediumLowBrush4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHighlightBaseMediumLowBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// The only method here for SystemControlHighlightBaseMediumBrush.
            /// </summary>
            public static object ResolveHighlightBaseMediumBrush3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHighlightBaseMediumBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Sixth AltChromeWhite method, set apart from the other five only by its position in
            /// the class.
            /// </summary>
            public static object ResolveHighlightAltChromeWhiteBrushVariant6(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHighlightAltChromeWhiteBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Second of the three SystemControlDisabledBaseMediumLowBrush methods.
            /// </summary>
            public static object ResolveDisabledBaseMediumLowBrushVariant2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlDisabledBaseMediumLowBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// The hyperlink keys come in two strengths here, BaseHigh in this method and
            /// BaseMediumHigh a few methods below, each resolved once per call.
            /// </summary>
            public static object ResolveHyperlinkBaseHighBrush2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHyperlinkBaseHighBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// First of two methods for SystemControlForegroundBaseHighBrush;
            /// ResolveForegroundBaseHighBrushVariant2 near the end matches it.
            /// </summary>
            public static object ResolveForegroundBaseHighBrush14(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlForegroundBaseHighBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// The only method for SystemControlDisabledChromeMediumLowBrush, a different key from
            /// the DisabledBaseMediumLow ones.
            /// </summary>
            public static object ResolveDisabledChromeMediumLowBrush2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlDisabledChromeMediumLowBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Resolves the BaseMediumHigh hyperlink key, counterpart to
            /// ResolveHyperlinkBaseHighBrush2.
            /// </summary>
            public static object ResolveHyperlinkBaseMediumHighBrush2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlHyperlinkBaseMediumHighBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// The only method here for SystemControlBackgroundAltHighBrush.
            /// </summary>
            public static object ResolveBackgroundAltHighBrush4(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlBackgroundAltHighBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// The only method for SystemControlForegroundChromeMediumBrush, distinct from the
            /// ForegroundChromeWhite run above.
            /// </summary>
            public static object ResolveForegroundChromeMediumBrush2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlForegroundChromeMediumBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Third and last SystemControlDisabledBaseMediumLowBrush method.
            /// </summary>
            public static object ResolveDisabledBaseMediumLowBrushVariant3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlDisabledBaseMediumLowBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Last SystemControlTransparentBrush method. Together with ResolveTransparentBrush19
            /// and Variants 2 to 18, it makes nineteen methods for this one key.
            /// </summary>
            public static object ResolveTransparentBrushVariant19(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Second ForegroundBaseHigh lookup, matching ResolveForegroundBaseHighBrush14.
            /// </summary>
            public static object ResolveForegroundBaseHighBrushVariant2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlForegroundBaseHighBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Second ForegroundBaseMedium lookup, matching ResolveForegroundBaseMediumBrush6.
            /// </summary>
            public static object ResolveForegroundBaseMediumBrushVariant2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlForegroundBaseMediumBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Static lookup of the reveal background brush; a missing key is handled by
            /// StaticResourceExtension, not here.
            /// </summary>
            public static object ResolveTransparentRevealBackgroundBrush3(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                // The result is returned with no change, in the same way as the other Resolve
                // methods.
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentRevealBackgroundBrush"}.ProvideValue(context)
                ;
            }
            /// <summary>
            /// Resolves the reveal border key, a separate key from the reveal background one above,
            /// using the same static lookup.
            /// </summary>
            public static object ResolveTransparentRevealBorderBrush2(global::System.IServiceProvider param)
            {
                var context = CreateContext(param);
                return
                new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension {ResourceKey = "SystemControlTransparentRevealBorderBrush"}.ProvideValue(context)
                ;
            }
        }
    }
}
