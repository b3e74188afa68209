/*
 * Turns native window measurements into a layout environment relative to the arranged form.
 * MobileWindowGeometry is the native snapshot: window size, safe-area edges, direction, keyboard
 * rectangles and system exclusions, all in native window coordinates. Capture places the form
 * frame in that space, checks that it fits inside the window, derives each inset from how far the
 * safe edge reaches into the frame, and makes the keyboard and exclusion rectangles
 * frame-relative. ClassifyKeyboard labels clipped keyboard rectangles as docked or local, and
 * NavigationMargin gives a margin that lines a slot up with the top navigation bar.
 */
using Telsaren.Mobile.Layout;
using Telsaren.Mobile;
using Avalonia;
using Avalonia.Media;
using Avalonia.Layout;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Platform;
using Svg.Skia;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json;
using Telsaren.Runtime;
using Avalonia.Controls.Documents;

namespace Telsaren.StdLib.Mobile;

public sealed record MobileWindowGeometry(
    MobileLayoutSize Window,
    double SafeTop,
    double SafeLeft,
    double SafeBottom,
    double SafeRight,
    MobileLayoutDirection Direction,
    string TextScaleToken,
    double DisplayScale,
    MobileKeyboardState Keyboard,
    IReadOnlyList<MobileLayoutRect> SystemExclusions,
    MobileInteractionMetrics Interaction)
{
    /// <summary>
    /// When set, Capture adds its X and Y to the form frame to move it from Avalonia root
    /// coordinates into native window coordinates.
    /// </summary>
    public MobileLayoutRect? AvaloniaRootWindowFrame { get; init; }
    /// <summary>Whether the top safe inset scrolls with the page content.</summary>
    public bool TopFollowsScroll { get; init; }

    public MobileLayoutRect? TopNavigationBarFrame { get; init; }

    /// <summary>
    /// Defaults to "none" when no keyboard source is given.
    /// </summary>
    public string KeyboardGeometrySource { get; init; } = "none";

    public MobileLayoutRect? KeyboardGuideWindowFrame { get; init; }

    public MobileLayoutRect? KeyboardNotificationWindowFrame { get; init; }
}

/// <summary>Converts native measurements into the platform-independent layout values.</summary>
public static class MobileWindowGeometryAdapter
{
    /// <summary>
    /// Gives a zero margin when there is no bar or the slot starts at or below the bar's bottom
    /// edge. Otherwise left, top and right are the gaps between the slot's and the bar's edges,
    /// clamped at zero, and bottom is always zero. Example: slot (0,0,400,800) and bar
    /// (10,20,380,44) give left 10, top 20 and right 400 − 390 = 10.
    /// </summary>
    internal static Thickness NavigationMargin(MobileLayoutRect slot, MobileWindowGeometry native)
    {
        if (native.TopNavigationBarFrame is not { } bar || slot.Y >= bar.Bottom) return default;
        return new Thickness(
            Math.Max(0, bar.X - slot.X),
            Math.Max(0, bar.Y - slot.Y),
            Math.Max(0, slot.Right - bar.Right),
            0);
    }

    public static MobileLayoutEnvironment Capture(
        MobileFormContentHost form,
        Avalonia.Visual avaloniaWindow,
        MobileWindowGeometry native)
    {
        // The host reports the frame relative to the Avalonia window. It must be moved into native
        // coordinates before it is compared with the safe edges.
        var frame = form.CaptureFrame(avaloniaWindow);
        if (native.AvaloniaRootWindowFrame is { } origin)
            frame = frame with { X = frame.X + origin.X, Y = frame.Y + origin.Y };
        // The 0.001 tolerance absorbs rounding at the right and bottom edges. NaN or infinite
        // coordinates, and frames lying outside the window, throw instead of producing insets.
        if (!double.IsFinite(frame.X) || !double.IsFinite(frame.Y) || frame.X < 0 || frame.Y < 0 ||
            frame.Right > native.Window.Width + 0.001 || frame.Bottom > native.Window.Height + 0.001)
            throw new InvalidOperationException("The arranged form frame is outside its native window.");

        // Each inset is the part of that safe band that overlaps the frame, clamped at zero.
        // Example: window width 400, SafeRight 20 and frame right edge 400 give a right inset of
        // 20; if the frame stops at 370 it gives 0.
        var left = Math.Max(0, native.SafeLeft - frame.X);
        var right = Math.Max(0, frame.Right - (native.Window.Width - native.SafeRight));
        var top = Math.Max(0, native.SafeTop - frame.Y);
        var bottom = Math.Max(0, frame.Bottom - (native.Window.Height - native.SafeBottom));
        // In right-to-left layout the horizontal insets are swapped, so the inset values follow
        // the layout direction and not the physical sides.
        var insets = native.Direction == MobileLayoutDirection.LeftToRight
            ? new MobileLayoutInsets(top, left, bottom, right)
            : new MobileLayoutInsets(top, right, bottom, left);
        // Converts a native window rectangle into frame-relative coordinates by subtracting the
        // frame's origin; width and height are kept.
        MobileLayoutRect Rect(MobileLayoutRect rect) => new(rect.X - frame.X, rect.Y - frame.Y, rect.Width, rect.Height);
        return new MobileLayoutEnvironment(
            new MobileLayoutSize(frame.Width, frame.Height),
            native.DisplayScale,
            insets,
            native.Direction,
            native.TextScaleToken,
            new MobileKeyboardState(native.Keyboard.Classification, native.Keyboard.Rectangles.Select(Rect).ToArray()),
            native.SystemExclusions.Select(Rect).ToArray(),
            native.Interaction);
    }

    public static MobileKeyboardState ClassifyKeyboard(
        IReadOnlyList<MobileLayoutRect> windowRectangles,
        MobileLayoutSize window,
        double safeLeft,
        double safeRight,
        double safeBottom,
        bool reportedFloating = false)
    {
        // An empty list, or one whose rectangles all clip to nothing inside the window, gives
        // MobileKeyboardState.None.
        if (windowRectangles.Count == 0) return MobileKeyboardState.None;
        var clipped = windowRectangles
            .Select(rect => MobileContentGeometry.Clip(rect,
                new MobileLayoutRect(0, 0, window.Width, window.Height)))
            .Where(rect => !rect.IsEmpty)
            .ToArray();
        if (clipped.Length == 0) return MobileKeyboardState.None;
        // The visible area lies between the left and right safe edges and runs from the top down
        // to the bottom safe edge. Negative safe values count as zero.
        var visible = new MobileLayoutRect(
            Math.Max(0, safeLeft), 0,
            Math.Max(0, window.Width - Math.Max(0, safeLeft) - Math.Max(0, safeRight)),
            Math.Max(0, window.Height - Math.Max(0, safeBottom)));
        var first = clipped[0];
        // Docked needs all of the following: no floating report, exactly one rectangle, and that
        // rectangle spanning the visible width and reaching its bottom within 2 units. Example:
        // window 400×800, safeBottom 34 and keyboard (0,500,400,300) give bottom 800 ≥ 766 − 2, so
        // it is Docked. Any other case is Local.
        var attached = !reportedFloating && clipped.Length == 1 &&
            first.X <= visible.X + 2 && first.Right >= visible.Right - 2 &&
            first.Bottom >= visible.Bottom - 2;
        return new MobileKeyboardState(attached ? MobileKeyboardClassification.Docked : MobileKeyboardClassification.Local, clipped);
    }
}
