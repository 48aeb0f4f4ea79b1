/*
 * Gathers facts about the host machine from WMI and the primary screen, and derives a short
 * hardware fingerprint from a drive letter. The query helpers each open a management class, walk
 * its instances, read one or more properties and dispose each object. They swallow errors so that
 * the caller gets an empty or partial string instead of an exception. The fingerprint path first
 * tries a disk PNP device ID, then falls back to concatenated disk, BIOS, CPU and baseboard
 * identifiers, then to the machine name, and hashes the result with SHA-256.
 */
using System;
using System.Drawing;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using Microsoft.ApplicationInsights.DataContracts;
using System.Security.Principal;
using Microsoft.ApplicationInsights;

namespace nVe
{
    public static class HostComputer
    {
        private const string Cls_Win32_DisplayConfiguration = "Win32_DisplayConfiguration";
        private const string Cls_Win32_ComputerSystem = "Win32_ComputerSystem";
        private const string Cls_Win32_Processor = "Win32_Processor";
        private const string Cls_Win32_BIOS = "Win32_BIOS";
        private const string Cls_Win32_BaseBoard = "Win32_BaseBoard";

        /// <summary>
        /// Formats the primary screen bounds as width then height, for example "1920 x 1080";
        /// unlike the WMI helpers it has no error handling.
        /// </summary>
        public static string ScreenResolution
        {
            get
            {
                Rectangle screenBound = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                return screenBound.Width.ToString() + " x " + screenBound.Height.ToString();
            }
        }

        #region GetDPI(), GetOemName(), GetDeviceModel(). These 3 return empty string if error occurs

        /// <summary>
        /// Returns the LogPixels value of the first display configuration instance that has one, as
        /// text, or an empty string when none has it or WMI fails.
        /// </summary>
        public static string GetDPI()
        {
            try
            {
                using (var mc = new ManagementClass(Cls_Win32_DisplayConfiguration))
                {
                    var moc = mc.GetInstances();
                    foreach (ManagementObject mo in moc) 
                    {
                        var logPixels = mo["LogPixels"];
                        // The property value was already read, so disposing the object before
                        // testing it does not affect the returned text.
                        mo.Dispose();
                        if (logPixels != null)
                            return logPixels.ToString();
                    }
                }
            }
            catch { }

            return string.Empty;
        }

        public static string GetOemName()
        {
            try
            {
                using (var mc = new ManagementClass(Cls_Win32_ComputerSystem))
                {
                    var moc = mc.GetInstances();
                    foreach (ManagementObject mo in moc) 
                    {
                        var modelName = mo["Manufacturer"];
                        mo.Dispose();
                        if (modelName != null)
                            return modelName.ToString();
                    }
                }
            }
            catch { }

            return string.Empty;
        }

        public static string GetDeviceModel()
        {
            try
            {
                using (var mc = new ManagementClass(Cls_Win32_ComputerSystem))
                {
                    var moc = mc.GetInstances();
                    foreach (ManagementObject mo in moc)
                    {
                        var modelName = mo["Model"];
                        mo.Dispose();
                        if (modelName != null)
                            return modelName.ToString();
                    }
                }
            }
            catch { }

            return string.Empty;
        }

        #endregion

