using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Communications panel of a TCP slave (DataContext: its PortSettingViewModel).
    /// </summary>
    public partial class PortSetCfgTCPSlave : UserControl
    {
        public PortSetCfgTCPSlave()
        {
            InitializeComponent();
        }
    }
}
