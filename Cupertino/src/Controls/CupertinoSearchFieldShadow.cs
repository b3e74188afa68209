using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace Cupertino.Controls;

/// <summary>
/// An attached switch: when on, the control gets an adorner that draws the search field's soft
/// shadow around its rounded outline.
/// </summary>
public sealed class CupertinoSearchFieldShadow : Control
{
    public static readonly AttachedProperty<bool> IsAdornerEnabledProperty =
        AvaloniaProperty.RegisterAttached<CupertinoSearchFieldShadow, Control, bool>("IsAdornerEnabled");

    private readonly TemplatedControl? _field;

    static CupertinoSearchFieldShadow()
    {
        IsAdornerEnabledProperty.Changed.AddClassHandler<Control>((control, e) =>
            AdornerLayer.SetAdorner(control, e.NewValue is true ? new CupertinoSearchFieldShadow(control as TemplatedControl) : null));
    }

    private CupertinoSearchFieldShadow(TemplatedControl? field)
    {
        _field = field;
        IsHitTestVisible = false;
    }

    public override void Render(DrawingContext context)
    {
        // Outer shadows are drawn outside the rectangle only, so the field itself stays uncovered.
        var shape = new RoundedRect(new Rect(Bounds.Size), _field?.CornerRadius ?? default);
        context.DrawRectangle(null, null, shape, new BoxShadows(new BoxShadow { OffsetY = 1, Blur = 6, Color = Color.FromArgb(0x1F, 0, 0, 0) }));
    }
}
