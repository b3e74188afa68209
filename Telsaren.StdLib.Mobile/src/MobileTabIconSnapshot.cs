/*
 * Tab icon data: a symbol number and an optional image, defaulting to 0 and null.
 */
namespace Telsaren.StdLib.Mobile;

public sealed record MobileTabIconSnapshot(int Symbol = 0, MobileImagePayload? Image = null);
