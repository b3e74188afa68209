// Mobile-control messages carry native input back to the language worker that owns
// page and control state.
namespace Telsaren.StdLib.Mobile;

/// <summary>A key going down or up on a mobile control.</summary>
public sealed record MobileControlKeyChange(Guid PageId, Guid ControlId, string KeyName, bool IsDown);

/// <summary>A search field on a mobile control being cleared.</summary>
public sealed record MobileControlSearchClear(Guid PageId, Guid ControlId);
