/*
 * These are the script natives for drawing on a graphics instance and for building path instances
 * with SkiaSharp. Each native receives the receiver in args[0] and resolves it either to its
 * MobileGraphicsState or to its SKPath. It casts the script's double arguments to float, forwards
 * them to canvas calls or to MobileGraphicsPrimitives, and returns Nothing unless it measures or
 * tests something. Path natives need ConstructGraphicsPath to have stored an SKPath for the
 * instance first: without one, PathOf throws, while PathContains answers false.
 */
using SkiaSharp;
using Telsaren.VM;

namespace Telsaren.StdLib.Mobile;

using VM = Telsaren.VM.VM;

/// <summary>
/// The Graphics and GraphicsPath natives the graphics registration names: args[0] is the Graphics
/// (or GraphicsPath) instance, the script's arguments follow. Angles are in degrees, as for DrawArc
/// and the gradients.
/// </summary>
public sealed partial class MobileExecutionSession
{
    private MobileGraphicsState Graphics(Value value) => Graphics(value.AsObject);

    /// <summary>A custom dash pattern of on/off lengths; Nothing or an empty array clears it.</summary>
    private Value SetLineDash(VM vm, Value[] args)
    {
        // Nothing gives an empty pattern; anything else is flattened to doubles by FlatPoints.
        var pattern = args[1].IsNothing ? [] : FlatPoints(args[1]);
        // Validation runs before any state changes, so NaN, infinite or negative lengths throw and
        // leave the previous pattern in place.
        if (pattern.Any(length => !double.IsFinite(length) || length < 0))
            throw Error("Line dash lengths must be finite and not negative.");
        // An empty pattern is stored as null, which is how it is cleared.
        Graphics(args[0]).DashPattern = pattern.Length == 0 ? null : pattern;
        return Value.NothingValue;
    }

    /// <summary>
    /// SkiaSharp concatenates these transforms with the canvas's current matrix, so successive
    /// calls compose in call order until RestoreState.
    /// </summary>
    private Value Translate(VM vm, Value[] args) { Graphics(args[0]).Canvas.Translate((float)args[1].AsDouble, (float)args[2].AsDouble); return Value.NothingValue; }
    private Value Rotate(VM vm, Value[] args) { Graphics(args[0]).Canvas.RotateDegrees((float)args[1].AsDouble); return Value.NothingValue; }
    /// <summary>
    /// RotateAbout rotates around the pivot (args[2], args[3]) instead of the origin.
    /// </summary>
    private Value RotateAbout(VM vm, Value[] args) { Graphics(args[0]).Canvas.RotateDegrees((float)args[1].AsDouble, (float)args[2].AsDouble, (float)args[3].AsDouble); return Value.NothingValue; }
    private Value Scale(VM vm, Value[] args) { Graphics(args[0]).Canvas.Scale((float)args[1].AsDouble, (float)args[2].AsDouble); return Value.NothingValue; }
    private Value SaveState(VM vm, Value[] args) { Graphics(args[0]).SaveState(); return Value.NothingValue; }
    private Value RestoreState(VM vm, Value[] args) { Graphics(args[0]).RestoreState(); return Value.NothingValue; }

    /// <summary>DrawText(text, x, y).</summary>
    private Value DrawText(VM vm, Value[] args) { MobileGraphicsPrimitives.DrawText(Graphics(args[0]), args[1].AsString, args[2].AsDouble, args[3].AsDouble); return Value.NothingValue; }
    /// <summary>DrawText(text, x, y, wrapWidth).</summary>
    private Value DrawTextAt(VM vm, Value[] args) { MobileGraphicsPrimitives.DrawText(Graphics(args[0]), args[1].AsString, args[2].AsDouble, args[3].AsDouble, args[4].AsDouble); return Value.NothingValue; }
    /// <summary>DrawText(text, x, y, wrapWidth, height).</summary>
    private Value DrawTextBox(VM vm, Value[] args) { MobileGraphicsPrimitives.DrawText(Graphics(args[0]), args[1].AsString, args[2].AsDouble, args[3].AsDouble, args[4].AsDouble, args[5].AsDouble); return Value.NothingValue; }

    private Value TextWidth(VM vm, Value[] args)
    {
        var state = Graphics(args[0]);
        // A font is built from the current state for each call and disposed when the method
        // returns.
        using var font = state.CreateFont();
        return Value.Dbl(MobileGraphicsPrimitives.MeasureTextWidth(state, font, args[1].AsString));
    }

    /// <summary>The height of the text wrapped at the given width (0: no wrapping).</summary>
    private Value TextHeight(VM vm, Value[] args)
    {
        var state = Graphics(args[0]);
        using var font = state.CreateFont();
        var lines = MobileGraphicsPrimitives.WrapText(state, font, args[1].AsString, args[2].AsDouble);
        // Math.Max keeps empty text at one line high; for example, three wrapped lines with a line
        // height of 20 give 60.
        return Value.Dbl(Math.Max(1, lines.Count) * MobileGraphicsPrimitives.LineHeight(font));
    }

