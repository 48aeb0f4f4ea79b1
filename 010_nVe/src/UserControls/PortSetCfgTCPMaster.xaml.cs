using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for PortSetCfgTCPMaster.xaml
    /// </summary>
    public partial class PortSetCfgTCPMaster : UserControl
    {
        /// <summary>
        /// TCP master panel: setting name text above an IP list.
        /// </summary>
        public PortSetCfgTCPMaster()
        {
            InitializeComponent();
        }
    }
}
