/*
 * Holds per-page state and tree-view node handling, plus the value, property and drawing plumbing
 * shared by the mobile controls. Control values (tree selection, time, date, colour, list
 * selection, slider) follow one pattern: when a binding is attached, reads take its value and
 * writes go through its Set; otherwise a field on the control state is updated, the state is
 * posted, and some setters fire a change event only when the value differs. Tree edits detach the
 * removed subtree, release its owner from native storage and then reapply the selection, clearing
 * it when the removed subtree held it. Platform input observers first check the page token and
 * input gates, then admit queued work that checks them again before touching control state.
 */
using Telsaren.Compiler;
using Telsaren.Mobile.Layout;
using Telsaren.VM;
using SkiaSharp;

namespace Telsaren.StdLib.Mobile;

public sealed partial class MobileExecutionSession
{
    /// <summary>
    /// Every PageState gets a fresh Id when it is built, separate from the optional SourceId it was
    /// created from; Generation starts at 1 rather than 0.
    /// </summary>
    private sealed class PageState(TelsarenInstance instance, Guid? sourceId)
    {
        public readonly TelsarenInstance Instance = instance;
        public readonly Guid Id = Guid.NewGuid();
        public readonly Guid? SourceId = sourceId;
        public string Header = "";
        /// <summary>
        /// Restoration data starts as the text "{}" and is kept even while RestorationEnabled is
        /// false.
        /// </summary>
        public string RestorationState = "{}";
        public bool RestorationEnabled = false;
        public bool Opened = false;
        public bool Active = false;
        public long Generation = 1;
        public long InputLifetime;
        public StackState? Stack;
        /// <summary>
        /// Binding leases created for this page; each carries its own lifetime plus rebind,
        /// invalidate and dispose callbacks.
        /// </summary>
        public readonly List<BindingLease> Bindings = [];
    }

    private sealed partial record BindingLease(
        long Lifetime,
        Func<MobileBindingToken, bool> Current,
        Action Rebind,
        Action Invalidate,
        Action Dispose);

    // --- tree helper queries -------------------------------------------

    private MobileTreeViewNodeState RootNodeAt(MobileControlState state, int index)
    {
        // Empty TreeRoots makes every index fail, including 0.
        if (index < 0 || index >= state.TreeRoots.Count) throw Error("The root node index must be between 0 and the root node count minus one.");
        return state.TreeRoots[index];
    }

    private MobileTreeViewNodeState ChildAt(MobileTreeViewNodeState parent, int index)
    {
        if (index < 0 || index >= parent.Children.Count) throw Error("The child node index must be between 0 and the child count minus one.");
        return parent.Children[index];
    }

    /// <summary>
    /// The selection test has to run before RemoveAt, because SelectionContains finds the selected
    /// node by searching TreeRoots and walking Parent links, and both are gone afterwards.
    /// </summary>
    private void RemoveRootNode(MobileControlState state, int index)
    {
        var removed = RootNodeAt(state, index);
        var removedWasSelected = SelectionContains(state, removed);
        state.TreeRoots.RemoveAt(index);
        DetachSubtree(removed);
        // Only the removed node's own owner is released here; its descendants are just detached.
        _vm.ReleaseValueFromNativeStorage(Value.Obj(removed.Owner));
        // Passing null clears the selection when it sat inside the removed subtree; otherwise the
        // current selection is reapplied so the changed tree is still posted.
        ApplyTreeAndSelection(state, removedWasSelected ? null : CurrentTreeSelection(state));
    }

    /// <summary>
    /// tree is null when the parent is not attached to a tree control; the node is then detached
    /// and released, but no selection update or post happens.
    /// </summary>
    private void RemoveChildNode(MobileControlState? tree, MobileTreeViewNodeState parent, int index)
    {
        var removed = ChildAt(parent, index);
        var removedWasSelected = tree is not null && SelectionContains(tree, removed);
        parent.Children.RemoveAt(index);
        DetachSubtree(removed);
        _vm.ReleaseValueFromNativeStorage(Value.Obj(removed.Owner));
        if (tree is not null) ApplyTreeAndSelection(tree, removedWasSelected ? null : CurrentTreeSelection(tree));
    }

