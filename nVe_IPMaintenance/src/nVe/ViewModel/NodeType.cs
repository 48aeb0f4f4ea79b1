namespace nVe.ViewModel
{
    /// <summary>
    /// These values match the interface type numbers reported in the adapter's Type field.
    /// </summary>
    internal enum IPAdapterType_T
    {
        UnknownOrOther = 1,
        Ethernet = 6,
        Tokenring = 9,
        FDDI = 15,
        PPP = 23,
        Loopback = 24,
        SLIP = 28
    }

    /// <summary>
    /// Bit-flag values matching the native NetBIOS node types.
    /// </summary>
    internal enum NodeType_T
    {
        //
        // Summary:
        //     Node uses only broadcast
        Broadcast = 1,
        PeerToPeer = 2,
        Mixed = 4,
        Hybrid = 8
    }

    /// <summary>
    /// Tells which list action is still allowed for adapter cards.
    /// </summary>
    public enum NodeType
    {
        //
        // Summary:
        //     Next card can be added to list
        CanAdd = 0,
        //
        // Summary:
        //     Last card can be deleted from list
        CanDelete,
        //
        // Summary:
        //     Can't add or remove any more cards
        None
    }
}
