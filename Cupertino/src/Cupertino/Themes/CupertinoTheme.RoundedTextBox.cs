/*
 * Builds in code the visual tree for a rounded text box template. A root Panel stacks a glass
 * surface, a flat bordered background and a two-column content grid. The grid holds a search glyph
 * in its auto-sized first column. Its star column holds a scroll viewer around a watermark, the
 * text presenter and a custom search caret, with a clear button pinned to the right edge. Each
 * named element is registered in the name scope from the service provider so styles and the
 * TextBox can look it up. The glass surface, glyph, caret and clear button all start hidden, so
 * the flat border is the only background shown by default.
 */
using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using Cupertino.Animation;
using Cupertino.Controls;
using Path = Avalonia.Controls.Shapes.Path;
using Shape = Avalonia.Controls.Shapes.Shape;

namespace Cupertino.Themes;

public partial class CupertinoTheme : Styles
{
    private partial class TemplateBuilders
    {
        public static object BuildRoundedTemplate(IServiceProvider serviceProvider)
        {
            // The cast yields null when no INameScope is supplied; the null-conditional Register
            // calls are then skipped, and the named parts cannot be found by name.
            var nameScope = serviceProvider.GetService(typeof(INameScope)) as INameScope;

            // A Panel puts every child in the same area and draws later children on top, so the
            // order is glass, then flat background, then content.
            var root = new Panel();

            // Glass background
            var glassBg = new GlassSurface();
            root.Children.Add(glassBg);
            glassBg.Name = "GlassBg";
            nameScope?.Register("GlassBg", glassBg);
            // Starts hidden; with FlatBg visible by default, the glass look appears only if
            // something later sets IsVisible to true.
            glassBg.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
            // TemplateBinding.ProvideValue gives a binding to the templated control's
            // CornerRadius, so the glass shape follows the control's rounding instead of a fixed
            // value.
            glassBg.Bind(GlassSurface.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty).ProvideValue());
            glassBg.SetValue(GlassSurface.BlurRadiusProperty, 14.0, BindingPriority.Template);
            glassBg.SetValue(GlassSurface.GlassThicknessProperty, 7.0, BindingPriority.Template);
            glassBg.SetValue(GlassSurface.RefractionStrengthProperty, 8.0, BindingPriority.Template);
            glassBg.SetValue(GlassSurface.ChromaticAberrationProperty, 0.15, BindingPriority.Template);
            glassBg.SetValue(GlassSurface.LightIntensityProperty, 0.15, BindingPriority.Template);
            glassBg.SetValue(GlassSurface.FresnelStrengthProperty, 0.3, BindingPriority.Template);
            glassBg.SetValue(GlassSurface.ShadowOpacityProperty, 0.1, BindingPriority.Template);
            glassBg.SetValue(GlassSurface.ShadowBlurProperty, 8.0, BindingPriority.Template);
            glassBg.SetValue(GlassSurface.ShadowOffsetProperty, 2.0, BindingPriority.Template);
            // GetResourceObservable re-resolves the resource whenever it changes, for example on a
            // theme variant switch, so the tint follows the active theme.
            glassBg.Bind(GlassSurface.TintProperty, glassBg.GetResourceObservable("CupertinoGlassButtonTint"), BindingPriority.Template);

