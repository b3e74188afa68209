/*
 * Declares immutable shapes for a mobile layout tree: each runtime projection holds navigation
 * node trees, child projections and, optionally, another projection as its data context, while
 * navigation nodes nest through their own Children.
 */
namespace Telsaren.Mobile.Layout;

public enum MobileNavigationNodeKind
{
    SidePane,
    TabView,
    TabViewItem,
    VerticalTabView,
    VerticalTabViewItem,
    CollapsiblePane,
    InspectorPane,
    Body
}

/// <summary>
/// SourceId, FactoryMethod and InitialTabId are nullable, so a consumer must cope with nodes that
/// lack them.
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

public sealed record MobileLayoutRuntimeProjection
{
    /// <summary>
    /// Arguments are stored as given, with no null checks or copying, so the lists are kept by
    /// reference.
    /// </summary>
    public MobileLayoutRuntimeProjection(
        Guid id,
        string? elementType,
        MobileLayoutRuntimeProjection? dataContext,
        IReadOnlyList<MobileNavigationProjection> nodes,
        IReadOnlyList<MobileLayoutRuntimeProjection> children)
    {
        Id = id;
        ElementType = elementType;
        DataContext = dataContext;
        Nodes = nodes;
        Children = children;
    }

    public Guid Id { get; init; }
    public string? ElementType { get; init; }
    public MobileLayoutRuntimeProjection? DataContext { get; init; }
    public IReadOnlyList<MobileNavigationProjection> Nodes { get; init; }
    public IReadOnlyList<MobileLayoutRuntimeProjection> Children { get; init; }
}
