/*
 * Turns a parsed Markdown document into Avalonia controls inside the container held by a per-view
 * state object. Render cancels the previous render's image loads, clears the container and walks
 * the blocks recursively through AddBlock. Text-bearing blocks go through AddParagraph, which
 * flattens the inline tree into runs with AddInlines while counting character offsets, so that
 * link ranges can be hit-tested when the pointer is released. Images collected during that walk
 * are added after their paragraph's text. They load either at once through the local callback or
 * in the background through the remote loader, with the result posted back to the UI thread and
 * tied to the render's cancellation token.
 */
using System.Net.Http;
using System.Text;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Documents;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using Markdig.Extensions.Tables;
using Markdig.Extensions.TaskLists;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;
using Telsaren.MarkdownCore;

namespace Telsaren.Runtime.UI;

/// <summary>
/// What one Markdown view renders into (its container) and with what: the style, the link and
/// image callbacks, and the download limit for remote images (0: none are downloaded).
/// </summary>
public sealed class MarkdownRenderState(StackPanel container)
{
    public StackPanel Container { get; } = container;
    public MarkdownStyle Style { get; set; } = MarkdownViewerDefaults.LightDefaults;
    public Action<string>? ActivateLink { get; set; }
    public Func<string, Bitmap?>? LoadLocalImage { get; set; }
    /// <summary>
    /// Receives the URI, the size limit and the current render's token; a null result means the
    /// image is left empty.
    /// </summary>
    public Func<Uri, int, CancellationToken, Task<byte[]?>>? RemoteImageLoader { get; set; }
    /// <summary>
    /// AddImage skips every remote image when this is zero or less; otherwise it is passed to the
    /// loader as the byte limit.
    /// </summary>
    public int MaximumImageDownloadSize { get; set; }
    /// <summary>Cancels the image loads of the latest render; each render starts a new one.</summary>
    public CancellationTokenSource ImageLoadCancellation { get; internal set; } = new();
}

/// <summary>
/// Renders a parsed Markdown document into Avalonia controls: every run of text is a
/// SelectableTextBlock (so MarkdownTextSelection can select across them), links are underlined
/// runs that activate on a press, images are Image controls.
/// </summary>
public static class MarkdigAvaloniaRenderer
{
    /// <summary>
    /// A single client is shared by every download from every view.
    /// </summary>
    private static readonly HttpClient Http = new();

    public static void Render(MarkdownRenderState state, MarkdownDocument document)
    {
        // Cancelling first makes downloads still pending from the previous render drop their
        // result instead of setting an image that is no longer shown.
        state.ImageLoadCancellation.Cancel();
        state.ImageLoadCancellation = new CancellationTokenSource();
        state.Container.Children.Clear();
        // Block spacing follows the base font; for example, a base size of 16 gives a spacing of
        // 9.6.
        state.Container.Spacing = state.Style.BaseFontSize * 0.6;
        foreach (var block in document) AddBlock(state, state.Container.Children, block, 0);
    }

