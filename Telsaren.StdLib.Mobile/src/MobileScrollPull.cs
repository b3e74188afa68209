namespace Telsaren.StdLib.Mobile;

/// <summary>
/// The touch pull behind one scroll step: Offset is the scroll movement since the press, Dominant
/// is true when it exceeds the horizontal finger travel, First marks the contact's first scroll
/// step and Released its release. Pull-to-refresh reads it.
/// </summary>
public sealed record MobileScrollPull(double Offset, bool Dominant, bool First, bool Released, MobileBindingToken Binding);

/// <summary>A link pressed in a MarkdownViewer of a page.</summary>
public sealed record MobileMarkdownLinkPress(Guid PageId, Guid ControlId, string Url);
