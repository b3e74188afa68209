/*
 * Named string codes for mobile layout diagnostics, each sharing the "mob.layout." prefix so
 * callers can compare or filter by a fixed identifier.
 */
namespace Telsaren.Mobile.Layout;

/// <summary>
/// Values are plain constants, so the exact text of each is what consumers compare against.
/// </summary>
public static class MobileLayoutDiagnosticCodes
{
    public const string InvalidDocument = "mob.layout.invalid-document";
    public const string InvalidEnvironment = "mob.layout.invalid-environment";
    public const string InvalidMeasurement = "mob.layout.invalid-measurement";
    public const string WidthConstrained = "mob.layout.width-constrained";
    public const string GroupWidthRaised = "mob.layout.group-width-raised";
    public const string PaddingConstrained = "mob.layout.padding-constrained";
    public const string ViewportTooSmall = "mob.layout.viewport-too-small";
    public const string SystemConstrained = "mob.layout.system-constrained";
    public const string FocusObscured = "mob.layout.focus-obscured";
    public const string FocusPartial = "mob.layout.focus-partial";
}
