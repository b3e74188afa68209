/*
 * Builds a control theme for TabbedPage in code. The theme sets the page background from a dynamic
 * resource and supplies a template whose content is built lazily by BuildPageContent. That content
 * is a Panel that follows the page's background and holds a stretched TabControl named
 * PART_TabControl, styled by two static-resource themes. BuildStringFormatConverter is separate
 * and returns a new StringFormatConverter on each call.
 */
#pragma warning disable
namespace CompiledAvaloniaXaml
{
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class CheckBoxStyles
    {
        private class ThemeBuilders
        {
            public static unsafe object BuildTabbedPageTheme(global::System.IServiceProvider provider)
            {
                var context = CreateContext(provider);
                var theme = new global::Avalonia.Styling.ControlTheme();
                theme.TargetType = typeof(global::Avalonia.Controls.TabbedPage);
                theme.Add(new global::Avalonia.Styling.Setter
                {
                    // A dynamic resource is resolved when it is looked up, so a later change to
                    // the brush resource repaints the page.
                    Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty,
                    Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SystemControlPageBackgroundAltHighBrush").ProvideValue(context),
                });
                theme.Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty,
                    Value = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate
                    {
                        // Passing a function pointer to BuildPageContent defers building the tree
                        // until the template is applied, so each templated page gets its own Panel
                        // and TabControl. The same context is passed along for resource lookup.
                        Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::Avalonia.Controls.Control>(
                            (nint)(delegate*<global::System.IServiceProvider, object>)&BuildPageContent, context),
                    },
                });
                return theme;
            }

            public static object BuildPageContent(global::System.IServiceProvider provider)
            {
                var context = CreateContext(provider);
                var panel = new global::Avalonia.Controls.Panel();
                // TemplateBinding ties the panel's background to the page's Background, so the
                // brush set by the theme shows through.
                panel.Bind(global::Avalonia.Controls.Panel.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue());
                var tabControl = new global::Avalonia.Controls.TabControl();
                panel.Children.Add(tabControl);
                tabControl.Name = "PART_TabControl";
                // The page can locate this part by name only if the Name and the name-scope
                // registration use the same string.
                context.AvaloniaNameScope.Register("PART_TabControl", tabControl);
                // The "as" cast yields null if the resource is not a ControlTheme.
                tabControl.SetValue(
                    global::Avalonia.StyledElement.ThemeProperty,
                    new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("TabbedPageTabControlTheme").ProvideValue(context) as global::Avalonia.Styling.ControlTheme,
                    global::Avalonia.Data.BindingPriority.Template);
                tabControl.SetValue(
                    global::Avalonia.Controls.ItemsControl.ItemContainerThemeProperty,
                    new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("TabbedPageTabItemTheme").ProvideValue(context) as global::Avalonia.Styling.ControlTheme,
                    global::Avalonia.Data.BindingPriority.Template);
                // Template priority lets values set directly on the TabControl override these
                // alignments.
                tabControl.SetValue(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Stretch, global::Avalonia.Data.BindingPriority.Template);
                tabControl.SetValue(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Stretch, global::Avalonia.Data.BindingPriority.Template);
                return panel;
            }

            public static object BuildStringFormatConverter(global::System.IServiceProvider provider)
            {
                return new global::Avalonia.Controls.Converters.StringFormatConverter();
            }
        }
    }
}
