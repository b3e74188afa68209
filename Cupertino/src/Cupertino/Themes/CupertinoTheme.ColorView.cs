/*
 * Builds the control template for ColorView in code and returns its root visual tree. The tree has
 * a segmented tab control with palette, spectrum and sliders tabs, plus a colour preview strip
 * underneath. Every element reads the ColorView through template bindings or compiled bindings to
 * the templated parent, and two-way bindings carry user edits back to it. Each binding and
 * resource lookup resolves through the shared context, whose name scope also holds the named
 * parts. BindToTemplatedParent builds the two-way parent bindings, and SetTemplateValue applies
 * static-resource results, which may be values or bindings.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

namespace Cupertino.Themes;

public partial class CupertinoTheme : Styles
{
    private partial class TemplateBuilders
    {
        public static unsafe object BuildColorViewTemplate(IServiceProvider serviceProvider)
        {
            // The context is passed to every ProvideValue call and name registration below, so
            // bindings, resources and ElementName lookups all resolve against this template
            // instance's scope.
            var context = CreateContext(serviceProvider);

            var root = new Grid();
            // Row 0 sizes to the tab control's content; row 1 takes the remaining height and holds
            // the preview, which is bottom-aligned inside it.
            root.RowDefinitions = new RowDefinitions
            {
                new RowDefinition(new GridLength(0D, GridUnitType.Auto)),
                new RowDefinition(new GridLength(1D, GridUnitType.Star))
            };
            root.SetValue(Layoutable.MarginProperty, new Thickness(12, 12, 12, 12), BindingPriority.Template);

            var tabControl = new TabControl();
            root.Children.Add(tabControl);
            tabControl.Name = "PART_TabControl";
            // The tab control is registered in the template's name scope under its PART_ name, so
            // code holding the name scope can look it up.
            context.AvaloniaNameScope.Register("PART_TabControl", tabControl);
            tabControl.Classes.Add("segmented");
            // TwoWay makes this work in both directions: picking a tab writes the index to
            // ColorView.SelectedIndex, and setting that property switches the tab.
            tabControl.Bind(SelectingItemsControl.SelectedIndexProperty,
                new TemplateBinding(ColorView.SelectedIndexProperty) { Mode = BindingMode.TwoWay }.ProvideValue());
            tabControl.SetValue(TemplatedControl.PaddingProperty, new Thickness(0, 12, 0, 0), BindingPriority.Template);
            tabControl.SetValue(Layoutable.MarginProperty, new Thickness(0, 0, 0, 12), BindingPriority.Template);

            // Palette tab
            var gridTab = new TabItem();
            tabControl.Items.Add(gridTab);
            gridTab.SetValue(HeaderedContentControl.HeaderProperty, "Grid", BindingPriority.Template);
            // Each tab's visibility follows its own ColorView flag, so any of the three tabs can
            // be hidden on its own.
            gridTab.Bind(Visual.IsVisibleProperty, new TemplateBinding(ColorView.IsColorPaletteVisibleProperty).ProvideValue());

            var paletteList = new ListBox();
            gridTab.Content = paletteList;
            paletteList.Bind(ItemsControl.ItemsSourceProperty, new TemplateBinding(ColorView.PaletteColorsProperty).ProvideValue());
            // The resource is cast straight to IValueConverter, so a resource of another type
            // throws here. A missing resource is passed on as a null converter.
            var ignoreNullConverter = (IValueConverter?)new StaticResourceExtension("CupertinoIgnoreNull").ProvideValue(context);
            paletteList.Bind(SelectingItemsControl.SelectedItemProperty,
                BindToTemplatedParent(context, ColorView.ColorProperty, ignoreNullConverter));
            // SetTemplateValue is used because a static resource lookup can yield either a plain
            // value or a binding.
            SetTemplateValue(paletteList, ItemsControl.ItemContainerThemeProperty,
                new StaticResourceExtension("CupertinoPaletteItem").ProvideValue(context));
            // In the ARGB uint form this brush takes, the top byte is alpha, so an alpha of zero
            // gives a fully transparent background.
            paletteList.SetValue(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu), BindingPriority.Template);
            // All three tab contents use a height of 264, so switching tabs does not resize the
            // picker; the swatches wrap in rows as wide as the list is high.
            paletteList.SetValue(Layoutable.HeightProperty, 264d, BindingPriority.Template);
            paletteList.SetValue(Layoutable.WidthProperty, 264d, BindingPriority.Template);
            // With horizontal scrolling disabled, the items panel is measured against the list's
            // 264 width rather than an unbounded width.
            paletteList.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled, BindingPriority.Template);
            // The panel is not built here: the deferred factory calls BuildPaletteItemsPanel
            // through a function pointer, with this context, each time the template is
            // instantiated.
            var itemsPanel = new ItemsPanelTemplate
            {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>(
                    (nint)(delegate*<IServiceProvider, object>)&BuildPaletteItemsPanel, context)
            };
            paletteList.SetValue(ItemsControl.ItemsPanelProperty, itemsPanel, BindingPriority.Template);
            var itemTemplate = new DataTemplate();
            // PushParent makes the DataTemplate the parent seen by the deferred BuildPaletteSwatch factory.
            // PopParent must follow, or later parts of the template would see the wrong parent.
            context.PushParent(itemTemplate);
            itemTemplate.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>(
                (nint)(delegate*<IServiceProvider, object>)&BuildPaletteSwatch, context);
            context.PopParent();
            // The template's content is the deferred BuildPaletteSwatch factory, so one swatch
            // control is built per palette item.
            paletteList.SetValue(ItemsControl.ItemTemplateProperty, itemTemplate, BindingPriority.Template);

            // Spectrum tab
            var spectrumTab = new TabItem();
            tabControl.Items.Add(spectrumTab);
            spectrumTab.SetValue(HeaderedContentControl.HeaderProperty, "Spectrum", BindingPriority.Template);
            spectrumTab.Bind(Visual.IsVisibleProperty, new TemplateBinding(ColorView.IsColorSpectrumVisibleProperty).ProvideValue());

            var spectrumGrid = new Grid();
            spectrumTab.Content = spectrumGrid;
            spectrumGrid.ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(new GridLength(1D, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(0D, GridUnitType.Auto))
            };
            spectrumGrid.RowDefinitions = new RowDefinitions
            {
                new RowDefinition(new GridLength(1D, GridUnitType.Star)),
                new RowDefinition(new GridLength(0D, GridUnitType.Auto))
            };
            // The grid's height is fixed; column 0 stretches for the spectrum, and row 1 and
            // column 1 size to the sliders.
            spectrumGrid.SetValue(Layoutable.HeightProperty, 264d, BindingPriority.Template);

            var colorSpectrum = new ColorSpectrum();
            spectrumGrid.Children.Add(colorSpectrum);
            colorSpectrum.Name = "ColorSpectrum";
            // The spectrum is registered under this name before the ElementName bindings below are
            // built. Those bindings look it up in the same name scope.
            context.AvaloniaNameScope.Register("ColorSpectrum", colorSpectrum);
            // The spectrum edits ColorView.HsvColor directly through a two-way binding to the
            // templated parent.
            colorSpectrum.Bind(ColorSpectrum.HsvColorProperty, BindToTemplatedParent(context, ColorView.HsvColorProperty));
            colorSpectrum.Bind(ColorSpectrum.ShapeProperty, new TemplateBinding(ColorView.ColorSpectrumShapeProperty).ProvideValue());
            colorSpectrum.Bind(ColorSpectrum.ComponentsProperty, new TemplateBinding(ColorView.ColorSpectrumComponentsProperty).ProvideValue());
            colorSpectrum.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
            colorSpectrum.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Stretch, BindingPriority.Template);

            var thirdComponentSlider = new ColorSlider();
            spectrumGrid.Children.Add(thirdComponentSlider);
            thirdComponentSlider.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
            thirdComponentSlider.SetValue(Layoutable.MarginProperty, new Thickness(12, 0, 0, 0), BindingPriority.Template);
            thirdComponentSlider.SetValue(Slider.OrientationProperty, Orientation.Vertical, BindingPriority.Template);
            thirdComponentSlider.SetValue(ColorSlider.IsAlphaVisibleProperty, false, BindingPriority.Template);
            // The vertical slider always works in the Hsva model with its alpha display off. Its
            // channel comes from the spectrum below.
            thirdComponentSlider.SetValue(ColorSlider.ColorModelProperty, ColorModel.Hsva, BindingPriority.Template);
            var thirdComponentBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder()
                .ElementName(context.AvaloniaNameScope, "ColorSpectrum")
                .Property(ColorSpectrum.ThirdComponentProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                .Build());
            // The slider's channel follows whichever component the spectrum's ThirdComponent
            // holds, so it always adjusts the axis the spectrum surface does not show.
            thirdComponentSlider.Bind(ColorSlider.ColorComponentProperty, thirdComponentBinding.ProvideValue(context));
            var spectrumColorBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder()
                .ElementName(context.AvaloniaNameScope, "ColorSpectrum")
                .Property(ColorSpectrum.HsvColorProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                .Build())
            {
                Mode = BindingMode.TwoWay
            };
            // The slider reads and writes the spectrum's HsvColor, not ColorView's. A slider
            // change reaches ColorView through the spectrum's own two-way binding.
            thirdComponentSlider.Bind(ColorSlider.HsvColorProperty, spectrumColorBinding.ProvideValue(context));
            thirdComponentSlider.Bind(Visual.IsVisibleProperty, new TemplateBinding(ColorView.IsColorSpectrumSliderVisibleProperty).ProvideValue());

            var alphaSlider = new ColorSlider();
            spectrumGrid.Children.Add(alphaSlider);
            // Row 1 spanning both columns places the alpha slider under both the spectrum and the
            // vertical slider.
            alphaSlider.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
            alphaSlider.SetValue(Grid.ColumnSpanProperty, 2, BindingPriority.Template);
            alphaSlider.SetValue(Layoutable.MarginProperty, new Thickness(0, 12, 0, 0), BindingPriority.Template);
            alphaSlider.SetValue(Slider.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
            alphaSlider.SetValue(ColorSlider.ColorModelProperty, ColorModel.Hsva, BindingPriority.Template);
            alphaSlider.SetValue(ColorSlider.ColorComponentProperty, ColorComponent.Alpha, BindingPriority.Template);
            // Unlike the vertical slider, this one binds straight to ColorView.HsvColor, with its
            // component fixed to Alpha.
            alphaSlider.Bind(ColorSlider.HsvColorProperty, BindToTemplatedParent(context, ColorView.HsvColorProperty));
            alphaSlider.Bind(Visual.IsVisibleProperty, new TemplateBinding(ColorView.IsAlphaVisibleProperty).ProvideValue());
            // Visibility and enabled state come from separate ColorView flags, so alpha can be
            // shown yet locked.
            alphaSlider.Bind(InputElement.IsEnabledProperty, new TemplateBinding(ColorView.IsAlphaEnabledProperty).ProvideValue());

            // Sliders tab
            var slidersTab = new TabItem();
            tabControl.Items.Add(slidersTab);
            slidersTab.SetValue(HeaderedContentControl.HeaderProperty, "Sliders", BindingPriority.Template);
            slidersTab.Bind(Visual.IsVisibleProperty, new TemplateBinding(ColorView.IsColorComponentsVisibleProperty).ProvideValue());

            var slidersPanel = new StackPanel();
            slidersTab.Content = slidersPanel;
            slidersPanel.SetValue(StackPanel.SpacingProperty, 10d, BindingPriority.Template);
            slidersPanel.SetValue(Layoutable.HeightProperty, 264d, BindingPriority.Template);

            // A DynamicResource brush is used here, so the label colour updates if the resource is
            // replaced after the template is built.
            TextBlock CreateFootnote(string text)
            {
                var label = new TextBlock();
                label.Classes.Add("footnote");
                label.SetValue(TextBlock.TextProperty, text, BindingPriority.Template);
                label.Bind(TextBlock.ForegroundProperty,
                    new DynamicResourceExtension("CupertinoSecondaryLabelBrush").ProvideValue(context));
                return label;
            }

            // Each component slider is a fixed slot, Component1 to Component3. The colour model
            // comes one-way from ColorView.ColorModel, and the colour is two-way with
            // ColorView.HsvColor.
            ColorSlider CreateComponentSlider(ColorComponent component)
            {
                var slider = new ColorSlider();
                // Rounding is enabled on each component slider.
                slider.SetValue(ColorSlider.IsRoundingEnabledProperty, true, BindingPriority.Template);
                slider.SetValue(ColorSlider.ColorComponentProperty, component, BindingPriority.Template);
                slider.Bind(ColorSlider.ColorModelProperty,
                    new TemplateBinding(ColorView.ColorModelProperty) { Mode = BindingMode.OneWay }.ProvideValue());
                slider.Bind(ColorSlider.HsvColorProperty, BindToTemplatedParent(context, ColorView.HsvColorProperty));
                return slider;
            }

            // Children stack in insertion order, so each footnote label sits directly above its
            // slider.
            slidersPanel.Children.Add(CreateFootnote("RED"));
            slidersPanel.Children.Add(CreateComponentSlider(ColorComponent.Component1));
            slidersPanel.Children.Add(CreateFootnote("GREEN"));
            slidersPanel.Children.Add(CreateComponentSlider(ColorComponent.Component2));
            slidersPanel.Children.Add(CreateFootnote("BLUE"));
            slidersPanel.Children.Add(CreateComponentSlider(ColorComponent.Component3));

            var hexRow = new Grid();
            slidersPanel.Children.Add(hexRow);
            // The auto column fits the HEX label, and the star column gives the text box the rest
            // of the row.
            hexRow.ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(new GridLength(0D, GridUnitType.Auto)),
                new ColumnDefinition(new GridLength(1D, GridUnitType.Star))
            };
            hexRow.SetValue(Layoutable.MarginProperty, new Thickness(0, 4, 0, 0), BindingPriority.Template);

            var hexLabel = CreateFootnote("HEX");
            hexRow.Children.Add(hexLabel);
            hexLabel.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);

            var hexTextBox = new TextBox();
            hexRow.Children.Add(hexTextBox);
            hexTextBox.Name = "PART_HexTextBox";
            // No binding is set on the text box's text here; it is only registered under its PART_
            // name in the template's name scope.
            context.AvaloniaNameScope.Register("PART_HexTextBox", hexTextBox);
            hexTextBox.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
            hexTextBox.SetValue(Layoutable.MarginProperty, new Thickness(10, 0, 0, 0), BindingPriority.Template);
            hexTextBox.SetValue(TextBox.MaxLengthProperty, 9, BindingPriority.Template);

            // Preview
            var previewGrid = new Grid();
            root.Children.Add(previewGrid);
            previewGrid.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
            previewGrid.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Bottom, BindingPriority.Template);
            previewGrid.SetValue(Layoutable.MarginProperty, new Thickness(0, 12, 0, 0), BindingPriority.Template);
            // The preview sits in root row 1 and has its own visibility flag on ColorView.
            previewGrid.Bind(Visual.IsVisibleProperty, new TemplateBinding(ColorView.IsColorPreviewVisibleProperty).ProvideValue());

            var checkeredBorder = new Border();
            // The checkered border is added first, so it is drawn beneath the colour border that
            // shares its grid cell.
            previewGrid.Children.Add(checkeredBorder);
            checkeredBorder.SetValue(Layoutable.HeightProperty, 32d, BindingPriority.Template);
            checkeredBorder.SetValue(Border.CornerRadiusProperty, new CornerRadius(10, 10, 10, 10), BindingPriority.Template);
            SetTemplateValue(checkeredBorder, Border.BackgroundProperty,
                new StaticResourceExtension("CupertinoCheckeredBrush").ProvideValue(context));

            var colorBorder = new Border();
            previewGrid.Children.Add(colorBorder);
            // The same 32 height and radius 10 make the colour border cover the checkered one
            // exactly, so a translucent colour shows the checker through it.
            colorBorder.SetValue(Layoutable.HeightProperty, 32d, BindingPriority.Template);
            colorBorder.SetValue(Border.CornerRadiusProperty, new CornerRadius(10, 10, 10, 10), BindingPriority.Template);
            // A template binding from Color, converted to a brush by the CupertinoColorToBrush
            // resource, fills the colour border's background.
            var colorBinding = new TemplateBinding(ColorView.ColorProperty)
            {
                Converter = (IValueConverter?)new StaticResourceExtension("CupertinoColorToBrush").ProvideValue(context)
            };
            colorBorder.Bind(Border.BackgroundProperty, colorBinding.ProvideValue());

            return root;
        }

        /// <summary>
        /// Builds a compiled binding from the templated parent to the given property. The mode is
        /// always TwoWay, and the converter is attached only when one is supplied. The palette
        /// list, spectrum, alpha slider and component sliders all get their parent bindings from
        /// here.
        /// </summary>
        private static CompiledBinding BindToTemplatedParent(IServiceProvider context, AvaloniaProperty property, IValueConverter? converter = null)
        {
            var binding = new CompiledBindingExtension(new CompiledBindingPathBuilder()
                .TemplatedParent()
                .Property(property, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                .Build())
            {
                Mode = BindingMode.TwoWay
            };
            if (converter != null)
            {
                binding.Converter = converter;
            }
            // ProvideValue with the context ties the TemplatedParent path to the control this
            // template is applied to.
            return binding.ProvideValue(context);
        }

        /// <summary>
        /// Applies a resolved resource to a property. A binding is attached with Bind; anything
        /// else is stored at Template priority, which a local value on the element outranks.
        /// </summary>
        private static void SetTemplateValue(AvaloniaObject target, AvaloniaProperty property, object? value)
        {
            if (value is BindingBase binding)
            {
                target.Bind(property, binding);
            }
            else
            {
                target.SetValue(property, value, BindingPriority.Template);
            }
        }
    }
}
