/*
 * Defines, per control type, the list of initial properties the layout editor offers, and reads
 * and checks the values a control stores for them. ForType is the single lookup. A Timer gets only
 * its own two entries. Every type present in the Specific table gets the four Common entries
 * followed by its own, and any other type gets none. ValueFor falls back to a descriptor's default
 * when the control's InitialProperties has no entry, and both Validate and TimePickerInitialTime
 * build on it. TryParseColour and ColourHex convert between colour text and a 32-bit ARGB number.
 */
using System.Globalization;
using Telsaren.Compiler;

namespace Telsaren.Mobile.Layout;

/// <summary>
/// The small, deliberately curated property surface exposed by the layout editor.
/// </summary>
public static class MobileInitialProperties
{
    /// <summary>
    /// A Timer's complete list: ForType returns this array on its own, without the Common entries,
    /// and Validate's interval check reads its Interval value, whose default of 1000 passes the
    /// at-least-1 rule.
    /// </summary>
    private static readonly MobileInitialPropertyDescriptor[] TimerProperties =
    [
        new("Interval", "interval", "Interval (ms)", "Timer",
            MobileInitialPropertyKind.Integer, "1000"),
        Boolean("StartsAutomatically", "Auto Start", false, "Timer"),
    ];

    /// <summary>
    /// ForType puts these in front of every type found in Specific, so these four names are shared
    /// and must not be repeated in a type's own list, or the name-keyed dictionary that Validate
    /// builds would get a duplicate key and throw.
    /// </summary>
    private static readonly MobileInitialPropertyDescriptor[] Common =
    [
        Boolean("Enabled", "Enabled", true, "Behaviour"),
        Boolean("Visible", "Visible", true, "Behaviour"),
        Text("AccessibleName", "Accessible name", "Accessibility"),
        Text("AccessibleHint", "Accessible hint", "Accessibility"),
    ];

