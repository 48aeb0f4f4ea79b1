using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for PortSetCfgSerSlave.xaml
    /// </summary>
    public partial class PortSetCfgSerSlave : UserControl
    {
        /// <summary>
        /// Serial slave panel with just the setting name text block.
        /// </summary>
        public PortSetCfgSerSlave()
        {
            InitializeComponent();
        }
    }
}
