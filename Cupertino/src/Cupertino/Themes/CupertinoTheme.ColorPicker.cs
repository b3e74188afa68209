#pragma warning disable 436
#pragma warning disable CS0105
#pragma warning disable CS0108
#pragma warning disable CS0114
#pragma warning disable CS0169
#pragma warning disable CS0219
#pragma warning disable CS0649
#pragma warning disable CS0693
#pragma warning disable CS1591

using System;
using Avalonia;
using Avalonia.Styling;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Data.Converters;
#if !DISABLE_XAML_GENERATED_BINDING_DIAGNOSTICS
using Avalonia.Diagnostics;
#endif
using Avalonia.Controls.Shapes;
using SkiaSharp;
#pragma warning disable 612, 618
namespace Cupertino.Themes
{
public partial class CupertinoTheme : Avalonia.Styling.Styles
{
    private partial class TemplateBuilders
    {
        public static object BuildColorPickerTemplate(global::System.IServiceProvider param)
        {
            var context = CreateContext(param);

            global::Avalonia.Data.CompiledBinding TemplatedParentBinding(global::Avalonia.AvaloniaProperty property, global::Avalonia.Data.BindingMode mode)
            {
                var extension = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(
                    new global::Avalonia.Data.CompiledBindingPathBuilder()
                        .TemplatedParent()
                        .Property(property, global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                        .Build());
                extension.Mode = mode;
                context.ProvideTargetProperty = property;
                var binding = extension.ProvideValue(context);
                context.ProvideTargetProperty = null;
                return binding;
            }

    // /Controls/ColorPicker.axaml:321:10
    var swatchButton = new global::Avalonia.Controls.Button();
    context.IntermediateRoot = swatchButton;
    swatchButton.BeginInit();
        context.PushParent(swatchButton);
    swatchButton
        .Name
        = "PART_SwatchButton";
    {
        var elementName = swatchButton.Name;
            context.AvaloniaNameScope.Register(elementName, swatchButton);
    }
    (swatchButton.Classes).Add("plain");
    (swatchButton.Classes).Add("colour-swatch");
    swatchButton
        .SetValue(global::Avalonia.Controls.Button.PaddingProperty, new global::Avalonia.Thickness(0.000000, 0.000000, 0.000000, 0.000000), global::Avalonia.Data.BindingPriority.LocalValue);
    swatchButton
        .SetValue(global::Avalonia.Controls.Button.CornerRadiusProperty, new global::Avalonia.CornerRadius(999.000000, 999.000000, 999.000000, 999.000000), global::Avalonia.Data.BindingPriority.LocalValue);
    swatchButton
        .SetValue(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Left, global::Avalonia.Data.BindingPriority.LocalValue);

    // /Controls/ColorPicker.axaml:324:14
    var flyout = new global::Avalonia.Controls.Flyout();
        context.PushParent(flyout);
    flyout.SetValue(global::Avalonia.Controls.Primitives.PopupFlyoutBase.PlacementProperty, global::Avalonia.Controls.PlacementMode.BottomEdgeAlignedLeft, global::Avalonia.Data.BindingPriority.LocalValue);
    var presenterThemeResource = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("CupertinoColorFlyoutPresenter");
    context.ProvideTargetProperty = global::Avalonia.Controls.Flyout.FlyoutPresenterThemeProperty;
    object presenterTheme = presenterThemeResource.ProvideValue(context);
    context.ProvideTargetProperty = null;
    flyout.SetValue(global::Avalonia.Controls.Flyout.FlyoutPresenterThemeProperty, presenterTheme, global::Avalonia.Data.BindingPriority.LocalValue);

    // /Controls/ColorPicker.axaml:326:16
    var colorView = new global::Avalonia.Controls.ColorView();
    ((colorView)).BeginInit();
    flyout.Content = colorView;
        context.PushParent(colorView);
    colorView.Bind(global::Avalonia.Controls.ColorView.ColorProperty, TemplatedParentBinding(global::Avalonia.Controls.ColorView.ColorProperty, global::Avalonia.Data.BindingMode.TwoWay));
    colorView.Bind(global::Avalonia.Controls.ColorView.PaletteProperty, TemplatedParentBinding(global::Avalonia.Controls.ColorView.PaletteProperty, global::Avalonia.Data.BindingMode.Default));
    colorView.Bind(global::Avalonia.Controls.ColorView.IsAlphaVisibleProperty, TemplatedParentBinding(global::Avalonia.Controls.ColorView.IsAlphaVisibleProperty, global::Avalonia.Data.BindingMode.Default));
    colorView.Bind(global::Avalonia.Controls.ColorView.IsAlphaEnabledProperty, TemplatedParentBinding(global::Avalonia.Controls.ColorView.IsAlphaEnabledProperty, global::Avalonia.Data.BindingMode.Default));
        context.PopParent();
    ((colorView)).EndInit();
        context.PopParent();
    swatchButton
        .SetValue(global::Avalonia.Controls.Button.FlyoutProperty, flyout, global::Avalonia.Data.BindingPriority.LocalValue);

    // /Controls/ColorPicker.axaml:332:12
    var panel = new global::Avalonia.Controls.Panel();
    ((panel)).BeginInit();
    swatchButton
        .Content = panel;
        context.PushParent(panel);
    var widthResource = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("CupertinoColourSwatchSize");
    context.ProvideTargetProperty = global::Avalonia.Layout.Layoutable.WidthProperty;
    object swatchWidth = widthResource.ProvideValue(context);
    context.ProvideTargetProperty = null;
    panel.SetValue(global::Avalonia.Layout.Layoutable.WidthProperty, swatchWidth, global::Avalonia.Data.BindingPriority.LocalValue);
    var heightResource = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("CupertinoColourSwatchSize");
    context.ProvideTargetProperty = global::Avalonia.Layout.Layoutable.HeightProperty;
    object swatchHeight = heightResource.ProvideValue(context);
    context.ProvideTargetProperty = null;
    panel.SetValue(global::Avalonia.Layout.Layoutable.HeightProperty, swatchHeight, global::Avalonia.Data.BindingPriority.LocalValue);

    // /Controls/ColorPicker.axaml:334:14
    var checkeredEllipse = new global::Avalonia.Controls.Shapes.Ellipse();
    ((checkeredEllipse)).BeginInit();
    panel.Children.Add(checkeredEllipse);
        context.PushParent(checkeredEllipse);
    var checkeredResource = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("CupertinoCheckeredBrush");
    context.ProvideTargetProperty = global::Avalonia.Controls.Shapes.Shape.FillProperty;
    object checkeredBrush = checkeredResource.ProvideValue(context);
    context.ProvideTargetProperty = null;
    checkeredEllipse.SetValue(global::Avalonia.Controls.Shapes.Shape.FillProperty, checkeredBrush, global::Avalonia.Data.BindingPriority.LocalValue);
        context.PopParent();
    ((checkeredEllipse)).EndInit();

    // /Controls/ColorPicker.axaml:335:14
    var colorEllipse = new global::Avalonia.Controls.Shapes.Ellipse();
    ((colorEllipse)).BeginInit();
    panel.Children.Add(colorEllipse);
        context.PushParent(colorEllipse);
    var colorTemplateBinding = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ColorView.ColorProperty);
        context.PushParent(colorTemplateBinding);
    var converterResource = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("CupertinoColorToBrush");
    colorTemplateBinding.Converter = (global::Avalonia.Data.Converters.IValueConverter)converterResource.ProvideValue(context);
        context.PopParent();
    colorEllipse.Bind(global::Avalonia.Controls.Shapes.Shape.FillProperty, colorTemplateBinding.ProvideValue());
        context.PopParent();
    ((colorEllipse)).EndInit();

    // /Controls/ColorPicker.axaml:336:14
    var outlineEllipse = new global::Avalonia.Controls.Shapes.Ellipse();
    ((outlineEllipse)).BeginInit();
    panel.Children.Add(outlineEllipse);
        context.PushParent(outlineEllipse);
    var separatorResource = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("CupertinoSeparatorBrush");
    context.ProvideTargetProperty = global::Avalonia.Controls.Shapes.Shape.StrokeProperty;
    var separatorBinding = separatorResource.ProvideValue(context);
    context.ProvideTargetProperty = null;
    outlineEllipse.Bind(global::Avalonia.Controls.Shapes.Shape.StrokeProperty, separatorBinding);
    outlineEllipse.SetValue(global::Avalonia.Controls.Shapes.Shape.StrokeThicknessProperty, 1d, global::Avalonia.Data.BindingPriority.LocalValue);
        context.PopParent();
    ((outlineEllipse)).EndInit();

        context.PopParent();
    ((panel)).EndInit();
        context.PopParent();
    swatchButton.EndInit();
    return swatchButton;
        }
    }
}
}