    /// <summary>
    /// Per-type lists, in the order ForType appends them after Common. Types with no entry here,
    /// other than Timer, get an empty list, so any initial property stored on them is reported as
    /// unsupported by Validate. The Button symbol choices are read from SystemSymbolRegistry.All
    /// once, when this class is first initialised.
    /// </summary>
    private static readonly IReadOnlyDictionary<MobileLayoutControlType,
        MobileInitialPropertyDescriptor[]> Specific =
        new Dictionary<MobileLayoutControlType, MobileInitialPropertyDescriptor[]>
        {
            [MobileLayoutControlType.Button] =
            [
                Text("Text", "Text"),
                new MobileInitialPropertyDescriptor(
                    "Symbol", "symbol", "System symbol", "Content",
                    MobileInitialPropertyKind.Symbol, "None",
                    Choices: SystemSymbolRegistry.All.Select(
                        symbol => symbol.Name).ToArray(),
                    EnumType: "SystemSymbol"),
                Enum("SymbolPosition", "Symbol position", "SymbolPosition", "Leading",
                    "Leading", "Trailing", "Above", "Below"),
                Colour("TextColour", "Text colour"),
                Boolean("Borderless", "Borderless", false, "Appearance"),
            ],
            [MobileLayoutControlType.Label] =
            [
                Text("Text", "Text"),
                Enum("TextStyle", "Text style", "TextStyle", "Body",
                    "Body", "Headline", "Caption"),
                Enum("TextAlignment", "Text alignment", "TextAlignment", "Left",
                    "Left", "Centre", "Right"),
                Colour("TextColour", "Text colour"),
                Boolean("Multiline", "Multiline", true, "Content"),
            ],
            [MobileLayoutControlType.TextField] =
            [
                new MobileInitialPropertyDescriptor(
                    "MaximumCharactersAllowed", "maximumCharactersAllowed",
                    "Maximum characters", "Behaviour",
                    MobileInitialPropertyKind.Integer, "0"),
                Text("Text", "Text"),
                Text("PlaceholderText", "Placeholder text"),
                Boolean("Password", "Password", false),
                Boolean("ReadOnly", "Read only", false),
                Colour("TextColour", "Text colour"),
                Enum("TextAlignment", "Text alignment", "TextAlignment", "Left",
                    "Left", "Centre", "Right"),
                Enum("KeyboardType", "Keyboard type", "KeyboardType", "Default",
                    "Default", "ASCII", "NumberPad", "DecimalPad", "PhonePad",
                    "EmailAddress", "URL", "NumbersAndPunctuation"),
                Enum("ReturnKey", "Return key", "ReturnKeyType", "Default",
                    "Default", "Done", "Go", "Next", "Search", "Send"),
                Boolean("ClearOnReturn", "Clear on return", false),
            ],
            [MobileLayoutControlType.TextArea] =
            [
                new MobileInitialPropertyDescriptor(
                    "MaximumCharactersAllowed", "maximumCharactersAllowed",
                    "Maximum characters", "Behaviour",
                    MobileInitialPropertyKind.Integer, "0"),
                Text("Text", "Text"),
                Text("PlaceholderText", "Placeholder text"),
                Boolean("ReadOnly", "Read only", false),
                new MobileInitialPropertyDescriptor(
                    "PreferredHeight", "preferredHeight", "Preferred height", "Layout",
                    MobileInitialPropertyKind.Double, "110"),
                Colour("TextColour", "Text colour"),
                Enum("TextAlignment", "Text alignment", "TextAlignment", "Left",
                    "Left", "Centre", "Right"),
            ],
            [MobileLayoutControlType.MarkdownViewer] =
            [
                Text("MarkdownText", "Markdown text"),
                new MobileInitialPropertyDescriptor(
                    "PreferredHeight", "preferredHeight", "Preferred height", "Layout",
                    MobileInitialPropertyKind.Double, "200"),
                Boolean("FillRemainingHeight", "Fill remaining height", false, "Layout"),
                Boolean("OpenLinksInBrowser", "Open links in browser", true, "Behaviour"),
                Boolean("PreserveScrollPosition", "Preserve scroll position", true, "Behaviour"),
            ],
            [MobileLayoutControlType.SearchField] =
            [
                new MobileInitialPropertyDescriptor(
                    "MaximumCharactersAllowed", "maximumCharactersAllowed",
                    "Maximum characters", "Behaviour",
                    MobileInitialPropertyKind.Integer, "0"),
                Text("Text", "Text"),
                new MobileInitialPropertyDescriptor(
                    "PlaceholderText", "placeholderText", "Placeholder text", "Content",
                    MobileInitialPropertyKind.String, "Search"),
                Boolean("ReadOnly", "Read only", false),
                Boolean("HasClearButton", "Has clear button", true),
                Colour("TextColour", "Text colour"),
                Enum("TextAlignment", "Text alignment", "TextAlignment", "Left",
                    "Left", "Centre", "Right"),
            ],
            [MobileLayoutControlType.ToggleSwitch] =
            [
                Text("Text", "Text"),
                Boolean("Checked", "Checked", false, "Content"),
            ],
            [MobileLayoutControlType.Slider] =
            [
                Number("Minimum", "0"),
                Number("Maximum", "100"),
                Number("Value", "0"),
            ],
            [MobileLayoutControlType.ProgressBar] =
            [
                Number("Minimum", "0"),
                Number("Maximum", "100"),
                Number("Value", "0"),
                Boolean("Indeterminate", "Indeterminate", false),
            ],
            [MobileLayoutControlType.TimePicker] =
            [
                new MobileInitialPropertyDescriptor(
                    "Hour", "hour", "Hour", "Content", MobileInitialPropertyKind.Integer, "0"),
                new MobileInitialPropertyDescriptor(
                    "Minute", "minute", "Minute", "Content",
                    MobileInitialPropertyKind.Integer, "0"),
                Boolean("Use24HourClock", "Use 24-hour clock", true),
                new MobileInitialPropertyDescriptor(
                    "MinuteIncrement", "minuteIncrement", "Minute increment", "Content",
                    MobileInitialPropertyKind.Integer, "1"),
            ],
            [MobileLayoutControlType.DatePicker] =
            [
                new MobileInitialPropertyDescriptor(
                    "SelectedDate", "selectedDate", "Selected date", "Content",
                    MobileInitialPropertyKind.Date),
            ],
            [MobileLayoutControlType.ColourPicker] =
            [
                Colour("SelectedColour", "Selected colour"),
                Boolean("ShowAlpha", "Show alpha", true),
                Enum("SelectedView", "Selected view", "ColourPickerView", "Spectrum",
                    "Spectrum", "Palette", "Components"),
                Enum("Palette", "Palette", "ColourPickerPalette", "Standard",
                    "Standard", "Fluent", "Material", "MaterialHalf",
                    "Flat", "FlatHalf", "Sixteen"),
            ],
            [MobileLayoutControlType.PopupMenu] =
            [
                new MobileInitialPropertyDescriptor(
                    "Rows", "rows", "Rows", "Content", MobileInitialPropertyKind.Rows),
                new MobileInitialPropertyDescriptor(
                    "SelectedRowIndex", "selectedIndex", "Selected row index", "Content",
                    MobileInitialPropertyKind.Integer),
            ],
            [MobileLayoutControlType.ListBox] =
            [
                new MobileInitialPropertyDescriptor(
                    "Rows", "rows", "Rows", "Content", MobileInitialPropertyKind.Rows),
                new MobileInitialPropertyDescriptor(
                    "SelectedRowIndex", "selectedIndex", "Selected row index", "Content",
                    MobileInitialPropertyKind.Integer),
            ],
            [MobileLayoutControlType.ImageViewer] =
            [
                new MobileInitialPropertyDescriptor(
                    "Image", "imageAsset", "Image asset", "Content",
                    MobileInitialPropertyKind.ImageAsset),
                Enum("Stretch", "Stretch", "ImageStretch", "Uniform",
                    "None", "Fill", "Uniform", "UniformToFill"),
                Enum("ImageAlignment", "Image alignment", "ImageAlignment", "Centre",
                    "Centre", "TopLeft", "Top", "TopRight", "Left",
                    "Right", "BottomLeft", "Bottom", "BottomRight"),
                Text("AlternativeText", "Alternative text", "Accessibility"),
            ],
            [MobileLayoutControlType.Canvas] =
            [
                CanvasHeight,
                new MobileInitialPropertyDescriptor(
                    "Backdrop", "backdropAsset", "Backdrop asset", "Content",
                    MobileInitialPropertyKind.ImageAsset),
                Enum("BackdropStretch", "Backdrop stretch", "ImageStretch", "Uniform",
                    "None", "Fill", "Uniform", "UniformToFill"),
                Boolean("AllowFocus", "Allow focus", false),
                Boolean("AllowFocusRing", "Allow focus ring", true),
            ],
            [MobileLayoutControlType.Expander] =
            [
                Text("Text", "Text"),
                Boolean("Expanded", "Expanded", false),
            ],
            [MobileLayoutControlType.TreeView] =
            [
                new MobileInitialPropertyDescriptor(
                    "Nodes", "nodes", "Nodes", "Content", MobileInitialPropertyKind.Tree),
            ],
        };

