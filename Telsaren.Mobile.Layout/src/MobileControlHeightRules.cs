/*
 * Works out the height a mobile control needs at its assigned width, and throws a layout format
 * exception if any measurement is not finite or is negative. Images scale by their source aspect
 * and are capped at a maximum height. A toggle keeps its caption beside the switch when both fit,
 * and otherwise stacks the caption above.
 */
namespace Telsaren.Mobile.Layout;
using System;
using System.Linq;

public static class MobileControlHeightRules
{
    public static double ImageViewer(
        double assignedWidth,
        double? sourceAspect,
        double maximumHeight)
    {
        if (!double.IsFinite(assignedWidth) || assignedWidth < 0
            || !double.IsFinite(maximumHeight) || maximumHeight < 0)
            throw Invalid();

        // The aspect is used only if it is positive and finite: width 320 at aspect 2 gives 160,
        // with a floor of 44, and a missing aspect falls back to 160 before the cap.
        var natural = sourceAspect is > 0 and var a && double.IsFinite(a)
            ? Math.Max(44, assignedWidth / a)
            : 160;

        return Math.Min(maximumHeight, natural);
    }

    public static double ToggleSwitch(
        double assignedWidth,
        double captionWidth,
        double captionHeightBeside,
        double captionHeightAbove,
        double switchWidth,
        double switchHeight,
        double gap = 8)
    {
        var values = new[] {
            assignedWidth,
            captionWidth,
            captionHeightBeside,
            captionHeightAbove,
            switchWidth,
            switchHeight,
            gap
        };

        if (values.Any(value => !double.IsFinite(value) || value < 0))
            throw Invalid();

        // For example, caption 200 + gap 8 + switch 51 = 259 fits in 320, so the height is the
        // taller of the caption and the switch.
        return captionWidth + gap + switchWidth <= assignedWidth
            ? Math.Max(captionHeightBeside, switchHeight)
            : captionHeightAbove + gap + switchHeight;
    }

    private static MobileLayoutFormatException Invalid() => new(new[] {
        new MobileLayoutValidationError(
            "mob.layout.invalid-measurement",
            "Control measurement must be finite and non-negative",
            null)
    });
}
