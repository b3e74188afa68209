/*
 * Immutable page entry linking a source id and type name to its layout and control bindings; the
 * header defaults to empty and the restoration factory method to null.
 */
using Telsaren.Layout;

namespace Telsaren.Mobile.Layout;

public sealed record MobilePageCompilationEntry(
  Guid SourceId,
  string TypeName,
  MobileLayoutRuntimeProjection Layout,
  IReadOnlyList<MobileControlBinding> Controls,
  string DefaultHeader = "",
  string? RestorationFactoryMethod = null);

/// <summary>
/// Ties a control id to a member name and that member's type name.
/// </summary>
public sealed record MobileControlBinding(Guid Id, string MemberName, string TypeName);
