/*
 * Measures live Avalonia controls for the mobile arrangement kernel in two passes. Intrinsic
 * measures each control against a 1024-wide, unbounded-height constraint. It records the width
 * plus flags for whether the control takes part in arrangement, can take focus, is focusable and
 * enabled, and is expanded. Heights then walks the kernel's width plan and measures each planned
 * row, cell and column child at its assigned width to collect heights. Reserved-height entries are
 * skipped, and sections are measured by the page's panel.
 */
using System.Runtime.InteropServices;
using Avalonia.Controls;
using Avalonia.Input;
using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Adapts already-live controls to the platform-neutral mobile arrangement
/// kernel. Callers supply already-resolved visibility values and must mutate
/// the returned sizes only on the UI thread.
/// </summary>
public static class MobileControlMeasurements
{
    /// <summary>Reads the platform-independent intrinsic width.</summary>
    public static Dictionary<Guid, MobileControlIntrinsic> Intrinsic(
        IReadOnlyDictionary<Guid, Control> controls,
        Func<Control, bool>? arrangementHidden = null)
    {
        var intrinsic = new Dictionary<Guid, MobileControlIntrinsic>();
        foreach (var (id, control) in controls)
        {
            // A control is shown for the measure and hidden again right after only when it is
            // currently invisible and the predicate marks it as arrangement-hidden, so its width
            // still reaches the kernel without it staying on screen.
            var arrangementMeasure = !control.IsVisible
                && arrangementHidden is not null
                && arrangementHidden(control);
            if (arrangementMeasure) control.IsVisible = true;
            control.Measure(new Avalonia.Size(
                1024,
                double.PositiveInfinity));
            // A negative desired width is reported as 0.
            var width = Math.Max(0.0, control.DesiredSize.Width);
            if (arrangementMeasure) control.IsVisible = false;

            // A list with no projected rows, or a tree with zero visible rows, counts as empty and
            // is kept out of arrangement even when visible.
            var arrangementEmpty = control switch
            {
                MobileListBoxView list => !list.HasProjectedRows,
                MobileTreeViewView tree => tree.VisibleRows == 0,
                _ => false
            };

            // The second flag holds for a visible or arrangement-hidden control that is not empty;
            // the third holds for any focusable control and for a non-focusable label with tap or
            // long-press handlers; the last is false only for a collapsed expander.
            intrinsic[id] = new MobileControlIntrinsic(
                width,
                (control.IsVisible
                    || (arrangementHidden is not null && arrangementHidden(control)))
                    && !arrangementEmpty,
                (!control.Focusable && control is MobileLabelView label
                    && label.HasGestureHandlers)
                 || control.Focusable,
                control.Focusable && control.IsEnabled,
                control is not MobileExpanderView expander || expander.IsExpanded);
        }

        return intrinsic;
    }

    /// <summary>
    /// Applies the kernel's selected widths and reads the resulting intrinsic
    /// target heights on the UI thread.
    /// </summary>
    public static Dictionary<Guid, MobileControlHeight> Heights(
        MobileArrangementWidthPlan plan,
        IReadOnlyDictionary<Guid, Control> controls,
        MobileAdaptivePanel panel = null)
    {
        var measured = new Dictionary<Guid, MobileControlHeight>();
        // Each row takes exactly one branch, tested in the order cells, expander, section, then a
        // plain control.
        foreach (var row in plan.Rows)
        {
            if (row.ReservedHeight is not null) continue; // bucket-owned: rendered fixed height
            if (row.Cells is { } cells) MeasureCells(cells);
            else if (row.Expander is { } expander)
            {
                // The expander itself never fills; its content children are measured only when the
                // plan lists them.
                Measure(row.ControlId, row.WidthFrame.Width, allowFill: false);
                if (expander.Children is { } content) MeasureChildren(content);
            }
            else if (row.Section is { } section)
            {
                // Add throws if this id was already measured, and a missing panel or a null result
                // from it raises InvalidOperationException.
                measured.Add(row.ControlId,
                    panel?.MeasureSection(row.ControlId, row.WidthFrame.Width)
                    ?? throw new InvalidOperationException(
                        "Section measurements require the page's native layout panel."));
                MeasureChildren(section.Children);
            }
            else Measure(
                row.ControlId,
                row.WidthFrame.Width,
                allowFill: row.ControlId != plan.FooterRowId);
        }

        return measured;

        void MeasureCells(IReadOnlyList<MobilePlannedCell> cells)
        {
            foreach (var cell in cells)
            {
                // A cell holding a nested column recurses through that column's children; any
                // other cell is measured at its own width without fill.
                if (cell.Column is { } nested) MeasureChildren(nested.Children);
                else Measure(cell.ControlId, cell.Width);
            }
        }

        void MeasureChildren(IReadOnlyList<MobilePlannedColumnChild> children)
        {
            foreach (var child in children)
            {
                if (child.ReservedHeight is not null) continue; // tab-local band
                if (child.Cells is { } cells) MeasureCells(cells);
                else Measure(child.ControlId, child.Width);
            }
        }

        // The control is looked up by id, so an id missing from controls throws
        // KeyNotFoundException; only plain rows other than the plan's footer row pass allowFill as
        // true.
        void Measure(Guid id, double width, bool allowFill = false)
        {
            var control = controls[id];
            if (control is MobileMarkdownViewerView markdown)
            {
                // Markdown is self-scrolling rich text: its intrinsic height is
                // its preferred height, while fill slots share the actual page
                // remainder so its viewport scrolls locally.
                var fill = allowFill && markdown.FillRemainingHeight;
                // A fill slot reports a fixed height of 44 with the fill flag set; otherwise the
                // viewer's preferred height is used, and in both cases the control is not
                // measured.
                measured[id] = new MobileControlHeight(
                    width, fill ? 44 : markdown.PreferredHeight, fill, 0);
                return;
            }
            control.Measure(
                new Avalonia.Size(width, double.PositiveInfinity));
            // Any other control is measured at the planned width with unbounded height; a height
            // below 0 becomes 0 and the fill flag is always false.
            measured[id] = new MobileControlHeight(
                width,
                Math.Max(0.0, control.DesiredSize.Height), false, 0);
        }
    }
}
