namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Names one lifetime of a binding (or of a page's input) and the generation it was issued under.
/// The default token is the session's own work; a binding token is current only while its lease
/// says so.
/// </summary>
public readonly record struct MobileBindingToken(long Lifetime, long Generation);

/// <summary>
/// Names one attachment of a presentation to its session. Attaching or detaching a presentation
/// moves the session to a new generation, so every earlier token stops being current.
/// </summary>
public readonly record struct MobilePresentationToken(long Generation);

/// <summary>
/// One unit of work for the VM owner. Terminal marks the last value of a continuous change; like a
/// high-frequency value it replaces queued high-frequency values of the same token and key.
/// </summary>
public sealed record MobileVmWork(MobileBindingToken Token, MobileVmWorkCategory Category, string Key, Action Apply, bool Terminal = false);
