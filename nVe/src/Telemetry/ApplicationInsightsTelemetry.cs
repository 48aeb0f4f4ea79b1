/*
 * Sends application usage events and unhandled exceptions to Application Insights through one
 * TelemetryClient. The constructor builds a disk-backed server channel and installs it on the
 * active configuration. It then creates the client and stamps its context with a hashed user id, a
 * fresh session id, and device and version properties that go with every event. Each public method
 * maps one application occurrence to a named event with string properties, formatting numbers and
 * booleans with the invariant culture. Disposing sends a closing event, flushes, and waits briefly
 * so buffered items can be sent before exit.
 */
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.WindowsServer.TelemetryChannel;
using Microsoft.ApplicationInsights;
using nVe.DataServices;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Globalization;
using nVe.Utils;
using System.Runtime.InteropServices;

namespace nVe.Telemetry {
    /// <summary>
    /// One instance owns one client and one session id, and every event it sends shares the context
    /// set in the constructor.
    /// </summary>
    public class ApplicationInsightsTelemetry : ITelemetry, IDisposable {
        readonly TelemetryClient _telemetryClient;

        /// <summary>
        /// The storage folder under common application data is where the server channel keeps items
        /// it could not send yet, and it is shared by all users of the machine.
        /// </summary>
        public ApplicationInsightsTelemetry() {
            // Set up server telemetry channel
            ServerTelemetryChannel channel = 
                new ServerTelemetryChannel {
                    StorageFolder = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        "Obtanix", "nVe"       
                    )
                };

            channel.Initialize(TelemetryConfiguration.Active);

            // With a debugger attached, developer mode sends each item without batching, so events
            // appear quickly while debugging.
            if (Debugger.IsAttached)
                channel.DeveloperMode = true;

            // The channel must be on the active configuration before the client is created,
            // because the parameterless TelemetryClient constructor uses that configuration.
            TelemetryConfiguration.Active.TelemetryChannel = channel;

            // Instantiate the telemetry client.
            _telemetryClient = new TelemetryClient();
            // The user id is the first four bytes of the SHA-256 of "user.machine" read as an
            // Int32 and printed in hex without padding, so it has at most eight digits (a value of
            // -1 gives "ffffffff").
            using (var sha256 = new SHA256Cng()) {
                _telemetryClient.Context.User.Id =
                    BitConverter.ToInt32(
                            sha256.ComputeHash(
                                Encoding.UTF8.GetBytes(Environment.UserName + "." + Environment.MachineName)
                            ), 0
                        )
                        .ToString("x", CultureInfo.InvariantCulture);
            }