    /// <summary>
    /// Builds a String descriptor whose key is the name with its first character lower-cased, so
    /// "PlaceholderText" gives "placeholderText"; the name must be non-empty, because name[0] is
    /// read.
    /// </summary>
    private static MobileInitialPropertyDescriptor Text(
        string name, string label, string section = "Content") => new(
            name,
            char.ToLowerInvariant(name[0]) + name[1..],
            label, section, MobileInitialPropertyKind.String);

    /// <summary>
    /// Colour descriptors always go in the "Appearance" section and use the same key derivation, so
    /// "TextColour" becomes "textColour".
    /// </summary>
    private static MobileInitialPropertyDescriptor Colour(string name, string label) => new(
        name,
        char.ToLowerInvariant(name[0]) + name[1..],
        label, "Appearance", MobileInitialPropertyKind.Colour);

    /// <summary>
    /// The default comes from bool.ToString(), so it is "True" or "False", matching the
    /// capitalisation of the two listed choices.
    /// </summary>
    private static MobileInitialPropertyDescriptor Boolean(
        string name, string label, bool initial, string section = "Behaviour") => new(
            name,
            char.ToLowerInvariant(name[0]) + name[1..],
            label, section, MobileInitialPropertyKind.Boolean,
            initial.ToString(), ["False", "True"]);

