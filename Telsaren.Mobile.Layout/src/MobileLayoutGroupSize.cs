/*
 * Records holding width limits and defaults for layout groups and individual controls. A group
 * size keeps a minimum column width and a preferred maximum width, and can report whether both
 * still equal their defaults. Control sizing takes its upper width bound from the group maximum.
 * ForType gives text fields, text areas, colour pickers and timers plain default sizing, and makes
 * every other control type fill its width and alignment.
 */
using System.Runtime.InteropServices;

namespace Telsaren.Mobile.Layout;

public sealed record MobileLayoutGroupSize
{
    public const double MinimumWidth = 44;
    public const double MaximumWidth = 1024;
    public const double DefaultMinimumColumnWidth = 280;
    public const double DefaultPreferredMaximumWidth = 560;
    public double MinimumColumnWidth { get; init; } = DefaultMinimumColumnWidth;
    public double PreferredMaximumWidth { get; init; } = DefaultPreferredMaximumWidth;
    public static MobileLayoutGroupSize Default { get; } = new();
    /// <summary>
    /// Uses exact floating-point equality, so only values identical to 280 and 560 count as
    /// default; the shared Default instance reports true.
    /// </summary>
    public bool IsDefault => MinimumColumnWidth == DefaultMinimumColumnWidth && PreferredMaximumWidth == DefaultPreferredMaximumWidth;
}

public sealed record MobileControlSizing
{
    /// <summary>
    /// WidthMaximum is tied to the group maximum, so both limits stay at 1024 together.
    /// </summary>
    public const double WidthMinimum = 44, WidthMaximum = MobileLayoutGroupSize.MaximumWidth;
    public const double DefaultMinimumWidth = 44, DefaultMaximumWidth = 1024, DefaultPreferredWidth = 160, DefaultImageMaximumHeight = 240;
    public MobileWidthMode WidthMode { get; init; }
    public MobileHorizontalAlignment HorizontalAlignment { get; init; }
    public double MinimumWidth { get; init; } = DefaultMinimumWidth;
    public double MaximumWidth { get; init; } = DefaultMaximumWidth;
    public double? PreferredWidth { get; init; }
    public double? ImageMaximumHeight { get; init; }
    /// <summary>
    /// Example: ForType(TextArea) yields the enum defaults for mode and alignment, widths 44 to
    /// 1024, and null preferred width and image height.
    /// </summary>
    public static MobileControlSizing ForType(MobileLayoutControlType type) => type switch
    {
        MobileLayoutControlType.TextField or MobileLayoutControlType.TextArea => new(),
        MobileLayoutControlType.ColourPicker or MobileLayoutControlType.Timer => new(),
        _ => new() { WidthMode = MobileWidthMode.Fill, HorizontalAlignment = MobileHorizontalAlignment.Fill },
    };
}
