/*
 * Resolves three nested content rectangles for a mobile viewport, collecting notices along the
 * way: the safe area inside the insets, the largest usable area clear of system exclusions, and
 * the padded area inside it. Leading and trailing insets and padding map to left and right by
 * layout direction. A docked keyboard shortens the safe area, while a local keyboard's clipped
 * rectangles are returned on their own. Once a stage comes out empty, the later rectangles are
 * returned empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telsaren.Compiler;

namespace Telsaren.Mobile.Layout;

public sealed record MobileImageReference(
    string LogicalPath,
    IReadOnlyList<MobileImageVariantReference> Variants);

public sealed record MobileImageVariantReference(string ResourcePath, double Scale);
public sealed record MobileResource(string RelativePath, byte[] Data);

public sealed record MobileContentGeometry(
    MobileLayoutRect Safe,
    MobileLayoutRect Usable,
    MobileLayoutRect Padded,
    IReadOnlyList<MobileLayoutRect> LocalKeyboard,
    IReadOnlyList<MobileLayoutNotice> Diagnostics)
{
    /// <summary>
    /// Emptiness is judged on the padded rectangle alone, so a geometry whose usable area is all
    /// taken by padding still counts as empty.
    /// </summary>
    public bool IsEmpty => Padded.IsEmpty;

    public static MobileContentGeometry Resolve(
        MobileLayoutEnvironment environment,
        MobileLayoutSpacing spacing)
    {
        // Validation runs before any early return, so an invalid environment throws even when its
        // viewport is empty.
        environment.EnsureValid();
        var notes = new List<MobileLayoutNotice>();
        var empty = new MobileLayoutRect(0, 0, 0, 0);

        if (environment.Viewport.IsEmpty)
        {
            return new(empty, empty, empty, Array.Empty<MobileLayoutRect>(), notes);
        }

        // The viewport is rebased to the origin, and keyboard and exclusion rectangles are then
        // clipped within this same space.
        var viewport = new MobileLayoutRect(
            0,
            0,
            environment.Viewport.Width,
            environment.Viewport.Height);

        var safeInsets = environment.SafeInsets;
        var insetLeading = Math.Max(0, safeInsets.Leading);
        var insetTrailing = Math.Max(0, safeInsets.Trailing);
        // In right-to-left layout the leading inset lands on the right edge.
        var left = environment.Direction == MobileLayoutDirection.LeftToRight
            ? insetLeading
            : insetTrailing;
        var right = environment.Direction == MobileLayoutDirection.LeftToRight
            ? insetTrailing
            : insetLeading;

        // Negative insets count as zero and the size is floored at zero: a 390x844 viewport with
        // top 47 and bottom 34 gives a safe area of 390x763 at Y 47.
        var safe = new MobileLayoutRect(
            left,
            Math.Max(0, safeInsets.Top),
            Math.Max(0, viewport.Width - left - right),
            Math.Max(
                0,
                viewport.Height - Math.Max(0, safeInsets.Top) - Math.Max(0, safeInsets.Bottom)));

        if (safe.IsEmpty)
            return new(safe, empty, empty, Array.Empty<MobileLayoutRect>(), notes);

        // A closed keyboard adds nothing, and any keyboard piece outside the safe area is clipped
        // away.
        var active = environment.Keyboard.Classification == MobileKeyboardClassification.Closed
            ? Array.Empty<MobileLayoutRect>()
            : environment.Keyboard.Rectangles
                .Select(rect => Clip(rect, safe))
                .Where(rect => !rect.IsEmpty)
                .ToArray();

        if (environment.Keyboard.Classification == MobileKeyboardClassification.Docked && active.Length > 0)
        {
            // The safe area is cut at the topmost keyboard edge: safe Y 47 with a keyboard at Y
            // 500 leaves a height of 453.
            var occluded = active.Min(rect => rect.Y);
            safe = safe with { Height = Math.Max(0, occluded - safe.Y) };
        }

        // Only a local keyboard is reported, because a docked one has already been taken out by
        // shrinking the safe area.
        var local = environment.Keyboard.Classification == MobileKeyboardClassification.Local
            ? active
            : Array.Empty<MobileLayoutRect>();

        if (safe.IsEmpty)
            return new(safe, empty, empty, local, notes);

        var exclusions = environment.SystemExclusions
            .Select(rect => Clip(rect, safe))
            .Where(rect => !rect.IsEmpty)
            .ToArray();

        var usable = LargestUnobstructed(safe, exclusions, environment.Direction);
        // This notice compares areas: the usable area against the full safe area.
        if (usable != safe)
        {
            notes.Add(new(
                "mob.layout.system-constrained",
                Measured: usable.Width * usable.Height,
                Required: safe.Width * safe.Height));
        }

        if (usable.IsEmpty)
            return new(safe, usable, empty, local, notes);

        var paddingLeading = environment.Direction == MobileLayoutDirection.LeftToRight
            ? spacing.PaddingLeading
            : spacing.PaddingTrailing;
        var paddingTrailing = environment.Direction == MobileLayoutDirection.LeftToRight
            ? spacing.PaddingTrailing
            : spacing.PaddingLeading;
        var paddingTop = spacing.PaddingTop;
        var paddingBottom = spacing.PaddingBottom;

        var minimumAxis = environment.Interaction.MinimumTouchTarget;
        // Usable width must reach the minimum touch target, but height only has to be positive.
        if (usable.Width < minimumAxis || usable.Height <= 0)
        {
            notes.Add(new("mob.layout.viewport-too-small", Measured: usable.Width, Required: minimumAxis));
            return new(safe, usable, empty, local, notes);
        }

        // Padding shrinks so that at least a touch target's length is left on each axis; if the
        // height is already below that, the space left for padding is 0 and the vertical padding
        // falls to zero.
        Compress(ref paddingLeading, ref paddingTrailing, Math.Max(0, usable.Width - minimumAxis), notes);
        Compress(ref paddingTop, ref paddingBottom, Math.Max(0, usable.Height - minimumAxis), notes);

        var padded = new MobileLayoutRect(
            usable.X + paddingLeading,
            usable.Y + paddingTop,
            usable.Width - paddingLeading - paddingTrailing,
            usable.Height - paddingTop - paddingBottom);

        return new(safe, usable, padded, local, notes);
    }

    private static void Compress(
        ref double first,
        ref double second,
        double available,
        List<MobileLayoutNotice> notes)
    {
        // Padding is scaled in proportion: 16 and 16 with 20 available become 10 and 10, so the
        // pair always sums to what is available.
        var total = first + second;
        if (total <= available) return;

        first = total == 0 ? 0 : first * available / total;
        second = available - first;

        // Only one padding-constrained notice is kept, even when both axes compress; its numbers
        // come from the horizontal axis.
        if (!notes.Any(note => note.Code == "mob.layout.padding-constrained"))
        {
            notes.Add(new("mob.layout.padding-constrained", Measured: total, Required: available));
        }
    }

    /// <summary>
    /// Returns the intersection; when the rectangles don't overlap, the clipped origin is kept with
    /// zero width or height.
    /// </summary>
    public static MobileLayoutRect Clip(MobileLayoutRect rect, MobileLayoutRect bounds)
    {
        if (rect.IsEmpty || bounds.IsEmpty) return new(0, 0, 0, 0);
        var left = Math.Max(rect.X, bounds.X);
        var top = Math.Max(rect.Y, bounds.Y);
        return new(left, top,
            Math.Max(0, Math.Min(rect.Right, bounds.Right) - left),
            Math.Max(0, Math.Min(rect.Bottom, bounds.Bottom) - top));
    }

    /// <summary>
    /// Finds the largest empty rectangle by brute force: each pair of edges taken from the safe
    /// area and the exclusions is tried as a candidate, so cost grows with the fourth power of the
    /// edge count times the number of exclusions.
    /// </summary>
    private static MobileLayoutRect LargestUnobstructed(
        MobileLayoutRect safe,
        IReadOnlyList<MobileLayoutRect> exclusions,
        MobileLayoutDirection direction)
    {
        if (exclusions.Count == 0) return safe;

        var xs = new[] { safe.X, safe.Right }.Concat(exclusions.SelectMany(rect => new[] { rect.X, rect.Right })).Distinct().Order().ToArray();
        var ys = new[] { safe.Y, safe.Bottom }.Concat(exclusions.SelectMany(rect => new[] { rect.Y, rect.Bottom })).Distinct().Order().ToArray();
        var best = new MobileLayoutRect(0, 0, 0, 0);

        for (var i = 0; i < xs.Length - 1; i++)
        {
            for (var j = i + 1; j < xs.Length; j++)
            {
                for (var k = 0; k < ys.Length - 1; k++)
                {
                    for (var l = k + 1; l < ys.Length; l++)
                    {
                        var candidate = new MobileLayoutRect(xs[i], ys[k], xs[j] - xs[i], ys[l] - ys[k]);
                        // A candidate is dropped if its clip against any exclusion is non-empty;
                        // sharing only an edge yields a zero-size clip.
                        if (exclusions.Any(exclusion => !Clip(candidate, exclusion).IsEmpty)) continue;

                        var area = candidate.Width * candidate.Height;
                        var bestArea = best.Width * best.Height;
                        // Ties go to the wider candidate, then the higher one, then the one nearer
                        // the leading edge for the layout direction.
                        if (area > bestArea || area == bestArea && (candidate.Width > best.Width
                            || candidate.Width == best.Width && (candidate.Y < best.Y
                                || candidate.Y == best.Y && (direction == MobileLayoutDirection.LeftToRight
                                    ? candidate.X < best.X
                                    : candidate.X > best.X))))
                            best = candidate;
                    }
                }
            }
        }

        // If every candidate overlaps an exclusion, a zero-size rectangle at the origin is
        // returned.
        return best;
    }
}
