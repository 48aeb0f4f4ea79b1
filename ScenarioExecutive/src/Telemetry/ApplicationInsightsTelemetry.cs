using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.WindowsServer.TelemetryChannel;
using nVe;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace zenvoLin.Telemetry
{
    /// <summary>
    /// Sends usage events through Application Insights; users and devices are identified only by
    /// hashes. Items waiting to be sent are stored under common application data.
    /// </summary>
    public class ApplicationInsightsTelemetry : ITelemetry, IDisposable
    {
        private readonly TelemetryClient _telemetryClient;
        private string ProgramName = string.Empty;

        public ApplicationInsightsTelemetry()
        {
            var channel = new ServerTelemetryChannel
            {
                StorageFolder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "Obtanix", "nVe")
            };
            channel.Initialize(TelemetryConfiguration.Active);
            if (Debugger.IsAttached)
            {
                // Developer mode sends items at once instead of batching them.
                channel.DeveloperMode = true;
            }

            TelemetryConfiguration.Active.TelemetryChannel = channel;
            _telemetryClient = new TelemetryClient();

            using (SHA256CryptoServiceProvider hasher = new SHA256CryptoServiceProvider())
            {
                // The hash of user and machine name keeps the user ID stable across sessions
                // without sending the names themselves.
                _telemetryClient.Context.User.Id = BitConverter.ToInt32(
                    hasher.ComputeHash(
                        Encoding.UTF8.GetBytes(Environment.UserName + "." + Environment.MachineName)),
                    0).ToString("x", System.Globalization.CultureInfo.InvariantCulture);
            }

            _telemetryClient.Context.Session.Id = Guid.NewGuid().ToString();
            _telemetryClient.Context.Device.OperatingSystem = System.Runtime.InteropServices.RuntimeInformation.OSDescription;
            _telemetryClient.Context.Device.Model = HostComputer.GetOemName() + " " + HostComputer.GetDeviceModel();

            _telemetryClient.Context.GlobalProperties.Add("Language", System.Globalization.CultureInfo.InstalledUICulture.EnglishName);
            _telemetryClient.Context.GlobalProperties.Add("Screen Resolution", HostComputer.ScreenResolution);
            _telemetryClient.Context.GlobalProperties.Add("DPI", HostComputer.GetDPI());
            _telemetryClient.Context.GlobalProperties.Add("Device ID", HostComputer.GetUniqueHardwareIDString(
                Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData))));
            _telemetryClient.Flush();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Logs the close event; the sleep gives the channel time to send before the process exits.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _telemetryClient.TrackEvent(ProgramName + " Closed", null, null);
            _telemetryClient.Flush();
            System.Threading.Thread.Sleep(1000);
        }

        public void ProgramOpened(string programName, string theme)
        {
            // Kept so that the close event is named "<program> Closed".
            ProgramName = programName ?? string.Empty;
            _telemetryClient.TrackEvent(ProgramName,
                new System.Collections.Generic.Dictionary<string, string> { ["Color Theme"] = theme }, null);
        }

        public void GenericEvent(string eventName)
        {
            _telemetryClient.TrackEvent(eventName, null, null);
        }
    }
}
