/*
 * Declares the enumerations that describe mobile layout inputs and outcomes, such as control
 * types, scopes, alignment, width modes, navigation, keyboard state and preview commands. No
 * member sets an explicit value, so each takes its position from zero, and reordering members
 * changes their numbers.
 */
namespace Telsaren.Mobile.Layout;

public enum MobileControlScope
{
    Public,
    Protected,
    Private
}

public enum MobileInitialPropertyKind
{
    String,
    Boolean,
    Integer,
    Double,
    Enum,
    ImageAsset,
    Colour,
    Symbol,
    Date,
    Rows,
    Tree,
    Time
}

public enum MobileHorizontalAlignment
{
    Start,
    Centre,
    End,
    Fill
}

public enum MobileKeyboardClassification
{
    /// <summary>
    /// None is the zero member, so a default MobileKeyboardClassification holds it.
    /// </summary>
    None,
    Docked,
    Local
}

public enum MobileLayoutArrangement
{
    /// <summary>
    /// Empty is the zero member and is therefore the default arrangement.
    /// </summary>
    Empty,
    Compact,
    Columns
}

public enum MobileLayoutControlType
{
    Button,
    Label,
    TextField,
    TextArea,
    SearchField,
    ToggleSwitch,
    Slider,
    ProgressBar,
    TimePicker,
    DatePicker,
    ColourPicker,
    ListBox,
    ImageViewer,
    Canvas,
    Expander,
    TreeView,
    PopupMenu,
    MarkdownViewer,
    Timer
}

public enum MobileLayoutDirection
{
    LeftToRight,
    RightToLeft
}

public enum MobileLayoutGroupSlot
{
    Primary,
    Secondary
}

public enum MobileNavigationBarPlacement
{
    Horizontal,
    Right,
    Left
}

public enum MobileNavigationNodeKind
{
    Content,
    Navigation,
    Tabs
}

public enum MobilePreviewCommandKind
{
    Rotate,
    ToggleKeyboard,
    SelectDevice,
    ToggleAppearance
}

public enum MobileWidthMode
{
    Intrinsic,
    Fill,
    Preferred
}
