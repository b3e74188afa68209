using Avalonia;
using Avalonia.Controls;
using Cupertino.Controls;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Object-owned mobile controller for Cupertino.Controls.CupertinoTimePicker.
/// The owner observes Cupertino's native SelectedTimeChanged event.
/// </summary>
public sealed class MobileTimePickerView : CupertinoTimePicker, IMobileControlAdapter
{
    /// <summary>
    /// True only while ApplyTaggedTime assigns SelectedTime, which marks the resulting
    /// SelectedTimeChanged as an echo.
    /// </summary>
    private bool _applyingTaggedTime;
    private long _echoRevision;

    /// <summary>
    /// Raised when CupertinoTimePicker.SelectedTimeChanged fires. The TimeSpan is the
    /// new time; the long? is the echo revision (non-null only for tagged changes).
    /// </summary>
    public event Action<TimeSpan, long?>? TimeObserved;

    public Guid ControlId { get; }

    public Guid LayoutId { get; }

    MobileInputSourceKind IMobileControlAdapter.Source => MobileInputSourceKind.TimePicker;

    Control IMobileControlAdapter.View => this;

    public bool InteractionAllowed => IsEnabled && IsVisible;

    public MobileTimePickerView(MobileControlViewBinding binding)
    {
        ArgumentNullException.ThrowIfNull(binding);
        ControlId = binding.ControlId;
        LayoutId = binding.LayoutId;
        Focusable = true;
        // Focusable but left out of Tab order.
        IsTabStop = false;

        // The picker takes these two identifier strings for its clock format.
        ClockIdentifier = binding.State.TimeUse24HourClock ? "24HourClock" : "12HourClock";
        MinuteIncrement = binding.State.TimeMinuteIncrement;
        // Set before SelectedTimeChanged is subscribed, so the initial time raises no
        // TimeObserved.
        SelectedTime = binding.State.TimeValue;

        SelectedTimeChanged += (_, _) => HandleTimeChanged();
        ((IMobileControlAdapter)this).ApplyState(binding.State);
    }

    protected override Type StyleKeyOverride => typeof(CupertinoTimePicker);

    void IMobileControlAdapter.ApplyState(MobileControlVisualState state)
    {
        IsEnabled = state.Enabled;
        IsVisible = state.Visible;
        ClockIdentifier = state.TimeUse24HourClock ? "24HourClock" : "12HourClock";
        MinuteIncrement = state.TimeMinuteIncrement;
        MobileLabelView.ApplyAccessibility(this, state);

        // Without a revision the time value in the state is ignored and the user's selection
        // stays.
        if (state.TimeRevision is { } revision)
            ApplyTaggedTime(state.TimeValue, revision);
    }

    void IMobileControlAdapter.ApplyTypography(string textScaleToken) { }

    /// <summary>
    /// Applies a tagged time to the CupertinoTimePicker.
    /// The revision is captured so TimeObserved can report it with the change.
    /// </summary>
    public void ApplyTaggedTime(TimeSpan time, long revision)
    {
        _applyingTaggedTime = true;
        // Stored before the assignment, because the change event fires synchronously inside it.
        _echoRevision = revision;
        try
        {
            SelectedTime = time;
        }
        finally
        {
            _applyingTaggedTime = false;
        }
    }

    private void HandleTimeChanged()
    {
        var handler = TimeObserved;
        if (handler is null) return;
        // A cleared selection is reported as midnight (TimeSpan.Zero) rather than null.
        var time = SelectedTime ?? TimeSpan.Zero;
        long? echoRev = _applyingTaggedTime ? _echoRevision : null;
        handler(time, echoRev);
    }
}
