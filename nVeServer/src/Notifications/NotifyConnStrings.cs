/*
 * Defines the payload types passed around as notifications: node connection status, server time,
 * log counts, a view-wrapping flag and a generic content-plus-label message. NdMsg pairs a status
 * enumeration with GetStat, which turns a status into display text, and two token strings. Each
 * payload is set through its constructor. MessageBase adds optional sender and target references,
 * which the generic message leaves unset.
 */
namespace nVe.Notifications
{
    //====================================================================
    // NdMsg
    //   Node [connection] message enumeration
    //====================================================================
    public static class NdMsg
    {
        /// <summary>
        /// BAD is pinned to 0, so a default or uninitialised EStatus value reads as BAD. The rest
        /// count up from 1 in declaration order.
        /// </summary>
        public enum EStatus
        { BAD = 0,
            NOT_CONNECTED,
            CONNECTED,
            FAILED_TO_CONNECT,
            HEARTBEAT,
            PROJECT_LOADED,
            PROJECT_CLOSED,
            PROJECT_CLOSING,
            DLL_UNLOADED
        }

        /// <summary>
        /// Fixed token strings kept beside the status enumeration. Both are compile-time constants,
        /// so their values are copied into any assembly that reads them.
        /// </summary>
        public const string TK_STATUS = "serverstatus";
        public const string TK_TIME   = "servertime";
        /// <summary>
        /// Maps a status to user-facing text. HEARTBEAT shares CONNECTED's "Connected". Any status
        /// without its own case (BAD, DLL_UNLOADED, or a cast integer outside the enum) falls to
        /// "Not Yet Available"; for example, GetStat((EStatus)42) returns that default.
        /// </summary>
        public static string GetStat(EStatus stat)
        {
            string ret;
            switch (stat)
            {
                case EStatus.NOT_CONNECTED:
                    ret = "Not Connected";
                    break;
                case EStatus.CONNECTED:
                    ret = "Connected";
                    break;
                case EStatus.HEARTBEAT:
                    ret = "Connected";
                    break;
                case EStatus.FAILED_TO_CONNECT:
                    ret = "Connection Attempt Failed";
                    break;
                case EStatus.PROJECT_LOADED:
                    ret = "Project Load Complete";
                    break;
                case EStatus.PROJECT_CLOSED:
                    ret = "Project Close Complete";
                    break;
                case EStatus.PROJECT_CLOSING:
                    ret = "Project Closing";
                    break;
                default:
                    ret = "Not Yet Available";
                    break;
            }
            return ret;
        }
    }

    //=============================================
    // ConnectionNotification
    //=============================================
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

    //=============================================
    // TimeNotification
    //=============================================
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

    //=============================================
    // LogCounterNotification
    //=============================================

    public class LogCounterNotification
    {
        /// <summary>
        /// Count has a private setter, so it is fixed once the notification is built.
        /// </summary>
        public LogCounterNotification(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
    }

    //=============================================
    // Generic MessageBase
    //=============================================
    public class MessageBase
    {
        public MessageBase()
        {
        }

        public MessageBase(object sender)
        {
            Sender = sender;
        }

        /// <summary>
        /// Chains to the sender constructor first, so both Sender and Target end up set.
        /// </summary>
        public MessageBase(object sender, object target)
            : this(sender)
        {
            Target = target;
        }

        public object Sender { get; protected set; }
        public object Target { get; protected set; }
    }

    //=============================================
    // Generic NotificationMessage
    //   This definition will allow for a generic messaging
    //     which will eliminate the creation of a notifier with every message type
    //=============================================
    public sealed class NotificationMessage<T> : MessageBase
    {
        /// <summary>
        /// Uses MessageBase's parameterless constructor, so Sender and Target stay null. The
        /// content and its label string are the only data carried.
        /// </summary>
        public NotificationMessage(T content, string notification)
        {
            Content = content;
            Notification = notification;
        }

        public T Content { get; }
        public string Notification { get; }
    }

    /// <summary>
    /// With no access modifier the class is internal to its assembly. WrapNufViews is fixed at
    /// construction.
    /// </summary>
    class NufWrapNotify
    {
        public const string TK_WRAP_NUF = "wrapnufview";

        public NufWrapNotify(bool wrapNufViews)
        {
            WrapNufViews = wrapNufViews;
        }

        public bool WrapNufViews { get; private set; }
    }
}
