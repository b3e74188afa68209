using System.Text.Json.Serialization;

namespace Telsaren.Mobile.Layout;

[JsonSerializable(typeof(MobileCompilationManifest))]
[JsonSourceGenerationOptions(
    UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow,
    MaxDepth = 32)]
internal partial class MobileManifestJsonContext : JsonSerializerContext;
