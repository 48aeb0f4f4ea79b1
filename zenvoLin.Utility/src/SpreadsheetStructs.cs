namespace zenvoLin.Utility.Spreadsheet
{
    /// <summary>
    /// Which GAP description parts go into a spreadsheet description.
    /// </summary>
    public struct UseStruct
    {
        public bool UseDescription { get; set; }
        public bool UseUnits { get; set; }
        public bool UseGroup { get; set; }
        public bool UseUsage { get; set; }
        public bool UseChannelNumber { get; set; }
    }

    /// <summary>
    /// Which columns must match for an existing spreadsheet row to be carried over.
    /// </summary>
    public struct MustMatchStruct
    {
        public bool MustMatchDescription { get; set; }
        public bool MustMatchBlockName { get; set; }
        public bool MustMatchCategory { get; set; }
        public bool MustMatchGroup { get; set; }
        public bool MustMatchUnits { get; set; }
        public bool MustMatchUsage { get; set; }
    }
}
