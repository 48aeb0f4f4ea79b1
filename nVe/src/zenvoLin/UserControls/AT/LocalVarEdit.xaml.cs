/*
 * Switches the editor between two layouts based on VariableTypeCB. "FILE" shows FileBlock and
 * collapses VarBlock and ValBlock, and any other choice does the reverse. The switch runs once at
 * construction and again on each selection change.
 */
using System.Windows;
using System.Windows.Controls;

namespace zenvoLin.UserControls.AT
{
    /// <summary>
    /// Interaction logic for LocalVarEdit.xaml
    /// </summary>
    public partial class LocalVarEdit : UserControl
    {
        public LocalVarEdit()
        {
            InitializeComponent();
            UpdateOptions();
        }

        private void UpdateOptions()
        {
            // With nothing selected, the three blocks keep whatever visibility they already had.
            if (VariableTypeCB.SelectedItem != null)
            {
                VarBlock.Visibility = VariableTypeCB.SelectedItem.Equals("FILE") ? Visibility.Collapsed : Visibility.Visible;
                ValBlock.Visibility = VariableTypeCB.SelectedItem.Equals("FILE") ? Visibility.Collapsed : Visibility.Visible;

                FileBlock.Visibility = VariableTypeCB.SelectedItem.Equals("FILE") ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void VariableTypeCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateOptions();
        }
    }
}
