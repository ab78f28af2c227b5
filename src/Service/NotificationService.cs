using System.Globalization;
using System.Runtime.InteropServices;
using ScanApp.Enum;
using ScanApp.Model;

namespace ScanApp.Service;

public static class NotificationService
{
    private const uint MbIconError = 0x10;
    private const uint MbIconInformation = 0x40;

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern int MessageBoxW(IntPtr hWnd, string text, string caption, uint type);

    /// <summary>
    /// Shows the texts in the user's language: a message box on Windows, which waits for the user,
    /// and one console line elsewhere, on standard error when useError.
    /// </summary>
    public static void Show(Translation title, Translation message, bool useError)
    {
        var texts = TranslationsModel.Get(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);

        if (OperatingSystem.IsWindows())
            MessageBoxW(IntPtr.Zero, texts[message], texts[title], useError ? MbIconError : MbIconInformation);
        else
            (useError ? Console.Error : Console.Out).WriteLine($"{texts[title]}: {texts[message]}");
    }
}