    /// <summary>FillLinearGradient(x, y, w, h, startColour, endColour): left to right.</summary>
    private Value FillLinearGradient6(VM vm, Value[] args) => LinearGradient(args, [(0f, ColourOf(args[5])), (1f, ColourOf(args[6]))], 0);
    /// <summary>FillLinearGradient(x, y, w, h, startColour, endColour, angle).</summary>
    private Value FillLinearGradient7(VM vm, Value[] args) => LinearGradient(args, [(0f, ColourOf(args[5])), (1f, ColourOf(args[6]))], args[7].AsDouble);
    /// <summary>FillLinearGradient(x, y, w, h, stops): left to right.</summary>
    private Value FillLinearGradient5(VM vm, Value[] args) => LinearGradient(args, GradientStops(args[5]), 0);
    /// <summary>FillRadialGradient(cx, cy, radius, innerColour, outerColour).</summary>
    private Value FillRadialGradient5(VM vm, Value[] args) => RadialGradient(args, [(0f, ColourOf(args[4])), (1f, ColourOf(args[5]))]);
    /// <summary>FillRadialGradient(cx, cy, radius, stops).</summary>
    private Value FillRadialGradient4(VM vm, Value[] args) => RadialGradient(args, GradientStops(args[4]));

    /// <summary>
    /// args[1] to args[4] become the fill rectangle through GraphRect; the angle is in degrees and
    /// is 0 for the left-to-right overloads.
    /// </summary>
    private Value LinearGradient(Value[] args, IReadOnlyList<(float Offset, SKColor Colour)> stops, double angle)
    {
        MobileGraphicsPrimitives.FillLinearGradient(Graphics(args[0]), GraphRect(args[1], args[2], args[3], args[4]), stops, angle);
        return Value.NothingValue;
    }

    private Value RadialGradient(Value[] args, IReadOnlyList<(float Offset, SKColor Colour)> stops)
    {
        // args[1] and args[2] are the centre and args[3] is the radius.
        MobileGraphicsPrimitives.FillRadialGradient(Graphics(args[0]), args[1].AsDouble, args[2].AsDouble, args[3].AsDouble, stops);
        return Value.NothingValue;
    }

    private Value ConstructGraphicsPath(VM vm, Value[] args)
    {
        // AddOrUpdate replaces any existing path, so constructing again starts from an empty path;
        // the receiver itself is returned.
        _graphicsPaths.AddOrUpdate(args[0].AsObject, new SKPath());
        return args[0];
    }

    private SKPath PathOf(Value value) => GraphicsPathState(value) ?? throw Error("GraphicsPath has not been initialised.");
    private Value MoveToPoint(VM vm, Value[] args) { PathOf(args[0]).MoveTo((float)args[1].AsDouble, (float)args[2].AsDouble); return Value.NothingValue; }
    private Value AddLineToPoint(VM vm, Value[] args) { PathOf(args[0]).LineTo((float)args[1].AsDouble, (float)args[2].AsDouble); return Value.NothingValue; }
    /// <summary>
    /// The six-argument form reads the anticlockwise flag from args[6].
    /// </summary>
    private Value AddArc(VM vm, Value[] args) => AddArc(args, args[6].AsBool);

    /// <summary>
    /// AddArc(cx, cy, radius, startAngle, endAngle[, anticlockwise]): the arc from start to end,
    /// clockwise unless anticlockwise; it joins the current point with a line.
    /// </summary>
    private Value AddArc(Value[] args, bool anticlockwise)
    {
        double cx = args[1].AsDouble, cy = args[2].AsDouble, radius = args[3].AsDouble, start = args[4].AsDouble, end = args[5].AsDouble;
        // C#'s % keeps the sign of the dividend, so the sweep lies strictly between -360 and 360
        // before the direction is adjusted. For example, a clockwise arc from 350 to 10 gives
        // -340, then 20; an anticlockwise arc from 0 to 90 gives 90, then -270.
        var sweep = (end - start) % 360;
        if (anticlockwise && sweep > 0) sweep -= 360;
        else if (!anticlockwise && sweep < 0) sweep += 360;
        // Ends that differ by a non-zero multiple of 360 reduce to 0, so they are turned into a
        // full circle; for example, 0 to 360 gives 360. Equal ends stay an empty arc.
        if (sweep == 0 && end != start) sweep = anticlockwise ? -360 : 360;
        // The oval is the square bounding the circle, with its top-left corner at the centre minus
        // the radius.
        var oval = SKRect.Create((float)(cx - radius), (float)(cy - radius), (float)(2 * radius), (float)(2 * radius));
        // Passing false for forceMoveTo makes SkiaSharp join the current point to the arc's start
        // with a line.
        PathOf(args[0]).ArcTo(oval, (float)start, (float)sweep, false);
        return Value.NothingValue;
    }

    private Value AddCurveToPoint(VM vm, Value[] args)
    {
        PathOf(args[0]).CubicTo((float)args[1].AsDouble, (float)args[2].AsDouble, (float)args[3].AsDouble, (float)args[4].AsDouble, (float)args[5].AsDouble, (float)args[6].AsDouble);
        return Value.NothingValue;
    }

    private Value AddQuadraticCurveToPoint(VM vm, Value[] args)
    {
        PathOf(args[0]).QuadTo((float)args[1].AsDouble, (float)args[2].AsDouble, (float)args[3].AsDouble, (float)args[4].AsDouble);
        return Value.NothingValue;
    }

    /// <summary>
    /// An uninitialised path yields false instead of throwing, because the null-conditional result
    /// is compared with true.
    /// </summary>
    private Value PathContains(VM vm, Value[] args) =>
        Value.Bool(GraphicsPathState(args[0])?.Contains((float)args[1].AsDouble, (float)args[2].AsDouble) == true);
}
