/*
 * Shows Markdown text in a vertically scrolling, transparent, clipped panel and re-renders it only
 * when the text, the image download limit, the theme or the body font size changes. ApplyState is
 * the main entry. It copies enabled and visible flags and accessibility, resizes the control when
 * the preferred height or fill mode changes, re-renders if needed, then resets or schedules the
 * scroll position. A scroll-to-end request is only recorded there and is carried out by a later
 * LayoutUpdated pass, once the viewport has a real height. Text selection and link activation
 * exist only outside authoring surfaces. Images come from the binding's bundled resources, or over
 * https only.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Avalonia.Styling;
using Avalonia.VisualTree;
using Markdig;
using Telsaren.MarkdownCore;
using Telsaren.Mobile.Layout;
using Telsaren.Runtime.UI;

namespace Telsaren.StdLib.Mobile;

public sealed class MobileMarkdownViewerView : Border, IMobileControlAdapter
{
    internal const double MinimumViewportHeight = 44;
    private readonly ScrollViewer _scroll; private readonly MobileMarkdownSelection? _selection; private readonly MarkdownRenderState _render;
    private readonly bool _authoring; private readonly IReadOnlyList<MobileResource> _resources;
    /// <summary>
    /// Matches the fallback ApplyState uses when the state has no Markdown, so the first comparison
    /// there starts from an empty document.
    /// </summary>
    private MobileMarkdownContent _content = new("", 200, true, true, 0, false, 0, false);
    private double _fontSize = MobileTypography.Size(MobileTypography.Body);
    /// <summary>
    /// The rendered text and image limit record what the last Render used, so RenderIfChanged can
    /// skip redundant work. The pending flag carries a scroll-to-end request from ApplyState to the
    /// LayoutUpdated handler.
    /// </summary>
    private string? _renderedText; private int _renderedImageLimit; private bool _scrollToEndPending;
    public Guid ControlId { get; } public Guid LayoutId { get; }
    MobileInputSourceKind IMobileControlAdapter.Source => MobileInputSourceKind.TextField;
    Control IMobileControlAdapter.View => this;
    public bool InteractionAllowed => IsEnabled && IsVisible;
    /// <summary>
    /// True only when the laid-out content is taller than the visible viewport.
    /// </summary>
    internal bool CanScroll => InteractionAllowed && _scroll.Extent.Height > _scroll.Viewport.Height;
    internal bool OwnsSelectionPointer(IPointer pointer) => _selection?.OwnsPointer(pointer) == true;
    internal event Action<string>? LinkPressed;
    internal event Action? SizingChanged;
    internal bool FillRemainingHeight => _content.FillRemainingHeight;
    internal double PreferredHeight => _content.PreferredHeight;

    public MobileMarkdownViewerView(MobileControlViewBinding binding)
    {
        ControlId = binding.ControlId; LayoutId = binding.LayoutId; _authoring = binding.AuthoringSurface; _resources = binding.MarkdownResources;
        var container = new StackPanel();
        _render = new(container)
        {
            ActivateLink = url => { if (!_authoring && InteractionAllowed) LinkPressed?.Invoke(url); },
            LoadLocalImage = LoadResourceImage,
            RemoteImageLoader = (uri, size, token) => uri.Scheme == Uri.UriSchemeHttps ? MarkdigAvaloniaRenderer.DownloadRemoteImageAsync(uri, size, token) : Task.FromResult<byte[]?>(null)
        };
        _scroll = new() { Content = container, HorizontalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Disabled, VerticalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Auto };
        Background = Brushes.Transparent; ClipToBounds = true; Child = _scroll;
        // Waits until the scroll viewer is arranged, has a positive viewport, is effectively
        // visible and, inside a MobileAdaptivePanel, has a non-empty frame. Then it scrolls to the
        // bottom once, clamped at 0; for example, an extent of 900 and a viewport of 300 give an
        // offset of 600.
        LayoutUpdated += (_, _) =>
        {
            if (!_scrollToEndPending || !_scroll.IsArrangeValid || _scroll.Viewport.Height <= 0 || !IsEffectivelyVisible) return;
            if (this.GetVisualParent() is MobileAdaptivePanel host && host.FrameOf(this).Height <= 0) return;
            _scrollToEndPending = false;
            _scroll.Offset = new(0, Math.Max(0, _scroll.Extent.Height - _scroll.Viewport.Height));
        };
        // Authoring surfaces get no selection, so every _selection use is null-conditional.
        if (!_authoring) _selection = new(this, _scroll, container);
        ActualThemeVariantChanged += (_, _) => Render(); AttachedToVisualTree += (_, _) => RenderIfChanged();
        // Pending image loads are cancelled on detach. When images were allowed, clearing the
        // rendered text forces the next attach to render again and reload them.
        DetachedFromVisualTree += (_, _) => { _selection?.Reset(); _render.ImageLoadCancellation.Cancel(); if (_renderedImageLimit > 0) _renderedText = null; };
        ApplyState(binding.State);
    }

    public void ApplyState(MobileControlVisualState state)
    {
        IsEnabled = state.Enabled; IsVisible = state.Visible; if (!InteractionAllowed) _selection?.Reset(); MobileLabelView.ApplyAccessibility(this, state);
        var content = state.Markdown ?? new("", 200, true, true, 0, false, 0, false);
        // A changed ScrollRevision is an explicit scroll request. A text change counts as a
        // content change only when scroll preservation is off.
        bool scrollRequested = content.ScrollRevision != _content.ScrollRevision;
        bool contentChanged = !content.PreserveScrollPosition && content.Text != _content.Text;
        bool sizingChanged = content.PreferredHeight != PreferredHeight || content.FillRemainingHeight != FillRemainingHeight;
        _content = content;
        // A NaN Height means no height was set yet, so the first state always sets one.
        if (sizingChanged || double.IsNaN(Height)) Height = PreferredHeight;
        if (sizingChanged) { SizingChanged?.Invoke(); InvalidateMeasure(); }
        RenderIfChanged();
        if (scrollRequested)
        {
            _scrollToEndPending = content.ScrollToEnd;
            // When the request is not for the end, the view jumps straight to the top.
            if (_scrollToEndPending) InvalidateArrange(); else _scroll.Offset = default;
        }
        else if (contentChanged) _scroll.Offset = default;
    }

    public void ApplyTypography(string? textScaleToken)
    {
        double size = MobileTypography.Size(MobileTypography.Body, textScaleToken);
        if (size == _fontSize) return; _fontSize = size; Render();
    }

    internal async Task OpenLinkAsync(Uri uri)
    {
        if (!InteractionAllowed || TopLevel.GetTopLevel(this)?.Launcher is not ILauncher launcher) return;
        try { await launcher.LaunchUriAsync(uri); } catch (Exception) { }
    }

    /// <summary>
    /// Authoring surfaces use a limit of 0.
    /// </summary>
    private int ImageLimit => _authoring ? 0 : _content.MaximumImageDownloadSize;
    private void RenderIfChanged() { if (_renderedText != _content.Text || _renderedImageLimit != ImageLimit) Render(); }
    private void Render()
    {
        _selection?.Reset();
        var baseOptions = ActualThemeVariant == ThemeVariant.Dark ? MarkdownViewerDefaults.DarkDefaults : MarkdownViewerDefaults.LightDefaults;
        _render.Style = baseOptions with { BaseFontSize = _fontSize, CodeFontSize = _fontSize };
        _render.MaximumImageDownloadSize = ImageLimit;
        // The offset is saved and restored around rendering, so a theme or font change does not
        // jump the view back to the top.
        var offset = _scroll.Offset;
        MarkdigAvaloniaRenderer.Render(_render, MarkdownDocumentService.Parse(_content.Text));
        _scroll.Offset = offset;
        _renderedText = _content.Text; _renderedImageLimit = ImageLimit;
    }

    private Bitmap? LoadResourceImage(string url)
    {
        // Absolute URIs are rejected, so only relative paths can match a bundled resource. For
        // example, "./img/a%20b.png?x=1" becomes "img/a b.png" after the query is cut, the text is
        // unescaped and "./" is stripped.
        if (string.IsNullOrEmpty(url) || Uri.TryCreate(url, UriKind.Absolute, out _)) return null;
        string relativePath = Uri.UnescapeDataString(url.Split(['?', '#'])[0]);
        if (relativePath.StartsWith("./", StringComparison.Ordinal)) relativePath = relativePath[2..];
        // The first resource whose RelativePath is exactly equal, case-sensitive, wins. No match
        // gives no image.
        if (_resources.FirstOrDefault(r => r.RelativePath == relativePath) is not { } resource) return null;
        using var stream = new MemoryStream(resource.Data, false);
        return new(stream);
    }
}
