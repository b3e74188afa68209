using Avalonia.Controls;
using Avalonia.Media;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Palette factory and reverse-mapping for the ColorPalette wire adapter.
/// Maps between the wire value (int) and Avalonia IColorPalette instances.
/// The reverse-mapping is palette → int for round-trip serialisation.
/// </summary>
internal static class MobileColourPalettes
{
    /// <summary>
    /// Shared singletons: Create returns the same instance for a given value every time.
    /// </summary>
    private static readonly IColorPalette StandardPalette = new TelsarenStandardColourPalette();
    private static readonly IColorPalette FluentPalette = new FluentColorPalette();
    private static readonly IColorPalette MaterialPalette = new MaterialColorPalette();
    private static readonly IColorPalette MaterialHalfPalette = new MaterialHalfColorPalette();
    private static readonly IColorPalette FlatPalette = new FlatColorPalette();
    private static readonly IColorPalette FlatHalfPalette = new FlatHalfColorPalette();
    private static readonly IColorPalette SixteenPalette = new SixteenColorPalette();

    /// <summary>
    /// Maps a wire value (int) to the corresponding Avalonia palette instance.
    /// Unknown or invalid values fall back to the embedded 17-colour palette.
    /// </summary>
    public static IColorPalette Create(int value) => value switch
    {
        1 => FluentPalette,
        2 => MaterialPalette,
        3 => MaterialHalfPalette,
        4 => FlatPalette,
        5 => FlatHalfPalette,
        6 => SixteenPalette,
        _ => StandardPalette,
    };

    /// <summary>
    /// Maps an Avalonia palette instance back to its wire value (int).
    /// Returns 0 (standard) for any unrecognised palette.
    /// </summary>
    public static int GetValue(IColorPalette palette) => palette switch
    {
        FluentColorPalette => 1,
        MaterialHalfColorPalette => 3,
        MaterialColorPalette => 2,
        FlatHalfColorPalette => 5,
        FlatColorPalette => 4,
        SixteenColorPalette => 6,
        _ => 0,
    };
}
