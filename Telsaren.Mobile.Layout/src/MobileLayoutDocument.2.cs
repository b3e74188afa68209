using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Telsaren.Mobile.Layout;

/// <summary>
/// The mobile-owned persisted custom-layout aggregate. This document owns its complete mobile format and its own
/// runtime projection, including its settings; it has no shared platform layout document (mobile_plan.md §§11–13,
/// with groups amended by §23).
/// </summary>
public sealed partial class MobileLayoutDocument
{
    /// <summary>The mobile custom layout's persisted schema version.</summary>
    public const int CurrentVersion = 8;

    /// <summary>The mobile custom layout's runtime projection schema version.</summary>
    public const int RuntimeVersion = 4;

    /// <summary>The versioned page this document belongs to.</summary>
    public Guid PageId { get; set; }

    /// <summary>The mobile custom layout's persisted schema version.</summary>
    public int Version { get; set; } = CurrentVersion;

    /// <summary>The page's own header.</summary>
    public string Header { get; set; } = "";

    /// <summary>The page's settings (mobile_plan.md §23.4). Nothing here lives on a control or a resource.</summary>
    public MobileLayoutSpacing Spacing { get; set; } = new();

    /// <summary>
    /// The IDs of the containers arranged horizontally in the Primary group, in order (mobile_plan.md §11.2.2). Each
    /// is a control or a row, never a column — a column lives inside a row — and its left-to-right order is this list's
    /// order. A container belongs to at most one group, and to no row or column as well.
    /// </summary>
    public List<Guid> PrimaryControlIds { get; } = [];

    /// <summary>The IDs of the containers arranged horizontally in the Secondary group, in order (mobile_plan.md §11.2.2).</summary>
    public List<Guid> SecondaryControlIds { get; } = [];

    /// <summary>The page's rows, by ID (mobile_plan.md §11.2.2); a row's children are its <see cref="MobileLayoutRow.ChildIds"/>.</summary>
    public Dictionary<Guid, MobileLayoutRow> Rows { get; } = [];

    /// <summary>The page's columns, by ID (mobile_plan.md §11.2.2); a column's children are its <see cref="MobileLayoutColumn.ChildIds"/>.</summary>
    public Dictionary<Guid, MobileLayoutColumn> Columns { get; } = [];

    /// <summary>The Primary group's size (mobile_plan.md §23.1): its minimum and preferred maximum widths.</summary>
    public MobileLayoutGroupSize PrimaryGroupSize { get; set; } = new();

    /// <summary>The Secondary group's size (mobile_plan.md §23.1): its minimum and preferred maximum widths.</summary>
    public MobileLayoutGroupSize SecondaryGroupSize { get; set; } = new();

    /// <summary>Per-control placement and style, keyed by control ID (mobile_plan.md §§11.2–11.3).</summary>
    public Dictionary<Guid, MobileLayoutControl> Controls { get; } = [];

    /// <summary>
    /// The child IDs of a group (mobile_plan.md §11.2.2): its horizontal order, compact-width order, logical group and
    /// the base of its relative width.
    /// </summary>
    public IReadOnlyList<Guid> ControlIdsForSlot(MobileLayoutGroupSlot slot) =>
        slot == MobileLayoutGroupSlot.Primary ? PrimaryControlIds : SecondaryControlIds;

    /// <summary>The size of a group (mobile_plan.md §23).</summary>
    public MobileLayoutGroupSize GroupSizeForSlot(MobileLayoutGroupSlot slot) =>
        slot == MobileLayoutGroupSlot.Primary ? PrimaryGroupSize : SecondaryGroupSize;

    /// <summary>
    /// Removes a control from the page: from its group, from its row or column, and out of any container it was
    /// arranged in (mobile_plan.md §11.2.2) — a control belongs to at most one row.
    /// </summary>
    public void RemoveControl(Guid controlId)
    {
        // Each removal is a no-op when the ID is absent, so this runs safely for an unknown ID or
        // one held by only some collections. Only the ID is removed; rows, columns and expanders
        // that held it stay, possibly empty.
        Controls.Remove(controlId);
        PrimaryControlIds.Remove(controlId);
        SecondaryControlIds.Remove(controlId);
        foreach (var row in Rows.Values)
            row.ChildIds.Remove(controlId);
        foreach (var column in Columns.Values)
            column.ChildIds.Remove(controlId);
        // Controls no longer holds the removed control here, so only the remaining expanders are
        // scanned.
        foreach (var control in Controls.Values)
            control.ExpanderChildIds.Remove(controlId);
    }

