/*
 * Reads the scanner's serial number from the third line of its config file and returns it as JSON,
 * after checking the connection.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using ScanApp.Model;
using ScanApp.Model.Response;
using ScanApp.Model.Scanner;

namespace ScanApp.Service.Scanner;

[JsonSerializable(typeof(SerialNumberModel))]
public partial class SerialNumberModelContext : JsonSerializerContext;

internal class SerialNumberService
{
    public static string GetSerialNumber()
    {
        if (!ConnectionService.IsConnected()) return ConnectionService.GetDisconnectedResponse();

        var configPath = ConnectionService.GetConfigPath();
        // A missing config file throws instead of returning a JSON error.
        if (!File.Exists(configPath)) throw new Exception("Path " + configPath + " does not exist");

        return ReadSerialNumber(configPath);
    }

    private static string ReadSerialNumber(string configPath)
    {
        var readText = File.ReadAllLines(configPath);
        var serialNumberModel = new SerialNumberModel();
        if (readText.Length > 2)
        {
            // Only the third line is read. Its value is whatever follows the first '=', so
            // "sn=123" yields "123".
            var line = readText[2];
            var serialNumberIndex = line.IndexOf('=');
            // If the file is too short, the line has no '=', or nothing follows it, the model is
            // serialized with SerialNumber unset and nothing is logged.
            if (serialNumberIndex != -1 && serialNumberIndex + 1 < line.Length)
            {
                serialNumberModel.SerialNumber = line[(serialNumberIndex + 1)..];
                LogMessageService.Logger.WriteLog(LogMessageModel.LogReadSerialnumber(true));
            }
        }

        return JsonSerializer.Serialize(serialNumberModel, SerialNumberModelContext.Default.SerialNumberModel);
    }
}
