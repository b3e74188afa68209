using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;

namespace Cupertino.Controls;

public enum CupertinoNavigationKind { Push, Pop, PopToRoot, BackButton }

public enum CupertinoBackDragStage { Began, Changed, Ended }

/// <summary>Raised before the stack changes; setting Cancel leaves the stack as it is.</summary>
public sealed class CupertinoNavigatingEventArgs(CupertinoNavigationKind kind) : EventArgs
{
    public CupertinoNavigationKind Kind { get; } = kind;
    public bool Cancel { get; set; }
}

/// <summary>One page above the root.</summary>
public sealed record CupertinoNavigationEntry(string Route, string Title, Control Content);

/// <summary>
/// A Cupertino navigation stack: the root content with its title, and the entries pushed above
/// it, under a navigation bar with a back button, the title (or a large title) and trailing
/// content. A drag from the left edge pulls the top entry back.
/// </summary>
public class CupertinoNavigationPage : TemplatedControl
{
    public static readonly StyledProperty<bool> IsLargeTitleEnabledProperty =
        AvaloniaProperty.Register<CupertinoNavigationPage, bool>(nameof(IsLargeTitleEnabled), true);

    private static readonly AttachedProperty<bool?> PageLargeTitleProperty =
        AvaloniaProperty.RegisterAttached<CupertinoNavigationPage, Control, bool?>("PageLargeTitle");

    private const double BarHeight = 54, LargeTitleHeight = 52, EdgeWidth = 20;
    private readonly List<CupertinoNavigationEntry> _stack = new();
    private readonly IPageTransition _slide = new PageSlide(TimeSpan.FromMilliseconds(300));
    private Control? _rootContent;
    private string _rootTitle = "";
    private object? _trailingContent;
    private TransitioningContentControl? _content;
    private Button? _back;
    private TextBlock? _title, _largeTitle;
    private ContentPresenter? _trailing;
    private double? _dragStart;
    private double _dragFraction;

    static CupertinoNavigationPage() => IsLargeTitleEnabledProperty.Changed.AddClassHandler<CupertinoNavigationPage>((page, _) => page.Show(false, false));

    public bool IsLargeTitleEnabled { get => GetValue(IsLargeTitleEnabledProperty); set => SetValue(IsLargeTitleEnabledProperty, value); }

    /// <summary>The entries above the root, bottom first.</summary>
    public IReadOnlyList<CupertinoNavigationEntry> Stack => _stack;
    public bool CanGoBack => _stack.Count > 0;
    public Control? RootContent { get => _rootContent; set { _rootContent = value; Show(false, false); } }
    public string RootTitle { get => _rootTitle; set { _rootTitle = value ?? ""; Show(false, false); } }
    public object? TrailingContent { get => _trailingContent; set { _trailingContent = value; Show(false, false); } }

    public event EventHandler<CupertinoNavigatingEventArgs>? Navigating;
    public event Action<CupertinoBackDragStage, double>? BackDragChanged;

    public bool TryPush(string route, string title, Control content, bool animate = true)
    {
        if (!Allowed(CupertinoNavigationKind.Push)) return false;
        _stack.Add(new CupertinoNavigationEntry(route, title ?? "", content));
        Show(animate, false);
        return true;
    }

    public bool TryPop() => Pop(CupertinoNavigationKind.Pop);

    public bool TryPopToRoot()
    {
        if (!CanGoBack || !Allowed(CupertinoNavigationKind.PopToRoot)) return false;
        _stack.Clear();
        Show(false, true);
        return true;
    }

    public void UpdateEntryTitle(string route, string title)
    {
        var index = _stack.FindIndex(entry => entry.Route == route);
        if (index < 0) return;
        _stack[index] = _stack[index] with { Title = title ?? "" };
        Show(false, false);
    }

    /// <summary>Whether this page shows a large title; pages not set follow <see cref="IsLargeTitleEnabled"/>.</summary>
    public void SetPageLargeTitle(Control page, bool enabled)
    {
        page.SetValue(PageLargeTitleProperty, enabled);
        Show(false, false);
    }

    private bool Pop(CupertinoNavigationKind kind)
    {
        if (!CanGoBack || !Allowed(kind)) return false;
        _stack.RemoveAt(_stack.Count - 1);
        Show(true, true);
        return true;
    }

    private bool Allowed(CupertinoNavigationKind kind)
    {
        var args = new CupertinoNavigatingEventArgs(kind);
        Navigating?.Invoke(this, args);
        return !args.Cancel;
    }

