/*
 * Integration tests that run a real WebserverService against a temporary scanner folder and check
 * each route's JSON bodies, status codes, headers and log lines. The constructor builds the
 * folder, points CS3000_DRIVE at it and starts the server. Dispose stops the server and deletes
 * the folder, so every test begins on fresh files. The Start tests launch the app's own assembly
 * as a separate process with a chosen LANG. They read that process's console output and, through
 * HTTP, the log.
 */
using System.Diagnostics;
using System.Net;
using ScanApp.Service;

namespace ScanApp.Tests;

/// <summary>
/// Runs the routes on a WebserverService against a scanner folder that stubs/diskutil names through
/// CS3000_DRIVE. One class, so that its tests share port 5050 and the environment one at a time.
/// </summary>
public class RouteTests : IDisposable
{
    /// <summary>
    /// Shared across tests, and every request goes to port 5050, held either by the server under
    /// test or by a launched program.
    /// </summary>
    private static readonly HttpClient Client = new() { BaseAddress = new Uri("http://localhost:5050") };

    private readonly string _drive = Directory.CreateTempSubdirectory("cs3000").FullName;
    private readonly WebserverService _server = new();

    public RouteTests()
    {
        Directory.CreateDirectory(Path.Combine(_drive, "Scanned Barcodes"));
        Directory.CreateDirectory(Path.Combine(_drive, "Parameters"));
        // Mixed lines, some with date and time fields and some with $pcn entries, which the
        // Barcodes test expects to add up to A 8 and B 1.
        File.WriteAllLines(BarcodeFile, ["01/12/2026,10:00:01,A", "01/12/2026,10:00:02,$pcn5", "$pcn2", "B", "x,A"]);
        File.WriteAllLines(Path.Combine(_drive, "Parameters", "SYSINFO.TXT"), ["[System]", "Model=CS3070", "SerialNumber=S19234522"]);
        // The services read this on each request: ScannerRoutes clears it after the server has
        // started and still gets a not-connected answer.
        Environment.SetEnvironmentVariable("CS3000_DRIVE", _drive);
        _server.Run();
    }

    public void Dispose()
    {
        // Frees port 5050 before the next test's constructor calls Run again.
        _server.Stop();
        Directory.Delete(_drive, true);
    }

    private string BarcodeFile => Path.Combine(_drive, "Scanned Barcodes", "BARCODES.TXT");

    private static async Task<string> Body(string path)
    {
        var response = await Client.GetAsync(path);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    private static async Task<string> LastLogLine()
        => (await Body("/log")).Split('\n').Last(l => l != "");

    [Fact]
    public async Task Barcodes_AddsUpRepeatedScansAndQuantities()
    {
        var response = await Client.PostAsync("/barcodes", null);

        Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
        Assert.Equal("application/json", response.Content.Headers.ContentType?.MediaType);
        Assert.Equal("[{\"Amount\":8,\"Barcode\":\"A\"},{\"Amount\":1,\"Barcode\":\"B\"}]",
            await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Clear_EmptiesTheBarcodeFile()
    {
        Assert.Equal("{\"Success\":true}", await Body("/clear"));
        Assert.Equal("", File.ReadAllText(BarcodeFile));
        Assert.Equal("[]", await Body("/barcodes"));
    }

    [Fact]
    public async Task SerialNumber_IsReadAndLogged()
    {
        Assert.Equal("{\"SerialNumber\":\"S19234522\"}", await Body("/serialnumber"));
        Assert.Contains("\"EventName\":\"Seriennummer\"", await LastLogLine());
    }

    [Fact]
    public async Task ServiceFailure_Answers500_LogsIt_AndTheServerGoesOn()
    {
        File.Delete(Path.Combine(_drive, "Parameters", "SYSINFO.TXT"));

        Assert.Equal(HttpStatusCode.InternalServerError, (await Client.GetAsync("/serialnumber")).StatusCode);
        Assert.Contains("\"EventName\":\"System.Exception\"", await LastLogLine());
    }

    [Fact]
    public async Task ScannerRoutes_WithoutScanner_AnswerNotConnected()
    {
        Environment.SetEnvironmentVariable("CS3000_DRIVE", null);

        foreach (var path in new[] { "/barcodes", "/clear", "/serialnumber" })
            Assert.Equal("{\"connected\":false}", await Body(path));
        // Clear without a scanner must leave the file that the constructor wrote untouched.
        Assert.NotEqual("", File.ReadAllText(BarcodeFile));
    }

    [Fact]
    public async Task Version_AnswersAndUnknownPathIs404()
    {
        Assert.Equal("{\"VersionNumber\":\"1.0.0.0\",\"System\":\"1\"}", await Body("/version"));
        // Only exact paths match, so a longer path under /barcodes is unknown.
        Assert.Equal(HttpStatusCode.NotFound, (await Client.GetAsync("/barcodes/x")).StatusCode);
    }

    private static Process StartProgram(string lang)
    {
        var start = new ProcessStartInfo("dotnet", typeof(WebserverService).Assembly.Location)
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        // Off Windows, .NET derives CurrentUICulture from LANG, and that culture picks the
        // language that NotificationService writes.
        start.Environment["LANG"] = lang;
        return Process.Start(start)!;
    }

    [Fact]
    public async Task Start_NotifiesInTheUsersLanguage_LogsAndRunsOnce()
    {
        // Frees port 5050 so the launched program can start its own server, which later answers
        // /log.
        _server.Stop();
        using var program = StartProgram("de_DE.UTF-8");
        try
        {
            Assert.Equal("ScanApp gestartet: Der Scanner ist jetzt einsatzbereit", program.StandardOutput.ReadLine());

            using var second = StartProgram("de_DE.UTF-8");
            // A second instance must exit on its own within ten seconds and print nothing.
            Assert.True(second.WaitForExit(10000));
            Assert.Equal("", second.StandardOutput.ReadToEnd() + second.StandardError.ReadToEnd());

            Assert.Contains("\"EventName\":\"App Start\"", await Body("/log"));
        }
        finally
        {
            program.Kill();
        }
    }

    [Fact]
    public async Task Start_WithThePortTaken_ShowsStartFailedAndLogsIt()
    {
        // _server still holds port 5050, so this program's listener fails to start.
        using var program = StartProgram("es_ES.UTF-8");

        Assert.True(program.WaitForExit(10000));
        Assert.Equal("ScanApp could not start: An unexpected error occurred during startup", program.StandardError.ReadLine());
        // Read through the test's own server, which shares the log file in the user's local
        // application data with the launched program.
        Assert.Contains("HttpListenerException", await LastLogLine());
    }
}
