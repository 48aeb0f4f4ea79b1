/*
 * Lets the user name a snapshot, either typed in or picked through a file dialog, and choose
 * whether switch values are included. Construction builds the designer controls, then fills in the
 * starting name, the checkbox state and the folder the dialog opens in. The Browse handler writes
 * the chosen file's name, without its extension, back into the text box, and the getters read the
 * current text and checkbox state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Common.TextBoxAscii;

namespace AutoTest
{
	public class LoadControl : UserControl
	{
		string m_ProjectScriptLocation;
		
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox loadSwitchesCheckBox;
        private System.Windows.Forms.Button browseSnapshotNameButton;
        private TextBoxAscii snapshotNameTextBox;
		private System.ComponentModel.Container components = null;

		public LoadControl(string projectScriptLocation, string snapshotNameString, bool loadSwitches, bool showLoadSwitches)
		{
			InitializeControl(projectScriptLocation, snapshotNameString, loadSwitches, showLoadSwitches);
		}

		public void InitializeControl(string projectScriptLocation, string snapshotNameString, bool loadSwitches, bool showLoadSwitches)
		{
			InitializeComponent();

			m_ProjectScriptLocation = projectScriptLocation;
			snapshotNameTextBox.Text = snapshotNameString;
			loadSwitchesCheckBox.Checked = loadSwitches;
			// Hiding the checkbox keeps its checked value, so GetLoadSwitches still returns the
			// value passed in.
			loadSwitchesCheckBox.Visible = showLoadSwitches;
		}

		private void InitializeComponent()
		{
            this.snapshotNameTextBox = new TextBoxAscii();
            this.browseSnapshotNameButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.loadSwitchesCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();

            // snapshotNameTextBox
            //
            this.snapshotNameTextBox.Anchor =
                AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.snapshotNameTextBox.Location = new System.Drawing.Point(60, 20);
            this.snapshotNameTextBox.Name = "snapshotNameTextBox";
            this.snapshotNameTextBox.Size = new System.Drawing.Size(444, 20);
            this.snapshotNameTextBox.TabIndex = 1;

            // browseSnapshotNameButton
            //
            this.browseSnapshotNameButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.browseSnapshotNameButton.Location = new System.Drawing.Point(5, 20);
            this.browseSnapshotNameButton.Name = "browseSnapshotNameButton";
            this.browseSnapshotNameButton.Size = new System.Drawing.Size(50, 20);
            this.browseSnapshotNameButton.TabIndex = 0;
            this.browseSnapshotNameButton.Text = "Browse";
            this.browseSnapshotNameButton.UseVisualStyleBackColor = true;
            this.browseSnapshotNameButton.Click +=
                new EventHandler(this.browseSnapshotNameButton_Click);

            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 5);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 13);
            this.label2.TabIndex = 303;
            this.label2.Text = "Snapshot Name";

            // loadSwitchesCheckBox
            //
            this.loadSwitchesCheckBox.AutoSize = true;
            this.loadSwitchesCheckBox.Location = new System.Drawing.Point(5, 45);
            this.loadSwitchesCheckBox.Name = "loadSwitchesCheckBox";
            this.loadSwitchesCheckBox.Size = new System.Drawing.Size(131, 17);
            this.loadSwitchesCheckBox.TabIndex = 2;
            this.loadSwitchesCheckBox.Text = "Include Switch Values";
            this.loadSwitchesCheckBox.UseVisualStyleBackColor = true;

            // LoadControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.loadSwitchesCheckBox);
            this.Controls.Add(this.snapshotNameTextBox);
            this.Controls.Add(this.browseSnapshotNameButton);
            this.Controls.Add(this.label2);
            this.Name = "LoadControl";
            this.Size = new System.Drawing.Size(510, 65);
            this.Load += new System.EventHandler(this.LoadControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
		}

		private void browseSnapshotNameButton_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog fileDlg = new OpenFileDialog();
			fileDlg.FileName = snapshotNameTextBox.Text;
			fileDlg.InitialDirectory = m_ProjectScriptLocation;
			fileDlg.Title = "Select Snapshot filename from CE debug folder";
			fileDlg.CheckFileExists = true;
			// The trailing wildcard also admits extensions that continue past .nsi.
			fileDlg.Filter = "Snapshot files (*.nsi*)|*.nsi*";
			fileDlg.RestoreDirectory = true;
			fileDlg.AddExtension = false;
			DialogResult status = fileDlg.ShowDialog();
			if(status == DialogResult.OK)
			{
				// Keeps only the bare name: picking "run1.nsi" finds ".nsi" at index 4 and leaves
				// "run1". The folder is dropped because only SafeFileName is used.
				string extension = new FileInfo(fileDlg.SafeFileName).Extension;
				int extensionStartIndex = fileDlg.SafeFileName.LastIndexOf(extension);
				if(extensionStartIndex > -1)
				{
					snapshotNameTextBox.Text = fileDlg.SafeFileName.Remove(extensionStartIndex);
				}
				else
				{
					snapshotNameTextBox.Text = fileDlg.SafeFileName;
				}
			}
		}

		public string GetSnapshotNameString()
		{
			return snapshotNameTextBox.Text;
		}

		public bool GetLoadSwitches()
		{
			return loadSwitchesCheckBox.Checked;
		}


		private void LoadControl_Load(object sender, System.EventArgs e)
		{
			this.Dock = DockStyle.Fill;
		}

		protected override void Dispose( bool disposing )
		{
			try
			{
				if(disposing)
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
