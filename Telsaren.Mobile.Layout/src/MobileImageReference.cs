/*
 * Immutable record pairing a logical image path with its list of variant references.
 */
namespace Telsaren.Mobile.Layout;

public sealed record MobileImageReference(
  string LogicalPath,
  IReadOnlyList<MobileImageVariantReference> Variants);
