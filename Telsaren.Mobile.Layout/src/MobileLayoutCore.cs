/*
 * Defines immutable geometry values for mobile layout, an environment record that describes the
 * device and checks that its numbers are finite, and a row model with its sizing options. Validate
 * first collects the interaction metrics' own errors, then adds one error for each non-finite
 * viewport, scale, inset or rectangle value. EnsureValid throws all of these errors together. A
 * row's sizing is an immutable record, but its child id list can be changed and is copied when the
 * row is cloned.
 */
using System.Diagnostics;

namespace Telsaren.Mobile.Layout;

public readonly record struct MobileLayoutPoint( double X, double Y );

public readonly record struct MobileLayoutSize( double Width, double Height )
{
    /// <summary>
    /// Zero or negative on either axis counts as empty, so a 0 by 10 size is empty.
    /// </summary>
    public bool IsEmpty => Width <= 0 || Height <= 0;
}

public readonly record struct MobileLayoutInsets( double Top, double Leading, double Bottom, double Trailing );

public readonly record struct MobileLayoutRect( double X, double Y, double Width, double Height )
{
    /// <summary>
    /// Right and Bottom are far edges: a rect at X 10 with Width 30 has Right 40.
    /// </summary>
    public double Right => X + Width;
    public double Bottom => Y + Height;
    public bool IsEmpty => Width <= 0 || Height <= 0;
}

public sealed record MobileLayoutEnvironment(
    MobileLayoutSize Viewport,
    double DisplayScale,
    MobileLayoutInsets SafeInsets,
    MobileLayoutDirection Direction,
    string TextScaleToken,
    MobileKeyboardState Keyboard,
    IReadOnlyList<MobileLayoutRect> SystemExclusions,
    MobileInteractionMetrics Interaction )
{
    /// <summary>
    /// Only finiteness is checked here, not sign or range. Every value is checked, so all problems
    /// are reported at once rather than only the first.
    /// </summary>
    public IReadOnlyList<MobileLayoutValidationError> Validate()
    {
        var errors = new List<MobileLayoutValidationError>(Interaction.Validate());
        EnsureFinite( errors, "viewport width", Viewport.Width );
        EnsureFinite( errors, "viewport height", Viewport.Height );
        EnsureFinite( errors, "display scale", DisplayScale );
        EnsureFinite( errors, "safe inset (top)", SafeInsets.Top );
        EnsureFinite( errors, "safe inset (leading)", SafeInsets.Leading );
        EnsureFinite( errors, "safe inset (bottom)", SafeInsets.Bottom );
        EnsureFinite( errors, "safe inset (trailing)", SafeInsets.Trailing );
        for ( var index = 0; index < Keyboard.Rectangles.Count; index++ )
        {
            // Names include the index, so the X of the second keyboard rectangle is reported as
            // "keyboard rectangle 1 x".
            EnsureFiniteRect( errors, $"keyboard rectangle {index}", Keyboard.Rectangles[index] );
        }

        for ( var index = 0; index < SystemExclusions.Count; index++ )
        {
            EnsureFiniteRect( errors, $"system exclusion {index}", SystemExclusions[index] );
        }
        return errors;
    }

    public void EnsureValid()
    {
        var errors = Validate();
        if ( errors.Count > 0 )
        {
            throw new MobileLayoutFormatException(errors);
        }
    }

    private static void EnsureFinite( List<MobileLayoutValidationError> errors, string name, double value )
    {
        if ( !double.IsFinite( value ) )
        {
            errors.Add( new MobileLayoutValidationError( "mob.layout.invalid-environment", $"The {name} is not a finite number", null ) );
        }
    }

    private static void EnsureFiniteRect( List<MobileLayoutValidationError> errors, string name, MobileLayoutRect rect )
    {
        EnsureFinite( errors, $"{name} x", rect.X );
        EnsureFinite( errors, $"{name} y", rect.Y );
        EnsureFinite( errors, $"{name} width", rect.Width );
        EnsureFinite( errors, $"{name} height", rect.Height );
    }
}

public sealed record MobileRowSizing
{
    public const double SpacingMinimum = 0;
    public const double SpacingMaximum = 64;
    public const double DefaultChildSpacing = 8;
    public const double DefaultLineSpacing = 8;
    public const int MinimumColumns = 2;
    public const int MaximumColumns = 6;

    public static MobileRowSizing Default { get; } = new();

    public int? Columns { get; init; }
    public double ChildSpacing { get; init; } = DefaultChildSpacing;
    public double LineSpacing { get; init; } = DefaultLineSpacing;

    /// <summary>
    /// Exact equality is used, so null Columns with both spacings at 8 is default, while setting
    /// Columns to 2 makes it not default.
    /// </summary>
    public bool IsDefault => Columns == null && ChildSpacing == DefaultChildSpacing && LineSpacing == DefaultLineSpacing;
}

[DebuggerDisplay( "{Name} (Row)" )]
public sealed class MobileLayoutRow
{
    public required Guid Id { get; init; }
    public required string Name { get; set; }
    public MobileRowSizing Sizing { get; set; } = new();
    public bool IsDesignerLocked { get; set; }
    public List<Guid> ChildIds { get; } = new();

    public MobileLayoutRow DeepClone()
    {
        // Sizing is shared rather than copied; its properties are init-only, so neither row can
        // change it through the other.
        var clone = new MobileLayoutRow
        {
            Id = Id,
            Name = Name,
            Sizing = Sizing,
            IsDesignerLocked = IsDesignerLocked
        };
        // Copying the ids gives the clone its own list, so editing one row's children leaves the
        // other unchanged.
        clone.ChildIds.AddRange( ChildIds );
        return clone;
    }
}