            // Flat background
            var flatBg = new Border();
            root.Children.Add(flatBg);
            flatBg.Name = "FlatBg";
            nameScope?.Register("FlatBg", flatBg);
            // The background comes from a theme resource, while the border brush, thickness and
            // radius come from the templated control itself.
            flatBg.Bind(Border.BackgroundProperty, flatBg.GetResourceObservable("CupertinoCardBrush"), BindingPriority.Template);
            flatBg.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty).ProvideValue());
            flatBg.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue());
            flatBg.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty).ProvideValue());

            // Only the border brush is animated, so any change to the control's BorderBrush blends
            // over the duration from MotionDurationExtension(150) instead of switching at once.
            var transitions = new Transitions();
            var borderBrushTransition = new BrushTransition
            {
                Property = Border.BorderBrushProperty
            };
            borderBrushTransition.Bind(TransitionBase.DurationProperty, new MotionDurationExtension(150).ProvideValue(serviceProvider));
            transitions.Add(borderBrushTransition);
            flatBg.SetValue(Animatable.TransitionsProperty, transitions, BindingPriority.Template);

            // Content grid
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions
                {
                    new ColumnDefinition(new GridLength(0.0, GridUnitType.Auto)),
                    new ColumnDefinition(new GridLength(1.0, GridUnitType.Star))
                }
            };
            root.Children.Add(grid);
            // Padding is applied as the grid's margin, so it insets the glyph, text and clear
            // button but not the two backgrounds behind them.
            grid.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty).ProvideValue());

            // Search glyph
            var searchGlyph = new Path();
            grid.Children.Add(searchGlyph);
            searchGlyph.Name = "SearchGlyph";
            nameScope?.Register("SearchGlyph", searchGlyph);
            searchGlyph.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
            // A static resource is resolved once, at build time. If it is not a Geometry, the `as`
            // cast leaves Data null and the glyph draws nothing.
            var searchGeometry = new StaticResourceExtension("CupertinoSearchGeometry").ProvideValue(serviceProvider);
            searchGlyph.SetValue(Path.DataProperty, searchGeometry as Geometry, BindingPriority.Template);
            searchGlyph.Bind(Shape.StrokeProperty, searchGlyph.GetResourceObservable("CupertinoSecondaryLabelBrush"), BindingPriority.Template);
            searchGlyph.SetValue(Shape.StrokeThicknessProperty, 1.67, BindingPriority.Template);
            searchGlyph.SetValue(Shape.StrokeLineCapProperty, PenLineCap.Round, BindingPriority.Template);
            // With Stretch.None, the geometry is drawn at its own coordinates inside the 17 by 17
            // box rather than scaled to fit it.
            searchGlyph.SetValue(Layoutable.WidthProperty, 17.0, BindingPriority.Template);
            searchGlyph.SetValue(Layoutable.HeightProperty, 17.0, BindingPriority.Template);
            searchGlyph.SetValue(Shape.StretchProperty, Stretch.None, BindingPriority.Template);
            // An invisible element measures to zero, so while the glyph is hidden the Auto column
            // collapses and the text starts at the left padding edge.
            searchGlyph.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
            // The 8-unit right margin separates a visible glyph from the text that follows it in
            // column 1.
            searchGlyph.SetValue(Layoutable.MarginProperty, new Thickness(0.0, 0.0, 8.0, 0.0), BindingPriority.Template);
            searchGlyph.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);

            // Scroll viewer
            var scrollViewer = new ScrollViewer();
            grid.Children.Add(scrollViewer);
            scrollViewer.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
            // The PART_ names follow the convention TextBox uses to locate its scroll viewer,
            // presenter and watermark after the template is applied.
            scrollViewer.Name = "PART_ScrollViewer";
            nameScope?.Register("PART_ScrollViewer", scrollViewer);
            // These four TemplateBindings pass the TextBox's scroll settings through to the inner
            // scroll viewer.
            scrollViewer.Bind(ScrollViewer.HorizontalScrollBarVisibilityProperty, new TemplateBinding(ScrollViewer.HorizontalScrollBarVisibilityProperty).ProvideValue());
            scrollViewer.Bind(ScrollViewer.VerticalScrollBarVisibilityProperty, new TemplateBinding(ScrollViewer.VerticalScrollBarVisibilityProperty).ProvideValue());
            scrollViewer.Bind(ScrollViewer.IsScrollChainingEnabledProperty, new TemplateBinding(ScrollViewer.IsScrollChainingEnabledProperty).ProvideValue());
            scrollViewer.Bind(ScrollViewer.AllowAutoHideProperty, new TemplateBinding(ScrollViewer.AllowAutoHideProperty).ProvideValue());

            // This panel overlays the watermark, the presenter and the caret in one area, with the
            // caret drawn on top and the watermark beneath the text.
            var textPanel = new Panel();
            scrollViewer.Content = textPanel;

            // Watermark
            var watermark = new TextBlock();
            textPanel.Children.Add(watermark);
            watermark.Name = "PART_Watermark";
            nameScope?.Register("PART_Watermark", watermark);
            // The watermark shows the TextBox's PlaceholderText, aligned the same way as the real
            // text.
            watermark.Bind(TextBlock.TextProperty, new TemplateBinding(TextBox.PlaceholderTextProperty).ProvideValue());
            // It starts fully transparent rather than hidden, so it keeps its layout and only its
            // opacity needs to change to show it.
            watermark.SetValue(Visual.OpacityProperty, 0.0, BindingPriority.Template);
            watermark.Bind(TextBlock.TextAlignmentProperty, new TemplateBinding(TextBox.TextAlignmentProperty).ProvideValue());
            watermark.Bind(Layoutable.VerticalAlignmentProperty, new TemplateBinding(TextBox.VerticalContentAlignmentProperty).ProvideValue());
            watermark.Bind(TextBlock.ForegroundProperty, watermark.GetResourceObservable("CupertinoPlaceholderBrush"), BindingPriority.Template);

            // Text presenter
            var textPresenter = new TextPresenter();
            textPanel.Children.Add(textPresenter);
            textPresenter.Name = "PART_TextPresenter";
            nameScope?.Register("PART_TextPresenter", textPresenter);
            // Only the text binding is TwoWay, so edits made through the presenter flow back into
            // TextBox.Text. Caret, selection and styling values flow one way from the control.
            textPresenter.Bind(TextPresenter.TextProperty, new TemplateBinding(TextBox.TextProperty) { Mode = BindingMode.TwoWay }.ProvideValue());
            textPresenter.Bind(TextPresenter.CaretIndexProperty, new TemplateBinding(TextBox.CaretIndexProperty).ProvideValue());
            textPresenter.Bind(TextPresenter.SelectionStartProperty, new TemplateBinding(TextBox.SelectionStartProperty).ProvideValue());
            textPresenter.Bind(TextPresenter.SelectionEndProperty, new TemplateBinding(TextBox.SelectionEndProperty).ProvideValue());
            textPresenter.Bind(TextPresenter.TextAlignmentProperty, new TemplateBinding(TextBox.TextAlignmentProperty).ProvideValue());
            textPresenter.Bind(TextPresenter.TextWrappingProperty, new TemplateBinding(TextBox.TextWrappingProperty).ProvideValue());
            textPresenter.Bind(TextPresenter.LineHeightProperty, new TemplateBinding(TextBox.LineHeightProperty).ProvideValue());
            textPresenter.Bind(TextPresenter.PasswordCharProperty, new TemplateBinding(TextBox.PasswordCharProperty).ProvideValue());
            textPresenter.Bind(TextPresenter.RevealPasswordProperty, new TemplateBinding(TextBox.RevealPasswordProperty).ProvideValue());
            textPresenter.Bind(TextPresenter.SelectionBrushProperty, new TemplateBinding(TextBox.SelectionBrushProperty).ProvideValue());
            textPresenter.Bind(TextPresenter.SelectionForegroundBrushProperty, new TemplateBinding(TextBox.SelectionForegroundBrushProperty).ProvideValue());
            textPresenter.Bind(TextPresenter.CaretBrushProperty, new TemplateBinding(TextBox.CaretBrushProperty).ProvideValue());
            // The presenter uses the same vertical content alignment as the watermark, so the
            // placeholder and the typed text sit on the same line.
            textPresenter.Bind(Layoutable.VerticalAlignmentProperty, new TemplateBinding(TextBox.VerticalContentAlignmentProperty).ProvideValue());

            // Search caret
            var searchCaret = new CupertinoSearchCaret();
            textPanel.Children.Add(searchCaret);
            searchCaret.Name = "SearchCaret";
            nameScope?.Register("SearchCaret", searchCaret);
            searchCaret.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
            // Turning off hit testing lets pointer input pass through the overlaid caret to the
            // text presenter beneath it.
            searchCaret.SetValue(InputElement.IsHitTestVisibleProperty, false, BindingPriority.Template);
            searchCaret.Bind(CupertinoSearchCaret.BrushProperty, searchCaret.GetResourceObservable("CupertinoSearchCaretBrush"), BindingPriority.Template);
            searchCaret.SetValue(CupertinoSearchCaret.CaretWidthProperty, 2.0, BindingPriority.Template);
            // The caret is drawn 2 wide and 23 tall, with its brush taken from a theme resource.
            searchCaret.SetValue(CupertinoSearchCaret.CaretHeightProperty, 23.0, BindingPriority.Template);

            // Clear button
            var clearButton = new Button();
            // The button shares column 1 with the scroll viewer. It is added later and
            // right-aligned, so it floats over the right end of the text area instead of taking
            // its own column.
            grid.Children.Add(clearButton);
            clearButton.Name = "ClearButton";
            nameScope?.Register("ClearButton", clearButton);
            clearButton.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
            var clearButtonTheme = new StaticResourceExtension("CupertinoTextBoxClearButton").ProvideValue(serviceProvider);
            // If the resource is not a ControlTheme, the cast yields null and the button keeps its
            // default theme.
            clearButton.SetValue(StyledElement.ThemeProperty, clearButtonTheme as ControlTheme, BindingPriority.Template);
            clearButton.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
            // The compiled path walks up to the nearest TextBox ancestor and exposes a command
            // that calls Clear on it, so clicking the button empties that text box's text.
            var clearCommandPath = new CompiledBindingPathBuilder()
                .Ancestor(typeof(TextBox), 0)
                .Command("Clear", (target, parameter) => ((TextBox)target).Clear(), null, null)
                .Build();
            clearButton.Bind(Button.CommandProperty, new CompiledBindingExtension(clearCommandPath).ProvideValue(serviceProvider));
            clearButton.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Right, BindingPriority.Template);
            clearButton.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);

            // The root Panel is the finished template tree; the parts are reached through the name
            // scope registrations above.
            return root;
        }
    }
}