    /// <summary>Every group member in compact-width order: Primary's children followed by Secondary's (mobile_plan.md §23.4).</summary>
    public IEnumerable<Guid> ControlIdsCompactOrder() => PrimaryControlIds.Concat(SecondaryControlIds);

    /// <summary>
    /// Every LEAF control on the page in compact-width reading order (mobile_plan.md §11.2.2): the groups' members,
    /// with each row and column replaced by its own controls inline, recursively (a column's rows included), in the
    /// container's own order. Rows and columns are containers rather than controls, so they are not yielded; an
    /// expander is yielded, followed by the controls it arranges.
    /// </summary>
    public IEnumerable<Guid> LeafControlIdsInOrder()
    {
        // Primary's members come before Secondary's, so this list matches the compact-width order
        // the runtime projection uses.
        foreach (var id in ControlIdsCompactOrder())
        {
            // A group member is either a row or a control. Columns are rejected at group level by
            // validation, so none is expected here.
            if (Rows.TryGetValue(id, out var row))
            {
                foreach (var leafId in RowLeavesInOrder(row))
                    yield return leafId;
            }
            else
            {
                // The expander itself is yielded first, then its contents, so it precedes what it
                // arranges in reading order.
                yield return id;
                if (Controls.TryGetValue(id, out var control) && control.IsExpander)
                {
                    foreach (var leafId in ExpanderLeavesInOrder(control))
                        yield return leafId;
                }
            }
        }
    }

    /// <summary>
    /// The leaves an expander arranges, in content order (mobile_plan.md §11.2.3) — its direct controls, and its child
    /// rows' own controls in each row's order.
    /// </summary>
    private IEnumerable<Guid> ExpanderLeavesInOrder(MobileLayoutControl expander)
    {
        foreach (var childId in expander.ExpanderChildIds)
        {
            // A row inside an expander holds only leaves; validation rejects columns and expanders
            // there. So its children are yielded as they stand, with no further lookup.
            if (Rows.TryGetValue(childId, out var row))
            {
                foreach (var leafId in row.ChildIds)
                    yield return leafId;
            }
            else
            {
                yield return childId;
            }
        }
    }

    /// <summary>
    /// The leaves a row arranges, in its own order (mobile_plan.md §11.2.2): a leaf itself, or — for a column — its own
    /// content via <see cref="ColumnLeavesInOrder"/>. A page never nests rows in rows, so this stops there.
    /// </summary>
    private IEnumerable<Guid> RowLeavesInOrder(MobileLayoutRow row)
    {
        foreach (var childId in row.ChildIds)
        {
            // Only a column is descended into. Validation rejects rows nested directly in rows,
            // and any other ID is yielded as a leaf.
            if (Columns.TryGetValue(childId, out var column))
            {
                foreach (var leafId in ColumnLeavesInOrder(column))
                    yield return leafId;
            }
            else
            {
                yield return childId;
            }
        }
    }

    /// <summary>
    /// The leaves a column arranges, in its own order (mobile_plan.md §11.2.2): a leaf itself, or a child row that
    /// holds leaves of its own. A page already stops there — depth three, and a second row never nests — so this is
    /// the last level.
    /// </summary>
    private IEnumerable<Guid> ColumnLeavesInOrder(MobileLayoutColumn column)
    {
        foreach (var childId in column.ChildIds)
        {
            // A row inside a column may not hold a column, so its children are yielded directly
            // without recursing further.
            if (Rows.TryGetValue(childId, out var row))
            {
                foreach (var leafId in row.ChildIds)
                    yield return leafId;
            }
            else
            {
                yield return childId;
            }
        }
    }

