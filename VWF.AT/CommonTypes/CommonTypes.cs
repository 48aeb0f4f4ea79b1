namespace VWF.AT.CommonTypes
{
    public class CommonTypes
    {
        /// <summary>
        /// State of the AutoTest run as the run buttons show it.
        /// </summary>
        public enum ATStatuses { Disabled, Ready, Running, Paused, ErrorRetry, Disconnected }
    }
}
