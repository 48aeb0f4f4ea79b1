using VWF;

namespace nVe.ViewModel
{
    /// <summary>
    /// A node log message waiting to be shown in the status bar for TimeOutSec seconds.
    /// </summary>
    public class StatusMessage
    {
        public string NodeName { get; set; }
        public string Message { get; set; }
        public double TimeOutSec { get; set; }
        public EnLogLevel Level { get; set; }
        public EnLogType Type { get; set; }
    }
}
