/*
 * Counts scanned barcodes from the scanner's barcode file and returns the counts as JSON, or
 * empties that file. GetBarcodes reads the file line by line and keeps a pending barcode and a
 * pending count. UpdateBarcodeDict adds them to the dictionary when the next barcode line or the
 * end of the file is reached. Both public methods check the connection first and return the
 * disconnected response without touching the file. Source-generated serializer contexts supply the
 * JSON type info.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using ScanApp.Model.Response;
using ScanApp.Model.Scanner;

namespace ScanApp.Service.Scanner;

[JsonSerializable(typeof(IEnumerable<BarcodeModel>))]
public partial class BarcodeModelContext : JsonSerializerContext;

[JsonSerializable(typeof(SuccessModel))]
public partial class SuccessModelContext : JsonSerializerContext;

internal class BarcodeService
{
    public static string GetBarcodes()
    {
        if (!ConnectionService.IsConnected()) return ConnectionService.GetDisconnectedResponse();
        var barcodeDict = new Dictionary<string, int>();
        string? barcode = null;
        var increment = 0;
        foreach (var line in File.ReadLines(ConnectionService.GetBarcodePath()))
        {
            // Only the text after the last comma is used; a line with no comma is used whole,
            // because LastIndexOf returns -1 and the substring starts at 0.
            var currentLine = line.Substring(line.LastIndexOf(",") + 1);
            // A "$pcn" line adds its number to the count of the barcode read before it; int.Parse
            // throws if the text is not numeric.
            if (currentLine.StartsWith("$pcn"))
                increment += int.Parse(currentLine.Replace("$pcn", ""));
            else
            {
                UpdateBarcodeDict(barcodeDict, ref barcode, ref increment);
                barcode = currentLine;
            }
        }

        // The last barcode has no later line to add it, so it is added here. For example, lines A,
        // $pcn3, B, A give A=4 and B=1.
        UpdateBarcodeDict(barcodeDict, ref barcode, ref increment);
        var barcodes = barcodeDict.Select(kv => new BarcodeModel
        {
            Barcode = kv.Key,
            Amount = kv.Value
        });
        return JsonSerializer.Serialize(barcodes, BarcodeModelContext.Default.IEnumerableBarcodeModel);
    }

    private static void UpdateBarcodeDict(Dictionary<string, int> barcodeDict, ref string? barcode, ref int increment)
    {
        if (barcode != null)
        {
            barcodeDict.TryGetValue(barcode, out var barcodeValue);
            // A positive pending count replaces the default of one scan and is then reset, so it
            // applies to only one barcode.
            if (increment > 0)
            {
                barcodeDict[barcode] = barcodeValue + increment;
                increment = 0;
            }
            else
            {
                barcodeDict[barcode] = barcodeValue + 1;
            }
        }
    }

    public static string ClearBarcodes()
    {
        if (!ConnectionService.IsConnected()) return ConnectionService.GetDisconnectedResponse();

        File.WriteAllText(ConnectionService.GetBarcodePath(), string.Empty);
        return JsonSerializer.Serialize(
            new SuccessModel { Success = true },
            SuccessModelContext.Default.SuccessModel
        );
    }
}
