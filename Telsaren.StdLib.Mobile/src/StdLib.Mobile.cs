/*
 * Registers the script runtime for the PopupMenu and TreeView controls on the VM and provides the
 * control-state helpers used with them. Each native member resolves its MobileControlState from
 * the instance, changes rows, nodes, selection or values, then posts the state so the UI picks it
 * up. When a binding is present, writes go through the binding's Set instead of the local field.
 * PopupMenu keeps row text, tags and icons in three parallel collections that stay the same
 * length, and TreeView nodes are script objects mapped to MobileTreeViewNodeState through
 * _treeViewNodes. UI input for trees comes in through the Observe methods, which reject stale
 * pages and queue work that checks liveness again before it runs.
 */
using System.Collections.Concurrent;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.Controls.ApplicationLifetimes;
using Telsaren.VM;
using Telsaren.Mobile.Layout;
using Telsaren.StdLib;

namespace Telsaren.StdLib.Mobile;

using VM = Telsaren.VM.VM;

public sealed partial class MobileExecutionSession
{
    /// <summary>
    /// Wires the PopupMenu class into the VM. Selection handling arrives as delegates:
    /// currentSelection reads the effective index, applySelection stores one, and
    /// applyRowsAndSelection publishes the rows together with a selection after the row set
    /// changes. The members below only keep rows, tags and icons aligned and leave selection
    /// handling to those delegates.
    /// </summary>
    private void RegisterPopupMenuRuntime(
            TelsarenClass controlClass,
            Func<MobileLayoutControlType, Value, Value> construct,
            Func<MobileControlState, int> currentSelection,
            Action<MobileControlState, int> applySelection,
            Action<MobileControlState, int> applyRowsAndSelection)
        {
            // PopupMenu is a Control only, not a Page.
            var popupMenuClass = new TelsarenClass("PopupMenu", null);
            popupMenuClass.InheritFrom(controlClass);
            // Declaring the event on the class lets script code attach SelectionChanged handlers
            // to a PopupMenu.
            popupMenuClass.DeclareEvent("SelectionChanged");
            _vm.RegisterBuiltInClass(popupMenuClass);
            // Arity 0 means the constructor takes no script arguments; args[0] is the instance
            // being built, which construct turns into a PopupMenu control state.
            _vm.RegisterNativeMethod("PopupMenu", "Constructor", 0, (vm, args) =>
                construct(MobileLayoutControlType.PopupMenu, args[0]));
            // Row count is read from ListRowTags, which stays equal in length to ListRows because
            // every add and remove below changes both.
            _vm.RegisterNativeProperty("PopupMenu", "RowCount", (vm, args) => Value.Int(State(args[0]).ListRowTags.Count));
            _vm.RegisterNativeProperty("PopupMenu", "SelectedRowIndex", (vm, args) => Value.Int(currentSelection(State(args[0]))));
            // The assigned index is validated against the current row count before it is applied,
            // and the state is then posted. Every setter in this document returns the assigned
            // value unchanged.
            _vm.RegisterNativePropertySetter("PopupMenu", "SelectedRowIndex", (vm, args) =>
            {
                var state = State(args[0]);
                applySelection(state, Index(args[1], state.ListRowTags.Count));
                PostControlState(state);
                return args[1];
            });
            _vm.RegisterNativeProperty("PopupMenu", "SelectedRowText", (vm, args) =>
            {
                var state = State(args[0]);
                // A negative selection means nothing is selected, so the text falls back to an
                // empty string instead of indexing ListRows with -1.
                var index = currentSelection(state);
                return Value.Str(index >= 0 ? state.ListRows[index] : "");
            });
            // Appends the text together with a Nothing tag and a Nothing icon, so the three
            // per-row collections stay the same length. The selection is not reapplied because
            // appending at the end leaves every existing index in place. The method returns the
            // menu itself.
            _vm.RegisterNativeMethod("PopupMenu", "AddRow", 1, (vm, args) =>
            {
                var state = State(args[0]);
                var text = args[1].AsString;
                state.ListRows = [.. state.ListRows, text];
                state.ListRowTags.Add(Value.NothingValue);
                state.ListRowIcons.Add(Value.NothingValue);
                PostControlState(state);
                return args[0];
            });
            // A separator is an ordinary row whose text is "-", with its own tag and icon slots.
            // It counts in RowCount and takes an index like any other row.
            _vm.RegisterNativeMethod("PopupMenu", "AddSeparator", 0, (vm, args) =>
            {
                var state = State(args[0]);
                state.ListRows = [.. state.ListRows, "-"];
                state.ListRowTags.Add(Value.NothingValue);
                state.ListRowIcons.Add(Value.NothingValue);
                PostControlState(state);
                return args[0];
            });
            _vm.RegisterNativeMethod("PopupMenu", "AddRowAt", 2, (vm, args) =>
            {
                var state = State(args[0]);
                // The bound is the row count plus one, so an index equal to the count is accepted
                // and inserts after the last row. With 3 rows, index 3 appends.
                var index = Index(args[2], state.ListRowTags.Count + 1);
                // ListRows is rebuilt from the rows before the index, the new text, and the rows
                // from the index on. For rows A, B, C and index 1 the result is A, text, B, C.
                state.ListRows = [.. state.ListRows.Take(index), args[1].AsString, .. state.ListRows.Skip(index)];
                state.ListRowTags.Insert(index, Value.NothingValue);
                state.ListRowIcons.Insert(index, Value.NothingValue);
                // Because the row set changed, the current ListSelectedIndex is applied again
                // together with the new rows so the UI shows the edited list.
                applyRowsAndSelection(state, state.ListSelectedIndex);
                PostControlState(state);
                return args[0];
            });
            _vm.RegisterNativeMethod("PopupMenu", "RemoveRow", 1, (vm, args) =>
            {
                var state = State(args[0]);
                var index = Index(args[1]);
                // The tag is released while it can still be found at this index; after RemoveAt
                // the slot is gone.
                ReleaseOwnedRowValues(state, index);
                // Filters the row out by position, so only the row at this index is removed even
                // if other rows have the same text.
                state.ListRows = state.ListRows.Where((_, i) => i != index).ToArray();
                state.ListRowTags.RemoveAt(index);
                state.ListRowIcons.RemoveAt(index);
                applyRowsAndSelection(state, state.ListSelectedIndex);
                PostControlState(state);
                return args[0];
            });
            _vm.RegisterNativeMethod("PopupMenu", "RemoveAllRows", 0, (vm, args) =>
            {
                var state = State(args[0]);
                // Each row's tag is released first. Then all three collections are emptied and the
                // selection is set to -1, since no row is left to select.
                for (var index = 0; index < state.ListRows.Count; index++)
                    ReleaseOwnedRowValues(state, index);
                state.ListRows = [];
                state.ListRowTags.Clear();
                state.ListRowIcons.Clear();
                applyRowsAndSelection(state, -1);
                PostControlState(state);
                return args[0];
            });
            _vm.RegisterNativeMethod("PopupMenu", "RowTextAt", 1, (vm, args) =>
                Value.Str(State(args[0]).ListRows[Index(args[1])]));
            // A row whose tag was never set returns the Nothing value stored when the row was
            // added.
            _vm.RegisterNativeMethod("PopupMenu", "RowTag", 1, (vm, args) =>
                State(args[0]).ListRowTags[Index(args[1])]);
            _vm.RegisterNativeMethod("PopupMenu", "SetRowTag", 2, (vm, args) =>
            {
                var state = State(args[0]);
                var index = Index(args[1]);
                // The old tag gives up its native retain and the new one gains it, so retains stay
                // paired with the stored tags. Nothing values are never retained or released.
                if (!state.ListRowTags[index].IsNothing)
                    vm.ReleaseValueFromNativeStorage(state.ListRowTags[index]);
                state.ListRowTags[index] = args[2];
                if (!args[2].IsNothing)
                    vm.RetainValueForNativeStorage(args[2]);
                PostControlState(state);
                return args[0];
            });
            _vm.RegisterNativeMethod("PopupMenu", "RowEnabled", 1, (vm, args) =>
                Value.Bool(RowDetails(State(args[0]))[Index(args[1])].Enabled));
            _vm.RegisterNativeMethod("PopupMenu", "SetRowEnabled", 2, (vm, args) =>
            {
                var state = State(args[0]);
                var index = Index(args[1]);
                var rows = RowDetails(state);
                // The record is copied with only Enabled changed, and the whole list is assigned
                // back to ListRowDetails so the change is stored on the state.
                rows[index] = rows[index] with { Enabled = args[2].AsBool };
                state.ListRowDetails = rows;
                // Applying the rows and selection again publishes the changed enabled flag to the
                // UI.
                applyRowsAndSelection(state, state.ListSelectedIndex);
                PostControlState(state);
                return args[0];
            });
            _vm.RegisterNativeMethod("PopupMenu", "SelectRowWithText", 1, (vm, args) =>
            {
                var state = State(args[0]);
                // IndexOf finds the first row with exactly this text. With duplicate texts the
                // earliest row wins, and no match gives -1, which applySelection receives as no
                // selection.
                applySelection(state, state.ListRows.ToList().IndexOf(args[1].AsString));
                PostControlState(state);
                return args[0];
            });
            _vm.RegisterNativeMethod("PopupMenu", "SelectRowWithTag", 1, (vm, args) =>
            {
                var state = State(args[0]);
                // Tags are compared with Equals and the first match wins. If no row carries the
                // tag, -1 remains and the selection is cleared.
                var index = -1;
                for (var i = 0; i < state.ListRowTags.Count; i++)
                    if (state.ListRowTags[i].Equals(args[1]))
                    {
                        index = i;
                        break;
                    }
                applySelection(state, index);
                PostControlState(state);
                return args[0];
            });
        }

