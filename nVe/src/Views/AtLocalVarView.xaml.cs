using System.Windows;

namespace nVe.Views
{
    /// <summary>
    /// Window listing the AutoTest local variables (AtLocalVarViewModel).
    /// </summary>
    public partial class AtLocalVarView : Window
    {
        public AtLocalVarView()
        {
            InitializeComponent();
        }
    }
}
