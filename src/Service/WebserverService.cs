/*
 * Serves the scanner services over HTTP. Run adds the prefix, starts the listener and hands the
 * accept loop to a background task. Listen takes requests until Stop ends listening and passes
 * each one to Answer. Answer matches the request's absolute path exactly against
 * AppRouterModel.Routes, whatever the HTTP method, and writes the string from that route's
 * Handlers entry as UTF-8 JSON. An unmatched path gets 404, and an exception is written to the
 * shared log and answered with 500.
 */
using System.Net;
using System.Text;
using ScanApp.Enum;
using ScanApp.Model;
using ScanApp.Service.Scanner;

namespace ScanApp.Service;

/// <summary>
/// Answers the paths of AppRouterModel.Routes on http://localhost:5050/ with the services' JSON.
/// </summary>
public class WebserverService
{
    private static readonly Dictionary<AppRoute, Func<string>> Handlers = new()
    {
        [AppRoute.Barcodes] = BarcodeService.GetBarcodes,
        [AppRoute.SerialNumber] = SerialNumberService.GetSerialNumber,
        [AppRoute.Clear] = BarcodeService.ClearBarcodes,
        [AppRoute.Version] = VersionNumberService.GetResponse,
        [AppRoute.Log] = LogMessageService.Logger.ReadLog,
    };

    private readonly HttpListener _listener = new();

    /// <summary>
    /// Starts listening and returns; a port already taken throws here.
    /// </summary>
    public void Run()
    {
        _listener.Prefixes.Add("http://localhost:5050/");
        _listener.Start();
        Task.Run(Listen);
    }

    public void Stop() => _listener.Stop();

    private async Task Listen()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                // Stop makes the pending GetContextAsync throw, and the filter turns only that
                // case into a normal end of the loop.
                context = await _listener.GetContextAsync();
            }
            catch (Exception) when (!_listener.IsListening)
            {
                return;
            }

            // Each request on its own task, so that one which fails or stalls leaves the others.
            _ = Task.Run(() => Answer(context));
        }
    }

    private static void Answer(HttpListenerContext context)
    {
        var response = context.Response;
        response.AddHeader("Access-Control-Allow-Origin", "*");
        response.ContentType = "application/json";
        try
        {
            var route = AppRouterModel.Routes.FirstOrDefault(r => r.Value == context.Request.Url?.AbsolutePath);
            // When no path matches, FirstOrDefault returns a default pair, and its Value is null.
            if (route.Value is null)
                response.StatusCode = 404;
            else
                response.OutputStream.Write(Encoding.UTF8.GetBytes(Handlers[route.Key]()));
        }
        catch (Exception ex)
        {
            LogMessageService.Logger.WriteLog(LogMessageModel.FromException(ex));
            response.StatusCode = 500;
        }

        response.Close();
    }
}
