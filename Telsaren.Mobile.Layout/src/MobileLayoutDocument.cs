/*
 * Holds one mobile page layout. It has two ordered top-level id lists (primary and secondary), an
 * optional footer row, and id-keyed dictionaries of rows, columns and controls that form a tree
 * through their child-id lists. The traversal methods walk that tree in compact order (primary,
 * secondary, footer) to produce leaf ids. The lookup methods find an item's row, column or
 * expander by scanning every container. Validate collects range, ownership, nesting and naming
 * errors into one list, and EnsureValid throws if any are found. CreateRuntimeProjection calls
 * EnsureValid before it snapshots the containers, so a projection is never built from a document
 * that fails validation.
 */
using System.Globalization;

namespace Telsaren.Mobile.Layout;

public sealed partial class MobileLayoutDocument
{
    /// <summary>
    /// Defaults to CurrentVersion (14). Validate accepts only values from 1 through CurrentVersion.
    /// </summary>
    public int Version { get; set; } = CurrentVersion;
    public const int SectionVersion = 14;
    public const int CurrentVersion = SectionVersion;
    /// <summary>
    /// CreateRuntimeProjection picks one of the three runtime versions. Any section column gives 6,
    /// otherwise a footer row gives 5, and a document with neither gives 4.
    /// </summary>
    public const int RuntimeVersion = 4;
    public const int FooterRuntimeVersion = 5;
    public const int SectionRuntimeVersion = 6;
    /// <summary>
    /// Validate reports Guid.Empty here as a missing page ID.
    /// </summary>
    public Guid PageId { get; set; }
    public string Header { get; set; } = "";
    public MobilePageTitleStyle TitleStyle { get; set; } = default;
    public MobileToolbarPlacement ToolbarPlacement { get; set; } = default;
    /// <summary>
    /// This list is get-only, so callers change it in place; DeepClone copies its items into the
    /// clone's list.
    /// </summary>
    public List<MobileToolbarAction> ToolbarActions { get; } = [];
    public MobileLayoutSpacing Spacing { get; set; } = new();
    /// <summary>
    /// Top-level ids in display order. ValidateMembership accepts controls, rows and section
    /// columns here, but not plain columns.
    /// </summary>
    public List<Guid> PrimaryControlIds { get; } = [];
    public List<Guid> SecondaryControlIds { get; } = [];
    /// <summary>
    /// Rows, columns and controls are keyed by id, and containers refer to one another only through
    /// these keys. Lookups such as GroupOfItem then use the stored row.Id, column.Id or
    /// expander.Id.
    /// </summary>
    public Dictionary<Guid, MobileLayoutRow> Rows { get; } = [];
    public Dictionary<Guid, MobileLayoutColumn> Columns { get; } = [];
    /// <summary>
    /// When set, this must name an entry of Rows that is not also listed in either group.
    /// </summary>
    public Guid? FooterRowId { get; set; }
    public MobileLayoutGroupSize PrimaryGroupSize { get; set; } = new();
    public MobileLayoutGroupSize SecondaryGroupSize { get; set; } = new();
    /// <summary>
    /// Holds visual controls and non-visual components alike. Non-visual components must stay out
    /// of every group and container.
    /// </summary>
    public Dictionary<Guid, MobileLayoutControl> Controls { get; } = [];
    /// <summary>
    /// Evaluated lazily, so each enumeration reflects the current contents of Controls.
    /// </summary>
    public IEnumerable<MobileLayoutControl> NonVisualComponents => Controls.Values.Where(control => control.IsNonVisual);

    // Controls authored into either group, including those nested in rows,
    // columns and expanders, followed by non-visual components.

    public IEnumerable<MobileLayoutControl> AuthoredControlsInOrder() =>
        LeafControlIdsInOrder().Select(id => Controls[id]).Concat(NonVisualComponents);

    /// <summary>
    /// Any slot other than Primary maps to the secondary list. The returned list is the live list,
    /// not a copy.
    /// </summary>
    public IReadOnlyList<Guid> ControlIdsForSlot(MobileLayoutGroupSlot slot) =>
        slot == MobileLayoutGroupSlot.Primary ? PrimaryControlIds : SecondaryControlIds;

    public MobileLayoutGroupSize GroupSizeForSlot(MobileLayoutGroupSlot slot) =>
        slot == MobileLayoutGroupSlot.Primary ? PrimaryGroupSize : SecondaryGroupSize;

    /// <summary>
    /// Strips the id from the dictionary and from every child list. An entry of Rows or Columns
    /// keyed by this id is not removed. List.Remove drops only the first occurrence in each list.
    /// </summary>
    public void RemoveControl(Guid controlId)
    {
        Controls.Remove(controlId);
        PrimaryControlIds.Remove(controlId);
        SecondaryControlIds.Remove(controlId);
        foreach (var row in Rows.Values) row.ChildIds.Remove(controlId);
        foreach (var column in Columns.Values) column.ChildIds.Remove(controlId);
        foreach (var control in Controls.Values) control.ExpanderChildIds.Remove(controlId);
    }

