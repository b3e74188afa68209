using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace Cupertino.Controls;

/// <summary>A Cupertino alert: title, message and an OK button, in a window owned by the caller's window.</summary>
public static class Dialog
{
    /// <summary>Shows the alert and completes when it is dismissed.</summary>
    public static Task ShowAsync(Visual owner, string title, string message)
    {
        var ok = new Button { Content = "OK", HorizontalAlignment = HorizontalAlignment.Stretch, HorizontalContentAlignment = HorizontalAlignment.Center, Classes = { "plain" } };
        var window = new Window
        {
            Title = title,
            SizeToContent = SizeToContent.WidthAndHeight,
            CanResize = false,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Content = new StackPanel
            {
                Width = 270,
                Margin = new Thickness(16),
                Spacing = 8,
                Children =
                {
                    new TextBlock { Text = title, IsVisible = !string.IsNullOrEmpty(title), FontWeight = FontWeight.SemiBold, TextAlignment = TextAlignment.Center, TextWrapping = TextWrapping.Wrap },
                    new TextBlock { Text = message, TextAlignment = TextAlignment.Center, TextWrapping = TextWrapping.Wrap },
                    ok,
                }
            }
        };
        ok.Click += (_, _) => window.Close();
        if (TopLevel.GetTopLevel(owner) is Window ownerWindow) return window.ShowDialog(ownerWindow);
        var closed = new TaskCompletionSource();
        window.Closed += (_, _) => closed.TrySetResult();
        window.Show();
        return closed.Task;
    }
}
