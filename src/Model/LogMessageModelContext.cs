using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace ScanApp.Model
{

    [JsonSerializable(typeof(LogMessageModel))]
    public partial class LogMessageModelContext : JsonSerializerContext
    {
    }
}
