/*
 * Holds three touch-interaction thresholds, checks that they are usable, and raises width and
 * row-height bounds for interactive content to at least the minimum touch target.
 */
namespace Telsaren.Mobile.Layout;

public sealed record MobileInteractionMetrics(double MinimumTouchTarget, double LongPressMilliseconds, double MovementSlop)
{
    public IReadOnlyList<MobileLayoutValidationError> Validate()
    {
        var errors = new List<MobileLayoutValidationError>();
        AddPositive(MinimumTouchTarget, "minimum touch target");
        AddPositive(LongPressMilliseconds, "long-press duration");
        AddPositive(MovementSlop, "movement slop");
        return errors;

        void AddPositive(double value, string name)
        {
            // NaN and infinities fail IsFinite, and zero fails the positivity check, so both are
            // reported.
            if (!double.IsFinite(value) || value <= 0) errors.Add(new("mob.layout.invalid-environment", "The " + name + " must be finite and positive."));
        }
    }

    /// <summary>
    /// Both bounds are raised. With a minimum of 20, a maximum of 30 and a target of 44, the result
    /// is (44, 44).
    /// </summary>
    public (double Minimum, double Maximum) WidthBounds(MobileControlSizing sizing, bool interactive) =>
        interactive
            ? (Math.Max(sizing.MinimumWidth, MinimumTouchTarget), Math.Max(sizing.MaximumWidth, MinimumTouchTarget))
            : (sizing.MinimumWidth, sizing.MaximumWidth);

    public double MinimumRowHeight(double measuredHeight, bool interactive) => interactive ? Math.Max(measuredHeight, MinimumTouchTarget) : measuredHeight;
    /// <summary>
    /// Touch target 44, long press 500 milliseconds, movement slop 10.
    /// </summary>
    public static MobileInteractionMetrics IosBaseline { get; } = new(44, 500, 10);
}