        /// <summary>
        /// Registers TreeViewNode and the TreeView members. A node's native state lives in
        /// _treeViewNodes, keyed by its script instance. Nodes created through AddNode or
        /// InsertNode are placed under a parent node or among the tree's roots, and an attached
        /// node records the owning tree so later edits can repost it.
        /// </summary>
        private void RegisterTreeViewRuntime()
        {
            // TreeViewNode is a language-visible, value-agnostic payload type; TreeView owns placement and expansion.
            _vm.RegisterBuiltInClass(new TelsarenClass("TreeViewNode", null));

            // A node's depth counts its ancestors, so a root is at depth 0 and a new child lands
            // one level below its parent. The parent must be shallower than TreeViewMaximumDepth,
            // so the deepest child that can be created sits at depth TreeViewMaximumDepth.
            void RequireNodeDepth(MobileTreeViewNodeState parent)
            {
                if (NodeDepth(parent) >= MobileControlState.TreeViewMaximumDepth)
                    throw Error($"TreeView accepts at most {MobileControlState.TreeViewMaximumDepth} nested levels.");
            }

            _vm.RegisterNativeMethod("TreeViewNode", "Constructor", 1, (vm, args) =>
            {
                // Finds or creates the native state for this instance. InitializedStorage turns a
                // second constructor call on the same object into an error.
                var node = _treeViewNodes.GetValue(args[0].AsObject, owner => new MobileTreeViewNodeState { Owner = owner });
                if (node.InitializedStorage) throw Error("TreeViewNode can be initialized once.");
                node.Text = args[1].AsString;
                node.InitializedStorage = true;
                // An initialized node retains its own owner object for native storage.
                vm.RetainValueForNativeStorage(Value.Obj(node.Owner));
                return args[0];
            });
            _vm.RegisterNativeMethod("TreeViewNode", "Constructor", 2, (vm, args) =>
            {
                var node = _treeViewNodes.GetValue(args[0].AsObject, owner => new MobileTreeViewNodeState { Owner = owner });
                if (node.InitializedStorage) throw Error("TreeViewNode can be initialized once.");
                node.Text = args[1].AsString;
                // The optional icon must be Nothing or an object whose runtime type is assignable
                // to Picture. A non-Nothing icon is stored and retained.
                if (!args[2].IsNothing && (!args[2].IsObject || !_vm.IsRuntimeTypeAssignableTo(args[2].AsObject.Class.Name, "Picture")))
                    throw Error("The second TreeViewNode constructor argument must be Nothing or a Picture.");
                if (!args[2].IsNothing)
                {
                    node.Icon = args[2];
                    vm.RetainValueForNativeStorage(args[2]);
                }
                node.InitializedStorage = true;
                vm.RetainValueForNativeStorage(Value.Obj(node.Owner));
                return args[0];
            });
            _vm.RegisterNativeProperty("TreeViewNode", "Text", (vm, args) => Value.Str(NodeState(args[0].AsObject).Text));
            _vm.RegisterNativePropertySetter("TreeViewNode", "Text", (vm, args) =>
            {
                var node = NodeState(args[0].AsObject);
                // The tree is reposted only when the text actually differs and the node is
                // attached to a tree. A detached node just keeps the new text.
                if (node.Text != args[1].AsString)
                {
                    node.Text = args[1].AsString;
                    if (node.OwningTree != null)
                        PostTree(node.OwningTree);
                }
                return args[1];
            });
            _vm.RegisterNativeProperty("TreeViewNode", "Icon", (vm, args) => NodeState(args[0].AsObject).Icon);
            _vm.RegisterNativePropertySetter("TreeViewNode", "Icon", (vm, args) =>
            {
                // ApplyNodeIcon performs the validation, the retain and release, and the repost.
                ApplyNodeIcon(NodeState(args[0].AsObject), args[1]);
                return args[1];
            });
            _vm.RegisterNativeProperty("TreeViewNode", "Tag", (vm, args) => NodeState(args[0].AsObject).Tag);
            _vm.RegisterNativePropertySetter("TreeViewNode", "Tag", (vm, args) =>
            {
                // The tag is script-side data only, so replacing it pairs a release of the old
                // value with a retain of the new one and posts nothing.
                var node = NodeState(args[0].AsObject);
                if (!node.Tag.IsNothing)
                    vm.ReleaseValueFromNativeStorage(node.Tag);
                node.Tag = args[1];
                if (!args[1].IsNothing)
                    vm.RetainValueForNativeStorage(args[1]);
                return args[1];
            });
            _vm.RegisterNativeProperty("TreeViewNode", "IsExpanded", (vm, args) => Value.Bool(NodeState(args[0].AsObject).IsExpanded));
            _vm.RegisterNativePropertySetter("TreeViewNode", "IsExpanded", (vm, args) =>
            {
                var node = NodeState(args[0].AsObject);
                // A node counts as attached when it has a parent or is a root of a tree. Expansion
                // is refused for detached nodes and for nodes without children.
                if ((node.Parent == null && node.OwningTree == null) || node.Children.Count == 0)
                    throw Error("TreeView expansion applies only to an attached node with children.");
                ApplyNodeExpanded(node, args[1].AsBool);
                return args[1];
            });
            _vm.RegisterNativeProperty("TreeViewNode", "ChildCount", (vm, args) => Value.Int(NodeState(args[0].AsObject).Children.Count));
            _vm.RegisterNativeProperty("TreeViewNode", "Parent", (vm, args) =>
            {
                // Roots and detached nodes have no parent, so they return Nothing.
                var parent = NodeState(args[0].AsObject).Parent;
                return parent != null ? Value.Obj(parent.Owner) : Value.NothingValue;
            });
            // Depth counts ancestors: a root gives 0 and its grandchild gives 2.
            _vm.RegisterNativeProperty("TreeViewNode", "Depth", (vm, args) => Value.Int(NodeDepth(NodeState(args[0].AsObject))));
            _vm.RegisterNativeMethod("TreeViewNode", "AddNode", 1, (vm, args) =>
            {
                var parent = NodeState(args[0].AsObject);
                RequireNodeDepth(parent);
                // Appends at the end of this node's children. TreeOf walks up to the topmost
                // ancestor, so the child joins the parent's tree, or no tree when the parent's
                // branch is detached.
                var child = InsertTreeNode(TreeOf(parent), parent, parent.Children.Count, args[1].AsString);
                return Value.Obj(child.Owner);
            });
            _vm.RegisterNativeMethod("TreeViewNode", "AddNode", 2, (vm, args) =>
            {
                var parent = NodeState(args[0].AsObject);
                RequireNodeDepth(parent);
                var child = InsertTreeNode(TreeOf(parent), parent, parent.Children.Count, args[1].AsString, args[2]);
                return Value.Obj(child.Owner);
            });
            _vm.RegisterNativeMethod("TreeViewNode", "InsertNode", 2, (vm, args) =>
            {
                var parent = NodeState(args[0].AsObject);
                RequireNodeDepth(parent);
                // The bound is the child count plus one, so an index equal to the count appends
                // after the last child.
                var index = Index(args[1], parent.Children.Count + 1);
                var child = InsertTreeNode(TreeOf(parent), parent, index, args[2].AsString);
                return Value.Obj(child.Owner);
            });
            _vm.RegisterNativeMethod("TreeViewNode", "RemoveNode", 1, (vm, args) =>
            {
                var parent = NodeState(args[0].AsObject);
                // The index is checked against the child count here, and RemoveChildNode checks it
                // again through ChildAt.
                RemoveChildNode(TreeOf(parent), parent, Index(args[1], parent.Children.Count));
                return args[0];
            });
            _vm.RegisterNativeMethod("TreeViewNode", "RemoveAllNodes", 0, (vm, args) =>
            {
                var parent = NodeState(args[0].AsObject);
                RemoveAllChildren(TreeOf(parent), parent);
                return args[0];
            });
            _vm.RegisterNativeMethod("TreeViewNode", "ChildAt", 1, (vm, args) =>
            {
                var node = ChildAt(NodeState(args[0].AsObject), Index(args[1]));
                return Value.Obj(node.Owner);
            });
            _vm.RegisterNativeMethod("TreeViewNode", "IndexOf", 1, (vm, args) =>
            {
                var parent = NodeState(args[0].AsObject);
                var requested = NodeState(args[1].AsObject);
                // The cast to object makes == a reference comparison. The result is -1 unless
                // requested is a direct child of this node, so a grandchild also gives -1.
                return Value.Int(requested.Parent == (object)parent ? parent.Children.IndexOf(requested) : -1);
            });

            _vm.RegisterNativeProperty("TreeView", "SelectedNode", (vm, args) => SelectedNodeValue(State(args[0])));
            _vm.RegisterNativePropertySetter("TreeView", "SelectedNode", (vm, args) =>
            {
                var state = State(args[0]);
                // Nothing clears the selection. Otherwise the node must be attached and its
                // OwningTree must be this exact control state before its NodeId is applied.
                if (args[1].IsNothing)
                    ApplyTreeAndSelection(state, null);
                else
                {
                    var node = NodeState(args[1].AsObject);
                    if (node.OwningTree == null) throw Error("The selected node must already be attached to the TreeView.");
                    if (!ReferenceEquals(node.OwningTree, state)) throw Error("The selected node must belong to this TreeView.");
                    ApplyTreeAndSelection(state, node.NodeId);
                }
                return args[1];
            });
            _vm.RegisterNativeProperty("TreeView", "RootNodeCount", (vm, args) => Value.Int(State(args[0]).TreeRoots.Count));
            _vm.RegisterNativeMethod("TreeView", "AddNode", 1, (vm, args) =>
            {
                var state = State(args[0]);
                // Passing null as the parent makes InsertTreeNode use TreeRoots as the sibling
                // list, and the new root is appended at the end.
                var child = InsertTreeNode(state, null, state.TreeRoots.Count, args[1].AsString);
                return Value.Obj(child.Owner);
            });
            _vm.RegisterNativeMethod("TreeView", "AddNode", 2, (vm, args) =>
            {
                var state = State(args[0]);
                var child = InsertTreeNode(state, null, state.TreeRoots.Count, args[1].AsString, args[2]);
                return Value.Obj(child.Owner);
            });
            _vm.RegisterNativeMethod("TreeView", "InsertNode", 2, (vm, args) =>
            {
                var state = State(args[0]);
                // As with child insertion, an index equal to the root count appends.
                var index = Index(args[1], state.TreeRoots.Count + 1);
                var child = InsertTreeNode(state, null, index, args[2].AsString);
                return Value.Obj(child.Owner);
            });
            _vm.RegisterNativeMethod("TreeView", "RemoveNode", 1, (vm, args) =>
            {
                var state = State(args[0]);
                RemoveRootNode(state, Index(args[1], state.TreeRoots.Count));
                return args[0];
            });
            _vm.RegisterNativeMethod("TreeView", "RemoveAllNodes", 0, (vm, args) =>
            {
                var state = State(args[0]);
                // Iterates over a copy of the roots. Each root's subtree is detached and the
                // root's placement retain is released, then the list is emptied and the selection
                // cleared. This returns Nothing instead of the tree.
                foreach (var root in state.TreeRoots.ToArray())
                {
                    DetachSubtree(root);
                    _vm.ReleaseValueFromNativeStorage(Value.Obj(root.Owner));
                }
                state.TreeRoots.Clear();
                ApplyTreeAndSelection(state, null);
                return Value.NothingValue;
            });
            _vm.RegisterNativeMethod("TreeView", "RootNodeAt", 1, (vm, args) =>
            {
                var node = RootNodeAt(State(args[0]), Index(args[1]));
                return Value.Obj(node.Owner);
            });
            _vm.RegisterNativeMethod("TreeView", "ExpandAll", 0, (vm, args) =>
            {
                // SetExpandedRecursive fires NodeExpanded only for nodes whose state actually
                // changes.
                SetExpandedRecursive(State(args[0]), true);
                return Value.NothingValue;
            });
            _vm.RegisterNativeMethod("TreeView", "CollapseAll", 0, (vm, args) =>
            {
                SetExpandedRecursive(State(args[0]), false);
                return Value.NothingValue;
            });
            _vm.RegisterNativeMethod("TreeView", "DeselectAll", 0, (vm, args) =>
            {
                var state = State(args[0]);
                // Same effect as assigning Nothing to SelectedNode.
                ApplyTreeAndSelection(state, null);
                return Value.NothingValue;
            });
        }

