using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.WindowsServer.TelemetryChannel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace nVe.Telemetry
{
    /// <summary>
    /// Sends usage events through Application Insights; items waiting to be sent are stored under
    /// common application data. Users and devices are named only by short SHA-256 prefixes.
    /// </summary>
    public class ApplicationInsightsTelemetry : ITelemetry
    {
        private readonly TelemetryClient _telemetryClient;

        public ApplicationInsightsTelemetry()
        {
            var channel = new ServerTelemetryChannel
            {
                StorageFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obtanix", "nVe")
            };
            channel.Initialize(TelemetryConfiguration.Active);
            TelemetryConfiguration.Active.TelemetryChannel = channel;
            _telemetryClient = new TelemetryClient();

            using (SHA256CryptoServiceProvider hasher = new SHA256CryptoServiceProvider())
            {
                _telemetryClient.Context.User.Id = BitConverter.ToInt32(
                    hasher.ComputeHash(Encoding.UTF8.GetBytes(Environment.UserName + "." + Environment.MachineName)), 0)
                    .ToString("x", CultureInfo.InvariantCulture);
            }

            _telemetryClient.Context.Session.Id = Guid.NewGuid().ToString();
            _telemetryClient.Context.Device.OperatingSystem = RuntimeInformation.OSDescription;
            _telemetryClient.Context.Device.Model = HostComputer.GetOemName() + " " + HostComputer.GetDeviceModel();

            _telemetryClient.Context.GlobalProperties.Add("Language", CultureInfo.InstalledUICulture.EnglishName);
            _telemetryClient.Context.GlobalProperties.Add("Screen Resolution", HostComputer.ScreenResolution);
            _telemetryClient.Context.GlobalProperties.Add("DPI", HostComputer.GetDPI());
            _telemetryClient.Context.GlobalProperties.Add("Device ID", HostComputer.GetUniqueHardwareIDString(
                Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData))));
            _telemetryClient.Flush();
        }

        public void ProgramOpened(string programName, string theme)
        {
            _telemetryClient.TrackEvent(programName, new Dictionary<string, string> { ["Color Theme"] = theme }, null);
        }
    }
}
