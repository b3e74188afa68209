/*
 * Turns system symbol values into path icons, parsing each symbol's artwork once and sharing the
 * parsed geometry with every later icon, with a lock guarding the cache.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Telsaren.Runtime.UI;

namespace Telsaren.StdLib.Mobile;

internal static class MobileSystemSymbolCatalog
{
    private static readonly object Gate = new();
    private static readonly Dictionary<int, Geometry> GeometryCache = new();

    public static PathIcon? CreateIcon(int value, double size)
    {
        var geometry = GetGeometry(value);
        return geometry is null
            ? null
            : new PathIcon { Data = geometry, Width = size, Height = size };
    }

    private static Geometry? GetGeometry(int value)
    {
        // Unknown values return null before the lock is taken, and nothing is cached for them.
        if (!SystemSymbolArtwork.TryGetEntry(value, out var entry))
            return null;
        // Cached under the normalised id, so values that normalise to the same id share one
        // geometry.
        var id = Compiler.SystemSymbolRegistry.Normalise(value);
        lock (Gate)
        {
            if (GeometryCache.TryGetValue(id, out var cached))
                return cached;
            var geometry = Geometry.Parse(entry.PathData);
            GeometryCache[id] = geometry;
            return geometry;
        }
    }
}
