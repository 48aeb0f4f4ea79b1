using VWF;

namespace nVe.Notifications
{
    /// <summary>
    /// Carries a node's ID, name and VwfMsg status. All three properties are publicly settable, so
    /// a receiver can alter the instance it gets.
    /// </summary>
    public class VWFNotification
    {
        public VWFNotification(uint nid, string nodeName, VwfMsg.EStatus estat)
        {
            NodeID = nid;
            NodeName = nodeName;
            VWFMessage = estat;
        }
        public uint NodeID { get; set; }
        public string NodeName { get; set; }
        public VwfMsg.EStatus VWFMessage { get; set; }
    }
    /// <summary>
    /// Carries a log count. Count has a private setter, so it is read-only after construction.
    /// </summary>
    public class LogCounterNotification
    {
        #region Constructor

        public LogCounterNotification(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
        #endregion
    }

    public static class NdMsg
    {
        /// <summary>
        /// The values are implicit and run from 0 to 8 in declaration order. This makes BAD the
        /// value of default(EStatus). Inserting or reordering members changes every number after
        /// that point.
        /// </summary>
        public enum EStatus
        {
            BAD,                    // Error Code or something unexpected
            NOT_CONNECTED,            // Active but not connected to a model
            CONNECTED,                // We have successfully connected to the model
            FAILED_TO_CONNECT,        // We were told to connect but the model did not respond
            HEARTBEAT,                // The Model Node is still alive and updating
            PROJECT_LOADED,            // The project has completed its load
            PROJECT_CLOSED,            // The project has completed its shutdown
            PROJECT_CLOSING,
            DLL_UNLOADED,
            UNKNOWN, UNKNOWN_STATE = UNKNOWN, NDS_UNDEFINED = UNKNOWN   // No status reported yet
        }

        #region Attributes
        /// <summary>
        /// Message keys
        /// </summary>
        public const string TK_STATUS = "serverstatus";
        public const string TK_TIME = "servertime";

        #endregion
        #region methods
        /// <summary>
        /// Converts the node status to display text.
        /// </summary>
        /// <param name="stat">The stat.</param>
        /// <returns>NodeStatus to string</returns>
        public static string GetStat(EStatus stat)
        {
            switch (stat)
            {
                case EStatus.NOT_CONNECTED:
                    return "Not Connected";

                case EStatus.CONNECTED:
                    return "Connected";

                // HEARTBEAT shows the same text as CONNECTED, so the displayed status stays steady
                // while heartbeats arrive.
                case EStatus.HEARTBEAT:
                    return "Connected";

                case EStatus.FAILED_TO_CONNECT:
                    return "Connection Attempt Failed";

                case EStatus.PROJECT_LOADED:
                    return "Project Load Complete";

                case EStatus.PROJECT_CLOSED:
                    return "Project Close Complete";

                case EStatus.PROJECT_CLOSING:
                    return "Project Closing";

                // BAD, DLL_UNLOADED and any out-of-range value cast to EStatus all land here.
                default:
                    return "Not Yet Available";
            }
        }
        #endregion
    }
    /// <summary>
    /// Carries a node's ID, name and NdMsg status. All properties are settable after construction.
    /// </summary>
    public class ConnectionNotification
    {
        public ConnectionNotification(uint nid, string nodeName, NdMsg.EStatus estat)

        {
            NodeID = nid;
            NodeName = nodeName;
            NodeStatus = estat;
        }
        public uint NodeID { get; set; }
        public string NodeName { get; set; }
        public NdMsg.EStatus NodeStatus { get; set; }
    }

    /// <summary>
    /// Carries a node's ID and its server time as a double.
    /// </summary>
    public class TimeNotification
    {
        public TimeNotification(uint nid, double time)
        {
            NodeID = nid;
            ServerTime = time;
        }
        public uint NodeID { get; set; }
        public double ServerTime { get; set; }
    }

}
