/*
 * Declares navigation enums: the kind of navigation change, the route that triggered it, and what
 * a system back request does.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using Telsaren.Mobile.Layout;
using Telsaren.Mobile;
using System.Collections.Concurrent;

namespace Telsaren.StdLib.Mobile;

public enum MobileNavigationKind
{
    Initial,
    Push,
    Pop,
    PopToRoot,
    Replace,
    TabSwitch
}

public enum MobileNavigationRoute
{
    Programmatic,
    AppBar,
    Gesture,
    TabPointer,
    TabKeyboard,
    Accessibility,
    SystemBack
}

/// <summary>
/// The options are to pop the selected stack, return to the initial tab, or leave the back request
/// to the operating system.
/// </summary>
public enum MobileSystemBackAction
{
    PopSelectedStack,
    SelectInitialTab,
    RelinquishToSystem
}
