using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Communications panel of a TCP ServLink (DataContext: its PortSettingViewModel).
    /// </summary>
    public partial class PortSetCfgTCPServLink : UserControl
    {
        public PortSetCfgTCPServLink()
        {
            InitializeComponent();
        }
    }
}
