using Avalonia;
using Avalonia.Controls;
using Cupertino.Controls;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Object-owned mobile controller for Cupertino.Controls.CupertinoDatePicker.
/// The owner observes Cupertino's native SelectedDateChanged event.
/// </summary>
public sealed class MobileDatePickerView : CupertinoDatePicker, IMobileControlAdapter
{
    /// <summary>
    /// True only while ApplyTaggedDate assigns SelectedDate, which marks the resulting change as an
    /// echo.
    /// </summary>
    private bool _applyingTaggedDate;
    private long _echoRevision;

    /// <summary>
    /// Raised when CupertinoDatePicker.SelectedDateChanged fires. The DateTime is the
    /// new date; the long? is the echo revision (non-null only for tagged changes).
    /// </summary>
    public event Action<DateTime, long?>? DateObserved;

    public Guid ControlId { get; }

    public Guid LayoutId { get; }

    MobileInputSourceKind IMobileControlAdapter.Source => MobileInputSourceKind.DatePicker;

    Control IMobileControlAdapter.View => this;

    public bool InteractionAllowed => IsEnabled && IsVisible;

    public MobileDatePickerView(MobileControlViewBinding binding)
    {
        ArgumentNullException.ThrowIfNull(binding);
        ControlId = binding.ControlId;
        LayoutId = binding.LayoutId;
        Focusable = true;
        IsTabStop = false;

        // The time of day is dropped, and the value is set before the change handler is attached,
        // so no DateObserved fires.
        SelectedDate = binding.State.DateValue.Date;

        SelectedDateChanged += (_, _) => HandleDateChanged();
        ((IMobileControlAdapter)this).ApplyState(binding.State);
    }

    protected override Type StyleKeyOverride => typeof(CupertinoDatePicker);

    void IMobileControlAdapter.ApplyState(MobileControlVisualState state)
    {
        IsEnabled = state.Enabled;
        IsVisible = state.Visible;
        MobileLabelView.ApplyAccessibility(this, state);

        // A null revision leaves the picker's current date untouched.
        if (state.DateRevision is { } revision)
            ApplyTaggedDate(state.DateValue, revision);
    }

    void IMobileControlAdapter.ApplyTypography(string textScaleToken) { }

    /// <summary>
    /// Applies a tagged date to the CupertinoDatePicker.
    /// The revision is captured so DateObserved can report it with the change.
    /// </summary>
    public void ApplyTaggedDate(DateTime date, long revision)
    {
        _applyingTaggedDate = true;
        _echoRevision = revision;
        try
        {
            // Time of day is stripped so only date changes raise events.
            SelectedDate = date.Date;
        }
        finally
        {
            _applyingTaggedDate = false;
        }
    }

    private void HandleDateChanged()
    {
        var handler = DateObserved;
        if (handler is null) return;
        // A cleared selection is reported as today's local date, never null.
        var date = SelectedDate?.DateTime.Date ?? DateTime.Today;
        long? echoRev = _applyingTaggedDate ? _echoRevision : null;
        handler(date, echoRev);
    }
}
