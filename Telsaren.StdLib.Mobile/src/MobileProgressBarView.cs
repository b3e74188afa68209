/*
 * Wraps the stock ProgressBar as an output-only adapter. ApplyState sets the range, value,
 * indeterminate flag, enabled and visible flags and accessibility, and no change is reported back.
 * The authoring-surface flag is captured at construction and used in OnApplyTemplate to stop
 * CupertinoActivityIndicator animations.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Cupertino.Controls;
using Avalonia;
using Avalonia.VisualTree;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Object-owned mobile controller for the Avalonia ProgressBar. On an authoring surface, the
/// CupertinoActivityIndicator instances inside the applied template have animation disabled.
/// </summary>
public sealed class MobileProgressBarView : ProgressBar, IMobileControlAdapter
{
    /// <summary>
    /// This is fixed for the instance's lifetime, so a view built for an authoring surface never
    /// animates its indicators.
    /// </summary>
    private readonly bool _authoringSurface;

    public Guid ControlId { get; }

    public Guid LayoutId { get; }

    MobileInputSourceKind IMobileControlAdapter.Source => MobileInputSourceKind.ProgressBar;

    Control IMobileControlAdapter.View => this;

    public bool InteractionAllowed => IsEnabled && IsVisible;

    public MobileProgressBarView(MobileControlViewBinding binding)
    {
        ArgumentNullException.ThrowIfNull(binding);
        ControlId = binding.ControlId;
        LayoutId = binding.LayoutId;
        _authoringSurface = binding.AuthoringSurface;
        ((IMobileControlAdapter)this).ApplyState(binding.State);
    }

    protected override Type StyleKeyOverride => typeof(ProgressBar);

    protected override void OnApplyTemplate(Avalonia.Controls.Primitives.TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        // Only indicators already in the visual tree when the template is applied are changed.
        // Indicators added later keep their animation setting.
        if (!_authoringSurface) return;

        // Authoring previews show activity indicators without animation.
        foreach (var indicator in this.GetVisualDescendants().OfType<CupertinoActivityIndicator>())
            indicator.IsAnimationEnabled = false;
    }

    void IMobileControlAdapter.ApplyState(MobileControlVisualState state)
    {
        IsEnabled = state.Enabled;
        IsVisible = state.Visible;
        // The bounds are set before Value, so the value is applied against the new range.
        Minimum = state.ProgressMinimum;
        Maximum = state.ProgressMaximum;
        Value = state.ProgressValue;
        IsIndeterminate = state.ProgressIndeterminate;
        MobileLabelView.ApplyAccessibility(this, state);
    }

    void IMobileControlAdapter.ApplyTypography(string textScaleToken) { }
}
