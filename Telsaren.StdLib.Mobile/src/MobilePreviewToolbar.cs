/*
 * Builds the toolbar for a page as a horizontal row of 44×44 icon buttons, one per toolbar action,
 * or returns null when there are none. Disabled actions are matched by name, ignoring case. Clicks
 * pass the page and action name to the optional callback.
 */
using System;
using System.Linq;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;

namespace Telsaren.StdLib.Mobile;

/// <summary>Action-only materialization for page toolbar actions.</summary>
internal static class MobilePreviewToolbar
{
    internal static StackPanel? Create(MobilePageSnapshot page, Action<MobilePageSnapshot, string>? activate)
    {
        if (page.ToolbarActions.Count == 0) return null;
        var actions = new StackPanel { Name = "MobileToolbarActions", Orientation = Orientation.Horizontal };
        foreach (var action in page.ToolbarActions)
        {
            var button = new Button
            {
                Content = MobileSystemSymbolCatalog.CreateIcon(action.GetSymbolValue(), 22),
                IsEnabled = !page.DisabledToolbarActions.Contains(action.Name, StringComparer.OrdinalIgnoreCase),
                Width = 44,
                Height = 44,
                Padding = new(0),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            button.Classes.Add("plain");
            // The title serves as both the accessible name and the tooltip, since the button shows
            // only an icon.
            AutomationProperties.SetName(button, action.Title);
            ToolTip.SetTip(button, action.Title);
            // Without a callback the buttons still render but clicking them does nothing.
            if (activate is not null)
                button.Click += (_, _) => activate(page, action.Name);
            actions.Children.Add(button);
        }
        return actions;
    }
}
