/*
 * Wraps the stock Slider as an adapter whose value is set from code: ApplyState, ApplyTaggedValue,
 * or ApplyNativeValue fed by ValueForLocalX. Pointer events are suppressed on the tunnel route, so
 * the stock thumb drag does not run. Each Value change passes through HandleValueChanged, which
 * records the accepted value and reports it through ValueObserved. The revision is attached only
 * during a tagged apply, changes caused by a range update are not reported, and on a disabled
 * slider any other change is put back. The tracking flag is only stored for callers.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Object-owned mobile controller for the stock Avalonia Slider. Keeps the stock Slider chrome.
/// </summary>
public sealed class MobileSliderView : Slider, IMobileControlAdapter
{
    private bool _applyingTaggedValue;
    private bool _applyingRange;
    private bool _reverting;
    private bool _tracking;
    private long _echoRevision;
    /// <summary>
    /// This is the last accepted value. A disabled slider is restored to it when its value moves
    /// without a tagged apply or a range update.
    /// </summary>
    private double _authorisedValue;

    /// <summary>
    /// Raised when Slider.Value changes outside a range update.
    /// The double is the new authorised value. The long? is the echo revision —
    /// null for native user input.
    /// </summary>
    public event Action<double, long?>? ValueObserved;

    public Guid ControlId { get; }

    public Guid LayoutId { get; }

    public MobileInputSourceKind Source => MobileInputSourceKind.Slider;

    Control IMobileControlAdapter.View => this;

    public bool InteractionAllowed => IsEnabled && IsVisible;

    public MobileSliderView(MobileControlViewBinding binding)
    {
        ArgumentNullException.ThrowIfNull(binding);
        ControlId = binding.ControlId;
        LayoutId = binding.LayoutId;
        Focusable = true;

        Minimum = binding.State.SliderMinimum;
        Maximum = binding.State.SliderMaximum;
        Value = binding.State.SliderValue;
        // The initial values are set before the PropertyChanged hook, so they are not reported.
        // This seeds the revert target.
        _authorisedValue = Value;

        PropertyChanged += (_, change) =>
        {
            if (change.Property == RangeBase.ValueProperty)
                HandleValueChanged();
        };
        AddHandler(PointerPressedEvent, SuppressPointer, RoutingStrategies.Tunnel, handledEventsToo: false);
        AddHandler(PointerMovedEvent, SuppressPointer, RoutingStrategies.Tunnel, handledEventsToo: false);
        AddHandler(PointerReleasedEvent, SuppressPointer, RoutingStrategies.Tunnel, handledEventsToo: false);
        ((IMobileControlAdapter)this).ApplyState(binding.State);
    }

    protected override Type StyleKeyOverride => typeof(Slider);

    void IMobileControlAdapter.ApplyState(MobileControlVisualState state)
    {
        IsEnabled = state.Enabled;
        IsVisible = state.Visible;
        MobileLabelView.ApplyAccessibility(this, state);
        // The bounds are reassigned only when they differ. _applyingRange keeps any Value shift
        // the new bounds cause from being reported or reverted.
        if (state.SliderMinimum != Minimum || state.SliderMaximum != Maximum)
        {
            _applyingRange = true;
            try
            {
                Minimum = state.SliderMinimum;
                Maximum = state.SliderMaximum;
            }
            finally
            {
                _applyingRange = false;
            }
        }

        // The range is applied before the tagged value, so the value lands inside the new bounds.
        if (state.ValueRevision is { } revision)
            ApplyTaggedValue(state.SliderValue, revision);
    }

    void IMobileControlAdapter.ApplyTypography(string textScaleToken) { }

    /// <summary>
    /// Applies a tagged slider value.
    /// The revision is captured so ValueObserved can report it with the change.
    /// </summary>
    public void ApplyTaggedValue(double value, long revision)
    {
        _applyingTaggedValue = true;
        _echoRevision = revision;
        try
        {
            Value = value;
        }
        finally
        {
            _applyingTaggedValue = false;
        }
    }

    /// <summary>
    /// The clamp keeps the value within the current range. This path is untagged, so it is reported
    /// with a null revision, and on a disabled slider it is reverted.
    /// </summary>
    public void ApplyNativeValue(double value) => Value = Math.Clamp(value, Minimum, Maximum);
    public double ValueForLocalX(double localX)
    {
        var width = Bounds.Width;
        // For example, with width 200, localX 50, Minimum 0 and Maximum 10, the fraction is 0.25
        // and the value is 2.5. Negative x or a zero width gives Minimum.
        var fraction = width <= 0 ? 0 : Math.Clamp(localX / width, 0, 1);
        return Minimum + fraction * (Maximum - Minimum);
    }

    /// <summary>
    /// HandleValueChanged never reads this flag.
    /// </summary>
    public void SetTracking(bool tracking) => _tracking = tracking;
    public bool IsTracking => _tracking;

    private void HandleValueChanged()
    {
        var newValue = Value;
        // The revert assigns Value again and re-enters this method. _reverting stops a second
        // revert, and that nested call reports the restored value through ValueObserved with a
        // null revision.
        if (!IsEnabled && !_applyingTaggedValue && !_applyingRange && !_reverting
            && newValue != _authorisedValue)
        {
            // If a disabled slider's value moves without a tagged apply, revert it.
            _reverting = true;
            try { Value = _authorisedValue; }
            finally { _reverting = false; }
            return;
        }

        _authorisedValue = newValue;
        // Range-driven changes still update _authorisedValue, so a later revert does not undo the
        // new bounds.
        if (_applyingRange) return;

        var handler = ValueObserved;
        if (handler is null) return;
        long? echoRev = _applyingTaggedValue ? _echoRevision : null;
        handler(newValue, echoRev);
    }

    /// <summary>
    /// This is shared by all three pointer events. Marking them handled is the only action.
    /// </summary>
    private static void SuppressPointer(object? sender, RoutedEventArgs e) => e.Handled = true;
}
