/*
 * Computes where foreground content may sit on a mobile screen, plus two control height
 * measurements. Resolve narrows the viewport by safe-area insets, shortens it above a docked
 * keyboard, keeps the largest region free of system exclusions, and then applies padding squeezed
 * so a minimum touch target still fits. Every early exit returns the stages already computed, with
 * empty rectangles for the later ones, and all notices gather in one shared list. Clip is the
 * intersection helper used at each stage. The height rules reject non-finite or negative inputs
 * with a format exception.
 */
using System.Runtime.CompilerServices;

namespace Telsaren.Mobile.Layout;

/// <summary>Resolved safe and foreground-content geometry.</summary>
public sealed record MobileContentGeometry(
    MobileLayoutRect Safe,
    MobileLayoutRect Usable,
    MobileLayoutRect Padded,
    IReadOnlyList<MobileLayoutRect> LocalKeyboard,
    IReadOnlyList<MobileLayoutNotice> Diagnostics)
{
    /// <summary>Whether the resulting content rectangle is empty.</summary>
    public bool IsEmpty => Padded.IsEmpty;

    /// <summary>Resolves safe geometry and deterministic spacing constraints.</summary>
    public static MobileContentGeometry Resolve(
        MobileLayoutEnvironment environment,
        MobileLayoutSpacing spacing)
    {
        environment.EnsureValid();
        var notes = new List<MobileLayoutNotice>();
        var empty = new MobileLayoutRect(0, 0, 0, 0);
        if (environment.Viewport.IsEmpty)
            return new(empty, empty, empty, Array.Empty<MobileLayoutRect>(), notes);

        // The viewport is rebuilt at the origin, so every later rectangle is in viewport-local
        // coordinates.
        var viewport = new MobileLayoutRect(0, 0, environment.Viewport.Width, environment.Viewport.Height);
        var insets = environment.SafeInsets;
        var leading = Math.Max(0, insets.Leading);
        var trailing = Math.Max(0, insets.Trailing);
        // Leading and trailing are mapped to physical sides, so right-to-left text puts the
        // leading inset on the right. For example, right-to-left with leading 20 and trailing 0
        // gives left 0 and right 20.
        var left = environment.Direction == MobileLayoutDirection.LeftToRight ? leading : trailing;
        var right = environment.Direction == MobileLayoutDirection.LeftToRight ? trailing : leading;
        // Sizes are clamped at zero, so insets larger than the viewport give an empty safe area
        // rather than a negative one.
        var safe = new MobileLayoutRect(left, Math.Max(0, insets.Top), Math.Max(0, viewport.Width - left - right),
            Math.Max(0, viewport.Height - Math.Max(0, insets.Top) - Math.Max(0, insets.Bottom)));
        if (safe.IsEmpty)
            return new(safe, empty, empty, Array.Empty<MobileLayoutRect>(), notes);

        // With no keyboard the rectangles are ignored. Otherwise each one is clipped to the safe
        // area, and pieces that fall outside it are dropped.
        var localKeyboard = environment.Keyboard.Classification == MobileKeyboardClassification.None
            ? Array.Empty<MobileLayoutRect>()
            : environment.Keyboard.Rectangles.Select(rect => Clip(rect, safe))
                .Where(rect => !rect.IsEmpty).ToArray();

        // A docked keyboard ends the safe area at its highest top edge. For example, safe Y 40 and
        // a keyboard top of 700 give a height of 660.
        if (environment.Keyboard.Classification == MobileKeyboardClassification.Docked && localKeyboard.Length > 0)
        {
            var top = localKeyboard.Min(rect => rect.Y);
            safe = safe with { Height = Math.Max(0, top - safe.Y) };
        }

        // Only local keyboard rectangles go back to the caller, because a docked keyboard is
        // already taken out of the safe height.
        var ownedKeyboard = environment.Keyboard.Classification == MobileKeyboardClassification.Local
            ? localKeyboard : Array.Empty<MobileLayoutRect>();
        if (safe.IsEmpty)
            return new(safe, empty, empty, ownedKeyboard, notes);

        var exclusions = environment.SystemExclusions.Select(rect => Clip(rect, safe))
            .Where(rect => !rect.IsEmpty).ToArray();
        var unobstructed = LargestUnobstructed(safe, exclusions, environment.Direction);
        // The notice carries the unobstructed area and the safe area, so the caller can see how
        // much space was lost.
        if (unobstructed != safe)
            notes.Add(new("mob.layout.system-constrained", null,
                unobstructed.Width * unobstructed.Height, safe.Width * safe.Height));
        if (unobstructed.IsEmpty)
            return new(safe, unobstructed, empty, ownedKeyboard, notes);

        var leftPadding = environment.Direction == MobileLayoutDirection.LeftToRight
            ? spacing.PaddingLeading : spacing.PaddingTrailing;
        var rightPadding = environment.Direction == MobileLayoutDirection.LeftToRight
            ? spacing.PaddingTrailing : spacing.PaddingLeading;
        var topPadding = spacing.PaddingTop;
        var bottomPadding = spacing.PaddingBottom;
        var minimum = environment.Interaction.MinimumTouchTarget;
        // Only the width is held to the touch minimum here; any positive height passes.
        if (unobstructed.Width < minimum || unobstructed.Height <= 0)
        {
            notes.Add(new("mob.layout.viewport-too-small", null, unobstructed.Width, minimum));
            return new(safe, unobstructed, empty, ownedKeyboard, notes);
        }

        // Each axis may spend on padding only the space beyond the minimum. For example, width
        // 100, minimum 44 and paddings 40 and 40 leave 56 available, so each padding becomes 28
        // and the padded width is exactly 44. If the height is under the minimum, vertical padding
        // drops to zero.
        Compress(ref leftPadding, ref rightPadding, Math.Max(0, unobstructed.Width - minimum), notes);
        Compress(ref topPadding, ref bottomPadding, Math.Max(0, unobstructed.Height - minimum), notes);
        var padded = new MobileLayoutRect(unobstructed.X + leftPadding, unobstructed.Y + topPadding,
            unobstructed.Width - leftPadding - rightPadding, unobstructed.Height - topPadding - bottomPadding);
        return new(safe, unobstructed, padded, ownedKeyboard, notes);
    }

    /// <summary>
    /// When the two paddings exceed the available space, they are scaled in proportion so that
    /// together they fill it exactly.
    /// </summary>
    static void Compress(ref double first, ref double second, double available, List<MobileLayoutNotice> notes)
    {
        var required = first + second;
        if (required <= available) return;
        first = required == 0 ? 0 : first * available / required;
        // The second padding takes the remainder, so the pair always sums to the available space.
        second = available - first;
        // A single padding notice is kept even when both axes shrink, and it holds the numbers of
        // the first axis that shrank.
        if (notes.All(note => note.Code != "mob.layout.padding-constrained"))
            notes.Add(new("mob.layout.padding-constrained", null, required, available));
    }

    /// <summary>Returns the intersection of two rectangles.</summary>
    /// <param name="rect">Rectangle to clip.</param>
    /// <param name="bounds">Clipping bounds.</param>
    public static MobileLayoutRect Clip(MobileLayoutRect rect, MobileLayoutRect bounds)
    {
        // Disjoint rectangles give zero width or height placed at the later corner, rather than a
        // negative size.
        if (rect.IsEmpty || bounds.IsEmpty) return new(0, 0, 0, 0);
        var left = Math.Max(rect.X, bounds.X);
        var top = Math.Max(rect.Y, bounds.Y);
        return new(left, top,
            Math.Max(0, Math.Min(rect.Right, bounds.Right) - left),
            Math.Max(0, Math.Min(rect.Bottom, bounds.Bottom) - top));
    }

    /// <summary>
    /// A brute-force search whose candidate edges are the edges of the safe area and of every
    /// exclusion. It tries each pair of x edges with each pair of y edges and keeps the best
    /// candidate that overlaps no exclusion.
    /// </summary>
    static MobileLayoutRect LargestUnobstructed(
        MobileLayoutRect safe,
        IReadOnlyList<MobileLayoutRect> exclusions,
        MobileLayoutDirection direction)
    {
        // With no exclusions the safe area comes back unchanged, so Resolve adds no
        // system-constrained notice.
        if (exclusions.Count == 0) return safe;
        var xs = new[] { safe.X, safe.Right }.Concat(exclusions.SelectMany(rect => new[] { rect.X, rect.Right }))
            .Distinct().Order().ToArray();
        var ys = new[] { safe.Y, safe.Bottom }.Concat(exclusions.SelectMany(rect => new[] { rect.Y, rect.Bottom }))
            .Distinct().Order().ToArray();
        // If every candidate touches an exclusion, the empty start value is what gets returned.
        var best = new MobileLayoutRect(0, 0, 0, 0);
        for (var left = 0; left < xs.Length - 1; left++)
            for (var right = left + 1; right < xs.Length; right++)
                for (var top = 0; top < ys.Length - 1; top++)
                    for (var bottom = top + 1; bottom < ys.Length; bottom++)
                    {
                        var candidate = new MobileLayoutRect(xs[left], ys[top],
                            xs[right] - xs[left], ys[bottom] - ys[top]);
                        if (exclusions.Any(exclusion => !Clip(candidate, exclusion).IsEmpty)) continue;
                        var area = candidate.Width * candidate.Height;
                        var bestArea = best.Width * best.Height;
                        // Ties are broken in order: larger area, then wider, then higher on
                        // screen, then closer to the leading side.
                        if (area > bestArea || (area == bestArea && (candidate.Width > best.Width ||
                            (candidate.Width == best.Width && (candidate.Y < best.Y || candidate.Y == best.Y &&
                                (direction == MobileLayoutDirection.LeftToRight
                                    ? candidate.X < best.X : candidate.X > best.X))))))
                            best = candidate;
                    }
        return best;
    }
}

