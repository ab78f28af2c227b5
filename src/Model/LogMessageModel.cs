/*
 * Builds log entries for app events and serializes them to JSON, with each entry stamped with its
 * creation time and the assembly version. The parameterless constructor fills in the time and the
 * version. The static factories then set the event name, message and success flag, and their
 * object-initializer values override whatever the constructor set.
 */
using System;

namespace ScanApp.Model;

public class LogMessageModel
{
    public LogMessageModel() {
        DateCreated = DateTime.Now;
        AppVersion = GetVersion();
    }

    public DateTime? DateCreated { get; set; }
    public string? EventName { get; set; } = null;
    public string? Message { get; set; } = null;
    public bool? Success { get; set; } = null;
    public string? AppVersion { get; set; }

    /// <summary>
    /// Falls back to the placeholder "Unbekannt" when the assembly carries no version.
    /// </summary>
    private static string GetVersion()
        => System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "Unbekannt";

    public static LogMessageModel LogStartup(bool Success) {
        var version = GetVersion();
        var message = $"Die App wurde gestartet. Version: {version}";

        return new LogMessageModel {
            DateCreated = DateTime.Now,
            EventName = "App Start",
            Message = message,
            Success = Success,
            AppVersion = version
        };
    }

    /// <summary>
    /// Sets no AppVersion, so the entry keeps the version the constructor filled in.
    /// </summary>
    public static LogMessageModel LogReadSerialnumber(bool Success) {
        return new LogMessageModel {
            DateCreated = DateTime.Now,
            EventName = "Seriennummer",
            Message = "Die Seriennummer des Scanners wurde ausgelesen",
            Success = Success,
        };
    }

    /// <summary>
    /// Takes the timestamp and version from the constructor, and Message holds the full exception
    /// text including the stack trace.
    /// </summary>
    public static LogMessageModel FromException(Exception exception)
        => new LogMessageModel
        {
            EventName = exception.GetType().FullName,
            Message = exception.ToString(),
            Success = false,
        };

    /// <summary>
    /// Returns the JSON form using the source-generated LogMessageModelContext metadata.
    /// </summary>
    public override string ToString()
        => System.Text.Json.JsonSerializer.Serialize(this, LogMessageModelContext.Default.LogMessageModel);
}
