/*
 * Builds the visual tree for a control template: a centered Viewbox that wraps a content presenter
 * named PART_ContentPresenter, which shows the templated control's Content. The service provider
 * supplies the name scope where the presenter is registered by that name.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;

namespace Daldevel.AvaloniaTheme.MacOS.Internal
{
    internal partial class MacOsTheme : Styles
    {
        private partial class XamlResourceBuilders
        {
            public static object BuildViewboxTemplate(IServiceProvider serviceProvider)
            {
                Viewbox viewbox = new Viewbox();
                // DownOnly lets the Viewbox shrink oversized content to fit but never enlarge
                // content smaller than the available space.
                viewbox.SetValue(Viewbox.StretchDirectionProperty, StretchDirection.DownOnly, BindingPriority.Template);
                viewbox.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, BindingPriority.Template);
                viewbox.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);

                ContentPresenter contentPresenter = new ContentPresenter();
                viewbox.Child = contentPresenter;
                contentPresenter.Name = "PART_ContentPresenter";

                // With a null provider or no INameScope service, registration is skipped and the
                // presenter stays unregistered.
                INameScope nameScope = serviceProvider?.GetService(typeof(INameScope)) as INameScope;
                nameScope?.Register("PART_ContentPresenter", contentPresenter);

                // TemplateBinding reads Content from the control this template is applied to, not
                // from the Viewbox.
                contentPresenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty));
                return viewbox;
            }
        }
    }
}
