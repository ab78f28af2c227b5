/*
 * Scanner result pairing a barcode string with an optional amount.
 */
namespace ScanApp.Model.Scanner;

public class BarcodeModel
{
    public int? Amount { get; set; }
    public string? Barcode { get; set; }
}
