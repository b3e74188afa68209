using Avalonia.Markup.Xaml.Styling;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;
using Cupertino.Themes;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// The themes a mobile presentation is drawn with: Fluent with the colour picker package's Fluent
/// styles (the spectrum and sliders of the colour flyout), and the Cupertino look on top.
/// </summary>
public static class MobilePresentationThemes
{
    public static void Install(Styles styles)
    {
        styles.Add(new FluentTheme());
        styles.Add(new StyleInclude((Uri?)null) { Source = new Uri("avares://Avalonia.Controls.ColorPicker/Themes/Fluent/Fluent.xaml") });
        styles.Add(new CupertinoTheme());
    }
}

/// <summary>A navigation chrome that shows page toolbar actions and reports the one pressed.</summary>
public interface IMobileToolbarChrome
{
    Action<MobilePageSnapshot, string>? ToolbarActionRequested { set; }
}
