namespace Telsaren.Mobile.Layout;

/// <summary>Arrangement result.</summary>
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
    IReadOnlyList<MobileLayoutNotice> Diagnostics,
    MobileArrangedFooter? Footer = null);
