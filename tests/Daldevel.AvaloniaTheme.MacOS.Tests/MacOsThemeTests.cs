/*
 * Headless tests for the macOS theme hosted in an app that runs on Fluent. TestApp.Initialize adds
 * FluentTheme and seeds the app resources the macOS theme reads. The test attaches a MacOsTheme to
 * one window's styles only, then checks that the window, buttons and a PipsPager pick up the
 * theme's brushes, template and control themes.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;
using Avalonia.VisualTree;
using Daldevel.AvaloniaTheme.MacOS.Internal;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(Daldevel.AvaloniaTheme.MacOS.Tests.TestApp))]

namespace Daldevel.AvaloniaTheme.MacOS.Tests;

/// <summary>A host app on Fluent that supplies the app resources the macOS theme reads.</summary>
public class TestApp : Application
{
    /// <summary>
    /// One shared brush instance, so the tests can check by reference with Assert.Same that the
    /// theme hands this app resource through unchanged.
    /// </summary>
    public static readonly SolidColorBrush AppBackground = new(Colors.Beige);

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<TestApp>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    public override void Initialize()
    {
        Styles.Add(new FluentTheme());
        // App-level resources the macOS theme looks up; the DimGray colour comes back as the
        // pager's selection indicator colour below.
        Resources["AppBackgroundBrush"] = AppBackground;
        Resources["PipsPushForegroundColor"] = Colors.DimGray;
        // An empty Button control theme registered under the key IconButton.
        Resources["IconButton"] = new ControlTheme(typeof(Button));
    }
}

public class MacOsThemeTests
{
    [AvaloniaFact]
    public void Window_with_the_macos_theme_gets_its_styles_and_the_pips_pager_theme()
    {
        var theme = new MacOsTheme();
        var button = new Button { Content = "OK" };
        var positive = new Button { Content = "Go", Classes = { "Positive" } };
        var pager = new PipsPager { NumberOfPages = 4 };
        // The theme lives in this window's styles rather than the application's, so the test shows
        // it works when scoped to a single window.
        var window = new Window { Styles = { theme } };
        window.Content = new StackPanel { Children = { button, positive, pager } };
        window.Show();

        Assert.Same(TestApp.AppBackground, window.Background);
        Assert.Same(TestApp.AppBackground, button.Background);
        // The Positive class is expected to give a solid #41ac43 background.
        Assert.Equal(Color.Parse("#41ac43"), Assert.IsAssignableFrom<ISolidColorBrush>(positive.Background).Color);

        // The PipsPager draws with the theme's template: its pips list holds one pip per page,
        // each in the theme's item container, and the selected pip's border uses the theme's brush.
        var list = pager.GetVisualDescendants().OfType<ListBox>().Single(l => l.Name == "PART_PipsPagerList");
        // The null variant looks the entry up in the theme itself; the list's container theme must
        // be that same object.
        Assert.True(theme.TryGetResource("PipsPagerItemTheme", null, out var itemTheme));
        Assert.Same(itemTheme, list.ItemContainerTheme);
        Assert.Equal(4, list.ItemCount);
        var previous = pager.GetVisualDescendants().OfType<Button>().Single(b => b.Name == "PART_PreviousButton");
        Assert.True(theme.TryGetResource("PipsPagerPreviousButtonTheme", null, out var previousTheme));
        Assert.Same(previousTheme, previous.Theme);
        // The brush found from the window must carry DimGray, the colour the test app supplies as
        // PipsPushForegroundColor.
        Assert.True(window.TryFindResource("PipsPagerSelectionIndicatorBorderBrush", out var border));
        Assert.Equal(Colors.DimGray, Assert.IsAssignableFrom<ISolidColorBrush>(border).Color);
    }
}