        /// <summary>
        /// Maps a script instance to its node state. An instance without an entry, such as one
        /// whose constructor never ran, is an error.
        /// </summary>
        private MobileTreeViewNodeState NodeState(TelsarenInstance instance)
        {
            if (!_treeViewNodes.TryGetValue(instance, out var state))
                throw Error("A live TreeViewNode is required.");
            return state;
        }

        /// <summary>
        /// Counts the steps up the Parent chain: a root gives 0 and a grandchild gives 2.
        /// </summary>
        private static int NodeDepth(MobileTreeViewNodeState node)
        {
            var depth = 0;
            for (var parent = node.Parent; parent != null; parent = parent.Parent)
                depth += 1;
            return depth;
        }

        /// <summary>
        /// Walks to the topmost ancestor and returns the tree recorded there. The result is null
        /// when that ancestor was never placed in a tree or has been detached.
        /// </summary>
        private static MobileControlState? TreeOf(MobileTreeViewNodeState node)
        {
            var root = node;
            while (root.Parent != null) root = root.Parent;
            return root.OwningTree;
        }

        private MobileTreeViewNodeState CreateNode(string text)
        {
            _vm.TryGetGlobal("TreeViewNode", out var type);
            // Creating the node through the VM runs the script-level TreeViewNode constructor with
            // the text as its single argument. That constructor creates the native state, which
            // NodeState then looks up by instance.
            var value = _vm.CreateInstanceFromNative(type.AsClass!, [Value.Str(text)]);
            return NodeState(value.AsObject);
        }

