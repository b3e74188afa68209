/*
 * Declares two immutable records that carry layout data: a width plan holding the viewports,
 * widths, rows and visible orders for one revision, and a measured group holding its bounds and
 * scroll extent.
 */
using System;
using System.Collections.Generic;

namespace Telsaren.Mobile.Layout;

public sealed record MobileArrangementWidthPlan(
    long Revision,
    MobileContentGeometry Geometry,
    MobileLayoutArrangement Arrangement,
    MobileLayoutRect PrimaryViewport,
    MobileLayoutRect SecondaryViewport,
    double PrimaryWidth,
    double SecondaryWidth,
    IReadOnlyList<MobilePlannedRow> Rows,
    IReadOnlyList<Guid> VisiblePrimaryOrder,
    IReadOnlyList<Guid> VisibleSecondaryOrder,
    IReadOnlyList<Guid> FocusEligibleIds,
    MobileLayoutContinuityState Previous,
    MobileLayoutEnvironment Environment,
    MobileLayoutSpacing Spacing,
    IReadOnlyList<MobileLayoutNotice> Diagnostics,
    Guid? FooterRowId);

/// <summary>
/// Record equality compares the list members by reference, so groups whose equal rows sit in
/// separate lists are unequal.
/// </summary>
public sealed record MobileArrangedGroup(
    MobileLayoutRect Bounds,
    double ContentHeight,
    double MaximumScroll,
    double ActualScroll,
    IReadOnlyList<MobileMeasuredRow> Rows);
