/*
 * Immutable x and y coordinate pair for mobile input positions.
 */
namespace Telsaren.StdLib.Mobile;

public readonly record struct MobileInputPoint(double X, double Y);
