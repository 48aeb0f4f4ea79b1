/*
 * Reads screen and WMI hardware facts as strings for reporting, and reduces a drive's identifiers
 * to a short hashed device ID. Each single-value WMI reader returns the first non-null value it
 * finds and swallows errors, giving an empty string. GetUniqueHardwareIDString tries a disk-level
 * identifier first. It falls back to the BIOS, CPU and base-board readers only when that
 * identifier is empty, then hashes whatever string it gathered.
 */
using System;
using System.Drawing;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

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
        /// Gets the screen resolution
        /// </summary>
        public static string ScreenResolution
        {
            get
            {
                // Only the primary screen is measured; for example, bounds of 1920 by 1080 give
                // "1920 x 1080".
                Rectangle r = Screen.PrimaryScreen.Bounds;
                return (r.Width.ToString() + " x " + r.Height.ToString());
            }
        }

        /// <summary>
        /// Gets the System DPI
        /// </summary>
        public static string GetDPI()
        {
            try
            {
                using (ManagementClass mc = new ManagementClass(Cls_Win32_DisplayConfiguration))
                {
                    var moc = mc.GetInstances();
                    // Instances are read in order, and each is disposed once its property is
                    // taken; the first LogPixels that is not null is returned.
                    foreach (var mo in moc)
                    {
                        var logPixels = mo["LogPixels"];
                        mo.Dispose();
                        if (logPixels != null)
                        {
                            return logPixels.ToString();
                        }
                    }
                }
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Gets the OEM Name
        /// </summary>
        public static string GetOemName()
        {
            // Works the same way as GetDPI: the first non-null Manufacturer wins, and any WMI
            // failure gives an empty string.
            try
            {
                using(ManagementClass mc = new ManagementClass(Cls_Win32_ComputerSystem))
                {
                    var moc = mc.GetInstances();
                    foreach(var mo in moc)
                    {
                        var name = mo["Manufacturer"]?.ToString();
                        mo.Dispose();
                        if (name != null)
                        {
                            return name;
                        }
                    }
                }
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Gets the device model
        /// </summary>
        public static string GetDeviceModel()
        {
            // Reads Model with the same first-non-null pattern, returning an empty string when
            // nothing is found or WMI throws.
            try
            {
                using (ManagementClass mc = new ManagementClass(Cls_Win32_ComputerSystem))
                {
                    var moc = mc.GetInstances();
                    foreach (var mo in moc)
                    {
                        var model = mo["Model"];
                        mo.Dispose();
                        if (model != null)
                        {
                            return model.ToString();
                        }
                    }
                }
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Measures all parameters of the machine that we can find
        /// and converts that to a hashed ID that can be used to identify
        /// whether people are re-activating the project purposely in one location
        /// vs burning it to several computers
        /// </summary>
        public static string GetUniqueHardwareIDString(string driveLetter)
        {
            // A null or empty drive letter returns an empty string without querying WMI. Any later
            // failure returns the text "Could not resolve" instead of throwing.
            if (string.IsNullOrEmpty(driveLetter))
            {
                return string.Empty;
            }

            try
            {
                // For example, "C:\" becomes "C:", which is the form compared against DeviceID in
                // the query below.
                driveLetter = driveLetter.TrimEnd('\\');
                ManagementScope mgmtScope = new ManagementScope(@"\root\cimv2");
                mgmtScope.Options.Impersonation = ImpersonationLevel.Impersonate;

                // Backslashes and double quotes are escaped so that the value stays inside the
                // quoted DeviceID literal of the WQL text.
                string escapedDriveLetter = driveLetter.Replace("\\", "\\\\").Replace("\"", "\\\"");

                // associate the logical and physical drives for this drive letter
                ObjectQuery driveQuery = new ObjectQuery(
                    "ASSOCIATORS OF {win32_logicaldisk.DeviceID=\"" + escapedDriveLetter + "\"} where assocclass=Win32_LogicalDiskToPartition");

                string uniqueID = null;

                using (ManagementObjectSearcher volumeLabel = new ManagementObjectSearcher(mgmtScope, driveQuery))
                {
                    // Only the first ManagementObject returned is used, because both branches
                    // below break.
                    foreach (var partition in volumeLabel.Get())
                    {
                        if (partition is ManagementObject win32_diskDrive)
                        {
                            // The first attempt rejects an identifier segment that contains '&'; a
                            // non-empty result is used alone as the whole ID.
                            uniqueID = ExtractSerialNumber(win32_diskDrive, false);

                            if (!string.IsNullOrEmpty(uniqueID))
                            {
                                break;
                            }

                            // Otherwise the segment is accepted even with '&' and joined, with no
                            // separators, to the BIOS, CPU and board strings. For example, segment
                            // "X&1", BIOS "S1", CPU "" and board "M" give "X&1S1M".
                            uniqueID = ExtractSerialNumber(win32_diskDrive, true) +
                                GetBiosSerialNumber() +
                                GetCpuIdentifiers() +
                                GetBaseBoardIdentifiers();
                            break;
                        }
                    }
                }

                // The machine name is used when nothing was gathered, including when the query
                // returned no object.
                if (string.IsNullOrEmpty(uniqueID))
                {
                    uniqueID = System.Environment.MachineName;
                }

                using (SHA256CryptoServiceProvider hasher = new SHA256CryptoServiceProvider())
                {
                    // Only the first four bytes of the SHA-256 digest are kept, read as an Int32
                    // in machine byte order. "x" prints two's-complement hex without leading
                    // zeros, so 255 gives "ff" and any negative value gives 8 digits.
                    int hashInt = BitConverter.ToInt32(hasher.ComputeHash(Encoding.UTF8.GetBytes(uniqueID)), 0);
                    return (hashInt.ToString("x", System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            catch (Exception)
            {
                return "Could not resolve";
            }
        }

        private static string ExtractSerialNumber(ManagementObject win32_diskDrive, bool allowPnpID)
        {
            // Takes the third backslash-separated segment of PNPDeviceID. For example, "A\B\C"
            // yields "C"; a segment like "C&1" yields an empty string unless allowPnpID is true.
            if (win32_diskDrive["PNPDeviceID"] != null)
            {
                // changes allow us to discount temporary memory drives (with PNPDeviceIDs like "USB...&1"), which are often connected to peripherals
                string pnpid = win32_diskDrive["PNPDeviceID"].ToString().Split('\\')[2];
                if (allowPnpID || !pnpid.Contains("&"))
                {
                    return pnpid;
                }
            }

            return string.Empty;
        }

        private static void AddStringId(ManagementObject mo, string idName, ref string aggregateString)
        {
            try
            {
                // The indexer and the cast both sit inside the try, so a missing property or a
                // non-string value adds nothing. Values found are appended with no separator.
                string id = (string)mo[idName];
                if (id != null)
                {
                    aggregateString += id;
                }
            }
            catch
            {
                // Ignore all exceptions when constructing the cumulative identifier
            }
        }

        private static string GetCpuIdentifiers()
        {
            string cpuIds = string.Empty;
            try
            {
                using (ManagementClass cls = new ManagementClass(Cls_Win32_Processor))
                {
                    foreach (var elem in cls.GetInstances())
                    {
                        if (elem is ManagementObject mo)
                        {
                            var processorType = mo["ProcessorType"];
                            // Only instances whose ProcessorType equals 3 contribute; all others
                            // are disposed and skipped.
                            if (processorType != null && (ushort)processorType == 3)
                            {
                                AddStringId(mo, "UniqueId", ref cpuIds);
                                AddStringId(mo, "ProcessorId", ref cpuIds);
                                AddStringId(mo, "Name", ref cpuIds);
                                AddStringId(mo, "Manufacturer", ref cpuIds);
                            }
                            mo.Dispose();

                            // Stops at the first processor that yields any text, so a machine with
                            // several processors contributes one processor's values.
                            if (cpuIds.Length > 0)
                            {
                                break; // cpuIds are constant, only attempt the first one that is present, per MSDN recommendation
                            }
                        }
                    }
                }
            }
            catch
            {
                // Ignore all errors from constructing the CPU identifier
            }
            return cpuIds;
        }

        private static string GetBaseBoardIdentifiers()
        {
            string baseIds = string.Empty;
            try
            {
                using (ManagementClass cls = new ManagementClass(Cls_Win32_BaseBoard))
                {
                    // Unlike the CPU reader, this appends every base board instance in turn.
                    foreach (var elem in cls.GetInstances())
                    {
                        if (elem is ManagementObject mo)
                        {
                            AddStringId(mo, "Model", ref baseIds);
                            AddStringId(mo, "Manufacturer", ref baseIds);
                            AddStringId(mo, "Name", ref baseIds);
                            AddStringId(mo, "SerialNumber", ref baseIds);
                            mo.Dispose();
                        }
                    }
                }
            }
            catch
            {
                // Ignore all errors from constructing the base board identifier
            }
            return baseIds;
        }

        private static string GetBiosSerialNumber()
        {
            string serialNumber = string.Empty;
            try
            {
                using (ManagementClass cls = new ManagementClass(Cls_Win32_BIOS))
                {
                    foreach (var elem in cls.GetInstances())
                    {
                        if (elem is ManagementObject mo)
                        {
                            // Only the first instance's SerialNumber is kept; later instances are
                            // just disposed.
                            if (serialNumber.Length == 0)
                            {
                                serialNumber = (string)mo["SerialNumber"];
                            }
                            mo.Dispose();
                        }
                    }
                }
            }
            catch
            {
                // Ignore all errors from constructing the serial number
            }

            // A null property value passes through the string cast as null, so it is normalized to
            // empty here.
            if (serialNumber == null)
            {
                serialNumber = string.Empty;
            }
            return serialNumber;
        }
    }
}
