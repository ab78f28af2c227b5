using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using ScanApp.Model.Scanner;

namespace ScanApp.Service.Scanner
{
    /// <summary>
    /// Source-generated serialization metadata for VersionNumberModel, for use in trimmed code.
    /// </summary>
    [JsonSerializable(typeof(VersionNumberModel))]
    public partial class VersionNumberModelContext : JsonSerializerContext
    {
    }
}
