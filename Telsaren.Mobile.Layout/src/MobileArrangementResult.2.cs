/*
 * Immutable result of one mobile layout pass, bundling arranged groups, scroll metrics, measured
 * rows, diagnostics and the continuity state for the next pass.
 */
using System.Collections.Generic;

namespace Telsaren.Mobile.Layout;

/// <summary>
/// Record equality compares the two lists by reference, not by their contents.
/// </summary>
public sealed record MobileArrangementResult(
    MobileLayoutArrangement Arrangement,
    MobileContentGeometry Geometry,
    MobileArrangedGroup Primary,
    MobileArrangedGroup Secondary,
    MobileLayoutRect ScrollViewport,
    double CompactContentHeight,
    double CompactMaximumScroll,
    double CompactActualScroll,
    double FocusExtraClearance,
    IReadOnlyList<MobileMeasuredRow> Rows,
    MobileLayoutContinuityState Next,
    IReadOnlyList<MobileLayoutNotice> Diagnostics);
