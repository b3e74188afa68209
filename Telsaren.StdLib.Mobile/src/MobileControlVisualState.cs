/*
 * Holds the display state of one control on a page as an immutable positional record, keyed by
 * PageId and ControlId, with fields for text, sliders, images, canvases, progress, time, date,
 * lists, colours, trees and other control kinds side by side. Defaulted parameters let a caller
 * set only the fields its control uses, while the rest keep defaults such as a 0 to 100 slider and
 * progress range and a list selection of -1.
 */
using System.Collections.Generic;
using System;
using Telsaren.Runtime.UI;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Record equality compares every field, including Borderless and Markdown, and compares list, tree
/// and payload fields with their own Equals, which for ordinary list types is by reference. A with
/// expression makes a shallow copy of all other fields. Deconstruct covers only the positional
/// parameters.
/// </summary>
public sealed record MobileControlVisualState(
    Guid PageId,
    Guid ControlId,
    string Text,
    int TextStyle,
    int TextAlignment,
    bool Multiline,
    bool Enabled,
    bool Visible,
    string AccessibleName,
    string AccessibleHint,
    string PlaceholderText = "",
    bool Password = false,
    bool ReadOnly = false,
    int MaximumCharactersAllowed = 0,
    int KeyboardType = 0,
    int ReturnKey = 0,
    long? TextRevision = null,
    bool Checked = false,
    double SliderValue = 0,
    double SliderMinimum = 0,
    double SliderMaximum = 100,
    long? CheckedRevision = null,
    long? ValueRevision = null,
    MobileImagePayload? ImagePayload = null,
    int ImageStretch = 2,
    int ImageAlignment = 0,
    string AlternativeText = "",
    bool HasGestureHandlers = false,
    double CanvasPreferredHeight = 200,
    bool CanvasAllowFocus = false,
    bool CanvasAllowFocusRing = true,
    MobileImagePayload? CanvasPayload = null,
    int CanvasBackdropStretch = 2,
    long? TextColour = null,
    int Symbol = 0,
    int SymbolPosition = 0,
    double ProgressValue = 0,
    double ProgressMinimum = 0,
    double ProgressMaximum = 100,
    bool ProgressIndeterminate = false,
    TimeSpan TimeValue = default,
    long? TimeRevision = null,
    bool TimeUse24HourClock = true,
    int TimeMinuteIncrement = 1,
    DateTime DateValue = default,
    long? DateRevision = null,
    IReadOnlyList<string>? ListRows = null,
    int ListSelectedIndex = -1,
    long? SelectionRevision = null,
    long ColourValue = unchecked((long)0xFFFFFFFFuL),
    bool ColourShowAlpha = true,
    int ColourView = 0,
    int ColourPalette = 0,
    long? ColourRevision = null,
    bool Expanded = false,
    long? ExpandedRevision = null,
    MobileTreeNodeSnapshot? Tree = null,
    Guid? TreeSelectedNodeId = null,
    long? TreeSelectionRevision = null,
    double TextPreferredHeight = 110,
    bool TracksTouch = false,
    bool HasClearButton = true,
    IReadOnlyList<MobileListRowSnapshot>? ListRowDetails = null,
    bool ClearOnReturn = false)
{
    /// <summary>A button drawn without its border.</summary>
    public bool Borderless { get; init; }
    /// <summary>The content of a MarkdownViewer; null for other controls.</summary>
    internal MobileMarkdownContent? Markdown { get; init; }
}
