using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Media;
using Cupertino;
using Cupertino.Controls;
using Telsaren.Runtime.UI;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// The mobile colour picker surface: a swatch button that opens an Avalonia
/// <see cref="ColorView"/> in a popover anchored to the swatch. This type owns the
/// mobile wiring — the raw ARGB boundary, the observe path, and the popover behaviour.
/// </summary>
public sealed class MobileColourPickerView : ColorPicker, IMobileControlAdapter
{
    private bool _applyingTaggedColour;
    private long _echoRevision;
    private Button? _flyoutButton;
    private ContentControl? _popoverBody;
    private ColorView? _openColourView;
    private int _popoverVersion;
    private int _appliedView;
    private int _appliedPalette;
    private bool _paletteApplied;

    public event Action<long, long?>? ColourObserved;

    public MobileColourPickerView(MobileControlViewBinding binding)
    {
        ArgumentNullException.ThrowIfNull(binding);
        var (viewId, layoutId) = (binding.ControlId, binding.LayoutId);
        ControlId = viewId;
        LayoutId = layoutId;
        Focusable = false; // the flyout swatch button is the single focus stop
        Color = ToColor(binding.State.ColourValue);
        IsAlphaVisible = binding.State.ColourShowAlpha;
        ColorChanged += (_, _) => HandleColourChanged();
        ((IMobileControlAdapter)this).ApplyState(binding.State);
    }

    protected override Type StyleKeyOverride => typeof(ColorPicker);

    public Guid ControlId { get; }

    public Guid LayoutId { get; }

    MobileInputSourceKind IMobileControlAdapter.Source => MobileInputSourceKind.ColourPicker;

    Control IMobileControlAdapter.View => this;

    public bool InteractionAllowed => IsEnabled && IsVisible;

    void IMobileControlAdapter.ApplyState(MobileControlVisualState state)
    {
        IsEnabled = state.Enabled;
        IsVisible = state.Visible;
        IsAlphaVisible = state.ColourShowAlpha;
        MobileLabelView.ApplyAccessibility(this, state);
        // View and palette are only reassigned when they differ from the last applied value;
        // the palette is always assigned the first time.
        if (state.ColourView != _appliedView) ApplyView(state.ColourView);
        if (!_paletteApplied || state.ColourPalette != _appliedPalette)
        {
            _paletteApplied = true;
            _appliedPalette = state.ColourPalette;
            Palette = MobileColourPalettes.Create(state.ColourPalette);
        }
        if (state.ColourRevision is { } revision)
        {
            // Tagged application carries its revision as the echo tag,
            // so the response readback can correlate unambiguously.
            ApplyTaggedColour(state.ColourValue, revision);
        }
    }

    void IMobileControlAdapter.ApplyTypography(string textScaleToken)
    {
    }

    /// <summary>
    /// Tagged application with an explicit revision: while the flag is up, the
    /// colour-changed notification carries the revision as its echo tag, so the
    /// response readback correlates unambiguously.
    /// </summary>
    public void ApplyTaggedColour(long colour, long revision)
    {
        // The flag is lowered in the finally block so a throwing colour setter cannot leave later
        // user changes tagged with this revision.
        _applyingTaggedColour = true;
        _echoRevision = revision;
        try
        {
            Color = ToColor(colour);
        }
        finally
        {
            _applyingTaggedColour = false;
        }
    }

    /// <summary>Packs a non-premultiplied <see cref="Color"/> into the mobile ARGB boundary form.</summary>
    internal static long FromColor(Color colour)
        => (long)(((uint)colour.A << 24) | ((uint)colour.R << 16) | ((uint)colour.G << 8) | colour.B);

    /// <summary>Expands the mobile ARGB boundary form back into a <see cref="Color"/>.</summary>
    internal static Color ToColor(long argb) => Color.FromUInt32((uint)argb);

    private void ApplyView(int view)
    {
        _appliedView = view;
        SelectedIndex = view;
        if (_openColourView != null) _openColourView.SelectedIndex = ColourPickerViewToTab(view);
    }

    private void HandleColourChanged()
    {
        if (ColourObserved is not { } observed) return;
        // Flagged during tagged application: correlate by carrying the revision.
        var revision = _applyingTaggedColour ? _echoRevision : (long?)null;
        observed(FromColor(Color), revision);
    }

