/*
 * Declares the shared vocabulary for mobile input and controls: input kinds, owners and phases,
 * the kinds of control that raise input, gesture kinds, list-row actions, slider observation
 * kinds, return-key codes, text-field return sources and reasons for cancelling input. Return keys
 * are int constants bounded by their Maximum rather than an enum.
 */
using Telsaren.Mobile.Layout;
using Telsaren.Mobile;
using Avalonia;

namespace Telsaren.StdLib.Mobile;

public enum MobileInputKind
{
    Touch,
    Pointer,
    Stylus,
    Keyboard,
    Accessibility,
    Automated
}

/// <summary>
/// None is the first member, so a default MobileInputOwner value is None.
/// </summary>
public enum MobileInputOwner
{
    None,
    Pending,
    Tap,
    LongPress,
    Scroll,
    Drag,
    Compatibility
}

public enum MobileInputPhase
{
    Began,
    Moved,
    Ended
}

public enum MobileInputSourceKind
{
    Page,
    Label,
    ImageViewer,
    Button,
    ToggleSwitch,
    Slider,
    ProgressBar,
    TimePicker,
    DatePicker,
    ColourPicker,
    ListBox,
    TextField,
    Canvas,
    Expander,
    TreeView,
    PopupMenu,
    Link,
    ListRow
}

public enum MobileGestureKind
{
    Tapped,
    LongPressed,
    DoublePressed,
    TouchPressed,
    TouchMoved,
    TouchReleased
}

public enum MobileListRowAction
{
    Pressed,
    Completion,
    Detail,
    Swipe
}

public enum MobileSliderObservationKind
{
    Ordinary,
    Tracking,
    Terminal
}

public static class MobileTextColours
{
    public const long DefaultReport = unchecked(0xFF000000L);
}

public static class MobileReturnKeys
{
    public const int Default = 0;
    public const int Done = 1;
    public const int Go = 2;
    public const int Next = 3;
    public const int Search = 4;
    public const int Send = 5;
    /// <summary>
    /// Aliases Send, the highest code, so valid return keys run 0 through 5; a key added after Send
    /// must move this alias.
    /// </summary>
    public const int Maximum = Send;
}

public enum MobileTextFieldReturnSource
{
    Key,
    AccessoryDone
}

/// <summary>
/// Each member names a distinct reason why an in-progress input is abandoned before it ends
/// normally.
/// </summary>
public enum MobileInputCancellationReason
{
    CaptureLoss,
    OsInterruption,
    Backgrounded,
    PageReplacement,
    Disposal,
    SecondContact,
    CoordinateSpace,
    DebuggerPause,
    ReleasedOutside
}
