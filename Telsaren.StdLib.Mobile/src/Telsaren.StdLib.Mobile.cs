/*
 * Declares immutable value records that each identify a page and a control by Guid and carry one
 * new value for that control: text, a return action, checked or expanded state, a slider value or
 * a time.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Telsaren.StdLib;
using Telsaren.VM;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// EchoRevision has no default here, unlike the later change records, so every caller must pass it,
/// even as null.
/// </summary>
public sealed record MobileControlTextChange(Guid PageId, Guid ControlId, string Text, long? EchoRevision);

/// <summary>
/// This record alone has no EchoRevision, and ClearOnReturn is false unless given.
/// </summary>
public sealed record MobileControlReturnAction(Guid PageId, Guid ControlId, string Text, MobileTextFieldReturnSource Source, bool ClearOnReturn = false);

public sealed record MobileControlCheckedChange(Guid PageId, Guid ControlId, bool IsChecked, long? EchoRevision = null);

public sealed record MobileControlExpandedChange(Guid PageId, Guid ControlId, bool IsExpanded, long? EchoRevision = null);

public sealed record MobileControlSliderValueChange(Guid PageId, Guid ControlId, double Value, MobileSliderObservationKind Kind, long? EchoRevision = null);

public sealed record MobileControlTimeChange(Guid PageId, Guid ControlId, TimeSpan Time, long? EchoRevision = null);
