/*
 * Locates a connected handheld scanner's drive and the files on it. Every public lookup goes
 * through GetScannerPath, which tries three sources in order: a drive matched by USB device
 * identity (CIM queries on Windows, diskutil output elsewhere), a drive whose volume label equals
 * TargetLabel, then any ready removable drive. Each candidate root goes through
 * CombineAndCheckPath with the requested path segments, and the first candidate whose combined
 * file exists wins. GetDisconnectedResponse serializes a ConnectedModel through the
 * source-generated ConnectedModelContext.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Management.Infrastructure;
using System.Text.Json.Serialization;
using ScanApp.Model.Response;
using System.Text.Json;

namespace ScanApp.Service
{
    [JsonSerializable(typeof(ConnectedModel))]
    public partial class ConnectedModelContext : JsonSerializerContext
    {
        
    }
    
    public class ConnectionService
    {
        /// <summary>
        /// Volume label used by the second lookup source, compared ignoring case in
        /// GetDriveByLabel.
        /// </summary>
        private const string TargetLabel = "CS3000";

        /// <summary>
        /// With no file segments, a drive found by device match or volume label counts as the
        /// scanner without checking for any file on it; no other removable drive does.
        /// </summary>
        public static bool IsConnected()
        {
            return !string.IsNullOrEmpty(GetScannerPath());
        }

        /// <summary>
        /// Throws a plain Exception instead of returning null when no candidate drive holds Scanned
        /// Barcodes/BARCODES.TXT, so callers must catch it.
        /// </summary>
        public static string GetBarcodePath()
        {
            string? path = GetScannerPath("Scanned Barcodes", "BARCODES.TXT");
            if (!string.IsNullOrEmpty(path))
                return path;

            throw new Exception("Scanner is connected but no barcode path found");
        }

        public static string GetDisconnectedResponse()
        {
            return JsonSerializer.Serialize(new ConnectedModel
            {
                connected = false
            }, ConnectedModelContext.Default.ConnectedModel);
        }

        /// <summary>
        /// Unlike GetBarcodePath, a missing Parameters/SYSINFO.TXT yields an empty string rather
        /// than an exception, so callers test for empty.
        /// </summary>
        public static string GetConfigPath()
        {
            string? path = GetScannerPath("Parameters", "SYSINFO.TXT");

            if (!string.IsNullOrEmpty(path))
            {
                return path;
            }

            return string.Empty;
        }
        
        /// <summary>
        /// paths are relative segments under the drive root: for example, ("Parameters",
        /// "SYSINFO.TXT") on drive E:\ checks E:\Parameters\SYSINFO.TXT. If a source finds a drive
        /// that lacks the file, the search moves on to the next source instead of ending, and null
        /// means no source matched.
        /// </summary>
        private static string? GetScannerPath(params string[] paths)
        {
            string? preferred = RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                ? GetScannerDriveWindows()
                : GetScannerDriveMacOS();


            if (!string.IsNullOrEmpty(preferred))
            {
                var path = CombineAndCheckPath(preferred, paths);
                if (path != null)
                    return path;
            }

            string? byLabel = GetDriveByLabel(TargetLabel);
            if (!string.IsNullOrEmpty(byLabel))
            {
                var path = CombineAndCheckPath(byLabel, paths);
                if (path != null)
                    return path;
            }

            // Any removable drive that holds the requested file is accepted here, whatever device
            // it belongs to; with no file requested, none is.
            foreach (var drive in DriveInfo.GetDrives().Where(d => paths.Length > 0 && d.DriveType == DriveType.Removable && d.IsReady))
            {
                var path = CombineAndCheckPath(drive.RootDirectory.FullName, paths);
                if (path != null)
                    return path;
            }

            return null;
        }
        
        /// <summary>
        /// With no segments the drive root is returned unchecked. Otherwise the segments are joined
        /// after the root with Path.Combine, and the result counts only if it is an existing file,
        /// since File.Exists is false for directories.
        /// </summary>
        private static string? CombineAndCheckPath(string drive, string[] paths)
        {
            if (paths.Length == 0)
                return drive;

            string combined = Path.Combine([drive, ..paths]);

            if (!File.Exists(combined))
                return null;

            return combined;
        }

        /// <summary>
        /// Returns the root of the first ready drive whose label matches, ignoring case. Each drive
        /// has its own try, so a drive that throws while its readiness or label is read is skipped
        /// and the scan goes on to the next one.
        /// </summary>
        private static string? GetDriveByLabel(string label)
        {
            foreach (var drive in DriveInfo.GetDrives())
            {
                try
                {
                    if (drive.IsReady && drive.VolumeLabel.Equals(label, StringComparison.OrdinalIgnoreCase))
                    {
                        return drive.RootDirectory.FullName;
                    }
                }
                catch
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Follows the CIM association chain from a USB disk drive to its partitions and then to
        /// their logical disks, returning the first drive letter with a trailing backslash, so "E:"
        /// becomes "E:\". Only disks whose PNPDeviceID contains the model substring together with
        /// one of the two vendor substrings qualify.
        /// </summary>
        private static string? GetScannerDriveWindows()
        {
            string nameSpace = @"root\cimv2";


            using CimSession session = CimSession.Create(null);

            string diskDriveQuery = "SELECT * FROM Win32_DiskDrive WHERE InterfaceType LIKE 'USB%'";

            IEnumerable<CimInstance> cimInstances = session.QueryInstances(nameSpace, "WQL", diskDriveQuery);

            foreach (var diskDrive in cimInstances)
            {
                string? deviceId = diskDrive.CimInstanceProperties["DeviceID"].Value?.ToString();
                string? pnp = diskDrive.CimInstanceProperties["PNPDeviceID"].Value?.ToString();
                if (!string.IsNullOrEmpty(deviceId) && !string.IsNullOrEmpty(pnp))
                {
                    if ((pnp.Contains("SYMBOL", StringComparison.OrdinalIgnoreCase)
                         && pnp.Contains("CS30", StringComparison.OrdinalIgnoreCase))
                        || (pnp.Contains("MOTOROLA", StringComparison.OrdinalIgnoreCase)
                            && pnp.Contains("CS30", StringComparison.OrdinalIgnoreCase)))
                    {
                        // The doubled braces yield literal braces around the WQL object path in
                        // this interpolated string.
                        string assocQuery =
                            $"ASSOCIATORS OF {{Win32_DiskDrive.DeviceID='{deviceId}'}} WHERE AssocClass = Win32_DiskDriveToDiskPartition";
                        IEnumerable<CimInstance> partitions =
                            session.QueryInstances(nameSpace, "WQL", assocQuery);

                        foreach (var partition in partitions)
                        {
                            string? partitionId = partition.CimInstanceProperties["DeviceID"].Value?.ToString();
                            if (!string.IsNullOrEmpty(partitionId))
                            {
                                string logicalQuery =
                                    $"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{partitionId}'}} WHERE AssocClass = Win32_LogicalDiskToPartition";
                                IEnumerable<CimInstance> logicalDisks =
                                    session.QueryInstances(nameSpace, "WQL", logicalQuery);

                                foreach (var logicalDisk in logicalDisks)
                                {
                                    string? driveLetter = logicalDisk.CimInstanceProperties["Name"].Value?.ToString();
                                    if (!string.IsNullOrEmpty(driveLetter))
                                    {
                                        return driveLetter + @"\";
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Runs diskutil list and reads its standard output line by line, looking for a line with
        /// one of the two vendor substrings plus the model substring. Such a line is accepted only
        /// if it has a /dev/disk token and the text "mounted on", and its last space-separated
        /// token is returned as the drive path. If Process.Start returns null, reader is null and
        /// the method returns null.
        /// </summary>
        private static string? GetScannerDriveMacOS()
        {
            var psi = new ProcessStartInfo
            {
                FileName = "/usr/sbin/diskutil",
                Arguments = "list",
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            using Process? proc = Process.Start(psi);
            using StreamReader? reader = proc?.StandardOutput;
            
            if (reader is not null)
            {
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    if (line is not null
                        && (line.Contains("SYMBOL", StringComparison.OrdinalIgnoreCase)
                            || line.Contains("MOTOROLA", StringComparison.OrdinalIgnoreCase))
                        && line.Contains("CS30", StringComparison.OrdinalIgnoreCase))
                    {
                        var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        var devNode = parts.FirstOrDefault(p => p.StartsWith("/dev/disk"));
                        if (devNode != null && line.Contains("mounted on"))
                        {
                            return parts.LastOrDefault();
                        }
                    }
                }
            }


            return null;
        }
    }
}
