using System.Text.Json.Serialization;

namespace Telsaren.Mobile.Layout;

[JsonSourceGenerationOptions(
    UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow,
    MaxDepth = 32)]
[JsonSerializable(typeof(MobileCompilationManifest))]
internal partial class MobileManifestJsonContext : JsonSerializerContext;
