/*
 * Carries a node's ID, its name and a VwfMsg status as one notification. All three are set by the
 * constructor and stay writable afterwards.
 */
namespace nVe.Notifications
{
    //=============================================
    // VWFNotification
    //=============================================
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
}
