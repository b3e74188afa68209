// Stand-in for the Telsaren bytecode format. The stand-in's image app.objoc is UTF-8 JSON that
// declares the app's metadata, classes with their fields (initial property values and method calls),
// and modules of page factories; it holds no statements. See the README for the format.
using System.Globalization;
using System.Text.Json;
using Telsaren.Compiler;

namespace Telsaren.VM.Serialisation;

/// <summary>An initial value: a constant, or one made when the field is created (a shared method's result).</summary>
internal delegate Value ImageValue(VM vm);
/// <summary>A method called on a new field (or on what such a call returned), with its own nested calls.</summary>
internal sealed record ImageCall(string Method, IReadOnlyList<ImageValue> Args, IReadOnlyList<ImageCall> Calls);
internal sealed record ImageField(string Name, string Class, IReadOnlyList<(string Name, ImageValue Value)> Properties, IReadOnlyList<ImageCall> Calls);
internal sealed record ImageClass(string Name, string Base, IReadOnlyList<ImageField> Fields);
internal sealed record ImageMethod(string Name, string Constructs);
internal sealed record ImageModule(string Name, IReadOnlyList<ImageMethod> Methods);
internal sealed record ImageDefinition(IReadOnlyList<ImageClass> Classes, IReadOnlyList<ImageModule> Modules);

public static class BytecodeSerializer
{
    /// <summary>
    /// Reads an image from the reader's current position to its end. The program is the image's
    /// top-level definitions. An unreadable image throws a <see cref="RuntimeError"/> saying why.
    /// </summary>
    public static (TelsarenFunction Program, string AppName, int Major, int Minor, int Patch, string BundleIdentifier, string[] Locales)
        Deserialize(BinaryReader reader)
    {
        using var buffer = new MemoryStream();
        reader.BaseStream.CopyTo(buffer);
        JsonDocument document;
        try { document = JsonDocument.Parse(buffer.ToArray()); }
        catch (JsonException error) { throw Refuse("it is not JSON (" + error.Message + ")"); }
        using (document)
        {
            var root = document.RootElement;
            if (root.ValueKind != JsonValueKind.Object) throw Refuse("its top level is not an object");
            var version = Text(root, "version").Split('.');
            if (version.Length != 3 || !version.All(part => int.TryParse(part, out var n) && n >= 0))
                throw Refuse("its version is not major.minor.patch");
            var classes = Items(root, "classes").Select(item => new ImageClass(
                Text(item, "name"),
                item.TryGetProperty("base", out _) ? Text(item, "base") : "",
                Items(item, "fields").Select(Field).ToArray())).ToArray();
            var modules = Items(root, "modules").Select(item => new ImageModule(
                Text(item, "name"),
                Members(item, "methods").Select(method => new ImageMethod(method.Name, Text(method.Value, null))).ToArray())).ToArray();
            var program = new TelsarenFunction("<image>", 0) { Definitions = new ImageDefinition(classes, modules) };
            return (program, Text(root, "name"), int.Parse(version[0]), int.Parse(version[1]), int.Parse(version[2]),
                Text(root, "bundleIdentifier"), Items(root, "locales").Select(locale => Text(locale, null)).ToArray());
        }
    }

    private static ImageField Field(JsonElement item) => new(
        Text(item, "name"),
        Text(item, "class"),
        Members(item, "properties").Select(property => (property.Name, Initial(property.Value, property.Name))).ToArray(),
        Calls(item));

    private static ImageCall[] Calls(JsonElement item) => Items(item, "calls").Select(call => new ImageCall(
        Text(call, "method"), Items(call, "args").Select(arg => Initial(arg, Text(call, "method"))).ToArray(), Calls(call))).ToArray();

    /// <summary>A scalar, or an object: <c>{"date": "yyyy-mm-dd"}</c>, <c>{"time": "hh:mm:ss"}</c> or
    /// <c>{"shared": "Class", "method": "Name", "args": [...]}</c>.</summary>
    private static ImageValue Initial(JsonElement value, string name)
    {
        if (value.ValueKind != JsonValueKind.Object) { var scalar = Scalar(value, name); return _ => scalar; }
        if (value.TryGetProperty("date", out _) && DateTime.TryParseExact(Text(value, "date"), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
        { var constant = Value.DateValue(date.Day, date.Month, date.Year); return _ => constant; }
        if (value.TryGetProperty("time", out _) && TimeSpan.TryParseExact(Text(value, "time"), @"hh\:mm\:ss", CultureInfo.InvariantCulture, out var time))
        { var constant = Value.TimeValue(time.Hours, time.Minutes, time.Seconds); return _ => constant; }
        if (!value.TryGetProperty("shared", out _)) throw Refuse($"the initial value of '{name}' is not a date, a time or a shared call");
        var (type, method) = (Text(value, "shared"), Text(value, "method"));
        var args = Items(value, "args").Select(arg => Initial(arg, name)).ToArray();
        return vm => vm.InvokeShared(type, method, args.Select(arg => arg(vm)).ToArray());
    }

    private static Value Scalar(JsonElement value, string name) => value.ValueKind switch
    {
        JsonValueKind.String => Value.Str(value.GetString()!),
        JsonValueKind.True => Value.Bool(true),
        JsonValueKind.False => Value.Bool(false),
        JsonValueKind.Null => Value.NothingValue,
        JsonValueKind.Number when value.TryGetInt64(out var whole) => Value.Int(whole),
        JsonValueKind.Number => Value.Dbl(value.GetDouble()),
        _ => throw Refuse($"the initial value of '{name}' is not a string, number, Boolean or null"),
    };

    /// <summary>A required string: a named member of an object, or the element itself.</summary>
    private static string Text(JsonElement element, string? name)
    {
        var value = element;
        if (name != null && (element.ValueKind != JsonValueKind.Object || !element.TryGetProperty(name, out value)))
            throw Refuse($"'{name}' is missing");
        return value.ValueKind == JsonValueKind.String && value.GetString() is { Length: > 0 } text
            ? text
            : throw Refuse(name == null ? "a list holds something other than a name" : $"'{name}' is not a non-empty string");
    }

    /// <summary>An optional array member.</summary>
    private static IEnumerable<JsonElement> Items(JsonElement element, string name) =>
        !element.TryGetProperty(name, out var items) ? []
        : items.ValueKind == JsonValueKind.Array ? items.EnumerateArray().ToArray()
        : throw Refuse($"'{name}' is not a list");

    /// <summary>An optional object member.</summary>
    private static IEnumerable<JsonProperty> Members(JsonElement element, string name) =>
        !element.TryGetProperty(name, out var members) ? []
        : members.ValueKind == JsonValueKind.Object ? members.EnumerateObject().ToArray()
        : throw Refuse($"'{name}' is not an object");

    private static RuntimeError Refuse(string why) =>
        new("The app image cannot be read: " + why + ".", SourceLocation.None, ErrorCategory.IO);
}
