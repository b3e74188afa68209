/*
 * Measures Avalonia controls for the mobile arrangement and holds the mutable per-control state
 * that feeds their visuals. Intrinsic measures every control at a fixed 1024 width with unbounded
 * height to get its content width and presence flags. Heights then walks a width plan and measures
 * each planned control at its assigned width to record desired heights. MobileControlState keeps
 * one live control's properties and copies them into a visual-state record through Snapshot. The
 * Snapshot*Write variants override one value on that copy and set its matching revision.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Layout;
using Telsaren.VM;
using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

/// <summary>Measures visual-tree roots with the 0.10 mobile layout contract.</summary>
public static class MobileControlMeasurements
{
    /// <summary>Returns intrinsic content widths indexed by stable control id.</summary>
    public static Dictionary<Guid, MobileControlIntrinsic> Intrinsic(
        IReadOnlyDictionary<Guid, Control> controls,
        Func<Control,bool>? arrangementHidden = null)
    {
        // Each entry pairs the content width with flags for presence, focus or gesture
        // reachability, keyboard focusability and expansion.
        var result = new Dictionary<Guid, MobileControlIntrinsic>();
        foreach ((var id, var control) in controls)
        {
            // Avalonia measures an invisible control as zero size, so a control that the callback
            // reports as hidden only by arrangement is shown for the duration of Measure. A
            // control that is already visible, or has no callback, is measured as it stands.
            var restore = !control.IsVisible && arrangementHidden?.Invoke(control) == true;
            if (restore) control.IsVisible = true;
            // The width is capped at 1024 and the height is unbounded. A label wanting 300×40
            // reports 300, and one wanting 1500 reports at most 1024 if it honours the constraint.
            control.Measure(new(1024, Double.PositiveInfinity));
            var width = Math.Max(0, control.DesiredSize.Width);
            // Visibility is put back before the flags are built, so the IsVisible read below sees
            // the control's original state.
            if (restore) control.IsVisible = false;
            // A list with no projected rows, or a tree with zero visible rows, counts as absent
            // even when it is visible.
            var contentAbsent = control is MobileListBoxView list && !list.HasProjectedRows ||
                                control is MobileTreeViewView tree && tree.VisibleRows == 0;
            // Presence is true for visible or arrangement-hidden controls that have content. The
            // callback runs a second time here for controls that are not visible. The last flag is
            // true for every non-expander and follows IsExpanded for expanders.
            result[id] = new(width, (control.IsVisible || arrangementHidden?.Invoke(control) == true) && !contentAbsent,
                control.Focusable ? true : control is MobileLabelView { HasGestureHandlers: true },
                control.Focusable && control.IsEnabled, control is not MobileExpanderView expander || expander.IsExpanded);
        }
        return result;
    }

    /// <summary>Measures visual-tree roots at planner-chosen widths and records their desired heights.</summary>
    public static Dictionary<Guid, MobileControlHeight> Heights(MobileArrangementWidthPlan plan, IReadOnlyDictionary<Guid,Control> controls)
    {
        // Cell and expander controls are written through the indexer, so repeated ids overwrite
        // each other. Plain rows use Add, which throws ArgumentException if their id was already
        // recorded.
        var measured = new Dictionary<Guid, MobileControlHeight>();
        foreach (var row in plan.Rows)
        {
            // A row with a reserved height is skipped entirely, and none of its controls are
            // measured.
            if (row.ReservedHeight is not null) continue;
            var cells = row.Cells;
            // A row with cells measures each cell. A cell is either a column of nested children or
            // a single control at the cell's own width.
            if (cells is { Count: > 0 })
            {
                foreach (var cell in cells)
                    if (cell.Column is { } column)
                    {
                        // A column with a reserved height is skipped as a whole. Otherwise each
                        // child without a reserved height is measured, and a child row measures
                        // each of its cells. Cells is assumed to be non-null whenever IsRow is
                        // true.
                        if (column.ReservedHeight is null) foreach (var child in column.Children)
                        {
                            if (child.ReservedHeight is not null) continue;
                            if (child.IsRow) foreach (var rowCell in child.Cells!) Measure(rowCell.ControlId, rowCell.Width);
                            else Measure(child.ControlId, child.Width);
                        }
                    }
                    else Measure(cell.ControlId, cell.Width);
                // This continue keeps cell rows out of the expander and plain-row paths below.
                continue;
            }
            if (row.Expander is { } expander)
            {
                // The expander header is measured at the full row frame width before its children
                // are measured at their planned widths.
                Measure(row.ControlId, row.WidthFrame.Width);
                if (expander.Children is { Count: > 0 } children) foreach (var child in children)
                {
                    if (child.ReservedHeight is not null) continue;
                    if (child.IsRow) foreach (var rowCell in child.Cells!) Measure(rowCell.ControlId, rowCell.Width);
                    else Measure(child.ControlId, child.Width);
                }
                continue;
            }
            // A plain row measures its single control at the frame width. A missing id throws
            // KeyNotFoundException.
            var control = controls[row.ControlId];
            control.Measure(new(row.WidthFrame.Width, Double.PositiveInfinity));
            measured.Add(row.ControlId, new(row.WidthFrame.Width,
                Math.Max(0, control.DesiredSize.Height)));
        }
        return measured;

        // Measures a control with unbounded height and records its width and height, with negative
        // heights clamped to 0. It reads the same controls dictionary, so an absent id throws.
        void Measure(Guid id, double width)
        {
            var control = controls[id];
            control.Measure(new(width, Double.PositiveInfinity));
            measured[id] = new(width, Math.Max(0, control.DesiredSize.Height));
        }
    }
}
/// <summary>Ephemeral native state for one mobile arrangement control.</summary>
public sealed class MobileControlState
{
    // Stable identity for the native registry/live delivery. It is not persisted
    // as layout data and goes away with the page container.
    public Guid InstanceId { get; } = Guid.NewGuid();
    public required TelsarenInstance Instance { get; init; }
    public required MobileLayoutControlType Type { get; init; }
    // Authoring id that owns this live control. It is not the index among the page's Control definitions.
    public Guid? LayoutId { get; internal set; }
    /// <summary>
    /// PageId is copied into every snapshot as the first field.
    /// </summary>
    public Guid PageId { get; internal set; }
    public string Name = "";
    public bool Enabled = true;
    public bool Visible = true;
    public Value Tag = Value.NothingValue;
    public string AccessibleName = "";
    public string AccessibleHint = "";
    public string Text = "";
    public int TextStyle;
    public int TextAlignment;
    public bool Multiline = true;
    public string PlaceholderText = "";
    public bool Password;
    /// <summary>
    /// A control is live only when it is both enabled and visible. A hidden but enabled control
    /// does not qualify.
    /// </summary>
    public bool LiveForDelivery => Enabled && Visible;
    public bool ReadOnly;
    public int MaximumCharactersAllowed;
    public int KeyboardType;
    public int ReturnKey;
    public bool ClearOnReturn;
    public long? TextColour;
    public int Symbol;
    public int SymbolPosition;
    public string CommittedText = "";
    public MobileValueBinding<string>? TextBinding;
    public bool Checked;
    public MobileValueBinding<bool>? CheckedBinding;
    public double SliderValue;
    public double SliderMinimum;
    public double SliderMaximum = 100;
    public MobileValueBinding<double>? ValueBinding;
    public double ProgressValue;
    public double ProgressMinimum;
    public double ProgressMaximum = 100;
    public bool ProgressIndeterminate;
    public TimeSpan TimeValue;
    public MobileValueBinding<TimeSpan>? TimeBinding;
    public bool TimeUse24HourClock = true;
    public int TimeMinuteIncrement = 1;
    public DateTime DateValue;
    public MobileValueBinding<DateTime>? DateBinding;
    public long ColourValue = 0xffffffff;
    public bool ColourShowAlpha = true;
    public int ColourView;
    public int ColourPalette;
    public MobileValueBinding<long>? ColourBinding;
    public IReadOnlyList<string> ListRows = Array.Empty<string>();
    /// <summary>
    /// Starts at -1, which lies outside any valid row index.
    /// </summary>
    public int ListSelectedIndex = -1;
    public TelsarenArray? ListRowTags;   // parallel per-row annotation
    public TelsarenArray? ListRowIcons;  // parallel per-row secondary icon
    public IReadOnlyList<MobileListRowSnapshot> ListRowDetails = Array.Empty<MobileListRowSnapshot>();
    public MobileValueBinding<int>? SelectionBinding;
    public bool IsExpanded;
    public MobileValueBinding<bool>? ExpandedBinding;
    public List<MobileTreeViewNodeState> TreeRoots = new();  // native tree nodes; never persisted layout data
    /// <summary>
    /// Starts true, so the first EnsureTreeSnapshot call always projects TreeRoots.
    /// </summary>
    internal bool TreeSnapshotDirty = true;                  // projection cache invalidated only by node mutations
    public Guid? TreeSelectedNodeId;
    public MobileValueBinding<Guid?>? TreeSelectionBinding;
    internal MobileTreeNodeSnapshot? TreeSnapshot;           // cached projection
    public MobileImagePayload? ImagePayload;
    public Value Image = Value.NothingValue;                  // stored field; settled into ImagePayload
    public int ImageStretch = 2;
    public int ImageAlignment;
    public string AlternativeText = "";
    public double CanvasWidth;
    public double CanvasHeight;
    public double CanvasPreferredHeight = 200;
    public double TextPreferredHeight = 110;
    public bool SearchHasClearButton = true;
    public double CanvasScale = 1;
    public bool CanvasAllowFocus;
    public bool CanvasAllowFocusRing = true;
    public Value CanvasBackdrop = Value.NothingValue;
    public int CanvasBackdropStretch = 2;
    // Early first frame, then only actual dirty invalidations. Not an animation/timer loop.
    public bool CanvasPaintPending = true;
    internal MobilePictureState? CanvasFrame;
    public MobileImagePayload? CanvasPayload; // decoded backdrop
    public long CanvasPresentationGeneration = -1; // last pixels committed to the visual (-1: none).
    public bool CanvasPainting;              // async paint queued/executing — at most one per canvas
    public bool CanvasPaintQueued;           // one more paint requested while actively painting (coalesced too)
    public bool Focused;
    public bool Opened;
    /// <summary>
    /// True only for canvases that have at least one handler for TouchPressed, TouchMoved or
    /// TouchReleased.
    /// </summary>
    public bool TracksTouch => Type == MobileLayoutControlType.Canvas &&
        (HasHandlers("TouchPressed") || HasHandlers("TouchMoved") || HasHandlers("TouchReleased"));

    /// <summary>
    /// Math.Clamp throws ArgumentException when the minimum exceeds the maximum. A minimum of 50
    /// with a maximum of 10 therefore fails on any value instead of clamping.
    /// </summary>
    public double ClampSliderValue(double value) => Math.Clamp(value, SliderMinimum, SliderMaximum);
    public double ClampProgressValue(double value) => Math.Clamp(value, ProgressMinimum, ProgressMaximum);
    // Base label fallback is Text → Name; the image viewer overrides to
    // AlternativeText → Text → Name.
    private string EffectiveAccessibleName => AccessibleName.Length > 0 ? AccessibleName :
        (Type == MobileLayoutControlType.ImageViewer && AlternativeText.Length > 0 ? AlternativeText : (Text.Length > 0 ? Text : Name));

    public bool HasGestureHandlers => Type == MobileLayoutControlType.Label
        && (HasHandlers("Tapped") || HasHandlers("LongPressed"));

    /// <summary>
    /// Every type other than Label looks up the Canvas event name. The result is true only when the
    /// field exists, is an array, and holds at least one entry.
    /// </summary>
    private bool HasHandlers(string name) => Instance.TryGetField(EventRuntimeNames.EventField(Type == MobileLayoutControlType.Label ? "Label" : "Canvas", name), out var field)
        && field.IsArray && field.AsArray.Count > 0;

    /// <summary>
    /// Scalar fields are copied by value, but ListRows and ListRowDetails are passed by reference,
    /// so later changes to those list objects show through. Building the snapshot can also refresh
    /// the cached tree projection.
    /// </summary>
    public MobileControlVisualState Snapshot() => new(
        PageId, InstanceId, Text, TextStyle, TextAlignment, Multiline, Enabled, Visible,
        EffectiveAccessibleName, AccessibleHint, PlaceholderText, Password, ReadOnly, MaximumCharactersAllowed, KeyboardType, ReturnKey,
        null, Checked, SliderValue, SliderMinimum, SliderMaximum, null, null,
        ImagePayload, ImageStretch, ImageAlignment, AlternativeText,
        HasGestureHandlers, CanvasPreferredHeight,
        CanvasAllowFocus, CanvasAllowFocusRing, CanvasPayload, CanvasBackdropStretch)
    { ClearOnReturn = ClearOnReturn, TextColour = TextColour, Symbol = Symbol, SymbolPosition = SymbolPosition,
      ProgressValue = ProgressValue, ProgressMinimum = ProgressMinimum, ProgressMaximum = ProgressMaximum, ProgressIndeterminate = ProgressIndeterminate,
      TimeValue = TimeValue, TimeUse24HourClock = TimeUse24HourClock, TimeMinuteIncrement = TimeMinuteIncrement, DateValue = DateValue,
      ListRows = ListRows, ListRowDetails = ListRowDetails, ListSelectedIndex = ListSelectedIndex, ColourValue = ColourValue, ColourShowAlpha = ColourShowAlpha, ColourView = ColourView, ColourPalette = ColourPalette, Expanded = IsExpanded, Tree = EnsureTreeSnapshot(), TreeSelectedNodeId = TreeSelectedNodeId, TextPreferredHeight = TextPreferredHeight, TracksTouch = TracksTouch, HasClearButton = SearchHasClearButton };

    /// <summary>
    /// Each write variant builds a full snapshot, then replaces one value and sets only that
    /// value's revision. The other revisions keep whatever Snapshot leaves in them.
    /// </summary>
    public MobileControlVisualState SnapshotTextWrite(string text, long revision) => Snapshot() with { Text = text, TextRevision = revision };
    public MobileControlVisualState SnapshotCheckedWrite(bool isChecked, long revision) => Snapshot() with { Checked = isChecked, CheckedRevision = revision };
    public MobileControlVisualState SnapshotValueWrite(double value, long revision) => Snapshot() with { SliderValue = value, ValueRevision = revision };
    public MobileControlVisualState SnapshotTimeWrite(TimeSpan time, long revision) => Snapshot() with { TimeValue = time, TimeRevision = revision };
    public MobileControlVisualState SnapshotDateWrite(DateTime date, long revision) => Snapshot() with { DateValue = date, DateRevision = revision };
    public MobileControlVisualState SnapshotSelectionWrite(int index, long revision) => Snapshot() with { ListSelectedIndex = index, SelectionRevision = revision };
    public MobileControlVisualState SnapshotColourWrite(long colour, long revision) => Snapshot() with { ColourValue = colour, ColourRevision = revision };
    public MobileControlVisualState SnapshotExpandedWrite(bool isExpanded, long revision) => Snapshot() with { Expanded = isExpanded, ExpandedRevision = revision };
    public MobileControlVisualState SnapshotTreeSelectionWrite(Guid? nodeId, long revision) => Snapshot() with { TreeSelectedNodeId = nodeId, TreeSelectionRevision = revision };
    internal MobileTreeNodeSnapshot? EnsureTreeSnapshot()
    {
        // Controls that are not trees return null and leave the cache untouched.
        if (Type is not MobileLayoutControlType.TreeView) return null;
        if (TreeSnapshotDirty)
        {
            // Projection runs only while the dirty flag is set. Repeated snapshots with no node
            // mutations reuse the same cached object.
            TreeSnapshot = MobileTreeViewNodeState.Project(TreeRoots);
            TreeSnapshotDirty = false;
        }
        return TreeSnapshot;
    }

    /// <summary>
    /// Any type not listed here maps to TextField, including values outside the named cases.
    /// </summary>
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
        _ => MobileInputSourceKind.TextField
    };
}