        /// <summary>
        /// Places a new node at the index among parent's children, or among tree's roots when
        /// parent is null, in which case tree must be non-null. OwningTree is set to tree for
        /// children as well, which is how the Text and Icon setters find the tree to repost. The
        /// node is retained here once more on top of its constructor's retain, and that placement
        /// retain is the one the remove paths release.
        /// </summary>
        private MobileTreeViewNodeState InsertTreeNode(
            MobileControlState? tree, MobileTreeViewNodeState? parent, int index, string text, Value? icon = null)
        {
            var node = CreateNode(text);
            var siblings = parent?.Children ?? tree!.TreeRoots;
            siblings.Insert(index, node);
            node.Parent = parent;
            node.OwningTree = tree;
            _vm.RetainValueForNativeStorage(Value.Obj(node.Owner));
            // The icon is applied only after the node is attached, so ApplyNodeIcon can repost the
            // owning tree.
            if (icon.HasValue) ApplyNodeIcon(node, icon.Value);
            if (tree != null) PostTree(tree);
            return node;
        }

        /// <summary>
        /// Validates the value first. The icon is swapped only when it differs: the old value is
        /// released, the new one retained, and the image payload rebuilt, or set to null for
        /// Nothing. The owning tree is reposted even when the value was unchanged.
        /// </summary>
        private void ApplyNodeIcon(MobileTreeViewNodeState node, Value value)
        {
            if (!value.IsNothing && (!value.IsObject || !_vm.IsRuntimeTypeAssignableTo(value.AsObject.Class.Name, "Picture")))
                throw Error("Icon requires a Picture or Nothing.");
            if (!node.Icon.Equals(value))
            {
                if (!node.Icon.IsNothing)
                    _vm.ReleaseValueFromNativeStorage(node.Icon);
                node.Icon = value;
                node.IconPayload = value.IsNothing ? null : CreateImagePayload(value);
                if (!value.IsNothing)
                    _vm.RetainValueForNativeStorage(value);
            }
            var tree = node.OwningTree;
            if (tree != null) PostTree(tree);
        }

