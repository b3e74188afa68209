/*
 * Keeps one mutable record per native control, with a single flat set of fields covering every
 * control type, and turns it into immutable MobileControlVisualState snapshots for the UI.
 * Snapshot copies the current fields, resolves the accessible name through a fallback chain, reads
 * handler presence from the Telsaren instance's event fields, and rebuilds the tree projection
 * only when it is marked dirty. The Snapshot...Write methods take such a snapshot and overlay one
 * newly written value with its revision, leaving the record itself unchanged. SourceOf maps a
 * control type to its input source kind; text areas and any unlisted type fall back to the text
 * field source.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Telsaren.Mobile.Layout;
using Telsaren.VM;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Mutable platform mirror of one native control. The Telsaren instance remains
/// the authoritative program state; this small record is the UI-thread copy
/// Avalonia controls are bound to.
/// </summary>
public sealed class MobileControlState
{
    /// <summary>The deepest nesting a TreeView accepts (a root is level 0).</summary>
    public const int TreeViewMaximumDepth = 32;
    /// <summary>Platform-independent process identity.</summary>
    public Guid InstanceId { get; } = Guid.NewGuid();
    /// <summary>
    /// Event handler arrays are looked up on this instance by field name, so the gesture and touch
    /// flags depend on what it holds at the moment a snapshot is taken.
    /// </summary>
    public required TelsarenInstance Instance { get; init; }
    public required MobileLayoutControlType Type { get; init; }
    /// <summary>
    /// Both layout and page identity can be reassigned only from within this assembly.
    /// </summary>
    public Guid? LayoutId { get; internal set; }
    /// <summary>Page owning this retained control.</summary>
    public Guid PageId { get; internal set; }
    /// <summary>
    /// Name is the last accessible-name fallback, after an explicit accessible name, image
    /// alternative text and Text.
    /// </summary>
    public string Name = "";
    public bool Enabled = true;
    public bool Visible = true;
    public Value Tag = Value.NothingValue;
    public string AccessibleName = "";
    public string AccessibleHint = "";
    public string Text = "";
    public MobileValueBinding<string> TextBinding;
    /// <summary>
    /// Stored as the integer value of Avalonia's FontStyle, starting at Normal.
    /// </summary>
    public int TextStyle = (int)FontStyle.Normal;
    public int TextAlignment = 0;
    /// <summary>
    /// Multiline starts true, so a text control is multi-line until told otherwise.
    /// </summary>
    public bool Multiline = true;
    public string PlaceholderText = "";
    public bool Password;
    public bool ReadOnly;
    public int MaximumCharactersAllowed;
    public int KeyboardType;
    public int ReturnKey;
    /// <summary>True while the control is both enabled and visible.</summary>
    public bool LiveForDelivery => Enabled && Visible;
    public bool ClearOnReturn;
    /// <summary>
    /// Null when no text colour is set; it is copied into snapshots unchanged.
    /// </summary>
    public long? TextColour;
    /// <summary>Control-local sentinel for this text value.</summary>
    public string CommittedText = "";
    public int Symbol;
    public int SymbolPosition;
    public bool Borderless;
    public bool Checked;
    public MobileValueBinding<bool> CheckedBinding;
    /// <summary>Slider committed value.</summary>
    public double SliderValue;
    public double SliderMinimum;
    /// <summary>
    /// With SliderMinimum at 0, the default range is 0 to 100, and ClampSliderValue enforces it.
    /// </summary>
    public double SliderMaximum = 100;
    public MobileValueBinding<double> ValueBinding;
    /// <summary>Progress display value.</summary>
    public double ProgressValue;
    public double ProgressMinimum;
    /// <summary>
    /// The progress display uses the same default range of 0 to 100.
    /// </summary>
    public double ProgressMaximum = 100;
    public bool ProgressIndeterminate;
    /// <summary>Time committed value.</summary>
    public TimeSpan TimeValue;
    public MobileValueBinding<TimeSpan> TimeBinding;
    public bool TimeUse24HourClock = true;
    /// <summary>
    /// The time picker defaults to a 24-hour clock in steps of one minute.
    /// </summary>
    public int TimeMinuteIncrement = 1;
    /// <summary>Day committed value.</summary>
    public DateTime DateValue;
    public MobileValueBinding<DateTime> DateBinding;
    /// <summary>Colour committed value as an unsigned ARGB integer widened to 64 bits.</summary>
    public long ColourValue = 0xFFFFFFFF;
    public bool ColourShowAlpha = true;
    public int ColourView;
    public int ColourPalette;
    public MobileValueBinding<long> ColourBinding;
    /// <summary>Complete list display text.</summary>
    public IReadOnlyList<string> ListRows = Array.Empty<string>();
    /// <summary>
    /// Starts at -1, below any valid row index.
    /// </summary>
    public int ListSelectedIndex = -1;
    public MobileValueBinding<int> SelectionBinding;
    public TelsarenArray ListRowTags, ListRowIcons;
    public IReadOnlyList<MobileListRowSnapshot> ListRowDetails = Array.Empty<MobileListRowSnapshot>();
    /// <summary>
    /// Changes to these roots reach snapshots only after TreeSnapshotDirty is set back to true,
    /// because the cached projection is reused otherwise.
    /// </summary>
    public List<MobileTreeViewNodeState> TreeRoots = new();
    public Guid? TreeSelectedNodeId;
    public MobileValueBinding<Guid?> TreeSelectionBinding;
    /// <summary>
    /// Starts true, so the first EnsureTreeSnapshot call builds the projection.
    /// </summary>
    internal bool TreeSnapshotDirty = true;
    internal MobileTreeNodeSnapshot TreeSnapshot;
    /// <summary>Projects the mutable tree into a cached snapshot when it has changed; null for non-tree controls.</summary>
    internal MobileTreeNodeSnapshot EnsureTreeSnapshot()
    {
        // A non-tree control returns null without building or touching the cache.
        if (Type != MobileLayoutControlType.TreeView) return null;
        if (TreeSnapshotDirty)
        {
            // The flag is cleared only after Project returns, so if projection throws, the next
            // call tries again.
            TreeSnapshot = MobileTreeViewNodeState.Project(TreeRoots);
            TreeSnapshotDirty = false;
        }
        return TreeSnapshot;
    }
    public bool IsExpanded;
    public MobileValueBinding<bool> ExpandedBinding;
    /// <summary>Object-owned image value; the payload is its decoded form.</summary>
    public Value Image = Value.NothingValue;
    /// <summary>
    /// ImagePayload is copied into every snapshot, while the Image value itself is not.
    /// </summary>
    public MobileImagePayload ImagePayload;
    /// <summary>
    /// Stored as the integer value of Avalonia's Stretch, starting at Uniform; the canvas backdrop
    /// stretch uses the same default.
    /// </summary>
    public int ImageStretch = (int)Stretch.Uniform;
    public int ImageAlignment = 0;
    public string AlternativeText = "";
    public double CanvasWidth;
    public double CanvasHeight;
    /// <summary>
    /// These default preferred heights for canvas and text content are copied into each snapshot.
    /// </summary>
    public double CanvasPreferredHeight = 200;
    public double TextPreferredHeight = 110;
    /// <summary>Markdown content properties.</summary>
    internal MobileMarkdownContent Markdown = new("", 200, true, true, 0, false, 0, false);
    public bool SearchHasClearButton = true;
    public double CanvasScale = 1;
    public bool CanvasAllowFocus;
    public bool CanvasAllowFocusRing = true;
    /// <summary>
    /// Only the backdrop's stretch goes into snapshots; this value itself does not.
    /// </summary>
    public Value CanvasBackdrop = Value.NothingValue;
    public int CanvasBackdropStretch = (int)Stretch.Uniform;
    /// <summary>Retained canvas picture state.</summary>
    internal MobilePictureState CanvasFrame;
    /// <summary>
    /// The canvas payload travels in snapshots next to the image payload.
    /// </summary>
    public MobileImagePayload CanvasPayload;
    public long CanvasPresentationGeneration = -1;
    /// <summary>
    /// True while Telsaren state changed but no presented frame has adopted it yet.
    /// </summary>
    public bool CanvasPaintPending = true;
    public bool CanvasPainting;
    /// <summary>Dispatcher has been queued, but has not yet consumed the flag.</summary>
    public bool CanvasPaintQueued;
    public bool Focused;
    public bool Opened;

    /// <summary>Clamp an Telsaren numeric write to the current governing range.</summary>
    public double ClampSliderValue(double value) =>
        Math.Clamp(value, SliderMinimum, SliderMaximum);
    /// <summary>
    /// Math.Clamp throws ArgumentException when the minimum exceeds the maximum; with the default 0
    /// to 100 range, 150 becomes 100 and -5 becomes 0, just as for ClampSliderValue above.
    /// </summary>
    public double ClampProgressValue(double value) =>
        Math.Clamp(value, ProgressMinimum, ProgressMaximum);

    /// <summary>Explicit accessibility name, else alt/text/name fallback.</summary>
    private string EffectiveAccessibleName => AccessibleName.Length > 0
        ? AccessibleName
        : Type == MobileLayoutControlType.ImageViewer && AlternativeText.Length > 0
            ? AlternativeText
            : Text.Length > 0
                ? Text
                : Name;
    /// <summary>Label gesture declaration, independent of Focusable.</summary>
    public bool HasGestureHandlers => Type == MobileLayoutControlType.Label && (
        HasHandlers(EventRuntimeNames.EventField("Label", "Tapped")) ||
        HasHandlers(EventRuntimeNames.EventField("Label", "LongPressed")));

    /// <summary>True when a canvas declares any touch handler.</summary>
    public bool TracksTouch => Type == MobileLayoutControlType.Canvas && (
        HasHandlers(EventRuntimeNames.EventField("Canvas", "TouchPressed")) ||
        HasHandlers(EventRuntimeNames.EventField("Canvas", "TouchMoved")) ||
        HasHandlers(EventRuntimeNames.EventField("Canvas", "TouchReleased")));

    /// <summary>Interpreter keeps empty arrays for absent handlers.</summary>
    private bool HasHandlers(string name) =>
        Instance.TryGetField(name, out var handlers) && handlers.IsArray && handlers.AsArray.Count > 0;

    /// <summary>
    /// Builds a fresh visual state from the current fields on every call. The accessible name
    /// passed is the explicit one, else the alternative text for an image viewer, else Text, else
    /// Name; for example, an image viewer with an empty AccessibleName and AlternativeText "Logo"
    /// is announced as "Logo". The call may rebuild the cached tree projection. Tree is null for
    /// non-tree controls, and Markdown is passed only for markdown viewers.
    /// </summary>
    public MobileControlVisualState Snapshot() => new(
        PageId, InstanceId, Text, TextStyle, TextAlignment, Multiline, Enabled, Visible,
        EffectiveAccessibleName, AccessibleHint, PlaceholderText, Password, ReadOnly,
        MaximumCharactersAllowed, KeyboardType, ReturnKey, null,
        Checked, SliderValue, SliderMinimum, SliderMaximum, null, null, ImagePayload,
        ImageStretch, ImageAlignment, AlternativeText,
        HasGestureHandlers, CanvasPreferredHeight, CanvasAllowFocus, CanvasAllowFocusRing, CanvasPayload,
        CanvasBackdropStretch, null, 0, 0, 0, 0)
    {
        ClearOnReturn = ClearOnReturn,
        TextColour = TextColour,
        Symbol = Symbol,
        SymbolPosition = SymbolPosition,
        Borderless = Borderless,
        ProgressValue = ProgressValue,
        ProgressMinimum = ProgressMinimum,
        ProgressMaximum = ProgressMaximum,
        ProgressIndeterminate = ProgressIndeterminate,
        TimeValue = TimeValue,
        TimeUse24HourClock = TimeUse24HourClock,
        TimeMinuteIncrement = TimeMinuteIncrement,
        DateValue = DateValue,
        ListRows = ListRows,
        ListRowDetails = ListRowDetails,
        ListSelectedIndex = ListSelectedIndex,
        ColourValue = ColourValue,
        ColourShowAlpha = ColourShowAlpha,
        ColourView = ColourView,
        ColourPalette = ColourPalette,
        Expanded = IsExpanded,
        Tree = EnsureTreeSnapshot(),
        TreeSelectedNodeId = TreeSelectedNodeId,
        TextPreferredHeight = TextPreferredHeight,
        TracksTouch = TracksTouch,
        HasClearButton = SearchHasClearButton,
        Markdown = Type == MobileLayoutControlType.MarkdownViewer ? Markdown : null,
    };

    /// <summary>Writeback snapshot under the write's same-tick serial.</summary>
    public MobileControlVisualState SnapshotTextWrite(string text, long revision) =>
        Snapshot() with { Text = text, TextRevision = revision };
    /// <summary>
    /// Each write variant takes a full Snapshot and uses a with-expression to replace one value and
    /// its revision. For example, with Checked false, SnapshotCheckedWrite(true, 7) yields Checked
    /// true and CheckedRevision 7, while this record's Checked field stays false.
    /// </summary>
    public MobileControlVisualState SnapshotCheckedWrite(bool isChecked, long revision) =>
        Snapshot() with { Checked = isChecked, CheckedRevision = revision };
    public MobileControlVisualState SnapshotValueWrite(double value, long revision) =>
        Snapshot() with { SliderValue = value, ValueRevision = revision };
    public MobileControlVisualState SnapshotTimeWrite(TimeSpan time, long revision) =>
        Snapshot() with { TimeValue = time, TimeRevision = revision };
    public MobileControlVisualState SnapshotDateWrite(DateTime date, long revision) =>
        Snapshot() with { DateValue = date, DateRevision = revision };
    public MobileControlVisualState SnapshotSelectionWrite(int index, long revision) =>
        Snapshot() with { ListSelectedIndex = index, SelectionRevision = revision };
    public MobileControlVisualState SnapshotColourWrite(long colour, long revision) =>
        Snapshot() with { ColourValue = colour, ColourRevision = revision };
    public MobileControlVisualState SnapshotExpandedWrite(bool isExpanded, long revision) =>
        Snapshot() with { Expanded = isExpanded, ExpandedRevision = revision };
    /// <summary>
    /// The node id is nullable, so a write can also carry a null selection with its revision.
    /// </summary>
    public MobileControlVisualState SnapshotTreeSelectionWrite(Guid? nodeId, long revision) =>
        Snapshot() with { TreeSelectedNodeId = nodeId, TreeSelectionRevision = revision };

    /// <summary>Map public catalogue kinds to the build contract's six sources.</summary>
    public static MobileInputSourceKind SourceOf(MobileLayoutControlType type) => type switch
    {
        MobileLayoutControlType.Button => MobileInputSourceKind.Button,
        MobileLayoutControlType.Label => MobileInputSourceKind.Label,
        MobileLayoutControlType.ImageViewer => MobileInputSourceKind.ImageViewer,
        MobileLayoutControlType.Canvas => MobileInputSourceKind.Canvas,
        MobileLayoutControlType.ToggleSwitch => MobileInputSourceKind.ToggleSwitch,
        MobileLayoutControlType.Slider => MobileInputSourceKind.Slider,
        MobileLayoutControlType.ProgressBar => MobileInputSourceKind.ProgressBar,
        MobileLayoutControlType.TimePicker => MobileInputSourceKind.TimePicker,
        MobileLayoutControlType.DatePicker => MobileInputSourceKind.DatePicker,
        MobileLayoutControlType.ColourPicker => MobileInputSourceKind.ColourPicker,
        MobileLayoutControlType.ListBox => MobileInputSourceKind.ListBox,
        MobileLayoutControlType.PopupMenu => MobileInputSourceKind.PopupMenu,
        MobileLayoutControlType.Expander => MobileInputSourceKind.Expander,
        MobileLayoutControlType.TreeView => MobileInputSourceKind.TreeView,

        MobileLayoutControlType.TextField => MobileInputSourceKind.TextField,
        MobileLayoutControlType.TextArea => MobileInputSourceKind.TextField,
        _ => MobileInputSourceKind.TextField,
    };
}
