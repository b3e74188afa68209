using Avalonia.Controls;
using Avalonia.Media;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Embedded 17-colour palette built from Avalonia named colours.
/// Material shades are used per colour index; the last shade is the flat named colour.
/// </summary>
internal sealed class TelsarenStandardColourPalette : IColorPalette
{
    /// <summary>
    /// 17 colours, one per CommonColours entry.
    /// </summary>
    public int ColorCount => CommonColours.Length;
    /// <summary>
    /// One extra shade beyond Material's shades holds the flat named colour.
    /// </summary>
    public int ShadeCount => MaterialPalette.ShadeCount + 1;

    public Color GetColor(int colorIndex, int shadeIndex)
    {
        // Out-of-range indexes are clamped instead of throwing.
        var ci = Math.Clamp(colorIndex, 0, ColorCount - 1);
        var si = Math.Clamp(shadeIndex, 0, ShadeCount - 1);

        // The last shade index returns the named colour unchanged.
        if (si == MaterialPalette.ShadeCount)
            return CommonColours[ci];

        // Min keeps colour indexes within Material's colour count in case it has fewer than 17
        // colours.
        return MaterialPalette.GetColor(Math.Min(ci, MaterialPalette.ColorCount - 1), si);
    }

    private static readonly MaterialColorPalette MaterialPalette = new();

    private static readonly Color[] CommonColours =
    {
        Colors.Black, Colors.Gray, Colors.Silver, Colors.White,
        Colors.Maroon, Colors.Red, Colors.Orange, Colors.Yellow,
        Colors.Olive, Colors.Lime, Colors.Green, Colors.Teal,
        Colors.Aqua, Colors.Navy, Colors.Blue, Colors.Purple,
        Colors.Fuchsia
    };
}
