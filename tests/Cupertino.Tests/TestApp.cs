using Avalonia;
using Avalonia.Headless;
using Avalonia.Themes.Fluent;
using Cupertino.Tests;
using Cupertino.Themes;

[assembly: AvaloniaTestApplication(typeof(TestApp))]

namespace Cupertino.Tests;

/// <summary>An app as the mobile library builds it: Fluent underneath, the Cupertino theme on top.</summary>
public sealed class TestApp : Application
{
    public override void Initialize()
    {
        Styles.Add(new FluentTheme());
        Styles.Add(new CupertinoTheme());
    }

    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<TestApp>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
}
