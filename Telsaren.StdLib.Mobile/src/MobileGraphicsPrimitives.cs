/*
 * Draws strokes, fills, text, arcs, polygons and gradients onto the canvas held by a
 * MobileGraphicsState, using the pen size, colours, font, alignment, spacing and shadow settings
 * stored there. Every shape method follows the same order: build a paint from the state, pass it
 * to WithShadow to draw an offset shadow copy first, then draw the shape itself on top. Stroked
 * rectangles, rounded rectangles and ovals are shrunk by InsideStrokeRect so the stroke stays
 * within the given bounds, while fills use the bounds unchanged. Text drawing wraps, aligns,
 * letter-spaces and decorates each line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia.Media;
using SkiaSharp;

namespace Telsaren.StdLib.Mobile;

internal static class MobileGraphicsPrimitives
{
    /// <summary>
    /// Strokes the segment from (x1, y1) to (x2, y2), drawing the shadow copy before the line so
    /// the line ends up on top.
    /// </summary>
    public static void DrawLine(MobileGraphicsState state, double x1, double y1, double x2, double y2)
    {
        using var paint = state.CreateStroke();
        // The lambda takes over the shadow paint that WithShadow creates and disposes it after
        // drawing.
        WithShadow(state, paint, shadowPaint =>
        {
            using var shadow = shadowPaint;
            state.Canvas.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, shadow);
        });
        state.Canvas.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, paint);
    }

    /// <summary>
    /// Strokes the rectangle inset by half the pen width, so the outer edge of the stroke lines up
    /// with rect rather than spilling past it.
    /// </summary>
    public static void DrawRectangle(MobileGraphicsState state, SKRect rect)
    {
        var inside = InsideStrokeRect(rect, state.PenSize);
        using var paint = state.CreateStroke();
        WithShadow(state, paint, shadowPaint =>
        {
            using var shadow = shadowPaint;
            state.Canvas.DrawRect(inside, shadow);
        });
        state.Canvas.DrawRect(inside, paint);
    }

    /// <summary>
    /// Fills rect with the state's fill paint, or with the given shader when one is passed, which
    /// is how FillLinearGradient reuses this method.
    /// </summary>
    public static void FillRectangle(MobileGraphicsState state, SKRect rect, SKShader? shader = null)
    {
        using var paint = state.CreateFill(shader: shader);
        WithShadow(state, paint, shadowPaint =>
        {
            using var shadow = shadowPaint;
            state.Canvas.DrawRect(rect, shadow);
        });
        state.Canvas.DrawRect(rect, paint);
    }

    /// <summary>
    /// Strokes a rounded rectangle inside rect and shrinks the corner radius by half the pen width
    /// so the outer curve keeps the requested radius; corner 10 with pen 4 gives radius 8, and the
    /// result is clamped at 0.
    /// </summary>
    public static void DrawRoundRect(MobileGraphicsState state, SKRect rect, double cornerRadius)
    {
        var inside = InsideStrokeRect(rect, state.PenSize);
        var radius = Math.Max(0, cornerRadius - (state.PenSize > 0 ? state.PenSize / 2d : 0));
        using var paint = state.CreateStroke();
        WithShadow(state, paint, shadowPaint =>
        {
            using var shadow = shadowPaint;
            state.Canvas.DrawRoundRect(inside, (float)radius, (float)radius, shadow);
        });
        state.Canvas.DrawRoundRect(inside, (float)radius, (float)radius, paint);
    }

    /// <summary>
    /// Fills a rounded rectangle over the full rect with the unadjusted corner radius, because a
    /// fill has no stroke to inset.
    /// </summary>
    public static void FillRoundRect(MobileGraphicsState state, SKRect rect, double cornerRadius)
    {
        using var paint = state.CreateFill();
        WithShadow(state, paint, shadowPaint =>
        {
            using var shadow = shadowPaint;
            state.Canvas.DrawRoundRect(rect, (float)cornerRadius, (float)cornerRadius, shadow);
        });
        state.Canvas.DrawRoundRect(rect, (float)cornerRadius, (float)cornerRadius, paint);
    }

    public static void DrawOval(MobileGraphicsState state, SKRect rect)
    {
        var inside = InsideStrokeRect(rect, state.PenSize);
        using var paint = state.CreateStroke();
        WithShadow(state, paint, shadowPaint =>
        {
            using var shadow = shadowPaint;
            state.Canvas.DrawOval(inside, shadow);
        });
        state.Canvas.DrawOval(inside, paint);
    }

    public static void FillOval(MobileGraphicsState state, SKRect rect)
    {
        using var paint = state.CreateFill();
        WithShadow(state, paint, shadowPaint =>
        {
            using var shadow = shadowPaint;
            state.Canvas.DrawOval(rect, shadow);
        });
        state.Canvas.DrawOval(rect, paint);
    }

    /// <summary>
    /// Converts a centre and radius into a bounding square; centre (50, 50) with radius 10 becomes
    /// the rectangle at (40, 40) sized 20 by 20.
    /// </summary>
    public static void DrawCircle(MobileGraphicsState state, double cx, double cy, double radius) =>
        DrawOval(state, SKRect.Create((float)(cx - radius), (float)(cy - radius), (float)(radius * 2), (float)(radius * 2)));

    public static void FillCircle(MobileGraphicsState state, double cx, double cy, double radius) =>
        FillOval(state, SKRect.Create((float)(cx - radius), (float)(cy - radius), (float)(radius * 2), (float)(radius * 2)));

    /// <summary>
    /// Angles are in radians and are turned into degrees by BuildArcPath; the arc is left open and
    /// only stroked.
    /// </summary>
    public static void DrawArc(MobileGraphicsState state, SKRect rect, double startAngle, double sweepAngle)
    {
        using var path = BuildArcPath(rect, startAngle, sweepAngle, false);
        using var paint = state.CreateStroke();
        WithShadow(state, paint, shadowPaint =>
        {
            using var shadow = shadowPaint;
            state.Canvas.DrawPath(path, shadow);
        });
        state.Canvas.DrawPath(path, paint);
    }

    /// <summary>
    /// Fills a pie slice, the arc closed back through the centre of rect.
    /// </summary>
    public static void FillArc(MobileGraphicsState state, SKRect rect, double startAngle, double sweepAngle)
    {
        using var path = BuildArcPath(rect, startAngle, sweepAngle, true);
        using var paint = state.CreateFill();
        WithShadow(state, paint, shadowPaint =>
        {
            using var shadow = shadowPaint;
            state.Canvas.DrawPath(path, shadow);
        });
        state.Canvas.DrawPath(path, paint);
    }

    /// <summary>
    /// points holds flat x,y pairs, and the outline is closed back to the first point.
    /// </summary>
    public static void DrawPolygon(MobileGraphicsState state, double[] points)
    {
        using var path = BuildPolygonPath(points, true);
        using var paint = state.CreateStroke();
        WithShadow(state, paint, shadowPaint =>
        {
            using var shadow = shadowPaint;
            state.Canvas.DrawPath(path, shadow);
        });
        state.Canvas.DrawPath(path, paint);
    }

    public static void FillPolygon(MobileGraphicsState state, double[] points)
    {
        using var path = BuildPolygonPath(points, true);
        using var paint = state.CreateFill();
        WithShadow(state, paint, shadowPaint =>
        {
            using var shadow = shadowPaint;
            state.Canvas.DrawPath(path, shadow);
        });
        state.Canvas.DrawPath(path, paint);
    }

    public static void DrawPath(MobileGraphicsState state, SKPath path)
    {
        using var paint = state.CreateStroke();
        WithShadow(state, paint, shadowPaint =>
        {
            using var shadow = shadowPaint;
            state.Canvas.DrawPath(path, shadow);
        });
        state.Canvas.DrawPath(path, paint);
    }

    public static void FillPath(MobileGraphicsState state, SKPath path)
    {
        using var paint = state.CreateFill();
        WithShadow(state, paint, shadowPaint =>
        {
            using var shadow = shadowPaint;
            state.Canvas.DrawPath(path, shadow);
        });
        state.Canvas.DrawPath(path, paint);
    }

    /// <summary>
    /// Draws text with its top edge at y, not its baseline; wrapping happens only when wrapWidth is
    /// positive, and vertical alignment only when boundingHeight is positive.
    /// </summary>
    public static void DrawText(MobileGraphicsState state, string text, double x, double y, double wrapWidth = 0, double boundingHeight = 0)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        using var font = state.CreateFont();
        // Without a wrap width the whole string, including any newlines, is treated as a single
        // line.
        var lines = wrapWidth > 0 ? WrapText(state, font, text, wrapWidth) : [text];
        var lineHeight = LineHeight(font);
        var totalHeight = lineHeight * lines.Count;
        var top = y;
        // Vertical alignment reuses the TextAlignment values, with Left meaning top, Center
        // meaning middle and Right meaning bottom; for example, a bounding height of 100 with
        // three 20-pixel lines and Center moves the top down by 20.
        if (boundingHeight > 0 && state.VerticalTextAlignment != (int)Avalonia.Media.TextAlignment.Left)
        {
            if (state.VerticalTextAlignment == (int)Avalonia.Media.TextAlignment.Center)
            {
                top += (boundingHeight - totalHeight) / 2d;
            }
            else if (state.VerticalTextAlignment == (int)Avalonia.Media.TextAlignment.Right)
            {
                top += boundingHeight - totalHeight;
            }
        }

        using var textPaint = state.CreateFill();
        var fontMetrics = font.Metrics;
        // Skia reports ascent as a negative distance above the baseline, so it is negated to get a
        // positive offset from the top of the line.
        var ascent = -fontMetrics.Ascent;
        var spacing = state.CharacterSpacing;
        foreach (var line in lines)
        {
            var lineX = x;
            var elementStarts = TextElementStarts(line, spacing);
            var lineWidth = MeasureTextWidth(font, line, spacing, elementStarts.Length);
            // With a wrap width the line is aligned within the box from x to x + wrapWidth;
            // without one, x is an anchor, so Center treats x as the line's midpoint and Right as
            // its end.
            if (wrapWidth > 0)
            {
                if (state.TextAlignment == (int)Avalonia.Media.TextAlignment.Center)
                {
                    lineX += ((float)wrapWidth - lineWidth) / 2f;
                }
                else if (state.TextAlignment == (int)Avalonia.Media.TextAlignment.Right)
                {
                    lineX += (float)wrapWidth - lineWidth;
                }
            }
            else if (state.TextAlignment == (int)Avalonia.Media.TextAlignment.Center)
            {
                lineX -= lineWidth / 2f;
            }
            else if (state.TextAlignment == (int)Avalonia.Media.TextAlignment.Right)
            {
                lineX -= lineWidth;
            }

            var baseline = (float)(top + ascent);
            // A spaced blob is built only when letter spacing is non-zero and the line has more
            // than one text element; otherwise the font's normal glyph positions are used.
            using var blob = elementStarts.Length > 1
                ? CreateSpacedTextBlob(font, line.AsSpan(), elementStarts, spacing)
                : SKTextBlob.Create(line, font);
            if (blob is not null)
            {
                // Text shadows move the draw position by the offsets instead of translating the
                // canvas the way WithShadow does.
                if (state.ShadowActive)
                {
                    using var shadow = state.CreateShadow(textPaint);
                    state.Canvas.DrawText(blob, (float)(lineX + state.ShadowOffsetX), (float)(baseline + state.ShadowOffsetY), shadow);
                }
                state.Canvas.DrawText(blob, (float)lineX, baseline, textPaint);
            }
            // Decorations are drawn after the text and get no shadow.
            DrawDecorations(state, font, lineX, baseline, lineWidth);
            top += lineHeight;
        }
    }

    /// <summary>
    /// Builds a blob whose glyphs use the font's default positions, then shifts every glyph in the
    /// i-th text element right by spacing × i; with spacing 2 and "abc", the glyphs move by 0, 2
    /// and 4.
    /// </summary>
    private static SKTextBlob? CreateSpacedTextBlob(SKFont font, ReadOnlySpan<char> text, ReadOnlySpan<int> elements, double spacing)
    {
        var count = font.CountGlyphs(text);
        if (count <= 0)
        {
            return null;
        }

        using var builder = new SKTextBlobBuilder();
        var run = builder.AllocateRawPositionedRun(font, count, null);
        var positions = run.Positions;
        font.GetGlyphs(text, run.Glyphs);
        font.GetGlyphPositions(run.Glyphs, positions);
        var glyphOffset = 0;
        for (var i = 0; i < elements.Length; i++)
        {
            var end = i + 1 < elements.Length ? elements[i + 1] : text.Length;
            var offset = (float)(spacing * i);
            // Each rune in the element moves the glyph index forward by one, so glyph and rune
            // positions are matched one to one.
            foreach (var rune in text[elements[i]..end].EnumerateRunes())
            {
                positions[glyphOffset++].X += offset;
            }
        }
        return builder.Build();
    }

    /// <summary>
    /// Returns early when neither decoration is set, so no paint is created.
    /// </summary>
    private static void DrawDecorations(MobileGraphicsState state, SKFont font, double x, double baseline, float width)
    {
        if (!state.Underline && !state.Strikethrough)
        {
            return;
        }
        using var paint = state.CreateFill();
        // Line thickness scales with font size and never goes below 1; a 28-point font gives 2.
        var thickness = Math.Max(1f, (float)(font.Size / 14d));
        if (state.Underline)
        {
            // Descent is positive below the baseline, so the underline sits 60% of the way down
            // the descender.
            var y = baseline + font.Metrics.Descent * 0.6f;
            state.Canvas.DrawRect(SKRect.Create((float)x, (float)y, width, thickness), paint);
        }
        if (state.Strikethrough)
        {
            // The strikethrough sits 35% of the x-height above the baseline.
            var y = baseline - font.Metrics.XHeight * 0.35f;
            state.Canvas.DrawRect(SKRect.Create((float)x, (float)y, width, thickness), paint);
        }
    }

    /// <summary>
    /// Gives the same width that DrawText uses for alignment, so wrapping and alignment agree on
    /// line width.
    /// </summary>
    public static float MeasureTextWidth(MobileGraphicsState state, SKFont font, string text)
    {
        var spacing = state.CharacterSpacing;
        return MeasureTextWidth(font, text, spacing, TextElementStarts(text, spacing).Length);
    }

    /// <summary>
    /// Returns the start index of every text element, so combining sequences count as one
    /// character; zero spacing yields an empty array, which later code reads as "add no gaps".
    /// </summary>
    private static int[] TextElementStarts(string text, double spacing) =>
        spacing == 0 ? [] : StringInfo.ParseCombiningCharacters(text);

    /// <summary>
    /// Adds one spacing gap between each pair of neighbouring elements; five elements with spacing
    /// 1.5 add 6 to the measured width.
    /// </summary>
    private static float MeasureTextWidth(SKFont font, string text, double spacing, int elementCount) =>
        font.MeasureText(text) + (elementCount > 1 ? (float)(spacing * (elementCount - 1)) : 0f);

    /// <summary>
    /// Ascent is negative, so this is the full height from ascent to descent plus the font's
    /// recommended leading.
    /// </summary>
    public static double LineHeight(SKFont font)
    {
        var metrics = font.Metrics;
        return metrics.Descent - metrics.Ascent + metrics.Leading;
    }

    /// <summary>
    /// Splits on '\n' and wraps each piece on its own; "a\n\nb" gives "a", an empty line, "b",
    /// while a trailing newline adds no extra line, because start then equals the length and the
    /// loop ends.
    /// </summary>
    public static List<string> WrapText(MobileGraphicsState state, SKFont font, string text, double wrapWidth)
    {
        var lines = new List<string>();
        var start = 0;
        while (start < text.Length)
        {
            var newline = text.IndexOf('\n', start);
            var end = newline < 0 ? text.Length : newline;
            WrapSegment(state, font, text.Substring(start, end - start), wrapWidth, lines);
            start = newline < 0 ? text.Length : newline + 1;
        }
        return lines;
    }

    /// <summary>
    /// Greedy wrap: words are appended while the measured line fits, and a word that alone exceeds
    /// wrapWidth still gets its own line unbroken.
    /// </summary>
    private static void WrapSegment(MobileGraphicsState state, SKFont font, string segment, double wrapWidth, List<string> lines)
    {
        // An empty segment still produces a blank line so that consecutive newlines keep their
        // vertical space.
        if (segment.Length == 0)
        {
            lines.Add(string.Empty);
            return;
        }

        var current = string.Empty;
        foreach (var word in SplitWords(segment))
        {
            var candidate = current.Length == 0 ? word : current + " " + word;
            // The current.Length check means the first word on a line is always accepted, which
            // stops the loop from emitting empty lines.
            if (current.Length > 0 && MeasureTextWidth(state, font, candidate) > wrapWidth)
            {
                lines.Add(current);
                current = word;
            }
            else
            {
                current = candidate;
            }
        }
        // A segment containing only spaces has no words and so adds no line, unlike an empty
        // segment.
        if (current.Length > 0)
        {
            lines.Add(current);
        }
    }

    /// <summary>
    /// Splitting on single spaces and dropping empty parts collapses runs of spaces, so the rebuilt
    /// line joins words with exactly one space.
    /// </summary>
    private static IEnumerable<string> SplitWords(string segment)
    {
        foreach (var part in segment.Split(' '))
        {
            if (part.Length > 0)
            {
                yield return part;
            }
        }
    }

    /// <summary>
    /// The gradient axis runs through the rect's centre at angleDegrees, scaled by half the width
    /// and half the height; 0° goes from left-middle to right-middle and 90° from top to bottom,
    /// since y grows downward.
    /// </summary>
    public static void FillLinearGradient(MobileGraphicsState state, SKRect rect, IReadOnlyList<(float Offset, SKColor Color)> stops, double angleDegrees)
    {
        var radians = angleDegrees * Math.PI / 180d;
        var dx = Math.Cos(radians);
        var dy = Math.Sin(radians);
        var cx = rect.MidX;
        var cy = rect.MidY;
        var halfX = rect.Width / 2f;
        var halfY = rect.Height / 2f;
        var start = new SKPoint((float)(cx - dx * halfX), (float)(cy - dy * halfY));
        var end = new SKPoint((float)(cx + dx * halfX), (float)(cy + dy * halfY));
        using var shader = SKShader.CreateLinearGradient(
            start,
            end,
            stops.Select(stop => state.WithOpacity(stop.Color)).ToArray(),
            stops.Select(stop => stop.Offset).ToArray(),
            SKShaderTileMode.Clamp);
        // Drawing goes through FillRectangle, so a linear gradient fill also receives the state's
        // shadow.
        FillRectangle(state, rect, shader);
    }

    /// <summary>
    /// Unlike the other fills, the radial gradient circle is drawn directly and gets no shadow.
    /// </summary>
    public static void FillRadialGradient(MobileGraphicsState state, double cx, double cy, double radius, IReadOnlyList<(float Offset, SKColor Color)> stops)
    {
        using var path = new SKPath();
        path.AddCircle((float)cx, (float)cy, (float)radius);
        using var shader = SKShader.CreateRadialGradient(
            new SKPoint((float)cx, (float)cy),
            (float)radius,
            stops.Select(stop => state.WithOpacity(stop.Color)).ToArray(),
            stops.Select(stop => stop.Offset).ToArray(),
            SKShaderTileMode.Clamp);
        using var paint = state.CreateFill(shader: shader);
        state.Canvas.DrawPath(path, paint);
    }

    /// <summary>
    /// Non-finite or non-positive widths leave the rect unchanged; rect (0, 0, 100, 50) with width
    /// 4 becomes (2, 2, 96, 46), and sizes are clamped at 0 when the stroke is wider than the rect.
    /// </summary>
    public static SKRect InsideStrokeRect(SKRect rect, double strokeWidth)
    {
        if (!double.IsFinite(strokeWidth) || strokeWidth <= 0)
        {
            return rect;
        }

        var inset = (float)(strokeWidth / 2d);
        return SKRect.Create(rect.Left + inset, rect.Top + inset, Math.Max(0, rect.Width - inset * 2f), Math.Max(0, rect.Height - inset * 2f));
    }

    /// <summary>
    /// A sweep that is effectively zero is turned into a full 360° ellipse.
    /// </summary>
    private static SKPath BuildArcPath(SKRect rect, double startAngle, double sweepAngle, bool pie)
    {
        var path = new SKPath();
        var start = (float)(startAngle * 180d / Math.PI);
        var sweep = (float)(sweepAngle * 180d / Math.PI);
        if (Math.Abs(sweep) < 0.0001f)
        {
            sweep = 360f;
        }
        var drawingRect = SKRect.Create(rect.Left, rect.Top, Math.Max(0, rect.Width), Math.Max(0, rect.Height));
        // A pie starts at the centre so that Close joins the arc's end back to the centre, forming
        // a wedge.
        if (pie)
        {
            path.MoveTo(drawingRect.MidX, drawingRect.MidY);
            path.ArcTo(drawingRect, start, sweep, false);
            path.Close();
        }
        else
        {
            path.ArcTo(drawingRect, start, sweep, false);
        }
        return path;
    }

    /// <summary>
    /// Fewer than four values, meaning fewer than two points, returns an empty path, and a trailing
    /// unpaired value is ignored.
    /// </summary>
    private static SKPath BuildPolygonPath(double[] points, bool close)
    {
        var path = new SKPath();
        if (points.Length < 4) return path;
        path.MoveTo((float)points[0], (float)points[1]);
        for (var i = 2; i + 1 < points.Length; i += 2)
        {
            path.LineTo((float)points[i], (float)points[i + 1]);
        }
        if (close) path.Close();
        return path;
    }

    /// <summary>
    /// Save, translate and Restore keep the shadow offset from leaking into the main draw that
    /// follows; the callback owns and disposes the paint it receives.
    /// </summary>
    private static void WithShadow(MobileGraphicsState state, SKPaint mainPaint, Action<SKPaint> drawShadow)
    {
        if (!state.ShadowActive)
        {
            return;
        }

        state.Canvas.Save();
        state.Canvas.Translate((float)state.ShadowOffsetX, (float)state.ShadowOffsetY);
        drawShadow(state.CreateShadow(mainPaint));
        state.Canvas.Restore();
    }
}
