/*
 * Checks and normalises text typed in for a mobile layout's initial properties, turning each
 * accepted value into one canonical string for its property kind and throwing FormatException with
 * a user-facing message otherwise. Canonicalise picks a rule by Kind, and the colour, date, rows
 * and tree kinds are handled by helpers. Every text piece goes through VerifyText so that XML can
 * hold it. Tree values are kept as newline-separated rows indented four spaces per level, and
 * MobileTreeText.Parse rebuilds nodes from that form with a stack of open ancestors.
 */
namespace Telsaren.Mobile.Layout;

public sealed record MobileInitialPropertyDescriptor(string Name, string Attribute, string Label, string Section, MobileInitialPropertyKind Kind, string DefaultValue = "", string[]? Choices = null, string? EnumType = null)
{
    public string Canonicalise(string value)
    {
        // Arms are tried in order and the first match wins. For SelectedRowIndex with an empty
        // default, "-1" becomes "" (no selection). Other negative integers fall through to the
        // throw. An empty Integer with an empty default also throws, because TryParse fails.
        // "TRUE" becomes "True", and "1.50" becomes "1.5" through the round-trip format. "NaN"
        // parses but is not finite, so it throws. Enum values must match a choice exactly, case
        // included.
        var canonical = Kind switch
        {
            MobileInitialPropertyKind.Boolean when bool.TryParse(value, out var boolean) => boolean.ToString(),
            MobileInitialPropertyKind.Integer when Name == "SelectedRowIndex" && DefaultValue.Length == 0
                && int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var cocoaUnselected)
                && cocoaUnselected == -1 => "",
            MobileInitialPropertyKind.Integer when value.Length == 0 && DefaultValue.Length != 0 => "",
            MobileInitialPropertyKind.Integer when int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var integer) && integer >= 0 => integer.ToString(System.Globalization.CultureInfo.InvariantCulture),
            MobileInitialPropertyKind.Double when double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number) && double.IsFinite(number) => number.ToString("R", System.Globalization.CultureInfo.InvariantCulture),
            MobileInitialPropertyKind.Enum when Choices!.Contains(value, StringComparer.Ordinal) => value,
            MobileInitialPropertyKind.Colour => CanonicaliseColour(value),
            MobileInitialPropertyKind.Symbol when Telsaren.Compiler.SystemSymbolRegistry.TryGetDefinition(value.Trim(), out var symbol) && symbol is not null => symbol.Name,
            MobileInitialPropertyKind.String or MobileInitialPropertyKind.ImageAsset => VerifyText(value),
            MobileInitialPropertyKind.Date => CanonicaliseDate(value),
            MobileInitialPropertyKind.Rows => CanonicaliseRows(value),
            MobileInitialPropertyKind.Tree => CanonicaliseTree(value),
            _ => throw new FormatException("Enter a valid " + Label.ToLowerInvariant() + " value."),
        };
        return canonical;
    }

    private static string CanonicaliseColour(string value)
    {
        // An empty colour is accepted and kept as empty.
        if (value.Length == 0) return "";
        if (!MobileInitialProperties.TryParseColour(value, out var colour)) throw new FormatException("Enter a colour as #RRGGBB or #RRGGBBAA.");
        return MobileInitialProperties.ColourHex(colour);
    }

    private static string CanonicaliseDate(string value)
    {
        // Empty is kept as empty; the error message tells the user this means today.
        if (value.Length == 0) return "";
        if (!DateTime.TryParseExact(value, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date))
            throw new FormatException("Enter a date as YYYY-MM-DD, or leave it empty for today.");
        return date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
    }

    private static string CanonicaliseRows(string value)
    {
        // Both CRLF and a lone CR become LF, so rows are always split on LF alone.
        var normalised = value.Replace("\r\n", "\n").Replace('\r', '\n');
        // Only one trailing newline is dropped, so "a\n\n" keeps an empty final row.
        if (normalised.EndsWith('\n')) normalised = normalised[..^1];
        // A value of just "\n" ends up here as "" rather than as one empty row.
        if (normalised.Length == 0) return "";
        var rows = normalised.Split('\n');
        foreach (var row in rows) VerifyText(row);
        return string.Join("\n", rows);
    }

    private static string VerifyText(string value)
    {
        // VerifyXmlChars returns its input unchanged when valid; characters XML cannot hold, such
        // as most control characters, would make the saved layout unreadable.
        try { return System.Xml.XmlConvert.VerifyXmlChars(value); }
        catch (System.Xml.XmlException) { throw new FormatException("Text contains a character that cannot be saved in a layout."); }
    }

    private static string CanonicaliseTree(string value)
    {
        // Every tab is replaced, not only those in the indent, so a tab inside a node's text is
        // saved as four spaces.
        var normalised = value.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\t", "    ");
        if (normalised.EndsWith('\n')) normalised = normalised[..^1];
        if (normalised.Length == 0) return "";
        var rows = normalised.Split('\n');
        var depths = new int[rows.Length];
        for (var i = 0; i < rows.Length; i++)
        {
            var row = rows[i];
            var spaces = 0;
            while (spaces < row.Length && row[spaces] == ' ') spaces++;
            // Tabs were already replaced by four spaces, so an indent of 6 spaces (or tab plus
            // two) is rejected here.
            if (spaces % 4 != 0) throw new FormatException("Indent by four spaces (or one tab) per nesting level.");
            depths[i] = spaces / 4;
            // Depth can rise by only one per row: depths 0,1,3 fail on the third row, while
            // dropping several levels at once is allowed.
            if (i > 0 && depths[i] > depths[i - 1] + 1) throw new FormatException("Each level of nesting must be indented one step at a time.");
            // A row made only of spaces counts as blank and is rejected.
            if (row.AsSpan(spaces).IsEmpty) throw new FormatException("Enter one node per line; a blank line is not a node.");
            VerifyText(row.AsSpan(spaces).ToString());
        }
        // Indents are rebuilt from depth, so a row with a tab is saved with four spaces.
        return string.Join("\n", rows.Select((line, index) => new string(' ', depths[index] * 4) + line.TrimStart(' ')));
    }
}

/// <summary>
/// Children is a mutable list that Parse fills as it reads deeper rows.
/// </summary>
public sealed record MobileAuthoredTreeNode(string Text, List<MobileAuthoredTreeNode> Children);

public static class MobileTreeText
{
    public static IReadOnlyList<MobileAuthoredTreeNode> Parse(string value)
    {
        var roots = new List<MobileAuthoredTreeNode>();
        var stack = new Stack<MobileAuthoredTreeNode>();
        // An empty value gives no roots rather than one empty node.
        foreach (var row in value.Length == 0 ? Array.Empty<string>() : value.Split('\n'))
        {
            var spaces = 0;
            while (spaces < row.Length && row[spaces] == ' ') spaces++;
            // Depth is spaces divided by four, rounded down. No step check is done here, so a row
            // that jumps several levels deeper becomes a child of the deepest open node.
            var depth = spaces / 4;
            while (stack.Count > depth) stack.Pop();
            var node = new MobileAuthoredTreeNode(row[spaces..], new List<MobileAuthoredTreeNode>());
            if (stack.Count == 0) roots.Add(node); else stack.Peek().Children.Add(node);
            // The node is pushed so that the next row, if deeper, attaches to it as a child.
            stack.Push(node);
        }
        return roots;
    }
}
