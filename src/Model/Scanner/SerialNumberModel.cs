/*
 * Holds the scanner's serial number, which is null until it is set.
 */
namespace ScanApp.Model.Scanner;

public class SerialNumberModel
{
    public string? SerialNumber { get; set; }
}
