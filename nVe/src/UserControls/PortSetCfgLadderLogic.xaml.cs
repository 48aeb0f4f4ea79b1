using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for PortSetCfgLadderLogic.xaml
    /// </summary>
    public partial class PortSetCfgLadderLogic : UserControl
    {
        /// <summary>
        /// Ladder-logic panel: setting name, ladder logic port and the port's IP list.
        /// </summary>
        public PortSetCfgLadderLogic()
        {
            InitializeComponent();
        }
    }
}
