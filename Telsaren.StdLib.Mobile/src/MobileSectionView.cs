using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// The marker of a grouped section: its header text above the rows and its footer text below,
/// both in the small secondary style of grouped lists.
/// </summary>
public sealed class MobileSectionView : DockPanel
{
    private readonly TextBlock _header;
    private readonly TextBlock _footer;

    public MobileSectionView(MobileSectionText text)
    {
        Text = text;
        // The header sits at the top of the section's frame and the footer at its bottom, below the rows.
        LastChildFill = false;
        _header = Caption(text.Header.ToUpperInvariant());
        _footer = Caption(text.Footer);
        _footer.Margin = new Thickness(16, 6, 16, 0);
        SetDock(_header, Dock.Top);
        SetDock(_footer, Dock.Bottom);
        Children.Add(_header);
        Children.Add(_footer);
    }

    public MobileSectionText Text { get; }

    /// <summary>The height the section's header and footer take at the given width.</summary>
    public MobileControlHeight MeasureChrome(double width)
    {
        Measure(new Size(width, double.PositiveInfinity));
        return new MobileControlHeight(width, DesiredSize.Height, false, _header.IsVisible ? _header.DesiredSize.Height : 0);
    }

    public void MeasureFrame(Size size) => Measure(size);

    private TextBlock Caption(string text)
    {
        var block = new TextBlock
        {
            Text = text,
            FontSize = 13,
            TextWrapping = TextWrapping.Wrap,
            Margin = new Thickness(16, 0),
            IsVisible = text.Length > 0,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        block.Bind(TextBlock.ForegroundProperty, block.GetResourceObservable("CupertinoTertiaryLabelBrush"));
        return block;
    }
}
