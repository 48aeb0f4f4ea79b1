using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for PortSetCfgTCPMaster.xaml
    /// </summary>
    public partial class PortSetCfgTCPMaster : UserControl
    {
        /// <summary>
        /// TCP master panel: setting name, IP address, slave address, scan rate, the default-codes
        /// option and the port's IP list.
        /// </summary>
        public PortSetCfgTCPMaster()
        {
            InitializeComponent();
        }
    }
}
