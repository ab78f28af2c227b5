/*
 * Holds the user-facing startup and install messages in German, French and English, keyed first by
 * language code and then by Translation value. Get picks one language's table and falls back to
 * English, so callers can index the result by Translation directly.
 */
using System.Collections.Generic;
using ScanApp.Enum;

namespace ScanApp.Model;

public static class TranslationsModel
{
    /// <summary>
    /// Each language defines all six Translation keys, so indexing a returned table by any
    /// Translation succeeds. A language added without every key would throw KeyNotFoundException on
    /// lookup.
    /// </summary>
    public static readonly Dictionary<string, Dictionary<Translation, string>> Data = new()
    {
        ["de"] = new()
        {
            [Translation.AppStarted] = "ScanApp gestartet",
            [Translation.ScannerIsReady] = "Der Scanner ist jetzt einsatzbereit",
            [Translation.AppStartFailed] = "ScanApp konnte nicht gestartet werden",
            [Translation.ErrorOccuredDuringStartup] = "Beim Start ist ein unerwarteter Fehler aufgetreten",
            [Translation.AppInstallFailed] = "ScanApp wurde nicht installiert",
            [Translation.ErrorOccuredDuringInstall] = "Bei der Installation ist ein unbekannter Fehler aufgetreten"
        },
        ["fr"] = new()
        {
            [Translation.AppStarted] = "ScanApp a démarré",
            [Translation.ScannerIsReady] = "Le scanner est maintenant prêt à l\'emploi",
            [Translation.AppStartFailed] = "ScanApp n\'a pas pu démarrer",
            [Translation.ErrorOccuredDuringStartup] = "Une erreur inattendue s\'est produite au démarrage",
            [Translation.AppInstallFailed] = "ScanApp n\'a pas été installé",
            [Translation.ErrorOccuredDuringInstall] = "Une erreur inconnue est survenue lors de l\'installation"
        },
        ["en"] = new()
        {
            [Translation.AppStarted] = "ScanApp started",
            [Translation.ScannerIsReady] = "The Scanner is now ready to use",
            [Translation.AppStartFailed] = "ScanApp could not start",
            [Translation.ErrorOccuredDuringStartup] = "An unexpected error occurred during startup",
            [Translation.AppInstallFailed] = "ScanApp installation failed",
            [Translation.ErrorOccuredDuringInstall] = "An unexpected error occurred during installation"
        },
    };

    /// <summary>
    /// Lookup is exact and case-sensitive under the default comparer: Get("fr") returns French,
    /// while "FR", "de-DE" or "it" all fall back to English, and a null argument throws
    /// ArgumentNullException. The returned table is the shared instance, not a copy.
    /// </summary>
    public static Dictionary<Translation, string> Get(string language)
        => Data.TryGetValue(language, out Dictionary<Translation, string>? value) ? value : Data["en"];
}