    /// <summary>
    /// The row that arranges a control, or <c>null</c> when the control sits directly in a group (mobile_plan.md
    /// §11.2.2: a control belongs to at most one row).
    /// </summary>
    public MobileLayoutRow? RowOf(Guid controlId)
    {
        // The first matching row is returned. Validation keeps a control in at most one row, so
        // dictionary order decides nothing on a valid document.
        foreach (var row in Rows.Values)
            if (row.ChildIds.Contains(controlId))
                return row;
        return null;
    }

    /// <summary>
    /// The column that arranges a container, or <c>null</c> when it sits directly in a group or a row (mobile_plan.md
    /// §11.2.2: a column lives inside a row).
    /// </summary>
    public MobileLayoutColumn? ColumnOf(Guid id)
    {
        foreach (var column in Columns.Values)
            if (column.ChildIds.Contains(id))
                return column;
        return null;
    }

    /// <summary>
    /// The expander that arranges a container, or <c>null</c> when it sits directly in a group (mobile_plan.md
    /// §11.2.3: an expander's children belong to it).
    /// </summary>
    public MobileLayoutControl? ExpanderOf(Guid id)
    {
        // Only controls with IsExpander set count. Stale IDs left in a non-expander's
        // ExpanderChildIds are ignored.
        foreach (var control in Controls.Values)
            if (control.IsExpander && control.ExpanderChildIds.Contains(id))
                return control;
        return null;
    }

    /// <summary>
    /// The enclosing container of any of a group's items — its row, else its column, else its expander (mobile_plan.md
    /// §11.2.3), or <c>null</c> when it sits directly in a group (mobile_plan.md §§11.2.2, 11.2.3).
    /// </summary>
    public object? ContainerOf(Guid controlId) =>
        (object?)RowOf(controlId) ?? ColumnOf(controlId) ?? ExpanderOf(controlId);

    /// <summary>
    /// The slot of a container — a control or a row — wherever it lives: directly, or nested in rows and columns,
    /// reached through any arrangement that resolves to a group-level slot (mobile_plan.md §11.2.2); <c>null</c> when
    /// none does.
    /// </summary>
    public MobileLayoutGroupSlot? GroupOfItem(Guid id)
    {
        // Direct group membership is checked before any container, so a group member never
        // resolves through a row or column.
        if (PrimaryControlIds.Contains(id))
            return MobileLayoutGroupSlot.Primary;
        if (SecondaryControlIds.Contains(id))
            return MobileLayoutGroupSlot.Secondary;
        // This recurses upward. A control in a row inside a column resolves row, then column, then
        // that column's row, then that row's group, three steps in all.
        if (RowOf(id) is { } row)
            return GroupOfItem(row.Id);
        // A column resolves through the row that holds it, since a column never sits directly in a
        // group.
        if (ColumnOf(id) is { } column)
            return GroupOfItem(column.Id);
        // An expander must sit directly in a group, so only direct membership is checked here;
        // there is no recursion through its own container.
        if (ExpanderOf(id) is { } expander)
            return PrimaryControlIds.Contains(expander.Id) ? MobileLayoutGroupSlot.Primary
                : SecondaryControlIds.Contains(expander.Id) ? MobileLayoutGroupSlot.Secondary : null;
        return null;
    }

    /// <summary>Deep-clones this document, including its groups, rows, columns, page settings and every control.</summary>
    public MobileLayoutDocument DeepClone()
    {
        // The scalar settings are assigned as they stand. The ID lists and the three dictionaries
        // are rebuilt, so the clone's collections can change without touching this document.
        var clone = new MobileLayoutDocument
        {
            Version = Version,
            PageId = PageId,
            Header = Header,
            Spacing = Spacing,
            PrimaryGroupSize = PrimaryGroupSize,
            SecondaryGroupSize = SecondaryGroupSize
        };
        clone.PrimaryControlIds.AddRange(PrimaryControlIds);
        clone.SecondaryControlIds.AddRange(SecondaryControlIds);
        foreach (var (id, control) in Controls)
            clone.Controls.Add(id, control.DeepClone());
        foreach (var (id, row) in Rows)
            clone.Rows.Add(id, row.DeepClone());
        foreach (var (id, column) in Columns)
            clone.Columns.Add(id, column.DeepClone());
        return clone;
    }