        private MobileTreeViewNodeState RootNodeAt(MobileControlState state, int index)
        {
            // Both ends of the range are checked here, and the message states the valid range.
            if (index < 0 || index >= state.TreeRoots.Count)
                throw Error("The root node index must be between 0 and the root node count minus one.");
            return state.TreeRoots[index];
        }

        private MobileTreeViewNodeState ChildAt(MobileTreeViewNodeState parent, int index)
        {
            if (index < 0 || index >= parent.Children.Count)
                throw Error("The child node index must be between 0 and the child count minus one.");
            return parent.Children[index];
        }

        /// <summary>
        /// Checks whether the selection lies in the removed subtree before removing it, because
        /// after detaching, FindNode can no longer reach the selected node. A hit clears the
        /// selection; otherwise the current selection is applied again, which also marks the tree
        /// dirty and posts it.
        /// </summary>
        private void RemoveRootNode(MobileControlState state, int index)
        {
            var node = RootNodeAt(state, index);
            var containsSelection = SelectionContains(state, node);
            state.TreeRoots.RemoveAt(index);
            DetachSubtree(node);
            _vm.ReleaseValueFromNativeStorage(Value.Obj(node.Owner));
            ApplyTreeAndSelection(state, containsSelection ? null : CurrentTreeSelection(state));
        }

        /// <summary>
        /// Works like RemoveRootNode for a child node. When the parent's branch is detached, tree
        /// is null and there is neither a selection to check nor a tree to post.
        /// </summary>
        private void RemoveChildNode(MobileControlState? tree, MobileTreeViewNodeState parent, int index)
        {
            var node = ChildAt(parent, index);
            var containsSelection = tree != null && SelectionContains(tree, node);
            parent.Children.RemoveAt(index);
            DetachSubtree(node);
            _vm.ReleaseValueFromNativeStorage(Value.Obj(node.Owner));
            if (tree != null) ApplyTreeAndSelection(tree, containsSelection ? null : CurrentTreeSelection(tree));
        }

        private void RemoveAllChildren(MobileControlState? tree, MobileTreeViewNodeState parent)
        {
            var selectionLost = false;
            // Each child's subtree is tested for the selection before it is detached. One hit is
            // enough to clear the selection after all children are gone.
            foreach (var child in parent.Children.ToArray())
            {
                if (tree != null && SelectionContains(tree, child)) selectionLost = true;
                DetachSubtree(child);
                _vm.ReleaseValueFromNativeStorage(Value.Obj(child.Owner));
            }
            parent.Children.Clear();
            if (tree != null) ApplyTreeAndSelection(tree, selectionLost ? null : CurrentTreeSelection(tree));
        }

        /// <summary>
        /// Clears Parent and OwningTree on the node and on every descendant. The Children lists
        /// themselves are left as they are.
        /// </summary>
        private static void DetachSubtree(MobileTreeViewNodeState node)
        {
            node.Parent = null;
            node.OwningTree = null;
            foreach (var child in node.Children) DetachSubtree(child);
        }

        /// <summary>
        /// Walks from the selected node up through its parents and returns true when ancestor is
        /// the selected node or any node above it. With a selection at A/B/C, passing A, B or C
        /// gives true and a sibling of B gives false. No selection, or an id no longer in the tree,
        /// gives false.
        /// </summary>
        private static bool SelectionContains(MobileControlState tree, MobileTreeViewNodeState ancestor)
        {
            if (CurrentTreeSelection(tree) is not { } selectedId) return false;
            for (var node = FindNode(tree, selectedId); node != null; node = node.Parent)
                if (ReferenceEquals(node, ancestor)) return true;
            return false;
        }

        /// <summary>
        /// Checks each root and then searches below it with TreeFind. The first match is returned,
        /// or null when no node in the tree has the id.
        /// </summary>
        private static MobileTreeViewNodeState? FindNode(MobileControlState tree, Guid nodeId)
        {
            foreach (var root in tree.TreeRoots)
            {
                if (root.NodeId == nodeId) return root;
                if (TreeFind(root, nodeId) is { } child) return child;
            }
            return null;
        }

