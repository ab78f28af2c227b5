/*
 * Names the five endpoints the app routes requests to.
 */
namespace ScanApp.Enum;

public enum AppRoute {
    Barcodes,
    SerialNumber,
    Clear,
    Version,
    Log,
}
