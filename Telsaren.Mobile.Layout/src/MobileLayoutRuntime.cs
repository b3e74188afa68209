/*
 * Holds the data model for mobile layouts: a record that captures what a layout last presented so
 * it can be restored, records for validation errors and notices, an exception that bundles the
 * errors into one message, and a mutable control description that can be copied. The exception
 * reads each error's code, message and optional control id to build its text.
 */
namespace Telsaren.Mobile.Layout;

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

public sealed record MobileLayoutContinuityState(
    string PresentationKey,
    MobileLayoutArrangement LastUsableArrangement,
    MobileLayoutBookmark? PrimaryBookmark,
    MobileLayoutBookmark? SecondaryBookmark,
    MobileLayoutBookmark? CompactBookmark,
    IReadOnlyList<Guid> PriorVisiblePrimaryOrder,
    IReadOnlyList<Guid> PriorVisibleSecondaryOrder,
    double? PrimaryScrollOffset,
    double? SecondaryScrollOffset,
    double? CompactScrollOffset,
    Guid? FocusedControlId,
    string? TextEditingToken)
{
    /// <summary>
    /// Shared default instance; as a record it is changed through 'with' copies, so callers cannot
    /// alter this shared value.
    /// </summary>
    public static MobileLayoutContinuityState Empty { get; } = new MobileLayoutContinuityState(
        "",
        MobileLayoutArrangement.Empty,
        null,
        null,
        null,
        Array.Empty<Guid>(),
        Array.Empty<Guid>(),
        null,
        null,
        null,
        null,
        null);
}

public sealed record MobileLayoutValidationError(
    string Code,
    string Message,
    Guid? ControlId = null);

public sealed record MobileLayoutNotice(
    string Code,
    Guid? ControlId = null,
    double? Observed = null,
    double? Limit = null);

public sealed class MobileLayoutFormatException(
    IReadOnlyList<MobileLayoutValidationError> errors) : Exception(FormatMessage(errors))
{
    public IReadOnlyList<MobileLayoutValidationError> Errors { get; } = errors;

    /// <summary>
    /// Each error becomes "Code: Message." or, when it names a control, "Code: Message (control
    /// id).", and the pieces are joined by single spaces; for example, two errors give two such
    /// sentences on one line, and an empty list gives the generic sentence instead.
    /// </summary>
    static string FormatMessage(IReadOnlyList<MobileLayoutValidationError> errors)
        => errors.Count == 0
            ? "The mobile layout is invalid."
            : string.Join(" ", errors.Select(error => error.ControlId is { } controlId
                ? $"{error.Code}: {error.Message} (control {controlId})."
                : $"{error.Code}: {error.Message}."));
}

[DebuggerDisplay("{Name} ({Type})")]
public sealed class MobileLayoutControl
{
    public required Guid Id { get; init; }
    public required string Name { get; set; }
    public required MobileLayoutControlType Type { get; init; }
    public string? InstanceClass { get; set; }
    /// <summary>
    /// Falls back to the enum name of Type only when InstanceClass is null, so an empty
    /// InstanceClass is kept as-is.
    /// </summary>
    public string ClassName => InstanceClass ?? Type.ToString();
    public MobileControlScope Scope { get; set; } = MobileControlScope.Public;
    public bool IsDesignerLocked { get; set; }
    public MobileControlSizing Sizing { get; set; } = new();
    public Dictionary<string, string> InitialProperties { get; init; } =
        new(StringComparer.Ordinal);
    public bool IsExpander => Type == MobileLayoutControlType.Expander;
    public bool IsNonVisual => Type == MobileLayoutControlType.Timer;
    public List<Guid> ExpanderChildIds { get; } = [];
    public MobileExpanderSizing ExpanderSizing { get; set; } = new();

    public MobileLayoutControl DeepClone()
    {
        var clone = new MobileLayoutControl
        {
            Id = Id,
            Name = Name,
            Type = Type,
            InstanceClass = InstanceClass,
            Scope = Scope,
            Sizing = Sizing,
            IsDesignerLocked = IsDesignerLocked,
            ExpanderSizing = ExpanderSizing,
            InitialProperties =
                new Dictionary<string, string>(InitialProperties, StringComparer.Ordinal)
        };
        // ExpanderChildIds has no setter, so the clone's own list is filled after construction,
        // keeping the child order.
        clone.ExpanderChildIds.AddRange(ExpanderChildIds);
        return clone;
    }
}
