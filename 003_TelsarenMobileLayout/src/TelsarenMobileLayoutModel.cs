using Telsaren.Compiler;

namespace Telsaren.Mobile.Layout;

/// <summary>
/// LeftToRight is the first member, so it is the default value.
/// </summary>
public enum MobileLayoutDirection
{
    LeftToRight,
    RightToLeft
}

/// <summary>
/// Intrinsic, the first member, is what an unset width mode holds.
/// </summary>
public enum MobileWidthMode { Intrinsic, Fill, Preferred }
public enum MobileHorizontalAlignment { Start, Centre, End, Fill }
public enum MobileKeyboardClassification { None, Docked, Local }

public enum MobileNavigationBarPlacement { Horizontal, Right, Left }
public enum MobileNavigationNodeKind { Content, Navigation, Tabs }
public enum MobileToolbarPlacement { Top, Bottom }
public enum MobilePageTitleStyle { Compact, Large }
public enum MobilePreviewCommandKind
{ Rotate, ToggleKeyboard, SelectDevice, ToggleAppearance }
