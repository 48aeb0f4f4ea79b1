using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Communications panel of a port setting the node file does not describe correctly (DataContext: its PortSettingViewModel).
    /// </summary>
    public partial class PortSetCfgErr : UserControl
    {
        public PortSetCfgErr()
        {
            InitializeComponent();
        }
    }
}
