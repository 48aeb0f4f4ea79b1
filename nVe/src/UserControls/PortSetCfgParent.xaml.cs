using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for PortSetCfgParent.xaml
    /// </summary>
    public partial class PortSetCfgParent : UserControl
    {

        /// <summary>
        /// Shows the parent caption in bold; PortSetCfgParentNoBold is the regular-weight
        /// counterpart.
        /// </summary>
        public PortSetCfgParent()
        {
            InitializeComponent();
        }

    }
}
