/*
 * Records mirror the checkpoint JSON: the record holds schema, identifiers, fingerprint, selected
 * tab and stacks, each stack holds ordered pages, and Guid fields are kept as strings.
 */
namespace Telsaren.StdLib.Mobile;

internal sealed record MobileCheckpointRecordDto(
    int Schema,
    string Application,
    string Bundle,
    string Fingerprint,
    string SelectedTab,
    MobileCheckpointStackDto[] Stacks);

internal sealed record MobileCheckpointStackDto(
    string Id,
    MobileCheckpointPageDto[] Pages);

internal sealed record MobileCheckpointPageDto(
    string Instance,
    string Source,
    string Header,
    string State,
    Telsaren.Mobile.Layout.MobilePageTitleStyle TitleStyle = default);
