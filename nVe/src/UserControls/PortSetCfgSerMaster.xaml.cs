using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for PortSetCfgSerMaster.xaml
    /// </summary>
    public partial class PortSetCfgSerMaster : UserControl
    {
        /// <summary>
        /// Serial master panel: setting name, serial port, baud, parity, data and stop bits, slave
        /// address, scan rate and the default-codes option.
        /// </summary>
        public PortSetCfgSerMaster()
        {
            InitializeComponent();
        }
    }
}
