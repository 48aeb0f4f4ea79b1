using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Communications panel of a UDP master (DataContext: its PortSettingViewModel).
    /// </summary>
    public partial class PortSetCfgUdpMaster : UserControl
    {
        public PortSetCfgUdpMaster()
        {
            InitializeComponent();
        }
    }
}