    // Groups in compact order: primary, secondary, footer.

    public IEnumerable<Guid> ControlIdsCompactOrder() =>
        FooterRowId is { } footer
            ? PrimaryControlIds.Concat(SecondaryControlIds).Append(footer)
            : PrimaryControlIds.Concat(SecondaryControlIds);

    /// <summary>
    /// Depth-first walk. Row and column ids expand into their descendants and are never yielded
    /// themselves, while a control id, including an expander's, is yielded before its expander
    /// children. For example, Primary [R] with R.ChildIds [A, C] and C.ChildIds [B] yields A, then
    /// B. The walk ends because of a nesting rule that ValidateMembership enforces: a row inside a
    /// plain column may not hold a column.
    /// </summary>
    public IEnumerable<Guid> LeafControlIdsInOrder()
    {
        foreach (var id in ControlIdsCompactOrder())
        {
            // Rows are checked before columns and columns before controls, so an id found in
            // several dictionaries is treated by the first match.
            if (Rows.TryGetValue(id, out var row))
            {
                foreach (var leafId in RowLeavesInOrder(row)) yield return leafId;
            }
            else if (Columns.TryGetValue(id, out var section))
            {
                foreach (var leafId in ColumnLeavesInOrder(section)) yield return leafId;
            }
            else
            {
                // An id that is in no dictionary is still yielded here. AuthoredControlsInOrder
                // then indexes Controls directly and throws KeyNotFoundException for it.
                yield return id;
                if (Controls.TryGetValue(id, out var control) && control.IsExpander)
                {
                    foreach (var leafId in ExpanderLeavesInOrder(control)) yield return leafId;
                }
            }
        }
    }

    /// <summary>
    /// Only a row child is expanded; every other child id is yielded as it stands.
    /// </summary>
    private IEnumerable<Guid> ExpanderLeavesInOrder(MobileLayoutControl expander)
    {
        // An expander holds its flat leaf ids or one row's descendants.

        foreach (var childId in expander.ExpanderChildIds)
        {
            if (Rows.TryGetValue(childId, out var row))
            {
                foreach (var leafId in RowLeavesInOrder(row)) yield return leafId;
            }
            else
            {
                yield return childId;
            }
        }
    }

    /// <summary>
    /// Column children are expanded through ColumnLeavesInOrder, which can in turn come back here
    /// for rows nested in those columns.
    /// </summary>
    private IEnumerable<Guid> RowLeavesInOrder(MobileLayoutRow row)
    {
        foreach (var childId in row.ChildIds)
        {
            if (Columns.TryGetValue(childId, out var column))
            {
                foreach (var leafId in ColumnLeavesInOrder(column)) yield return leafId;
            }
            else
            {
                yield return childId;
            }
        }
    }

    /// <summary>
    /// The counterpart of RowLeavesInOrder: a row child is expanded, and every other id is a leaf.
    /// </summary>
    private IEnumerable<Guid> ColumnLeavesInOrder(MobileLayoutColumn column)
    {
        foreach (var childId in column.ChildIds)
        {
            if (Rows.TryGetValue(childId, out var row))
            {
                foreach (var leafId in RowLeavesInOrder(row)) yield return leafId;
            }
            else
            {
                yield return childId;
            }
        }
    }

    /// <summary>
    /// Linear scan that returns the first row, in dictionary order, whose children include the id.
    /// A valid document has at most one such row, because each id has a single owner.
    /// </summary>
    public MobileLayoutRow? RowOf(Guid controlId) =>
        Rows.Values.FirstOrDefault(row => row.ChildIds.Contains(controlId));

    public MobileLayoutColumn? ColumnOf(Guid id) =>
        Columns.Values.FirstOrDefault(column => column.ChildIds.Contains(id));

    /// <summary>
    /// ColumnOf(id) is not { IsSection: false } holds when the id is in no column or only in a
    /// section. This matches the depth rule: rows inside plain columns or inside expanders may not
    /// hold columns.
    /// </summary>
    public bool RowAcceptsColumns(Guid id) =>
        ColumnOf(id) is not { IsSection: false } && ExpanderOf(id) is null;

    public MobileLayoutControl? ExpanderOf(Guid id) =>
        Controls.Values.FirstOrDefault(control => control.IsExpander && control.ExpanderChildIds.Contains(id));

    /// <summary>
    /// The casts to object let the three container types share one ?? chain. A row wins over a
    /// column, and a column wins over an expander.
    /// </summary>
    public object? ContainerOf(Guid controlId) =>
        (object?)RowOf(controlId) ?? (object?)ColumnOf(controlId) ?? ExpanderOf(controlId);

