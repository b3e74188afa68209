using System;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Wire event for <c>MobileCalendar.OnDateChange</c>. Carries the
/// newly selected <see cref="Date"/> of the touching page's control.
/// </summary>
public sealed record MobileControlDateChange(
    Guid PageId,
    Guid ControlId,
    DateTime Date,
    long? EchoRevision = default);

/// <summary>
/// Colour-wheel event. Carries the new value as a
/// <see cref="long"/> (e.g. <c>0xFF0000</c> = red).
/// </summary>
public sealed record MobileControlColourChange(
    Guid PageId,
    Guid ControlId,
    long Colour,
    long? EchoRevision = default);

/// <summary>
/// List-selection event. <see cref="SelectedIndex"/> is <c>-1</c>
/// when the user has deselected the row. <see cref="RowId"/> is the
/// picked row's per-element id, or <c>null</c> when the selection
/// cleared.
/// </summary>
public sealed record MobileControlListSelectionChange(
    Guid PageId,
    Guid ControlId,
    int  SelectedIndex,
    long? EchoRevision = default,
    Guid? RowId = default);

/// <summary>
/// List-row tap event. Fired when the user taps a row of a
/// <c>MobileList</c> / <c>MobileElementRepeater</c>; carries the
/// row's id (<see cref="RowId"/>).
/// </summary>
public sealed record MobileControlListRowPressed(
    Guid PageId,
    Guid ControlId,
    Guid RowId);

/// <summary>
/// <c>MobileList</c> row reveal-action menu selection. The optional
/// <see cref="ActionId"/> is present only when the chosen action
/// carries an id.
/// </summary>
public sealed record MobileControlListRowAction(
    Guid PageId,
    Guid ControlId,
    Guid RowId,
    MobileListRowAction Action,
    Guid? ActionId);

/// <summary>
/// Tree-selection event. <see cref="NodeId"/> is <c>null</c> when
/// the user has deselected the tree.
/// </summary>
public sealed record MobileControlTreeSelectionChange(
    Guid PageId,
    Guid ControlId,
    Guid? NodeId,
    long? EchoRevision = default);