    /// <summary>
    /// The initial value is passed separately from the choices; in the table each initial also
    /// appears among its choices, such as "Uniform" among None, Fill, Uniform and UniformToFill.
    /// The type argument is the enum type name carried on the descriptor.
    /// </summary>
    private static MobileInitialPropertyDescriptor Enum(
        string name,
        string label,
        string type,
        string initial,
        params string[] choices) => new(
            name,
            char.ToLowerInvariant(name[0]) + name[1..],
            label, "Content", MobileInitialPropertyKind.Enum, initial, choices, type);

    /// <summary>
    /// Used for the Minimum, Maximum and Value of sliders and progress bars: the name doubles as
    /// the visible label and the kind is Double, which Validate relies on when it reads Minimum and
    /// Maximum with double.Parse.
    /// </summary>
    private static MobileInitialPropertyDescriptor Number(string name, string initial) =>
        new(
            name,
            char.ToLowerInvariant(name[0]) + name[1..],
            name,
            "Content",
            MobileInitialPropertyKind.Double,
            initial);

    /// <summary>
    /// An expression-bodied property, so each read creates a new descriptor; it is read while
    /// Specific is built.
    /// </summary>
    private static MobileInitialPropertyDescriptor CanvasHeight => new(
        "PreferredHeight", "preferredHeight", "Preferred height", "Layout",
        MobileInitialPropertyKind.Double, "200");
    /// <summary>
    /// Timer is checked first because it has no entry in Specific and does not take Common. For a
    /// type in Specific, Concat plus ToArray builds a new array on every call, and ValueFor by name
    /// calls this each time. A Slider, for example, gets Enabled, Visible, AccessibleName,
    /// AccessibleHint, Minimum, Maximum and Value.
    /// </summary>
    public static IReadOnlyList<MobileInitialPropertyDescriptor>
        ForType(MobileLayoutControlType type) =>
        type == MobileLayoutControlType.Timer
            ? TimerProperties
            : Specific.TryGetValue(type, out var typeSpecific)
                ? Common.Concat(typeSpecific).ToArray()
                : [];

