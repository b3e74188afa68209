using Avalonia;
using Avalonia.Layout;
using Cupertino.Controls;
using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Pull-to-refresh and Markdown links of a form: a touch pull down at the top of the content, held
/// past the threshold and released, asks for a refresh; while the page refreshes an activity
/// indicator shows above the content.
/// </summary>
public sealed partial class MobileFormContentHost
{
    /// <summary>How far (in points) a pull must travel before its release asks for a refresh.</summary>
    public const double RefreshPullThreshold = 64;
    private bool _pullToRefreshEnabled;
    private bool _refreshing;
    private CupertinoActivityIndicator? _refreshIndicator;

    /// <summary>A released pull asks for a refresh under the page's binding token.</summary>
    public event Func<MobileBindingToken, MobileEnqueueStatus>? RefreshRequested;
    public event Action<MobileMarkdownLinkPress>? MarkdownLinkPressed;

    /// <summary>The form lays out the same whether or not the top safe inset scrolls with the content.</summary>
    public MobileArrangementResult? ApplyEnvironment(MobileLayoutEnvironment environment, bool topFollowsScroll) =>
        ApplyEnvironment(environment);

    public void SetPullToRefreshEnabled(bool enabled)
    {
        _pullToRefreshEnabled = enabled;
        if (!enabled) SetRefreshing(false);
    }

    public void SetRefreshing(bool refreshing, bool animate = false)
    {
        _refreshing = refreshing;
        if (!refreshing && _refreshIndicator is null) return;
        _refreshIndicator ??= new CupertinoActivityIndicator
        {
            Width = 28,
            Height = 28,
            Margin = new Thickness(0, 8, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Top
        };
        if (!_rootGrid.Children.Contains(_refreshIndicator)) _rootGrid.Children.Add(_refreshIndicator);
        _refreshIndicator.IsAnimationEnabled = refreshing && animate;
        _refreshIndicator.IsVisible = refreshing;
    }

    private void ObservePull(MobileScrollPull pull, double scroll)
    {
        if (!_pullToRefreshEnabled || _refreshing || !pull.Released || !pull.Dominant
            || scroll > 0 || pull.Offset < RefreshPullThreshold) return;
        if (RefreshRequested?.Invoke(pull.Binding) is MobileEnqueueStatus.Accepted or MobileEnqueueStatus.Coalesced
            or MobileEnqueueStatus.AdmittedToFrontend)
            SetRefreshing(true, animate: true);
    }
}
