/*
 * Scanner version number together with a system string, both optional.
 */
namespace ScanApp.Model.Scanner;

public class VersionNumberModel
{
    public string? VersionNumber { get; set; }
    public string? System { get; set; }
}
