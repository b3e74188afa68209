using Telsaren.Compiler;
using Telsaren.Mobile.Layout;
using Telsaren.VM;
using SkiaSharp;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Decoded graphics retained by Mobile PictureBox.
/// A finalizer releases the native bitmap if ordinary Dispose is bypassed.
/// </summary>
internal sealed class MobilePictureRaster : IDisposable
{
    public SKBitmap? Bitmap;

    public MobilePictureRaster(SKBitmap bitmap) => Bitmap = bitmap;

    /// <summary>
    /// The finalizer also calls GC.SuppressFinalize, which is harmless; a null Bitmap makes a
    /// second Dispose a no-op.
    /// </summary>
    ~MobilePictureRaster() => Dispose();

    public void Dispose()
    {
        Bitmap?.Dispose();
        Bitmap = null;
        GC.SuppressFinalize(this);
    }
}

/// <summary>The Mobile adapter's backing state behind a <c>PictureBox</c>-family role value.</summary>
internal sealed class MobilePictureState
{
    // The pixel data.
    public required MobilePictureRaster Raster { get; set; }
    // The logical size the layout engine reserves.
    public double Width { get; init; }
    public double Height { get; init; }
    /// <summary>
    /// The default is 1, so a state built without a scale is treated as one pixel per logical unit.
    /// </summary>
    public double ScaleFactor { get; init; } = 1;
    public bool HasAlpha { get; init; } = true;
    // Null for a raster; the translated picture for a vector image.
    public MobileSvgPicture? Vector { get; set; }
    // True when the state holds a vector picture.
    public bool IsVector => Vector != null;

    // The PictureBox's own Graphics surface, created on first Graphics access.
    public bool HasGraphics { get; set; }
    public TelsarenInstance? GraphicsInstance { get; set; }
    // Set once the state has been published into a payload.
    public bool Published { get; set; }
}

/// <summary>
/// What a Mobile PictureBox role renders from: one image representation — a Skia bitmap, or a
/// translated vector (SVG) — at one logical scale, produced by the Mobile asset resolver from the
/// asset variant that best covers the requested scale.
/// </summary>
public sealed class MobileImagePayload
{
    internal MobilePictureRaster Raster { get; }
    // Null for a raster; otherwise a retained reference released by the finalizer.
    internal MobileSvgPicture? Vector { get; }
    // Logical dimensions — what callers and the Mobile layout engine see.
    public double Width { get; }
    public double Height { get; }
    public double ScaleFactor { get; }
    // Width/Height ratio of the backing bitmap.
    public double Aspect => (double)Raster.Bitmap!.Width / Raster.Bitmap.Height;

    /// <summary>Takes over the picture state's raster, retains its vector, and marks the state published.</summary>
    internal MobileImagePayload(MobilePictureState state)
    {
        // The raster is shared, not copied: disposing it through the state also empties the
        // payload's bitmap.
        Raster = state.Raster;
        // Retain is paired with the Release in the finalizer, so the payload keeps the vector
        // alive independently of the state.
        Vector = state.Vector?.Retain();
        (Width, Height) = (state.Width, state.Height);
        ScaleFactor = state.ScaleFactor;
        // The flag is set on the source state so later code can tell that its raster is now owned
        // by a payload.
        state.Published = true;
    }

    ~MobileImagePayload() => Vector?.Release();

    /// <summary>
    /// Builds a Mobile payload from an image reference. The asset resolver picks the variant for the
    /// requested scale; SVG data loads as a vector and everything else goes through the bitmap decoder.
    /// </summary>
    public static MobileImagePayload FromAsset(MobileImageReference image,
        IReadOnlyList<MobileResource> resources, double requestedScale, bool rasterise = true)
    {
        var picked = MobileImageAssets.Resolve([image], resources, image.LogicalPath, requestedScale);
        var state = MobileSvgImages.IsSvgData(picked.Data)
            ? MobileSvgImages.LoadFromBytes(picked.Data)
            : MobilePictureCodec.FromVariant(MobilePictureCodec.Decode(picked.Data, picked.ResourcePath), picked.Scale);
        // Rasterise runs on raster and vector states alike; when it is skipped, a vector state
        // reaches the payload unrasterised.
        if (rasterise) MobileSvgImages.Rasterise(state);
        return new MobileImagePayload(state);
    }
}
