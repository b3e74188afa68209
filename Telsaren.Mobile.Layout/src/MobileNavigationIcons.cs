/*
 * Recognizes icon references written as the symbol prefix plus a name, and resolves them through
 * the system symbol registry to a definition.
 */
using Telsaren.Compiler;

namespace Telsaren.Mobile.Layout;

public static class MobileNavigationIcons
{
    public const string SymbolPrefix = "symbol:";
    public static bool IsSymbol(string reference) =>
        reference.StartsWith(SymbolPrefix, System.StringComparison.Ordinal);
    public static bool TryGetSymbol(string reference, out SystemSymbolDefinition symbol)
    {
        symbol = null;
        // Succeeds only if the rest of the reference is exactly the definition's Name and the
        // symbol isn't None; on false, symbol may still hold the looked-up definition.
        return IsSymbol(reference)
            && SystemSymbolRegistry.TryGetDefinition(reference.Substring(SymbolPrefix.Length), out symbol)
            && symbol != null && symbol.Value != SystemSymbol.None
            && reference == SymbolPrefix + symbol.Name;
    }
}
