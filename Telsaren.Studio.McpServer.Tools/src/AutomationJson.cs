using System.Text.Json;
using System.Text.Json.Serialization;

namespace Telsaren.Studio.Automation;

/// <summary>
/// The JSON form shared by tool responses and gateway parameters: camel-case names and enum values,
/// null members left out.
/// </summary>
internal static class AutomationJson
{
    public static JsonSerializerOptions Options { get; } = new(JsonSerializerDefaults.Web)
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase) }
    };
}
