/*
 * Builds the control theme for TextBox in code rather than from parsed markup: base setters, then
 * a list of nested styles keyed by class or pseudo-class that change its template parts.
 * BuildTextBoxTheme defines three local helpers that build nesting selectors, template-part
 * selectors and dynamic resource references, and uses them throughout. Colours and the base font
 * size come from resource keys looked up at run time, not fixed values. The template is produced
 * on demand by BuildTextBoxTemplate, and a class of "search" or "glass" switches it to
 * BuildRoundedTextBoxTemplate. The same provider is passed to both builders and to the form-factor
 * check.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Platform;
using Avalonia.Styling;
using Cupertino.Controls;

namespace Cupertino.Themes;

public partial class CupertinoTheme : Styles
{
    private partial class TextBoxThemeBuilder
    {
        /// <summary>
        /// The method is unsafe only because it takes function pointers to the two template
        /// builders. Each call builds a new ControlTheme.
        /// </summary>
        public static unsafe object BuildTextBoxTheme(IServiceProvider provider)
        {
            // Matches the themed control itself (the nesting selector) with the given class. A
            // name with a leading colon, such as ":empty", is treated as a pseudo-class, so
            // Self(":error") matches while the TextBox is in its error state.
            static Selector Self(string name) => Selectors.Class(Selectors.Nesting(null), name);

            // Reaches from an owner selector through the control's template to a named child of
            // the given type. For example, Part(Self(":pointerover"), typeof(Border), "FlatBg")
            // selects the FlatBg border while the pointer is over the TextBox.
            static Selector Part(Selector owner, Type type, string name) =>
                Selectors.Name(Selectors.OfType(Selectors.Template(owner), type), name);

            // A dynamic resource is resolved when the setter is applied and updates when that
            // resource changes. Brushes follow the active theme variant without rebuilding this
            // theme, and a key with no resource leaves the property without a value from this
            // setter.
            static DynamicResourceExtension Resource(string key) => new DynamicResourceExtension(key);

            // The focus adorner is set to null, so focus is shown only by the FlatBg and
            // SearchGlyph styles below. The context flyout is chosen once, when the theme is
            // built: mobile form factor gets the horizontal flyout and anything else gets the
            // default one. The template setter does not build the visual tree here. It hands a
            // function pointer to DeferredTransformationFactoryV3, so BuildTextBoxTemplate runs
            // with the same provider each time a TextBox needs its template.
            var theme = new ControlTheme(typeof(TextBox))
            {
                Setters =
                {
                    new Setter(Control.FocusAdornerProperty, null),
                    new Setter(TemplatedControl.ForegroundProperty, Resource("CupertinoLabelBrush")),
                    new Setter(TemplatedControl.BackgroundProperty, Resource("CupertinoCardBrush")),
                    new Setter(TemplatedControl.BorderBrushProperty, Resource("CupertinoFieldBorderBrush")),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0.333, 0.333, 0.333, 0.333)),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(6, 6, 6, 6)),
                    new Setter(TemplatedControl.FontSizeProperty, Resource("CupertinoFontSize17")),
                    new Setter(Layoutable.MinHeightProperty, 34d),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(10, 0, 10, 0)),
                    new Setter(TextBox.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                    new Setter(TextBox.CaretBrushProperty, Resource("CupertinoAccentBrush")),
                    new Setter(TextBox.SelectionBrushProperty, Resource("CupertinoSelectionBrush")),
                    new Setter(TextBox.SelectionForegroundBrushProperty, Resource("CupertinoLabelBrush")),
                    new Setter(Control.ContextFlyoutProperty,
                        OnFormFactorExtension.ShouldProvideOption(provider, FormFactorType.Mobile)
                            ? Resource("HorizontalTextBoxContextFlyout")
                            : Resource("DefaultTextBoxContextFlyout")),
                    new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
                    {
                        Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>(
                            (nint)(delegate*<IServiceProvider, object>)&BuildTextBoxTemplate, provider)
                    }),
                    new Setter(MaskedPrompt.IsEnabledProperty, true),
                },
                Children =
                {
                    new Style
                    {
                        Selector = Self(":touch-mode"),
                        Setters =
                        {
                            new Setter(Control.ContextFlyoutProperty, Resource("HorizontalTextBoxContextFlyout")),
                        }
                    },
                    new Style
                    {
                        Selector = Selectors.Or(new List<Selector> { Self("search"), Self("glass") }),
                        Setters =
                        {
                            new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
                            {
                                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>(
                                    (nint)(delegate*<IServiceProvider, object>)&BuildRoundedTextBoxTemplate, provider)
                            }),
                        }
                    },
                    new Style
                    {
                        Selector = Part(Self(":empty"), typeof(TextBlock), "PART_Watermark"),
                        Setters = { new Setter(Visual.OpacityProperty, 1d) }
                    },
                    new Style
                    {
                        Selector = Part(Self(":pointerover"), typeof(Border), "FlatBg"),
                        Setters = { new Setter(Border.BorderBrushProperty, Resource("CupertinoFieldBorderPointerOverBrush")) }
                    },
                    new Style
                    {
                        Selector = Part(Self(":focus-visible"), typeof(Path), "SearchGlyph"),
                        Setters = { new Setter(Shape.StrokeProperty, Resource("CupertinoAccentBrush")) }
                    },
                    new Style
                    {
                        Selector = Part(Selectors.Not(Self(":focus-visible"), Selectors.Class(null, "search-view-field")), typeof(Border), "FlatBg"),
                        Setters =
                        {
                            new Setter(Border.BorderBrushProperty, Resource("CupertinoAccentBrush")),
                            new Setter(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1)),
                        }
                    },
                    new Style
                    {
                        Selector = Part(Selectors.PropertyEquals(Selectors.Nesting(null), TextBox.IsReadOnlyProperty, true), typeof(Border), "FlatBg"),
                        Setters = { new Setter(Border.BackgroundProperty, Resource("CupertinoReadOnlyFieldBrush")) }
                    },
                    new Style
                    {
                        Selector = Part(Self(":error"), typeof(Border), "FlatBg"),
                        Setters =
                        {
                            new Setter(Border.BorderBrushProperty, Resource("CupertinoDangerBrush")),
                            new Setter(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1)),
                        }
                    },
                    new Style
                    {
                        Selector = Self("cupertino-prompt"),
                        Setters = { new Setter(TemplatedControl.ForegroundProperty, Resource("CupertinoPlaceholderBrush")) }
                    },
                    new Style
                    {
                        Selector = Self(":disabled"),
                        Setters = { new Setter(TemplatedControl.ForegroundProperty, Resource("CupertinoPlaceholderBrush")) }
                    },
                    new Style
                    {
                        Selector = Part(Self("plain"), typeof(Border), "FlatBg"),
                        Setters = { new Setter(Border.BackgroundProperty, new ImmutableSolidColorBrush(Colors.Transparent)) }
                    },
                    new Style
                    {
                        Selector = Self("plain"),
                        Setters =
                        {
                            new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0, 0, 0, 0)),
                            new Setter(Layoutable.MinHeightProperty, 51d),
                            new Setter(TemplatedControl.PaddingProperty, new Thickness(0, 0, 0, 0)),
                        }
                    },
                    new Style
                    {
                        Selector = Part(Selectors.Class(Self("plain"), ":focus"), typeof(Border), "FlatBg"),
                        Setters = { new Setter(Border.BorderBrushProperty, new ImmutableSolidColorBrush(Colors.Transparent)) }
                    },
                    new Style
                    {
                        Selector = Self("search"),
                        Setters =
                        {
                            new Setter(Layoutable.MinHeightProperty, 47d),
                            new Setter(Visual.ClipToBoundsProperty, false),
                            new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(23.5, 23.5, 23.5, 23.5)),
                            new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0, 0, 0, 0)),
                            new Setter(TemplatedControl.PaddingProperty, new Thickness(14, 0, 16, 0)),
                            new Setter(CupertinoSearchFieldShadow.IsAdornerEnabledProperty, true),
                            new Setter(TextBox.CaretBrushProperty, new ImmutableSolidColorBrush(Colors.Transparent)),
                        }
                    },
                    new Style
                    {
                        Selector = Part(Self("search"), typeof(Border), "FlatBg"),
                        Setters =
                        {
                            new Setter(Border.BackgroundProperty, Resource("CupertinoSearchFieldBrush")),
                            new Setter(Layoutable.MarginProperty, new Thickness(0, 0.667, 0, 0.667)),
                            new Setter(Border.CornerRadiusProperty, new CornerRadius(22.5, 22.5, 22.5, 22.5)),
                        }
                    },
                    new Style
                    {
                        Selector = Part(Self("search"), typeof(Path), "SearchGlyph"),
                        Setters =
                        {
                            new Setter(Visual.IsVisibleProperty, true),
                            new Setter(Shape.StrokeProperty, Resource("CupertinoLabelBrush")),
                            new Setter(Shape.StrokeThicknessProperty, 1.44),
                            new Setter(Layoutable.MarginProperty, new Thickness(0, 0, 8.667, 0)),
                        }
                    },
                    new Style
                    {
                        Selector = Part(Self("search"), typeof(TextBlock), "PART_Watermark"),
                        Setters = { new Setter(TextBlock.ForegroundProperty, Resource("CupertinoSearchPlaceholderBrush")) }
                    },
                    new Style
                    {
                        Selector = Part(Self("search"), typeof(Ellipse), "ClearDisc"),
                        Setters = { new Setter(Shape.FillProperty, Resource("CupertinoSearchClearBrush")) }
                    },
                    new Style
                    {
                        Selector = Part(Self("search"), typeof(CupertinoSearchCaret), "SearchCaret"),
                        Setters = { new Setter(Visual.IsVisibleProperty, true) }
                    },
                    new Style
                    {
                        Selector = Part(Self("search"), typeof(Button), "ClearButton"),
                        Setters =
                        {
                            new Setter(Visual.IsVisibleProperty, true),
                            new Setter(Visual.OpacityProperty, 0d),
                            new Setter(InputElement.IsHitTestVisibleProperty, false),
                        }
                    },
                    new Style
                    {
                        Selector = Part(Selectors.Not(Self("search"), Selectors.Class(null, ":empty")), typeof(Button), "ClearButton"),
                        Setters =
                        {
                            new Setter(Visual.OpacityProperty, 1d),
                            new Setter(InputElement.IsHitTestVisibleProperty, true),
                        }
                    },
                    new Style
                    {
                        Selector = Part(Selectors.Not(Self("search"), Selectors.Class(null, ":empty")), typeof(ScrollViewer), "PART_ScrollViewer"),
                        Setters = { new Setter(Layoutable.MarginProperty, new Thickness(0, 0, 24, 0)) }
                    },
                    new Style
                    {
                        Selector = Self("glass"),
                        Setters =
                        {
                            new Setter(Layoutable.MinHeightProperty, 47d),
                            new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(23.5, 23.5, 23.5, 23.5)),
                            new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0, 0, 0, 0)),
                            new Setter(TemplatedControl.PaddingProperty, new Thickness(14, 0, 14, 0)),
                        }
                    },
                    new Style
                    {
                        Selector = Part(Self("glass"), typeof(GlassSurface), "GlassBg"),
                        Setters = { new Setter(Visual.IsVisibleProperty, true) }
                    },
                    new Style
                    {
                        Selector = Part(Self("glass"), typeof(Border), "FlatBg"),
                        Setters = { new Setter(Visual.IsVisibleProperty, false) }
                    },
                    new Style
                    {
                        Selector = Part(Selectors.Class(Self("glass"), ":pointerover"), typeof(GlassSurface), "GlassBg"),
                        Setters = { new Setter(GlassSurface.LightIntensityProperty, 0.35) }
                    },
                    new Style
                    {
                        Selector = Part(Selectors.Class(Self("glass"), ":focus-visible"), typeof(GlassSurface), "GlassBg"),
                        Setters = { new Setter(GlassSurface.LightIntensityProperty, 0.5) }
                    },
                    new Style
                    {
                        Selector = Part(Self("glass"), typeof(Path), "SearchGlyph"),
                        Setters = { new Setter(Visual.IsVisibleProperty, true) }
                    },
                    new Style
                    {
                        Selector = Part(Selectors.Not(Self("glass"), Selectors.Class(null, ":empty")), typeof(Button), "ClearButton"),
                        Setters = { new Setter(Visual.IsVisibleProperty, true) }
                    },
                    new Style
                    {
                        Selector = Part(Selectors.Not(Self("glass"), Selectors.Class(null, ":empty")), typeof(ScrollViewer), "PART_ScrollViewer"),
                        Setters = { new Setter(Layoutable.MarginProperty, new Thickness(0, 0, 24, 0)) }
                    },
                }
            };

            // The theme is returned as object and nothing is cached here, so every call returns a
            // separate instance with its own setters and child styles.
            return theme;
        }
    }
}
