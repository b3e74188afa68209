/*
 * Immutable navigation node whose Children hold more nodes of the same record, forming a tree of
 * any depth.
 */
using Telsaren.Layout;

namespace Telsaren.Mobile.Layout;

public sealed record MobileNavigationProjection(
  Guid Id,
  MobileNavigationNodeKind Kind,
  string Header,
  string Icon,
  Guid? SourceId,
  string? FactoryMethod,
  Guid? InitialTabId,
  IReadOnlyList<MobileNavigationProjection> Children);