    private void RemoveAllChildren(MobileControlState? tree, MobileTreeViewNodeState parent)
    {
        var removedWasSelected = false;
        foreach (var child in parent.Children.ToArray())
        {
            // One selected node anywhere under any removed child is enough to clear the selection
            // once, after all children are gone.
            if (tree is not null && SelectionContains(tree, child)) removedWasSelected = true;
            DetachSubtree(child);
            _vm.ReleaseValueFromNativeStorage(Value.Obj(child.Owner));
        }
        parent.Children.Clear();
        if (tree is not null) ApplyTreeAndSelection(tree, removedWasSelected ? null : CurrentTreeSelection(tree));
    }

    /// <summary>
    /// Clears Parent and OwningTree on the node and on every descendant, but keeps each Children
    /// list, so the detached subtree stays intact as a structure.
    /// </summary>
    private static void DetachSubtree(MobileTreeViewNodeState node)
    {
        node.Parent = null;
        node.OwningTree = null;
        foreach (var child in node.Children) DetachSubtree(child);
    }

    /// <summary>
    /// True when the selected node is the given node itself or one of its descendants. Example:
    /// with A &gt; B &gt; C and C selected, asking about B walks C, then B, and matches; asking
    /// about a sibling of B reaches A, then null, and returns false.
    /// </summary>
    private static bool SelectionContains(MobileControlState tree, MobileTreeViewNodeState ancestor)
    {
        var selectedId = CurrentTreeSelection(tree);
        if (selectedId is not { } id) return false;
        for (var node = FindNode(tree, id); node is not null; node = node.Parent)
            if (ReferenceEquals(node, ancestor)) return true;
        return false;
    }

    /// <summary>
    /// Depth-first, pre-order search over every root; the first node whose id matches wins.
    /// </summary>
    private static MobileTreeViewNodeState? FindNode(MobileControlState tree, Guid nodeId)
    {
        foreach (var root in tree.TreeRoots)
        {
            if (root.NodeId == nodeId) return root;
            if (FindNode(root, nodeId) is { } nested) return nested;
        }
        return null;
    }

    /// <summary>
    /// A binding takes precedence; if a binding exists but holds null, the local TreeSelectedNodeId
    /// field is used instead.
    /// </summary>
    private static Guid? CurrentTreeSelection(MobileControlState state)
        => state.TreeSelectionBinding?.Value ?? state.TreeSelectedNodeId;

    /// <summary>
    /// Returns Nothing both when nothing is selected and when the selected id no longer matches a
    /// node in this tree.
    /// </summary>
    private Value SelectedNodeValue(MobileControlState state)
    {
        var selected = CurrentTreeSelection(state);
        return selected is { } id && FindNode(state, id) is { } node
            ? Value.Obj(node.Owner) : Value.NothingValue;
    }

