/*
 * Implements ITelemetry with methods that do nothing, for runs where no events should be sent;
 * Dispose only suppresses finalization.
 */
using System;

namespace nVe.Telemetry
{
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
