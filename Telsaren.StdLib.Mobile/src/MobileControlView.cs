// Mobile control views present Runtime.UI controls. Pointer input is deliberately
// ignored; activation arrives through keyboard handling and the separate Click action.

using Avalonia;
using Avalonia.Automation;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Text styles, alignments, and content-size token typography for mobile adapters.
/// </summary>
public static class MobileTypography
{
    public const int Body = 0;
    public const int Headline = 1;
    public const int Caption = 2;

    public const int AlignLeft = 0;
    public const int AlignCentre = 1;
    public const int AlignRight = 2;

    // Body and caption point sizes by content-size category.
    private static readonly (int Body, int Caption)[] Sizes =
    {
        (14, 11), (15, 11), (16, 11), (17, 12), (19, 14), (21, 16), (23, 18),
        (28, 22), (33, 26), (40, 32), (47, 37), (53, 43)
    };

    public static double Size(int textStyle, string? textScaleToken = null)
    {
        // An unrecognised or empty token falls back to index 3, the default category, so body text
        // is 17 and caption 12; any token ending up outside this table therefore never throws.
        var sizes = Sizes[textScaleToken switch
        {
            "UICTContentSizeCategoryXS" => 0, "UICTContentSizeCategoryS" => 1,
            "UICTContentSizeCategoryM" => 2, "UICTContentSizeCategoryL" => 3,
            "UICTContentSizeCategoryXL" => 4, "UICTContentSizeCategoryXXL" => 5,
            "UICTContentSizeCategoryXXXL" => 6, "UICTContentSizeCategoryAccessibilityM" => 7,
            "UICTContentSizeCategoryAccessibilityL" => 8, "UICTContentSizeCategoryAccessibilityXL" => 9,
            "UICTContentSizeCategoryAccessibilityXXL" => 10, "UICTContentSizeCategoryAccessibilityXXXL" => 11,
            _ => 3
        }];
        // Headline shares the body size and differs only by weight, so only Caption picks the
        // second column.
        return textStyle == Caption ? sizes.Caption : sizes.Body;
    }

    public static FontWeight Weight(int textStyle) => textStyle == Headline ? FontWeight.SemiBold : FontWeight.Normal;
}

/// <summary>Common non-visual view contract for snapshot assertions.</summary>
public interface IMobileControlAdapter
{
    Guid ControlId { get; }
    Guid LayoutId { get; }
    MobileInputSourceKind Source { get; }
    Control View { get; }
    bool InteractionAllowed { get; }
    void ApplyState(MobileControlVisualState state);
    void ApplyTypography(string textScaleToken);
    /// <summary>
    /// Foreground colour preview; null clears it. Adapters without a text preview
    /// ignore it.
    /// </summary>
    void PreviewTextColour(long? colour) { }
}

/// <summary>Native-lookalike Foundation rounded button with native gesture activation hooks.</summary>
public sealed class MobileButtonView : Button, IMobileControlAdapter
{
    public Guid ControlId { get; }
    public Guid LayoutId { get; }
    public MobileInputSourceKind Source { get; } = MobileInputSourceKind.Button;
    Control IMobileControlAdapter.View => this;
    public bool InteractionAllowed => IsEnabled && IsVisible;
    public event Action<MobileInputKind>? ActivationRequested;
    /// <summary>
    /// Reusing the Button style key keeps the theme's Button template and styles, which would
    /// otherwise not match this subclass.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(Button);

    // Captions wrap and are centred.
    private static readonly FuncDataTemplate<string?> WrapCaptionTemplate = new((text, _) => new TextBlock
    {
        Text = text,
        TextWrapping = TextWrapping.Wrap,
        TextAlignment = Avalonia.Media.TextAlignment.Center
    });
    private const double ButtonSymbolSize = 16;
    private const double ButtonSymbolSpacing = 6;

    private const int SymbolLeading = 0;
    private const int SymbolTop = 2;
    private const int SymbolBottom = 3;

    public MobileButtonView(MobileControlViewBinding binding)
    {
        ArgumentNullException.ThrowIfNull(binding);
        (ControlId, LayoutId) = (binding.ControlId, binding.LayoutId);
        Focusable = true;
        // Content is centred; plain captions are presented through the caption template.
        HorizontalContentAlignment = HorizontalAlignment.Center;
        VerticalContentAlignment = VerticalAlignment.Center;
        ContentTemplate = WrapCaptionTemplate;
        ((IMobileControlAdapter)this).ApplyState(binding.State);
    }

    void IMobileControlAdapter.ApplyState(MobileControlVisualState state)
    {
        // Enabled and visible together gate InteractionAllowed and key activation.
        IsEnabled = state.Enabled;
        IsVisible = state.Visible;
        ApplyContent(state);

        // Button foreground falls back to the fluent theme when the descriptor leaves
        // it absent; blank accessibility overrides likewise fall back to the caption.
        MobileLabelView.ApplyTextColour(this, ForegroundProperty, state.TextColour);
        // Accessibility is applied after content so the overrides are set against the final
        // caption.
        MobileLabelView.ApplyAccessibility(this, state);
    }

