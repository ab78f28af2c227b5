/*
 * Runs the app as a single instance: a named mutex makes a second launch exit at once. Otherwise
 * it starts the web server, shows a startup notification on a separate thread, logs startup and
 * then blocks the main thread indefinitely.
 */
using System.Threading;
using ScanApp.Enum;
using ScanApp.Model;
using ScanApp.Service;
using static ScanApp.Service.NotificationService;

namespace ScanApp
{
    internal class Program
    {
        static void Main(string[] args)
        {
            using Mutex mutex = new Mutex(true, "ScanAppMutex", out bool createdNew);
            // createdNew is false when another process already owns the mutex, so this instance
            // returns before any startup work.
            if (!createdNew)
                return;

            try
            {
                var webserver = new WebserverService();
                webserver.Run();

                var guiThread = new Thread(() =>
                {
                    Show(Translation.AppStarted, Translation.ScannerIsReady, useError: false);
                });
                // The notification thread is set to single-threaded apartment, which UI components
                // usually require.
                guiThread.TrySetApartmentState(ApartmentState.STA);
                guiThread.Start();
                
                LogMessageService.Logger.WriteLog(LogMessageModel.LogStartup(Success: true));
                Task.Delay(Timeout.Infinite).Wait();
                webserver.Stop();
            }
            catch (Exception ex)
            {
                LogMessageService.Logger.WriteLog(LogMessageModel.FromException(ex));

                Show(Translation.AppStartFailed, Translation.ErrorOccuredDuringStartup, useError: true);
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }
    }
}
