using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Media;
using Avalonia.Styling;

namespace Cupertino;

public static class CupertinoAppBuilderExtensions
{
    // The Apple system font first; the others stand in for it where it is not installed.
    private static readonly string[] SystemFonts = [".AppleSystemUIFont", "SF Pro Text", "SF Pro", "Helvetica Neue", "Segoe UI", "Inter", "DejaVu Sans"];

    /// <summary>
    /// Makes the system font the app's default font family (on every top level, and as Fluent's
    /// content font), taking the first of the names above that the machine has.
    /// </summary>
    public static AppBuilder UseCupertinoSystemFont(this AppBuilder builder) => builder.AfterSetup(setup =>
    {
        var installed = FontManager.Current.SystemFonts.Select(family => family.Name).ToHashSet();
        if (SystemFonts.FirstOrDefault(installed.Contains) is not { } name || setup.Instance is not { } app) return;
        var family = new FontFamily(name);
        app.Resources["ContentControlThemeFontFamily"] = family;
        app.Styles.Add(new Style(selector => selector.Is<TopLevel>()) { Setters = { new Setter(TextElement.FontFamilyProperty, family) } });
    });
}
