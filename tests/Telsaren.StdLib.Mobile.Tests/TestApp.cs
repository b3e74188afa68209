using System.Reflection;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Telsaren.MobileDocumentPicker;
using Telsaren.StdLib.Mobile;

[assembly: Avalonia.Headless.AvaloniaTestApplication(typeof(Telsaren.StdLib.Mobile.Tests.TestApp))]

namespace Telsaren.StdLib.Mobile.Tests;

// The application as the Mobile Preview configures it, on the headless platform with Skia drawing.
public static class TestApp
{
    public static AppBuilder BuildAvaloniaApp()
    {
        // The start boots no app (ServiceApp boots one per test).
        MobileBootApplication.CreateHost = () => ServiceHost.None;
        var builder = AppBuilder.Configure<MobileBootApplication>(MobilePreviewMenus.CreateApplication)
            .UseSkia()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false })
            .UseSettingDocumentPicker();
        // The preview's desktop lifetime: the headless session starts the builder without one, and
        // the application refuses to start without a lifetime.
        typeof(AppBuilder).GetField("_lifetime", BindingFlags.NonPublic | BindingFlags.Instance)!
            .SetValue(builder, new ClassicDesktopStyleApplicationLifetime());
        return builder;
    }
}
