using System.Text.Json.Serialization;

namespace Telsaren.StdLib.Mobile
{
    [JsonSourceGenerationOptions(WriteIndented = false)]
    [JsonSerializable(typeof(MobileCheckpointRecordDto))]
    internal sealed partial class CheckpointJsonContext : JsonSerializerContext
    {
    }
}
