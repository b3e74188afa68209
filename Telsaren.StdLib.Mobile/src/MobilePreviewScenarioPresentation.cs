/*
 * Turns scenario messages from the host into changes on the live preview window. ReadUpdatesAsync
 * reads one line at a time, deserializes it and hands it to Apply on the UI thread, awaiting each
 * before reading the next, so updates land in order. Apply maps leading and trailing insets to
 * physical left and right by layout direction and stores the result in Geometry. It then resizes
 * the screen and window, sets content margins and theme, and rebuilds the obstruction overlays.
 * Last, it runs the navigation callback, lays out, refreshes and raises ScenarioApplied.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Telsaren.Mobile.Layout;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Threading;

namespace Telsaren.StdLib.Mobile;

/// <summary>Applies host scenario updates to the live Avalonia preview window.</summary>
internal sealed class MobilePreviewScenarioPresentation
{
    private readonly Window _window;
    private readonly Control _content;
    private readonly Canvas _obstructions;
    private readonly Action _refresh;
    /// <summary>
    /// Optional hook that receives each scenario before layout runs, so anything it changes is
    /// measured in the same pass.
    /// </summary>
    private readonly Action<MobilePreviewScenario>? _navigationScenario;

    /// <summary>
    /// Raised last in Apply, after layout and refresh have finished.
    /// </summary>
    internal event Action<MobilePreviewScenario>? ScenarioApplied;

    internal Grid Screen { get; }
    /// <summary>
    /// Replaced on every Apply; its side insets are physical left and right, not leading and
    /// trailing.
    /// </summary>
    internal MobileWindowGeometry Geometry { get; private set; }

    internal void Apply(MobilePreviewScenario scenario)
    {
        // Throws off the UI thread; ReadUpdatesAsync marshals calls here through the dispatcher.
        Dispatcher.UIThread.VerifyAccess();
        _window.Title = $"{scenario.ProjectName} ({scenario.DeviceName})";
        MobileLayoutEnvironment environment = scenario.Environment;
        bool navigationBarPresent = scenario.NavigationBarPlacement != MobileNavigationBarPlacement.None;
        // In right-to-left the leading edge is on the right, so the left slot takes the trailing
        // inset: leading 10, trailing 30 gives left 30, right 10.
        bool trailingIsLeft = environment.Direction == MobileLayoutDirection.RightToLeft;
        Geometry = new MobileWindowGeometry(
            environment.Viewport,
            environment.SafeInsets.Top,
            trailingIsLeft ? environment.SafeInsets.Trailing : environment.SafeInsets.Leading,
            environment.SafeInsets.Bottom,
            trailingIsLeft ? environment.SafeInsets.Leading : environment.SafeInsets.Trailing,
            environment.Direction,
            environment.TextScaleToken,
            environment.DisplayScale,
            environment.Keyboard,
            environment.SystemExclusions,
            environment.Interaction)
        {
            KeyboardGeometrySource = "preview-scenario"
        };
        // Sizes change only when the viewport does. The window is clamped to 160–1100 wide and
        // 160–800 high, so a 1200×700 viewport gives a 1100×700 window over a 1200×700 screen.
        if (Screen.Width != environment.Viewport.Width || Screen.Height != environment.Viewport.Height)
        {
            Screen.Width = environment.Viewport.Width;
            Screen.Height = environment.Viewport.Height;
            _window.Width = Math.Max(160d, Math.Min(environment.Viewport.Width, 1100d));
            _window.Height = Math.Max(160d, Math.Min(environment.Viewport.Height, 800d));
        }
        // A Leading navigation bar zeroes the left margin and a Trailing one the right; every
        // other side takes its direction-mapped safe inset.
        _content.Margin = new Thickness(
            navigationBarPresent && scenario.NavigationBarPlacement == MobileNavigationBarPlacement.Leading ? 0d : trailingIsLeft ? environment.SafeInsets.Trailing : environment.SafeInsets.Leading,
            environment.SafeInsets.Top,
            navigationBarPresent && scenario.NavigationBarPlacement == MobileNavigationBarPlacement.Trailing ? 0d : trailingIsLeft ? environment.SafeInsets.Leading : environment.SafeInsets.Trailing,
            environment.SafeInsets.Bottom);
        // The theme is set app-wide when an Application exists, and always on the window itself.
        var variant = scenario.IsDarkMode ? ThemeVariant.Dark : ThemeVariant.Light;
        if (Application.Current is not null)
        {
            Application.Current.RequestedThemeVariant = variant;
        }

        _window.RequestedThemeVariant = variant;
        _content.FlowDirection = trailingIsLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        // Overlays are rebuilt from scratch, so exclusions from an earlier scenario disappear;
        // keyboard rectangles are added after system exclusions.
        _obstructions.Children.Clear();
        foreach (MobileLayoutRect rectangle in environment.SystemExclusions) AddObstruction(rectangle, keyboard: false);
        if (environment.Keyboard.Classification != MobileKeyboardClassification.None)
        {
            foreach (MobileLayoutRect rectangle in environment.Keyboard.Rectangles) AddObstruction(rectangle, keyboard: true);
        }
        _navigationScenario?.Invoke(scenario);
        // Layout must run before _refresh so the refresh sees the new sizes and margins.
        Screen.UpdateLayout();
        _refresh();
        ScenarioApplied?.Invoke(scenario);
    }

    private void AddObstruction(MobileLayoutRect rectangle, bool keyboard)
    {
        // Rectangles are clipped to the screen, and one lying wholly outside it draws nothing.
        MobileLayoutRect clipped = MobileContentGeometry.Clip(rectangle, new MobileLayoutRect(0, 0, Screen.Width, Screen.Height));
        if (clipped.IsEmpty) return;
        var overlay = new Border
        {
            Width = clipped.Width,
            Height = clipped.Height,
            BorderThickness = new Thickness(1d),
            Child = keyboard ? new TextBlock { Text = "Keyboard", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center } : null
        };
        // A non-keyboard band at the top (Y ≤ 0.5, height ≤ 120, width ≥ 80% of the screen) is
        // drawn borderless. It gets a status bar only when at least BarHeight tall and 240 wide,
        // e.g. 390×47 at Y 0 on a 390-wide screen.
        if (!keyboard && clipped.Y <= 0.5d && clipped.Height <= 120d && clipped.Width >= Screen.Width * 0.8d)
        {
            overlay.BorderThickness = default;
            if (clipped.Height >= MobilePreviewStatusBar.BarHeight && clipped.Width >= 240d)
                overlay.Child = new MobilePreviewStatusBar();
        }
        // Brushes come from resource lookups rather than fixed values, so overlays follow later
        // theme changes.
        overlay.Bind(
            Border.BackgroundProperty,
            overlay.GetResourceObservable("MobilePreviewBackgroundBrush"));
        overlay.Bind(
            Border.BorderBrushProperty,
            overlay.GetResourceObservable("MobilePreviewObstructionBorderBrush"));
        Canvas.SetLeft(overlay, clipped.X);
        Canvas.SetTop(overlay, clipped.Y);
        _obstructions.Children.Add(overlay);
    }

    internal async Task ReadUpdatesAsync(TextReader input, CancellationToken ct)
    {
        // Ends when ReadLineAsync returns null at end of input; a cancelled token or a failed
        // Deserialize ends the loop with an exception.
        while (await input.ReadLineAsync(ct).ConfigureAwait(false) is { } message)
        {
            var scenario = MobilePreviewScenario.Deserialize(message);
            // Awaiting the dispatcher call keeps the next line unread until this scenario has been
            // applied.
            await Dispatcher.UIThread.InvokeAsync(() => Apply(scenario), DispatcherPriority.Normal, ct);
        }
    }
}
