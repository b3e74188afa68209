using System;
using System.Collections.Generic;

namespace Telsaren.StdLib.Mobile;

/// <summary>Native outline item prepared by the generated app from an Object tree.</summary>
public sealed record MobileTreeNodeSnapshot(
    Guid Id,
    string Text,
    bool Expanded,
    IReadOnlyList<MobileTreeNodeSnapshot> Children,
    MobileImagePayload? Icon = null);

/// <summary>Native list row prepared by the generated app from an Object list.</summary>
public sealed record MobileListRowSnapshot(
    Guid Id,
    string Text,
    string SecondaryText = "",
    string Section = "",
    MobileImagePayload? Icon = null,
    bool Completed = false,
    bool CompletionVisible = false,
    bool DetailVisible = false,
    bool FullSwipeEnabled = false,
    IReadOnlyList<MobileListRowActionSnapshot>? LeadingActions = null,
    IReadOnlyList<MobileListRowActionSnapshot>? TrailingActions = null,
    bool DisclosureVisible = false,
    bool Enabled = true,
    bool IsSeparator = false);

/// <summary>Native swipe action exposed by <see cref="MobileListRowSnapshot"/>.</summary>
public sealed record MobileListRowActionSnapshot(
    Guid Id,
    string Title,
    string? Tag,
    bool Destructive);

/// <summary>Stable keyboard identifiers shared between Object and iOS/Android native controls.</summary>
public static class MobileKeyboardTypes
{
    /// <summary>
    /// These values are shared with the iOS and Android controls, so existing numbers must not be
    /// renumbered or reused.
    /// </summary>
    public const int Default = 0;
    public const int ASCII = 1;
    public const int NumberPad = 2;
    public const int DecimalPad = 3;
    public const int PhonePad = 4;
    public const int EmailAddress = 5;
    public const int URL = 6;
    public const int NumbersAndPunctuation = 7;
    /// <summary>
    /// Maximum tracks the highest code, so a code above NumbersAndPunctuation falls outside the
    /// shared range; a new keyboard type must be added above it and Maximum moved to match.
    /// </summary>
    public const int Maximum = NumbersAndPunctuation;

    /// <summary>
    /// Only NumberPad, DecimalPad and PhonePad count as keypads; NumbersAndPunctuation (7) is false
    /// because the range test is not used, and an unknown code such as 9 is false as well.
    /// </summary>
    public static bool IsKeypad(int keyboardType) =>
        keyboardType is NumberPad or DecimalPad or PhonePad;
}

/// <summary>Immutable native text-change observation, including its host echo revision.</summary>
public sealed record MobileTextFieldTextObservation(
    string Text,
    long? EchoRevision);
