using System;

namespace nVe.Telemetry
{
    /// <summary>
    /// Usage events of obveMex. App disposes the registered instance when the main window closes.
    /// </summary>
    public interface ITelemetry : IDisposable
    {
        void ObveMexOpened(string theme);
        void GenericEvent(string eventName);
    }
}