    /// <summary>Maps this picker's view index to the popover <see cref="ColorView"/> tab index.</summary>
    private static int ColourPickerViewToTab(int view) => view switch { 1 => 0, 2 => 2, _ => 1 };

    /// <summary>Inverse of <see cref="ColourPickerViewToTab"/>.</summary>
    private static int TabToColourPickerView(int tab) => tab switch { 0 => 1, 2 => 2, _ => 0 };

    private void FlyoutButton_Click(object? sender, RoutedEventArgs args)
    {
        if (!InteractionAllowed || _flyoutButton == null) return;
        // A second click while the popover is open closes it rather than opening another.
        if (_popoverBody != null)
        {
            CupertinoPopover.Close(_flyoutButton);
            return;
        }
        // A popover opens anchored to the swatch control.
        int version = ++_popoverVersion;
        var colourView = new ColorView { SelectedIndex = ColourPickerViewToTab(SelectedIndex) };
        colourView.Bind(ColorView.ColorProperty,
            CompiledBinding.Create<MobileColourPickerView, Color>(value => value.Color, source: this, mode: BindingMode.TwoWay));
        colourView.Bind(ColorView.PaletteProperty,
            CompiledBinding.Create<MobileColourPickerView, IColorPalette>(value => value.Palette, source: this));
        colourView.Bind(ColorView.IsAlphaVisibleProperty,
            CompiledBinding.Create<MobileColourPickerView, bool>(value => value.IsAlphaVisible, source: this));
        colourView.Bind(ColorView.IsAlphaEnabledProperty,
            CompiledBinding.Create<MobileColourPickerView, bool>(value => value.IsAlphaEnabled, source: this));
        // The ColorView's tab selection must be relayed to this picker's view index.
        TabControl? tabs = null;
        // The template can be applied more than once, so the handler is moved from the old tab
        // control to the new one instead of being added twice.
        colourView.TemplateApplied += (_, templateArgs) =>
        {
            if (tabs != null) tabs.SelectionChanged -= ColourViewTabsChanged;
            tabs = templateArgs.NameScope.Find("PART_TabControl") as TabControl;
            if (tabs != null) tabs.SelectionChanged += ColourViewTabsChanged;
        };
        _openColourView = colourView;
        var body = new ContentControl { Content = colourView };
        _popoverBody = body;
        // The close callback may run after a newer popover has opened; the captured version makes
        // a stale callback leave the newer popover's state alone.
        CupertinoPopover.Show(_flyoutButton, body, 30d, () =>
        {
            if (version != _popoverVersion) return;
            _popoverBody = null;
            _openColourView = null;
        });
        // If the popover did not actually open, clear the open state here, since the close
        // callback may never run and a stale body would make the next click try to close instead
        // of open.
        if (!CupertinoPopover.IsOpen(_flyoutButton))
        {
            _popoverBody = null;
            _openColourView = null;
        }
    }

    private void ColourViewTabsChanged(object? sender, SelectionChangedEventArgs args)
    {
        if (_openColourView == null) return;
        int view = TabToColourPickerView(_openColourView.SelectedIndex);
        // Recording the view here keeps a later ApplyState carrying the same view from reassigning
        // it.
        _appliedView = view;
        SelectedIndex = view;
    }

    /// <summary>Focuses the swatch button that opens the picker flyout.</summary>
    internal void FocusSwatch()
    {
        // Forces the template so the swatch button exists before focusing it.
        ApplyTemplate();
        _flyoutButton?.Focus();
    }

    protected override void OnApplyTemplate(Avalonia.Controls.Primitives.TemplateAppliedEventArgs e)
    {
        // Unhook the previous swatch button before re-templating so clicks are not handled twice.
        if (_flyoutButton != null) _flyoutButton.Click -= FlyoutButton_Click;
        base.OnApplyTemplate(e);
        _flyoutButton = e.NameScope.Find<Button>("PART_SwatchButton");
        if (_flyoutButton != null)
        {
            // The template's own flyout is removed so the swatch opens the Cupertino popover
            // instead of the built-in one.
            _flyoutButton.Flyout = null;
            _flyoutButton.Click += FlyoutButton_Click;
        }
    }
}
