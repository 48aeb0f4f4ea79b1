/*
 * Shows or hides the option sections of a data-log command editor to match the command picked in a
 * combo box. It applies once after construction and again whenever the selection changes.
 */
using System.Windows.Controls;
using System.Windows;

namespace nVe.UserControls.AT
{
    /// <summary>
    /// Логика взаимодействия для NetsimDataLogEdit.xaml
    /// </summary>
    public partial class NetsimDataLogEdit : UserControl
    {
        public NetsimDataLogEdit()
        {
            InitializeComponent();
            UpdateOptions();
        }

        private void UpdateOptions()
        {
            if (DLCommand.SelectedItem != null)
            {
                // CONFIGURE shows the options and rate, START adds the overwrite choice, and every
                // command but STOP keeps the file browser. So STOP hides all four blocks.
                ConfigOptions.Visibility = DLCommand.SelectedItem.Equals("CONFIGURE") ? Visibility.Visible : Visibility.Collapsed;
                ConfigRate.Visibility = DLCommand.SelectedItem.Equals("CONFIGURE") ? Visibility.Visible : Visibility.Collapsed;
                FileBrowseBlock.Visibility = !DLCommand.SelectedItem.Equals("STOP") ? Visibility.Visible : Visibility.Collapsed;
                OverwriteBlock.Visibility = DLCommand.SelectedItem.Equals("START") ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void DLCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateOptions();
        }
    }
}
