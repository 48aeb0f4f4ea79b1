/*
 * Implements the telemetry interface with methods that do nothing, so callers can record events
 * unconditionally when nothing should be sent.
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
        }

        public void GenericEvent(string eventName)
        {
            
        }

        public void ObveMexOpened(string theme)
        {
            
        }
    }
}
