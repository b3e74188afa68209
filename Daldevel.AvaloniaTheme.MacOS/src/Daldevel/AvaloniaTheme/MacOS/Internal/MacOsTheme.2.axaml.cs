/*
 * Builds theme resources in code for this style collection: three horizontal stack panels that
 * differ only in margin, and a control theme for EditableComboBox. The control theme starts from
 * the theme already registered for that control type. Most of its setters resolve brushes and
 * sizes through dynamic resources, so they follow theme changes at runtime. A nested style swaps
 * the border brush while the control is in an error state.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Styling;
using Daldevel.AvaloniaControls.Controls;
using System;

namespace Daldevel.AvaloniaTheme.MacOS.Internal;

internal partial class MacOsTheme : Avalonia.Styling.Styles
{
	/// <summary>
	/// Loads the markup paired with this partial class into this instance.
	/// </summary>
	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}

	private partial class XamlResourceBuilders
	{
		/// <summary>
		/// Each call creates a new panel instance; the margin is 4 on the left, 2 on top and
		/// bottom, and 0 on the right.
		/// </summary>
		public static object CreateStackPanelMarginLeft(IServiceProvider serviceProvider)
		{
			var panel = new StackPanel();
			// BeginInit and EndInit bracket the setters, so the panel finishes initialization
			// once, with all values already set. Template priority lets local values set later
			// take precedence.
			panel.BeginInit();
			panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
			panel.SetValue(Layoutable.MarginProperty, new Thickness(4, 2, 0, 2), BindingPriority.Template);
			panel.SetValue(StackPanel.SpacingProperty, 2d, BindingPriority.Template);
			panel.EndInit();
			return panel;
		}

		public static object CreateStackPanelMarginAll(IServiceProvider serviceProvider)
		{
			var panel = new StackPanel();
			panel.BeginInit();
			panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
			// This variant uses an even 2 on all four sides.
			panel.SetValue(Layoutable.MarginProperty, new Thickness(2, 2, 2, 2), BindingPriority.Template);
			panel.SetValue(StackPanel.SpacingProperty, 2d, BindingPriority.Template);
			panel.EndInit();
			return panel;
		}

		public static object CreateStackPanelMarginRight(IServiceProvider serviceProvider)
		{
			var panel = new StackPanel();
			panel.BeginInit();
			panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
			// This variant mirrors the left one: 0 on the left and 4 on the right.
			panel.SetValue(Layoutable.MarginProperty, new Thickness(0, 2, 4, 2), BindingPriority.Template);
			panel.SetValue(StackPanel.SpacingProperty, 2d, BindingPriority.Template);
			panel.EndInit();
			return panel;
		}

		public static object CreateEditableComboBoxTheme(IServiceProvider serviceProvider)
		{
			var theme = new ControlTheme
			{
				TargetType = typeof(EditableComboBox),
			};
			// The theme is looked up by the EditableComboBox type key. Setters added below
			// override or extend that base theme.
			theme.BasedOn = (ControlTheme)new StaticResourceExtension(typeof(EditableComboBox)).ProvideValue(serviceProvider);

			theme.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, DynamicResource("ForegroundHighBrush", serviceProvider)));
			theme.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, DynamicResource("TextBoxBackgroundBrush", serviceProvider)));
			theme.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
			theme.Setters.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
			theme.Setters.Add(new Setter(Layoutable.MinHeightProperty, DynamicResource("EditableComboBoxMinHeight", serviceProvider)));
			theme.Setters.Add(new Setter(EditableComboBox.CaretBrushProperty, DynamicResource("SystemAccentColor", serviceProvider)));
			theme.Setters.Add(new Setter(EditableComboBox.SelectionBrushProperty, DynamicResource("TextBoxSelectionHighlightBrush", serviceProvider)));
			theme.Setters.Add(new Setter(TemplatedControl.CornerRadiusProperty, DynamicResource("ControlCornerRadius", serviceProvider)));
			theme.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, DynamicResource("TextBoxBorderBrush", serviceProvider)));
			theme.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, DynamicResource("TextBoxBorderThickness", serviceProvider)));
			theme.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(4, 0, 2, 0)));
			// The font size is a static resource, resolved once here, unlike the dynamic resources
			// above.
			theme.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, new StaticResourceExtension("ControlFontSize").ProvideValue(serviceProvider)));
			theme.Setters.Add(new Setter(Visual.ClipToBoundsProperty, false));

			// The nesting selector matches the themed control itself when it has the :error
			// pseudo-class.
			var errorStyle = new Style(x => x.Nesting().Class(":error"));
			errorStyle.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, DynamicResource("SystemControlErrorTextForegroundBrush", serviceProvider)));
			theme.Children.Add(errorStyle);

			return theme;
		}

		/// <summary>
		/// Resolves the extension against the provider, so each setter receives the provided value
		/// rather than the extension object.
		/// </summary>
		private static object DynamicResource(string key, IServiceProvider serviceProvider)
		{
			return new DynamicResourceExtension(key).ProvideValue(serviceProvider);
		}
	}
}
