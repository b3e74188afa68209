using Avalonia;
using Avalonia.Controls;

namespace Cupertino.Controls;

/// <summary>
/// An attached switch for text boxes: on a <see cref="MaskedTextBox"/> whose mask has no
/// character entered yet, it adds the class "cupertino-prompt", so the theme draws the bare prompt
/// in the placeholder colour.
/// </summary>
public sealed class MaskedPrompt
{
    public static readonly AttachedProperty<bool> IsEnabledProperty =
        AvaloniaProperty.RegisterAttached<MaskedPrompt, TextBox, bool>("IsEnabled");

    private MaskedPrompt() { }

    static MaskedPrompt()
    {
        IsEnabledProperty.Changed.AddClassHandler<MaskedTextBox>((box, _) => Update(box));
        TextBox.TextProperty.Changed.AddClassHandler<MaskedTextBox>((box, _) => Update(box));
        MaskedTextBox.MaskProperty.Changed.AddClassHandler<MaskedTextBox>((box, _) => Update(box));
    }

    private static void Update(MaskedTextBox box) =>
        box.Classes.Set("cupertino-prompt", box.GetValue(IsEnabledProperty) && box.MaskProvider is { AssignedEditPositionCount: 0 });
}
