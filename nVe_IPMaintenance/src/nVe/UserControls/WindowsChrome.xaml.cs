using System.Windows;
using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for WindowsChrome.xaml
    /// </summary>
    public partial class WindowsChrome : UserControl
    {
        /// <summary>
        /// The buttons raise SystemCommands, which only act if the hosting window binds handlers
        /// for them.
        /// </summary>
        public WindowsChrome()
        {
            InitializeComponent();
        }
    }
}