/// <summary>Platform-neutral control measurements that depend on image aspect or label wrapping.</summary>
public static class MobileControlHeightRules
{
    /// <summary>Measures an image viewer with a 160-point unknown-aspect fallback.</summary>
    /// <param name="sourceAspect">Source width divided by height.</param>
    /// <param name="maximumHeight">Interactive height ceiling.</param>
    public static double ImageViewer(double assignedWidth, double? sourceAspect, double maximumHeight)
    {
        if (!double.IsFinite(assignedWidth) || assignedWidth < 0 || !double.IsFinite(maximumHeight) || maximumHeight < 0)
            throw Invalid();
        // The height follows the aspect ratio with a floor of 44. A missing, non-positive or
        // non-finite aspect falls back to 160. For example, width 320 with aspect 16/9 gives 180.
        var unbounded = sourceAspect is > 0 and var aspect && double.IsFinite(aspect)
            ? Math.Max(44, assignedWidth / aspect)
            : 160d;
        // The ceiling wins over the floor, so a maximum height of 30 returns 30 even for a very
        // wide image.
        return Math.Min(maximumHeight, unbounded);
    }

    /// <summary>Measures a toggle with wrapped label content.</summary>
    public static double ToggleSwitch(
        double assignedWidth,
        double captionWidth,
        double captionHeightBeside,
        double captionHeightAbove,
        double switchWidth,
        double switchHeight,
        double gap = 8)
    {
        double[] values = [assignedWidth, captionWidth, captionHeightBeside, captionHeightAbove, switchWidth, switchHeight, gap];
        if (values.Any(value => !double.IsFinite(value) || value < 0)) throw Invalid();
        // The caption sits beside the switch when both fit with the gap, and above it otherwise.
        // For example, width 300, caption 200, gap 8 and switch 51 need 259, so they fit side by
        // side.
        return captionWidth + gap + switchWidth <= assignedWidth
            ? Math.Max(captionHeightBeside, switchHeight)
            : captionHeightAbove + gap + switchHeight;
    }

    /// <summary>
    /// Both rules throw this same exception, which holds one notice.
    /// </summary>
    static MobileLayoutFormatException Invalid() => new([new(
        "mob.layout.invalid-measurement",
        "Control measurement must be finite and non-negative")]);
}
