/*
 * Maps each AppRoute value to its URL path, so code can look up a route by enum instead of
 * repeating the string.
 */
using System.Collections.Generic;
using ScanApp.Enum;

namespace ScanApp.Model;

class AppRouterModel {
    public static readonly Dictionary<AppRoute, string> Routes = new() {
        [AppRoute.Barcodes] = "/barcodes",
        [AppRoute.SerialNumber] = "/serialnumber",
        [AppRoute.Clear] = "/clear",
        [AppRoute.Version] = "/version",
        [AppRoute.Log] = "/log",
    };
}
