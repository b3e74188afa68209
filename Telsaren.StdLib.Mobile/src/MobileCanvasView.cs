/*
 * Hosts a canvas control that shows a supplied image payload and passes geometry, activation and
 * key events to subscribers. ApplyState pushes visual state into the control and rebuilds the
 * displayed bitmap only when the payload object reference changes. After each layout pass,
 * ReportGeometry raises PaintRequested only when the size or render scaling has changed. Held-key
 * tracking lets Return or Space activate once per physical press, and other keys are raised
 * through KeyObserved on press and release. The automation peer sends accessibility invoke into
 * the same activation path as the keyboard.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;

namespace Telsaren.StdLib.Mobile;

public sealed class MobileCanvasView : Border, IMobileControlAdapter, IDisposable
{
    private readonly Image _image;
    private readonly TextBlock _placeholder;
    private readonly bool _designerPlaceholder;
    /// <summary>
    /// Keys pressed and not yet released. Add returns false on auto-repeat, so activation and
    /// KeyObserved fire only on the first press. The set is cleared when focus is lost.
    /// </summary>
    private readonly HashSet<Key> _heldKeys = new();
    /// <summary>
    /// Keys whose press was reported through KeyObserved, so that a release is reported only for
    /// those keys.
    /// </summary>
    private readonly HashSet<Key> _observedKeys = new();
    private MobileImagePayload _payload;
    private Bitmap _displayed;
    private double _preferredHeight = 200;
    /// <summary>
    /// The -1 values ensure the first visible layout with a positive size always differs from them
    /// and raises PaintRequested.
    /// </summary>
    private double _reportedWidth = -1;
    private double _reportedHeight = -1;
    private double _reportedScale = -1;
    public event Action<double, double, double> PaintRequested;
    public event Action<MobileInputKind, double, double> ActivationRequested;
    public event Action<string, bool> KeyObserved;
    public bool TracksTouch { get; private set; }

    public MobileCanvasView(MobileControlViewBinding binding)
    {
        ControlId = binding.ControlId;
        LayoutId = binding.LayoutId;
        _designerPlaceholder = binding.DesignerPlaceholder;
        _image = new Image
        {
            Stretch = Stretch.Fill
        };
        _placeholder = new TextBlock
        {
            Text = "Canvas",
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            IsVisible = _designerPlaceholder,
            Opacity = 0.5
        };
        Background = Brushes.Transparent;
        ClipToBounds = true;
        var grid = new Grid
        {
            Children = { _image, _placeholder }
        };
        Child = grid;
        // Runs after every layout pass; ReportGeometry itself filters out passes that did not
        // change size or scale.
        LayoutUpdated += (_, _) => ReportGeometry();
        ApplyState(binding.State);
    }

    public Guid ControlId { get; }
    public Guid LayoutId { get; }
    public MobileInputSourceKind Source => MobileInputSourceKind.Canvas;
    Control IMobileControlAdapter.View => this;
    public bool InteractionAllowed => IsEnabled && IsVisible;

    public void ApplyState(MobileControlVisualState state)
    {
        IsEnabled = state.Enabled;
        IsVisible = state.Visible;
        Focusable = state.CanvasAllowFocus;
        TracksTouch = state.TracksTouch;
        // A null adorner hides the focus ring, while ClearValue restores whatever the style
        // supplies.
        if (!state.CanvasAllowFocusRing) FocusAdorner = null;
        else ClearValue(FocusAdornerProperty);
        MobileLabelView.ApplyAccessibility(this, state);
        // CanvasBackdropStretch is honoured only in the designer with a payload present, for
        // example 0 gives None, 3 gives UniformToFill, and 2 or any unlisted value gives Uniform.
        // Otherwise the image always fills.
        _image.Stretch = _designerPlaceholder && state.CanvasPayload != null
            ? state.CanvasBackdropStretch switch
            {
                0 => Stretch.None,
                1 => Stretch.Fill,
                3 => Stretch.UniformToFill,
                _ => Stretch.Uniform
            }
            : Stretch.Fill;
        // Under Stretch.None the image is pinned to the pixel size of the payload held at this
        // point. Other modes clear the size so the image takes the grid's size.
        if (_image.Stretch == Stretch.None && _payload is { } exactPayload)
        {
            _image.Width = exactPayload.Width;
            _image.Height = exactPayload.Height;
        }
        else
        {
            _image.ClearValue(WidthProperty);
            _image.ClearValue(HeightProperty);
        }
        // For example, 20 becomes 44 and 2000 becomes 1024. Measure is invalidated only when the
        // clamped value actually changes.
        var preferredHeight = Math.Clamp(state.CanvasPreferredHeight, 44, 1024);
        if (_preferredHeight != preferredHeight)
        {
            _preferredHeight = preferredHeight;
            InvalidateMeasure();
        }
        _placeholder.IsVisible = _designerPlaceholder && state.CanvasPayload == null;
        // The check compares references, so a distinct but equal payload object still rebuilds the
        // bitmap.
        if (ReferenceEquals(_payload, state.CanvasPayload)) return;
        _payload = state.CanvasPayload;
        // The old bitmap is disposed before the new one is created, so only one is held at a time.
        _displayed?.Dispose();
        _displayed = null;
        if (_payload != null) _displayed = MobileDisplayBitmap.Create(_payload, this);
        _image.Source = _displayed;
        // Shows the designer placeholder again if MobileDisplayBitmap.Create produced no bitmap.
        _placeholder.IsVisible = _designerPlaceholder && _displayed == null;
    }

    public void ApplyTypography(string textScaleToken) { }

    public void Dispose()
    {
        // The image source is detached before the bitmap is disposed, so the image never renders a
        // disposed bitmap. Subscribers are then dropped.
        _image.Source = null;
        _displayed?.Dispose();
        _displayed = null;
        _payload = null;
        PaintRequested = null;
        ActivationRequested = null;
        KeyObserved = null;
    }

    /// <summary>
    /// The child is measured at the available width, or 200 when that width is infinite. The
    /// desired width is capped at 200, for example 360 gives 200 and 150 gives 150. The height is
    /// always the clamped preferred height.
    /// </summary>
    protected override Size MeasureOverride(Size availableSize)
    {
        Child?.Measure(new Size(double.IsFinite(availableSize.Width)
            ? availableSize.Width : 200, _preferredHeight));
        return new Size(Math.Min(200, double.IsFinite(availableSize.Width)
            ? availableSize.Width : 200), _preferredHeight);
    }

    private void ReportGeometry()
    {
        // Hidden or zero-sized layouts are not reported.
        if (!IsVisible || Bounds.Width <= 0 || Bounds.Height <= 0) return;
        // Falls back to a scale of 1 when the control is not attached to a top level.
        var scale = TopLevel.GetTopLevel(this)?.RenderScaling ?? 1;
        // The small tolerances stop floating-point jitter from raising repeated paint requests.
        if (Math.Abs(Bounds.Width - _reportedWidth) < 0.01 &&
            Math.Abs(Bounds.Height - _reportedHeight) < 0.01 &&
            Math.Abs(scale - _reportedScale) < 0.001) return;
        _reportedWidth = Bounds.Width;
        _reportedHeight = Bounds.Height;
        _reportedScale = scale;
        PaintRequested?.Invoke(Bounds.Width, Bounds.Height, scale);
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        // Taking focus on a press lets later key events reach this canvas.
        if (InteractionAllowed && Focusable)
            Focus();
        base.OnPointerPressed(e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        var firstPress = _heldKeys.Add(e.Key);
        var activation = e.Key is Key.Return or Key.Space;
        // An activation press is marked handled so the base class does not also process it. A
        // Return or Space press that cannot activate falls through and is reported as an observed
        // key instead.
        if (activation && InteractionAllowed && Focusable && firstPress)
        {
            e.Handled = true;
            Activate(MobileInputKind.Keyboard);
        }
        else if (firstPress)
        {
            _observedKeys.Add(e.Key);
            KeyObserved?.Invoke(PublicKeyName(e.Key), true);
        }
        if (!e.Handled) base.OnKeyDown(e);
    }

    protected override void OnLostFocus(FocusChangedEventArgs e)
    {
        // Key-up no longer reaches this canvas once focus leaves.
        _heldKeys.Clear();
        base.OnLostFocus(e);
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        // Release is reported only for keys whose press was reported, so activation keys never get
        // an unmatched release.
        if (_observedKeys.Remove(e.Key)) KeyObserved?.Invoke(PublicKeyName(e.Key), false);
        var released = _heldKeys.Remove(e.Key);
        // The release of Return or Space is swallowed only when its press was tracked here.
        if (e.Key is Key.Return or Key.Space && released && Focusable) e.Handled = true;
        if (!e.Handled) base.OnKeyUp(e);
    }

    /// <summary>
    /// Maps keys to neutral names. Keypad and main-row variants share a name, for example Add and
    /// OemPlus both give "Plus". Unlisted keys use their enum name.
    /// </summary>
    private static string PublicKeyName(Key key) => key switch
    {
        Key.Return => "Return",
        Key.OemMinus => "Minus",
        Key.OemPlus => "Plus",
        Key.OemOpenBrackets => "LeftBracket",
        Key.OemCloseBrackets => "RightBracket",
        Key.OemPipe => "Backslash",
        Key.OemSemicolon => "Semicolon",
        Key.OemQuotes => "Quote",
        Key.OemComma => "Comma",
        Key.OemPeriod => "Period",
        Key.OemQuestion => "Slash",
        Key.OemTilde => "Backtick",
        Key.OemBackslash => "AngleBracket",
        Key.NumPad0 => "0",
        Key.NumPad1 => "1",
        Key.NumPad2 => "2",
        Key.NumPad3 => "3",
        Key.NumPad4 => "4",
        Key.NumPad5 => "5",
        Key.NumPad6 => "6",
        Key.NumPad7 => "7",
        Key.NumPad8 => "8",
        Key.NumPad9 => "9",
        Key.Add => "Plus",
        Key.Subtract => "Minus",
        Key.Multiply => "Multiply",
        Key.Divide => "Slash",
        Key.Decimal => "Period",
        _ => key.ToString()
    };

    protected override AutomationPeer OnCreateAutomationPeer() => new CanvasPeer(this);

    /// <summary>
    /// Exposes the invoke pattern so assistive technology can activate the canvas.
    /// </summary>
    private sealed class CanvasPeer(MobileCanvasView owner)
        : ControlAutomationPeer(owner), IInvokeProvider
    {
        public void Invoke() => owner.Activate(MobileInputKind.Accessibility);
    }

    private void Activate(MobileInputKind kind)
    {
        // Raises ElementNotEnabledException when the control is disabled or hidden. The reported
        // point is the centre, for example 300 by 200 gives (150, 100).
        if (!InteractionAllowed) throw new ElementNotEnabledException();
        ActivationRequested?.Invoke(kind, Math.Max(0, Bounds.Width) / 2.0, Math.Max(0, Bounds.Height) / 2.0);
    }
}
