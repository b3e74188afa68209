/*
 * Immutable records for a compiled mobile layout manifest, serialized with System.Text.Json: a
 * navigation tree rooted at Root, plus flat lists of page entries, images and resources.
 */
using System.Text.Json.Serialization;

namespace Telsaren.Mobile.Layout;

public sealed record MobileCompilationManifest(
    int Version,
    string FactoryModule,
    MobileNavigationProjection Root,
    IReadOnlyList<MobilePageCompilationEntry> Pages,
    IReadOnlyList<MobileImageReference> Images,
    IReadOnlyList<MobileResource> Resources);

/// <summary>
/// Children has this same type, so one Root value holds the whole navigation tree; SourceId,
/// FactoryMethod and InitialTabId may be null.
/// </summary>
public sealed record MobileNavigationProjection(
    Guid Id,
    MobileNavigationNodeKind Kind,
    string Header,
    string Icon,
    Guid? SourceId,
    string? FactoryMethod,
    Guid? InitialTabId,
    IReadOnlyList<MobileNavigationProjection> Children);

/// <summary>
/// The property: target puts each JsonIgnore on the generated property; both enums are omitted when
/// they equal the enum's zero value, not their parameter default.
/// </summary>
public sealed record MobilePageCompilationEntry(
    Guid SourceId,
    string TypeName,
    MobileLayoutRuntimeProjection Layout,
    IReadOnlyList<MobileControlBinding> Controls,
    string DefaultHeader = "",
    string? RestorationFactoryMethod = null,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    IReadOnlyList<MobileToolbarAction>? ToolbarActions = null,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    MobileToolbarPlacement ToolbarPlacement = MobileToolbarPlacement.Top,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    MobilePageTitleStyle DefaultTitleStyle = MobilePageTitleStyle.Compact);

public sealed record MobileControlBinding(Guid Id, string MemberName, string TypeName);
