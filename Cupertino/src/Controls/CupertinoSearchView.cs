using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Styling;

namespace Cupertino.Controls;

public enum CupertinoSearchDisplayMode
{
    /// <summary>The view shows its Cancel button while the field has focus.</summary>
    Inline,
    /// <summary>The field stays where it is laid out; the Cancel button is left to the owner.</summary>
    Anchored,
}

/// <summary>A Cupertino search bar: a rounded search field (PART_Field) and a Cancel button (PART_CancelButton).</summary>
public class CupertinoSearchView : TemplatedControl
{
    public static readonly StyledProperty<string?> TextProperty =
        AvaloniaProperty.Register<CupertinoSearchView, string?>(nameof(Text), defaultBindingMode: BindingMode.TwoWay);
    public static readonly StyledProperty<CupertinoSearchDisplayMode> DisplayModeProperty =
        AvaloniaProperty.Register<CupertinoSearchView, CupertinoSearchDisplayMode>(nameof(DisplayMode));

    private TextBox? _field;
    private Button? _cancel;

    public string? Text { get => GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public CupertinoSearchDisplayMode DisplayMode { get => GetValue(DisplayModeProperty); set => SetValue(DisplayModeProperty, value); }

    /// <summary>Raised when Enter is pressed in the field.</summary>
    public event EventHandler? SearchSubmitted;

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        if (_field != null)
        {
            _field.KeyDown -= FieldKeyDown;
            _field.GotFocus -= FieldFocusChanged;
            _field.LostFocus -= FieldFocusChanged;
        }
        if (_cancel != null) _cancel.Click -= CancelClicked;
        base.OnApplyTemplate(e);
        _field = e.NameScope.Find<TextBox>("PART_Field");
        _cancel = e.NameScope.Find<Button>("PART_CancelButton");
        if (_field != null)
        {
            _field.KeyDown += FieldKeyDown;
            _field.GotFocus += FieldFocusChanged;
            _field.LostFocus += FieldFocusChanged;
        }
        if (_cancel != null) _cancel.Click += CancelClicked;
        FieldFocusChanged(null, null);
    }

    private void FieldKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter) return;
        e.Handled = true;
        SearchSubmitted?.Invoke(this, EventArgs.Empty);
    }

    private void FieldFocusChanged(object? sender, RoutedEventArgs? e)
    {
        if (_cancel != null && DisplayMode == CupertinoSearchDisplayMode.Inline) _cancel.IsVisible = _field?.IsFocused == true;
    }

    private void CancelClicked(object? sender, RoutedEventArgs e)
    {
        SetCurrentValue(TextProperty, "");
    }

    internal static ControlTheme CreateTheme() => new(typeof(CupertinoSearchView))
    {
        Setters =
        {
            new Setter(TemplateProperty, new FuncControlTemplate<CupertinoSearchView>((view, scope) =>
            {
                var field = new TextBox { Classes = { "search" } }.RegisterIn(scope, "PART_Field");
                field.Bind(TextBox.TextProperty, new TemplateBinding(TextProperty) { Mode = BindingMode.TwoWay });
                var cancel = new Button { Content = "Cancel", IsVisible = false, Background = Avalonia.Media.Brushes.Transparent, Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, Classes = { "plain" }, [Grid.ColumnProperty] = 1 }.RegisterIn(scope, "PART_CancelButton");
                cancel.Bind(ForegroundProperty, cancel.GetResourceObservable("CupertinoAccentBrush"));
                return new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto"), Children = { field, cancel } };
            })),
        }
    };
}
