// Stand-in for the Telsaren compiler's system symbol catalogue: only the symbols this project's code
// names (None, ChevronLeft, WiFiMedium), with values of this stand-in's own.
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Telsaren.Compiler;

public static class SystemSymbol
{
    public const int None = 0;
    public const int ChevronLeft = 1;
    public const int WiFiMedium = 2;
}

public sealed class SystemSymbolDefinition(string name, int value)
{
    public string Name { get; } = name;
    public int Value { get; } = value;
}

public static class SystemSymbolRegistry
{
    public static IReadOnlyList<SystemSymbolDefinition> All { get; } =
    [
        new(nameof(SystemSymbol.None), SystemSymbol.None),
        new(nameof(SystemSymbol.ChevronLeft), SystemSymbol.ChevronLeft),
        new(nameof(SystemSymbol.WiFiMedium), SystemSymbol.WiFiMedium),
    ];

    /// <summary>Looks a symbol up by its exact name.</summary>
    public static bool TryGetDefinition(string name, [NotNullWhen(true)] out SystemSymbolDefinition? definition)
    {
        foreach (var candidate in All)
            if (candidate.Name == name)
            {
                definition = candidate;
                return true;
            }
        definition = null;
        return false;
    }

    /// <summary>A defined symbol value stays as it is; any other value becomes None.</summary>
    public static int Normalise(int value)
    {
        foreach (var candidate in All)
            if (candidate.Value == value)
                return value;
        return SystemSymbol.None;
    }
}
