/*
 * Pairs a keyboard classification with its rectangles; None is the empty, unclassified state.
 */
namespace Telsaren.Mobile.Layout;

public sealed record MobileKeyboardState(
    MobileKeyboardClassification Classification,
    IReadOnlyList<MobileLayoutRect> Rectangles)
{
    public static MobileKeyboardState None { get; } =
        new(MobileKeyboardClassification.None, []);
}
