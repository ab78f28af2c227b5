/*
 * Reads the executing assembly's version into a VersionNumberModel, and GetResponse serializes
 * that model to JSON through the source-generated context.
 */
using ScanApp.Model.Scanner;
using System.Reflection;
using System.Text.Json;

namespace ScanApp.Service.Scanner
{
    public class VersionNumberService
    {
        public static VersionNumberModel GetVersionNumber()
        {
            Version? version = Assembly.GetExecutingAssembly().GetName().Version;

            // A missing assembly version becomes the text "Unknown Version" instead of null.
            string versionNumber = version == null ? "Unknown Version" : version.ToString();

            return new VersionNumberModel
            {
                VersionNumber = versionNumber,
                System = "1"
            };
        }

        public static string GetResponse()
        {
            // Passing the generated type info avoids reflection-based serialization.
            return JsonSerializer.Serialize(GetVersionNumber(), VersionNumberModelContext.Default.VersionNumberModel);
        }
    }
}