    public void PreviewTextColour(long? colour) => MobileLabelView.ApplyTextColour(this, ForegroundProperty, colour);

    private void ApplyContent(MobileControlVisualState state)
    {
        var symbol = MobileSystemSymbolCatalog.CreateIcon(state.Symbol, ButtonSymbolSize);
        if (symbol is null)
        {
            // No symbol: the caption template presents the text.
            ContentTemplate = WrapCaptionTemplate;
            Content = state.Text;
            return;
        }

        // With a symbol there is no template: a symbol alone is the content, while
        // text and symbol together compose in a StackPanel arranged by SymbolPosition.
        ContentTemplate = null;
        // An empty caption shows the symbol alone rather than a panel with an empty TextBlock
        // beside it, which would still take the spacing.
        if (state.Text.Length == 0)
        {
            symbol.HorizontalAlignment = HorizontalAlignment.Center;
            symbol.VerticalAlignment = VerticalAlignment.Center;
            Content = symbol;
            return;
        }

        var caption = new TextBlock
        {
            Text = state.Text,
            TextWrapping = TextWrapping.Wrap,
            TextAlignment = Avalonia.Media.TextAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        // Any position other than top or bottom, including unknown values, lays out horizontally;
        // with SymbolFirst false it puts the symbol after the caption.
        var horizontal = state.SymbolPosition is not (SymbolTop or SymbolBottom);
        var composite = new StackPanel
        {
            Orientation = horizontal ? Orientation.Horizontal : Orientation.Vertical,
            Spacing = ButtonSymbolSpacing,
            HorizontalAlignment = horizontal ? HorizontalAlignment.Left : HorizontalAlignment.Center,
            VerticalAlignment = horizontal ? VerticalAlignment.Center : VerticalAlignment.Top
        };
        // Leading and top put the symbol before the caption; every other position, known or not,
        // puts it after.
        var symbolFirst = state.SymbolPosition is SymbolLeading or SymbolTop;
        composite.Children.Add(symbolFirst ? symbol : caption);
        composite.Children.Add(symbolFirst ? caption : symbol);
        Content = composite;
    }

    void IMobileControlAdapter.ApplyTypography(string textScaleToken)
    {
        // Buttons keep their theme typography.
    }

    // :pressed drives the button's pressed visual.
    public void SetPressedVisual(bool pressed) => PseudoClasses.Set(":pressed", pressed);

    // Pointer input is ignored; activation arrives through keys and Click.
    protected override void OnPointerPressed(PointerPressedEventArgs e) { }
    /// <summary>
    /// Overriding all four pointer handlers with empty bodies stops the base Button from pressing,
    /// capturing or clicking on pointer input.
    /// </summary>
    protected override void OnPointerReleased(PointerReleasedEventArgs e) { }
    protected override void OnPointerMoved(PointerEventArgs e) { }
    protected override void OnPointerCaptureLost(PointerCaptureLostEventArgs e) { }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Return and Space activate once per press; Space also shows the pressed
        // visual while it is held.
        if (e.Key is (Key.Enter or Key.Space) && IsEnabled && _heldKeys.Add(e.Key))
        {
            if (e.Key == Key.Space)
            {
                SetPressedVisual(true);
            }

            e.Handled = true;
            ActivationRequested?.Invoke(MobileInputKind.Keyboard);
        }
    }

    protected override void OnLostFocus(FocusChangedEventArgs e)
    {
        // Key-up no longer reaches this button once focus leaves.
        if (_heldKeys.Remove(Key.Space)) SetPressedVisual(false);
        _heldKeys.Clear();
        base.OnLostFocus(e);
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        // Only keys recorded by OnKeyDown are handled here, so a keyup whose keydown went
        // elsewhere (or arrived while disabled) passes through, and the pressed visual is cleared
        // only for a Space this button set.
        if (e.Key is (Key.Enter or Key.Space) && _heldKeys.Remove(e.Key))
        {
            if (e.Key == Key.Space)
            {
                SetPressedVisual(false);
            }

            e.Handled = true;
        }
    }

    /// <summary>
    /// Pointer handlers are empty, so this is reached through accessibility invocation; a disabled
    /// button raises nothing.
    /// </summary>
    protected override void OnClick()
    {
        if (IsEnabled)
        {
            ActivationRequested?.Invoke(MobileInputKind.Accessibility);
        }
    }

    // Auto-repeat keydowns while a key is held are reported once.
    private readonly HashSet<Key> _heldKeys = [];
}

