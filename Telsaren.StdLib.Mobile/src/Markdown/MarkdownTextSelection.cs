using Avalonia;
using Avalonia.Controls;
using Avalonia.VisualTree;

namespace Telsaren.Runtime.UI;

/// <summary>
/// A text selection across the text blocks of a rendered Markdown document. A position is a
/// character offset in one block; blocks are ordered as the document shows them.
/// </summary>
public static class MarkdownTextSelection
{
    public readonly record struct Position(SelectableTextBlock Block, int Offset);
    public readonly record struct Range(Position Start, Position End);

    /// <summary>
    /// The position under point (in document coordinates). With nearest set, a point beside or
    /// between blocks resolves to the closest block, clamped to its text.
    /// </summary>
    public static bool TryResolve(StackPanel document, Point point, out Position position, bool nearest = false)
    {
        position = default;
        SelectableTextBlock? best = null;
        var bestDistance = double.MaxValue;
        var local = default(Point);
        foreach (var block in Blocks(document))
        {
            if (block.TranslatePoint(default, document) is not { } origin) continue;
            var bounds = new Rect(origin, block.Bounds.Size);
            var distance = bounds.Contains(point) ? 0
                : nearest ? Math.Max(0, Math.Max(bounds.Top - point.Y, point.Y - bounds.Bottom)) : double.MaxValue;
            if (distance < bestDistance) { best = block; bestDistance = distance; local = point - origin; }
            if (distance == 0) break;
        }
        if (best is null) return false;
        var clamped = new Point(Math.Clamp(local.X, 0, best.Bounds.Width), Math.Clamp(local.Y, 0, Math.Max(0, best.Bounds.Height - 1)));
        var offset = best.TextLayout.HitTestPoint(clamped).TextPosition;
        position = new Position(best, Math.Clamp(offset, 0, Length(best)));
        return true;
    }

    /// <summary>Negative when a comes before b, zero when they are the same place.</summary>
    public static int Compare(StackPanel document, Position a, Position b)
    {
        if (ReferenceEquals(a.Block, b.Block)) return a.Offset.CompareTo(b.Offset);
        foreach (var block in Blocks(document))
        {
            if (ReferenceEquals(block, a.Block)) return -1;
            if (ReferenceEquals(block, b.Block)) return 1;
        }
        return 0;
    }

    /// <summary>The word (letters, digits and underscores) around the position; empty between words.</summary>
    public static Range WordAt(Position position)
    {
        var text = Text(position.Block);
        static bool Word(char c) => char.IsLetterOrDigit(c) || c == '_';
        int start = Math.Clamp(position.Offset, 0, text.Length), end = start;
        while (start > 0 && Word(text[start - 1])) start--;
        while (end < text.Length && Word(text[end])) end++;
        return new Range(position with { Offset = start }, position with { Offset = end });
    }

    public static Range? WholeDocument(StackPanel document)
    {
        var blocks = Blocks(document).ToList();
        return blocks.Count == 0 ? null : new Range(new Position(blocks[0], 0), new Position(blocks[^1], Length(blocks[^1])));
    }

    public static void Apply(StackPanel document, Position start, Position end)
    {
        if (Compare(document, start, end) > 0) (start, end) = (end, start);
        var inside = false;
        foreach (var block in Blocks(document))
        {
            var first = ReferenceEquals(block, start.Block);
            var last = ReferenceEquals(block, end.Block);
            if (first) inside = true;
            if (inside) Select(block, first ? start.Offset : 0, last ? end.Offset : Length(block));
            else Select(block, 0, 0);
            if (last) inside = false;
        }
    }

    public static void Clear(StackPanel document)
    {
        foreach (var block in Blocks(document)) Select(block, 0, 0);
    }

    /// <summary>The selected text, one line per block.</summary>
    public static string GetText(StackPanel document) =>
        string.Join("\n", Blocks(document).Where(block => block.SelectionStart != block.SelectionEnd)
            .Select(block => Text(block)[Math.Min(block.SelectionStart, block.SelectionEnd)..Math.Max(block.SelectionStart, block.SelectionEnd)]));

    private static IEnumerable<SelectableTextBlock> Blocks(StackPanel document) =>
        document.GetVisualDescendants().OfType<SelectableTextBlock>().Where(block => block.IsEffectivelyVisible);

    private static void Select(SelectableTextBlock block, int start, int end)
    {
        block.SelectionStart = start;
        block.SelectionEnd = end;
    }

    private static string Text(SelectableTextBlock block) =>
        block.Inlines is { Count: > 0 } inlines ? string.Concat(inlines.OfType<Avalonia.Controls.Documents.Run>().Select(run => run.Text)) : block.Text ?? "";

    private static int Length(SelectableTextBlock block) => Text(block).Length;
}
