using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Caption buttons of the borderless windows. They raise SystemCommands, which the hosting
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