/// <summary>Readonly Foundation label without residual pointer behaviour or text editing.</summary>
public sealed class MobileLabelView : TextBlock, IMobileControlAdapter
{
    public static readonly StyledProperty<bool> HasGestureHandlersProperty =
        AvaloniaProperty.Register<MobileLabelView, bool>(nameof(HasGestureHandlers));

    public bool HasGestureHandlers
    {
        get => GetValue(HasGestureHandlersProperty);
        private set => SetValue(HasGestureHandlersProperty, value);
    }

    /// <summary>
    /// A change to HasGestureHandlers triggers a new measure pass for this label.
    /// </summary>
    static MobileLabelView() =>
        AffectsMeasure<MobileLabelView>(HasGestureHandlersProperty);

    public Guid ControlId { get; }
    public Guid LayoutId { get; }
    public MobileInputSourceKind Source { get; } = MobileInputSourceKind.Label;
    Control IMobileControlAdapter.View => this;
    public bool InteractionAllowed => IsEnabled && IsVisible;
    private int _textStyle = MobileTypography.Body;
    private string _textScaleToken = "";

    public MobileLabelView(MobileControlViewBinding binding)
    {
        ArgumentNullException.ThrowIfNull(binding);
        (ControlId, LayoutId) = (binding.ControlId, binding.LayoutId);
        ((IMobileControlAdapter)this).ApplyState(binding.State);
    }

    void IMobileControlAdapter.ApplyState(MobileControlVisualState state)
    {
        HasGestureHandlers = state.HasGestureHandlers;
        // The style is stored so a later ApplyTypography can recompute the font without a new
        // state.
        _textStyle = state.TextStyle;
        Text = state.Text;
        TextAlignment = state.TextAlignment switch
        {
            MobileTypography.AlignCentre => Avalonia.Media.TextAlignment.Center,
            MobileTypography.AlignRight => Avalonia.Media.TextAlignment.Right,
            _ => Avalonia.Media.TextAlignment.Left
        };

        // A single-line label never wraps; overflow takes an ellipsis.
        TextWrapping = state.Multiline ? TextWrapping.Wrap : TextWrapping.NoWrap;
        TextTrimming = state.Multiline
            ? Avalonia.Media.TextTrimming.None
            : Avalonia.Media.TextTrimming.CharacterEllipsis;
        ApplyTextColour(this, ForegroundProperty, state.TextColour);
        IsEnabled = state.Enabled;
        IsVisible = state.Visible;
        // Font is applied after the style is stored, using the last token seen; before any token
        // arrives the empty token yields the default category.
        ApplyFont();
        ApplyAccessibility(this, state);
    }

    public void PreviewTextColour(long? colour) => ApplyTextColour(this, ForegroundProperty, colour);

    void IMobileControlAdapter.ApplyTypography(string textScaleToken)
    {
        // The token is kept so a later ApplyState with a new text style sizes against the same
        // category.
        _textScaleToken = textScaleToken;
        // Headline, body, and caption resolve the active token size and weight live.
        ApplyFont();
    }

    private void ApplyFont()
    {
        FontSize = MobileTypography.Size(_textStyle, _textScaleToken);
        FontWeight = MobileTypography.Weight(_textStyle);
    }

    /// <summary>
    /// Sets or clears an accessibility override. Clearing lets assistive technology
    /// fall back to the visible text.
    /// </summary>
    private static void ApplyAutomationOverride(Control view, AvaloniaProperty property, string value)
    {
        // Null and empty both clear, so an empty override can never hide the visible text from
        // assistive technology.
        if (string.IsNullOrEmpty(value))
        {
            view.ClearValue(property);
        }
        else
        {
            view.SetValue(property, value);
        }
    }

    /// <summary>
    /// Foundation colour rule: a descriptor-owned colour value (0xAARRGGBB) paints the
    /// foreground; null clears the local value so the theme resolution applies.
    /// </summary>
    internal static void ApplyTextColour(Control view, AvaloniaProperty<IBrush?> property, long? colour)
    {
        if (colour is { } value)
        {
            // The long is truncated to 32 bits, so only the low AARRGGBB bits count; 0xFF0000FF
            // gives opaque blue and an alpha of 00 paints nothing.
            view.SetValue(property, new SolidColorBrush(Color.FromUInt32((uint)value)));
        }

        else
        {
            // Clearing rather than setting a fallback brush lets the theme, including styles and
            // inheritance, choose the colour again.
            view.ClearValue(property);
        }
    }

    internal static void ApplyAccessibility(Control view, MobileControlVisualState state)
    {
        // Blank values clear the attached properties.
        ApplyAutomationOverride(view, AutomationProperties.NameProperty, state.AccessibleName);
        ApplyAutomationOverride(view, AutomationProperties.HelpTextProperty, state.AccessibleHint);
    }
}
