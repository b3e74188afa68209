using global::System.Text.Json.Serialization;

namespace Telsaren.Mobile.Layout
{
    internal partial class MobileManifestJsonContext : JsonSerializerContext
    {
    }
}
