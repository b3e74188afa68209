/*
 * Defines the string identifiers for layout diagnostics. Each one is "mob.layout." followed by a
 * kebab-case name.
 */
namespace Telsaren.Mobile.Layout;

public static class MobileLayoutDiagnosticCodes
{
    /// <summary>
    /// These are const fields, so their values are copied into any assembly that reads them when it
    /// compiles. Changing a code means rebuilding those assemblies too.
    /// </summary>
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
