// Stand-in for the Telsaren compiler's runtime constants that the mobile library reads: the empty
// source location of natively raised errors and the name of the document-picker module.
namespace Telsaren.Compiler;

/// <summary>A place in Telsaren source; <see cref="None"/> marks an error raised by native code.</summary>
public readonly struct SourceLocation
{
    public static SourceLocation None => default;
}

/// <summary>A built-in type the compiler knows by name.</summary>
public sealed class TypeSymbol(string name)
{
    public static TypeSymbol MobileDocumentPicker { get; } = new("MobileDocumentPicker");

    public string Name { get; } = name;
}
