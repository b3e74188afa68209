/*
 * Wraps a window's content in a fixed-size screen grid with a non-interactive overlay canvas on
 * top, then restyles both whenever a preview scenario is applied. Apply derives the window
 * geometry, screen size, safe-area margins, theme and flow direction from the scenario. It then
 * redraws system exclusions and keyboard areas as bordered boxes, and runs the navigation
 * callback, a layout pass, the refresh action and the ScenarioApplied event in that order.
 * ReadUpdatesAsync feeds Apply from a line-based stream, one serialized scenario per line, handing
 * each one to the UI thread.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Threading;
using Cupertino.Controls;
using Telsaren.Mobile.Layout;
using Telsaren.VM.Hosting;
using System.Threading;

namespace Telsaren.StdLib.Mobile;

internal sealed class MobilePreviewScenarioPresentation
{
    private readonly Window _window;
    private readonly Control _content;
    private readonly Canvas _obstructions;
    /// <summary>
    /// Called once per Apply, after the layout pass and before ScenarioApplied.
    /// </summary>
    private readonly Action _refresh;
    private readonly Action<MobilePreviewScenario> _navigationScenario;

    internal event Action<MobilePreviewScenario>? ScenarioApplied;
    internal Grid Screen { get; }
    /// <summary>
    /// Replaced on every Apply before the callbacks and the event run, so they read the new
    /// scenario's values.
    /// </summary>
    internal MobileWindowGeometry Geometry { get; private set; }

    /// <summary>
    /// Moves the window's content into the screen grid, under the obstruction overlay, and
    /// applies the initial scenario.
    /// </summary>
    internal MobilePreviewScenarioPresentation(Window window, MobilePreviewScenario scenario, Action refresh, Action<MobilePreviewScenario> navigationScenario)
    {
        _window = window; _refresh = refresh; _navigationScenario = navigationScenario;
        // The window must already hold a Control; it is detached first because a control can have
        // only one parent.
        _content = (Control)window.Content!;
        window.Content = null;
        // Added after the content, so it draws above it; hit testing is off so pointer input still
        // reaches the content beneath.
        _obstructions = new Canvas { IsHitTestVisible = false };
        Screen = new Grid { Children = { _content, _obstructions } };
        window.Content = Screen;
        Apply(scenario);
    }

    internal void Apply(MobilePreviewScenario scenario)
    {
        // Throws when called off the UI thread, which is why ReadUpdatesAsync goes through the
        // dispatcher.
        Dispatcher.UIThread.VerifyAccess();
        _window.Title = scenario.ProjectName + " (" + scenario.DeviceName + ")";
        var environment = scenario.Environment;
        // True for any placement other than Horizontal, meaning a vertical bar on one side.
        var barPlacement = scenario.NavigationBarPlacement != MobileNavigationBarPlacement.Horizontal;
        var rtl = environment.Direction == MobileLayoutDirection.RightToLeft;
        // Leading and trailing insets are mapped to physical left and right: in right-to-left,
        // Leading 10 and Trailing 30 become left 30 and right 10.
        Geometry = new MobileWindowGeometry(
            environment.Viewport,
            environment.SafeInsets.Top,
            rtl ? environment.SafeInsets.Trailing : environment.SafeInsets.Leading,
            environment.SafeInsets.Bottom,
            rtl ? environment.SafeInsets.Leading : environment.SafeInsets.Trailing,
            environment.Direction,
            environment.TextScaleToken,
            environment.DisplayScale,
            environment.Keyboard,
            environment.SystemExclusions,
            environment.Interaction)
        {
            KeyboardGeometrySource = "preview-scenario",
        };
        // A new Grid's Width and Height are NaN, so the first Apply always sets them. The window
        // is clamped to 160–1100 wide and 160–800 tall: a 1200×900 viewport gives an 1100×800
        // window, and a 100-wide one gives a 160-wide window.
        if (Screen.Width != environment.Viewport.Width || Screen.Height != environment.Viewport.Height)
        {
            Screen.Width = environment.Viewport.Width;
            Screen.Height = environment.Viewport.Height;
            _window.Width = Math.Max(160, Math.Min(environment.Viewport.Width, 1_100));
            _window.Height = Math.Max(160, Math.Min(environment.Viewport.Height, 800));
        }
        // The side holding a vertical navigation bar gets no inset, so with Left placement the
        // left margin is 0 while the other three sides keep their physical safe insets.
        _content.Margin = new Thickness(
            barPlacement && scenario.NavigationBarPlacement == MobileNavigationBarPlacement.Left ? 0 : (rtl ? environment.SafeInsets.Trailing : environment.SafeInsets.Leading),
            environment.SafeInsets.Top,
            barPlacement && scenario.NavigationBarPlacement == MobileNavigationBarPlacement.Right ? 0 : (rtl ? environment.SafeInsets.Leading : environment.SafeInsets.Trailing),
            environment.SafeInsets.Bottom);
        // Applied to the application, when one exists, and to the window.
        var theme = scenario.IsDarkMode ? ThemeVariant.Dark : ThemeVariant.Light;
        if (Application.Current is not null)
            Application.Current.RequestedThemeVariant = theme;
        _window.RequestedThemeVariant = theme;
        _content.FlowDirection = rtl ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        // Overlays are rebuilt from scratch on each Apply. Exclusions are added first, so keyboard
        // boxes draw above them, and keyboard rectangles are drawn only when the classification is
        // not None.
        _obstructions.Children.Clear();
        foreach (var exclusion in environment.SystemExclusions)
            AddObstruction(exclusion, false);
        if (environment.Keyboard.Classification != MobileKeyboardClassification.None)
        {
            foreach (var keyboard in environment.Keyboard.Rectangles)
                AddObstruction(keyboard, true);
        }
        // The layout pass runs after the navigation callback and before refresh, so refresh and
        // ScenarioApplied handlers see measured sizes for the new scenario.
        _navigationScenario?.Invoke(scenario);
        Screen.UpdateLayout();
        _refresh();
        ScenarioApplied?.Invoke(scenario);
    }

    private void AddObstruction(MobileLayoutRect rectangle, bool keyboard)
    {
        // Clipped to the current screen bounds, which Apply has already set to the new viewport;
        // rectangles lying wholly outside are skipped.
        var clipped = MobileContentGeometry.Clip(
            rectangle,
            new MobileLayoutRect(0, 0, Screen.Width, Screen.Height));
        if (clipped.IsEmpty)
            return;
        var border = new Border
        {
            Width = clipped.Width,
            Height = clipped.Height,
            BorderThickness = new Thickness(1),
            Child = keyboard ? new TextBlock
            {
                Text = "Keyboard",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            } : null,
        };
        // A non-keyboard strip touching the top, at most 120 tall and at least 80% of the screen
        // width, is treated as a status bar. It loses its border and gets status content only when
        // it is at least 20 tall and 240 wide; a 0,0,390,47 exclusion on a 390-wide screen
        // qualifies.
        if (!keyboard && clipped.Y <= 0.5 && clipped.Height <= 120 && clipped.Width >= Screen.Width * 0.8)
        {
            border.BorderThickness = default;
            if (clipped.Height >= 20 && clipped.Width >= 240)
                border.Child = new MobilePreviewStatusBar();
        }
        // Brushes come from resource observables, so they change with the theme without rebuilding
        // the box.
        border.Bind(
            Border.BackgroundProperty,
            border.GetResourceObservable("MobilePreviewBackgroundBrush"));
        border.Bind(
            Border.BorderBrushProperty,
            border.GetResourceObservable("MobilePreviewObstructionBorderBrush"));
        Canvas.SetLeft(border, clipped.X);
        Canvas.SetTop(border, clipped.Y);
        _obstructions.Children.Add(border);
    }

    /// <summary>
    /// Reads off the UI thread and hands each scenario to Apply on the dispatcher, awaiting it so
    /// scenarios apply in stream order. The loop ends when the reader returns null at end of input;
    /// cancellation or an exception from Deserialize ends it by throwing.
    /// </summary>
    internal async Task ReadUpdatesAsync(TextReader input, CancellationToken ct)
    {
        while (await input.ReadLineAsync(ct).ConfigureAwait(false) is { } line)
        {
            var scenario = MobilePreviewScenario.Deserialize(line);
            await Dispatcher.UIThread.InvokeAsync(
                () => Apply(scenario),
                DispatcherPriority.Normal,
                ct);
        }
    }
}
