/*
 * Immutable view of a mobile page's header and toolbar, with derived flags that decide which bars
 * are shown.
 */
using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

public sealed record MobilePageSnapshot(Guid InstanceId, Guid? SourceId, string Header, long Generation)
{
    public IReadOnlyList<MobileToolbarAction> ToolbarActions { get; init; } = [];
    public MobilePageTitleStyle TitleStyle { get; init; }
    public bool PullToRefreshEnabled { get; init; }
    public MobileToolbarPlacement ToolbarPlacement { get; init; }
    public IReadOnlyList<string> DisabledToolbarActions { get; init; } = [];

    public bool HasBottomToolbar =>
        ToolbarActions.Count > 0 && ToolbarPlacement == MobileToolbarPlacement.Bottom;
    public bool HasLargeTitle => Header.Length > 0 && TitleStyle == MobilePageTitleStyle.Large;
    /// <summary>
    /// &amp;&amp; binds before ||. For example, actions placed at the bottom with an empty header
    /// and no large title give false.
    /// </summary>
    public bool ShowsNavigationBar => HasLargeTitle ||
        ToolbarActions.Count > 0 && (!this.HasBottomToolbar || Header.Length > 0);
}
