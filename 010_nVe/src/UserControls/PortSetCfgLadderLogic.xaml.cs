using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for PortSetCfgLadderLogic.xaml
    /// </summary>
    public partial class PortSetCfgLadderLogic : UserControl
    {
        /// <summary>
        /// Ladder-logic panel: setting name text and an IP list, both declared in XAML.
        /// </summary>
        public PortSetCfgLadderLogic()
        {
            InitializeComponent();
        }
    }
}
