/*
 * Immutable record pairing a control Guid with a double offset.
 */
namespace Telsaren.Mobile.Layout;

public sealed record MobileLayoutBookmark(Guid ControlId, double WithinControlOffset);
