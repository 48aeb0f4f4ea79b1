namespace zenvoLin.ViewModel
{
    /// <summary>
    /// Columns of the configuration workbook's first sheet, one scenario a row below the header:
    /// title, description (the tooltip) and a non-empty Instructor cell for instructor-only rows.
    /// </summary>
    public enum ScenarioExecutiveConfigColumns { Title, Description, Instructor }
}