        /// <summary>
        /// A bound selection takes precedence over the locally stored node id.
        /// </summary>
        private static Guid? CurrentTreeSelection(MobileControlState state) => state.TreeSelectionBinding?.Value ?? state.TreeSelectedNodeId;

        /// <summary>
        /// Gives Nothing when nothing is selected or the selected id no longer matches a node in
        /// this tree.
        /// </summary>
        private Value SelectedNodeValue(MobileControlState state) =>
            CurrentTreeSelection(state) is { } selectedId && FindNode(state, selectedId) is { } node
            ? Value.Obj(node.Owner)
            : Value.NothingValue;

        /// <summary>
        /// With a binding, the new id is handed to the binding and nothing else happens here.
        /// Without one, the id is stored and posted, and SelectionChanged fires only when the id
        /// actually changed, so applying the same selection again raises no event.
        /// </summary>
        private void ApplyTreeSelection(MobileControlState state, Guid? nodeId)
        {
            if (state.TreeSelectionBinding is { } binding)
            {
                binding.Set(nodeId);
                return;
            }
            var changed = state.TreeSelectedNodeId != nodeId;
            state.TreeSelectedNodeId = nodeId;
            PostControlState(state);
            if (changed)
                Begin(Fire(Value.Obj(state.Instance), nameof(MobileLayoutControlType.TreeView), "SelectionChanged"));
        }

        /// <summary>
        /// Used after structural edits. The snapshot is marked dirty first so the next post carries
        /// the new tree. With a binding, Set is called only when the id differs; otherwise the tree
        /// is posted directly so the structural change still reaches the UI.
        /// </summary>
        private void ApplyTreeAndSelection(MobileControlState state, Guid? nodeId)
        {
            state.TreeSnapshotDirty = true;
            if (state.TreeSelectionBinding is { } binding)
            {
                if (binding.Value != nodeId) binding.Set(nodeId);
                else PostTree(state);
                return;
            }
            ApplyTreeSelection(state, nodeId);
        }

        /// <summary>
        /// Tree edits reach the UI through here or through ApplyTreeAndSelection, and both set
        /// TreeSnapshotDirty before posting.
        /// </summary>
        private void PostTree(MobileControlState state)
        {
            state.TreeSnapshotDirty = true;
            PostControlState(state);
        }

        /// <summary>
        /// Collect walks every node depth-first, parents before children, and flips only nodes that
        /// have children and differ from the target. If nothing changed, the method returns without
        /// posting or firing. Otherwise the tree is posted once, then one NodeExpanded or
        /// NodeCollapsed event fires per changed node, in walk order.
        /// </summary>
        private void SetExpandedRecursive(MobileControlState state, bool expanded)
        {
            var changed = new List<MobileTreeViewNodeState>();
            Collect(state.TreeRoots);
            if (changed.Count == 0) return;
            PostTree(state);
            foreach (var node in changed)
                Begin(Fire(Value.Obj(state.Instance), nameof(MobileLayoutControlType.TreeView), expanded ? "NodeExpanded" : "NodeCollapsed", [Value.Obj(node.Owner)]));

            void Collect(IEnumerable<MobileTreeViewNodeState> nodes)
            {
                foreach (var node in nodes)
                {
                    if (node.Children.Count != 0 && node.IsExpanded != expanded)
                    {
                        node.IsExpanded = expanded;
                        changed.Add(node);
                    }
                    Collect(node.Children);
                }
            }
        }

        /// <summary>
        /// Does nothing when the state already matches. The flag is stored even on a detached node,
        /// but only a node with an OwningTree posts, and only one with children fires the event.
        /// </summary>
        private void ApplyNodeExpanded(MobileTreeViewNodeState node, bool expanded)
        {
            if (node.IsExpanded == expanded) return;
            node.IsExpanded = expanded;
            var tree = node.OwningTree;
            if (tree == null) return;
            PostTree(tree);
            if (node.Children.Count == 0) return;
            Begin(Fire(
                Value.Obj(tree.Instance),
                nameof(MobileLayoutControlType.TreeView),
                expanded ? "NodeExpanded" : "NodeCollapsed",
                [Value.Obj(node.Owner)]));
        }

        /// <summary>
        /// Runs at most once per node, guarded by NativeStorageReleased. It unlinks the direct
        /// children and releases their owners, then releases the node's own tag and icon and leaves
        /// both as Nothing.
        /// </summary>
        private void ReleaseNode(VM vm, TelsarenInstance instance)
        {
            if (!_treeViewNodes.TryGetValue(instance, out var node) || node.NativeStorageReleased) return;
            node.NativeStorageReleased = true;
            foreach (var child in node.Children.ToArray())
            {
                child.Parent = null;
                child.OwningTree = null;
                vm.ReleaseValueFromNativeStorage(Value.Obj(child.Owner));
            }
            node.Children.Clear();
            if (!node.Tag.IsNothing)
            {
                vm.ReleaseValueFromNativeStorage(node.Tag);
                node.Tag = Value.NothingValue;
            }
            if (!node.Icon.IsNothing)
            {
                vm.ReleaseValueFromNativeStorage(node.Icon);
                node.Icon = Value.NothingValue;
                node.IconPayload = null;
            }
        }

        public MobileEnqueueStatus ObserveControlTreeSelection(
            Guid pageId, Guid controlId, Guid? nodeId, long? echoRevision)
        {
            // Input is rejected as stale when the page has no current input token, input is
            // disallowed, or the debugger is suppressing it.
            if (PageInputToken(pageId) is not { } token || !_inputAllowed || _debuggerSuppressingInput) return MobileEnqueueStatus.RejectedStale;
            // The call is also rejected when the control is unknown or has no selection binding,
            // so this path only serves bound trees. The binding's Observe decides the final status
            // and gets echoRevision as the revision.
            if (!_controlsByPage.TryGetValue(pageId, out var controls) ||
                !controls.TryGetValue(controlId, out var state) || state.TreeSelectionBinding is not { } binding)
                return MobileEnqueueStatus.RejectedStale;
            return binding.Observe(binding.Token, nodeId, expectingSuspendedEcho: false, revision: echoRevision);
        }

