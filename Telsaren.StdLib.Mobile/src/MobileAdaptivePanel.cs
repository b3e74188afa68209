using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Telsaren.Mobile.Layout;

namespace Telsaren.StdLib.Mobile;

/// <summary>
/// Owns every measured mobile section and applies whole batches of SPCL arrangement
/// frames to a single stable Avalonia parent. Controls omitted from an applied batch
/// are hidden until they appear again.
/// </summary>
public sealed class MobileAdaptivePanel : Panel
{
	private readonly Dictionary<Control, Rect> _frames = [];
	private readonly Dictionary<Control, Rect?> _clips = [];
	private readonly HashSet<Control> _arrangementHidden = [];
	private readonly Dictionary<Guid, MobileLayoutRect> _shiftedVisibleRows = [];
	private readonly Dictionary<Guid, MobileSectionView> _sections = [];

	/// <summary>Measure one derived marker per authoritative native section.</summary>
	public void SetSections(
		IEnumerable<(Guid Id, MobileSectionText Text)> sections)
	{
		// Old section views are detached and their frame, clip and hidden records dropped before
		// the map is cleared, so no stale view stays a child or is arranged from an old frame.
		foreach (MobileSectionView section in _sections.Values)
		{
			Children.Remove(section);
			_frames.Remove(section);
			_clips.Remove(section);
			_arrangementHidden.Remove(section);
		}
		_sections.Clear();

		foreach ((Guid id, MobileSectionText text) in sections)
		{
			MobileSectionView section = new(text);
			_sections.Add(id, section);
			// Sections are inserted at the front of Children, so they sit before every other
			// child, and each later section ends up ahead of the ones added before it.
			Children.Insert(0, section);
		}
	}

	/// <summary>Measure one authoritative SPCL section before arrangement.</summary>
	internal MobileControlHeight MeasureSection(Guid id, double width) =>
		_sections[id].MeasureChrome(width);

	/// <summary>One control's frame from the latest applied arrangement.</summary>
	public Rect FrameOf(Control control) =>
		_frames.TryGetValue(control, out Rect frame) ? frame : default;

	/// <summary>
	/// The row's visible bounds shifted by the last applied reveal offset, or the
	/// measured visible bounds when the last arrangement did not move the row.
	/// </summary>
	internal MobileLayoutRect VisibleBoundsOf(MobileMeasuredRow row) =>
		_shiftedVisibleRows.GetValueOrDefault(row.ControlId, row.VisibleBounds);

	/// <summary>Whether the authority deliberately left this native view hidden.</summary>
	public bool IsArrangementHidden(Control control) =>
		_arrangementHidden.Contains(control);

	/// <summary>Apply a complete native batch and invalidate arrange only when asked.</summary>
	public void Apply(
		MobileArrangementResult result,
		IReadOnlyDictionary<Guid, Control> controls) =>
			Apply(result, controls, 0);

