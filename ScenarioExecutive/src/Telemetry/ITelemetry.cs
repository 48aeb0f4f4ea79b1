using System;

namespace zenvoLin.Telemetry
{
    /// <summary>
    /// IDisposable is part of the contract, so owners must dispose implementations.
    /// </summary>
    public interface ITelemetry : IDisposable
    {
        void ProgramOpened(string programName, string theme);
        void GenericEvent(string eventName);
    }
}
