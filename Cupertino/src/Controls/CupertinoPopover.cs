using System;
using System.Runtime.CompilerServices;
using Avalonia.Controls;

namespace Cupertino.Controls;

/// <summary>A popover anchored to a button: one Avalonia flyout per anchor, light-dismissed.</summary>
public static class CupertinoPopover
{
    private static readonly ConditionalWeakTable<Button, Flyout> Open = new();

    /// <summary>Opens <paramref name="content"/> below <paramref name="anchor"/>, <paramref name="offset"/> apart; <paramref name="closed"/> runs once it closes.</summary>
    public static void Show(Button anchor, Control content, double offset, Action? closed)
    {
        Close(anchor);
        var flyout = new Flyout { Content = content, Placement = PlacementMode.BottomEdgeAlignedLeft, VerticalOffset = offset };
        flyout.Closed += (_, _) =>
        {
            if (Open.TryGetValue(anchor, out var current) && ReferenceEquals(current, flyout)) Open.Remove(anchor);
            closed?.Invoke();
        };
        Open.AddOrUpdate(anchor, flyout);
        flyout.ShowAt(anchor);
        if (!flyout.IsOpen) Open.Remove(anchor);
    }

    public static bool IsOpen(Button anchor) => Open.TryGetValue(anchor, out var flyout) && flyout.IsOpen;

    public static void Close(Button anchor)
    {
        if (Open.TryGetValue(anchor, out var flyout)) flyout.Hide();
    }
}