	/// <summary>
	/// Apply a complete native batch with a refresh reveal offset applied to every
	/// non-footer row. The overload above uses no offset.
	/// </summary>
	internal void Apply(
		MobileArrangementResult result,
		IReadOnlyDictionary<Guid, Control> controls,
		double refreshReveal)
	{
		bool changed = false;
		HashSet<Control> placed = [];
		HashSet<Guid> footerRows = result.Footer?.Rows.Select(row => row.ControlId).ToHashSet() ?? [];
		// Cleared for every batch, so VisibleBoundsOf falls back to the measured bounds for any
		// row the latest batch did not shift.
		_shiftedVisibleRows.Clear();

		foreach (MobileMeasuredRow row in result.Rows)
		{
			bool footer = footerRows.Contains(row.ControlId);
			// Footer rows use the footer bounds. In the compact arrangement every other row shares
			// the scroll viewport. Otherwise the row's group picks the primary or secondary
			// bounds.
			MobileLayoutRect slot = footer ? result.Footer!.Bounds :
				result.Arrangement == MobileLayoutArrangement.Compact ? result.ScrollViewport :
				row.Group == MobileLayoutGroupSlot.Primary ? result.Primary.Bounds :
				result.Secondary.Bounds;
			// Footer rows never take the refresh reveal.
			double reveal = footer ? 0 : refreshReveal;
			MobileLayoutRect visible = row.VisibleBounds;
			if (reveal > 0)
			{
				visible = visible with { Y = visible.Y + reveal };
				// The shifted bounds are clipped back to the slot. For example, Y 100 with a
				// reveal of 40 becomes 140, and anything pushed past the slot's bottom is cut off.
				visible = MobileContentGeometry.Clip(visible, slot);
				_shiftedVisibleRows.Add(row.ControlId, visible);
			}
			// A row with no supplied control falls back to a section marker. A row with neither is
			// skipped and never counts as placed.
			if (!controls.TryGetValue(row.ControlId, out Control? control))
			{
				if (!_sections.TryGetValue(row.ControlId, out MobileSectionView? section))
				{
					continue;
				}
				control = section;
			}
			placed.Add(control);

			// Footer rows do not scroll. Compact rows use the shared compact scroll, and other
			// rows use their own group's scroll.
			double group = footer ? 0 : result.Arrangement == MobileLayoutArrangement.Compact ?
				result.CompactActualScroll :
				row.Group == MobileLayoutGroupSlot.Primary ? result.Primary.ActualScroll :
				result.Secondary.ActualScroll;
			// For example, slot Y 50, content Y 300, scroll 120 and reveal 0 give a frame Y of
			// 230.
			Rect frame = new(
				slot.X + row.ContentBounds.X,
				slot.Y + row.ContentBounds.Y - group + reveal,
				row.ContentBounds.Width,
				row.ContentBounds.Height);
			// Header editors that fill the remaining height take the frame's height.
			if (control is MobileMarkdownViewerView { FillRemainingHeight: true } header)
			{
				header.Height = frame.Height;
			}

			control.HorizontalAlignment = HorizontalAlignment.Stretch;
			control.VerticalAlignment = VerticalAlignment.Stretch;
			if (!_frames.TryGetValue(control, out Rect previous) || previous != frame)
			{
				_frames[control] = frame;
				changed = true;
			}

			// Clip retained content by the viewport's still-visible area, translated
			// into the control's local coordinate space.
			Rect local = new(
				Math.Max(0, visible.X - frame.X),
				Math.Max(0, visible.Y - frame.Y),
				visible.Width,
				visible.Height);
			// The 0.01 tolerance stops rounding noise from adding a clip to a control that fits.
			bool clipped = local.Width < frame.Width - 0.01 ||
				local.Height < frame.Height - 0.01;
			// The clip geometry is rebuilt and the arrange invalidated only when the stored clip
			// actually changes.
			if (!_clips.TryGetValue(control, out Rect? oldClip) ||
				oldClip != (clipped ? local : (Rect?)null))
			{
				_clips[control] = clipped ? local : null;
				control.Clip = clipped ? new RectangleGeometry(local) : null;
				changed = true;
			}
		}

		// Any supplied control or section left out of this batch loses its frame and clip. It is
		// recorded as arrangement-hidden only if it was visible when this batch hid it.
		foreach (Control hidden in controls.Values.Concat(_sections.Values)
			.Where(control => !placed.Contains(control)))
		{
			changed |= _frames.Remove(hidden);
			changed |= _clips.Remove(hidden);
			hidden.Clip = null;
			if (hidden.IsVisible)
			{
				hidden.IsVisible = false;
				_arrangementHidden.Add(hidden);
				changed = true;
			}
		}
		// Placed controls leave the hidden set even if they were already visible.
		foreach (Control shown in placed)
		{
			_arrangementHidden.Remove(shown);
			if (!shown.IsVisible)
			{
				shown.IsVisible = true;
				changed = true;
			}
		}

		if (changed)
		{
			InvalidateArrange();
		}
	}

	protected override Size MeasureOverride(Size availableSize)
	{
		foreach (Control child in Children)
		{
			child.Measure(availableSize);
		}
		// An unbounded axis reports 0, so the panel never returns an infinite desired size.
		return new Size(
			double.IsFinite(availableSize.Width) ? availableSize.Width : 0,
			double.IsFinite(availableSize.Height) ? availableSize.Height : 0);
	}

	protected override Size ArrangeOverride(Size finalSize)
	{
		foreach (Control child in Children)
		{
			// A child with no frame in the latest batch is arranged into an empty rectangle.
			Rect frame = FrameOf(child);
			if (child is MobileMarkdownViewerView header &&
				frame.Width > 0 && frame.Height > 0)
			{
				// Wrapped header text is measured at this frame's size before arrange.
				header.Measure(frame.Size);
			}
			else if (child is MobileSectionView section &&
				frame.Width > 0 && frame.Height > 0)
			{
				section.MeasureFrame(frame.Size);
			}
			child.Arrange(frame);
		}
		return finalSize;
	}
}
