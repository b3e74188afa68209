/*
 * Immutable node of a navigation tree; Children recursively holds nested nodes of the same type.
 */
using System;
using System.Collections.Generic;

namespace Telsaren.Mobile.Layout;

/// <summary>
/// Record equality compares Children by list reference, not element-wise.
/// </summary>
public sealed record MobileNavigationProjection(
    Guid Id,
    MobileNavigationNodeKind Kind,
    string Header,
    string Icon,
    Guid? SourceId,
    string? FactoryMethod,
    Guid? InitialTabId,
    IReadOnlyList<MobileNavigationProjection> Children);
