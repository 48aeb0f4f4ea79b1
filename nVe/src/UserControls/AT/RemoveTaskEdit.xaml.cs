/*
 * Shows the unique-name block only while the RemoveAll checkbox is unchecked, and rechecks this at
 * construction and on every check or uncheck.
 */
using System.Windows;
using System.Windows.Controls;

namespace nVe.UserControls.AT
{
    /// <summary>
    /// Interaction logic for RemoveTaskEdit.xaml
    /// </summary>
    public partial class RemoveTaskEdit : UserControl
    {
        public RemoveTaskEdit()
        {
            this.InitializeComponent();

            // Runs after InitializeComponent, because the named elements exist only then.
            this.UpdateControl();
        }



        private void UpdateControl()
        {
            // A null (indeterminate) IsChecked counts as false. Hidden keeps the block's layout
            // space.
            this.UniqueNameBlock.Visibility = this.RemoveAll.IsChecked.GetValueOrDefault() ? Visibility.Hidden : Visibility.Visible;
        }

        private void RemoveAll_Unchecked(object sender, RoutedEventArgs e)
        {
            this.UpdateControl();
        }

        private void RemoveAll_Checked(object sender, RoutedEventArgs e)
        {
            this.UpdateControl();
        }
    }
}
