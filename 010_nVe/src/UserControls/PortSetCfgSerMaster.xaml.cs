using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for PortSetCfgSerMaster.xaml
    /// </summary>
    public partial class PortSetCfgSerMaster : UserControl
    {
        /// <summary>
        /// Serial master panel: only the setting name text, with no IP list.
        /// </summary>
        public PortSetCfgSerMaster()
        {
            InitializeComponent();
        }
    }
}
