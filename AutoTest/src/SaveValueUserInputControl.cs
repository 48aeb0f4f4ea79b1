/*
 * Holds one prompt text box, seeded from the constructor argument and read back by
 * GetUserPromptString.
 */
using System;
using System.Windows.Forms;

namespace AutoTest
{
    public partial class SaveValueUserInputControl : UserControl
    {
        public SaveValueUserInputControl(string userPromptString)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the text box.
            this.userPromptTextBox.Text = userPromptString;
        }

        public string GetUserPromptString()
        {
            return this.userPromptTextBox.Text;
        }

        private void SaveValueUserInputControl_Load(object sender, EventArgs e)
        {
            this.Dock = DockStyle.Fill;
        }
    }
}
