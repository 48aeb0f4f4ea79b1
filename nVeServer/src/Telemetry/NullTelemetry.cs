namespace nVe.Telemetry
{
    /// <summary>
    /// Used while a debugger is attached: records nothing.
    /// </summary>
    public class NullTelemetry : ITelemetry
    {
        public void ProgramOpened(string programName, string theme)
        {
            // No-op.
        }
    }
}
