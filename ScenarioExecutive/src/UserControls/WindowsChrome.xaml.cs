using System.Windows.Controls;

namespace zenvoLin.UserControls
{
    /// <summary>
    /// Title bar of the borderless windows; its buttons raise SystemCommands that the hosting
    /// window binds.
    /// </summary>
    public partial class WindowsChrome : UserControl
    {
        public WindowsChrome()
        {
            InitializeComponent();
        }
    }
}
