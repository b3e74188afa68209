/*
 * Builds a static status-bar row for the preview overlay as a three-column grid whose star-sized
 * outer columns share spare width equally, which keeps the time label centered whatever the side
 * contents are. The left column holds a text label and a signal glyph, and the right holds a
 * right-aligned battery glyph. Every label and glyph binds its color to one resource key, so the
 * whole bar recolors with the theme.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace Telsaren.StdLib.Mobile;

internal sealed class MobilePreviewStatusBar : Grid
{
    /// <summary>
    /// Shared by label Foreground and glyph Fill so text and artwork always match.
    /// </summary>
    private const string ForegroundBrushKey = "MobilePreviewStatusForegroundBrush";
    public const double BarHeight = 20;
    /// <summary>
    /// Path markup consumed by Geometry.Parse in Symbol; each status bar instance parses it again.
    /// </summary>
    private const string WiFiMediumArtwork =
        "M17.7449 10.751C18.3356 11.3418 18.8471 12.0584 19.2368 12.8203C19.4254 13.1891 19.2794 13.6409 18.9106 13.8295C18.5418 14.0182 18.09 13.8721 17.9013 13.5033C17.581 12.877 17.1608 12.2882 16.6842 11.8116C14.1215 9.24898 9.96666 9.24898 7.404 11.8116C6.90618 12.3095 6.50177 12.8692 6.19041 13.4848C6.00346 13.8544 5.55226 14.0025 5.18264 13.8155C4.81302 13.6286 4.66494 13.1774 4.8519 12.8077C5.23471 12.0509 5.73274 11.3616 6.34334 10.751C9.49178 7.60254 14.5964 7.60254 17.7449 10.751ZM15.643 13.8198C16.0906 14.2674 16.4588 14.8171 16.7151 15.402C16.8814 15.7814 16.7086 16.2237 16.3292 16.3899C15.9498 16.5562 15.5075 16.3834 15.3412 16.004C15.1581 15.5862 14.8945 15.1927 14.5823 14.8805C13.1796 13.4777 10.9053 13.4777 9.50257 14.8805C9.19206 15.191 8.93995 15.5692 8.75537 15.991C8.58933 16.3705 8.1471 16.5435 7.76762 16.3775C7.38815 16.2114 7.21512 15.7692 7.38117 15.3897C7.63862 14.8013 7.995 14.2667 8.44191 13.8198C10.4304 11.8313 13.6545 11.8313 15.643 13.8198ZM13.0606 16.4395C13.6464 17.0253 13.6464 17.9752 13.0606 18.5611C12.4747 19.1469 11.5248 19.1469 10.939 18.5611C10.3531 17.9752 10.3531 17.0253 10.939 16.4395C11.5248 15.8536 12.4747 15.8536 13.0606 16.4395Z";
    private const string BatteryHighArtwork =
        "M17.0001 6C18.657 6 20.0001 7.34315 20.0001 9V10H21.0004C21.1825 10 21.3533 10.0487 21.5004 10.1338C21.7993 10.3067 22.0004 10.6299 22.0004 11V13C22.0004 13.3701 21.7993 13.6933 21.5004 13.8662C21.3533 13.9513 21.1825 14 21.0004 14H20.0001V15C20.0001 16.6569 18.657 18 17.0001 18H4.99976C3.34291 18 1.99976 16.6569 1.99976 15V9C1.99976 7.34315 3.34291 6 4.99976 6H17.0001ZM16.9982 7.5H4.99976C4.22006 7.5 3.57931 8.09489 3.50662 8.85554L3.49976 9V15C3.49976 15.7797 4.09464 16.4204 4.8553 16.4931L4.99976 16.5H16.9982C17.7779 16.5 18.4187 15.9051 18.4914 15.1445L18.4982 15V9C18.4982 8.2203 17.9033 7.57955 17.1427 7.50687L16.9982 7.5ZM5.99976 9H15.0001C15.5129 9 15.9356 9.38604 15.9934 9.88338L16.0001 10V14C16.0001 14.5128 15.6141 14.9355 15.1167 14.9933L15.0001 15H5.99976C5.48692 15 5.06425 14.614 5.00648 14.1166L4.99976 14V10C4.99976 9.48717 5.3858 9.06449 5.88314 9.00673L5.99976 9H15.0001H5.99976Z";

    public MobilePreviewStatusBar()
    {
        // The two star columns split the leftover width equally, so the Auto time column stays in
        // the middle.
        ColumnDefinitions = new ColumnDefinitions("*,Auto,*");
        // Keeps the side content 24 units in from the screen edges.
        Margin = new Thickness(24, 0, 24, 0);
        var start = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 5,
            VerticalAlignment = VerticalAlignment.Center,
        };
        start.Children.Add(Label("Carrier"));
        start.Children.Add(Symbol(WiFiMediumArtwork, 15));
        Children.Add(start);

        var time = Label("9:41");
        time.FontWeight = FontWeight.SemiBold;
        Grid.SetColumn(time, 1);
        Children.Add(time);

        // Right-aligned inside its star column so it sits at the far edge rather than against the
        // time.
        var battery = Symbol(BatteryHighArtwork, 25);
        battery.HorizontalAlignment = HorizontalAlignment.Right;
        Grid.SetColumn(battery, 2);
        Children.Add(battery);
    }

    private TextBlock Label(string text)
    {
        var block = new TextBlock
        {
            Text = text,
            FontSize = 14,
            VerticalAlignment = VerticalAlignment.Center,
        };
        // Bound rather than assigned so the color follows resource changes such as a theme switch.
        block.Bind(TextBlock.ForegroundProperty, block.GetResourceObservable(ForegroundBrushKey));
        return block;
    }

    /// <summary>
    /// Draws the artwork scaled uniformly into a box of the given width and 14 tall, so the aspect
    /// ratio is kept and the tighter dimension decides the drawn size.
    /// </summary>
    private Control Symbol(string artwork, double width)
    {
        var symbol = new Avalonia.Controls.Shapes.Path
        {
            Width = width,
            Height = 14,
            Stretch = Stretch.Uniform,
            Data = Geometry.Parse(artwork),
            VerticalAlignment = VerticalAlignment.Center,
        };
        symbol.Bind(Avalonia.Controls.Shapes.Path.FillProperty, symbol.GetResourceObservable(ForegroundBrushKey));
        return symbol;
    }
}
