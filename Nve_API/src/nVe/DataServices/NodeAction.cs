namespace nVe.DataServices
{
    /// <summary>
    /// The view a node's tree entry opens.
    /// </summary>
    public enum NodeAction
    {
        Prop,
        Nuf,
        InSw,
        OutSw,
        XrefIn,
        XrefOut,
        IOXls,
        IPSets,
        CV,
        BP,
        Comms,
        DataLog,
        Diag,
        EgdControl,
        EgdModel,
        GoToGapSelection,
        ModbusForce,
        Misc
    }
}
