using System.Text.Json.Serialization;

namespace Telsaren.Mobile.Layout;

/// <summary>
/// Deployable runtime metadata for a Mobile Flutter layout host. <c>.objrt</c> files are runtime data
/// only: source declarations, generated host classes, Flutter widget implementations, stores and
/// application functionality remain host-owned.
/// </summary>
public sealed record MobileCompilationManifest(
    int SchemaVersion,
    string BackendId,
    string TargetFramework,
    string CompilerVersion,
    MobileTargetMetadata Target,
    MobileCapabilityMetadata Capabilities,
    IReadOnlyList<MobileThemeConstant> Themes,
    IReadOnlyList<MobilePageCompilationEntry> Pages,
    IReadOnlyList<MobilePageCompilationEntry> Controls,
    IReadOnlyList<MobileResource> Resources);

/// <summary>Runtime-relevant target declaration metadata.</summary>
public sealed record MobileTargetMetadata(
    string Target,
    string Dialect,
    string Platform,
    string? Profile);

/// <summary>A compiled layout page/control that a native Flutter host renders or hosts natively.</summary>
public sealed record MobilePageCompilationEntry(
    Guid LayoutId,
    Guid CatalogId,
    string Name,
    string Target,
    Guid? TargetProjectId,
    Guid? ParentLayoutId,
    Guid? ParameterSetId,
    IReadOnlyList<MobileNavigationProjection> Navigation,
    IReadOnlyList<MobileRowProjection> Rows,
    IReadOnlyList<MobileColumnProjection> Columns,
    IReadOnlyDictionary<Guid, MobileControlSizing> Sizing,
    IReadOnlyList<MobileImageReference> Images,
    IReadOnlyList<MobileImageVariantReference> ImageVariants,
    IReadOnlyList<MobileControlBinding> Bindings,
    IReadOnlyDictionary<Guid, MobileExpanderProjection> Expanders);

/// <summary>Named semantic slot used by a Mobile backend (Header, Footer, Body etc.).</summary>
public sealed record MobileNavigationProjection(Guid RowId, string? Slot, string? Target, string? RoutePath);

/// <summary>A layout row rendered through Flutter's Column container with representation-marked columns.</summary>
public sealed record MobileRowProjection(
    Guid LayoutId,
    Guid RowId,
    string Name,
    int Ordering,
    bool VisibleOnMobile,
    int? DefaultContentHeightPx,
    string? PaddingRaw);

/// <summary>A layout column rendered through Flutter's Row container with xs-sm-md-lg-xl representations.</summary>
public sealed record MobileColumnProjection(
    Guid LayoutId,
    Guid RowId,
    Guid ColumnId,
    string Name,
    int Ordering,
    bool VisibleOnMobile,
    int Colspan,
    int Rowspan);

/// <summary>Computed width/height constraints for a Mobile control.</summary>
public sealed record MobileControlSizing(
    decimal? WidthPx,
    decimal? HeightPx,
    decimal? MaxWidthPx,
    decimal? MaxHeightPx,
    int? Columns);

/// <summary>An optimized or supplied logical-language image selected for native rendering.</summary>
public sealed record MobileImageReference(
    Guid LayoutControlId,
    Guid MediaId,
    Guid LanguageId,
    Guid OptimizedMediaId,
    string StoredPath,
    int? WidthPx,
    int? HeightPx,
    string? CropX,
    string? CropY);

/// <summary>A generated resize variant associated with a source Media record.</summary>
public sealed record MobileImageVariantReference(
    Guid SourceMediaId,
    Guid VariantMediaId,
    Guid LanguageId,
    Guid LayoutId,
    string VariantName,
    string AssociationPath);

/// <summary>Lightweight control-to-data association surviving into Mobile compilation manifests.</summary>
public sealed record MobileControlBinding(
    Guid LayoutControlId,
    Guid? RootDataObjectId,
    IReadOnlyList<Guid> ReferenceColumns);

/// <summary>Structural metadata for one Mobile control instance.</summary>
public sealed record MobileControlProjection(
    Guid LayoutId,
    Guid RowId,
    Guid ColumnId,
    Guid LayoutControlId,
    Guid ControlId,
    string ControlKind,
    string Name,
    int Ordering,
    bool VisibleOnMobile,
    Guid? ParentLayoutId,
    Guid? ParameterSetId,
    MobileControlSizing Sizing,
    Guid? RootDataObjectId,
    IReadOnlyList<Guid> ReferenceColumns,
    IReadOnlyList<MobileImageReference> Images,
    IReadOnlyList<MobileImageVariantReference> Variants);

/// <summary>Materialized projection for a control bound to a scrollable collection.</summary>
public sealed record MobileCollectionProjection(
    Guid LayoutId,
    Guid LayoutControlId,
    Guid RootDataObjectId,
    string MaterializedView,
    int SampleCount);

/// <summary>Materialized projection for a generated Mobile expander instance.</summary>
public sealed record MobileExpanderProjection(
    Guid LayoutId,
    Guid LayoutControlId,
    Guid? RootDataObjectId,
    string MaterializedView,
    IReadOnlyList<Guid> ChildLayoutIds);

/// <summary>A themed constant exposed as stable Mobile runtime data.</summary>
public sealed record MobileThemeConstant(
    Guid ThemeVariableId,
    Guid ThemeId,
    Guid VariableId,
    string Name,
    string? Value,
    Guid? MediaId);

/// <summary>Machine-readable runtime capabilities available to a Mobile host.</summary>
public sealed record MobileCapabilityMetadata(
    bool RuntimeEntityClasses,
    bool NavigationProjections,
    bool AutoColumns,
    bool CollectionControls,
    bool ComputedSizings,
    bool GeneratedImages,
    bool MobileViewProjections);

/// <summary>Small external resource reference without callable framework logic or host code.</summary>
public sealed record MobileResource(
    string Name,
    string Kind,
    Guid? PluginId,
    Guid? VersionId,
    string? Source,
    IReadOnlyDictionary<string, string?> Settings);
