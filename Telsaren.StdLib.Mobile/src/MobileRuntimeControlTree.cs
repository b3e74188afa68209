/*
 * Declares immutable value-equality records that name a page and control, and for trees a node, to
 * carry expansion, press, activation and focus events plus a control view's binding data.
 */
using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

public sealed record MobileControlTreeExpansionChange(
    Guid PageId,
    Guid ControlId,
    Guid NodeId,
    bool IsExpanded);

public sealed record MobileControlTreeNodePressed(
    Guid PageId,
    Guid ControlId,
    Guid NodeId);

/// <summary>
/// Callers that omit them get ImageMaximumHeight 240 and both flags false.
/// </summary>
public sealed record MobileControlViewBinding(
    Guid ControlId,
    Guid LayoutId,
    string TypeName,
    MobileControlVisualState State,
    double ImageMaximumHeight = 240,
    bool DesignerPlaceholder = false,
    bool AuthoringSurface = false)
{
    /// <summary>The app's resources a MarkdownViewer loads its relative images from.</summary>
    public IReadOnlyList<Telsaren.Mobile.Layout.MobileResource> MarkdownResources { get; init; } = [];
}

/// <summary>
/// X and Y default to 0 when no position is supplied.
/// </summary>
public sealed record MobileControlActivation(
    Guid PageId,
    Guid ControlId,
    MobileInputSourceKind Source,
    MobileInputKind InputKind,
    double X = 0,
    double Y = 0);

public sealed record MobileControlFocusChange(
    Guid PageId,
    Guid ControlId,
    bool Focused,
    string? Text = null);
