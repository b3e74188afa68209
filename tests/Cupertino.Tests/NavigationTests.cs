/*
 * Headless tests of CupertinoNavigationPage's stack. Create shows a page with a root in a 400 by
 * 700 window and records the Kind of every Navigating event, and Shown reads the content currently
 * held by the PART_Content part. The tests navigate through the page API, the back button and a
 * simulated mouse drag from the left edge, then compare the stack, the shown content and the
 * recorded kinds.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using Cupertino.Controls;
using Xunit;

namespace Cupertino.Tests;

public class NavigationTests
{
    private static (Window Window, CupertinoNavigationPage Page, List<CupertinoNavigationKind> Kinds) Create()
    {
        var page = new CupertinoNavigationPage { RootTitle = "Root", RootContent = new Border(), IsLargeTitleEnabled = false };
        var kinds = new List<CupertinoNavigationKind>();
        // This handler is added before any cancelling handler, so it also records attempts that a
        // later handler cancels.
        page.Navigating += (_, e) => kinds.Add(e.Kind);
        var window = new Window { Width = 400, Height = 700, Content = page };
        window.Show();
        return (window, page, kinds);
    }

    private static object? Shown(CupertinoNavigationPage page) =>
        ((TransitioningContentControl)page.GetVisualDescendants().Single(c => c is Control { Name: "PART_Content" })).Content;

    [AvaloniaFact]
    public void Push_pop_and_cancelled_navigation_follow_the_stack()
    {
        var (_, page, kinds) = Create();
        var first = new Border();
        var second = new Border();
        // With animate false, the new content is already in PART_Content when the next assertion
        // reads it.
        Assert.True(page.TryPush("a", "A", first, animate: false));
        Assert.True(page.TryPush("b", "B", second, animate: false));
        Assert.True(page.CanGoBack);
        Assert.Equal(["a", "b"], page.Stack.Select(e => e.Route));
        Assert.Same(second, Shown(page));

        // A Navigating handler that sets Cancel makes TryPop and TryPush return false and leaves
        // the stack and the shown content unchanged.
        page.Navigating += Cancel;
        Assert.False(page.TryPop());
        Assert.False(page.TryPush("c", "C", new Border(), animate: false));
        Assert.Same(second, Shown(page));
        Assert.Equal(2, page.Stack.Count);
        page.Navigating -= Cancel;

        // Stack[0] is the first entry pushed, so renaming route "a" changes the bottom entry.
        page.UpdateEntryTitle("a", "Renamed");
        Assert.Equal("Renamed", page.Stack[0].Title);
        Assert.True(page.TryPop());
        Assert.Same(first, Shown(page));
        Assert.True(page.TryPopToRoot());
        Assert.False(page.CanGoBack);
        Assert.Same(page.RootContent, Shown(page));
        Assert.False(page.TryPop());
        // The expected kinds run Push a, Push b, the cancelled Pop and Push, the real Pop, then
        // PopToRoot. The last TryPop at the root returned false and added no kind.
        Assert.Equal([CupertinoNavigationKind.Push, CupertinoNavigationKind.Push, CupertinoNavigationKind.Pop, CupertinoNavigationKind.Push,
            CupertinoNavigationKind.Pop, CupertinoNavigationKind.PopToRoot], kinds);

        static void Cancel(object? sender, CupertinoNavigatingEventArgs e) => e.Cancel = true;
    }

    [AvaloniaFact]
    public void Back_button_pops_with_its_own_kind()
    {
        var (_, page, kinds) = Create();
        page.TryPush("a", "A", new Border(), animate: false);
        var back = (Button)page.GetVisualDescendants().Single(c => c is Control { Name: "PART_BackButton" });
        Assert.True(back.IsVisible);
        back.RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
        Assert.Empty(page.Stack);
        // With the stack empty again, the back button is hidden.
        Assert.False(back.IsVisible);
        Assert.Equal(CupertinoNavigationKind.BackButton, kinds[^1]);
    }

    [AvaloniaFact]
    public void Edge_drag_pops_past_half_the_width_and_reports_its_stages()
    {
        var (window, page, _) = Create();
        page.TryPush("a", "A", new Border(), animate: false);
        var stages = new List<(CupertinoBackDragStage Stage, bool Popped)>();
        // Each stage is stored with whether the stack was already empty when that stage was
        // reported.
        page.BackDragChanged += (stage, _) => stages.Add((stage, page.Stack.Count == 0));

        // In a 400-wide window, half the width is 200. A drag to 100 ends short of that and keeps
        // the entry, while a drag to 300 passes it. The pop is already done when the second Ended
        // stage is reported.
        Drag(window, 100);
        Assert.Single(page.Stack);
        Drag(window, 300);
        Assert.Empty(page.Stack);
        Assert.Equal([(CupertinoBackDragStage.Began, false), (CupertinoBackDragStage.Changed, false), (CupertinoBackDragStage.Ended, false),
            (CupertinoBackDragStage.Began, false), (CupertinoBackDragStage.Changed, false), (CupertinoBackDragStage.Ended, true)], stages);
    }

    private static void Drag(Window window, double to)
    {
        // The press starts at x = 5, right at the left edge, where the back drag begins.
        window.MouseDown(new Point(5, 300), MouseButton.Left);
        window.MouseMove(new Point(to, 300));
        window.MouseUp(new Point(to, 300), MouseButton.Left);
    }
}
