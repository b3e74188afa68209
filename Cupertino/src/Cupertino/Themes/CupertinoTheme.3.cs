using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Styling;

namespace Cupertino.Themes;

/// <summary>
/// This part adds no members; it only applies styles added to this Styles collection.
/// </summary>
public partial class CupertinoTheme : Styles
{
}
