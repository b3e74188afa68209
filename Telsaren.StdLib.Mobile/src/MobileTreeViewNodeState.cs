/*
 * Holds one tree node's text, tag, icon, expansion flag and links, and turns a list of root nodes
 * into a tree of snapshots.
 */
namespace Telsaren.StdLib.Mobile;

public sealed class MobileTreeViewNodeState
{
    public required Telsaren.VM.TelsarenInstance Owner { get; init; }
    /// <summary>
    /// A new Guid is made per instance and carried into the node's snapshot as its identity.
    /// </summary>
    public System.Guid NodeId { get; } = System.Guid.NewGuid();
    public readonly System.Collections.Generic.List<MobileTreeViewNodeState> Children = new System.Collections.Generic.List<MobileTreeViewNodeState>();
    /// <summary>
    /// Nothing here keeps Parent and Children in step, so code that moves a node must update both.
    /// </summary>
    public MobileTreeViewNodeState? Parent;
    public string Text = "";
    public Telsaren.VM.Value Tag = Telsaren.VM.Value.NothingValue;
    public Telsaren.VM.Value Icon = Telsaren.VM.Value.NothingValue;
    public MobileImagePayload? IconPayload;
    public bool IsExpanded;
    public MobileControlState? OwningTree;

    public bool NativeStorageReleased;
    /// <summary>Set by the TreeViewNode constructor, which may run once.</summary>
    public bool InitializedStorage;
    
    /// <summary>
    /// Wraps the roots under a top snapshot with an empty Guid, empty text, collapsed and no icon.
    /// For example, two roots with one child each give a top snapshot holding two entries, each
    /// with one child.
    /// </summary>
    public static MobileTreeNodeSnapshot Project(System.Collections.Generic.IReadOnlyList<MobileTreeViewNodeState> roots) 
        => new MobileTreeNodeSnapshot(
            System.Guid.Empty, 
            "", 
            false, 
            [.. System.Linq.Enumerable.Select<MobileTreeViewNodeState, MobileTreeNodeSnapshot>(roots, Project)], 
            null);

    /// <summary>
    /// Recurses depth first through Children in list order, so Children must form a tree.
    /// </summary>
    private static MobileTreeNodeSnapshot Project(MobileTreeViewNodeState node) 
        => new MobileTreeNodeSnapshot(
            node.NodeId, 
            node.Text, 
            node.IsExpanded, 
            [.. System.Linq.Enumerable.Select<MobileTreeViewNodeState, MobileTreeNodeSnapshot>(node.Children, Project)], 
            node.IconPayload);
}
