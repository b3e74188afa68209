/*
 * Groups a version, factory module name, navigation tree root, page entries, images and resources
 * into one immutable record.
 */
namespace Telsaren.Mobile.Layout;

public sealed record MobileCompilationManifest(
  int Version,
  string FactoryModule,
  MobileNavigationProjection Root,
  IReadOnlyList<MobilePageCompilationEntry> Pages,
  IReadOnlyList<MobileImageReference> Images,
  IReadOnlyList<MobileResource> Resources);
