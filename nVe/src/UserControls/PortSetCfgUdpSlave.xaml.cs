using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Communications panel of a UDP slave (DataContext: its PortSettingViewModel).
    /// </summary>
    public partial class PortSetCfgUdpSlave : UserControl
    {
        public PortSetCfgUdpSlave()
        {
            InitializeComponent();
        }
    }
}
