/*
 * Holds an immutable snapshot of one navigation stack and its pages.
 */
namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Icon defaults to null when omitted.
/// </summary>
public sealed record MobileStackSnapshot(Guid Id, string Header,
    IReadOnlyList<MobilePageSnapshot> Pages, MobileTabIconSnapshot? Icon = null);