    /// <summary>
    /// Parses an Telsaren colour literal to its 32-bit value. Accepts #RRGGBB,
    /// #RRGGBBAA, and the equivalent 0x forms.
    /// </summary>
    public static bool TryParseColour(string text, out long argb)
    {
        // Setting argb to 0 up front means every false return leaves it at 0.
        argb = 0;
        if (string.IsNullOrWhiteSpace(text))
            return false;
        var body = text.Trim();
        // Strips a "#" prefix or a case-insensitive "0x" prefix; with neither, hex stays null and
        // the text is tried as a decimal integer further down. Surrounding whitespace has already
        // been trimmed.
        var hex = body.StartsWith('#')
            ? body[1..]
            : body.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? body[2..] : null;
        if (hex is not null)
        {
            // Only 6 or 8 hex digits are accepted, so short forms such as "#FFF" are rejected.
            if ((hex.Length != 6 && hex.Length != 8)
                || !uint.TryParse(hex, NumberStyles.HexNumber,
                    CultureInfo.InvariantCulture, out var hexValue))
                return false;
            // Six digits are RRGGBB and get a fully opaque alpha: "#336699" gives 0xFF336699.
            if (hex.Length == 6)
            {
                argb = unchecked(0xFF000000 | hexValue);
                return true;
            }
            // Eight digits are read as RRGGBBAA and moved into AARRGGBB order: "#33669980" gives
            // red 0x33, green 0x66, blue 0x99 and alpha 0x80, so argb is 0x80336699.
            var red = (byte)(hexValue >> 24);
            var green = (byte)(hexValue >> 16);
            var blue = (byte)(hexValue >> 8);
            var alpha = (byte)hexValue;
            // The combined value is a uint, so argb from either hex branch is never negative.
            argb = unchecked(
                ((uint)alpha << 24) | ((uint)red << 16)
                | ((uint)green << 8) | blue);
            return true;
        }
        // Any other text must be a whole decimal number, sign allowed, between int.MinValue and
        // uint.MaxValue. It is then cast to int, so 4294967295 is stored as -1, while "#FFFFFF"
        // yields 4294967295; ColourHex uses only the low 32 bits, so both render as "#FFFFFF".
        if (long.TryParse(body, NumberStyles.Integer,
                CultureInfo.InvariantCulture, out var integer)
            && integer is >= int.MinValue and <= uint.MaxValue)
        {
            argb = (int)integer;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Inverse of TryParseColour's hex forms: the low 32 bits are read as AARRGGBB, and the alpha
    /// byte is left out of the output when it is 0xFF. For example 0x80336699 gives "#33669980",
    /// and -1, with all bits set, gives "#FFFFFF", with uppercase digits.
    /// </summary>
    public static string ColourHex(long argb)
    {
        var value = unchecked((uint)argb);
        var alpha = (byte)(value >> 24);
        var red = (byte)(value >> 16);
        var green = (byte)(value >> 8);
        var blue = (byte)value;
        return alpha == 0xFF
            ? $"#{red:X2}{green:X2}{blue:X2}"
            : $"#{red:X2}{green:X2}{blue:X2}{alpha:X2}";
    }

    /// <summary>
    /// The control's stored text wins; when the control has no entry under the descriptor's Name,
    /// the descriptor's DefaultValue is returned instead. Stored text is returned as it stands,
    /// without canonicalising.
    /// </summary>
    public static string ValueFor(
        MobileLayoutControl control,
        MobileInitialPropertyDescriptor property) =>
        control.InitialProperties.GetValueOrDefault(
            property.Name, property.DefaultValue);

    /// <summary>
    /// Looks the descriptor up by exact name in the control type's list; Single throws when that
    /// name is not in the list, so callers must ask only for names the control's type defines.
    /// </summary>
    public static string ValueFor(MobileLayoutControl control, string name) =>
        ValueFor(control, ForType(control.Type).Single(property => property.Name == name));

    /// <summary>
    /// Returns null for any non-TimePicker and for a TimePicker with neither Hour nor Minute
    /// stored. If only one is stored, the other falls back to its default of "0", so a stored Hour
    /// of "7" alone gives 07:00. Seconds are always 0, and int.Parse runs with no range check here,
    /// so a non-integer stored value throws.
    /// </summary>
    public static TimeSpan? TimePickerInitialTime(MobileLayoutControl control) =>
        control.Type != MobileLayoutControlType.TimePicker
        || (!control.InitialProperties.ContainsKey("Hour")
            && !control.InitialProperties.ContainsKey("Minute"))
            ? null
            : new TimeSpan(int.Parse(ValueFor(control, "Hour"),
                    CultureInfo.InvariantCulture),
                int.Parse(ValueFor(control, "Minute"),
                    CultureInfo.InvariantCulture),
                0);

    /// <summary>
    /// Editor-side validation of the control's curated values.
    /// </summary>
    public static IReadOnlyList<MobileLayoutValidationError> Validate(
        MobileLayoutControl control)
    {
        var errors = new List<MobileLayoutValidationError>();
        // Descriptors of the control's type keyed by ordinal, case-sensitive name, used to tell
        // supported stored keys from unsupported ones.
        var supported = ForType(control.Type)
            .ToDictionary(property => property.Name, StringComparer.Ordinal);
        // Every error carries the same code and the control's Id; only the message differs.
        void Fail(string message) => errors.Add(new(
            "mob.layout.invalid-document", message, control.Id));
        foreach (var (name, value) in control.InitialProperties)
        {
            // Second and UseSeconds are not in the TimePicker list, but are skipped here rather
            // than reported as unsupported.
            if (control.Type == MobileLayoutControlType.TimePicker
                && name is "Second" or "UseSeconds")
                continue;
            if (!supported.TryGetValue(name, out var property))
            {
                Fail($"Control '{control.Name}' has unsupported initial property '{name}'.");
                continue;
            }
            // Canonicalise is called only to see whether it throws FormatException; its result is
            // discarded. Any other exception type is not caught and leaves Validate.
            try { property.Canonicalise(value); }
            catch (FormatException error)
            { Fail($"Control '{control.Name}': {error.Message}"); }
        }
        // Each cross-field check below runs only while errors is still empty, so a value that has
        // already failed is not passed to the throwing Parse methods. Equal minimum and maximum
        // pass; the defaults give a range of 0 to 100.
        if ((control.Type == MobileLayoutControlType.Slider
                || control.Type == MobileLayoutControlType.ProgressBar)
            && errors.Count == 0
            && double.Parse(ValueFor(control, "Minimum"), CultureInfo.InvariantCulture)
                > double.Parse(ValueFor(control, "Maximum"), CultureInfo.InvariantCulture))
            Fail($"Control '{control.Name}' minimum exceeds its maximum.");
        // The defaults of hour 0, minute 0 and increment 1 pass; unlike the other blocks, all
        // three conditions here are tested and each can add its own error.
        if (control.Type == MobileLayoutControlType.TimePicker && errors.Count == 0)
        {
            var hour = int.Parse(ValueFor(control, "Hour"), CultureInfo.InvariantCulture);
            var minute = int.Parse(ValueFor(control, "Minute"), CultureInfo.InvariantCulture);
            var increment = int.Parse(
                ValueFor(control, "MinuteIncrement"), CultureInfo.InvariantCulture);
            if (hour is < 0 or > 23)
                Fail($"Control '{control.Name}' hour must be between 0 and 23.");
            if (minute is < 0 or > 59)
                Fail($"Control '{control.Name}' minute must be between 0 and 59.");
            // Only 1, 5, 10, 15 and 30 are allowed, so 20 fails even though it divides 60.
            if (increment is not 1 and not 5 and not 10 and not 15 and not 30)
                Fail($"Control '{control.Name}' minute increment must be 1, 5, 10, 15 or 30.");
        }
        // Interval appears only in the Timer list; its default of 1000 passes, while 0 or any
        // negative value fails.
        if (control.IsNonVisual && errors.Count == 0
            && int.Parse(ValueFor(control, "Interval"),
                CultureInfo.InvariantCulture) < 1)
            Fail($"Timer '{control.Name}' interval must be at least 1 millisecond.");
        if ((control.Type == MobileLayoutControlType.ListBox
                || control.Type == MobileLayoutControlType.PopupMenu)
            && errors.Count == 0)
        {
            // An empty selected index means no row is selected, and the row-count check is
            // skipped.
            var selected = ValueFor(control, "SelectedRowIndex");
            if (selected.Length > 0)
            {
                var index = int.Parse(selected, CultureInfo.InvariantCulture);
                // Rows are stored as one newline-separated string. An empty string counts as zero
                // rows; otherwise the count is the number of pieces, so "A\nB\nC" gives 3, and a
                // trailing newline adds one more, empty, row.
                var rowCount = ValueFor(control, "Rows").Length == 0
                    ? 0 : ValueFor(control, "Rows").Split('\n').Length;
                // With 3 rows, index 2 passes and index 3 fails; with no rows, any index of 0 or
                // more fails.
                if (index >= rowCount)
                    Fail($"Control '{control.Name}' selected row index must be below its row count.");
            }
        }
        // TryParse is used here, so a height that does not parse is not reported by this check.
        // The range 44 to 1024 is inclusive, and the defaults of 110 and 200 fall inside it.
        if ((control.Type == MobileLayoutControlType.TextArea
                || control.Type == MobileLayoutControlType.Canvas
                || control.Type == MobileLayoutControlType.MarkdownViewer)
            && errors.Count == 0
            && double.TryParse(ValueFor(control, "PreferredHeight"),
                System.Globalization.NumberStyles.Float,
                CultureInfo.InvariantCulture, out var height)
            && (height < 44 || height > 1024))
            Fail($"Control '{control.Name}' preferred height must be " +
                "between 44 and 1024 points.");
        // An empty list means every check passed.
        return errors;
    }
}