    /// <summary>
    /// Climbs owners until one of the group lists holds the id. For example, control X in row R,
    /// inside section S, listed in Primary, goes X→R→S and returns Primary. Items under the footer
    /// return null, since the footer row is in neither list.
    /// </summary>
    public MobileLayoutGroupSlot? GroupOfItem(Guid id)
    {
        if (PrimaryControlIds.Contains(id)) return MobileLayoutGroupSlot.Primary;
        if (SecondaryControlIds.Contains(id)) return MobileLayoutGroupSlot.Secondary;
        if (RowOf(id) is { } row) return GroupOfItem(row.Id);
        if (ColumnOf(id) is { } column) return GroupOfItem(column.Id);
        // Expanders sit directly in a group, so the climb checks only one level here instead of
        // recursing.
        if (ExpanderOf(id) is { } expander)
        {
            if (PrimaryControlIds.Contains(expander.Id)) return MobileLayoutGroupSlot.Primary;
            if (SecondaryControlIds.Contains(expander.Id)) return MobileLayoutGroupSlot.Secondary;
        }
        return null;
    }

    // True when the id names the footer row itself or an item nested
    // under it through rows and columns.

    public bool IsInFooter(Guid id)
    {
        // With no footer, nothing counts as being in it.
        if (FooterRowId is not { } footer) return false;
        if (id == footer) return true;
        // The walk climbs only through rows and columns, with a row taking precedence as the
        // holder.
        Guid? holder = RowOf(id) is { } row ? row.Id : ColumnOf(id)?.Id;
        return holder is { } parent && IsInFooter(parent);
    }

    /// <summary>
    /// Controls, rows and columns are copied through their own DeepClone under the same keys.
    /// Spacing, the group sizes and each toolbar action are assigned directly, without a DeepClone
    /// call.
    /// </summary>
    public MobileLayoutDocument DeepClone()
    {
        var clone = new MobileLayoutDocument
        {
            Version = Version,
            PageId = PageId,
            Header = Header,
            TitleStyle = TitleStyle,
            ToolbarPlacement = ToolbarPlacement,
            FooterRowId = FooterRowId,
            Spacing = Spacing,
            PrimaryGroupSize = PrimaryGroupSize,
            SecondaryGroupSize = SecondaryGroupSize,
        };
        clone.ToolbarActions.AddRange(ToolbarActions);
        // AddRange copies the ids into the clone's own lists, so reordering a group in one
        // document leaves the other unchanged.
        clone.PrimaryControlIds.AddRange(PrimaryControlIds);
        clone.SecondaryControlIds.AddRange(SecondaryControlIds);

        foreach (var (id, control) in Controls) clone.Controls.Add(id, control.DeepClone());
        foreach (var (id, row) in Rows) clone.Rows.Add(id, row.DeepClone());
        foreach (var (id, column) in Columns) clone.Columns.Add(id, column.DeepClone());
        return clone;
    }

