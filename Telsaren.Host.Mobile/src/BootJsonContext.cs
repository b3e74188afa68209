using System.Text.Json;
using System.Text.Json.Serialization;
using Telsaren.StdLib.Mobile;

namespace Telsaren.Host.Mobile;

[JsonSerializable(typeof(MobileBootResult))]
internal partial class BootJsonContext : JsonSerializerContext
{
}
