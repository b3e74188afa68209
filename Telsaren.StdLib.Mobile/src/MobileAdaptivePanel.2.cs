/*
 * Places each child at an absolute frame taken from a mobile arrangement result, instead of
 * running its own layout. Apply matches each measured row to a control by id. It turns the row's
 * content bounds into panel coordinates by adding the viewport origin and subtracting the scroll
 * offset. It then stores the frame and a clip for the part that is visible. Controls that no row
 * mentions are hidden and recorded, and placed controls are shown again. ArrangeOverride reads the
 * stored frames, so Apply has to run before an arrange pass for new positions to appear; Apply
 * only invalidates arrange when a frame, clip or visibility changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

public sealed class MobileAdaptivePanel : Panel
{
    /// <summary>
    /// Last computed frame per control in panel coordinates, read by ArrangeOverride and FrameOf;
    /// an entry is removed when no row places its control.
    /// </summary>
    private readonly Dictionary<Control, Rect> _frames = new();
    /// <summary>
    /// Clip per control in the control's own coordinates, or null when the control is fully
    /// visible; it is kept so an unchanged clip is neither rebuilt nor reassigned.
    /// </summary>
    private readonly Dictionary<Control, Rect?> _clips = new();
    /// <summary>
    /// Controls that Apply hid because no row placed them, so IsArrangementHidden can tell this
    /// hiding apart from visibility set elsewhere.
    /// </summary>
    private readonly HashSet<Control> _arrangementHidden = new();

    /// <summary>
    /// A control that was never placed, or has been removed, gives the default zero rect.
    /// </summary>
    public Rect FrameOf(Control control) => _frames.TryGetValue(control, out Rect result) ? result : default;
    public bool IsArrangementHidden(Control control) => _arrangementHidden.Contains(control);

    public void Apply(MobileArrangementResult result, IReadOnlyDictionary<Guid, Control> controls)
    {
        bool invalidate = false;
        // Collects the controls that rows placed, for the hide and show passes after the loop.
        var placed = new HashSet<Control>();
        foreach (MobileMeasuredRow row in result.Rows)
        {
            // A row whose id has no control in the map is skipped.
            if (!controls.TryGetValue(row.ControlId, out Control? control)) continue;
            placed.Add(control);
            // In CompactScroll all rows share one scroll viewport and scroll offset; otherwise
            // each row uses the bounds and scroll of its group, and any group other than Primary
            // uses Secondary.
            MobileLayoutRect viewport = result.Arrangement == MobileLayoutArrangement.CompactScroll
                ? result.ScrollViewport
                : row.Group == MobileLayoutGroupSlot.Primary ? result.Primary.Bounds : result.Secondary.Bounds;
            double scroll = result.Arrangement == MobileLayoutArrangement.CompactScroll
                ? result.CompactActualScroll
                : row.Group == MobileLayoutGroupSlot.Primary ? result.Primary.ActualScroll : result.Secondary.ActualScroll;
            // Example: viewport at (10, 100), content at (0, 40) and scroll 30 give a frame at X
            // 10, Y 100 + 40 - 30 = 110.
            var frame = new Rect(viewport.X + row.ContentBounds.X, viewport.Y + row.ContentBounds.Y - scroll,
                row.ContentBounds.Width, row.ContentBounds.Height);
            // Stretch makes the control fill the rect passed to Arrange rather than aligning
            // within it.
            control.HorizontalAlignment = HorizontalAlignment.Stretch;
            control.VerticalAlignment = VerticalAlignment.Stretch;
            if (!_frames.TryGetValue(control, out Rect previous) || previous != frame)
            {
                _frames[control] = frame;
                invalidate = true;
            }
            MobileLayoutRect visible = row.VisibleBounds;
            // Moves the visible bounds into the frame's local coordinates, with offsets clamped at
            // zero. Example: frame Y 110 and height 50, visible Y 120 and height 40 give a local Y
            // of 10 and a height of 40.
            var visibleFrame = new Rect(Math.Max(0, visible.X - frame.X), Math.Max(0, visible.Y - frame.Y), visible.Width, visible.Height);
            // The 0.01 tolerance keeps rounding noise from adding a clip. In the example above, 40
            // < 49.99, so the control is clipped.
            bool clipped = visibleFrame.Width < frame.Width - .01 || visibleFrame.Height < frame.Height - .01;
            if (!_clips.TryGetValue(control, out Rect? previousClip) || previousClip != (clipped ? visibleFrame : (Rect?)null))
            {
                _clips[control] = clipped ? visibleFrame : null;
                control.Clip = clipped ? new RectangleGeometry(visibleFrame) : null;
                invalidate = true;
            }
        }
        // Controls in the map that no row placed lose their frame and clip, so ArrangeOverride
        // puts them at a zero rect.
        foreach (Control control in controls.Values.Where(control => !placed.Contains(control)))
        {
            invalidate |= _frames.Remove(control);
            invalidate |= _clips.Remove(control);
            control.Clip = null;
            // Only a control that is currently visible is recorded as arrangement-hidden.
            if (control.IsVisible)
            {
                control.IsVisible = false;
                _arrangementHidden.Add(control);
                invalidate = true;
            }
        }
        // Any placed control is made visible, even one that was hidden by other code.
        foreach (Control control in placed)
        {
            _arrangementHidden.Remove(control);
            if (!control.IsVisible)
            {
                control.IsVisible = true;
                invalidate = true;
            }
        }
        if (invalidate) InvalidateArrange();
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        foreach (Control child in Children) child.Measure(availableSize);
        // An infinite offered dimension reports 0 on that axis; a finite one claims all the space
        // offered.
        return new Size(double.IsFinite(availableSize.Width) ? availableSize.Width : 0,
            double.IsFinite(availableSize.Height) ? availableSize.Height : 0);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        foreach (Control child in Children)
        {
            // A child with no stored frame is arranged into a zero-size rect at the origin.
            Rect frame = _frames.TryGetValue(child, out Rect value) ? value : default;
            child.Arrange(frame);
        }
        return finalSize;
    }
}