    private void Show(bool animate, bool reversed)
    {
        if (_content == null) return;
        var top = CanGoBack ? _stack[^1].Content : _rootContent;
        var title = CanGoBack ? _stack[^1].Title : _rootTitle;
        var large = top != null && (top.GetValue(PageLargeTitleProperty) ?? IsLargeTitleEnabled);
        if (!ReferenceEquals(_content.Content, top))
        {
            _content.PageTransition = animate && IsEffectivelyVisible ? _slide : null;
            _content.IsTransitionReversed = reversed;
            _content.Content = top;
            // Out of the visual tree the transitioning control leaves its presenters as they are
            // (it presents the new content once attached), so they let go of the old one here.
            if (TopLevel.GetTopLevel(_content) is null)
                foreach (var presenter in _content.GetTemplateChildren().OfType<ContentPresenter>()) presenter.Content = null;
        }
        _back!.IsVisible = CanGoBack;
        _back.Content = "\u2039 " + (_stack.Count > 1 ? _stack[^2].Title : _rootTitle);
        _title!.Text = large ? "" : title;
        _largeTitle!.Text = title;
        _largeTitle.IsVisible = large;
        _trailing!.Content = _trailingContent;
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        if (_back != null) _back.Click -= BackClicked;
        base.OnApplyTemplate(e);
        _content = e.NameScope.Find<TransitioningContentControl>("PART_Content");
        _back = e.NameScope.Find<Button>("PART_BackButton");
        _title = e.NameScope.Find<TextBlock>("PART_Title");
        _largeTitle = e.NameScope.Find<TextBlock>("PART_LargeTitle");
        _trailing = e.NameScope.Find<ContentPresenter>("PART_Trailing");
        if (_back != null) _back.Click += BackClicked;
        Show(false, false);
    }

    private void BackClicked(object? sender, Avalonia.Interactivity.RoutedEventArgs e) => Pop(CupertinoNavigationKind.BackButton);

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        var x = e.GetPosition(this).X;
        if (!CanGoBack || x > EdgeWidth || !e.GetCurrentPoint(this).Properties.IsLeftButtonPressed) return;
        _dragStart = x;
        _dragFraction = 0;
        e.Pointer.Capture(this);
        e.Handled = true;
        BackDragChanged?.Invoke(CupertinoBackDragStage.Began, 0);
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        if (_dragStart is not { } start || Bounds.Width <= 0) return;
        var offset = Math.Max(0, e.GetPosition(this).X - start);
        _dragFraction = Math.Min(1, offset / Bounds.Width);
        if (_content != null) _content.RenderTransform = new TranslateTransform(offset, 0);
        BackDragChanged?.Invoke(CupertinoBackDragStage.Changed, _dragFraction);
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        // Past half the width the drag commits as a pop, before the end is reported.
        EndDrag(_dragFraction >= 0.5);
        e.Pointer.Capture(null);
    }

    protected override void OnPointerCaptureLost(PointerCaptureLostEventArgs e)
    {
        base.OnPointerCaptureLost(e);
        EndDrag(false);
    }

    private void EndDrag(bool commit)
    {
        if (_dragStart == null) return;
        _dragStart = null;
        if (_content != null) _content.RenderTransform = null;
        if (commit) Pop(CupertinoNavigationKind.Pop);
        BackDragChanged?.Invoke(CupertinoBackDragStage.Ended, _dragFraction);
    }

    internal static ControlTheme CreateTheme() => new(typeof(CupertinoNavigationPage))
    {
        Setters =
        {
            new Setter(BackgroundProperty, new DynamicResourceExtension("CupertinoGroupedBackgroundBrush")),
            new Setter(TemplateProperty, new FuncControlTemplate<CupertinoNavigationPage>((page, scope) =>
            {
                var content = new TransitioningContentControl().RegisterIn(scope, "PART_Content");
                var back = new Button { VerticalAlignment = VerticalAlignment.Center, Background = Brushes.Transparent, Classes = { "plain" } }.RegisterIn(scope, "PART_BackButton");
                back.Bind(ForegroundProperty, back.GetResourceObservable("CupertinoAccentBrush"));
                var title = new TextBlock { FontWeight = FontWeight.SemiBold, FontSize = 17, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }.RegisterIn(scope, "PART_Title");
                Grid.SetColumnSpan(title, 3);
                var trailing = new ContentPresenter { VerticalAlignment = VerticalAlignment.Center, [Grid.ColumnProperty] = 2 }.RegisterIn(scope, "PART_Trailing");
                var largeTitle = new TextBlock { FontWeight = FontWeight.Bold, FontSize = 34, Height = LargeTitleHeight, Margin = new Thickness(16, 0) }.RegisterIn(scope, "PART_LargeTitle");
                var bar = new StackPanel
                {
                    VerticalAlignment = VerticalAlignment.Top,
                    Children = { new Grid { Height = BarHeight, Margin = new Thickness(8, 0), ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"), Children = { title, back, trailing } }, largeTitle }
                }.RegisterIn(scope, "PART_NavigationBar");
                bar.Bind(Panel.BackgroundProperty, new Avalonia.Data.TemplateBinding(BackgroundProperty));
                var root = new Panel { Children = { content, bar } };
                root.Bind(Panel.BackgroundProperty, new Avalonia.Data.TemplateBinding(BackgroundProperty));
                return root;
            })),
        }
    };
}
