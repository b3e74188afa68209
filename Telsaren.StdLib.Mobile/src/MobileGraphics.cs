/*
 * Parses SVG data into a reference-counted Skia picture, rasterises it later into a bitmap, and
 * holds the pen, font, dash and shadow settings used while drawing onto a picture's canvas.
 * Loading first checks the root element and its width and height or viewBox with a DTD-prohibiting
 * XmlReader, then loads through SKSvg with the shared secure options. The resulting
 * MobilePictureState holds a 1×1 placeholder raster plus the vector. Rasterise then renders that
 * vector at Width and Height times ScaleFactor under the picture's Gate, drops its reference and
 * swaps in the new raster. MobileGraphicsState pairs its own snapshot stack with SKCanvas Save and
 * Restore so both unwind together.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using Telsaren.Compiler;
using Telsaren.VM;
using Svg;
using Svg.Model;
using Svg.Skia;
using SkiaSharp;

namespace Telsaren.StdLib.Mobile;

/// <summary>One immutable, reference-counted vector intermediate.</summary>
internal sealed class MobileSvgPicture : IDisposable
{
	/// <summary>
	/// Disposed only when the reference count reaches zero, never directly by a holder.
	/// </summary>
	public required SKSvg Svg { get; init; }
	/// <summary>
	/// Rasterise holds this lock while it renders the shared picture and releases its reference.
	/// </summary>
	internal object Gate { get; } = new();
	/// <summary>
	/// Starts at one for the creating owner; each Retain adds one and each Release or Dispose
	/// removes one.
	/// </summary>
	private int _references = 1;

	~MobileSvgPicture() => Release();

	public MobileSvgPicture Retain()
	{
		// Interlocked keeps the count consistent when owners retain and release from different
		// threads.
		Interlocked.Increment(ref _references);
		return this;
	}

	public void Release()
	{
		// Only the call that takes the count to zero disposes the SKSvg; after one Retain the
		// count is 2, so the first Release leaves 1 and the second disposes.
		if (Interlocked.Decrement(ref _references) == 0)
		{
			Svg.Dispose();
			GC.SuppressFinalize(this);
		}
	}

	public void Dispose() => Release();
}

/// <summary>Loads SVG Show data and returns a reusable parsed picture plus a tiny raster.</summary>
internal static class MobileSvgImages
{
	/// <summary>
	/// 64 × 1024 × 1024 is 67,108,864 pixels, which at four bytes per Bgra8888 pixel is 256 MiB.
	/// </summary>
	private const long MaxRasterPixels = 64L * 1024L * 1024L; // 256 MiB premultiplied RGBA.

	/// <summary>
	/// Built once in the static constructor; each load passes a Clone, so no single load works on
	/// the shared instance.
	/// </summary>
	private static readonly SvgDocumentLoadOptions SecureLoadOptions;

	/// <summary>Apply document-wide XML entity hardening before any load runs.</summary>
	static MobileSvgImages()
	{
		SecureLoadOptions = new SvgDocumentLoadOptions
		{
			ProcessingMode = SvgProcessingMode.SecureStatic,
			ExternalResources = SvgExternalResourcePolicy.SameOrigin,
			PreserveUnknownElements = false,
			PreferSvg2Href = true // Do not let unprefixed SVG 1.1 href shadow SVG 2 href.
		};
		// A static, process-wide flag, set before any load in this class can run.
		SvgDocument.DisableDtdProcessing = true;
	}

	/// <summary>Detect an SVG document root.</summary>
	public static bool IsSvgData(byte[] data)
	{
		// Any XmlException, including one for a DTD, which Prohibit rejects, makes the data count
		// as not SVG; other exceptions propagate.
		try
		{
			using MemoryStream stream = new(data, writable: false);
			XmlReaderSettings settings = new() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, IgnoreComments = true, IgnoreProcessingInstructions = true };
			using XmlReader reader = XmlReader.Create(stream, settings);
			_ = reader.MoveToContent();
			// LocalName ignores any prefix, so a prefixed svg root also matches when it is in the
			// SVG namespace.
			return reader.NodeType == XmlNodeType.Element &&
				string.Equals(reader.LocalName, "svg", StringComparison.Ordinal) &&
				(reader.NamespaceURI.Length == 0 ||
				 string.Equals(reader.NamespaceURI, "http://www.w3.org/2000/svg", StringComparison.Ordinal));
		}
		catch (XmlException)
		{
			return false;
		}
	}


	public static MobilePictureState LoadFromMarkup(string markup)
	{
		// Null, empty or whitespace-only markup is rejected before any parsing.
		if (string.IsNullOrWhiteSpace(markup))
		{
			throw Error("SVG markup cannot be empty.");
		}
		// The markup is encoded to UTF-8 so Skia reads a stream while validation reads the string.
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(markup);
		using MemoryStream stream = new(bytes, writable: false);
		return CreateValidated(stream, markup, "the supplied markup");
	}

	public static MobilePictureState LoadFromBytes(byte[] data)
	{
		using MemoryStream stream = new(data, writable: false);
		// Leading byte order mark characters are trimmed only from the text used for validation;
		// the stream still reads the raw bytes.
		string markup = System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
		return CreateValidated(stream, markup, "the supplied bytes");
	}

	private static MobilePictureState CreateValidated(Stream stream, string markup, string description)
	{
		// Validation runs before SKSvg is created, so markup rejected here allocates no Skia
		// objects.
		ValidateIntrinsicDimensions(markup);
		SKSvg svg = new();
		try
		{
			SKPicture? picture;
			try
			{
				picture = svg.Load(stream, new SvgParameters(null, null, null, SecureLoadOptions.Clone()));
			}
			catch (Exception ex)
			{
				// Loader exceptions are rethrown as runtime errors that keep the loader's message
				// and name the source.
				throw Error($"Could not load the SVG from {description}: {ex.Message}");
			}
			if (picture is null)
			{
				throw Error($"Could not load the SVG from {description}: the markup is not a valid SVG document.");
			}

			// The cull rectangle is checked again after loading, because Skia's bounds can still
			// be empty or non-finite when validation passed.
			SKRect cull = picture.CullRect;
			if (!float.IsFinite(cull.Width) || !float.IsFinite(cull.Height) ||
				cull.Width <= 0 || cull.Height <= 0)
			{
				throw Error("SVG must define positive intrinsic dimensions or a positive viewBox.");
			}
			// The raster is a 1×1 placeholder until Rasterise runs; the new MobileSvgPicture takes
			// ownership of svg with a count of one.
			return new MobilePictureState
			{
				Raster = new MobilePictureRaster(new SKBitmap(1, 1, SKColorType.Bgra8888, SKAlphaType.Premul)),
				Width = cull.Width,
				Height = cull.Height,
				ScaleFactor = 1,
				HasAlpha = true,
				Vector = new MobileSvgPicture { Svg = svg }
			};
		}
		catch
		{
			// On any failure the SKSvg is disposed and the error rethrown, since ownership passes
			// to MobileSvgPicture only on success.
			svg.Dispose();
			throw;
		}
	}

	/// <summary>Execute a queued vector rasterisation after Present or Resize has ended.</summary>
	internal static void Rasterise(MobilePictureState state)
	{
		// A state with no vector has already been rasterised, so nothing changes.
		if (state.Vector is not { } vectorOwner)
		{
			return;
		}
		// Sizes round up and never fall below 1: Width 10.2 at ScaleFactor 2 gives ceil(20.4) = 21
		// pixels.
		int width = Math.Max(1, (int)Math.Ceiling(state.Width * state.ScaleFactor));
		int height = Math.Max(1, (int)Math.Ceiling(state.Height * state.ScaleFactor));
		SKBitmap bitmap;
		// Rendering shares the vector owner's gate with other users of the parsed picture.
		lock (vectorOwner.Gate)
		{
			bitmap = RenderVector(vectorOwner, width, height);
			// This state's reference is dropped after rendering; the SKSvg survives while other
			// holders retain it.
			vectorOwner.Release();
		}
		// Clearing Vector makes a second Rasterise return early.
		state.Vector = null;
		// A raster that has already been published is not disposed here.
		if (!state.Published)
		{
			state.Raster.Dispose();
		}
		state.Raster = new MobilePictureRaster(bitmap);
		state.Published = false;
	}

	internal static SKBitmap RenderVector(MobileSvgPicture vector, int pixelWidth, int pixelHeight)
	{
		// Multiplying as long avoids int overflow; 10000 × 10000 is 100,000,000 pixels, over the
		// limit, so it throws.
		if ((long)pixelWidth * pixelHeight > MaxRasterPixels)
		{
			throw Error(
				$"SVG rasterisation would create {pixelWidth} × {pixelHeight} pixels, " +
				"which exceeds the supported 64-megapixel limit.");
		}
		SKBitmap bitmap = new(new SKImageInfo(
			pixelWidth,
			pixelHeight,
			SKColorType.Bgra8888,
			SKAlphaType.Premul));
		using (SKCanvas canvas = new(bitmap))
		{
			canvas.Clear(SKColors.Transparent);
			SKPicture picture = vector.Svg.Picture;
			SKRect cull = picture.CullRect;
			// The scale maps the cull rectangle onto the bitmap and the translation moves its
			// origin to 0,0: a 50×20 cull at (10,5) into 100×40 gives scale 2 and translation
			// (-20,-10).
			float scaleX = pixelWidth / cull.Width;
			float scaleY = pixelHeight / cull.Height;
			SKMatrix matrix = SKMatrix.CreateScaleTranslation(
				scaleX, scaleY, -cull.Left * scaleX, -cull.Top * scaleY);
			canvas.Concat(ref matrix);
			canvas.DrawPicture(picture);
			canvas.Flush();
		}
		return bitmap;
	}

	/// <summary>Reject intrinsic dimensions before handing tiny or oversized markup to Skia.</summary>
	private static void ValidateIntrinsicDimensions(string markup)
	{
		try
		{
			using StringReader text = new(markup);
			XmlReaderSettings settings = new() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, IgnoreComments = true, IgnoreProcessingInstructions = true };
			using XmlReader reader = XmlReader.Create(text, settings);
			_ = reader.MoveToContent();
			// Unlike IsSvgData, this check ignores the namespace.
			bool root = reader.NodeType == XmlNodeType.Element &&
				string.Equals(reader.LocalName, "svg", StringComparison.Ordinal);
			if (!root)
			{
				throw Error("SVG markup must contain an svg root element.");
			}

			// When both width and height parse as positive, the viewBox is not consulted.
			bool intrinsicSize = TryPositiveLength(reader.GetAttribute("width")) &&
				TryPositiveLength(reader.GetAttribute("height"));
			if (intrinsicSize)
			{
				return;
			}
			string? viewBox = reader.GetAttribute("viewBox");
			if (viewBox is not null)
			{
				// The viewBox is split on whitespace and commas, so four numbers separated by
				// either are required.
				string[] parts = viewBox.Split(new[] { ' ', '\t', '\r', '\n', '\f', ',' }, StringSplitOptions.RemoveEmptyEntries);
				// "0 0 24 24" and "0,0,24,24" both give width 24 and height 24; the min-x and
				// min-y parts are not parsed.
				if (parts.Length == 4 &&
					double.TryParse(parts[2], CultureInfo.InvariantCulture, out double width) &&
					double.TryParse(parts[3], CultureInfo.InvariantCulture, out double height) &&
					width > 0 && height > 0)
				{
					return;
				}
			}
			throw Error("SVG must define positive intrinsic dimensions or a positive viewBox.");
		}
		catch (XmlException ex)
		{
			throw Error($"Could not read the SVG markup: {ex.Message}");
		}
	}

	private static bool TryPositiveLength(string? value)
	{
		if (string.IsNullOrWhiteSpace(value))
		{
			return false;
		}
		value = value.Trim();
		// Only a px suffix is stripped, in any case: "100px" gives 100, while "50%" or "10em" fail
		// to parse and fall through to the viewBox check.
		if (value.EndsWith("px", StringComparison.OrdinalIgnoreCase))
		{
			value = value[..^2].Trim();
		}
		return double.TryParse(value, CultureInfo.InvariantCulture, out double parsed) &&
			double.IsFinite(parsed) && parsed > 0;
	}

	private static RuntimeError Error(string message) => new(message, SourceLocation.None);
}

/// <summary>Mutable real rendering state for one in-memory picture until native display.</summary>
internal sealed class MobileGraphicsState
{
	public required MobilePictureState Picture { get; init; }
	public required SKCanvas Canvas { get; init; }
	/// <summary>
	/// Each pushed snapshot matches one canvas save level.
	/// </summary>
	private readonly Stack<MobileGraphicsSnapshot> _saved = new();

	/// <summary>
	/// Opaque black by default.
	/// </summary>
	public SKColor Colour = new SKColor(0xFF000000);
	public double PenSize = 1;
	public double Opacity = 1;
	public bool AntiAlias = true;

	public string FontName = "Inter";
	public double FontSize = 12;
	public bool Bold;
	public bool Italic;
	public int LineCap;
	public int LineJoin;
	public int LineDashPreset;
	public double[]? DashPattern;
	public double DashOffset;
	public int TextAlignment;
	public int VerticalTextAlignment;
	public bool Underline;
	public bool Strikethrough;
	public double CharacterSpacing;

	// Transparent colour and zero offsets make shadow output a no-op by default.
	public SKColor ShadowColour = new(0x00000000);
	public double ShadowOffsetX;
	public double ShadowOffsetY;
	public double ShadowBlur;

	/// <summary>
	/// A shadow is drawn only when its colour has some alpha and it has blur or an offset.
	/// </summary>
	public bool ShadowActive =>
		ShadowColour.Alpha > 0 &&
		(ShadowBlur > 0 || ShadowOffsetX != 0 || ShadowOffsetY != 0);

	public void SaveState()
	{
		_saved.Push(new MobileGraphicsSnapshot(this));
		Canvas.Save();
	}

	public void RestoreState()
	{
		// With an empty stack nothing happens, so an unmatched restore never pops the canvas below
		// its base level.
		if (_saved.Count == 0)
		{
			return;
		}
		_saved.Pop().Restore(this);
		Canvas.Restore();
	}

	/// <summary>
	/// An explicit DashPattern overrides the preset; preset 0 or an unknown value gives a solid
	/// line.
	/// </summary>
	public double[]? EffectiveDashPattern() => DashPattern ?? PresetDashPattern(LineDashPreset);

	/// <summary>
	/// Preset 1 is 6 on and 3 off, 2 is 1 on and 2 off, 3 is a dash, gap, dot, gap sequence.
	/// </summary>
	public static double[]? PresetDashPattern(int preset) => preset switch
	{
		1 => [6, 3],
		2 => [1, 2],
		3 => [6, 3, 1, 3],
		_ => null
	};

	public SKPaint CreateFill(SKColor? colour = null, SKShader? shader = null) => new()
	{
		Style = SKPaintStyle.Fill,
		Color = WithOpacity(colour ?? Colour),
		IsAntialias = AntiAlias,
		Shader = shader
	};

	/// <summary>
	/// Negative pen sizes clamp to 0, which Skia draws as a hairline; caps and joins default to
	/// butt and miter for values other than 1 and 2.
	/// </summary>
	public SKPaint CreateStroke(SKColor? colour = null) => new()
	{
		Style = SKPaintStyle.Stroke,
		Color = WithOpacity(colour ?? Colour),
		StrokeWidth = (float)Math.Max(0, PenSize),
		IsAntialias = AntiAlias,
		StrokeCap = LineCap switch
		{
			1 => SKStrokeCap.Round,
			2 => SKStrokeCap.Square,
			_ => SKStrokeCap.Butt
		},
		StrokeJoin = LineJoin switch
		{
			1 => SKStrokeJoin.Round,
			2 => SKStrokeJoin.Bevel,
			_ => SKStrokeJoin.Miter
		},
		PathEffect = EffectiveDashPattern() is { Length: > 0 } pattern
			? SKPathEffect.CreateDash(
				pattern.Select(value => (float)value).ToArray(),
				(float)DashOffset)
			: null
	};

	/// <summary>
	/// The clone keeps the stroke settings, the shader is removed so gradient fills don't colour
	/// the shadow, and blur sigma is half of ShadowBlur, so ShadowBlur 8 gives sigma 4.
	/// </summary>
	public SKPaint CreateShadow(SKPaint source)
	{
		SKPaint paint = source.Clone();
		paint.Shader = null;
		paint.Color = WithOpacity(ShadowColour);
		if (ShadowBlur > 0)
		{
			paint.MaskFilter = SKMaskFilter.CreateBlur(
				SKBlurStyle.Normal, (float)(ShadowBlur / 2));
		}
		return paint;
	}

	public SKColor WithOpacity(SKColor colour, double? opacity = null)
	{
		// Opacity is clamped to [0, 1] and scales the colour's own alpha: alpha 200 at opacity 0.5
		// gives 100, with the byte cast truncating fractions.
		double value = Math.Clamp(opacity ?? Opacity, 0, 1);
		return colour.WithAlpha((byte)(colour.Alpha * value));
	}

	/// <summary>Resolve the current font name and style, falling back to Inter.</summary>
	public SKTypeface CreateTypeface() => SKTypeface.FromFamilyName(
		string.IsNullOrWhiteSpace(FontName) ? "Inter" : FontName,
		Bold && Italic ? SKFontStyle.BoldItalic :
		Bold ? SKFontStyle.Bold :
		Italic ? SKFontStyle.Italic :
		SKFontStyle.Normal);

	/// <summary>
	/// Font size is floored at 1.
	/// </summary>
	public SKFont CreateFont() =>
		new(CreateTypeface(), (float)Math.Max(1, FontSize));

	private sealed class MobileGraphicsSnapshot
	{
		private readonly SKColor _colour;
		private readonly double _penSize;
		private readonly double _opacity;
		private readonly bool _antiAlias;
		private readonly int _lineCap;
		private readonly int _lineJoin;
		private readonly string _fontName;
		private readonly double _fontSize;
		private readonly bool _bold;
		private readonly bool _italic;
		private readonly int _lineDashPreset;
		private readonly double[]? _dashPattern;
		private readonly double _dashOffset;
		private readonly int _textAlignment;
		private readonly int _verticalTextAlignment;
		private readonly bool _underline;
		private readonly bool _strikethrough;
		private readonly double _characterSpacing;
		private readonly SKColor _shadowColour;
		private readonly double _shadowOffsetX;
		private readonly double _shadowOffsetY;
		private readonly double _shadowBlur;
		public MobileGraphicsSnapshot(MobileGraphicsState state)
		{
			_colour = state.Colour;
			_penSize = state.PenSize;
			_opacity = state.Opacity;
			_antiAlias = state.AntiAlias;
			_lineCap = state.LineCap;
			_lineJoin = state.LineJoin;
			_fontName = state.FontName;
			_fontSize = state.FontSize;
			_bold = state.Bold;
			_italic = state.Italic;
			_lineDashPreset = state.LineDashPreset;
			// The dash array is cloned so later edits to the live array don't change the saved
			// state.
			_dashPattern = state.DashPattern is null ? null : (double[])state.DashPattern.Clone();
			_dashOffset = state.DashOffset;
			_textAlignment = state.TextAlignment;
			_verticalTextAlignment = state.VerticalTextAlignment;
			_underline = state.Underline;
			_strikethrough = state.Strikethrough;
			_characterSpacing = state.CharacterSpacing;
			_shadowColour = state.ShadowColour;
			_shadowOffsetX = state.ShadowOffsetX;
			_shadowOffsetY = state.ShadowOffsetY;
			_shadowBlur = state.ShadowBlur;
		}

		public void Restore(MobileGraphicsState state)
		{
			state.Colour = _colour;
			state.PenSize = _penSize;
			state.Opacity = _opacity;
			state.AntiAlias = _antiAlias;
			state.LineCap = _lineCap;
			state.LineJoin = _lineJoin;
			state.FontName = _fontName;
			state.FontSize = _fontSize;
			state.Bold = _bold;
			state.Italic = _italic;
			state.LineDashPreset = _lineDashPreset;
			state.DashPattern = _dashPattern;
			state.DashOffset = _dashOffset;
			state.TextAlignment = _textAlignment;
			state.VerticalTextAlignment = _verticalTextAlignment;
			state.Underline = _underline;
			state.Strikethrough = _strikethrough;
			state.CharacterSpacing = _characterSpacing;
			state.ShadowColour = _shadowColour;
			state.ShadowOffsetX = _shadowOffsetX;
			state.ShadowOffsetY = _shadowOffsetY;
			state.ShadowBlur = _shadowBlur;
		}
	}
}