            // A new GUID per instance makes each run of the application its own session.
            _telemetryClient.Context.Session.Id = Guid.NewGuid().ToString();
            _telemetryClient.Context.Device.OperatingSystem = RuntimeInformation.OSDescription;
            _telemetryClient.Context.Device.Model = HostComputer.GetOemName() + " " + HostComputer.GetDeviceModel();
            _telemetryClient.Context.GlobalProperties.Add("nVe Version", NveAppAttributes.FileVersion);
            _telemetryClient.Context.GlobalProperties.Add("Language", CultureInfo.InstalledUICulture.EnglishName);
            _telemetryClient.Context.GlobalProperties.Add("Screen Resolution", HostComputer.ScreenResolution);
            _telemetryClient.Context.GlobalProperties.Add("DPI", HostComputer.GetDPI());
            // The hardware id is requested for the drive root of the common application data
            // folder, for example "C:\" when that folder is on drive C.
            _telemetryClient.Context.GlobalProperties.Add("Device ID", HostComputer.GetUniqueHardwareIDString(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData))));
            _telemetryClient.Flush();
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not consulted: each call sends the close event, flushes, and then
        /// blocks the caller for one second so the channel has time to transmit.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            _telemetryClient.TrackEvent("nVe Closed");
            _telemetryClient.Flush();
            Thread.Sleep(1000);
        }

        /// <summary>
        /// The boolean is stored as "True" or "False" through the invariant culture.
        /// </summary>
        public void NVeOpened(string theme, string licenseLevel, string expirationDate, bool softwareOnlyGraphics) {
            _telemetryClient.TrackEvent("nVe Opened", new Dictionary<string, string> {
            {"Color Theme", theme },
            {"License", licenseLevel},
            {"License Expiration Date", expirationDate},
            { "Software Only Graphics", softwareOnlyGraphics.ToString(CultureInfo.InvariantCulture) }
        });
        }

        public void ProjectOpened(string projectName) {
            _telemetryClient.TrackEvent("Project Opened", new Dictionary<string, string> {
            { "Project Name", projectName }
        });
        }

        public void ProjectClosed(string projectName) {
            _telemetryClient.TrackEvent("Project Closed", new Dictionary<string, string> {
            { "Project Name", projectName }
        });
        }

        /// <summary>
        /// The count is sent as an invariant-culture string, so 3 becomes "3".
        /// </summary>
        public void ShutdownNodeError(int numberOfNodes) {
            _telemetryClient.TrackEvent("Project Nodes Failed To Close On Shutdown",
                new Dictionary<string, string> { { "# of nodes still running", numberOfNodes.ToString(CultureInfo.InvariantCulture) } });
        }

        public void NewProjectCreated(string projectName) {
            _telemetryClient.TrackEvent("New Project Created", new Dictionary<string, string> {
            { "Project Name", projectName }
        });
        }

        public void ProjectNodeAdded(string nodeName) {
            _telemetryClient.TrackEvent("Project Node Added", new Dictionary<string, string> {
            { "Node Name", nodeName }
        });
        }

        public void NveLicensed(string licenseLevel, string expirationDate) {
            _telemetryClient.TrackEvent("nVe Licensed", new Dictionary<string, string> {
            { "License Level", licenseLevel },
            { "License Expiration Date", expirationDate }
        });
        }

        public void LoadProject(string projectName, int numberOfNodes, bool hasCustomImage, string licenseLevel) {
            _telemetryClient.TrackEvent("Load Project",
                new Dictionary<string, string>
                {
                    { "Project Name", projectName },
                    { "Total # of Nodes", numberOfNodes.ToString(CultureInfo.InvariantCulture) },
                    { "License Level", licenseLevel },
                    { "Has Custom Background", hasCustomImage.ToString(CultureInfo.InvariantCulture) }
                });
        }

        /// <summary>
        /// With a null node, each ?. short-circuits and every property value is null.
        /// </summary>
        public void LoadNode(NodeItem ni) {
            _telemetryClient.TrackEvent("Load Node",
                 new Dictionary<string, string>
                 {
                    { "Node Name", ni?.NodeName },
                    { "Node Type", ni?.NodeTypeString },
                    { "Node Spreadsheet", ni?.GetNodeIOXls() },
                    { "Node Executable", ni?.GetNodeModelExe() },
                    { "Node Dll",  ni?.GetNodeDll()}
                 });
        }

        public void ShutdownProject(string projectName) {
            _telemetryClient.TrackEvent("Shutdown Project", new Dictionary<string, string> { { "Project Name", projectName } });
        }

        /// <summary>
        /// Sends an event named by the caller, with no properties.
        /// </summary>
        public void GenericEvent(string eventName) {
            _telemetryClient.TrackEvent(eventName);
        }

        /// <summary>
        /// Each include flag becomes "True" or "False", while GAPs records the number of entries
        /// instead (two files give "2"). A null ao leaves every value null.
        /// </summary>
        public void CreateRunTimeArchive(ArchiveOptions ao) {
            _telemetryClient.TrackEvent("Create Runtime Archive", new Dictionary<string, string> {
            { "Include Snapshots", ao?.SnapshotFiles.ToString(CultureInfo.InvariantCulture) },
            { "Include Toolkit", ao?.ToolkitFiles.ToString(CultureInfo.InvariantCulture) },
            { "Include Legacy", ao?.LegacyFiles.ToString(CultureInfo.InvariantCulture) },
            { "Include Control Assistant", ao?.ControlAssistantFiles.ToString(CultureInfo.InvariantCulture) },
            { "Include Extra Models", ao?.ExtraModels.ToString(CultureInfo.InvariantCulture) },
            { "Include GAPs", ao?.GapFiles.Count.ToString(CultureInfo.InvariantCulture) }
            });
        }

        /// <summary>
        /// Threads that were never named give a null Thread property.
        /// </summary>
        public void UnhandledException(Exception e) {

            _telemetryClient.TrackException(e, new Dictionary<string, string> { { "Thread", Thread.CurrentThread.Name } });
        }
    }
}