    /// <summary>
    /// Validates structural integrity (mobile_plan.md §11.2, §11.2.2): page settings are finite and within range, every
    /// control belongs to exactly one container and every container to exactly one group, rows and columns arrange
    /// their groups' controls and rows without overlap, a column lives only in a row, and rows never nest directly in
    /// rows.
    /// </summary>
    public IReadOnlyList<MobileLayoutValidationError> Validate()
    {
        var errors = new List<MobileLayoutValidationError>();
        // Only versions 1 through CurrentVersion (8) pass; 0, negative values and later versions
        // are all reported.
        if (Version is < 1 or > CurrentVersion)
            errors.Add(new(
                "mob.layout.invalid-document",
                $"Unsupported layout schema version {Version}"));
        if (PageId == Guid.Empty)
            errors.Add(new("mob.layout.invalid-document", "The layout document has no page ID"));
        // Every check adds to one list rather than stopping, so a caller sees all problems at
        // once.
        errors.AddRange(ValidateSpacing());
        errors.AddRange(ValidateGroupSize(MobileLayoutGroupSlot.Primary, PrimaryGroupSize));
        errors.AddRange(ValidateGroupSize(MobileLayoutGroupSlot.Secondary, SecondaryGroupSize));

        // Membership runs before the per-control loop because that loop needs LeavesInsideRows to
        // check alignment.
        var membership = ValidateMembership();
        errors.AddRange(membership.Errors);
        // One case-insensitive set is shared by controls, rows and columns. So "Header" on a
        // control and "header" on a column collide.
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var control in Controls.Values)
        {
            errors.AddRange(ValidateControl(control));
            errors.AddRange(MobileInitialProperties.Validate(control));
            // A blank or whitespace name is reported and is not added to the set, so several blank
            // names yield one error each rather than duplicate-name errors.
            if (string.IsNullOrWhiteSpace(control.Name))
                errors.Add(new("mob.layout.invalid-document", $"Control {control.Id} has an empty name", control.Id));
            else if (!names.Add(control.Name))
                errors.Add(new(
                    "mob.layout.invalid-document",
                    $"More than one control, row or column is named '{control.Name}'",
                    control.Id));
            // A control inside a row fills its cell, so its horizontal alignment must be Start or Fill
            // (mobile_plan.md §11.2.2).
            if (membership.LeavesInsideRows.Contains(control.Id) && (control.Sizing.HorizontalAlignment
                    is MobileHorizontalAlignment.Start or MobileHorizontalAlignment.Fill) == false)
                errors.Add(new(
                    "mob.layout.invalid-document",
                    $"Control '{control.Name}' sits inside a Row, so its horizontal alignment must be Start",
                    control.Id));
        }
        // Rows are named after controls in the same set, so for a clash between a control and a
        // row the error is reported on the row.
        foreach (var row in Rows.Values)
        {
            errors.AddRange(ValidateRow(row));
            if (string.IsNullOrWhiteSpace(row.Name))
                errors.Add(new("mob.layout.invalid-document", $"Row {row.Id} has an empty name", row.Id));
            else if (!names.Add(row.Name))
                errors.Add(new(
                    "mob.layout.invalid-document",
                    $"More than one control, row or column is named '{row.Name}'",
                    row.Id));
        }
        foreach (var column in Columns.Values)
        {
            errors.AddRange(ValidateColumn(column));
            if (string.IsNullOrWhiteSpace(column.Name))
                errors.Add(new("mob.layout.invalid-document", $"Column {column.Id} has an empty name", column.Id));
            else if (!names.Add(column.Name))
                errors.Add(new(
                    "mob.layout.invalid-document",
                    $"More than one control, row or column is named '{column.Name}'",
                    column.Id));
        }
        return errors;
    }

    /// <summary>Throws when the document fails validation (mobile_plan.md §11.2.2).</summary>
    public void EnsureValid()
    {
        // Validate builds a fresh list on each call, so this repeats the full check every time it
        // is invoked.
        var errors = Validate();
        if (errors.Count > 0)
            throw new MobileLayoutFormatException(errors);
    }

    /// <summary>
    /// Creates the immutable runtime projection from an already-valid document (mobile_plan.md §12.5, §23.2) — the
    /// groups, every row, column and expander, and each control's own layout, which the renderer reads directly.
    /// </summary>
    public MobileLayoutRuntimeProjection CreateRuntimeProjection()
    {
        // The projection is built only from a document that passes validation; otherwise
        // MobileLayoutFormatException carries every error and nothing is built.
        EnsureValid();
        var sizing = new Dictionary<Guid, MobileControlSizing>();
        // Sizing covers every control, including leaves nested in rows, columns and expanders,
        // keyed by ID for direct lookup by the renderer.
        foreach (var (id, control) in Controls)
            sizing.Add(id, control.Sizing);
        var rows = new List<MobileRowProjection>();
        var columns = new List<MobileColumnProjection>();
        var expanders = new List<MobileExpanderProjection>();
        // Rows and columns are collected by walking from the groups, not by listing the
        // dictionaries. That gives the projection lists compact-width order: a top-level row comes
        // before the columns and nested rows it holds.
        foreach (var id in ControlIdsCompactOrder())
        {
            if (Rows.TryGetValue(id, out var row))
            {
                // Child lists are copied to arrays so later edits to the document do not show
                // through the projection.
                rows.Add(new(row.Id, row.ChildIds.ToArray(), row.Sizing));
                foreach (var childId in row.ChildIds)
                {
                    if (Columns.TryGetValue(childId, out var column))
                    {
                        columns.Add(new(column.Id, column.ChildIds.ToArray(), column.Sizing));
                        foreach (var firstId in column.ChildIds)
                        {
                            // Rows inside a column are added right after that column's own entry,
                            // keeping nesting order. They hold only leaves, so there is nothing
                            // deeper to add.
                            if (Rows.TryGetValue(firstId, out var nestedRow))
                                rows.Add(new(nestedRow.Id, nestedRow.ChildIds.ToArray(), nestedRow.Sizing));
                        }
                    }
                }
            }
            else if (Controls.TryGetValue(id, out var control) && control.IsExpander)
            {
                // An expander's rows are added after the expander entry. Expanders inside rows or
                // columns are rejected by validation, so only group-level ones exist.
                expanders.Add(new(control.Id, control.ExpanderChildIds.ToArray(), control.ExpanderSizing));
                foreach (var childId in control.ExpanderChildIds)
                {
                    if (Rows.TryGetValue(childId, out var expanderRow))
                        rows.Add(new(expanderRow.Id, expanderRow.ChildIds.ToArray(), expanderRow.Sizing));
                }
            }
        }
        return new(
            MobileLayoutDocument.RuntimeVersion,
            PageId,
            PrimaryControlIds.ToArray(),
            SecondaryControlIds.ToArray(),
            rows,
            columns,
            expanders,
            Spacing,
            PrimaryGroupSize,
            SecondaryGroupSize,
            sizing);
    }

    private IReadOnlyList<MobileLayoutValidationError> ValidateSpacing()
    {
        var errors = new List<MobileLayoutValidationError>();
        // Every spacing value shares the range 0–64 inclusive; NaN and infinities are reported
        // separately by ValidateBounded.
        ValidateBounded(errors, "page padding (top)", Spacing.PaddingTop, 0, 64);
        ValidateBounded(errors, "page padding (leading)", Spacing.PaddingLeading, 0, 64);
        ValidateBounded(errors, "page padding (bottom)", Spacing.PaddingBottom, 0, 64);
        ValidateBounded(errors, "page padding (trailing)", Spacing.PaddingTrailing, 0, 64);
        ValidateBounded(errors, "inter-group gap", Spacing.InterGroupGap, 0, 64);
        ValidateBounded(errors, "row spacing", Spacing.RowSpacing, 0, 64);
        return errors;
    }

    private static IReadOnlyList<MobileLayoutValidationError> ValidateGroupSize(
        MobileLayoutGroupSlot slot, MobileLayoutGroupSize size)
    {
        // Both widths must fall in 44–1024 inclusive.
        const double minimum = 44;
        const double maximum = 1024;
        var errors = new List<MobileLayoutValidationError>();
        ValidateBounded(errors, slot.ToString().ToLowerInvariant() + " group minimum column width", size.MinimumColumnWidth, minimum, maximum);
        ValidateBounded(errors, slot.ToString().ToLowerInvariant() + " group preferred maximum width", size.PreferredMaximumWidth, minimum, maximum);
        // This is checked even when either bound failed above, so one bad width can produce two
        // errors. For example, a preferred maximum of 80 against a minimum of 100 is reported
        // here. A NaN width never trips this comparison.
        if (size.PreferredMaximumWidth < size.MinimumColumnWidth)
        {
            errors.Add(new(
                "mob.layout.invalid-document",
                $"{slot} group preferred maximum width {Format(size.PreferredMaximumWidth)} is below its minimum column width {Format(size.MinimumColumnWidth)}"));
        }
        return errors;
    }

    /// <summary>
    /// Checks the page's arrangement over containers (mobile_plan.md §§11.2.2, 11.2.3): every control and row belongs to
    /// exactly one container — a group, a row or a column — every row and column to exactly one group, each arranges only
    /// containers that exist, a column lives only in a row, and rows never nest directly in rows (depth cap and
    /// acyclicity). Returns the leaf controls that sit inside rows, which per-control rules treat differently (an
    /// expander arranges rows, so every child of one is checked as an expander's child).
    /// </summary>
    private MembershipResult ValidateMembership()
    {
        var errors = new List<MobileLayoutValidationError>();
        // The location map records the first container that claims each ID. A later claim is
        // reported as a duplicate and does not replace it. So loop order matters: groups first,
        // then rows, columns and expanders.
        var location = new Dictionary<Guid, string>();
        var leavesInsideRows = new HashSet<Guid>();
        foreach (var (label, ids) in new[] { ("Primary", PrimaryControlIds), ("Secondary", SecondaryControlIds) })
        {
            foreach (var id in ids)
            {
                // A column in a group is reported without being recorded, so it is not also
                // reported later as unplaced.
                if (Columns.ContainsKey(id))
                    errors.Add(new(
                        "mob.layout.invalid-document",
                        $"Column {id} cannot sit directly in a group; a Column lives inside a Row (§11.2.2)",
                        id));
                else if (id == Guid.Empty || (!Controls.ContainsKey(id) && !Rows.ContainsKey(id)))
                    errors.Add(new(
                        "mob.layout.invalid-document",
                        $"{label} group references unknown control or row {id}"));
                else if (location.TryGetValue(id, out var existing))
                    errors.Add(new(
                        "mob.layout.invalid-document",
                        $"{(Rows.ContainsKey(id) ? "Row" : "Control")} {id} occurs in both {existing} and {label}",
                        id));
                else
                    location.Add(id, label);
            }
        }
        foreach (var row in Rows.Values)
        {
            foreach (var childId in row.ChildIds)
            {
                // A row containing a row is reported before the unknown-ID check because the row
                // ID is known.
                if (Rows.ContainsKey(childId))
                    errors.Add(new(
                        "mob.layout.invalid-document",
                        $"Row '{row.Name}' cannot contain the row {childId}; rows never nest directly",
                        row.Id));
                else if (childId == Guid.Empty || (!Controls.ContainsKey(childId) && !Columns.ContainsKey(childId)))
                    errors.Add(new(
                        "mob.layout.invalid-document",
                        $"Row '{row.Name}' references unknown control or column {childId}",
                        row.Id));
                else if (!Columns.ContainsKey(childId) && Controls[childId].IsExpander)
                    errors.Add(new(
                        "mob.layout.invalid-document",
                        $"Row '{row.Name}' cannot contain the expander '{Controls[childId].Name}'; an Expander sits directly in a group (§11.2.3)",
                        childId));
                else if (location.TryGetValue(childId, out var existing))
                    errors.Add(new(
                        "mob.layout.invalid-document",
                        $"{(Columns.ContainsKey(childId) ? "Column" : "Control")} {childId} already occurs in {existing} and cannot also belong to row '{row.Name}'",
                        childId));
                else
                {
                    location.Add(childId, $"row '{row.Name}'");
                    // Only controls are marked. A column in a row is located but is not a leaf.
                    if (Controls.ContainsKey(childId))
                        leavesInsideRows.Add(childId);
                }
            }
        }
        foreach (var column in Columns.Values)
        {
            foreach (var childId in column.ChildIds)
            {
                if (Columns.ContainsKey(childId))
                    errors.Add(new(
                        "mob.layout.invalid-document",
                        $"Column '{column.Name}' cannot contain the column {childId}; columns never nest (§11.2.2)",
                        column.Id));
                else if (childId == Guid.Empty || (!Controls.ContainsKey(childId) && !Rows.ContainsKey(childId)))
                    errors.Add(new(
                        "mob.layout.invalid-document",
                        $"Column '{column.Name}' references unknown control or row {childId}",
                        column.Id));
                else if (!Rows.ContainsKey(childId) && Controls[childId].IsExpander)
                    errors.Add(new(
                        "mob.layout.invalid-document",
                        $"Column '{column.Name}' cannot contain the expander '{Controls[childId].Name}'; an Expander sits directly in a group (§11.2.3)",
                        childId));
                else if (location.TryGetValue(childId, out var existing))
                    errors.Add(new(
                        "mob.layout.invalid-document",
                        $"{(Rows.ContainsKey(childId) ? "Row" : "Control")} {childId} already occurs in {existing} and cannot also belong to column '{column.Name}'",
                        childId));
                else
                    location.Add(childId, $"column '{column.Name}'");
            }
        }
        // An expander arranges rows and controls directly (§11.2.3): each belongs to it and to no other container,
        // and neither a column nor another expander is among them.
        foreach (var expander in Controls.Values.Where(control => control.IsExpander))
        {
            foreach (var childId in expander.ExpanderChildIds)
            {
                // Columns and nested expanders are checked before the unknown-ID test because both
                // are known IDs that are still not allowed.
                if (Columns.ContainsKey(childId))
                    errors.Add(new(
                        "mob.layout.invalid-document",
                        $"Expander '{expander.Name}' cannot contain the column {childId}; its content already is one (§11.2.3)",
                        expander.Id));
                else if (Controls.TryGetValue(childId, out var control) && control.IsExpander)
                    errors.Add(new(
                        "mob.layout.invalid-document",
                        $"Expander '{expander.Name}' cannot contain the expander '{control.Name}'; expanders never nest (§11.2.3)",
                        expander.Id));
                else if (childId == Guid.Empty || (!Controls.ContainsKey(childId) && !Rows.ContainsKey(childId)))
                    errors.Add(new(
                        "mob.layout.invalid-document",
                        $"Expander '{expander.Name}' references unknown control or row {childId}",
                        expander.Id));
                else if (location.TryGetValue(childId, out var existing))
                    errors.Add(new(
                        "mob.layout.invalid-document",
                        $"{(Rows.ContainsKey(childId) ? "Row" : "Control")} {childId} already occurs in {existing} and cannot also belong to expander '{expander.Name}'",
                        childId));
                else
                    location.Add(childId, $"expander '{expander.Name}'");
            }
        }
        // A row inside an expander stops the arrangement there (§11.2.3).
        foreach (var expander in Controls.Values.Where(control => control.IsExpander))
        {
            // This second pass over expanders only inspects their rows' contents. The rows' own
            // children were already located by the row loop above, so no location entries are
            // added here.
            foreach (var childId in expander.ExpanderChildIds)
                if (Rows.TryGetValue(childId, out var row))
                {
                    foreach (var nestedId in row.ChildIds)
                        if (Columns.ContainsKey(nestedId)
                            || (Controls.TryGetValue(nestedId, out var control) && control.IsExpander))
                            errors.Add(new(
                                "mob.layout.invalid-document",
                                $"Row '{row.Name}' sits inside an expander, so it cannot contain containers; nesting stops there (§11.2.3)",
                                row.Id));
                        else if (Controls.ContainsKey(nestedId))
                            leavesInsideRows.Add(nestedId);
                        else if (!Rows.ContainsKey(nestedId))
                            errors.Add(new(
                                "mob.layout.invalid-document",
                                $"Row '{row.Name}' references unknown control {nestedId}",
                                row.Id));
                }
        }
        // A row inside a column stops the arrangement there (mobile_plan.md §11.2.2).
        foreach (var column in Columns.Values)
        {
            // Columns are known to sit only in rows, so a row here is at the third level; a column
            // beneath it would go one level deeper.
            foreach (var childId in column.ChildIds)
                if (Rows.TryGetValue(childId, out var row))
                {
                    foreach (var nestedId in row.ChildIds)
                        if (Columns.ContainsKey(nestedId))
                            errors.Add(new(
                                "mob.layout.invalid-document",
                                $"Row '{row.Name}' sits inside a Column, so it cannot contain the column {nestedId}; nesting stops at depth three (§11.2.2)",
                                row.Id));
                        else if (Controls.ContainsKey(nestedId))
                            leavesInsideRows.Add(nestedId);
                        else if (!Rows.ContainsKey(nestedId))
                            errors.Add(new(
                                "mob.layout.invalid-document",
                                $"Row '{row.Name}' references unknown control {nestedId}",
                                row.Id));
                }
        }
        // Unplaced checks run last, after every container has recorded its children. An ID
        // reported as a duplicate still counts as placed by its first claimant.
        foreach (var controlId in Controls.Keys)
        {
            if (!location.ContainsKey(controlId))
            {
                errors.Add(new(
                    "mob.layout.invalid-document",
                    $"Control {controlId} does not belong to either group or any row or column",
                    controlId));
            }
        }
        foreach (var rowId in Rows.Keys)
        {
            if (!location.ContainsKey(rowId))
            {
                errors.Add(new(
                    "mob.layout.invalid-document",
                    $"Row {rowId} does not belong to either group or any column",
                    rowId));
            }
        }
        foreach (var columnId in Columns.Keys)
        {
            if (!location.ContainsKey(columnId))
            {
                errors.Add(new(
                    "mob.layout.invalid-document",
                    $"Column {columnId} does not belong to any row",
                    columnId));
            }
        }
        return new MembershipResult(errors, leavesInsideRows);
    }

    private static IReadOnlyList<MobileLayoutValidationError> ValidateColumn(MobileLayoutColumn column)
    {
        var errors = new List<MobileLayoutValidationError>();
        ValidateBounded(errors, "column '" + column.Name + "' child spacing", column.Sizing.Spacing, 0, 64, column.Id);
        return errors;
    }

    private static IReadOnlyList<MobileLayoutValidationError> ValidateRow(MobileLayoutRow row)
    {
        var errors = new List<MobileLayoutValidationError>();
        var sizing = row.Sizing;
        ValidateBounded(errors, "row '" + row.Name + "' child spacing", sizing.ChildSpacing, 0, 64, row.Id);
        ValidateBounded(errors, "row '" + row.Name + "' line spacing", sizing.LineSpacing, 0, 64, row.Id);
        // A null column count skips the check. Otherwise 2 through 6 are allowed inclusive, so 1
        // and 7 are both reported.
        if (sizing.Columns is { } columns && columns is < 2 or > 6)
            errors.Add(new(
                "mob.layout.invalid-document",
                $"Row '{row.Name}' column count {columns} is outside its valid range 2–6",
                row.Id));
        return errors;
    }

    private static void ValidateBounded(
        List<MobileLayoutValidationError> errors,
        string settingName,
        double value,
        double minimum,
        double maximum,
        Guid? controlId = null)
    {
        // Finiteness is tested first because NaN fails both range comparisons and would otherwise
        // pass silently. Infinities are reported here rather than as out of range.
        if (!double.IsFinite(value))
        {
            errors.Add(new(
                "mob.layout.invalid-document",
                $"The {settingName} is not a finite number",
                controlId));
        }
        else if (value < minimum || value > maximum)
        {
            errors.Add(new(
                "mob.layout.invalid-document",
                $"The {settingName} {Format(value)} is outside its valid range {Format(minimum)}–{Format(maximum)}",
                controlId));
        }
    }

    /// <summary>
    /// The invariant culture keeps messages stable across device locales. For example, 1.5 always
    /// prints as "1.5", never "1,5".
    /// </summary>
    private static string Format(double value) => value.ToString(System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>The errors membership validation accumulates, and which leaves it found inside rows.</summary>
    private sealed record MembershipResult(
        IReadOnlyList<MobileLayoutValidationError> Errors, HashSet<Guid> LeavesInsideRows);
}