    /// <summary>Downloads an image, or gives null when it is larger than maximumSize bytes.</summary>
    public static async Task<byte[]?> DownloadRemoteImageAsync(Uri uri, int maximumSize, CancellationToken token)
    {
        // Zero or less disables downloads, so null is returned before any request is sent.
        if (maximumSize <= 0) return null;
        // Reading only the headers first lets the declared length be checked before any body bytes
        // are read.
        using var response = await Http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false);
        // When the server sends no Content-Length the comparison is false, and only the running
        // total in the loop below enforces the limit.
        if (!response.IsSuccessStatusCode || response.Content.Headers.ContentLength > maximumSize) return null;
        await using var stream = await response.Content.ReadAsStreamAsync(token).ConfigureAwait(false);
        var buffer = new MemoryStream();
        var chunk = new byte[16384];
        int read;
        while ((read = await stream.ReadAsync(chunk, token).ConfigureAwait(false)) > 0)
        {
            // The total is checked before each write; with a limit of 20000, a first chunk of
            // 16384 passes, but a second one would reach 32768 and stops the download with null.
            if (buffer.Length + read > maximumSize) return null;
            buffer.Write(chunk, 0, read);
        }
        return buffer.ToArray();
    }

    private static void AddBlock(MarkdownRenderState state, Controls target, Block block, int depth)
    {
        var style = state.Style;
        switch (block)
        {
            case HeadingBlock heading:
                // Scales the base size by level; for example, base 16 at level 2 gives 21.6, and
                // levels 4 and up all use 1.05.
                var size = style.BaseFontSize * heading.Level switch { 1 => 1.6, 2 => 1.35, 3 => 1.2, _ => 1.05 };
                AddParagraph(state, target, heading.Inline, size, FontWeight.Bold);
                break;
            case ParagraphBlock paragraph:
                AddParagraph(state, target, paragraph.Inline, style.BaseFontSize, FontWeight.Normal);
                break;
            case ListBlock list:
                // A missing or unparsable start number (as in unordered lists) falls back to 1;
                // each item then takes the next number, followed by the list's delimiter, such as
                // "3.".
                var number = int.TryParse(list.OrderedStart, out var start) ? start : 1;
                foreach (var item in list.OfType<ListItemBlock>())
                {
                    var marker = list.IsOrdered ? $"{number++}{list.OrderedDelimiter}" : "•";
                    // Only top-level lists get a small left margin; nested lists are already
                    // indented by their parent's bullet column.
                    var row = new DockPanel { Margin = new Thickness(depth == 0 ? 4 : 0, 0, 0, 0) };
                    // The minimum width keeps the item bodies aligned when markers differ in
                    // width, such as "9." and "10.".
                    var bullet = new TextBlock { Text = marker, FontSize = style.BaseFontSize, Foreground = Brush(style.Foreground), MinWidth = style.BaseFontSize * 1.4 };
                    DockPanel.SetDock(bullet, Dock.Left);
                    row.Children.Add(bullet);
                    var body = new StackPanel { Spacing = style.BaseFontSize * 0.3 };
                    foreach (var child in item) AddBlock(state, body.Children, child, depth + 1);
                    row.Children.Add(body);
                    target.Add(row);
                }
                break;
            case QuoteBlock quote:
                var quoted = new StackPanel { Spacing = style.BaseFontSize * 0.4 };
                foreach (var child in quote) AddBlock(state, quoted.Children, child, depth + 1);
                target.Add(new Border { BorderBrush = Brush(style.Rule), BorderThickness = new Thickness(3, 0, 0, 0), Padding = new Thickness(10, 0, 0, 0), Child = quoted });
                break;
            case CodeBlock code:
                var text = new StringBuilder();
                // The line group's backing array can be longer than its count, so only the first
                // Count entries are real lines; the final newline is trimmed below.
                foreach (var line in code.Lines.Lines.Take(code.Lines.Count)) text.Append(line.ToString()).Append('\n');
                var codeText = NewText(state, style.CodeFontSize);
                codeText.FontFamily = new FontFamily("monospace");
                codeText.Text = text.ToString().TrimEnd('\n');
                codeText.TextWrapping = TextWrapping.Wrap;
                target.Add(new Border { Background = Brush(style.CodeBackground), CornerRadius = new CornerRadius(6), Padding = new Thickness(10, 8), Child = codeText });
                break;
            case ThematicBreakBlock:
                target.Add(new Border { Height = 1, Background = Brush(style.Rule), Margin = new Thickness(0, 4) });
                break;
            case Table table:
                foreach (var tableRow in table.OfType<TableRow>())
                {
                    // Each row gets its own one-row grid with equal-width cells; Math.Max keeps an
                    // empty row at one column.
                    var cells = new UniformGrid { Rows = 1, Columns = Math.Max(1, tableRow.Count) };
                    foreach (var cell in tableRow.OfType<TableCell>())
                    {
                        var cellPanel = new StackPanel();
                        foreach (var child in cell) AddBlock(state, cellPanel.Children, child, depth + 1);
                        cells.Children.Add(cellPanel);
                    }
                    // Header rows are wrapped in a bottom rule to set them apart from the body
                    // rows.
                    target.Add(tableRow.IsHeader ? new Border { BorderBrush = Brush(style.Rule), BorderThickness = new Thickness(0, 0, 0, 1), Child = cells } : cells);
                }
                break;
            // This fallback must stay after the list, quote and table cases, because those are
            // container blocks too; its children go into the same target at the same depth, and
            // block types that match no case render nothing.
            case ContainerBlock container:
                foreach (var child in container) AddBlock(state, target, child, depth);
                break;
        }
    }

    private static void AddParagraph(MarkdownRenderState state, Controls target, ContainerInline? inline, double size, FontWeight weight)
    {
        var block = NewText(state, size);
        block.FontWeight = weight;
        // Each entry holds a start offset, an exclusive end offset and a URL, counted in
        // characters of this block's text.
        var links = new List<(int, int, string)>();
        var images = new List<LinkInline>();
        var offset = 0;
        if (inline != null) AddInlines(state, block.Inlines!, inline, links, images, ref offset, FontWeight.Normal, FontStyle.Normal, false);
        // A paragraph that produces no text, such as one holding only an image, adds no empty text
        // block, but its images are still added below.
        if (offset > 0) target.Add(block);
        if (links.Count > 0)
        {
            block.Cursor = new Cursor(StandardCursorType.Arrow);
            block.PointerReleased += (_, e) =>
            {
                // Ignoring other buttons and active selections means dragging to select text over
                // a link does not also open it.
                if (e.InitialPressMouseButton != MouseButton.Left || block.SelectionStart != block.SelectionEnd) return;
                // The hit position is a character index into the same text the offsets were
                // counted in, so it can be matched against each link's range directly.
                var hit = block.TextLayout.HitTestPoint(e.GetPosition(block)).TextPosition;
                foreach (var (start, end, url) in links)
                    if (hit >= start && hit < end) { state.ActivateLink?.Invoke(url); e.Handled = true; return; }
            };
        }
        // Images are placed after the paragraph's text; the first child of the image inline
        // supplies the accessible name.
        foreach (var image in images) AddImage(state, target, image.Url ?? "", image.FirstChild?.ToString() ?? "");
    }

    private static void AddInlines(MarkdownRenderState state, InlineCollection target, ContainerInline container,
        List<(int, int, string)> links, List<LinkInline> images, ref int offset, FontWeight weight, FontStyle slant, bool strike)
    {
        var style = state.Style;
        foreach (var inline in container)
        {
            switch (inline)
            {
                case LiteralInline literal:
                    // Bold, italic and strikethrough are passed down as parameters and set on each
                    // run, instead of nesting spans.
                    Add(new Run(literal.Content.ToString()) { FontWeight = weight, FontStyle = slant, TextDecorations = strike ? TextDecorations.Strikethrough : null }, ref offset);
                    break;
                case CodeInline code:
                    Add(new Run(code.Content) { FontFamily = new FontFamily("monospace"), FontSize = style.CodeFontSize, Background = Brush(style.CodeBackground) }, ref offset);
                    break;
                case LineBreakInline lineBreak:
                    // A soft break becomes a space and a hard break a newline; both count as one
                    // character toward the offset.
                    Add(new Run(lineBreak.IsHard ? "\n" : " "), ref offset);
                    break;
                case TaskList task:
                    Add(new Run(task.Checked ? "☑ " : "☐ "), ref offset);
                    break;
                // This case must come before the general link case; images are collected, not
                // inlined, so they add nothing to the offset.
                case LinkInline { IsImage: true } image:
                    images.Add(image);
                    break;
                case LinkInline link:
                    var start = offset;
                    // Link text is rendered into a scratch collection first, so its runs can be
                    // recoloured and underlined before they move to the real target.
                    var linkRuns = new InlineCollection();
                    AddInlines(state, linkRuns, link, links, images, ref offset, weight, slant, strike);
                    foreach (var run in linkRuns.ToArray())
                    {
                        // Each run is removed from the scratch collection before being added to
                        // the target, since an inline can belong to only one collection at a time.
                        linkRuns.Remove(run);
                        run.Foreground = Brush(style.Link);
                        run.TextDecorations = TextDecorations.Underline;
                        target.Add(run);
                    }
                    // The recursive call has already advanced offset past the link text, so the
                    // range runs from start to offset; a link with an empty URL is styled but not
                    // clickable.
                    if (link.Url is { Length: > 0 } url) links.Add((start, offset, url));
                    break;
                case AutolinkInline autolink:
                    // The range length comes from the displayed URL; e-mail autolinks get a
                    // mailto: prefix only in the activated URL, not in the text.
                    links.Add((offset, offset + autolink.Url.Length, autolink.IsEmail ? "mailto:" + autolink.Url : autolink.Url));
                    Add(new Run(autolink.Url) { Foreground = Brush(style.Link), TextDecorations = TextDecorations.Underline }, ref offset);
                    break;
                case EmphasisInline emphasis:
                    // Two or more '*' or '_' delimiters mean bold, '~' means strikethrough and
                    // anything else means italic; for example, "**a**" is bold, "*a*" italic and
                    // "~~a~~" struck through with the current slant kept.
                    var strong = emphasis.DelimiterCount >= 2 && emphasis.DelimiterChar is '*' or '_';
                    var struck = emphasis.DelimiterChar == '~';
                    AddInlines(state, target, emphasis, links, images, ref offset,
                        strong ? FontWeight.Bold : weight, !strong && !struck ? FontStyle.Italic : slant, strike || struck);
                    break;
                case HtmlEntityInline entity:
                    Add(new Run(entity.Transcoded.ToString()), ref offset);
                    break;
                // This case must stay after the link and emphasis cases, which also derive from
                // ContainerInline; other containers just pass their formatting through.
                case ContainerInline nested:
                    AddInlines(state, target, nested, links, images, ref offset, weight, slant, strike);
                    break;
            }
        }

        // The offset counts each run's text length, so it must match the character positions the
        // text layout uses for hit-testing.
        void Add(Run run, ref int position)
        {
            target.Add(run);
            position += run.Text?.Length ?? 0;
        }
    }

    private static void AddImage(MarkdownRenderState state, Controls target, string url, string description)
    {
        // DownOnly lets large images shrink to fit the width but never enlarges small ones.
        var image = new Image { Stretch = Stretch.Uniform, StretchDirection = StretchDirection.DownOnly, HorizontalAlignment = HorizontalAlignment.Left };
        Avalonia.Automation.AutomationProperties.SetName(image, description);
        // A non-null local bitmap is shown at once, and no download is attempted.
        if (state.LoadLocalImage?.Invoke(url) is { } local)
        {
            image.Source = local;
            target.Add(image);
            return;
        }
        // Without downloads enabled, a loader or an absolute URL, no image control is added at
        // all.
        if (state.MaximumImageDownloadSize <= 0 || state.RemoteImageLoader is not { } loader
            || !Uri.TryCreate(url, UriKind.Absolute, out var uri)) return;
        // The empty image is added now so that it keeps its place in the layout order while the
        // download runs.
        target.Add(image);
        var token = state.ImageLoadCancellation.Token;
        // The token and limit are captured now, so later changes to the state do not affect this
        // download.
        var limit = state.MaximumImageDownloadSize;
        _ = Task.Run(async () =>
        {
            try
            {
                // A null result or a newer render ends the task without touching the image.
                if (await loader(uri, limit, token).ConfigureAwait(false) is not { } bytes || token.IsCancellationRequested) return;
                var bitmap = new Bitmap(new MemoryStream(bytes));
                // The bitmap is decoded off the UI thread; if a new render started before the post
                // runs, the bitmap is disposed instead of shown.
                Dispatcher.UIThread.Post(() => { if (!token.IsCancellationRequested) image.Source = bitmap; else bitmap.Dispose(); });
            }
            catch (Exception) { }
        }, token);
    }

    /// <summary>
    /// Every text block uses the link colour at 30% opacity as its selection highlight.
    /// </summary>
    private static SelectableTextBlock NewText(MarkdownRenderState state, double size) => new()
    {
        FontSize = size,
        Foreground = Brush(state.Style.Foreground),
        TextWrapping = TextWrapping.Wrap,
        SelectionBrush = new SolidColorBrush(Color.Parse(state.Style.Link), 0.3)
    };

    /// <summary>
    /// A new brush is parsed from the colour string on each call; an unparsable colour string makes
    /// Color.Parse throw.
    /// </summary>
    private static IBrush Brush(string colour) => new SolidColorBrush(Color.Parse(colour));
}
