using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for PortSetCfgOpcUa.xaml
    /// </summary>
    public partial class PortSetCfgOpcUa : UserControl
    {
        /// <summary>
        /// Same layout as the EGD panel: setting name text and IP list.
        /// </summary>
        public PortSetCfgOpcUa()
        {
            InitializeComponent();
        }
    }
}
