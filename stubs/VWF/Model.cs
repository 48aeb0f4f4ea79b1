// Stands in for the native engine wrapper vwfLib/VWF: the managed shim (VWF_Model.vwfLibInterface)
// that raises node messages and gives the model time, and the message argument types.
using System;
using VWF.AT;

namespace VWF
{
    public class NodeMessageEventArgs : EventArgs
    {
        public uint NodeId { get; set; }
        public uint MsgKey { get; set; }
        public string MessageString { get; set; } = string.Empty;
        public int MessageInt { get; set; }
        public double MessageDbl { get; set; }
    }

    public class NodeAtMessageEventArgs : EventArgs
    {
        public uint NodeId { get; set; }
        public double Time { get; set; }
        public MessageResponseUnsafe Msg { get; set; }
    }

    /// <summary>
    /// One AutoTest task of a control node.
    /// </summary>
    public class TaskItem
    {
        public string Name { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
    }
}

namespace VWF.VWF_Model
{
    public static class vwfLibInterface
    {
        /// <summary>
        /// Raised with NodeMessageEventArgs or NodeAtMessageEventArgs.
        /// </summary>
        public static event EventHandler NodeMessageEvent;

        /// <summary>
        /// Model time in seconds.
        /// </summary>
        public static double SystemTime => Engine.ModelTime;

        internal static void Raise(EventArgs e) => NodeMessageEvent?.Invoke(null, e);
    }
}
