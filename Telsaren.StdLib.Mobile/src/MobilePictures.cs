/*
 * Holds int codes for image stretch, image alignment and symbol position. Each has a Maximum
 * aliasing its highest member, so a code added after that member must also update Maximum.
 * MobilePictureLimits sets a 4096-pixel dimension limit.
 */
using Avalonia.Controls;
using Telsaren.Mobile.Layout;
using Telsaren.Mobile;

namespace Telsaren.StdLib.Mobile;

public static class MobileImageStretch
{
    public const int None = 0;
    public const int Fill = 1;
    public const int Uniform = 2;
    public const int UniformToFill = 3;
    /// <summary>
    /// Aliases UniformToFill, so valid stretch codes run 0 through 3.
    /// </summary>
    public const int Maximum = UniformToFill;
}

public static class MobileImageAlignment
{
    public const int Centre = 0;
    public const int TopLeft = 1;
    public const int Top = 2;
    public const int TopRight = 3;
    public const int Left = 4;
    public const int Right = 5;
    public const int BottomLeft = 6;
    public const int Bottom = 7;
    public const int BottomRight = 8;
    /// <summary>
    /// Aliases BottomRight, so valid alignments run 0 through 8, with Centre as 0.
    /// </summary>
    public const int Maximum = BottomRight;
}

public static class MobileSymbolPositions
{
    public const int Leading = 0;
    public const int Trailing = 1;
    public const int Above = 2;
    public const int Below = 3;
    /// <summary>
    /// Aliases Below, so valid symbol positions run 0 through 3.
    /// </summary>
    public const int Maximum = Below;
}

public static class MobilePictureLimits
{
    public const int MaximumPixelDimension = 4096;
}
