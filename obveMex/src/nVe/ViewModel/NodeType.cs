namespace nVe.ViewModel
{
    /// <summary>
    /// Kind of node a file is sent to: GAP nodes take .xlsx/.dll files, model nodes an .exe.
    /// GAP is the name DlgSelectNodeViewModel uses for TYPE_GAP.
    /// </summary>
    public enum NodeType
    {
        TYPE_GAP,
        TYPE_MODEL,
        GAP = TYPE_GAP
    }
}
