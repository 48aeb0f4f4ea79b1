using nVe.DataServices;
using System;

namespace nVe.Telemetry {
    /// <summary>
    /// What nVe reports; ApplicationInsightsTelemetry sends it, NullTelemetry drops it.
    /// </summary>
    public interface ITelemetry : IDisposable {
        void NVeOpened(string theme, string licenseLevel, string expirationDate, bool softwareOnlyGraphics);
        void NewProjectCreated(string projectName);
        void NveLicensed(string licenseLevel, string expirationDate);
        void ProjectNodeAdded(string nodeName);
        void ShutdownNodeError(int numberOfNodes);
        void UnhandledException(Exception e);
        void LoadProject(string projectName, int numberOfNodes, bool hasCustomImage, string licenseLevel);
        void LoadNode(NodeItem ni);
        void ShutdownProject(string projectName);
        void GenericEvent(string eventName);
        void CreateRunTimeArchive(ArchiveOptions ao);
    }
}
