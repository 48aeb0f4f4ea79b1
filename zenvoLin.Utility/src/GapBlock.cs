namespace zenvoLin.Utility
{
    /// <summary>
    /// The user description fields of a GAP block.
    /// </summary>
    public class GapBlockDescription
    {
        public string Description { get; set; } = string.Empty;
        public string Units { get; set; } = string.Empty;
        public string Group { get; set; } = string.Empty;
        public string Usage { get; set; } = string.Empty;
    }

    /// <summary>
    /// A GAP block: "Category.Block" name, block type, IN value and description.
    /// </summary>
    public class GapBlock
    {
        public string CatBlock { get; set; } = string.Empty;
        public string BlockType { get; set; } = string.Empty;
        public string Input { get; set; } = string.Empty;
        public GapBlockDescription Description { get; set; } = new GapBlockDescription();
    }

    /// <summary>
    /// The GAP version to use; GapBest takes GAP4 when installed, else GAP3.
    /// </summary>
    public enum GapType
    {
        Gap3,
        Gap4,
        GapBest
    }
}
