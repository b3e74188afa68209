/*
 * Turns a decoded image payload into a new Avalonia WriteableBitmap on each call. Vector payloads
 * are rasterised at a pixel size derived from the render scale and an optional preferred size,
 * while holding the vector's gate. Raster payloads are drawn as they are. Both paths go through
 * Wrap, which paints the Skia bitmap straight into the locked memory of the new bitmap.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using SkiaSharp;

namespace Telsaren.StdLib.Mobile;

/// <summary>Creates renderer-ready bitmaps from already-decoded payloads and view scale.</summary>
public static class MobileDisplayBitmap
{
    /// <summary>
    /// Creates a presentation copy. SVG payloads are rendered at the view's
    /// scale; raster payloads are copied.
    /// </summary>
    public static Bitmap Create(
        MobileImagePayload payload, Control host, double preferredPoints = 0) =>
        Create(payload, TopLevel.GetTopLevel(host)?.RenderScaling ?? 1, preferredPoints);

    /// <summary>
    /// Example: a 200×100 vector with preferredPoints 48 at scaling 2 renders at 96×48 pixels, and
    /// with no preferred size it renders at 400×200.
    /// </summary>
    public static Bitmap Create(
        MobileImagePayload payload, double renderScaling, double preferredPoints = 0)
    {
        if (payload.Vector is { } vector)
        {
            // Scalings below 1 are raised to 1, so a vector is never rasterised below its natural
            // point size.
            var scale = Math.Max(1, renderScaling);
            int width;
            int height;
            if (preferredPoints > 0)
            {
                // The longer side is used as the reference, so preferredPoints bounds that side
                // and the aspect ratio is kept. The lower limit of 1 prevents division by zero
                // when the payload has no size.
                var natural = Math.Max(1, Math.Max(payload.Width, payload.Height));
                width = Math.Max(1, (int)Math.Ceiling(preferredPoints * scale * payload.Width / natural));
                height = Math.Max(1, (int)Math.Ceiling(preferredPoints * scale * payload.Height / natural));
            }
            else
            {
                width = Math.Max(1, (int)Math.Ceiling(payload.Width * scale));
                height = Math.Max(1, (int)Math.Ceiling(payload.Height * scale));
            }
            SKBitmap rendered;
            // Rendering of this vector is serialised with any other code that locks the same Gate
            // object.
            lock (vector.Gate)
                rendered = MobileSvgImages.RenderVector(vector, width, height);
            // The intermediate Skia bitmap is disposed once Wrap has copied its pixels.
            using (rendered)
                return Wrap(rendered);
        }
        // The payload's raster bitmap is only read here, not disposed, so the payload keeps
        // ownership of it.
        return Wrap(payload.Raster.Bitmap);
    }

    private static Bitmap Wrap(SKBitmap source)
    {
        // Bgra8888 is used on Windows and Linux and Rgba8888 elsewhere. The Skia colour type
        // mirrors this choice so the surface writes bytes in the layout the bitmap declares.
        var pixelFormat = OperatingSystem.IsWindows() || OperatingSystem.IsLinux()
            ? PixelFormat.Bgra8888 : PixelFormat.Rgba8888;
        var colorType = pixelFormat == PixelFormat.Bgra8888
            ? SKColorType.Bgra8888 : SKColorType.Rgba8888;
        // At 96 DPI, Avalonia treats one pixel as one device-independent unit, so the bitmap's
        // logical size equals its pixel size.
        var wrapped = new WriteableBitmap(
            new PixelSize(source.Width, source.Height), new Vector(96, 96),
            pixelFormat, AlphaFormat.Premul);
        using var target = wrapped.Lock();
        var info = new SKImageInfo(source.Width, source.Height, colorType, SKAlphaType.Premul);
        // The surface draws directly into the locked bitmap memory using that memory's row stride.
        // It is disposed before the lock is released.
        using var surface = SKSurface.Create(info, target.Address, target.RowBytes);
        surface.Canvas.DrawBitmap(source, 0, 0);
        surface.Canvas.Flush();
        return wrapped;
    }
}
