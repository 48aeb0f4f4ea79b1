using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for PortSetCfgSerSlave.xaml
    /// </summary>
    public partial class PortSetCfgSerSlave : UserControl
    {
        /// <summary>
        /// Serial slave panel: setting name, serial port, baud, parity, data and stop bits, and mode.
        /// </summary>
        public PortSetCfgSerSlave()
        {
            InitializeComponent();
        }
    }
}
