using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for PortSetCfgEgd.xaml
    /// </summary>
    public partial class PortSetCfgEgd : UserControl
    {
        /// <summary>
        /// Shows a setting name and an IP list, both declared in XAML.
        /// </summary>
        public PortSetCfgEgd()
        {
            InitializeComponent();
        }
    }
}
