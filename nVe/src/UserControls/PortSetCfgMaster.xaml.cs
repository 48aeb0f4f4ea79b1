using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for PortSetCfgMaster.xaml
    /// </summary>
    public partial class PortSetCfgMaster : UserControl
    {
        /// <summary>
        /// Master panel: setting name, IP address, UDP port, slave address, scan rate
        /// and the default-codes option.
        /// </summary>
        public PortSetCfgMaster()
        {
            InitializeComponent();
        }
    }
}