        /// <summary>
        /// Returns an empty string for a null or empty letter, "Could not resolve" if any step
        /// throws, and otherwise up to eight lowercase hex digits derived from the hashed
        /// identifier.
        /// </summary>
        public static string GetUniqueHardwareIDString(string driveLetter)
        {
            if (string.IsNullOrEmpty(driveLetter))
            {
                return string.Empty;
            }

            try
            {
                // A trailing backslash is removed so that "C:\" becomes "C:", the form used in the
                // logical disk DeviceID.
                driveLetter = driveLetter.TrimEnd('\\');
                var scope = new ManagementScope(@"\root\cimv2");
                scope.Options.Impersonation = ImpersonationLevel.Impersonate;
                // Backslashes and double quotes are escaped so the letter can sit inside the
                // quoted literal of the WQL query.
                var escapedDriveLetter = driveLetter.Replace(@"\", @"\\").Replace(@"""", @"\""");
                // The query yields the objects associated with the logical disk through
                // Win32_LogicalDiskToPartition; only the first ManagementObject among them is
                // examined, since both branches below break.
                var objectQuery = new ObjectQuery(@"ASSOCIATORS OF {win32_logicaldisk.DeviceID=""" + escapedDriveLetter +
                                                  @"""} where assocclass=Win32_LogicalDiskToPartition");

                var serialNumber = (string)null;

                using (var searcher = new ManagementObjectSearcher(scope, objectQuery))
                {
                    var disks = searcher.Get();
                    foreach (var sKey in disks)
                    {
                        var win32_diskDrive = sKey as ManagementObject;
                        if (win32_diskDrive != null)
                        {
                            serialNumber = ExtractSerialNumber(win32_diskDrive, false);
                            if (!string.IsNullOrEmpty(serialNumber))
                            {
                                break;
                            }
                            // If the PNP segment contained '&', it is accepted anyway and extended
                            // with BIOS, CPU and baseboard identifiers; any of these may be empty.
                            serialNumber = ExtractSerialNumber(win32_diskDrive, true) + GetBiosSerialNumber() +
                                           GetCpuIdentifiers() + GetBaseBoardIdentifiers();
                            break;
                        }
                    }
                }

                if (string.IsNullOrEmpty(serialNumber))
                {
                    // Reached when no associated object was found or every concatenated piece was
                    // empty.
                    serialNumber = Environment.MachineName;
                }

                using (var sha256 = new SHA256Cng())
                {
                    // Only the first four bytes of the 32-byte digest are used. They are read as
                    // an int in machine byte order and printed in hex without padding, so a
                    // negative value prints in full two's-complement form, for example -1 becomes
                    // ffffffff.
                    return
                        BitConverter.ToInt32(sha256.ComputeHash(Encoding.UTF8.GetBytes(serialNumber)), 0)
                            .ToString("x");
                }
            }

            catch (Exception)
            {
                return "Could not resolve";
            }
        }

        /// <summary>
        /// Takes the third backslash-separated segment of PNPDeviceID, for example "C" from
        /// "A\B\C". It rejects a segment containing '&amp;' unless allowPnpID is set. With fewer
        /// than three segments the indexing throws, and the exception reaches the caller's catch.
        /// </summary>
        private static string ExtractSerialNumber(ManagementObject win32_diskDrive, bool allowPnpID)
        {
            if (win32_diskDrive["PNPDeviceID"] != null)
            {
                var pnpDeviceId = win32_diskDrive["PNPDeviceID"].ToString().Split('\\')[2];
                if (allowPnpID || !pnpDeviceId.Contains("&"))
                {
                    return pnpDeviceId;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Appends the named property only when it is a non-null string; a missing property or a
        /// non-string value throws inside the try and leaves the aggregate unchanged.
        /// </summary>
        private static void AddStringId(ManagementObject mo, string idName, ref string aggregateString)
        {
            try
            {
                var id = (string) mo[idName];
                if (id != null)
                {
                    aggregateString += id;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only processors whose ProcessorType is 3 contribute, and the loop stops at the first
        /// instance that added any text.
        /// </summary>
        private static string GetCpuIdentifiers()
        {
            var uniqueId = string.Empty;
            try
            {
                using (var mc = new ManagementClass(Cls_Win32_Processor))
                {
                    var moc = mc.GetInstances();
                    foreach (var o in moc)
                    {
                        var mo = o as ManagementObject;
                        if (mo != null)
                        {
                            var processorType = mo["ProcessorType"];
                            // The unboxing cast requires the value to be boxed as ushort; any
                            // other type throws and the outer catch returns whatever was collected
                            // so far.
                            if (processorType != null && (ushort)processorType == 3) // CPU
                            {
                                AddStringId(mo, "UniqueId", ref uniqueId);
                                AddStringId(mo, "ProcessorId", ref uniqueId);
                                AddStringId(mo, "Name", ref uniqueId);
                                AddStringId(mo, "Manufacturer", ref uniqueId);
                            }

                            mo.Dispose();

                            if (uniqueId.Length > 0)
                                break;
                        }
                    }

                }
            }
            catch { }
            return uniqueId;
        }

        /// <summary>
        /// Concatenates model, manufacturer, name and serial from every baseboard instance in
        /// enumeration order, with no early exit.
        /// </summary>
        private static string GetBaseBoardIdentifiers()
        {
            var uniqueId = string.Empty;
            try
            {
                using (var mc = new ManagementClass(Cls_Win32_BaseBoard))
                {
                    var moc = mc.GetInstances();
                    foreach (var o in moc)
                    {
                        var mo = o as ManagementObject;
                        if (mo != null)
                        {
                            AddStringId(mo, "Model", ref uniqueId);
                            AddStringId(mo, "Manufacturer", ref uniqueId);
                            AddStringId(mo, "Name", ref uniqueId);
                            AddStringId(mo, "SerialNumber", ref uniqueId);
                            mo.Dispose();
                        }
                    }
                }
            }
            catch { }
            return uniqueId;
        }

        /// <summary>
        /// Keeps the first non-empty BIOS serial; later instances are still enumerated only so they
        /// can be disposed.
        /// </summary>
        private static string GetBiosSerialNumber()
        {
            var serialNumber = string.Empty;
            try
            {
                using (var mc = new ManagementClass(Cls_Win32_BIOS))
                {
                    var moc = mc.GetInstances();
                    foreach (var o in moc)
                    {
                        var mo = o as ManagementObject;
                        if (mo != null)
                        {
                            if (serialNumber.Length == 0)
                            {
                                serialNumber = (string)mo["SerialNumber"];
                            }
                            mo.Dispose();
                        }
                    }
                }

            }
            catch { }

            // A null serial from WMI is turned into an empty string so the caller's concatenation
            // gets text rather than null.
            if (serialNumber == null)
                serialNumber = string.Empty;

            return serialNumber;
        }
    }
}
