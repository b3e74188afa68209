/*
 * Catalogues the initial properties each mobile layout control type accepts, and reads, parses and
 * checks the string values a control stores for them. Descriptor arrays are built once in static
 * fields by small factory helpers. ForType joins the shared set with the type's own set, and
 * ValueFor looks up a stored value by descriptor name, falling back to the descriptor's default.
 * Validate checks a control's stored values against those descriptors, then runs cross-value range
 * checks that depend on the first pass having found nothing. The colour helpers convert between
 * text and a packed alpha-red-green-blue number.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Telsaren.Mobile.Layout;

public static class MobileInitialProperties
{
    /// <summary>
    /// Properties shared by every type that has an entry in Specific. ForType prepends them, so no
    /// specific entry may reuse these four names, or Validate's ToDictionary would throw on the
    /// duplicate key.
    /// </summary>
    static readonly MobileInitialPropertyDescriptor[] Common =
        [Boolean("Enabled", "Enabled", true, "Behaviour"), Boolean("Visible", "Visible", true, "Behaviour"),
         Text("AccessibleName", "Accessible name", "Accessibility"), Text("AccessibleHint", "Accessible hint", "Accessibility")];

    /// <summary>
    /// Per-type property lists. A type missing from this map gets no properties at all, not even
    /// the common ones. Entries written with explicit constructor calls set a second name that
    /// differs from the lowercased-first-letter form, for example "SelectedRowIndex" with
    /// "selectedIndex", or set a non-empty default for an integer or double.
    /// </summary>
    static readonly IReadOnlyDictionary<MobileLayoutControlType, MobileInitialPropertyDescriptor[]> Specific = new Dictionary<MobileLayoutControlType, MobileInitialPropertyDescriptor[]>
    {
        [MobileLayoutControlType.Button] = [Text("Text", "Text"), new("Symbol", "symbol", "System symbol", "Content", MobileInitialPropertyKind.Symbol, "None", System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(Telsaren.Compiler.SystemSymbolRegistry.All, symbol => symbol.Name)), "SystemSymbol"), Enum("SymbolPosition", "Symbol position", "SymbolPosition", "Leading", "Leading", "Trailing", "Above", "Below"), Colour("TextColour", "Text colour")],
        [MobileLayoutControlType.Label] = [Text("Text", "Text"), Enum("TextStyle", "Text style", "TextStyle", "Body", "Body", "Headline", "Caption"), Enum("TextAlignment", "Text alignment", "TextAlignment", "Left", "Left", "Centre", "Right"), Colour("TextColour", "Text colour"), Boolean("Multiline", "Multiline", true, "Content")],
        [MobileLayoutControlType.TextField] = [new("MaximumCharactersAllowed", "maximumCharactersAllowed", "Maximum characters", "Behaviour", MobileInitialPropertyKind.Integer, "0"), Text("Text", "Text"), Text("PlaceholderText", "Placeholder text"), Boolean("Password", "Password", false), Boolean("ReadOnly", "Read only", false), Colour("TextColour", "Text colour"), Enum("TextAlignment", "Text alignment", "TextAlignment", "Left", "Left", "Centre", "Right"), Enum("KeyboardType", "Keyboard type", "KeyboardType", "Default", "Default", "ASCII", "NumberPad", "DecimalPad", "PhonePad", "EmailAddress", "URL", "NumbersAndPunctuation"), Enum("ReturnKey", "Return key", "ReturnKeyType", "Default", "Default", "Done", "Go", "Next", "Search", "Send"), Boolean("ClearOnReturn", "Clear on return", false)],
        [MobileLayoutControlType.TextArea] = [new("MaximumCharactersAllowed", "maximumCharactersAllowed", "Maximum characters", "Behaviour", MobileInitialPropertyKind.Integer, "0"), Text("Text", "Text"), Text("PlaceholderText", "Placeholder text"), Boolean("ReadOnly", "Read only", false), new("PreferredHeight", "preferredHeight", "Preferred height", "Layout", MobileInitialPropertyKind.Double, "110"), Colour("TextColour", "Text colour"), Enum("TextAlignment", "Text alignment", "TextAlignment", "Left", "Left", "Centre", "Right")],
        [MobileLayoutControlType.SearchField] = [new("MaximumCharactersAllowed", "maximumCharactersAllowed", "Maximum characters", "Behaviour", MobileInitialPropertyKind.Integer, "0"), Text("Text", "Text"), new("PlaceholderText", "placeholderText", "Placeholder text", "Content", MobileInitialPropertyKind.String, "Search"), Boolean("ReadOnly", "Read only", false), Boolean("HasClearButton", "Has clear button", true), Colour("TextColour", "Text colour"), Enum("TextAlignment", "Text alignment", "TextAlignment", "Left", "Left", "Centre", "Right")],
        [MobileLayoutControlType.ToggleSwitch] = [Text("Text", "Text"), Boolean("Checked", "Checked", false, "Content")],
        [MobileLayoutControlType.Slider] = [Number("Minimum", "0"), Number("Maximum", "100"), Number("Value", "0")],
        [MobileLayoutControlType.ProgressBar] = [Number("Minimum", "0"), Number("Maximum", "100"), Number("Value", "0"), Boolean("Indeterminate", "Indeterminate", false)],
        [MobileLayoutControlType.TimePicker] = [new("Hour", "hour", "Hour", "Content", MobileInitialPropertyKind.Integer, "0"), new("Minute", "minute", "Minute", "Content", MobileInitialPropertyKind.Integer, "0"), Boolean("Use24HourClock", "Use 24-hour clock", true), new("MinuteIncrement", "minuteIncrement", "Minute increment", "Content", MobileInitialPropertyKind.Integer, "1")],
        [MobileLayoutControlType.DatePicker] = [new("SelectedDate", "selectedDate", "Selected date", "Content", MobileInitialPropertyKind.Date, "")],
        [MobileLayoutControlType.ColourPicker] = [Colour("SelectedColour", "Selected colour"), Boolean("ShowAlpha", "Show alpha", true), Enum("SelectedView", "Selected view", "ColourPickerView", "Spectrum", "Spectrum", "Palette", "Components"), Enum("Palette", "Palette", "ColourPickerPalette", "Standard", "Standard", "Fluent", "Material", "MaterialHalf", "Flat", "FlatHalf", "Sixteen")],
        [MobileLayoutControlType.PopupMenu] = [new("Rows", "rows", "Rows", "Content", MobileInitialPropertyKind.Rows, ""), new("SelectedRowIndex", "selectedIndex", "Selected row index", "Content", MobileInitialPropertyKind.Integer, "")],
        [MobileLayoutControlType.ListBox] = [new("Rows", "rows", "Rows", "Content", MobileInitialPropertyKind.Rows, ""), new("SelectedRowIndex", "selectedIndex", "Selected row index", "Content", MobileInitialPropertyKind.Integer, "")],
        [MobileLayoutControlType.ImageViewer] = [new("Image", "imageAsset", "Image asset", "Content", MobileInitialPropertyKind.ImageAsset, ""), Enum("Stretch", "Stretch", "ImageStretch", "Uniform", "None", "Fill", "Uniform", "UniformToFill"), Enum("ImageAlignment", "Image alignment", "ImageAlignment", "Centre", "Centre", "TopLeft", "Top", "TopRight", "Left", "Right", "BottomLeft", "Bottom", "BottomRight"), Text("AlternativeText", "Alternative text", "Accessibility")],
        [MobileLayoutControlType.Canvas] = [CanvasHeight, new("Backdrop", "backdropAsset", "Backdrop asset", "Content", MobileInitialPropertyKind.ImageAsset, ""), Enum("BackdropStretch", "Backdrop stretch", "ImageStretch", "Uniform", "None", "Fill", "Uniform", "UniformToFill"), Boolean("AllowFocus", "Allow focus", false), Boolean("AllowFocusRing", "Allow focus ring", true)],
        [MobileLayoutControlType.Expander] = [Text("Text", "Text"), Boolean("Expanded", "Expanded", false)],
        [MobileLayoutControlType.TreeView] = [new("Nodes", "nodes", "Nodes", "Content", MobileInitialPropertyKind.Tree, "")],
    };

    /// <summary>
    /// Each helper derives the second name by lowercasing only the first character, so "TextColour"
    /// becomes "textColour". Text and Colour default to the empty string.
    /// </summary>
    static MobileInitialPropertyDescriptor Text(string name, string label, string section = "Content") =>
        new(name, char.ToLowerInvariant(name[0]) + name[1..], label, section, MobileInitialPropertyKind.String, string.Empty);
    static MobileInitialPropertyDescriptor Colour(string name, string label) =>
        new(name, char.ToLowerInvariant(name[0]) + name[1..], label, "Appearance", MobileInitialPropertyKind.Colour, string.Empty);
    /// <summary>
    /// The default comes from bool.ToString, so it is "True" or "False", which matches the two
    /// listed choices exactly.
    /// </summary>
    static MobileInitialPropertyDescriptor Boolean(string name, string label, bool initial, string section = "Behaviour") =>
        new(name, char.ToLowerInvariant(name[0]) + name[1..], label, section, MobileInitialPropertyKind.Boolean, initial.ToString(), ["False", "True"]);
    /// <summary>
    /// The initial value is passed separately and is not checked against the choices here. The type
    /// string is passed through as the descriptor's last argument.
    /// </summary>
    static MobileInitialPropertyDescriptor Enum(string name, string label, string type, string initial, params string[] choices) =>
        new(name, char.ToLowerInvariant(name[0]) + name[1..], label, "Content", MobileInitialPropertyKind.Enum, initial, choices, type);
    /// <summary>
    /// The label repeats the name, so a number property appears as, for example, "Minimum" with the
    /// default "0".
    /// </summary>
    static MobileInitialPropertyDescriptor Number(string name, string initial) =>
        new(name, char.ToLowerInvariant(name[0]) + name[1..], name, "Content", MobileInitialPropertyKind.Double, initial);
    /// <summary>
    /// An expression-bodied property, so each read creates a new descriptor. It is read once, while
    /// Specific is being built.
    /// </summary>
    static MobileInitialPropertyDescriptor CanvasHeight => new("PreferredHeight", "preferredHeight", "Preferred height", "Layout", MobileInitialPropertyKind.Double, "200");

    /// <summary>
    /// Returns a new array on each call. Callers receive the common properties first, then the
    /// type-specific ones, in declaration order.
    /// </summary>
    public static IReadOnlyList<MobileInitialPropertyDescriptor> ForType(MobileLayoutControlType type) =>
        Specific.TryGetValue(type, out var specific) ? Common.Concat(specific).ToArray() : [];

    /// <summary>
    /// A value stored on the control takes precedence over the descriptor's default, even when the
    /// stored value is an empty string.
    /// </summary>
    public static string ValueFor(MobileLayoutControl control, MobileInitialPropertyDescriptor property) =>
        control.InitialProperties.GetValueOrDefault(property.Name, property.DefaultValue);

    /// <summary>
    /// Single throws InvalidOperationException when the control's type has no property with this
    /// exact, case-sensitive name. For example, asking a Label for "Hour" throws.
    /// </summary>
    public static string ValueFor(MobileLayoutControl control, string name) =>
        ValueFor(control, ForType(control.Type).Single(property => property.Name == name));

    /// <summary>
    /// Accepts "#RRGGBB", "#RRGGBBAA", the same digits after a case-insensitive "0x", or a plain
    /// decimal integer. On failure it returns false and leaves argb at 0.
    /// </summary>
    public static bool TryParseColour(string text, out long argb)
    {
        argb = 0;
        if (string.IsNullOrWhiteSpace(text)) return false;
        var value = text.Trim();
        // A hex prefix decides the format. Text without "#" or "0x" is treated as decimal, so
        // "FF0000" on its own fails.
        var hex = value.StartsWith('#') ? value[1..] : value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? value[2..] : null;
        if (hex is not null)
        {
            if (hex.Length is not 6 and not 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var parsed)) return false;
            if (hex.Length == 6)
            {
                // Six digits are treated as fully opaque: "#112233" gives 0xFF112233.
                argb = 0xff000000u | parsed;
                return true;
            }
            // Eight-digit text is read as red, green, blue, alpha and then repacked with alpha in
            // the top byte. For "#11223380", parsed is 0x11223380, and argb becomes 0x80112233.
            // The uint cast keeps the result non-negative.
            var red = (byte)(parsed >> 24); var green = (byte)(parsed >> 16); var blue = (byte)(parsed >> 8); var alpha = (byte)parsed;
            argb = (uint)(alpha << 24 | red << 16 | green << 8 | blue);
            return true;
        }
        // Decimal input is accepted from int.MinValue up to uint.MaxValue, then narrowed to int.
        // So 4278190080 (0xFF000000) is stored as -16777216. ColourHex reads both forms as the
        // same bits.
        if (!long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var decimalValue) || decimalValue is < int.MinValue or > uint.MaxValue) return false;
        argb = (int)decimalValue;
        return true;
    }

    /// <summary>
    /// Casting to uint ignores any sign, so -16777216 and 4278190080 both render as "#000000".
    /// Opaque colours drop the alpha pair. Otherwise alpha goes last, so 0x80112233 gives
    /// "#11223380", the form TryParseColour reads back.
    /// </summary>
    public static string ColourHex(long argb)
    {
        var unsigned = (uint)argb;
        var alpha = (byte)(unsigned >> 24); var red = (byte)(unsigned >> 16); var green = (byte)(unsigned >> 8); var blue = (byte)unsigned;
        return alpha == 0xff ? $"#{red:X2}{green:X2}{blue:X2}" : $"#{red:X2}{green:X2}{blue:X2}{alpha:X2}";
    }

    /// <summary>
    /// Returns null unless this is a time picker with Hour or Minute stored explicitly. A missing
    /// one of the two falls back to its default of "0". int.Parse throws on non-integer text, and
    /// this method does not range-check the values.
    /// </summary>
    public static TimeSpan? TimePickerInitialTime(MobileLayoutControl control) =>
        control.Type == MobileLayoutControlType.TimePicker && (control.InitialProperties.ContainsKey("Hour") || control.InitialProperties.ContainsKey("Minute"))
            ? new TimeSpan(int.Parse(ValueFor(control, "Hour"), CultureInfo.InvariantCulture), int.Parse(ValueFor(control, "Minute"), CultureInfo.InvariantCulture), 0)
            : null;

    /// <summary>
    /// Errors are collected rather than thrown, so one call reports every problem it finds, each
    /// tagged with the control's Id.
    /// </summary>
    public static IReadOnlyList<MobileLayoutValidationError> Validate(MobileLayoutControl control)
    {
        var errors = new List<MobileLayoutValidationError>();
        var descriptors = ForType(control.Type).ToDictionary(property => property.Name, StringComparer.Ordinal);
        foreach (var (name, value) in control.InitialProperties)
        {
            // For time pickers, stored "Second" and "UseSeconds" values are passed over silently
            // rather than reported as unsupported.
            if (control.Type == MobileLayoutControlType.TimePicker && name is "Second" or "UseSeconds") continue;
            if (!descriptors.TryGetValue(name, out var descriptor)) { AddAndReturn($"Control '{control.Name}' has unsupported initial property '{name}'."); continue; }
            // Only FormatException is turned into an error. Any other exception from Canonicalise
            // propagates to the caller.
            try { descriptor.Canonicalise(value); }
            catch (FormatException exception) { AddAndReturn($"Control '{control.Name}': {exception.Message}"); }
        }
        // Each cross-value check below runs only when no error has been recorded yet. At that
        // point every stored value has already been accepted by its descriptor, and the parse
        // calls are fed either those values or the defaults.
        if (control.Type is MobileLayoutControlType.Slider or MobileLayoutControlType.ProgressBar && errors.Count == 0 &&
            double.Parse(ValueFor(control, "Minimum"), CultureInfo.InvariantCulture) > double.Parse(ValueFor(control, "Maximum"), CultureInfo.InvariantCulture))
            AddAndReturn($"Control '{control.Name}' minimum exceeds its maximum.");
        if (control.Type == MobileLayoutControlType.TimePicker && errors.Count == 0)
        {
            var hour = int.Parse(ValueFor(control, "Hour"), CultureInfo.InvariantCulture); var minute = int.Parse(ValueFor(control, "Minute"), CultureInfo.InvariantCulture); var increment = int.Parse(ValueFor(control, "MinuteIncrement"), CultureInfo.InvariantCulture);
            // The hour, minute and increment checks are independent, so one control can receive up
            // to three errors here.
            if (hour is < 0 or > 23) AddAndReturn($"Control '{control.Name}' hour must be between 0 and 23.");
            if (minute is < 0 or > 59) AddAndReturn($"Control '{control.Name}' minute must be between 0 and 59.");
            if (increment is not (1 or 5 or 10 or 15 or 30)) AddAndReturn($"Control '{control.Name}' minute increment must be 1, 5, 10, 15 or 30.");
        }
        if (control.Type is MobileLayoutControlType.PopupMenu or MobileLayoutControlType.ListBox && errors.Count == 0)
        {
            var selectedText = ValueFor(control, "SelectedRowIndex");
            if (selectedText.Length > 0)
            {
                var selected = int.Parse(selectedText, CultureInfo.InvariantCulture);
                // Rows are newline-separated, and an empty string means no rows. For "A\nB\nC" the
                // count is 3, so index 2 passes and 3 fails. A trailing newline counts as one more
                // row.
                var rows = ValueFor(control, "Rows").Length == 0 ? 0 : ValueFor(control, "Rows").Split('\n').Length;
                if (selected >= rows) AddAndReturn($"Control '{control.Name}' selected row index must be below its row count.");
            }
        }
        // The bounds are inclusive, so 44 and 1024 pass and 30 fails. Text that does not parse as
        // a double adds no error at this step. The default is 110 for a text area and 200 for a
        // canvas.
        if (control.Type is MobileLayoutControlType.TextArea or MobileLayoutControlType.Canvas && errors.Count == 0 &&
            double.TryParse(ValueFor(control, "PreferredHeight"), NumberStyles.Float, CultureInfo.InvariantCulture, out var preferredHeight) && preferredHeight is < 44 or > 1024)
            AddAndReturn($"Control '{control.Name}' preferred height must be between 44 and 1024 points.");
        return errors;

        void AddAndReturn(string message) => errors.Add(new("mob.layout.invalid-document", message, control.Id));
    }
}
