/*
 * When loaded, the control moves the caret to the end of tbIO's text, scrolls it into view and
 * focuses the box.
 */
using System.Windows;
using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlNodeProperties.xaml
    /// </summary>
    public partial class UserControlNodeProperties : UserControl
    {

        public UserControlNodeProperties()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded( object sender, RoutedEventArgs e )
        {

            // Text.Length places the caret after the last character.
            tbIO.CaretIndex = tbIO.Text.Length;
            tbIO.ScrollToEnd();
            tbIO.Focus();
        }
    }
}
