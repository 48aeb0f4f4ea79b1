using System.Windows.Controls;

namespace nVe.UserControls.AT
{
    /// <summary>
    /// Part of the VERIFY step editors that holds the math operation. The editors' code reads
    /// nothing from it yet.
    /// </summary>
    public class MathControlEdit : UserControl
    {
    }
}
