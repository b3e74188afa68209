/*
 * Loads SVG markup or bytes into a picture state and later rasterises the vector into a bitmap at
 * the state's scale. Before parsing, the markup must have an svg root with a positive width and
 * height or a positive viewBox. It is read with DTDs prohibited, and loading denies external
 * resources. A loaded state holds a 1×1 placeholder raster plus a reference-counted vector;
 * Rasterise renders that vector and then drops the reference. MobileGraphicsState holds the
 * current drawing attributes over a canvas and builds SkiaSharp paints and fonts from them. Its
 * snapshot stack is kept in step with the canvas's own Save and Restore.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Telsaren.Compiler;
using Telsaren.VM;
using Svg;
using Svg.Skia;

namespace Telsaren.StdLib.Mobile;

internal sealed class MobileSvgPicture : IDisposable
{
	public required SKSvg Svg { get; init; }
	/// <summary>
	/// Starts at 1 for the creator. Retain adds one, Release removes one, and the SKSvg is disposed
	/// when the count reaches zero.
	/// </summary>
	private int _references = 1;
	/// <summary>
	/// Rasterise holds this lock while it renders and releases, so renders of one shared vector are
	/// serialised.
	/// </summary>
	internal object Gate { get; } = new();

	~MobileSvgPicture() => Release();

	public MobileSvgPicture Retain()
	{
		System.Threading.Interlocked.Increment(ref _references);
		return this;
	}

	public void Release()
	{
		if (System.Threading.Interlocked.Decrement(ref _references) == 0)
		{
			Svg.Dispose();
			// Once the last reference is gone, suppressing the finaliser keeps it from calling
			// Release again.
			GC.SuppressFinalize(this);
		}
	}

	public void Dispose() => Release();
}

/// <summary>
/// Binding SVG integration for Mobile Picture.
/// The platform SVG package renders into a portable SKBitmap using its bundled
/// SkiaSharp/ HarfBuzz natives, avoiding a second native SVG engine per platform.
/// </summary>
internal static class MobileSvgImages
{
	/// <summary>
	/// 64 × 1024 × 1024 = 67,108,864 pixels. The check uses &gt;, so 8192 × 8192 passes and 8193 ×
	/// 8192 fails.
	/// </summary>
	private const long MaxRasterPixels = 64L * 1024 * 1024;
	/// <summary>
	/// A template that is cloned for every load.
	/// </summary>
	private static readonly SvgDocumentLoadOptions SecureLoadOptions;

	static MobileSvgImages()
	{
		SecureLoadOptions = new SvgDocumentLoadOptions
		{
			ProcessingMode = SvgProcessingMode.StaticSecure,
			ExternalResources = SvgExternalResourcePolicy.Deny,
			PreserveUnknownElements = false,
			PreferSvg2Href = true
		};
		// A static flag, so it affects every SvgDocument load in the process, not only loads made
		// here.
		SvgDocument.DisableDtdProcessing = true;
	}

	/// <summary>
	/// Reports whether the bytes parse as XML whose root is an svg element with no namespace or the
	/// SVG namespace. Malformed XML gives false.
	/// </summary>
	public static bool IsSvgData(byte[] data)
	{
		try
		{
			using var stream = new MemoryStream(data, writable: false);
			var settings = new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Prohibit,
				XmlResolver = null,
				IgnoreComments = true,
				IgnoreProcessingInstructions = true
			};
			using XmlReader reader = XmlReader.Create(stream, settings);
			reader.MoveToContent();
			return reader.NodeType == XmlNodeType.Element &&
				string.Equals(reader.LocalName, "svg", StringComparison.Ordinal) &&
				(string.IsNullOrEmpty(reader.NamespaceURI) ||
				 string.Equals(reader.NamespaceURI, "http://www.w3.org/2000/svg", StringComparison.Ordinal));
		}
		catch (XmlException)
		{
			return false;
		}
	}

	public static MobilePictureState LoadFromMarkup(string markup)
	{
		if (string.IsNullOrWhiteSpace(markup))
			throw Error("SVG markup cannot be empty.");
		using var stream = new MemoryStream(Encoding.UTF8.GetBytes(markup), writable: false);
		return CreateValidated(stream, markup, "the supplied markup");
	}

	public static MobilePictureState LoadFromBytes(byte[] data)
	{
		using var stream = new MemoryStream(data, writable: false);
		// The dimension check reads the bytes decoded as UTF-8 with a leading BOM removed, while
		// the loader reads the raw bytes.
		return CreateValidated(stream, Encoding.UTF8.GetString(data).TrimStart('\uFEFF'), "the supplied bytes");
	}

	private static MobilePictureState CreateValidated(Stream stream, string markup, string description)
	{
		// Validation throws before the SKSvg is created, so a failure here leaves nothing to
		// dispose.
		ValidateIntrinsicDimensions(markup);
		var sk = new SKSvg();
		try
		{
			SkiaSharp.SKPicture? picture;
			try
			{
				picture = sk.Load(stream, new Svg.Model.SvgParameters(null, null, null, SecureLoadOptions.Clone()));
			}
			catch (Exception ex)
			{
				throw Error("Could not load the SVG from " + description + ": " + ex.Message);
			}
			if (picture is null) throw Error("Could not load the SVG from " + description + ": the markup is not a valid SVG document.");
			// Width and Height come from the recorded picture's cull rect. This check also rejects
			// documents that pass the attribute check but record empty bounds.
			var cullRect = picture.CullRect;
			if (!float.IsFinite(cullRect.Width) || !float.IsFinite(cullRect.Height) || cullRect.Width <= 0 || cullRect.Height <= 0)
				throw Error("SVG must define positive intrinsic dimensions or a positive viewBox.");
			// The raster stays a 1×1 placeholder until Rasterise runs. Ownership of the SKSvg
			// passes to the MobileSvgPicture, which starts with one reference.
			return new MobilePictureState
			{
				Raster = new MobilePictureRaster(new SkiaSharp.SKBitmap(1, 1, SkiaSharp.SKColorType.Bgra8888, SkiaSharp.SKAlphaType.Premul)),
				Width = cullRect.Width,
				Height = cullRect.Height,
				ScaleFactor = 1,
				HasAlpha = true,
				Vector = new MobileSvgPicture { Svg = sk }
			};
		}
		catch
		{
			// Any failure, including the errors thrown inside this try, disposes the SKSvg. Only a
			// returned state keeps it.
			sk.Dispose();
			throw;
		}
	}

	internal static void Rasterise(MobilePictureState state)
	{
		MobileSvgPicture? vector = state.Vector;
		if (vector is null) return;
		// Example: Width 100.4 at ScaleFactor 2 gives 200.8, which rounds up to 201 pixels. A zero
		// or negative product gives 1.
		int pixelWidth = Math.Max(1, (int)Math.Ceiling(state.Width * state.ScaleFactor));
		int pixelHeight = Math.Max(1, (int)Math.Ceiling(state.Height * state.ScaleFactor));
		SkiaSharp.SKBitmap bitmap;
		lock (vector.Gate)
		{
			bitmap = RenderVector(vector, pixelWidth, pixelHeight);
			// If RenderVector throws, Release is skipped and the state keeps its Vector.
			vector.Release();
		}
		state.Vector = null;
		// A published raster is not disposed here. The new raster starts unpublished.
		if (!state.Published) state.Raster.Dispose();
		state.Raster = new MobilePictureRaster(bitmap);
		state.Published = false;
	}

	internal static SkiaSharp.SKBitmap RenderVector(MobileSvgPicture vector, int pixelWidth, int pixelHeight)
	{
		// Multiplying in long keeps large sizes such as 50000 × 50000 from overflowing int.
		if ((long)pixelWidth * pixelHeight > MaxRasterPixels)
			throw Error($"SVG rasterisation would create {pixelWidth} × {pixelHeight} pixels, " +
				"which exceeds the supported 64-megapixel limit.");
		var bitmap = new SkiaSharp.SKBitmap(new SkiaSharp.SKImageInfo(
			pixelWidth, pixelHeight, SkiaSharp.SKColorType.Bgra8888, SkiaSharp.SKAlphaType.Premul));
		using var canvas = new SkiaSharp.SKCanvas(bitmap);
		canvas.Clear(SkiaSharp.SKColors.Transparent);
		// The cull rect is scaled to the pixel size and its Left/Top is moved to the origin.
		// Example: bounds 0,0,24,24 into 48×48 pixels gives a scale of 2 on each axis.
		var picture = vector.Svg.Picture!;
		var bounds = picture.CullRect;
		float scaleX = pixelWidth / bounds.Width;
		float scaleY = pixelHeight / bounds.Height;
		var matrix = SkiaSharp.SKMatrix.CreateScaleTranslation(scaleX, scaleY,
			-bounds.Left * scaleX, -bounds.Top * scaleY);
		canvas.Concat(in matrix);
		canvas.DrawPicture(picture);
		canvas.Flush();
		return bitmap;
	}

	private static void ValidateIntrinsicDimensions(string markup)
	{
		try
		{
			using var reader = XmlReader.Create(new StringReader(markup), new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Prohibit,
				XmlResolver = null,
				IgnoreComments = true,
				IgnoreProcessingInstructions = true
			});
			reader.MoveToContent();
			bool isSvgRoot = reader.NodeType == XmlNodeType.Element &&
				string.Equals(reader.LocalName, "svg", StringComparison.Ordinal);
			if (!isSvgRoot) throw Error("SVG markup must contain an svg root element.");
			// Both attributes must be plain positive numbers, optionally ending in px. Values such
			// as "10mm" or "50%" fail and fall back to the viewBox.
			bool hasIntrinsicSize = TryPositiveLength(reader.GetAttribute("width")) &&
				TryPositiveLength(reader.GetAttribute("height"));
			if (hasIntrinsicSize) return;
			var view = reader.GetAttribute("viewBox");
			if (view is not null)
			{
				// The viewBox is split on whitespace and commas, the separators SVG allows.
				var parts = view.Split(new[] { ' ', '\t', '\r', '\n', '\f', ',' }, StringSplitOptions.RemoveEmptyEntries);
				// Requires exactly four parts and checks only the third and fourth. "0 0 24 24"
				// passes; "0 0 24" or "0 0 -5 10" fails.
				if (parts.Length == 4 &&
					double.TryParse(parts[2], CultureInfo.InvariantCulture, out var width) &&
					double.TryParse(parts[3], CultureInfo.InvariantCulture, out var height) &&
					width > 0 && height > 0) return;
			}
			throw Error("SVG must define positive intrinsic dimensions or a positive viewBox.");
		}
		catch (XmlException ex)
		{
			throw Error("Could not read the SVG markup: " + ex.Message);
		}
	}

	private static bool TryPositiveLength(string? value)
	{
		if (string.IsNullOrWhiteSpace(value)) return false;
		value = value.Trim();
		// "12 px" and "12PX" both reduce to 12.
		if (value.EndsWith("px", StringComparison.OrdinalIgnoreCase))
			value = value[..^2].Trim();
		return double.TryParse(value, CultureInfo.InvariantCulture, out var length) &&
			double.IsFinite(length) && length > 0;
	}

	private static RuntimeError Error(string message) => new(message, SourceLocation.None);
}

internal sealed class MobileGraphicsState
{
	/// <summary>
	/// Each snapshot is pushed together with a Canvas.Save, so the two stacks stay the same depth.
	/// </summary>
	private readonly Stack<MobileGraphicsSnapshot> _saved = new();

	public SkiaSharp.SKColor Colour = new(0xFF000000);
	public double PenSize = 1;
	public double Opacity = 1;
	public bool AntiAlias = true;
	public int LineCap;
	public int LineJoin;
	public string FontName = "Inter";
	public double FontSize = 12;
	public bool Bold;
	public bool Italic;
	/// <summary>
	/// 1, 2 and 3 select dash presets, and any other value means a solid line. A non-null
	/// DashPattern overrides the preset.
	/// </summary>
	public int LineDashPreset;
	public double[]? DashPattern;
	public double DashOffset;
	public int TextAlignment;
	public int VerticalTextAlignment;
	public bool Underline;
	public bool Strikethrough;
	public double CharacterSpacing;
	public SkiaSharp.SKColor ShadowColour = new(0x00000000);
	public double ShadowOffsetX;
	public double ShadowOffsetY;
	public double ShadowBlur;
	public required MobilePictureState Picture { get; init; }
	public required SkiaSharp.SKCanvas Canvas { get; init; }

	/// <summary>
	/// A shadow is drawn only when its colour has some alpha and there is a blur or a non-zero
	/// offset.
	/// </summary>
	public bool ShadowActive => ShadowColour.Alpha > 0 && (ShadowBlur > 0 || ShadowOffsetX != 0 || ShadowOffsetY != 0);

	public void SaveState()
	{
		_saved.Push(new MobileGraphicsSnapshot(this));
		Canvas.Save();
	}

	public void RestoreState()
	{
		// A restore with no saved state is ignored, and the canvas is left alone too, so the
		// stacks stay aligned.
		if (_saved.Count == 0) return;
		_saved.Pop().Restore(this);
		Canvas.Restore();
	}

	public double[]? EffectiveDashPattern() => DashPattern ?? PresetDashPattern(LineDashPreset);

	public static double[]? PresetDashPattern(int preset) => preset switch
	{
		1 => new[] { 6.0, 3.0 },
		2 => new[] { 1.0, 2.0 },
		3 => new[] { 6.0, 3.0, 1.0, 3.0 },
		_ => null
	};

	public SkiaSharp.SKPaint CreateFill(SkiaSharp.SKColor? colour = null, SkiaSharp.SKShader? shader = null)
	{
		var paint = new SkiaSharp.SKPaint
		{
			Style = SkiaSharp.SKPaintStyle.Fill,
			IsAntialias = AntiAlias,
			Color = WithOpacity(colour ?? Colour)
		};
		if (shader is not null) paint.Shader = shader;
		return paint;
	}

	public SkiaSharp.SKPaint CreateStroke(SkiaSharp.SKColor? colour = null)
	{
		var paint = new SkiaSharp.SKPaint
		{
			Style = SkiaSharp.SKPaintStyle.Stroke,
			IsAntialias = AntiAlias,
			Color = WithOpacity(colour ?? Colour),
			StrokeWidth = (float)Math.Max(0, PenSize),
			StrokeCap = LineCap switch { 1 => SkiaSharp.SKStrokeCap.Round, 2 => SkiaSharp.SKStrokeCap.Square, _ => SkiaSharp.SKStrokeCap.Butt },
			StrokeJoin = LineJoin switch { 1 => SkiaSharp.SKStrokeJoin.Round, 2 => SkiaSharp.SKStrokeJoin.Bevel, _ => SkiaSharp.SKStrokeJoin.Miter }
		};
		var pattern = EffectiveDashPattern();
		// A null or empty pattern leaves the stroke solid.
		if (pattern is { Length: > 0 })
			paint.PathEffect = SkiaSharp.SKPathEffect.CreateDash(pattern.Select(value => (float)value).ToArray(), (float)DashOffset);
		return paint;
	}

	public SkiaSharp.SKPaint CreateShadow(SkiaSharp.SKPaint source)
	{
		var shadow = source.Clone();
		// Clearing the shader makes the shadow a solid shadow colour even under gradient fills,
		// and that colour is scaled by the current Opacity.
		shadow.Shader = null;
		shadow.Color = WithOpacity(ShadowColour, Opacity);
		// The blur sigma is half of ShadowBlur, so a ShadowBlur of 8 gives a sigma of 4.
		if (ShadowBlur > 0) shadow.MaskFilter = SkiaSharp.SKMaskFilter.CreateBlur(SkiaSharp.SKBlurStyle.Normal, (float)(ShadowBlur / 2));
		return shadow;
	}

	public SkiaSharp.SKColor WithOpacity(SkiaSharp.SKColor colour, double? opacity = null)
	{
		double alpha = Math.Clamp(opacity ?? Opacity, 0, 1);
		// Example: alpha 200 at opacity 0.5 gives 100. Opacity is clamped to 0–1 and the product
		// is truncated.
		return colour.WithAlpha((byte)(colour.Alpha * alpha));
	}

	public SkiaSharp.SKTypeface CreateTypeface()
	{
		var style = Bold && Italic ? SkiaSharp.SKFontStyle.BoldItalic
			: Bold ? SkiaSharp.SKFontStyle.Bold
			: Italic ? SkiaSharp.SKFontStyle.Italic
			: SkiaSharp.SKFontStyle.Normal;
		return SkiaSharp.SKTypeface.FromFamilyName(string.IsNullOrWhiteSpace(FontName) ? "Inter" : FontName, style);
	}

	public SkiaSharp.SKFont CreateFont()
		=> new(CreateTypeface(), (float)Math.Max(1, FontSize));

	/// <summary>
	/// Copies every drawing attribute but not Picture or Canvas, so restoring never changes the
	/// target.
	/// </summary>
	private sealed class MobileGraphicsSnapshot
	{
		private readonly SkiaSharp.SKColor _colour;
		private readonly double _penSize, _opacity;
		private readonly bool _antiAlias;
		private readonly int _lineCap, _lineJoin;
		private readonly string _fontName;
		private readonly double _fontSize;
		private readonly bool _bold, _italic;
		private readonly int _lineDashPreset;
		private readonly double[]? _dashPattern;
		private readonly double _dashOffset;
		private readonly int _textAlignment, _verticalTextAlignment;
		private readonly bool _underline, _strikethrough;
		private readonly double _characterSpacing;
		private readonly SkiaSharp.SKColor _shadowColour;
		private readonly double _shadowOffsetX, _shadowOffsetY, _shadowBlur;

		public MobileGraphicsSnapshot(MobileGraphicsState state)
		{
			_colour = state.Colour; _penSize = state.PenSize; _opacity = state.Opacity; _antiAlias = state.AntiAlias;
			_lineCap = state.LineCap; _lineJoin = state.LineJoin; _fontName = state.FontName; _fontSize = state.FontSize;
			_bold = state.Bold; _italic = state.Italic; _lineDashPreset = state.LineDashPreset;
			// Cloning stops later edits to the live array from changing the saved pattern.
			_dashPattern = state.DashPattern is null ? null : (double[])state.DashPattern.Clone();
			_dashOffset = state.DashOffset; _textAlignment = state.TextAlignment; _verticalTextAlignment = state.VerticalTextAlignment;
			_underline = state.Underline; _strikethrough = state.Strikethrough; _characterSpacing = state.CharacterSpacing;
			_shadowColour = state.ShadowColour; _shadowOffsetX = state.ShadowOffsetX; _shadowOffsetY = state.ShadowOffsetY; _shadowBlur = state.ShadowBlur;
		}

		public void Restore(MobileGraphicsState state)
		{
			state.Colour = _colour; state.PenSize = _penSize; state.Opacity = _opacity; state.AntiAlias = _antiAlias;
			state.LineCap = _lineCap; state.LineJoin = _lineJoin; state.FontName = _fontName; state.FontSize = _fontSize;
			state.Bold = _bold; state.Italic = _italic; state.LineDashPreset = _lineDashPreset; state.DashPattern = _dashPattern;
			state.DashOffset = _dashOffset; state.TextAlignment = _textAlignment; state.VerticalTextAlignment = _verticalTextAlignment;
			state.Underline = _underline; state.Strikethrough = _strikethrough; state.CharacterSpacing = _characterSpacing;
			state.ShadowColour = _shadowColour; state.ShadowOffsetX = _shadowOffsetX; state.ShadowOffsetY = _shadowOffsetY; state.ShadowBlur = _shadowBlur;
		}
	}
}
