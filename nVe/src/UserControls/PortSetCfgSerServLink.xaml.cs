using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for PortSetCfgSerServLink.xaml
    /// </summary>
    public partial class PortSetCfgSerServLink : UserControl
    {
        /// <summary>
        /// Serial ServLink panel: setting name, serial port, baud and the link status.
        /// </summary>
        public PortSetCfgSerServLink()
        {
            InitializeComponent();
        }
    }
}
