/*
 * Holds colour picker palette and view codes as int constants rather than enums. Each class has a
 * Maximum that equals its highest code, so valid palettes run 0 through 6 and valid views 0
 * through 2.
 */
using Telsaren.Mobile.Layout;
using Telsaren.Mobile;

namespace Telsaren.StdLib.Mobile;

public static class MobileColourPickerPalettes
{
    public const int Standard = 0;
    public const int Fluent = 1;
    public const int Material = 2;
    public const int MaterialHalf = 3;
    public const int Flat = 4;
    public const int FlatHalf = 5;
    public const int Sixteen = 6;
    /// <summary>
    /// Same value as Sixteen, so a palette added after Sixteen must raise this.
    /// </summary>
    public const int Maximum = 6;
}

public static class MobileColourPickerViews
{
    public const int Spectrum = 0;
    public const int Palette = 1;
    public const int Components = 2;
    public const int Maximum = 2;
}
