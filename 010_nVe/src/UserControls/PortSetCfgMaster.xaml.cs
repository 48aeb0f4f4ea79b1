using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for PortSetCfgMaster.xaml
    /// </summary>
    public partial class PortSetCfgMaster : UserControl
    {
        /// <summary>
        /// Shows only the setting name text, with no IP list.
        /// </summary>
        public PortSetCfgMaster()
        {
            InitializeComponent();
        }
    }
}
