namespace nVe.Telemetry
{
    /// <summary>
    /// Usage events of the nVe Server; ViewModelLocator picks the implementation.
    /// </summary>
    public interface ITelemetry
    {
        void ProgramOpened(string programName, string theme);
    }
}
