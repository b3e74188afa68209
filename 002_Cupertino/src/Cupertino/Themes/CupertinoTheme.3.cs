using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Styling;

namespace Cupertino.Themes;

/// <summary>
/// Adds no members, so it only applies styles added to this Styles collection.
/// </summary>
public class CupertinoTheme : Styles
{
}
