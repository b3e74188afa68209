/*
 * Builds a text box template's visual tree in code: a panel that holds a bordered background and a
 * scroll viewer, whose content overlays placeholder text and the text presenter. Each named part
 * is registered in the name scope taken from the service provider, so the templated control can
 * find the PART_ elements by name. Most values come from template bindings to the text box. The
 * background border animates its border brush, and the placeholder brush comes from a dynamic
 * resource.
 */
using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Cupertino.Animation;

namespace Cupertino.Themes;

public partial class CupertinoTheme : Avalonia.Styling.Styles
{
    private static Control BuildTextBoxTemplate(IServiceProvider serviceProvider)
    {
        // A null provider, or one without a name scope, leaves nameScope null, so the ?. calls
        // skip every registration while the tree is still built.
        var nameScope = serviceProvider?.GetService(typeof(INameScope)) as INameScope;

        var root = new Panel();

        var flatBg = new Border { Name = "FlatBg" };
        root.Children.Add(flatBg);
        // The registered key matches the element's Name, so a lookup by either gives the same
        // border.
        nameScope?.Register("FlatBg", flatBg);
        flatBg.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
        flatBg.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
        flatBg.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
        flatBg.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty));

        var borderBrushTransition = new BrushTransition { Property = Border.BorderBrushProperty };
        // The transition's duration comes from MotionDurationExtension with 150 as its input, not
        // a fixed value.
        borderBrushTransition.Bind(TransitionBase.DurationProperty, new MotionDurationExtension(150).ProvideValue(serviceProvider));
        var transitions = new Transitions();
        transitions.Add(borderBrushTransition);
        // The transitions are set at Template priority, like the other values this template fixes
        // rather than binds.
        flatBg.SetValue(Animatable.TransitionsProperty, transitions, BindingPriority.Template);

        var scrollViewer = new ScrollViewer { Name = "PART_ScrollViewer" };
        root.Children.Add(scrollViewer);
        nameScope?.Register("PART_ScrollViewer", scrollViewer);
        // The text box Padding becomes the scroll viewer's Margin, so the padding sits outside the
        // scrolled area.
        scrollViewer.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
        // These bind the ScrollViewer attached properties as set on the text box, so settings
        // placed on the text box reach the inner viewer.
        scrollViewer.Bind(ScrollViewer.HorizontalScrollBarVisibilityProperty, new TemplateBinding(ScrollViewer.HorizontalScrollBarVisibilityProperty));
        scrollViewer.Bind(ScrollViewer.VerticalScrollBarVisibilityProperty, new TemplateBinding(ScrollViewer.VerticalScrollBarVisibilityProperty));
        scrollViewer.Bind(ScrollViewer.IsScrollChainingEnabledProperty, new TemplateBinding(ScrollViewer.IsScrollChainingEnabledProperty));
        scrollViewer.Bind(ScrollViewer.AllowAutoHideProperty, new TemplateBinding(ScrollViewer.AllowAutoHideProperty));

        // A Panel stacks its children in one cell, so the watermark and the presenter overlap,
        // with the watermark added first and drawn below.
        var contentPanel = new Panel();
        scrollViewer.Content = contentPanel;

        var watermark = new TextBlock { Name = "PART_Watermark" };
        contentPanel.Children.Add(watermark);
        nameScope?.Register("PART_Watermark", watermark);
        watermark.Bind(TextBlock.TextProperty, new TemplateBinding(TextBox.PlaceholderTextProperty));
        // The placeholder starts fully transparent, and nothing in this method makes it visible.
        watermark.SetValue(Visual.OpacityProperty, 0d, BindingPriority.Template);
        watermark.Bind(TextBlock.TextAlignmentProperty, new TemplateBinding(TextBox.TextAlignmentProperty));
        watermark.Bind(Layoutable.VerticalAlignmentProperty, new TemplateBinding(TextBox.VerticalContentAlignmentProperty));
        // A dynamic resource makes the placeholder brush follow later changes to that resource.
        watermark.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("CupertinoPlaceholderBrush").ProvideValue(serviceProvider));

        var textPresenter = new TextPresenter { Name = "PART_TextPresenter" };
        contentPanel.Children.Add(textPresenter);
        nameScope?.Register("PART_TextPresenter", textPresenter);
        // Only Text is two-way, so typing in the presenter writes back to the text box, while the
        // other values flow one way from the control.
        textPresenter.Bind(TextPresenter.TextProperty, new TemplateBinding(TextBox.TextProperty) { Mode = BindingMode.TwoWay });
        textPresenter.Bind(TextPresenter.CaretIndexProperty, new TemplateBinding(TextBox.CaretIndexProperty));
        textPresenter.Bind(TextPresenter.SelectionStartProperty, new TemplateBinding(TextBox.SelectionStartProperty));
        textPresenter.Bind(TextPresenter.SelectionEndProperty, new TemplateBinding(TextBox.SelectionEndProperty));
        textPresenter.Bind(TextPresenter.TextAlignmentProperty, new TemplateBinding(TextBox.TextAlignmentProperty));
        textPresenter.Bind(TextPresenter.TextWrappingProperty, new TemplateBinding(TextBox.TextWrappingProperty));
        textPresenter.Bind(TextPresenter.LineHeightProperty, new TemplateBinding(TextBox.LineHeightProperty));
        textPresenter.Bind(TextPresenter.PasswordCharProperty, new TemplateBinding(TextBox.PasswordCharProperty));
        textPresenter.Bind(TextPresenter.RevealPasswordProperty, new TemplateBinding(TextBox.RevealPasswordProperty));
        textPresenter.Bind(TextPresenter.SelectionBrushProperty, new TemplateBinding(TextBox.SelectionBrushProperty));
        textPresenter.Bind(TextPresenter.SelectionForegroundBrushProperty, new TemplateBinding(TextBox.SelectionForegroundBrushProperty));
        textPresenter.Bind(TextPresenter.CaretBrushProperty, new TemplateBinding(TextBox.CaretBrushProperty));
        // This uses the same source as the watermark's alignment, so placeholder and text line up
        // vertically.
        textPresenter.Bind(Layoutable.VerticalAlignmentProperty, new TemplateBinding(TextBox.VerticalContentAlignmentProperty));

        return root;
    }
}
