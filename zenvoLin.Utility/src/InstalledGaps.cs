namespace VWF
{
    /// <summary>
    /// Which GAP versions are installed: one bit for GAP3 and one for GAP4. The nVe program and
    /// GapApiMethods name the same values differently, so each name is an alias.
    /// </summary>
    public enum InstalledGaps
    {
        Neither = 0,
        None = 0,
        NO_GAPS = 0,
        Gap3Only = 1,
        Gap3 = 1,
        Gap4Only = 2,
        Gap4 = 2,
        Both = 3,
        GapBoth = 3,
        All = 3
    }
}
