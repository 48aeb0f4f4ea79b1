/*
 * Three WinForms user controls that edit the parameters of netsim test steps: six IP strings, a TC
 * file with an error action, or an override-mode flag, each with a control node number. Each
 * constructor builds the child controls, fills them from the strings it is passed through the
 * Module1 helpers, and disposes the base control if any of that setup throws. Callers then read
 * the edited values back through the Get methods. Dispose releases the components container before
 * the base control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AutoTest {
  /// <summary>
  /// Node number combo and six IP text boxes; values are written only by the constructor and read
  /// back by the six getters.
  /// </summary>
  public class NetsimSetIpControl : System.Windows.Forms.UserControl {
    private System.Windows.Forms.ComboBox nceNumberCombo;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label1;
    private Common.TextBoxAscii.TextBoxAscii ip2TextBox;
    private System.Windows.Forms.Label param1Label;
    private Common.TextBoxAscii.TextBoxAscii ip1TextBox;
    private System.Windows.Forms.Label label2;
    private Common.TextBoxAscii.TextBoxAscii ip3TextBox;
    private System.Windows.Forms.Label label4;
    private Common.TextBoxAscii.TextBoxAscii ip4TextBox;
    private System.Windows.Forms.Label label5;
    private Common.TextBoxAscii.TextBoxAscii ip6TextBox;
    private System.Windows.Forms.Label label6;
    private Common.TextBoxAscii.TextBoxAscii ip5TextBox;
    private System.ComponentModel.Container components;

    /// <summary>
    /// If setup throws, success stays false and the finally block disposes the partly built control
    /// before the exception propagates; on success the caller owns the control and must dispose it.
    /// </summary>
    public NetsimSetIpControl(List<string> availableNCENumbers, string nceNumberString, string ip_1, string ip_2,
      string ip_3, string ip_4, string ip_5, string ip_6) {
      bool success = false;
      try {
        this.InitializeComponent();
        // InitializeComponent must run first, because the combo and text boxes are null until it
        // creates them.
        Module1.InitNceNumberCombo(this.nceNumberCombo, availableNCENumbers, nceNumberString);
        this.ip1TextBox.Text = ip_1;
        this.ip2TextBox.Text = ip_2;
        this.ip3TextBox.Text = ip_3;
        this.ip4TextBox.Text = ip_4;
        this.ip5TextBox.Text = ip_5;
        this.ip6TextBox.Text = ip_6;
        // GC.KeepAlive keeps this control reachable until this point.
        GC.KeepAlive(this);
        success = true;
      }
      finally {
        if (!success)
          base.Dispose(true);
      }
    }

    /// <summary>
    /// Called only from Dispose(true); the null check covers a control whose components container
    /// was never created.
    /// </summary>
    private void DisposeComponents() {
      System.ComponentModel.Container container = this.components;
      if (container != null)
        container.Dispose();
      GC.KeepAlive(this);
    }

    private void InitializeComponent() {
      this.nceNumberCombo = new System.Windows.Forms.ComboBox();
      this.label3 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.ip2TextBox = new Common.TextBoxAscii.TextBoxAscii();
      this.param1Label = new System.Windows.Forms.Label();
      this.ip1TextBox = new Common.TextBoxAscii.TextBoxAscii();
      this.label2 = new System.Windows.Forms.Label();
      this.ip3TextBox = new Common.TextBoxAscii.TextBoxAscii();
      this.label4 = new System.Windows.Forms.Label();
      this.ip4TextBox = new Common.TextBoxAscii.TextBoxAscii();
      this.label5 = new System.Windows.Forms.Label();
      this.ip6TextBox = new Common.TextBoxAscii.TextBoxAscii();
      this.label6 = new System.Windows.Forms.Label();
      this.ip5TextBox = new Common.TextBoxAscii.TextBoxAscii();
      this.SuspendLayout();
      this.nceNumberCombo.FormattingEnabled = true;
      this.nceNumberCombo.Location = new System.Drawing.Point(5, 20);
      this.nceNumberCombo.Name = "nceNumberCombo";
      this.nceNumberCombo.Size = new System.Drawing.Size(140, 21);
      this.nceNumberCombo.TabIndex = 0;
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(5, 5);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(61, 13);
      this.label3.TabIndex = 169;
      this.label3.Text = "Control Node Number";
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(5, 85);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(26, 13);
      this.label1.TabIndex = 173;
      this.label1.Text = "IP 2";
      this.ip2TextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.ip2TextBox.Location = new System.Drawing.Point(5, 100);
      this.ip2TextBox.Name = "ip2TextBox";
      this.ip2TextBox.Size = new System.Drawing.Size(500, 20);
      this.ip2TextBox.TabIndex = 2;
      this.param1Label.AutoSize = true;
      this.param1Label.Location = new System.Drawing.Point(5, 45);
      this.param1Label.Name = "param1Label";
      this.param1Label.Size = new System.Drawing.Size(26, 13);
      this.param1Label.TabIndex = 172;
      this.param1Label.Text = "IP 1";
      this.ip1TextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.ip1TextBox.Location = new System.Drawing.Point(5, 60);
      this.ip1TextBox.Name = "ip1TextBox";
      this.ip1TextBox.Size = new System.Drawing.Size(500, 20);
      this.ip1TextBox.TabIndex = 1;
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(5, 125);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(26, 13);
      this.label2.TabIndex = 175;
      this.label2.Text = "IP 3";
      this.ip3TextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.ip3TextBox.Location = new System.Drawing.Point(5, 140);
      this.ip3TextBox.Name = "ip3TextBox";
      this.ip3TextBox.Size = new System.Drawing.Size(500, 20);
      this.ip3TextBox.TabIndex = 3;
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(5, 165);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(26, 13);
      this.label4.TabIndex = 177;
      this.label4.Text = "IP 4";
      this.ip4TextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.ip4TextBox.Location = new System.Drawing.Point(5, 180);
      this.ip4TextBox.Name = "ip4TextBox";
      this.ip4TextBox.Size = new System.Drawing.Size(500, 20);
      this.ip4TextBox.TabIndex = 4;
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(5, 245);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(26, 13);
      this.label5.TabIndex = 181;
      this.label5.Text = "IP 6";
      this.ip6TextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.ip6TextBox.Location = new System.Drawing.Point(5, 260);
      this.ip6TextBox.Name = "ip6TextBox";
      this.ip6TextBox.Size = new System.Drawing.Size(500, 20);
      this.ip6TextBox.TabIndex = 6;
      this.label6.AutoSize = true;
      this.label6.Location = new System.Drawing.Point(5, 205);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(26, 13);
      this.label6.TabIndex = 179;
      this.label6.Text = "IP 5";
      this.ip5TextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.ip5TextBox.Location = new System.Drawing.Point(5, 220);
      this.ip5TextBox.Name = "ip5TextBox";
      this.ip5TextBox.Size = new System.Drawing.Size(500, 20);
      this.ip5TextBox.TabIndex = 5;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.label5);
      this.Controls.Add(this.ip6TextBox);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.ip5TextBox);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.ip4TextBox);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.ip3TextBox);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.ip2TextBox);
      this.Controls.Add(this.param1Label);
      this.Controls.Add(this.ip1TextBox);
      this.Controls.Add(this.nceNumberCombo);
      this.Controls.Add(this.label3);
      this.Name = "NetsimSetIpControl";
      this.Size = new System.Drawing.Size(510, 291);
      this.Load += new System.EventHandler(this.NetsimSetIpControl_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Returns the text exactly as typed, with no trimming or address checks; a blank field comes
    /// back as it was left.
    /// </summary>
    public string GetIp1String() {
      string str = this.ip1TextBox.Text;
      GC.KeepAlive(this);
      return str;
    }

    public string GetIp2String() {
      string str = this.ip2TextBox.Text;
      GC.KeepAlive(this);
      return str;
    }

    public string GetIp3String() {
      string str = this.ip3TextBox.Text;
      GC.KeepAlive(this);
      return str;
    }

    public string GetIp4String() {
      string str = this.ip4TextBox.Text;
      GC.KeepAlive(this);
      return str;
    }

    public string GetIp5String() {
      string str = this.ip5TextBox.Text;
      GC.KeepAlive(this);
      return str;
    }

    public string GetIp6String() {
      string str = this.ip6TextBox.Text;
      GC.KeepAlive(this);
      return str;
    }

    /// <summary>
    /// Docking to fill lets the control size to its host, and the right-anchored text boxes stretch
    /// with its width.
    /// </summary>
    private void NetsimSetIpControl_Load(object sender, EventArgs e) {
      this.Dock = DockStyle.Fill;
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing) {
      // The try/finally ensures base.Dispose(true) still runs if disposing the container throws;
      // the finalizer path (disposing false) only runs the base disposal.
      if (disposing) {
        try {
          this.DisposeComponents();
        }
        finally { base.Dispose(true); }
      } else {
        base.Dispose(false);
      }
    }
  }

  /// <summary>
  /// User control for netsim read tc operation
  /// </summary>
  public class NetsimReadTcControl : System.Windows.Forms.UserControl {
    /// <summary>
    /// Base directory used to turn incoming relative file names into full paths, as the browse
    /// dialog's fallback folder, and to turn the full path back into a relative one in
    /// GetFileString.
    /// </summary>
    private string m_ProjectScriptLocation;
    private System.Windows.Forms.Label fileNameLabel;
    private Common.TextBoxAscii.TextBoxAscii fileNameTextBox;
    private System.Windows.Forms.ComboBox nceNumberCombo;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.ComboBox errorActCombo;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Button browseFileNameButton;
    private System.ComponentModel.Container components;

    public NetsimReadTcControl(List<string> availableNCENumbers, string projectScriptLocation,
      string nceNumberString, string fileNameString, string errorActString)
      : base() {
      bool success = false;
      try {
        this.InitializeControl(availableNCENumbers, projectScriptLocation,
            nceNumberString, fileNameString, errorActString);
        success = true;
      }
      finally {
        if (!success) base.Dispose(true);
      }
    }

    private void InitializeControl(List<string> availableNCENumbers,
      string projectScriptLocation, string nceNumberString,
      string fileNameString, string errorActString) {

      this.InitializeComponent();

      Module1.InitNceNumberCombo(this.nceNumberCombo, availableNCENumbers, nceNumberString);

      this.m_ProjectScriptLocation = projectScriptLocation;
      // A null or empty name leaves the box empty. For example, location C:\proj and name tc\a.tc
      // combine to C:\proj\tc\a.tc, and FullName normalizes segments such as "..". A rooted name
      // is returned unchanged by Path.Combine. If FileInfo rejects the path, the combined path is
      // shown as is. Path.Combine sits outside the try, so an exception from it reaches the
      // constructor's cleanup.
      if (!String.IsNullOrEmpty(fileNameString)) {
        string fullPath = System.IO.Path.Combine(this.m_ProjectScriptLocation, fileNameString);
        try {
          System.IO.FileInfo fileInfo = new System.IO.FileInfo(fullPath);
          this.fileNameTextBox.Text = fileInfo.FullName;
        } catch (Exception) {
          this.fileNameTextBox.Text = fullPath; 
        }

      }
      Module1.InitErrorActionCombo(this.errorActCombo, errorActString);
      GC.KeepAlive(this);
    }

    private void DisposeComponents() {
      System.ComponentModel.Container container = this.components;
      if (container != null)
        container.Dispose();
      GC.KeepAlive(this);
    }

    private void InitializeComponent() {
      this.fileNameLabel = new System.Windows.Forms.Label();
      this.fileNameTextBox = new Common.TextBoxAscii.TextBoxAscii();
      this.nceNumberCombo = new System.Windows.Forms.ComboBox();
      this.label3 = new System.Windows.Forms.Label();
      this.errorActCombo = new System.Windows.Forms.ComboBox();
      this.label8 = new System.Windows.Forms.Label();
      this.browseFileNameButton = new System.Windows.Forms.Button();
      this.SuspendLayout();
      this.fileNameLabel.AutoSize = true;
      this.fileNameLabel.Location = new System.Drawing.Point(7, 55);
      this.fileNameLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.fileNameLabel.Name = "fileNameLabel";
      this.fileNameLabel.Size = new System.Drawing.Size(30, 17);
      this.fileNameLabel.TabIndex = 345;
      this.fileNameLabel.Text = "File";
      this.fileNameTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.fileNameTextBox.Location = new System.Drawing.Point(81, 74);
      this.fileNameTextBox.Margin = new System.Windows.Forms.Padding(4);
      this.fileNameTextBox.Name = "fileNameTextBox";
      this.fileNameTextBox.ReadOnly = true;
      this.fileNameTextBox.Size = new System.Drawing.Size(579, 22);
      this.fileNameTextBox.TabIndex = 2;
      this.nceNumberCombo.FormattingEnabled = true;
      this.nceNumberCombo.Location = new System.Drawing.Point(7, 25);
      this.nceNumberCombo.Margin = new System.Windows.Forms.Padding(4);
      this.nceNumberCombo.Name = "nceNumberCombo";
      this.nceNumberCombo.Size = new System.Drawing.Size(185, 24);
      this.nceNumberCombo.TabIndex = 0;
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(7, 6);
      this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(80, 17);
      this.label3.TabIndex = 343;
      this.label3.Text = "Control Node Number";
      this.errorActCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.errorActCombo.FormattingEnabled = true;
      this.errorActCombo.Location = new System.Drawing.Point(7, 123);
      this.errorActCombo.Margin = new System.Windows.Forms.Padding(4);
      this.errorActCombo.Name = "errorActCombo";
      this.errorActCombo.Size = new System.Drawing.Size(149, 24);
      this.errorActCombo.TabIndex = 3;
      this.label8.AutoSize = true;
      this.label8.Location = new System.Drawing.Point(7, 105);
      this.label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(83, 17);
      this.label8.TabIndex = 347;
      this.label8.Text = "Error Action";
      this.browseFileNameButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.browseFileNameButton.Location = new System.Drawing.Point(7, 74);
      this.browseFileNameButton.Margin = new System.Windows.Forms.Padding(4);
      this.browseFileNameButton.Name = "browseFileNameButton";
      this.browseFileNameButton.Size = new System.Drawing.Size(67, 25);
      this.browseFileNameButton.TabIndex = 1;
      this.browseFileNameButton.Text = "Browse";
      this.browseFileNameButton.UseVisualStyleBackColor = true;
      this.browseFileNameButton.Click += new System.EventHandler(this.browseFileNameButton_Click);
      this.AutoScaleDimensions = new System.Drawing.SizeF(8f, 16f);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.browseFileNameButton);
      this.Controls.Add(this.errorActCombo);
      this.Controls.Add(this.label8);
      this.Controls.Add(this.fileNameLabel);
      this.Controls.Add(this.fileNameTextBox);
      this.Controls.Add(this.nceNumberCombo);
      this.Controls.Add(this.label3);
      this.Margin = new System.Windows.Forms.Padding(4);
      this.Name = "NetsimReadTcControl";
      this.Size = new System.Drawing.Size(680, 209);
      this.Load += new System.EventHandler(this.NetsimReadTcControl_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Returns the combo's Text rather than its selected item, so text typed into the editable
    /// combo is returned as well.
    /// </summary>
    public string GetNceNumberString() {
      string str = this.nceNumberCombo.Text;
      GC.KeepAlive(this);
      return str;
    }

    /// <summary>
    /// errorActCombo is a DropDownList, so this returns either a listed item or an empty string
    /// when nothing is selected.
    /// </summary>
    public string GetErrorActString() {
      string str = this.errorActCombo.Text;
      GC.KeepAlive(this);
      return str;
    }

    /// <summary>
    /// The text box holds a full path; converting it against the same base directory reverses the
    /// Combine done at construction.
    /// </summary>
    public string GetFileString() {
      string projectScriptLocation = this.m_ProjectScriptLocation;
      string str = Module1.ConvertFullToRelative(this.fileNameTextBox.Text, projectScriptLocation);
      GC.KeepAlive(this);
      return str;
    }

    private void NetsimReadTcControl_Load(object sender, EventArgs e) {
      this.Dock = DockStyle.Fill;
    }

    /// <summary>
    /// The text box is read-only, so this dialog is the only way the user changes the file;
    /// cancelling leaves the current path unchanged.
    /// </summary>
    private void browseFileNameButton_Click(object sender, EventArgs e) {
      OpenFileDialog openFileDialog1 = new OpenFileDialog();
      openFileDialog1.FileName = this.fileNameTextBox.Text;
      // File.Exists is false for an empty or missing path, so the dialog then opens in the project
      // script folder. It also falls back to that folder if reading the directory throws.
      if (System.IO.File.Exists(openFileDialog1.FileName)) {
        try {
          System.IO.FileInfo fileInfo = new System.IO.FileInfo(openFileDialog1.FileName);
          openFileDialog1.InitialDirectory = fileInfo.Directory.ToString();
        } catch (Exception) {
          openFileDialog1.InitialDirectory = this.m_ProjectScriptLocation;
        }
      } else openFileDialog1.InitialDirectory = this.m_ProjectScriptLocation;
      openFileDialog1.Title = "Select TC file";
      openFileDialog1.CheckFileExists = true;
      // The *.tc* pattern matches any extension that begins with .tc, such as .tc or .tcx.
      openFileDialog1.Filter = "Tunable files (*.tc*)|*.tc*";
      // RestoreDirectory resets the process current directory after the dialog closes, so browsing
      // does not change how other relative paths resolve.
      openFileDialog1.RestoreDirectory = true;
      openFileDialog1.AddExtension = false;
      if (openFileDialog1.ShowDialog() == DialogResult.OK) {
        this.fileNameTextBox.Text = openFileDialog1.FileName;
      }
      GC.KeepAlive(this);
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing) {
      if (disposing) {
        try {
          this.DisposeComponents();
        }
        finally { base.Dispose(true); }
      } else {
        base.Dispose(false);
      }
    }
  }

  /// <summary>
  /// Node number combo plus one check box for the override-mode flag, set by the constructor and
  /// read back by the two getters.
  /// </summary>
  public class NetsimOverrideRangeControl : System.Windows.Forms.UserControl {
    private System.Windows.Forms.ComboBox nceNumberCombo;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.CheckBox overrideRangeCheckBox;
    private System.ComponentModel.Container components;

    public NetsimOverrideRangeControl(List<string> availableNCENumbers, string nceNumberString,
      bool inOverrideRangeMode) {
      bool success = false;
      try {
        this.InitializeControl(availableNCENumbers, nceNumberString, inOverrideRangeMode);
        success = true;
      }
      finally {
        if (!success)
          base.Dispose(true);
      }
    }

    private void InitializeControl(List<string> availableNCENumbers, string nceNumberString,
      bool inOverrideRangeMode) {
      this.InitializeComponent();
      this.overrideRangeCheckBox.Checked = inOverrideRangeMode;
      Module1.InitNceNumberCombo(this.nceNumberCombo, availableNCENumbers, nceNumberString);
      GC.KeepAlive(this);
    }

    private void DisposeComponents() {
      System.ComponentModel.Container container = this.components;
      if (container != null)
        container.Dispose();
      GC.KeepAlive(this);
    }

    private void InitializeComponent() {
      this.nceNumberCombo = new System.Windows.Forms.ComboBox();
      this.label3 = new System.Windows.Forms.Label();
      this.overrideRangeCheckBox = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      this.nceNumberCombo.FormattingEnabled = true;
      this.nceNumberCombo.Location = new System.Drawing.Point(5, 20);
      this.nceNumberCombo.Name = "nceNumberCombo";
      this.nceNumberCombo.Size = new System.Drawing.Size(140, 21);
      this.nceNumberCombo.TabIndex = 0;
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(5, 5);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(69, 13);
      this.label3.TabIndex = 345;
      this.label3.Text = "Control Node Number";
      this.overrideRangeCheckBox.AutoSize = true;
      this.overrideRangeCheckBox.Location = new System.Drawing.Point(7, 45);
      this.overrideRangeCheckBox.Name = "overrideRangeCheckBox";
      this.overrideRangeCheckBox.Size = new System.Drawing.Size(149, 17);
      this.overrideRangeCheckBox.TabIndex = 1;
      this.overrideRangeCheckBox.Text = "In Tunable Override mode";
      this.overrideRangeCheckBox.UseVisualStyleBackColor = true;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.overrideRangeCheckBox);
      this.Controls.Add(this.nceNumberCombo);
      this.Controls.Add(this.label3);
      this.Name = "NetsimOverrideRangeControl";
      this.Size = new System.Drawing.Size(510, 65);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    public string GetNceNumberString() {
      string str = this.nceNumberCombo.Text;
      GC.KeepAlive(this);
      return str;
    }

    /// <summary>
    /// Returns the check box state, which starts as the inOverrideRangeMode value passed to the
    /// constructor.
    /// </summary>
    public bool GetInOverrideRange() {
      bool flag = this.overrideRangeCheckBox.Checked;
      GC.KeepAlive(this);
      return flag;
    }

    /// <summary>
    /// Same disposal order as the other controls: the container first, then the base control, even
    /// if the first step throws.
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing) {
      if (disposing) {
        try {
          this.DisposeComponents();
        }
        finally { base.Dispose(true); }
      } else {
        base.Dispose(false);
      }
    }
  }

}
