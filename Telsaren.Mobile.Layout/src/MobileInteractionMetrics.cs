/*
 * Holds three interaction thresholds, checks that each is finite and positive, and lifts widths
 * and row heights of interactive controls to the touch-target minimum; non-interactive sizes pass
 * through unchanged.
 */
namespace Telsaren.Mobile.Layout;

/// <summary>
/// iOS interaction constants used by the editor to keep previews honest.
/// </summary>
public sealed record MobileInteractionMetrics(
    double MinimumTouchTarget,
    double LongPressMilliseconds,
    double MovementSlop)
{
    /// <summary>
    /// Baseline of a 44 touch target, a 500 ms long press and a movement slop of 10.
    /// </summary>
    public static MobileInteractionMetrics IosBaseline { get; } = new(44, 500, 10);

    public IReadOnlyList<MobileLayoutValidationError> Validate()
    {
        var errors = new List<MobileLayoutValidationError>();
        static void Positive(
            double value,
            string name,
            List<MobileLayoutValidationError> result)
        {
            // IsFinite rejects NaN and both infinities, and zero fails too; these errors carry no
            // control Id.
            if (!double.IsFinite(value) || value <= 0)
                result.Add(new(
                    "mob.layout.invalid-environment",
                    $"The {name} must be finite and positive."));
        }
        Positive(MinimumTouchTarget, "minimum touch target", errors);
        Positive(LongPressMilliseconds, "long-press duration", errors);
        Positive(MovementSlop, "movement slop", errors);
        return errors;
    }

    /// <summary>
    /// For interactive controls both bounds are raised to at least MinimumTouchTarget, so with the
    /// baseline a sizing of 20 to 30 becomes 44 to 44.
    /// </summary>
    public (double Minimum, double Maximum) WidthBounds(
        MobileControlSizing sizing,
        bool interactive) => interactive
            ? (Math.Max(sizing.MinimumWidth, MinimumTouchTarget),
               Math.Max(sizing.MaximumWidth, MinimumTouchTarget))
            : (sizing.MinimumWidth, sizing.MaximumWidth);

    public double MinimumRowHeight(double measuredHeight, bool interactive) =>
        interactive ? Math.Max(measuredHeight, MinimumTouchTarget) : measuredHeight;
}
