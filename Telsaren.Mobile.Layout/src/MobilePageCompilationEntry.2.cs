/*
 * Immutable record grouping a page's source id, type name, layout, control bindings and header.
 */
using System;
using System.Collections.Generic;

namespace Telsaren.Mobile.Layout;

/// <summary>
/// RestorationFactoryMethod may be null; Controls compares by reference.
/// </summary>
public sealed record MobilePageCompilationEntry(
    Guid SourceId,
    string TypeName,
    MobileLayoutRuntimeProjection Layout,
    IReadOnlyList<MobileControlBinding> Controls,
    string DefaultHeader,
    string? RestorationFactoryMethod);
