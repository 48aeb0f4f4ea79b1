using System;

namespace zenvoLin.Telemetry
{
    /// <summary>
    /// Used while a debugger is attached: nothing is recorded.
    /// </summary>
    public class NullTelemetry : ITelemetry, IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Do nothing.
        }

        public void GenericEvent(string eventName)
        {
            // No-op.
        }

        public void ProgramOpened(string programName, string theme)
        {
            // No-op.
        }
    }
}