    /// <summary>
    /// With a binding, the change is handed to Set and nothing is posted or fired here. Without
    /// one, the state is always posted, but SelectionChanged fires only if the id actually changed.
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
        if (changed) Begin(Fire(Value.Obj(state.Instance), "TreeView", "SelectionChanged", null));
    }

    /// <summary>
    /// For bound trees, Set is called only when the value differs; when it is equal, PostTree still
    /// marks the snapshot dirty and posts, so a structural change is not lost. Unbound trees mark
    /// the snapshot dirty before ApplyTreeSelection posts.
    /// </summary>
    private void ApplyTreeAndSelection(MobileControlState state, Guid? nodeId)
    {
        if (state.TreeSelectionBinding is { } binding)
        {
            if (!Nullable.Equals(binding.Value, nodeId)) binding.Set(nodeId);
            else PostTree(state);
            return;
        }
        state.TreeSnapshotDirty = true;
        ApplyTreeSelection(state, nodeId);
    }

    /// <summary>
    /// The dirty flag is set before posting so the post carries a fresh tree snapshot.
    /// </summary>
    private void PostTree(MobileControlState state)
    {
        state.TreeSnapshotDirty = true;
        PostControlState(state);
    }

    /// <summary>
    /// Sets IsExpanded on every node in the tree, but records only changed nodes that have
    /// children. Example: a root with two children, one of which has a child, all collapsed;
    /// expanding flips four nodes, yet NodeExpanded fires only for the root and that one child.
    /// Leaf-only changes return before PostTree.
    /// </summary>
    private void SetExpandedRecursive(MobileControlState state, bool expanded)
    {
        var changed = new List<MobileTreeViewNodeState>();
        ApplyExpanded(state.TreeRoots);
        if (changed.Count == 0) return;
        PostTree(state);
        foreach (var node in changed)
            Begin(Fire(Value.Obj(state.Instance), "TreeView", expanded ? "NodeExpanded" : "NodeCollapsed", [Value.Obj(node.Owner)]));
        return;
        // Local function that captures expanded and changed; it recurses into children whether or
        // not the parent changed.
        void ApplyExpanded(List<MobileTreeViewNodeState> nodes)
        {
            foreach (var node in nodes)
            {
                if (node.IsExpanded != expanded)
                {
                    node.IsExpanded = expanded;
                    if (node.Children.Count > 0) changed.Add(node);
                }
                ApplyExpanded(node.Children);
            }
        }
    }

    /// <summary>
    /// A detached node (no OwningTree) only updates its flag. An attached leaf is posted but raises
    /// no expand or collapse event.
    /// </summary>
    private void ApplyNodeExpanded(MobileTreeViewNodeState node, bool expanded)
    {
        if (node.IsExpanded == expanded) return;
        node.IsExpanded = expanded;
        if (node.OwningTree is not { } tree) return;
        PostTree(tree);
        if (node.Children.Count == 0) return;
        Begin(Fire(Value.Obj(tree.Instance), "TreeView", expanded ? "NodeExpanded" : "NodeCollapsed",
            [Value.Obj(node.Owner)]));
    }

    /// <summary>
    /// The NativeStorageReleased flag makes repeat calls no-ops, and unknown instances are ignored.
    /// Only direct children have their owners released and links cleared; the node's own Tag and
    /// Icon are released and reset, and IconPayload is dropped with the icon.
    /// </summary>
    private void ReleaseNode(Telsaren.VM.VM vm, TelsarenInstance instance)
    {
        if (!_treeViewNodes.TryGetValue(instance, out var node)
            || node.NativeStorageReleased) return;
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

    /// <summary>
    /// Applies only to trees with a selection binding; it goes straight to the binding's Observe
    /// with the caller's echo revision rather than through the work queue. Unbound trees and
    /// unknown pages or controls get RejectedStale.
    /// </summary>
    public MobileEnqueueStatus ObserveControlTreeSelection(Guid pageId, Guid controlId,
        Guid? nodeId, long? echoRevision)
    {
        if (PageInputToken(pageId) is null || !_inputAllowed || _debuggerSuppressingInput)
            return MobileEnqueueStatus.RejectedStale;
        return _controlsByPage.TryGetValue(pageId, out var pageControls) &&
            pageControls.TryGetValue(controlId, out var state) &&
            state.TreeSelectionBinding is { } binding
            ? binding.Observe(binding.Token, nodeId, false, false, echoRevision, null)
            : MobileEnqueueStatus.RejectedStale;
    }

    /// <summary>
    /// The page token is captured at admission time. The queued work checks it again, and also
    /// checks that the control is still live, because the page can change before the work runs; an
    /// unknown node id is ignored silently.
    /// </summary>
    public MobileEnqueueStatus ObserveControlTreeExpansion(Guid pageId, Guid controlId,
        Guid nodeId, bool expanded)
    {
        var token = PageInputToken(pageId);
        if (token is null || !_inputAllowed || _debuggerSuppressingInput)
            return MobileEnqueueStatus.RejectedStale;
        return Queue.Admit([new MobileVmWork(token.Value, MobileVmWorkCategory.ValueEvent, "treeexpand",
            () =>
            {
                if (!PageInputTokenIsCurrent(pageId, token.Value)
                    || !_controlsByPage.TryGetValue(pageId, out var pageControls)
                    || !pageControls.TryGetValue(controlId, out var state)
                    || !state.LiveForDelivery) return;
                if (FindNode(state, nodeId) is { } node) ApplyNodeExpanded(node, expanded);
            })]);
    }

    /// <summary>
    /// Same admission and recheck pattern as expansion, but queued in the Activation category; it
    /// only fires NodePressed and changes no state.
    /// </summary>
    public MobileEnqueueStatus ObserveControlTreeNodePressed(Guid pageId, Guid controlId, Guid nodeId)
    {
        var token = PageInputToken(pageId);
        if (token is null || !_inputAllowed || _debuggerSuppressingInput)
            return MobileEnqueueStatus.RejectedStale;
        return Queue.Admit([new MobileVmWork(token.Value, MobileVmWorkCategory.Activation, "treenode",
            () =>
            {
                if (!PageInputTokenIsCurrent(pageId, token.Value)
                    || !_controlsByPage.TryGetValue(pageId, out var pageControls)
                    || !pageControls.TryGetValue(controlId, out var state)
                    || !state.LiveForDelivery) return;
                if (FindNode(state, nodeId) is { } node)
                    Begin(Fire(Value.Obj(state.Instance), "TreeView", "NodePressed", [Value.Obj(node.Owner)]));
            })]);
    }

    // --- enum string conversions ----------------------------------------

    internal static string MobileKeyboardWire(int value) => value switch
    {
        1 => "ASCII", 2 => "NumberPad", 3 => "DecimalPad", 4 => "PhonePad",
        5 => "EmailAddress", 6 => "URL", 7 => "NumbersAndPunctuation",
        _ => "Default"
    };

    /// <summary>
    /// Any value outside 1 to 5, including 0 and negatives, maps to "Default".
    /// </summary>
    internal static string MobileReturnWire(int value) => value switch
    {
        1 => "Done", 2 => "Go", 3 => "Next", 4 => "Search", 5 => "Send",
        _ => "Default"
    };
    /// <summary>
    /// Fills in defaults per control type, then registers the state under the instance. ListBox and
    /// RadioButtons get two empty arrays for row tags and row icons; each is retained for native
    /// storage, stored in a field on the instance and referenced from the state.
    /// </summary>
    private Value CreateControl(MobileLayoutControlType type, Value instance)
    {
        if (!instance.IsObject) throw Error($"A {type} requires an instance.");
        var state = new MobileControlState { Instance = instance.AsObject, Type = type };
        if (type == MobileLayoutControlType.DatePicker)
        {
            // Local time is truncated to the minute, so 14:37:52 becomes 14:37:00.
            var now = DateTime.Now;
            state.TimeValue = new TimeSpan(now.Hour, now.Minute, 0);
        }
        if (type == MobileLayoutControlType.SearchBox) state.PlaceholderText = "Search";
        if (type == MobileLayoutControlType.CalendarPicker)
            state.DateValue = DateTime.Today;
        if (type is MobileLayoutControlType.ListBox or MobileLayoutControlType.RadioButtons)
        {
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

    /// <summary>
    /// Rejects NaN and infinities only; range limits are applied elsewhere.
    /// </summary>
    internal static double GetSliderValue(Value value)
    {
        var number = value.AsDouble;
        if (!double.IsFinite(number)) throw Error("Slider values must be finite numbers.");
        return number;
    }

    internal static double GetProgressValue(Value value)
    {
        var number = value.AsDouble;
        if (!double.IsFinite(number)) throw Error("ProgressBar values must be finite numbers.");
        return number;
    }

    /// <summary>
    /// Each new bound is checked against the opposite bound, so equal bounds are allowed. The
    /// current value is then run through ClampProgressValue again; for example, with value 80,
    /// setting a maximum of 50 passes the 80 through the clamp.
    /// </summary>
    internal static void SetProgressBounds(MobileControlState state, double bound, bool minimum)
    {
        if (minimum && bound > state.ProgressMaximum) throw Error("Minimum cannot exceed Maximum.");
        if (!minimum && bound < state.ProgressMinimum) throw Error("Maximum cannot be less than Minimum.");
        if (minimum) state.ProgressMinimum = bound; else state.ProgressMaximum = bound;
        state.ProgressValue = state.ClampProgressValue(state.ProgressValue);
    }

    /// <summary>
    /// A binding takes precedence when it has a value; otherwise the local TimeValue is used.
    /// </summary>
    internal static TimeSpan GetTimeValue(MobileControlState state)
        => state.TimeBinding?.Value ?? state.TimeValue;

    /// <summary>
    /// The time of day is attached to today's date, since the VM value is a DateTime.
    /// </summary>
    internal static Value GetTimeDisplayValue(MobileControlState state)
        => Value.DateTime(DateTime.Today.Add(GetTimeValue(state)));

    /// <summary>
    /// On the binding path nothing is posted here; only the unbound path posts directly.
    /// </summary>
    private void SetTimeValue(MobileControlState state, TimeSpan time)
    {
        if (state.TimeBinding is { } binding) binding.Set(time);
        else { state.TimeValue = time; PostControlState(state); }
    }

    /// <summary>
    /// Any component other than Hour is treated as the minute, and seconds are always reset to
    /// zero. Example: 10:45 with Hour set to 7 gives 07:45:00.
    /// </summary>
    private void SetTimeComponent(MobileControlState state, Component component, int value)
    {
        var time = GetTimeValue(state);
        switch (component)
        {
            case Component.Hour:
                if (value is < 0 or > 23) throw Error("Hour must be between 0 and 23.");
                SetTimeValue(state, new TimeSpan(value, time.Minutes, 0));
                break;

            default:
                if (value is < 0 or > 59) throw Error("Minute must be between 0 and 59.");
                SetTimeValue(state, new TimeSpan(time.Hours, value, 0));
                break;
        }
    }

    /// <summary>
    /// Bound or local, the result is always truncated to midnight of its date.
    /// </summary>
    internal static DateTime GetDateValue(MobileControlState state)
    {
        var value = state.DateBinding?.Value ?? state.DateValue;
        return value.Date;
    }

    internal static Value GetDateDisplayValue(MobileControlState state)
        => Value.DateTime(GetDateValue(state));

    private void SetDateValue(MobileControlState state, DateTime date)
    {
        if (state.DateBinding is { } binding) binding.Set(date);
        else { state.DateValue = date; PostControlState(state); }
    }

    internal static long GetColourValue(MobileControlState state)
        => state.ColourBinding?.Value ?? state.ColourValue;

    private void SetColourValue(MobileControlState state, long colour)
    {
        if (state.ColourBinding is { } binding) binding.Set(colour);
        else { state.ColourValue = colour; PostControlState(state); }
    }

    internal static int GetSelectionIndex(MobileControlState state)
        => state.SelectionBinding?.Value ?? state.ListSelectedIndex;

    /// <summary>
    /// The event name prefix comes from the control type's enum name, so a ListBox fires under
    /// "ListBox".
    /// </summary>
    private void SetSelectionIndex(MobileControlState state, int index)
    {
        if (state.SelectionBinding is { } binding)
        {
            binding.Set(index);
            return;
        }
        var changed = state.ListSelectedIndex != index;
        state.ListSelectedIndex = index;
        PostControlState(state);
        if (changed) Begin(Fire(Value.Obj(state.Instance), state.Type.ToString(), "SelectionChanged"));
    }

    /// <summary>
    /// When a bound value already equals the UI's index, no Set happens, but the state is still
    /// posted so the platform view resyncs.
    /// </summary>
    private void SetSelectionFromUi(MobileControlState state, int index)
    {
        if (state.SelectionBinding is { } binding)
        {
            if (binding.Value != index) binding.Set(index);
            else PostControlState(state);
        }
        else SetSelectionIndex(state, index);
    }

    /// <summary>
    /// The index is not bounds-checked, and the slot is left as it is; callers must pass a valid
    /// index and overwrite the entry themselves.
    /// </summary>
    private void ReleaseRowTag(MobileControlState state, int index)
    {
        if (!state.ListRowTags[index].IsNothing)
            _vm.ReleaseValueFromNativeStorage(state.ListRowTags[index]);
    }

    // --- slider methods -------------------------------------------------

    internal static void SetSliderBounds(MobileControlState state, double bound, bool minimum)
    {
        // Same bound rules as the progress bar. For a bound slider, Set is called only when
        // clamping changes the value, which avoids echoing unchanged values back through the
        // binding.
        if (minimum && bound > state.SliderMaximum) throw Error("Minimum cannot exceed Maximum.");
        if (!minimum && bound < state.SliderMinimum) throw Error("Maximum cannot be less than Minimum.");
        if (minimum) state.SliderMinimum = bound; else state.SliderMaximum = bound;
        if (state.ValueBinding is { } binding)
        {
            var current = state.ClampSliderValue(binding.Value);
            if (current != binding.Value) binding.Set(current);
        }
        else state.SliderValue = state.ClampSliderValue(state.SliderValue);
    }

    /// <summary>
    /// The getter wraps the string in a VM value; the setter goes through RegisterSetter, which
    /// converts the argument with AsString.
    /// </summary>
    private void RegisterStringProperty(string typeName, string name,
        Func<MobileControlState, string> get, Action<MobileControlState, string> set)
    {
        _vm.RegisterNativeProperty(typeName, name, (_, args)
            => Value.Str(get(State(args[0]))));
        RegisterSetter(typeName, name, (state, value) => set(state, value.AsString));
    }

    /// <summary>
    /// args[0] is the receiver and args[1] the assigned value. Every assignment is posted, and the
    /// assigned value is returned as the expression result.
    /// </summary>
    private void RegisterSetter(string typeName, string name, Action<MobileControlState, Value> apply)
    {
        _vm.RegisterNativePropertySetter(typeName, name, (_, args) =>
        {
            var state = State(args[0]);
            apply(state, args[1]);
            PostControlState(state);
            return args[1];
        });
    }

    /// <summary>
    /// The opaque graphics root is resolved before taking _stateLock; the drawing state is ensured
    /// under the lock. A missing drawing state makes the getter return Nothing, while the setter
    /// throws.
    /// </summary>
    private void RegisterGraphicsProperty(string name, Func<MobileGraphicsState, Value> get,
        Action<MobileGraphicsState, Value>? set = null)
    {
        _vm.RegisterNativeProperty("Graphics", name, (_, args) =>
        {
            var graphics = _vm.ResolveOpaqueRoot(args[0], "Toolkit.Mobile.Drawing.Graphics");
            lock (_stateLock)
            {
                var state = State(args[0]);
                EnsureGraphicsDrawing(state, graphics);
                return graphics.GetOpaqueState() is MobileGraphicsState drawing ? get(drawing) : Value.NothingValue;
            }
        });
        if (set is null) return;
        _vm.RegisterNativePropertySetter("Graphics", name, (_, args) =>
        {
            var graphics = _vm.ResolveOpaqueRoot(args[0], "Toolkit.Mobile.Drawing.Graphics");
            lock (_stateLock)
            {
                var state = State(args[0]);
                EnsureGraphicsDrawing(state, graphics);
                if (graphics.GetOpaqueState() is not MobileGraphicsState drawing)
                    throw Error("Graphics state is unavailable.");
                set(drawing, args[1]);
                PostControlState(state);
            }
            return args[1];
        });
    }

    /// <summary>
    /// The receiver is dropped from the arguments passed on: the slice takes args[1] up to, but not
    /// including, args[arity], so an arity of 5 passes four values. The method always returns Null
    /// after posting.
    /// </summary>
    private void RegisterGraphicsDrawing(string name, int arity, Action<MobileGraphicsState, Value[]> draw)
    {
        _vm.RegisterNativeMethod("Graphics", name, arity, (_, args) =>
        {
            var graphics = _vm.ResolveOpaqueRoot(args[0], "Toolkit.Mobile.Drawing.Graphics");
            lock (_stateLock)
            {
                var state = State(args[0]);
                EnsureGraphicsDrawing(state, graphics);
                if (graphics.GetOpaqueState() is not MobileGraphicsState drawing)
                    throw Error("Graphics state is unavailable.");
                draw(drawing, args[1..arity].ToArray());
                PostControlState(state);
            }
            return Value.NullValue;
        });
    }

    /// <summary>
    /// SKRect.Create takes origin plus size, so (10, 20, 30, 40) yields left 10, top 20, right 40,
    /// bottom 60; doubles are narrowed to float.
    /// </summary>
    internal static SKRect Rectangle(Value x, Value y, Value width, Value height)
        => SKRect.Create((float)x.AsDouble, (float)y.AsDouble, (float)width.AsDouble, (float)height.AsDouble);

    private void RegisterListEdgeMethod(string name, bool leading)
    {
        _vm.RegisterNativeMethod("ListBox", name, 4, (_, args) => InvokeListEdgeMethod(args, leading));
    }

    /// <summary>
    /// Row accessors are registered on ListBox with a row-index argument for the getter and a row
    /// index plus value for the setter.
    /// </summary>
    private void RegisterListRowAccessors(string getter, string setter,
        Func<MobileListRowSnapshot, Value> read,
        Func<MobileListRowSnapshot, Value, MobileListRowSnapshot> write)
    {
        _vm.RegisterNativeMethod("ListBox", getter, 1, (_, args) => ReadListRowProperty(args, read));
        _vm.RegisterNativeMethod("ListBox", setter, 2, (_, args) => WriteListRowProperty(args, write));
    }

    /// <summary>
    /// Both sides must be finite and positive; the limit applies after scaling. Example: 2048 ×
    /// 1024 at scale 3 gives 6144 wide and is rejected, while exactly 4096 passes.
    /// </summary>
    internal static void ValidatePictureSize(double width, double height, double scale)
    {
        if (!double.IsFinite(width) || !double.IsFinite(height) || width <= 0 || height <= 0)
            throw new RuntimeError("Picture width and height must be greater than zero.",
                SourceLocation.None, ErrorCategory.InvalidArgument);
        if (width * scale > 4096 || height * scale > 4096)
            throw new RuntimeError("The blank picture exceeds the Mobile image limit of 4096 × 4096 pixels (≈64 MiB RGBA).",
                SourceLocation.None, ErrorCategory.InvalidArgument);
    }

    /// <summary>
    /// Out-of-range indices map to -1 instead of throwing; for example, with 3 rows, index 3 or -2
    /// gives -1.
    /// </summary>
    internal static int ResolveListIndex(MobileControlState state, Value index)
        => index.AsInt < 0 || index.AsInt >= state.ListRows.Count ? -1 : (int)index.AsInt;

    /// <summary>
    /// A row counts as selectable only if it has details, is enabled and is not a separator. The
    /// index itself is not checked here.
    /// </summary>
    internal static bool IsSelectableListRow(MobileControlState state, int index)
    {
        var row = state.ListRowDetails[index];
        return row is not null && row.Enabled && !row.IsSeparator;
    }

    /// <summary>
    /// Both finalizers release through the VM they are given rather than _vm.
    /// </summary>
    private void FinalizeMobileTreeNode(Telsaren.VM.VM finalizerVm, TelsarenInstance finalized)
        => ReleaseNode(finalizerVm, finalized);

    private void FinalizeTreeViewNode(Telsaren.VM.VM finalizerVm, TelsarenInstance finalized)
        => ReleaseNode(finalizerVm, finalized);

    /// <summary>
    /// Searches the given node's descendants depth-first but never the node itself; the tree-level
    /// FindNode checks each root before calling this.
    /// </summary>
    internal static MobileTreeViewNodeState? FindNode(MobileTreeViewNodeState node, Guid nodeId)
    {
        foreach (var child in node.Children)
        {
            if (child.NodeId == nodeId) return child;
            if (FindNode(child, nodeId) is { } nested) return nested;
        }
        return null;
    }
}
