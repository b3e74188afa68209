using System.Text.Json.Serialization;

namespace Telsaren.Mobile.Layout;

[JsonSourceGenerationOptions(MaxDepth = 32, UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow)]
[JsonSerializable(typeof(MobileCompilationManifest))]
internal partial class MobileManifestJsonContext : JsonSerializerContext
{
}