        public MobileEnqueueStatus ObserveControlTreeExpansion(Guid pageId, Guid controlId, Guid nodeId, bool expanded)
        {
            if (PageInputToken(pageId) is not { } token || !_inputAllowed || _debuggerSuppressingInput) return MobileEnqueueStatus.RejectedStale;
            // The request is queued rather than applied at once. When the work runs, it checks
            // that the page token is still current and the control still live, and it silently
            // drops the request if the node id no longer exists.
            return Queue.Admit([new MobileVmWork(token, MobileVmWorkCategory.ValueEvent, "treeexpand", () =>
            {
                if (!PageInputTokenIsCurrent(pageId, token) ||
                    !_controlsByPage.TryGetValue(pageId, out var controls) ||
                    !controls.TryGetValue(controlId, out var state) || !state.LiveForDelivery) return;
                var node = FindNode(state, nodeId);
                if (node == null) return;
                ApplyNodeExpanded(node, expanded);
            })]);
        }

        public MobileEnqueueStatus ObserveControlTreeNodePressed(Guid pageId, Guid controlId, Guid nodeId)
        {
            if (PageInputToken(pageId) is not { } token || !_inputAllowed || _debuggerSuppressingInput) return MobileEnqueueStatus.RejectedStale;
            // Pressing is queued and checked again in the same way as expansion. It changes no
            // state and only fires NodePressed with the pressed node.
            return Queue.Admit([new MobileVmWork(token, MobileVmWorkCategory.Activation, "treenode", () =>
            {
                if (!PageInputTokenIsCurrent(pageId, token) ||
                    !_controlsByPage.TryGetValue(pageId, out var controls) ||
                    !controls.TryGetValue(controlId, out var state) || !state.LiveForDelivery) return;
                var node = FindNode(state, nodeId);
                if (node == null) return;
                Begin(Fire(
                    Value.Obj(state.Instance),
                    nameof(MobileLayoutControlType.TreeView),
                    "NodePressed",
                    [Value.Obj(node.Owner)]));
            })]);
        }

        /// <summary>
        /// Maps a stored keyboard code to its name. Any value other than 1 through 7, including 0
        /// and negatives, maps to Default.
        /// </summary>
        internal static string KeyboardName(int value) => value switch
        {
            1 => "ASCII",
            2 => "NumberPad",
            3 => "DecimalPad",
            4 => "PhonePad",
            5 => "EmailAddress",
            6 => "URL",
            7 => "NumbersAndPunctuation",
            _ => "Default"
        };

        /// <summary>
        /// Maps a stored return-key code to its name. Any value other than 1 through 5 maps to
        /// Default.
        /// </summary>
        internal static string ReturnName(int value) => value switch
        {
            1 => "Done",
            2 => "Go",
            3 => "Next",
            4 => "Search",
            5 => "Send",
            _ => "Default"
        };

        /// <summary>
        /// Builds the native state for a new control and records it in _controls under the script
        /// instance. Type-specific defaults are set first: a TimePicker starts at the current local
        /// time cut to whole minutes (14:37:52 becomes 14:37:00), a SearchField gets the
        /// placeholder Search, and a DatePicker starts at today's date.
        /// </summary>
        private Value NewControl(MobileLayoutControlType type, Value instance)
        {
            if (!instance.IsObject) throw Error($"A {type} requires an instance.");
            var state = new MobileControlState
            {
                Instance = instance.AsObject,
                Type = type
            };
            if (type == MobileLayoutControlType.TimePicker)
            {
                var now = DateTime.Now;
                state.TimeValue = new TimeSpan(now.Hour, now.Minute, 0);
            }
            if (type == MobileLayoutControlType.SearchField)
                state.PlaceholderText = "Search";
            if (type == MobileLayoutControlType.DatePicker)
                state.DateValue = DateTime.Today;
            if (type is MobileLayoutControlType.ListBox or MobileLayoutControlType.PopupMenu)
            {
                // List-style controls get VM arrays for row tags and icons. Each array is retained
                // and also stored as a field on the instance, and the state holds the same array
                // objects, so the collections that the row methods edit are the ones stored on the
                // instance.
                var rowTags = _vm.CreateArray([]);
                _vm.RetainValueForNativeStorage(rowTags);
                instance.AsObject.SetField("$mobileRowTags", rowTags);
                state.ListRowTags = rowTags.AsArray!;
                var rowIcons = _vm.CreateArray([]);
                _vm.RetainValueForNativeStorage(rowIcons);
                instance.AsObject.SetField("$mobileRowIcons", rowIcons);
                state.ListRowIcons = rowIcons.AsArray!;
            }
            _controls.Add(instance.AsObject, state);
            return instance;
        }

        internal static double ParseFinite(Value value)
        {
            var number = value.AsDouble;
            // Rejects NaN and both infinities.
            if (!double.IsFinite(number))
                throw Error("Slider values must be finite numbers.");
            return number;
        }

        internal static double ParseProgressFinite(Value value)
        {
            var number = value.AsDouble;
            if (!double.IsFinite(number))
                throw Error("ProgressBar values must be finite numbers.");
            return number;
        }

        /// <summary>
        /// Each bound is checked against the other one, and equal bounds pass: with Maximum 10, a
        /// Minimum of 10 is accepted and 10.5 throws. After the bound changes, the current value is
        /// passed through ClampProgressValue to fit the new range.
        /// </summary>
        internal static void SetProgressBound(MobileControlState state, double bound, bool minimum)
        {
            if (minimum && bound > state.ProgressMaximum)
                throw Error("Minimum cannot exceed Maximum.");
            if (!minimum && bound < state.ProgressMinimum)
                throw Error("Maximum cannot be less than Minimum.");
            if (minimum) state.ProgressMinimum = bound; else state.ProgressMaximum = bound;
            state.ProgressValue = state.ClampProgressValue(state.ProgressValue);
        }

