/*
 * Builds the Avalonia control theme for TagInput: base property setters, a control template, and
 * nested styles that react to the control's pseudo-classes. Visual values are mostly looked up by
 * resource key through DynamicResource, so they resolve where the control sits and follow resource
 * changes. The template content comes from Build_268 through a function pointer and is built per
 * templated control. The :empty, :focus-within, :disabled and :error styles reach into named
 * template parts, so the template must contain elements with those names and types for them to
 * match.
 */
using System;
using Avalonia.Controls;
using Avalonia.Styling;
using Avalonia.Controls.Primitives;
using Avalonia;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Daldevel.AvaloniaControls.Controls;

namespace Daldevel.AvaloniaTheme.MacOS.Internal;

internal partial class MacOsTheme : Styles
{
    private partial class XamlResourceBuilders
    {
        /// <summary>
        /// Marked unsafe only because it takes the address of Build_268; the provider it receives
        /// is forwarded to the deferred template factory.
        /// </summary>
        public static unsafe object BuildTagInputTheme(IServiceProvider provider)
        {
            ControlTheme theme = new ControlTheme
            {
                TargetType = typeof(TagInput)
            };

            theme.Add(new Setter
            {
                Property = Layoutable.HorizontalAlignmentProperty,
                Value = HorizontalAlignment.Stretch
            });
            theme.Add(new Setter
            {
                Property = Layoutable.VerticalAlignmentProperty,
                Value = VerticalAlignment.Center
            });
            // Dynamic resources are resolved against the control's resource scope at runtime, not
            // when the theme is built.
            theme.Add(new Setter
            {
                Property = Layoutable.MinHeightProperty,
                Value = DynamicResource("TagInputMinHeight")
            });
            // Written as a double literal because the boxed setter value has to match the
            // property's double type.
            theme.Add(new Setter
            {
                Property = Layoutable.MaxWidthProperty,
                Value = 800d
            });
            theme.Add(new Setter
            {
                Property = TemplatedControl.BackgroundProperty,
                Value = DynamicResource("TextBoxBackgroundBrush")
            });
            theme.Add(new Setter
            {
                Property = TemplatedControl.BorderBrushProperty,
                Value = DynamicResource("TextBoxBorderBrush")
            });
            theme.Add(new Setter
            {
                Property = TemplatedControl.BorderThicknessProperty,
                Value = DynamicResource("TextBoxBorderThickness")
            });
            theme.Add(new Setter
            {
                Property = TemplatedControl.ForegroundProperty,
                Value = DynamicResource("ForegroundHighBrush")
            });
            // Thickness arguments run left, top, right, bottom, giving 2 horizontal and 1
            // vertical.
            theme.Add(new Setter
            {
                Property = TemplatedControl.PaddingProperty,
                Value = new Thickness(2d, 1d, 2d, 1d)
            });
            theme.Add(new Setter
            {
                Property = TemplatedControl.CornerRadiusProperty,
                Value = DynamicResource("TextBoxCornerRadius")
            });
            // Clearing the default adorner leaves the FocusRing border, made visible in the
            // :focus-within style, as the focus cue.
            theme.Add(new Setter
            {
                Property = Control.FocusAdornerProperty,
                Value = null
            });
            // Turned off so template parts drawn past the control's bounds are not cut off.
            theme.Add(new Setter
            {
                Property = Visual.ClipToBoundsProperty,
                Value = false
            });

            // Build_268 is stored as a raw function pointer and cast to nint for the runtime
            // helper, which calls it each time the template is applied.
            delegate*<IServiceProvider, object> buildTemplateContent = &Build_268;
            theme.Add(new Setter
            {
                Property = TemplatedControl.TemplateProperty,
                Value = new ControlTemplate
                {
                    TargetType = typeof(TagInput),
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)buildTemplateContent, provider)
                }
            });

            // Nesting(null) stands for the themed control itself; this matches a TextBlock named
            // PART_Placeholder inside its template while the control has :empty.
            Style placeholderStyle = new Style
            {
                Selector = Selectors.Nesting(null)
                    .Class(":empty")
                    .Template()
                    .OfType(typeof(TextBlock))
                    .Name("PART_Placeholder")
            };
            placeholderStyle.Add(new Setter
            {
                Property = Visual.IsVisibleProperty,
                Value = true
            });
            theme.Add(placeholderStyle);

            // Child styles added below inherit this selector, so they apply only while focus is
            // inside the control.
            Style focusWithinStyle = new Style
            {
                Selector = Selectors.Nesting(null).Class(":focus-within")
            };
            Style focusRingStyle = new Style
            {
                Selector = Selectors.Nesting(null)
                    .Template()
                    .OfType(typeof(Border))
                    .Name("FocusRing")
            };
            focusRingStyle.Add(new Setter
            {
                Property = Visual.IsVisibleProperty,
                Value = true
            });
            focusWithinStyle.Add(focusRingStyle);
            // Gives the BottomBorder part the accent color while focused.
            Style bottomBorderStyle = new Style
            {
                Selector = Selectors.Nesting(null)
                    .Template()
                    .OfType(typeof(Border))
                    .Name("BottomBorder")
            };
            bottomBorderStyle.Add(new Setter
            {
                Property = Border.BorderBrushProperty,
                Value = DynamicResource("SystemAccentColor")
            });
            focusWithinStyle.Add(bottomBorderStyle);
            theme.Add(focusWithinStyle);

            // Only the foreground changes; children take the dimmer brush where they inherit it.
            Style disabledStyle = new Style
            {
                Selector = Selectors.Nesting(null).Class(":disabled")
            };
            disabledStyle.Add(new Setter
            {
                Property = TemplatedControl.ForegroundProperty,
                Value = DynamicResource("ForegroundLowBrush")
            });
            theme.Add(disabledStyle);

            // Recolors PART_BorderElement rather than the control's own BorderBrush setter.
            Style errorStyle = new Style
            {
                Selector = Selectors.Nesting(null)
                    .Class(":error")
                    .Template()
                    .OfType(typeof(Border))
                    .Name("PART_BorderElement")
            };
            errorStyle.Add(new Setter
            {
                Property = Border.BorderBrushProperty,
                Value = DynamicResource("SystemControlErrorTextForegroundBrush")
            });
            theme.Add(errorStyle);

            return theme;
        }

        /// <summary>
        /// Each call makes a new extension object holding just the key; keys are not checked here,
        /// so a missing key leaves the property unresolved.
        /// </summary>
        private static DynamicResourceExtension DynamicResource(string key)
        {
            return new DynamicResourceExtension(key);
        }
    }
}
