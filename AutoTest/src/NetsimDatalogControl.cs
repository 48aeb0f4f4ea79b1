using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AutoTest
{
	public partial class NetsimDatalogControl
	{
		public NetsimDatalogControl(List<string> availableNCENumbers, string projectScriptLocation, string nceNumberString,
			string datalogCmdString, string fileString, string datalogRateString, bool withTimeZero, bool noCat,
			bool noField, bool commentOnly, string overwriteString)
		{
			InitializeComponent();
			m_ProjectScriptLocation = projectScriptLocation;
			Module1.InitNceNumberCombo(nceNumberCombo, availableNCENumbers, nceNumberString);
			if (!String.IsNullOrEmpty(fileString))
			{
				fileNameTextBox.Text = System.IO.Path.Combine(projectScriptLocation, fileString);
			}
			// The rates are whole milliseconds.
			logRateCombo.Items.AddRange(new object[] { "1", "5", "10", "20", "40", "80", "160", "1000" });
			logRateCombo.Text = String.IsNullOrEmpty(datalogRateString) ? "5" : datalogRateString;
			timeZeroCheckBox.Checked = withTimeZero;
			noCatCheckBox.Checked = noCat;
			noFieldCheckBox.Checked = noField;
			commentOnlyCheckBox.Checked = commentOnly;
			overwriteExistingCombo.Items.AddRange(new object[] { "YES", "NO" });
			overwriteExistingCombo.SelectedItem = (overwriteString == "NO") ? "NO" : "YES";
			commandCombo.Items.AddRange(new object[] { "CONFIGURE", "START", "STOP" });
			commandCombo.SelectedItem = commandCombo.Items.Contains(datalogCmdString) ? datalogCmdString : "CONFIGURE";
		}

		/// <summary>
		/// Only CONFIGURE takes a file, a rate and the file options; START and STOP take the node
		/// alone.
		/// </summary>
		private void commandCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			bool configure = (commandCombo.Text == "CONFIGURE");
			foreach (Control c in new Control[] { fileNameTextBox, selectFileNameButton, logRateCombo, timeZeroCheckBox,
				noCatCheckBox, noFieldCheckBox, commentOnlyCheckBox, overwriteExistingCombo })
			{
				c.Enabled = configure;
			}
		}

		private void selectFileNameButton_Click(object sender, EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.InitialDirectory = m_ProjectScriptLocation;
			dlg.FileName = fileNameTextBox.Text;
			dlg.Title = "Select Data Log file";
			dlg.OverwritePrompt = false;
			dlg.RestoreDirectory = true;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				fileNameTextBox.Text = dlg.FileName;
			}
		}
	}
}
