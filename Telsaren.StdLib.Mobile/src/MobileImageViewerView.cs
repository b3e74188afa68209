/*
 * Hosts one Image inside a clipping Border and keeps it in step with state pushed through
 * ApplyState. That state sets stretch and alignment from numeric codes, applies accessibility, and
 * rebuilds the display bitmap only when the payload reference changes. Measuring combines a height
 * rule, which uses the payload aspect and a clamped maximum height, with the payload's natural
 * width. An automation Invoke raises ActivationRequested at the view's centre.
 */
using System;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Telsaren.Mobile.Layout;
using Layout = Avalonia.Layout;

namespace Telsaren.StdLib.Mobile;

/// <summary>Styled host for the backend-neutral image-viewer control.</summary>
public sealed class MobileImageViewerView : Border, IMobileControlAdapter
{
    public static readonly StyledProperty<IImage?> SourceProperty =
        AvaloniaProperty.Register<MobileImageViewerView, IImage?>(nameof(Source));

    public IImage? Source
    {
        get => GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    private readonly Image _image = new();
    private MobileImagePayload? _payload;
    /// <summary>
    /// Owned by this view and disposed whenever the payload changes.
    /// </summary>
    private Bitmap? _displayed;
    /// <summary>
    /// Always kept in the range 44 to 1024; for example, 2000 becomes 1024 and 0 becomes 44.
    /// </summary>
    private double _maximumHeight;
    /// <summary>
    /// The two doubles are an x and y position; RequestActivation passes the centre of the bounds.
    /// </summary>
    public event Action<MobileInputKind, double, double>? ActivationRequested;

    public MobileImageViewerView(MobileControlViewBinding binding)
    {
        ArgumentNullException.ThrowIfNull(binding);
        ControlId = binding.ControlId;
        LayoutId = binding.LayoutId;
        _maximumHeight = Math.Clamp(binding.ImageMaximumHeight, 44d, 1024d);
        Background = Brushes.Transparent;
        ClipToBounds = true;
        Child = _image;
        ((IMobileControlAdapter)this).ApplyState(binding.State);
    }

    /// <summary>Rendering state exposed for focused adapter verification.</summary>
    public Stretch AppliedStretch => _image.Stretch;
    public Layout.HorizontalAlignment AppliedHorizontalAlignment => _image.HorizontalAlignment;
    public Layout.VerticalAlignment AppliedVerticalAlignment => _image.VerticalAlignment;

    public Guid ControlId { get; }
    public Guid LayoutId { get; }

    void IMobileControlAdapter.ApplyState(MobileControlVisualState state)
    {
        IsEnabled = state.Enabled;
        IsVisible = state.Visible;
        // Stretch codes 0, 1 and 3 are explicit, and any other value, including 2, gives Uniform.
        // For alignment, codes 1–3 select the top row, 4 and 5 the middle left and right, 6–8 the
        // bottom row, and any other code centres the image.
        _image.Stretch = state.ImageStretch switch
        {
            0 => Stretch.None,
            1 => Stretch.Fill,
            3 => Stretch.UniformToFill,
            _ => Stretch.Uniform
        };
        (_image.HorizontalAlignment, _image.VerticalAlignment) = state.ImageAlignment switch
        {
            1 => (Layout.HorizontalAlignment.Left, Layout.VerticalAlignment.Top),
            2 => (Layout.HorizontalAlignment.Center, Layout.VerticalAlignment.Top),
            3 => (Layout.HorizontalAlignment.Right, Layout.VerticalAlignment.Top),
            4 => (Layout.HorizontalAlignment.Left, Layout.VerticalAlignment.Center),
            5 => (Layout.HorizontalAlignment.Right, Layout.VerticalAlignment.Center),
            6 => (Layout.HorizontalAlignment.Left, Layout.VerticalAlignment.Bottom),
            7 => (Layout.HorizontalAlignment.Center, Layout.VerticalAlignment.Bottom),
            8 => (Layout.HorizontalAlignment.Right, Layout.VerticalAlignment.Bottom),
            _ => (Layout.HorizontalAlignment.Center, Layout.VerticalAlignment.Center)
        };
        MobileLabelView.ApplyAccessibility(this, state);
        // Comparing by reference means a repeated state carrying the same payload does not
        // re-render, while a new but equal payload instance always does.
        if (!ReferenceEquals(_payload, state.ImagePayload))
        {
            _payload = state.ImagePayload;
            // The old bitmap is released before replacement, and a null payload leaves both the
            // Image and Source cleared.
            _displayed?.Dispose();
            _displayed = null;
            if (_payload is not null)
                _displayed = MobileDisplayBitmap.Create(_payload, this);
            _image.Source = _displayed;
            Source = _displayed;
        }
    }
    /// <summary>
    /// Text scaling has no effect on an image.
    /// </summary>
    void IMobileControlAdapter.ApplyTypography(string textScaleToken) { }

    MobileInputSourceKind IMobileControlAdapter.Source => MobileInputSourceKind.ImageViewer;
    Control IMobileControlAdapter.View => this;
    /// <summary>
    /// When this is false, RequestActivation throws ElementNotEnabledException.
    /// </summary>
    public bool InteractionAllowed => IsEnabled && IsVisible;

    /// <summary>
    /// Measure is invalidated so the new cap takes effect on the next layout pass.
    /// </summary>
    public void ApplyPreviewMaximumHeight(double maximum)
    {
        _maximumHeight = Math.Clamp(maximum, 44d, 1024d);
        InvalidateMeasure();
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        // An unconstrained width is treated as 0.
        var availableWidth = double.IsFinite(availableSize.Width) ? availableSize.Width : 0;
        var rendered = MobileControlHeightRules.ImageViewer(
            availableWidth, _payload?.Aspect, _maximumHeight);
        var naturalWidth = _payload is { } payload && double.IsFinite(payload.Width) && payload.Width > 0
            ? payload.Width : 0;
        // The reported width is the natural width capped by the available width. For example, an
        // 800-wide payload in 360 gives 360, a 200-wide payload gives 200, and with no constraint
        // it gives 200.
        var widthLimit = availableWidth > 0
            ? Math.Min(naturalWidth, availableWidth)
            : naturalWidth;
        // The child is measured across the full available width, or the natural width when
        // unconstrained, even when this view reports a narrower width.
        base.MeasureOverride(new Size(Math.Max(0, availableWidth > 0 ? availableWidth : naturalWidth),
            Math.Max(0, rendered)));
        return new Size(Math.Max(0, widthLimit), Math.Max(0, rendered));
    }

    protected override AutomationPeer OnCreateAutomationPeer() => new ImageViewerPeer(this);
    private void RequestActivation(MobileInputKind kind)
    {
        if (!InteractionAllowed) throw new ElementNotEnabledException();
        // A 300×150 view reports activation at (150, 75).
        ActivationRequested?.Invoke(kind, Math.Max(0, Bounds.Width) / 2d,
            Math.Max(0, Bounds.Height) / 2d);
    }
    private sealed class ImageViewerPeer(MobileImageViewerView owner) : ControlAutomationPeer(owner), IInvokeProvider
    {
        /// <summary>
        /// Automation invocations are reported with the Accessibility input kind.
        /// </summary>
        public void Invoke() => owner.RequestActivation(MobileInputKind.Accessibility);
    }
}
