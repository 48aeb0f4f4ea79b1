using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace nVe.UserControls.AT
{
    /// <summary>
    /// Part of the step editors that holds the expression (DataContext: DlgATEditStepViewModel):
    /// the values V1 to V6 and the calculation that may combine them, which the view model reads
    /// into MathControlData when the step is saved.
    /// </summary>
    public class MathControlEdit : RowsPanel
    {
        public MathControlEdit()
        {
            var title = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(2) };
            title.SetBinding(TextBlock.TextProperty, new Binding("MathTitle"));
            _rows.Children.Add(title);
            for (int i = 1; i <= 6; i++)
            {
                Variable("V" + i, "MathVar" + i, "SelectV" + i + "Command");
            }
            Check("Use Calculation", "UseMath");
            Text("Calculation", "MathCalculation");
            Action("Validate Calculation", "ValidateCalculation");
        }
    }
}