        /// <summary>
        /// A bound time takes precedence over the local value.
        /// </summary>
        internal static TimeSpan Time(MobileControlState state) => state.TimeBinding?.Value ?? state.TimeValue;
        /// <summary>
        /// Places the time on today's date, so 09:30 becomes today at 09:30.
        /// </summary>
        internal static Value TimeValue(MobileControlState state) => Value.DateTime(DateTime.Today.Add(Time(state)));
        /// <summary>
        /// A bound time is written only through the binding. The local field and the post are used
        /// only when no binding exists, and SetDate and SetColour follow the same rule.
        /// </summary>
        private void SetTime(MobileControlState state, TimeSpan time)
        {
            if (state.TimeBinding is { } binding)
            {
                binding.Set(time);
                return;
            }
            state.TimeValue = time;
            PostControlState(state);
        }

        /// <summary>
        /// Replaces one component and keeps the other, and seconds are always set to 0. Any
        /// component other than Hour is treated as the minute. Starting from 09:45, setting Hour to
        /// 18 gives 18:45:00 and setting the minute to 5 gives 09:05:00, while 24 or 60 throw.
        /// </summary>
        private void SetTimeComponent(MobileControlState state, Component component, int value)
        {
            var current = Time(state);
            switch (component)
            {
                case Component.Hour:
                    if (value is < 0 or > 23) throw Error("Hour must be between 0 and 23.");
                    SetTime(state, new TimeSpan(value, current.Minutes, 0));
                    return;
                default:
                    if (value is < 0 or > 59) throw Error("Minute must be between 0 and 59.");
                    SetTime(state, new TimeSpan(current.Hours, value, 0));
                    return;
            }
        }

        /// <summary>
        /// Drops the time of day, so a value at 16:20 comes back as midnight of the same day.
        /// </summary>
        internal static DateTime Date(MobileControlState state) { var date = state.DateBinding?.Value ?? state.DateValue; return date.Date; }
        internal static Value DateValue(MobileControlState state) => Value.DateTime(Date(state));
        private void SetDate(MobileControlState state, DateTime date)
        {
            if (state.DateBinding is { } binding) binding.Set(date);
            else { state.DateValue = date; PostControlState(state); }
        }

        /// <summary>
        /// A bound colour takes precedence over the local value.
        /// </summary>
        internal static long Colour(MobileControlState state) => state.ColourBinding?.Value ?? state.ColourValue;
        private void SetColour(MobileControlState state, long colour)
        {
            if (state.ColourBinding is { } binding) binding.Set(colour);
            else { state.ColourValue = colour; PostControlState(state); }
        }

        /// <summary>
        /// A bound selection index takes precedence over ListSelectedIndex.
        /// </summary>
        internal static int Selection(MobileControlState state) => state.SelectionBinding?.Value ?? state.ListSelectedIndex;
        private void SetSelection(MobileControlState state, int index)
        {
            if (state.SelectionBinding is { } binding)
            {
                binding.Set(index);
                return;
            }
            // Without a binding, SelectionChanged fires only when the index changes, and the event
            // is raised under the control's own type name.
            var changed = state.ListSelectedIndex != index;
            state.ListSelectedIndex = index;
            PostControlState(state);
            if (changed)
                Begin(Fire(Value.Obj(state.Instance), state.Type.ToString(), "SelectionChanged"));
        }

        /// <summary>
        /// After row edits the selection has to be published again even if the index is unchanged.
        /// With a binding, Set is called only for a new index and the state is posted otherwise;
        /// without one, SetSelection stores, posts and fires only on change.
        /// </summary>
        private void SetListSelection(MobileControlState state, int index)
        {
            if (state.SelectionBinding is { } binding)
            {
                if (binding.Value != index) binding.Set(index);
                else PostControlState(state);
            }
            else SetSelection(state, index);
        }

        /// <summary>
        /// Releases the row's tag when one is stored. It is called before a row, or all rows, are
        /// removed, so each stored tag gets released.
        /// </summary>
        private void ReleaseOwnedRowValues(MobileControlState state, int index)
        {
            if (!state.ListRowTags[index].IsNothing)
                _vm.ReleaseValueFromNativeStorage(state.ListRowTags[index]);
        }

        /// <summary>Validates and applies one slider bound, preserving an owned value binding's guarded source writeback.</summary>
        internal static void SetSliderBound(MobileControlState state, double bound, bool minimum)
        {
            if (minimum && bound > state.SliderMaximum)
                throw Error("Minimum cannot exceed Maximum.");
            if (!minimum && bound < state.SliderMinimum)
                throw Error("Maximum cannot be less than Minimum.");
            if (minimum) state.SliderMinimum = bound; else state.SliderMaximum = bound;
            // With a binding, the bound value is clamped and written back only when clamping
            // changed it, so an in-range value causes no write. Without a binding, the local value
            // is clamped in place. Equal bounds pass, as they do for the progress bounds.
            if (state.ValueBinding is { } binding)
            {
                var clamped = state.ClampSliderValue(binding.Value);
                if (clamped != binding.Value) binding.Set(clamped);
            }
            else state.SliderValue = state.ClampSliderValue(state.SliderValue);
        }

        /// <summary>
        /// The getter wraps the result of get in a string value, and the setter converts the
        /// assigned value with AsString before calling set.
        /// </summary>
        private void RegisterProperty<T>(string typeName, string name,
            Func<MobileControlState, string> get,
            Action<MobileControlState, string> set)
        {
            _vm.RegisterNativeProperty(typeName, name, (vm, args) => Value.Str(get(State(args[0]))));
            RegisterPropertySetter(typeName, name, (state, value) => set(state, value.AsString));
        }

        /// <summary>
        /// Each setter built here applies the value, posts the control state so the UI updates, and
        /// returns the assigned value.
        /// </summary>
        private void RegisterPropertySetter(string typeName, string name, Action<MobileControlState, Value> apply)
        {
            _vm.RegisterNativePropertySetter(typeName, name, (vm, args) =>
            {
                var state = State(args[0]);
                apply(state, args[1]);
                PostControlState(state);
                return args[1];
            });
        }
    }
