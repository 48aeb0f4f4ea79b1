/*
 * Implements the same telemetry interface as the Application Insights version, but every method
 * does nothing. A caller can hold this object wherever telemetry is expected, and it sends no
 * events, keeps no state, and needs no setup.
 */
using nVe.DataServices;
using System;

namespace nVe.Telemetry {
    public class NullTelemetry : ITelemetry, IDisposable {
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Nothing is held, so disposing has nothing to release and sends no close event.
        /// </summary>
        protected virtual void Dispose(bool disposing) {

        }

        public void NewProjectCreated(string projectName) {
            
        }

        public void NveLicensed(string licenseLevel, string expirationDate) {
            
        }

        public void ProjectOpened(string projectName) {
            
        }

        public void ProjectNodeAdded(string nodeName) {
            
        }

        public void ProjectClosed(string projectName) {
            
        }

        public void ShutdownNodeError(int numberOfNodes) {
            
        }

        /// <summary>
        /// Exceptions passed here are dropped, so none reach any telemetry store.
        /// </summary>
        public void UnhandledException(Exception e) {
            
        }

        public void LoadProject(string projectName, int numberOfNodes, bool hasCustomImage, string licenseLevel) {
            
        }
        public void LoadNode(NodeItem ni) {
            
        }

        public void ShutdownProject(string projectName) {
            
        }

        public void GenericEvent(string eventName) {
            
        }

        public void CreateRunTimeArchive(ArchiveOptions ao) {
            
        }

        public void NVeOpened(string theme, string licenseLevel, string expirationDate, bool softwareOnlyGraphics) {
            
        }
    }
}
