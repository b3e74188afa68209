/*
 * Builds template parts in code for the Cupertino theme: a wrapping items panel and a colour
 * swatch for the palette, and a Context that serves as the service provider the markup extensions
 * read while building. Context wraps a parent provider. It answers name-scope, parent-stack,
 * root-object and target requests itself and forwards every other request to that parent. Callers
 * push and pop parents around each build, so resource lookups walk from the innermost pushed
 * object outward and then through the parent provider's own stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.XamlIl.Runtime;

namespace Cupertino.Themes;

public partial class CupertinoTheme
{
    // The search and glass classes share the rounded template that BuildRoundedTemplate builds.
    private static object BuildRoundedTextBoxTemplate(IServiceProvider serviceProvider) => TemplateBuilders.BuildRoundedTemplate(serviceProvider);

    private partial class TemplateBuilders
    {
        public static Context CreateContext(IServiceProvider serviceProvider) => new(serviceProvider);

        /// <summary>The palette's items panel: swatches wrap in rows.</summary>
        public static object BuildPaletteItemsPanel(IServiceProvider serviceProvider) => new WrapPanel { Orientation = Orientation.Horizontal };

        /// <summary>One palette swatch: a 28 by 28 square filled with the item's colour.</summary>
        public static object BuildPaletteSwatch(IServiceProvider serviceProvider)
        {
            // Each swatch gets its own Context, but its name scope is the parent provider's scope
            // when that provider has one.
            var context = CreateContext(serviceProvider);
            var swatch = new Border { Width = 28, Height = 28, CornerRadius = new CornerRadius(6), BorderThickness = new Thickness(0.5) };
            // A dynamic lookup, so the swatch's border changes with the light/dark variant.
            swatch.Bind(Border.BorderBrushProperty, new DynamicResourceExtension("CupertinoSeparatorBrush").ProvideValue(context));
            // An empty path binds to the data item itself. The converter registered in
            // AddResources turns a Color into a brush and turns anything else into null, which
            // leaves the swatch unfilled.
            var colour = new CompiledBindingExtension(new CompiledBindingPathBuilder().Build())
            {
                Converter = (Avalonia.Data.Converters.IValueConverter?)new StaticResourceExtension("CupertinoColorToBrush").ProvideValue(context)
            };
            swatch.Bind(Border.BackgroundProperty, colour.ProvideValue(context));
            return swatch;
        }

        /// <summary>
        /// The services a builder reads while it builds: the template name scope, the parents that
        /// resources are looked up through (innermost first) and the property being provided.
        /// </summary>
        public sealed class Context(IServiceProvider? parent) : IServiceProvider, IAvaloniaXamlIlParentStackProvider, IRootObjectProvider, IProvideValueTarget
        {
            /// <summary>
            /// Parents in push order, outermost first; Parents reads them in reverse.
            /// </summary>
            private readonly List<object> _parents = new();

            /// <summary>
            /// Resolved once when the context is built, falling back to a fresh scope when the
            /// parent offers none.
            /// </summary>
            public INameScope AvaloniaNameScope { get; } = parent?.GetService(typeof(INameScope)) as INameScope ?? new NameScope();
            public object? ProvideTargetProperty { get; set; }
            public object? IntermediateRoot { get; set; }

            public void PushParent(object parentObject) => _parents.Add(parentObject);
            /// <summary>
            /// Every pop must pair with an earlier push; popping an empty list throws.
            /// </summary>
            public void PopParent() => _parents.RemoveAt(_parents.Count - 1);

            /// <summary>
            /// If the theme is pushed first and a panel second, this yields the panel, then the
            /// theme, then the parent provider's parents.
            /// </summary>
            public IEnumerable<object> Parents => Enumerable.Reverse(_parents)
                .Concat((parent?.GetService(typeof(IAvaloniaXamlIlParentStackProvider)) as IAvaloniaXamlIlParentStackProvider)?.Parents ?? []);

            /// <summary>
            /// The parent provider's root comes first, then the first object pushed, and last
            /// IntermediateRoot.
            /// </summary>
            public object RootObject => (parent?.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider)?.RootObject
                ?? (_parents.Count > 0 ? _parents[0] : IntermediateRoot!);
            public object IntermediateRootObject => IntermediateRoot ?? RootObject;
            /// <summary>
            /// The innermost pushed object is the one a markup extension is providing a value for.
            /// </summary>
            public object TargetObject => _parents.Count > 0 ? _parents[^1] : IntermediateRoot!;
            public object TargetProperty => ProvideTargetProperty!;

            public object? GetService(Type serviceType)
            {
                if (serviceType == typeof(INameScope)) return AvaloniaNameScope;
                if (serviceType == typeof(IAvaloniaXamlIlParentStackProvider) || serviceType == typeof(IRootObjectProvider)
                    || serviceType == typeof(IProvideValueTarget)) return this;
                return parent?.GetService(serviceType);
            }
        }
    }
}
