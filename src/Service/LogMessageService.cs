using System.IO;
using ScanApp.Model;

namespace ScanApp.Service;

/// <summary>
/// Appends each LogMessageModel as one JSON line to ScanApp/log.txt in the user's local
/// application data folder.
/// </summary>
public class LogMessageService
{
    public static readonly LogMessageService Logger = new();

    private readonly string _path = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ScanApp", "log.txt");

    // Main and the webserver's requests may write at the same time.
    private readonly object _lock = new();

    public void WriteLog(LogMessageModel model)
    {
        lock (_lock)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
            File.AppendAllText(_path, model + Environment.NewLine);
        }
    }

    /// <summary>
    /// The whole log, empty when nothing was logged yet.
    /// </summary>
    public string ReadLog()
    {
        lock (_lock)
            return File.Exists(_path) ? File.ReadAllText(_path) : string.Empty;
    }
}
