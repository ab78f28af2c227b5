/*
 * Keys for the user-facing startup and install messages, localized in TranslationsModel.
 */
namespace ScanApp.Enum;

public enum Translation {
    AppStarted,
    ScannerIsReady,
    AppStartFailed,
    ErrorOccuredDuringStartup,
    AppInstallFailed,
    ErrorOccuredDuringInstall
}
