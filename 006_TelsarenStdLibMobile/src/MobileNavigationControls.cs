namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Generation tells apart successive states of the same page instance.
/// </summary>
public sealed record MobilePageSnapshot(Guid InstanceId, Guid? SourceId, string Header, long Generation);
public sealed record MobileTabIconSnapshot(int Symbol = 0, MobileImagePayload? Image = null);
public sealed record MobileStackSnapshot(Guid Id, string Header,
    IReadOnlyList<MobilePageSnapshot> Pages, MobileTabIconSnapshot? Icon = null);
