using System.Globalization;
using Telsaren.Compiler;
using Telsaren.VM;

namespace Telsaren.Runtime.UI;

/// <summary>The drawing of one system symbol: SVG path data in a square of SourceSize units.</summary>
public readonly record struct SystemSymbolArtworkEntry(string PathData, double SourceSize);

/// <summary>
/// Artwork for the system symbols of the compiler's catalogue: a plain placeholder path per
/// symbol. None has no artwork.
/// </summary>
public static class SystemSymbolArtwork
{
    private static readonly Dictionary<int, SystemSymbolArtworkEntry> Entries = new()
    {
        [SystemSymbol.ChevronLeft] = new("M15.5,3.5 L17,5 L10,12 L17,19 L15.5,20.5 L7,12 Z", 24),
        [SystemSymbol.WiFiMedium] = new("M12,17 A2.5,2.5 0 1 1 12,22 A2.5,2.5 0 1 1 12,17 Z M5,12.5 A10,10 0 0 1 19,12.5 L17.3,14.2 A7.6,7.6 0 0 0 6.7,14.2 Z", 24),
    };

    public static bool TryGetEntry(int symbol, out SystemSymbolArtworkEntry entry) =>
        Entries.TryGetValue(SystemSymbolRegistry.Normalise(symbol), out entry);
}

/// <summary>Checks the arguments of a system-symbol picture and builds its SVG.</summary>
public static class SystemSymbolPictureSupport
{
    public const double MaximumPointSize = 1024;

    public static void ValidatePointSize(double pointSize)
    {
        if (!double.IsFinite(pointSize) || pointSize <= 0 || pointSize > MaximumPointSize)
            throw new RuntimeError($"The symbol point size must be greater than 0 and at most {MaximumPointSize}.", SourceLocation.None, ErrorCategory.TypeMismatch);
    }

    /// <summary>The symbol as a catalogue value; a value the catalogue does not define is refused.</summary>
    public static int ValidateSymbol(long symbol)
    {
        if (symbol is < int.MinValue or > int.MaxValue || SystemSymbolRegistry.Normalise((int)symbol) != symbol || symbol == SystemSymbol.None)
            throw new RuntimeError($"{symbol} is not a system symbol.", SourceLocation.None, ErrorCategory.TypeMismatch);
        return (int)symbol;
    }

    /// <summary>An SVG of pointSize × pointSize drawing the path in the ARGB colour.</summary>
    public static string BuildSvgMarkup(double sourceSize, string pathData, long colour, double pointSize)
    {
        var argb = (uint)(colour & 0xFFFFFFFF);
        string Number(double value) => value.ToString("0.###", CultureInfo.InvariantCulture);
        return $"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{Number(pointSize)}\" height=\"{Number(pointSize)}\" viewBox=\"0 0 {Number(sourceSize)} {Number(sourceSize)}\">" +
               $"<path d=\"{pathData}\" fill=\"#{argb & 0xFFFFFF:X6}\" fill-opacity=\"{Number((argb >> 24) / 255.0)}\"/></svg>";
    }
}
