/*
 * Sends usage events to Application Insights. The constructor points a ServerTelemetryChannel at a
 * folder under common application data and installs it as the active channel, then builds a client
 * whose context carries a hashed user id, a fresh session id, and device and display details.
 * ObveMexOpened and GenericEvent queue events on that client. Dispose queues a closing event,
 * flushes, and waits one second before returning.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.WindowsServer.TelemetryChannel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace nVe.Telemetry
{
    public class ApplicationInsightsTelemetry : ITelemetry, IDisposable
    {
        private readonly TelemetryClient _telemetryClient;

        public ApplicationInsightsTelemetry()
        {
            // Resolves to Obtanix\nVe under the shared application data folder, which the channel
            // uses as its storage folder.
            string persistenceDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obtanix", "nVe");

            // Configure the channel
            var channel = new ServerTelemetryChannel();
            channel.StorageFolder = persistenceDirectory;
            channel.Initialize(TelemetryConfiguration.Active);

            // If the debugger is attached, enable developer mode
            if (Debugger.IsAttached)
            {
                channel.DeveloperMode = true;
            }

            
            // This is set before the client below is built, because the parameterless
            // TelemetryClient takes its configuration from TelemetryConfiguration.Active.
            TelemetryConfiguration.Active.TelemetryChannel = channel;

            // Create an instance of the telemetry client
            _telemetryClient = new TelemetryClient();

            // Use the hash of the username + machine name to uniquely identify a user
            using (var sha = new SHA256Cng())
            {
                // Only the first four bytes of the SHA-256 digest are used. They are read as an
                // Int32 and written as lowercase hex without padding, so 255 gives "ff" and -1
                // gives "ffffffff".
                _telemetryClient.Context.User.Id = BitConverter.ToInt32(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.UserName + "." + Environment.MachineName)), 0).ToString("x", CultureInfo.InvariantCulture);
            }

            // A new GUID is made for each instance, so each run of the app counts as a separate
            // session.
            _telemetryClient.Context.Session.Id = Guid.NewGuid().ToString();
            _telemetryClient.Context.Device.OperatingSystem = RuntimeInformation.OSDescription;
            _telemetryClient.Context.Device.Model = HostComputer.GetOemName() + " " + HostComputer.GetDeviceModel();


            _telemetryClient.Context.GlobalProperties.Add("Language", CultureInfo.InstalledUICulture.EnglishName);
            _telemetryClient.Context.GlobalProperties.Add("Screen Resolution", HostComputer.ScreenResolution);
            _telemetryClient.Context.GlobalProperties.Add("DPI", HostComputer.GetDPI());

            // The root of the common application data path picks the volume passed to the hardware
            // id lookup; for example, a folder on drive C gives C:\.
            _telemetryClient.Context.GlobalProperties.Add("Device ID",  HostComputer.GetUniqueHardwareIDString(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData))));


            // Force a flush to emit events
            _telemetryClient.Flush();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not checked, so every call to Dispose tracks another closed event.
        /// The one-second sleep blocks the calling thread.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _telemetryClient.TrackEvent("obveMex Closed");
            _telemetryClient.Flush();

            // Allow some time for flushing before shutdown.
            Thread.Sleep(1000);
        }

        public void ObveMexOpened(string theme)
        {
            // The theme string is attached as the Color Theme property of the opened event.
            _telemetryClient.TrackEvent("obveMex Opened", new Dictionary<string, string>() { { "Color Theme", theme } });
        }

        public void GenericEvent(string eventName)
        {
            _telemetryClient.TrackEvent(eventName);
        }
    }
}
