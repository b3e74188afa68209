using Avalonia.Controls;
using Avalonia.Controls.Selection;
using Avalonia.Layout;
using Avalonia.Media;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// A tab's header: its icon (a system symbol or an image) over its title. The tab bar shows the
/// title beside a larger icon slot; the vertical bar shows a compact one.
/// </summary>
public sealed class MobileTabHeader : StackPanel
{
    public MobileTabHeader(string header, MobileTabIconSnapshot? icon, bool tabBar)
    {
        Spacing = 2;
        HorizontalAlignment = HorizontalAlignment.Center;
        var size = tabBar ? 24 : 20;
        Control? glyph = null;
        if (icon?.Image is { } image) glyph = new Image { Source = MobileDisplayBitmap.Create(image, 2, size), Width = size, Height = size };
        else if (icon is { Symbol: not 0 }) glyph = MobileSystemSymbolCatalog.CreateIcon(icon.Symbol, size);
        if (glyph != null) { glyph.HorizontalAlignment = HorizontalAlignment.Center; Children.Add(glyph); }
        Children.Add(new TextBlock
        {
            Text = header,
            FontSize = 10,
            MaxWidth = tabBar ? 80 : 44,
            TextTrimming = TextTrimming.CharacterEllipsis,
            HorizontalAlignment = HorizontalAlignment.Center
        });
    }
}

/// <summary>
/// The selection of a guarded tab control: a user's pick is not applied but handed to the request
/// callback; only Commit changes the selected tab.
/// </summary>
public sealed class MobileTabSelection : SelectionModel<object?>
{
    private readonly Action<int> _request;
    private int _committed = -1;
    private bool _applying;

    public MobileTabSelection(Action<int> request)
    {
        _request = request;
        SingleSelect = true;
        SelectionChanged += (_, _) => Guard();
    }

    public void Commit(int index)
    {
        _committed = index;
        Apply(index);
    }

    private void Guard()
    {
        if (_applying || SelectedIndex == _committed) return;
        var requested = SelectedIndex;
        Apply(_committed);
        if (requested >= 0) _request(requested);
    }

    private void Apply(int index)
    {
        _applying = true;
        try { SelectedIndex = index; }
        finally { _applying = false; }
    }
}
