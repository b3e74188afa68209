/*
 * Creates a ContentPresenter named "PART_ContentPresenter", registers it in the context's name
 * scope, and binds its background, content and padding to the templated parent's values.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;

namespace CompiledAvaloniaXaml
{
    public partial class CheckBoxStyles
    {
        private partial class ContentPresenterBuilder
        {
            public static object BuildContentPresenter (IServiceProvider serviceProvider)
            {
                XamlIlContext.Context<ResourceDictionary> context = CreateContext(serviceProvider);
                var presenter = new ContentPresenter();
                context.IntermediateRoot = presenter;
                // The name and bindings are applied between BeginInit and the EndInit call below,
                // so the presenter's initialization brackets them.
                presenter.BeginInit();
                presenter.Name = "PART_ContentPresenter";
                // The registered key matches Name; changing one without the other means name-scope
                // lookups won't find it.
                context.AvaloniaNameScope.Register("PART_ContentPresenter", presenter);
                // TemplateBinding takes each value from the control using this template.
                presenter.Bind(ContentPresenter.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
                presenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty));
                presenter.Bind(ContentPresenter.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
                presenter.EndInit();
                return presenter;
            }
        }
    }
}
