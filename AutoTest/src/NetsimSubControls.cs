using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AutoTest
{
  /// <summary>
  /// User control for the netsim save tunables and restore tunables operations: the node alone.
  /// </summary>
  public class NetsimSaveTunablesControl : System.Windows.Forms.UserControl {
    private System.Windows.Forms.ComboBox nceNumberCombo;
    private System.Windows.Forms.Label label3;

    public NetsimSaveTunablesControl(List<string> availableNCENumbers, string nceNumberString) {
      this.nceNumberCombo = new System.Windows.Forms.ComboBox();
      this.label3 = new System.Windows.Forms.Label();
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(5, 5);
      this.label3.Text = "Control Node Number";
      this.nceNumberCombo.Location = new System.Drawing.Point(5, 20);
      this.nceNumberCombo.Size = new System.Drawing.Size(140, 21);
      this.Controls.Add(this.nceNumberCombo);
      this.Controls.Add(this.label3);
      this.Size = new System.Drawing.Size(510, 50);
      Module1.InitNceNumberCombo(this.nceNumberCombo, availableNCENumbers, nceNumberString);
    }

    public string GetNceNumberString() {
      return this.nceNumberCombo.Text;
    }
  }

  /// <summary>
  /// User control for the netsim file conversions: the file to convert.
  /// </summary>
  public class NetsimFileConvertControl : System.Windows.Forms.UserControl {
    private string m_ProjectScriptLocation;
    private System.Windows.Forms.Label fileNameLabel;
    private Common.TextBoxAscii.TextBoxAscii fileNameTextBox;
    private System.Windows.Forms.Button browseFileNameButton;
    private string m_Filter;

    public NetsimFileConvertControl(string projectScriptLocation, string fileNameString, string filter) {
      this.m_ProjectScriptLocation = projectScriptLocation;
      this.m_Filter = filter;
      this.fileNameLabel = new System.Windows.Forms.Label();
      this.fileNameTextBox = new Common.TextBoxAscii.TextBoxAscii();
      this.browseFileNameButton = new System.Windows.Forms.Button();
      this.fileNameLabel.AutoSize = true;
      this.fileNameLabel.Location = new System.Drawing.Point(5, 5);
      this.fileNameLabel.Text = "File";
      this.fileNameTextBox.Location = new System.Drawing.Point(5, 20);
      this.fileNameTextBox.Size = new System.Drawing.Size(415, 20);
      this.fileNameTextBox.ReadOnly = true;
      this.browseFileNameButton.Location = new System.Drawing.Point(430, 18);
      this.browseFileNameButton.Text = "Select";
      this.browseFileNameButton.Click += new EventHandler(this.browseFileNameButton_Click);
      this.Controls.Add(this.fileNameLabel);
      this.Controls.Add(this.fileNameTextBox);
      this.Controls.Add(this.browseFileNameButton);
      this.Size = new System.Drawing.Size(510, 50);
      if (!String.IsNullOrEmpty(fileNameString))
        this.fileNameTextBox.Text = System.IO.Path.Combine(projectScriptLocation, fileNameString);
    }

    public string GetFileString() {
      return Module1.ConvertFullToRelative(this.fileNameTextBox.Text, this.m_ProjectScriptLocation);
    }

    private void browseFileNameButton_Click(object sender, EventArgs e) {
      OpenFileDialog openFileDialog1 = new OpenFileDialog();
      openFileDialog1.InitialDirectory = this.m_ProjectScriptLocation;
      openFileDialog1.CheckFileExists = true;
      openFileDialog1.Filter = this.m_Filter;
      openFileDialog1.RestoreDirectory = true;
      if (openFileDialog1.ShowDialog() == DialogResult.OK)
        this.fileNameTextBox.Text = openFileDialog1.FileName;
    }
  }

  /// <summary>
  /// User control for the netsim speed operation: the run speed.
  /// </summary>
  public class NetSimSpeedControl : System.Windows.Forms.UserControl {
    private System.Windows.Forms.ComboBox speedCombo;
    private System.Windows.Forms.Label label1;

    public NetSimSpeedControl(string speedString) {
      this.speedCombo = new System.Windows.Forms.ComboBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(5, 5);
      this.label1.Text = "Run Speed";
      this.speedCombo.DropDownStyle = ComboBoxStyle.DropDownList;
      this.speedCombo.Location = new System.Drawing.Point(5, 20);
      this.speedCombo.Size = new System.Drawing.Size(140, 21);
      this.speedCombo.Items.AddRange(new object[] { "<LAST_RUN_SPEED>", "QUARTER", "REAL_TIME", "2X", "3X", "4X", "6X", "8X", "FULL" });
      this.speedCombo.SelectedItem = this.speedCombo.Items.Contains(speedString) ? speedString : "REAL_TIME";
      this.Controls.Add(this.speedCombo);
      this.Controls.Add(this.label1);
      this.Size = new System.Drawing.Size(510, 50);
    }

    public string GetSpeedString() {
      return this.speedCombo.Text;
    }
  }

  /// <summary>
  /// User control for the netsim back to the future operation: the mode on or off.
  /// </summary>
  public class NetsimBackToFutureControl : System.Windows.Forms.UserControl {
    private System.Windows.Forms.CheckBox backToFutureCheckBox;

    public NetsimBackToFutureControl(bool inBackToFutureMode) {
      this.backToFutureCheckBox = new System.Windows.Forms.CheckBox();
      this.backToFutureCheckBox.AutoSize = true;
      this.backToFutureCheckBox.Location = new System.Drawing.Point(7, 5);
      this.backToFutureCheckBox.Text = "In Back To The Future mode";
      this.backToFutureCheckBox.Checked = inBackToFutureMode;
      this.Controls.Add(this.backToFutureCheckBox);
      this.Size = new System.Drawing.Size(510, 30);
    }

    public bool GetInBackToFuture() {
      return this.backToFutureCheckBox.Checked;
    }
  }
}
