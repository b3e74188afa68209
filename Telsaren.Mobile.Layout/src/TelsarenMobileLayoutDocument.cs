/*
 * Describes a toolbar action and checks a set of them. Validate walks the actions in order and
 * returns the first problem as a message, or null when all pass. GetSymbolValue turns the action's
 * symbol into a registry value.
 */
using Telsaren.Compiler;
using System;
using System.Collections.Generic;

namespace Telsaren.Mobile.Layout;

public sealed record MobileToolbarAction(
    string Name, string Title, string Symbol)
{
    public static string? Validate(
        IEnumerable<MobileToolbarAction> actions)
    {
        // Case-insensitive, so "Save" and "save" count as duplicates.
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var action in actions)
        {
            // A name with edge spaces such as " Save" fails, as does a null entry.
            if (action is null
                || string.IsNullOrWhiteSpace(action.Name)
                || action.Name != action.Name.Trim()
                || !names.Add(action.Name))
                return "Toolbar actions need distinct, non-empty names.";
            if (string.IsNullOrWhiteSpace(action.Title)
                || action.Title != action.Title.Trim())
                return $"Toolbar action '{action.Name}' needs a title.";
            // The symbol is looked up with a "symbol:" prefix, so "gear" is checked as
            // "symbol:gear".
            if (string.IsNullOrEmpty(action.Symbol)
                || !MobileNavigationIcons.TryGetSymbol(
                    "symbol:" + action.Symbol,
                    out _))
                return $"Toolbar action '{action.Name}' needs a system symbol.";
        }
        // An empty sequence also yields null.
        return null;
    }

    /// <summary>
    /// Unregistered symbols give 0.
    /// </summary>
    public int GetSymbolValue()
        => SystemSymbolRegistry.TryGetDefinition(Symbol, out var definition)
            ? definition.Value
            : 0;
}