    public IReadOnlyList<MobileLayoutValidationError> Validate()
    {
        var errors = new List<MobileLayoutValidationError>();
        // Version must be in the range 1 through CurrentVersion. A value of 0, a negative value or
        // 15 is reported.
        if (Version is not (> 0 and <= CurrentVersion))
            errors.Add(new("mob.layout.invalid-document", $"Unsupported layout schema version {Version}"));
        if (PageId == Guid.Empty) errors.Add(new("mob.layout.invalid-document", "The layout document has no page ID"));
        // Enum.IsDefined catches numeric values cast into the enum that match no named member.
        if (!Enum.IsDefined(TitleStyle))
            errors.Add(new("mob.layout.invalid-document", "Choose Compact or Large page title style."));
        if (!Enum.IsDefined(ToolbarPlacement))
            errors.Add(new("mob.layout.invalid-document", "Choose Top or Bottom toolbar placement."));
        // The toolbar validator returns a message, or null when the actions pass.
        if (MobileToolbarAction.Validate(ToolbarActions) is { } toolbarError)
            errors.Add(new("mob.layout.invalid-document", toolbarError));

        errors.AddRange(ValidateSpacing());
        errors.AddRange(ValidateGroupSize(MobileLayoutGroupSlot.Primary, PrimaryGroupSize));
        errors.AddRange(ValidateGroupSize(MobileLayoutGroupSlot.Secondary, SecondaryGroupSize));
        // Membership runs before the control loop because its LeavesInsideRows set drives the
        // alignment check below.
        var membership = ValidateMembership();
        errors.AddRange(membership.Errors);
        // One case-insensitive set covers controls, rows and columns together. For example,
        // "Total" on a control and "total" on a row collide.
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var control in Controls.Values)
        {
            errors.AddRange(ValidateControl(control));
            errors.AddRange(MobileInitialProperties.Validate(control));
            // A non-visual component's id must be nonempty and must not also be a key of Rows or
            // Columns.
            if (control.IsNonVisual && (control.Id == Guid.Empty || Rows.ContainsKey(control.Id)
                || Columns.ContainsKey(control.Id)))
                errors.Add(new("mob.layout.invalid-document", $"Non-visual component '{control.Name}' requires a distinct nonempty ID", control.Id));
            // A non-visual component must keep the default sizing for its type, compared by
            // equality with MobileControlSizing.ForType.
            if (control.IsNonVisual && (control.InstanceClass is not null || control.IsDesignerLocked
                || control.Sizing != MobileControlSizing.ForType(control.Type)))
                errors.Add(new("mob.layout.invalid-document", $"Non-visual component '{control.Name}' cannot store a custom class, lock or sizing", control.Id));
            // Blank names are reported and never added to the set, so two blank names are not also
            // reported as duplicates.
            if (string.IsNullOrWhiteSpace(control.Name))
            {
                errors.Add(new("mob.layout.invalid-document", $"Control {control.Id} has an empty name", control.Id));
            }
            else if (!names.Add(control.Name))
            {
                // The first name in enumeration order is kept; each later holder of the same name
                // gets the error.
                errors.Add(new("mob.layout.invalid-document",
                    $"More than one control, row or column is named '{control.Name}'", control.Id));
            }
            // Applies only to controls recorded as leaves of some row. Start and Fill both pass.
            if (membership.LeavesInsideRows.Contains(control.Id)
                && control.Sizing.HorizontalAlignment is not (MobileHorizontalAlignment.Start or MobileHorizontalAlignment.Fill))
            {
                errors.Add(new("mob.layout.invalid-document",
                    $"Control '{control.Name}' sits inside a Row, so its horizontal alignment must be Start",
                    control.Id));
            }
        }
        foreach (var row in Rows.Values)
        {
            errors.AddRange(ValidateRow(row));
            if (string.IsNullOrWhiteSpace(row.Name))
            {
                errors.Add(new("mob.layout.invalid-document", $"Row {row.Id} has an empty name", row.Id));
            }
            else if (!names.Add(row.Name))
            {
                errors.Add(new("mob.layout.invalid-document",
                    $"More than one control, row or column is named '{row.Name}'", row.Id));
            }
        }
        foreach (var column in Columns.Values)
        {
            errors.AddRange(ValidateColumn(column));
            // A section's id must not also be a key of Rows or Controls.
            if (column.IsSection && (Rows.ContainsKey(column.Id) || Controls.ContainsKey(column.Id)))
                errors.Add(new("mob.layout.invalid-document", $"Section '{column.Name}' requires a distinct ID", column.Id));
            if (string.IsNullOrWhiteSpace(column.Name))
            {
                errors.Add(new("mob.layout.invalid-document", $"Column {column.Id} has an empty name", column.Id));
            }
            else if (!names.Add(column.Name))
            {
                errors.Add(new("mob.layout.invalid-document",
                    $"More than one control, row or column is named '{column.Name}'", column.Id));
            }
        }
        return errors;
    }

    public void EnsureValid()
    {
        var errors = Validate();
        // Throws with the complete error list rather than only the first error.
        if (errors.Count > 0) throw new MobileLayoutFormatException(errors);
    }

    // A validated snapshot of the runtime layout inputs. Rows, columns and
    // expanders enter in compact order; sizing covers every visual control.

    public MobileLayoutRuntimeProjection CreateRuntimeProjection()
    {
        // Throws MobileLayoutFormatException before anything is built, so callers get no partial
        // projection.
        EnsureValid();
        var sizing = new Dictionary<Guid, MobileControlSizing>();
        // Sizing covers every visual control in the dictionary, whatever its position in the tree.
        foreach (var (id, control) in Controls)
            if (!control.IsNonVisual) sizing.Add(id, control.Sizing);
        var rows = new List<MobileRowProjection>();
        var columns = new List<MobileColumnProjection>();
        var expanders = new List<MobileExpanderProjection>();
        // A pre-order visit from each top-level id, so a container is always listed before the
        // containers nested inside it.
        foreach (var id in ControlIdsCompactOrder()) VisitProjection(id);
        // Sections take precedence: a document with both a section and a footer still gets
        // SectionRuntimeVersion (6).
        var version = Columns.Values.Any(column => column.IsSection) ? SectionRuntimeVersion
            : FooterRowId.HasValue ? FooterRuntimeVersion : RuntimeVersion;
        // ToArray copies the group lists, so later edits to the document do not reach this
        // projection.
        return new(version, PageId,
            PrimaryControlIds.ToArray(), SecondaryControlIds.ToArray(), rows, columns, expanders,
            Spacing, PrimaryGroupSize, SecondaryGroupSize, sizing, FooterRowId);

        // Appends to the captured rows, columns and expanders lists. Ordinary controls add
        // nothing, because their sizing is already in the sizing dictionary.
        void VisitProjection(Guid id)
        {
            if (Rows.TryGetValue(id, out var row))
            {
                rows.Add(new(row.Id, row.ChildIds.ToArray(), row.Sizing));
                foreach (var childId in row.ChildIds) VisitProjection(childId);
            }
            else if (Columns.TryGetValue(id, out var column))
            {
                columns.Add(new(column.Id, column.ChildIds.ToArray(), column.Sizing, column.Section));
                foreach (var childId in column.ChildIds) VisitProjection(childId);
            }
            else if (Controls.TryGetValue(id, out var container) && container.IsExpander)
            {
                expanders.Add(new(container.Id, container.ExpanderChildIds.ToArray(),
                    container.ExpanderSizing));
                foreach (var childId in container.ExpanderChildIds) VisitProjection(childId);
            }
        }
    }

    /// <summary>
    /// All six page spacing values share the bounds MobileLayoutSpacing.Minimum to Maximum.
    /// </summary>
    private IReadOnlyList<MobileLayoutValidationError> ValidateSpacing()
    {
        var errors = new List<MobileLayoutValidationError>();
        ValidateBounded(errors, "page padding (top)", Spacing.PaddingTop, MobileLayoutSpacing.Minimum, MobileLayoutSpacing.Maximum);
        ValidateBounded(errors, "page padding (leading)", Spacing.PaddingLeading, MobileLayoutSpacing.Minimum, MobileLayoutSpacing.Maximum);
        ValidateBounded(errors, "page padding (bottom)", Spacing.PaddingBottom, MobileLayoutSpacing.Minimum, MobileLayoutSpacing.Maximum);
        ValidateBounded(errors, "page padding (trailing)", Spacing.PaddingTrailing, MobileLayoutSpacing.Minimum, MobileLayoutSpacing.Maximum);
        ValidateBounded(errors, "inter-group gap", Spacing.InterGroupGap, MobileLayoutSpacing.Minimum, MobileLayoutSpacing.Maximum);
        ValidateBounded(errors, "row spacing", Spacing.RowSpacing, MobileLayoutSpacing.Minimum, MobileLayoutSpacing.Maximum);
        return errors;
    }

    /// <summary>
    /// Each width is range-checked on its own first, and then the pair is checked against each
    /// other.
    /// </summary>
    private static IReadOnlyList<MobileLayoutValidationError> ValidateGroupSize(
        MobileLayoutGroupSlot slot, MobileLayoutGroupSize size)
    {
        var errors = new List<MobileLayoutValidationError>();
        ValidateBounded(errors, $"{slot.ToString().ToLowerInvariant()} group minimum column width",
            size.MinimumColumnWidth, MobileLayoutGroupSize.MinimumWidth, MobileLayoutGroupSize.MaximumWidth);
        ValidateBounded(errors, $"{slot.ToString().ToLowerInvariant()} group preferred maximum width",
            size.PreferredMaximumWidth, MobileLayoutGroupSize.MinimumWidth, MobileLayoutGroupSize.MaximumWidth);
        // Comparisons with NaN are false, so a non-finite width gives only the error from
        // ValidateBounded. For example, a preferred maximum of 300 against a minimum column width
        // of 320 fails here.
        if (size.PreferredMaximumWidth < size.MinimumColumnWidth)
        {
            errors.Add(new("mob.layout.invalid-document",
                $"{slot} group preferred maximum width {Format(size.PreferredMaximumWidth)} is below its minimum column width {Format(size.MinimumColumnWidth)}"));
        }
        return errors;
    }

    /// <summary>
    /// Carries the membership errors together with the control ids that Validate treats as leaves
    /// inside rows.
    /// </summary>
    private sealed record MembershipResult(
        IReadOnlyList<MobileLayoutValidationError> Errors,
        HashSet<Guid> LeavesInsideRows);

    /// <summary>
    /// owners maps each id to the first place that claimed it. The passes run in a fixed order:
    /// groups, footer, rows, columns, expanders. A duplicate claim is therefore reported against
    /// the later pass. After the claims, depth checks cover rows nested in expanders and columns,
    /// and orphan checks require every row, column and visual control to have an owner.
    /// </summary>
    private MembershipResult ValidateMembership()
    {
        var errors = new List<MobileLayoutValidationError>();
        var owners = new Dictionary<Guid, string>();
        var leavesInsideRows = new HashSet<Guid>();

        // The tuple array lets one loop handle both groups while keeping a label for the messages.
        foreach (var (slot, controlIds) in new (string Description, List<Guid> Ids)[]
        {
            ("Primary", PrimaryControlIds),
            ("Secondary", SecondaryControlIds)
        })
        {
            foreach (var id in controlIds)
            {
                // column stays null when the id is not a column, so the next test separates plain
                // columns from sections.
                var section = Columns.TryGetValue(id, out var column) && column.IsSection;
                if (column is not null && !section)
                    errors.Add(new("mob.layout.invalid-document",
                        $"Column {id} cannot sit directly in a group; a Column lives inside a Row (§11.2.2)", id));
                else if (id == Guid.Empty || (!Controls.ContainsKey(id) && !Rows.ContainsKey(id) && !section))
                    errors.Add(new("mob.layout.invalid-document", $"{slot} group references unknown control or row {id}"));
                else if (owners.TryGetValue(id, out var other))
                    errors.Add(new("mob.layout.invalid-document",
                        $"{(Rows.ContainsKey(id) ? "Row" : "Control")} {id} occurs in both {other} and {slot}", id));
                else
                    owners.Add(id, slot);
            }
        }
        // A valid footer is registered in owners as "Footer". This satisfies the later orphan
        // check for rows and catches a footer row that is also listed in a group.
        if (FooterRowId is { } footer)
        {
            if (footer == Guid.Empty || !Rows.ContainsKey(footer))
                errors.Add(new("mob.layout.invalid-document", "The Footer must contain one Row.", footer));
            else if (!owners.TryAdd(footer, "Footer"))
                errors.Add(new("mob.layout.invalid-document", $"Row {footer} already belongs to {owners[footer]} and cannot also belong to Footer.", footer));
        }

        // Rows may hold controls and plain columns only. A rejected section or expander is skipped
        // with continue and gets no owner from this row.
        foreach (var row in Rows.Values)
        {
            foreach (var childId in row.ChildIds)
            {
                if (Rows.ContainsKey(childId))
                {
                    errors.Add(new("mob.layout.invalid-document",
                        $"Row '{row.Name}' cannot contain the row {childId}; rows never nest directly", row.Id));
                }
                else if (childId == Guid.Empty || (!Controls.ContainsKey(childId) && !Columns.ContainsKey(childId)))
                {
                    errors.Add(new("mob.layout.invalid-document",
                        $"Row '{row.Name}' references unknown control or column {childId}", row.Id));
                }
                else
                {
                    // The earlier branch guarantees the child is a control or a column, so the
                    // Controls indexer used on the next lines cannot miss.
                    if (Columns.TryGetValue(childId, out var inner))
                    {
                        if (inner.IsSection)
                        {
                            errors.Add(new("mob.layout.invalid-document",
                                $"Section '{inner.Name}' must sit directly in a page group", childId));
                            continue;
                        }
                    }
                    else if (Controls[childId].IsExpander)
                    {
                        errors.Add(new("mob.layout.invalid-document",
                            $"Row '{row.Name}' cannot contain the expander '{Controls[childId].Name}'; an Expander sits directly in a group (§11.2.3)", childId));
                        continue;
                    }
                    if (owners.TryGetValue(childId, out var other))
                    {
                        errors.Add(new("mob.layout.invalid-document",
                            $"{(Columns.ContainsKey(childId) ? "Column" : "Control")} {childId} already occurs in {other} and cannot also belong to row '{row.Name}'",
                            childId));
                    }
                    else
                    {
                        owners.Add(childId, $"row '{row.Name}'");
                        // Only controls become row leaves; a column id is recorded as owned but
                        // not as a leaf.
                        if (Controls.ContainsKey(childId)) leavesInsideRows.Add(childId);
                    }
                }
            }
        }

        // Columns may hold controls and rows, but not other columns or expanders.
        foreach (var column in Columns.Values)
        {
            foreach (var childId in column.ChildIds)
            {
                // An expander sits directly in a group, so a column
                // cannot hold one.

                if (Columns.ContainsKey(childId))
                {
                    errors.Add(new("mob.layout.invalid-document",
                        $"Column '{column.Name}' cannot contain the column {childId}; columns never nest (§11.2.2)", column.Id));
                }
                else if (childId == Guid.Empty || (!Controls.ContainsKey(childId) && !Rows.ContainsKey(childId)))
                {
                    errors.Add(new("mob.layout.invalid-document",
                        $"Column '{column.Name}' references unknown control or row {childId}", column.Id));
                }
                else
                {
                    // Testing Rows first keeps row ids away from the Controls indexer, which would
                    // throw for them.
                    if (!Rows.ContainsKey(childId) && Controls[childId].IsExpander)
                    {
                        errors.Add(new("mob.layout.invalid-document",
                            $"Column '{column.Name}' cannot contain the expander '{Controls[childId].Name}'; an Expander sits directly in a group (§11.2.3)", childId));
                        continue;
                    }
                    // An id already claimed by a group, the footer, a row or an earlier column is
                    // reported here instead of being re-owned.
                    if (owners.TryGetValue(childId, out var other))
                    {
                        errors.Add(new("mob.layout.invalid-document",
                            $"{(Rows.ContainsKey(childId) ? "Row" : "Control")} {childId} already occurs in {other} and cannot also belong to column '{column.Name}'",
                            childId));
                    }
                    else
                    {
                        owners.Add(childId, $"column '{column.Name}'");
                    }
                }
            }
        }
        // An expander's children: flat leaf ids or one row's descendants.

        foreach (var expander in Controls.Values.Where(control => control.IsExpander))
        {
            // Children may be controls or rows. Columns and expanders are reported, and neither is
            // recorded as owned.
            foreach (var childId in expander.ExpanderChildIds)
            {
                // An expander's content is its container: its children
                // are never a column or another expander.

                if (Columns.ContainsKey(childId))
                {
                    errors.Add(new("mob.layout.invalid-document",
                        $"Expander '{expander.Name}' cannot contain the column {childId}; its content already is one (§11.2.3)",
                        expander.Id));
                }
                else if (Controls.TryGetValue(childId, out var nested) && nested.IsExpander)
                {
                    errors.Add(new("mob.layout.invalid-document",
                        $"Expander '{expander.Name}' cannot contain the expander '{nested.Name}'; expanders never nest (§11.2.3)", expander.Id));
                }
                else if (childId == Guid.Empty || (!Controls.ContainsKey(childId) && !Rows.ContainsKey(childId)))
                {
                    errors.Add(new("mob.layout.invalid-document",
                        $"Expander '{expander.Name}' references unknown control or row {childId}", expander.Id));
                }
                else if (owners.TryGetValue(childId, out var other))
                {
                    errors.Add(new("mob.layout.invalid-document",
                        $"{(Rows.ContainsKey(childId) ? "Row" : "Control")} {childId} already occurs in {other} and cannot also belong to expander '{expander.Name}'",
                        childId));
                }
                else owners.Add(childId, $"expander '{expander.Name}'");
            }
        }

        // Rows inside expanders and inside columns: their members count
        // as leaves, and such rows hold no further containers.

        foreach (var expander in Controls.Values.Where(control => control.IsExpander))
            foreach (var childId in expander.ExpanderChildIds)
                if (Rows.TryGetValue(childId, out var expanderRow))
                    foreach (var memberId in expanderRow.ChildIds)
                        if (Columns.ContainsKey(memberId)
                            || (Controls.TryGetValue(memberId, out var nested) && nested.IsExpander))
                            errors.Add(new("mob.layout.invalid-document",
                                $"Row '{expanderRow.Name}' sits inside an expander, so it cannot contain containers; nesting stops there (§11.2.3)", expanderRow.Id));
                        else if (Controls.ContainsKey(memberId)) leavesInsideRows.Add(memberId);
                        else if (!Rows.ContainsKey(memberId)) errors.Add(new("mob.layout.invalid-document",
                            $"Row '{expanderRow.Name}' references unknown control {memberId}", expanderRow.Id));

        // Section columns are excluded from this depth check. Members that are rows pass silently
        // here, since the rows pass already rejects a row inside a row.
        foreach (var column in Columns.Values.Where(column => !column.IsSection))
            foreach (var childId in column.ChildIds)
                if (Rows.TryGetValue(childId, out var columnRow))
                    foreach (var memberId in columnRow.ChildIds)
                        if (Columns.ContainsKey(memberId))
                            errors.Add(new("mob.layout.invalid-document",
                                $"Row '{columnRow.Name}' sits inside a Column, so it cannot contain the column {memberId}; nesting stops at depth three (§11.2.2)", columnRow.Id));
                        else if (Controls.ContainsKey(memberId))
                            leavesInsideRows.Add(memberId);
                        else if (!Rows.ContainsKey(memberId)) errors.Add(new("mob.layout.invalid-document",
                            $"Row '{columnRow.Name}' references unknown control {memberId}", columnRow.Id));

        // Non-visual components must have no owner, and visual controls must have exactly one.
        // Duplicate claims were already reported above.
        foreach (var (controlId, control) in Controls)
        {
            if (control.IsNonVisual && owners.ContainsKey(controlId))
            {
                errors.Add(new("mob.layout.invalid-document",
                    $"Non-visual component '{control.Name}' cannot be placed in the page layout", controlId));
            }
            else if (!control.IsNonVisual && !owners.ContainsKey(controlId))
            {
                errors.Add(new("mob.layout.invalid-document",
                    $"Control {controlId} does not belong to either group or any row or column", controlId));
            }
        }
        // Every row needs an owner, whether a group, the footer, a column or an expander.
        foreach (var id in Rows.Keys)
        {
            if (!owners.ContainsKey(id))
            {
                errors.Add(new("mob.layout.invalid-document",
                    $"Row {id} does not belong to either group or any column", id));
            }
        }
        // A section is expected in a page group and a plain column in a row, so the message
        // differs by kind.
        foreach (var id in Columns.Keys)
        {
            if (!owners.ContainsKey(id))
            {
                errors.Add(new("mob.layout.invalid-document",
                    Columns[id].IsSection ? $"Section {id} does not belong to a page group" : $"Column {id} does not belong to any row", id));
            }
        }
        // The leaves set includes direct row children as well as the members of rows nested inside
        // expanders and columns.
        return new(errors, leavesInsideRows);
    }

    /// <summary>
    /// Child spacing is checked for every column. The Section settings are checked only when
    /// present.
    /// </summary>
    private static IReadOnlyList<MobileLayoutValidationError> ValidateColumn(MobileLayoutColumn column)
    {
        var errors = new List<MobileLayoutValidationError>();
        ValidateBounded(errors, $"column '{column.Name}' child spacing", column.Sizing.Spacing, MobileColumnSizing.SpacingMinimum, MobileColumnSizing.SpacingMaximum, column.Id);
        // A Section passes only when FillHeight is false and both Header and Footer are set.
        // FillHeight being true, or either text being null, is reported.
        if (column.Section is { } text && (!(!column.Sizing.FillHeight && text.Header is not null) || text.Footer is null))
            errors.Add(new("mob.layout.invalid-document", $"Invalid settings for Section '{column.Name}'", column.Id));
        return errors;
    }

    private static IReadOnlyList<MobileLayoutValidationError> ValidateControl(MobileLayoutControl control)
    {
        var errors = new List<MobileLayoutValidationError>();
        var sizing = control.Sizing;
        ValidateBounded(errors, $"control '{control.Name}' minimum width", sizing.MinimumWidth,
            MobileControlSizing.WidthMinimum, MobileControlSizing.WidthMaximum, control.Id);
        ValidateBounded(errors, $"control '{control.Name}' maximum width", sizing.MaximumWidth,
            MobileControlSizing.WidthMinimum, MobileControlSizing.WidthMaximum, control.Id);
        // Comparing the two widths catches a maximum that lies inside the range but below the
        // minimum, for example a maximum of 80 with a minimum of 120.
        if (sizing.MaximumWidth < sizing.MinimumWidth)
            errors.Add(new("mob.layout.invalid-document",
                $"Control '{control.Name}' maximum width {Format(sizing.MaximumWidth)} is below its minimum width {Format(sizing.MinimumWidth)}", control.Id));
        // A preferred width is required only in Preferred mode; in any other mode a stored
        // PreferredWidth is not checked.
        if (sizing.WidthMode == MobileWidthMode.Preferred)
        {
            if (sizing.PreferredWidth is { } preferred)
                ValidateBounded(errors, $"control '{control.Name}' preferred width", preferred,
                    MobileControlSizing.WidthMinimum, MobileControlSizing.WidthMaximum, control.Id);
            else
                errors.Add(new("mob.layout.invalid-document", $"Control '{control.Name}' has no preferred width", control.Id));
        }
        // Image height has no upper bound; only non-finite and negative values are reported.
        if (sizing.ImageMaximumHeight is { } imageHeight && (!double.IsFinite(imageHeight) || imageHeight < 0))
            errors.Add(new("mob.layout.invalid-document", $"Control '{control.Name}' image maximum height must be finite and non-negative", control.Id));
        // Expander child spacing is checked only for controls flagged as expanders.
        if (control.IsExpander)
            ValidateBounded(errors, $"expander '{control.Name}' child spacing", control.ExpanderSizing.ChildSpacing,
                MobileExpanderSizing.SpacingMinimum, MobileExpanderSizing.SpacingMaximum, control.Id);
        return errors;
    }

    private static IReadOnlyList<MobileLayoutValidationError> ValidateRow(MobileLayoutRow row)
    {
        var errors = new List<MobileLayoutValidationError>();
        var sizing = row.Sizing;
        ValidateBounded(errors, $"row '{row.Name}' child spacing", sizing.ChildSpacing, MobileRowSizing.SpacingMinimum, MobileRowSizing.SpacingMaximum, row.Id);
        ValidateBounded(errors, $"row '{row.Name}' line spacing", sizing.LineSpacing, MobileRowSizing.SpacingMinimum, MobileRowSizing.SpacingMaximum, row.Id);
        // A null column count is allowed. A set count must lie within MinimumColumns to
        // MaximumColumns inclusive.
        if (sizing.Columns is { } columns && columns is < MobileRowSizing.MinimumColumns or > MobileRowSizing.MaximumColumns)
        {
            errors.Add(new("mob.layout.invalid-document",
                $"Row '{row.Name}' column count {columns} is outside its valid range {MobileRowSizing.MinimumColumns}–{MobileRowSizing.MaximumColumns}",
                row.Id));
        }
        return errors;
    }

    // One range check shared by every numeric setting; non-finite
    // values are rejected before the range is tested.

    private static void ValidateBounded(List<MobileLayoutValidationError> errors, string settingName,
        double value, double minimum, double maximum, Guid? controlId = null)
    {
        // NaN and infinities fail IsFinite and are reported once, not again as out of range. Both
        // bounds are inclusive, so a value equal to the minimum or the maximum passes.
        if (!double.IsFinite(value))
            errors.Add(new("mob.layout.invalid-document", $"The {settingName} is not a finite number", controlId));
        else if (value < minimum || value > maximum)
            errors.Add(new("mob.layout.invalid-document",
                $"The {settingName} {Format(value)} is outside its valid range {Format(minimum)}–{Format(maximum)}", controlId));
    }

    /// <summary>
    /// The invariant culture keeps the numbers in messages as 1.5 rather than 1,5, whatever the
    /// current culture is.
    /// </summary>
    private static string Format(double value) => value.ToString(CultureInfo.InvariantCulture);
}
