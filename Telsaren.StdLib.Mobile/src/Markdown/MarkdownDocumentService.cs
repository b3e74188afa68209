using System.Globalization;
using System.Net;
using Markdig;
using Markdig.Syntax;

namespace Telsaren.MarkdownCore;

/// <summary>
/// The look of rendered Markdown: font sizes in points and colours as #RRGGBB, shared by the
/// native viewer and the HTML document.
/// </summary>
public sealed record MarkdownStyle(
    double BaseFontSize,
    double CodeFontSize,
    string Foreground,
    string Link,
    string CodeBackground,
    string Rule,
    string Background);

public static class MarkdownViewerDefaults
{
    public static MarkdownStyle LightDefaults { get; } =
        new(17, 15, "#000000", "#007AFF", "#F2F2F7", "#C6C6C8", "#FFFFFF");

    public static MarkdownStyle DarkDefaults { get; } =
        new(17, 15, "#FFFFFF", "#0A84FF", "#1C1C1E", "#38383A", "#000000");
}

/// <summary>
/// Parses and converts Markdown (CommonMark with the usual extensions: tables, task lists,
/// autolinks, strikethrough). Unless allowHtml is set, raw HTML in the text is shown as text.
/// </summary>
public static class MarkdownDocumentService
{
    private static readonly MarkdownPipeline HtmlPipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().Build();
    private static readonly MarkdownPipeline SafePipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().DisableHtml().Build();

    private static MarkdownPipeline Pipeline(bool allowHtml) => allowHtml ? HtmlPipeline : SafePipeline;

    public static MarkdownDocument Parse(string markdown) => Markdown.Parse(markdown ?? "", SafePipeline);

    public static string ToPlainText(string markdown, bool allowHtml) =>
        Markdown.ToPlainText(markdown ?? "", Pipeline(allowHtml)).TrimEnd('\n');

    public static string ToHtml(string markdown, bool allowHtml) => Markdown.ToHtml(markdown ?? "", Pipeline(allowHtml));

    /// <summary>A whole HTML page: the converted body with a style sheet built from the style.</summary>
    public static string ToHtmlDocument(string markdown, bool allowHtml, MarkdownStyle style)
    {
        string Size(double points) => points.ToString("0.##", CultureInfo.InvariantCulture) + "px";
        return "<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"utf-8\">\n" +
               "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">\n<style>\n" +
               $"body {{ font-family: -apple-system, system-ui, sans-serif; font-size: {Size(style.BaseFontSize)}; color: {WebUtility.HtmlEncode(style.Foreground)}; background: {WebUtility.HtmlEncode(style.Background)}; }}\n" +
               $"a {{ color: {WebUtility.HtmlEncode(style.Link)}; }}\n" +
               $"code, pre {{ font-family: ui-monospace, Menlo, monospace; font-size: {Size(style.CodeFontSize)}; background: {WebUtility.HtmlEncode(style.CodeBackground)}; }}\n" +
               $"hr {{ border: 0; border-top: 1px solid {WebUtility.HtmlEncode(style.Rule)}; }}\n" +
               "</style>\n</head>\n<body>\n" + ToHtml(markdown, allowHtml) + "</body>\n</html>\n";
    }
}
