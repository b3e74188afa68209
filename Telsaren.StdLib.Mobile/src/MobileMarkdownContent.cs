/*
 * Immutable record bundling markdown text with display and scrolling options; every parameter has
 * a default, and equality compares all fields.
 */
namespace Telsaren.StdLib.Mobile;

internal sealed record MobileMarkdownContent(
    string Text = "",
    double PreferredHeight = 200,
    bool OpenLinksInBrowser = true,
    bool PreserveScrollPosition = true,
    int MaximumImageDownloadSize = 0,
    bool FillRemainingHeight = false,
    long ScrollRevision = 0,
    bool ScrollToEnd = false);
