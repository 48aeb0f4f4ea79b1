/*
 * Blank auto-sized user control with no inputs or logic.
 */
using System.Windows.Forms;

namespace AutoTest
{
    public partial class SaveValueModelTimeControl : UserControl
    {
        public SaveValueModelTimeControl()
        {
            InitializeComponent();
        }
    }
}
