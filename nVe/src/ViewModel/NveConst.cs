namespace nVe.ViewModel
{
    /// <summary>
    /// One shared instance exposes the keys as properties.
    /// </summary>
    public static class NveConst
    {
        public static NveConst_ ConstVals { get; } = new NveConst_();
    }

    /// <summary>
    /// Key names and yes/no values used in project INI settings. Changing a string means settings
    /// saved under the old key are no longer matched.
    /// </summary>
    public class NveConst_
    {
        /// <summary>
        /// Project INI constants
        /// </summary>
        public string VWFS_TRUE { get; } = "yes";
        public string VWFS_FALSE { get; } = "no";

        /// <summary>
        /// One key per severity flag of the log view.
        /// </summary>
        public string VWFS_LOGS_SHOW_ERR { get; } = "showlogserr";  // Show Errors in Log
        public string VWFS_LOGS_SHOW_WAR { get; } = "showlogswrn";  // Show Warnings in Log
        public string VWFS_LOGS_SHOW_NOT { get; } = "showlogsnot";  // Show Notices in Log
        public string VWFS_LOGS_SHOW_INF { get; } = "showlogsinf";  // Show Information in Log
        public string VWFS_LOGS_SHOW_DBG { get; } = "showlogsdbg";  // Show Debug in Log

        public string VWFS_PRJ_RUN_FSP { get; } = "runatfullsp";
        public string VWFS_PRJ_VALIDATE_SS { get; } = "validate_ss";
        public string VWFS_PRJ_START_PAUSED { get; } = "start_paused";
        public string VWFS_PRJ_START_AT_COMMS { get; } = "start_at_comms";
        public string VWFS_PRJ_WELCOME_IMAGE { get; } = "welcome_image";
        public string VWFS_PRJ_AT_PATH { get; } = "at_path";
        public string VWFS_PRJ_NOTES { get; } = "notes";
        public string VWFS_OPEN_PRJ_NOTES { get; } = "open_notes_at_launch";

    }
}
