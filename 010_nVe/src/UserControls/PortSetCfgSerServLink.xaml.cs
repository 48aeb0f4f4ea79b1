using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for PortSetCfgSerServLink.xaml
    /// </summary>
    public partial class PortSetCfgSerServLink : UserControl
    {
        /// <summary>
        /// Holds only a setting name text block declared in XAML.
        /// </summary>
        public PortSetCfgSerServLink()
        {
            InitializeComponent();
        }
    }
}
