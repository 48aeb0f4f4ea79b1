using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for PortSetCfgParentNoBold.xaml
    /// </summary>
    public partial class PortSetCfgParentNoBold : UserControl
    {
        /// <summary>
        /// Shows the parent caption at regular weight; PortSetCfgParent shows it bold.
        /// </summary>
        public PortSetCfgParentNoBold()
        {
            InitializeComponent();
        }
    }
}
