/*
 * Pictures and image assets are handled here through SkiaSharp. MobilePictureCodec decodes bytes
 * into a MobilePictureState whose raster is always BGRA8888 premultiplied, creates blank pictures,
 * rescales variant metadata, copies a published raster before a write, and encodes to JPEG or PNG.
 * Sizes are checked against MobilePictureLimits.MaximumPixelDimension from the header before
 * decoding and again after. MobileImageAssets turns an asset name into a normalised path and
 * returns the bytes of the declared variant whose scale best fits the request. Failures are thrown
 * as RuntimeError with no source location.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Buffers.Binary;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Telsaren.Compiler;
using Telsaren.Mobile.Layout;
using Telsaren.VM;
using Svg.Skia;
using SkiaSharp;

namespace Telsaren.StdLib.Mobile;

internal static class MobilePictureCodec
{
    public static MobilePictureState Decode(byte[] data, string sourceDescription)
    {
        if (data.Length == 0)
            throw Error($"Could not decode the image '{sourceDescription}': the data is empty.");

        // The codec reads only the header, so an oversized image is rejected before its pixels are
        // allocated; if no codec can be created, the header check is skipped and decoding decides.
        using var skData = SKData.CreateCopy(data);
        using var codec = SKCodec.Create(skData);
        if (codec is not null)
            CheckCap(Math.Max(1, codec.Info.Width), Math.Max(1, codec.Info.Height), sourceDescription);

        SKBitmap? decoded;
        // Exceptions from SkiaSharp are rethrown as RuntimeError carrying the source description.
        try { decoded = SKBitmap.Decode(skData); }
        catch (Exception exception)
        {
            throw Error($"Could not decode the image '{sourceDescription}': {exception.Message}");
        }
        if (decoded is null)
            throw Error($"Could not decode the image '{sourceDescription}': the data is not a supported image format.");

        CheckCap(decoded.Width, decoded.Height, sourceDescription);
        // Read before Normalise, which disposes the decoded bitmap when it has to convert it.
        var hasAlpha = decoded.AlphaType != SKAlphaType.Opaque;
        var raster = Normalise(decoded);
        // Decoded pictures are sized in pixels at scale 1; FromVariant can reinterpret them
        // afterwards.
        return new MobilePictureState
        {
            Raster = raster,
            Width = raster.Bitmap.Width,
            Height = raster.Bitmap.Height,
            ScaleFactor = 1,
            HasAlpha = hasAlpha,
        };
    }

    public static MobilePictureState Blank(double width, double height, double scaleFactor)
    {
        // Pixel size is rounded up and at least 1, e.g. width 10.5 at scale 2 gives 21 pixels and
        // width 0 gives 1, while Width and Height keep the unrounded logical size.
        var pixelWidth = Math.Max(1, (int)Math.Ceiling(width * scaleFactor));
        var pixelHeight = Math.Max(1, (int)Math.Ceiling(height * scaleFactor));
        CheckCap(pixelWidth, pixelHeight, "a blank picture");
        var bitmap = new SKBitmap(new SKImageInfo(pixelWidth, pixelHeight, SKColorType.Bgra8888, SKAlphaType.Premul));
        return new MobilePictureState
        {
            Raster = new MobilePictureRaster(bitmap),
            Width = width,
            Height = height,
            ScaleFactor = scaleFactor,
            HasAlpha = true,
        };
    }

    public static MobilePictureState FromVariant(MobilePictureState decoded, double variantScale)
    {
        // A zero, negative or non-finite scale returns the same instance unchanged.
        if (variantScale <= 0 || !double.IsFinite(variantScale))
            return decoded;
        // Shares the raster and divides its pixel size by the scale, e.g. a 300-pixel-wide bitmap
        // at scale 3 becomes 100 wide.
        return new MobilePictureState
        {
            Raster = decoded.Raster,
            Width = decoded.Raster.Bitmap.Width / variantScale,
            Height = decoded.Raster.Bitmap.Height / variantScale,
            ScaleFactor = variantScale,
            HasAlpha = decoded.HasAlpha,
        };
    }

    public static MobilePictureRaster CopyOnWrite(MobilePictureState state)
    {
        // An unpublished raster is written in place; a published one is copied into a fresh raster
        // that replaces it on the state, so callers must write only to the returned raster.
        if (!state.Published)
            return state.Raster;
        var copy = new MobilePictureRaster(state.Raster.Bitmap.Copy());
        state.Raster = copy;
        state.Published = false;
        return copy;
    }

    public static byte[] Encode(MobilePictureState state, int? quality, string destination)
    {
        using var image = SKImage.FromBitmap(state.Raster.Bitmap);
        // A quality value selects JPEG with quality clamped to 0–100; null selects PNG.
        using var data = quality is { } value
            ? image.Encode(SKEncodedImageFormat.Jpeg, Math.Clamp(value, 0, 100))
            : image.Encode(SKEncodedImageFormat.Png, 100);
        if (data is null)
            throw Error($"Could not encode the picture for '{destination}'.");
        return data.ToArray();
    }

    private static MobilePictureRaster Normalise(SKBitmap decoded)
    {
        // Already in the target layout, so the decoded bitmap itself is wrapped and owned by the
        // raster.
        if (decoded.ColorType == SKColorType.Bgra8888 && decoded.AlphaType == SKAlphaType.Premul)
            return new MobilePictureRaster(decoded);
        var normalised = new SKBitmap(new SKImageInfo(decoded.Width, decoded.Height, SKColorType.Bgra8888, SKAlphaType.Premul));
        try
        {
            // Converts into the new layout; the source bitmap is disposed whether or not the copy
            // succeeds.
            if (!decoded.CopyTo(normalised))
                throw Error("Could not decode the image into a supported pixel layout.");
        }
        finally { decoded.Dispose(); }
        return new MobilePictureRaster(normalised);
    }

    private static void CheckCap(int width, int height, string sourceDescription)
    {
        if (width > MobilePictureLimits.MaximumPixelDimension || height > MobilePictureLimits.MaximumPixelDimension)
            throw Error($"The image '{sourceDescription}' decodes to {width} × {height} pixels, " +
                        $"beyond the Mobile image limit of 4096 × 4096 pixels (≈64 MiB RGBA).");
    }

    private static RuntimeError Error(string message) => new(message, SourceLocation.None);
}

internal static class MobileImageAssets
{
    public sealed record Resolved(byte[] Data, double Scale, string ResourcePath);

    public static Resolved Resolve(
        MobileCompilationManifest manifest, string assetName, double requestedScale) =>
        Resolve(manifest.Images, manifest.Resources, assetName, requestedScale);

    public static Resolved Resolve(
        IReadOnlyList<MobileImageReference> images,
        IReadOnlyList<MobileResource> declaredResources,
        string assetName,
        double requestedScale)
    {
        if (!double.IsFinite(requestedScale) || requestedScale <= 0)
            throw Error($"The requested asset scale must be a positive number, not {requestedScale}.");
        if (!TryNormaliseLogicalPath(assetName, out var logicalPath))
            throw Error($"'{assetName}' is not a valid image asset name.");

        // Asset names match ignoring case, and the first match wins.
        var image = images.FirstOrDefault(candidate =>
            string.Equals(candidate.LogicalPath, logicalPath, StringComparison.OrdinalIgnoreCase));
        if (image is null)
            throw Error($"Image asset '{logicalPath}' was not found in the declared Mobile resources.");

        // Paths are keyed ignoring case, so two declared resources whose paths differ only by case
        // make ToDictionary throw.
        var resourcesByPath = declaredResources.ToDictionary(
            resource => resource.RelativePath, resource => resource.Data, StringComparer.OrdinalIgnoreCase);

        MobileImageVariantReference? selected = null;
        // Every variant of the asset must be staged, even one that is not chosen; variants are
        // visited in ascending scale order.
        foreach (var variant in image.Variants.OrderBy(variant => variant.Scale))
        {
            if (!resourcesByPath.ContainsKey(variant.ResourcePath))
                throw Error($"Image asset '{logicalPath}' declares variant '{variant.ResourcePath}' which is not staged in the resources.");
            if (selected is null || IsBetterMatch(variant, selected, requestedScale))
                selected = variant;
        }
        if (selected is null)
            throw Error($"Image asset '{logicalPath}' declares no image variants.");
        return new Resolved(resourcesByPath[selected.ResourcePath], selected.Scale, selected.ResourcePath);
    }

    private static bool IsBetterMatch(
        MobileImageVariantReference candidate, MobileImageVariantReference best, double scale)
    {
        const double tolerance = 0.0001;
        // A variant within 0.0001 of the requested scale counts as exact and wins outright.
        var candidateExact = Math.Abs(candidate.Scale - scale) < tolerance;
        var bestExact = Math.Abs(best.Scale - scale) < tolerance;
        if (candidateExact != bestExact)
            return candidateExact;
        if (bestExact)
            return false;

        // Among inexact variants, one at or above the request beats one below; of two above, the
        // smaller, earlier one stays; of two below, the larger one wins. Example: scales 1, 2 and
        // 3 with a request of 2.5 end on 3; a request of 0.5 keeps 1; a request of 4 ends on 3.
        var candidateBelow = candidate.Scale < scale - tolerance;
        var bestBelow = best.Scale < scale - tolerance;
        if (candidateBelow != bestBelow)
            return !candidateBelow;
        return candidateBelow;
    }

    public static bool TryNormaliseLogicalPath(string assetName, out string logicalPath)
    {
        logicalPath = "";
        if (string.IsNullOrWhiteSpace(assetName))
            return false;
        // Backslashes become slashes, and segments are trimmed with empty ones dropped, e.g. "
        // icons\ /logo.png " becomes "icons/logo.png"; any "." or ".." segment rejects the name.
        var segments = assetName.Replace('\\', '/')
            .Split('/', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (segments.Length == 0 || segments.Any(segment => segment is "." or ".."))
            return false;
        logicalPath = string.Join('/', segments);
        return true;
    }

    private static RuntimeError Error(string message) => new(message, SourceLocation.None);
}
