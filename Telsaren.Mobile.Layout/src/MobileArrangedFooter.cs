namespace Telsaren.Mobile.Layout;

/// <summary>Arranged footer bounds and its rows.</summary>
public sealed record MobileArrangedFooter(
    MobileLayoutRect Bounds,
    IReadOnlyList<MobileMeasuredRow> Rows);
