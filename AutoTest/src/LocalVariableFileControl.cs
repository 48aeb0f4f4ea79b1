/*
 * Holds one local-variable file name in an editable ASCII text box, with a Select button beside
 * it. The constructor fills the box. The Select handler opens a file dialog in the project scripts
 * folder for .csv, .int or .scd files. A picked file is accepted only when its folder matches that
 * location apart from letter case, and then only its bare name is stored. GetFileNameString
 * returns whatever the box currently holds.
 */
namespace AutoTest
{
  using Common.TextBoxAscii;
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Runtime.ExceptionServices;
  using System.Runtime.InteropServices;

  public class LocalVariableFileControl : UserControl
  {
    private TextBoxAscii fileNameTextBox;
    private Button selectFileNameButton;
    private Label label2;
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    /// <summary>
    /// Folder given by the caller. The dialog opens here, and picked files are checked against it.
    /// </summary>
    private string m_ProjectScriptLocation;

    public LocalVariableFileControl(
      string projectScriptLocation,
      string fileName)
    {
      this.InitializeComponent();
      this.m_ProjectScriptLocation = projectScriptLocation;
      this.fileNameTextBox.Text = fileName;
      // GC.KeepAlive only keeps this instance reachable up to this call and changes no state.
      GC.KeepAlive(this);
    }

    private void ReleaseComponents()
    {
      IDisposable container = this.components;
      if (container != null)
      {
        container.Dispose();
      }
      GC.KeepAlive(this);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.fileNameTextBox = new TextBoxAscii();
      this.selectFileNameButton = new Button();
      this.label2 = new Label();
      this.SuspendLayout();
      // 
      // fileNameTextBox
      // 
      this.fileNameTextBox.Anchor = ((AnchorStyles) (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
      this.fileNameTextBox.Location = new Point(60, 20);
      this.fileNameTextBox.Name = "fileNameTextBox";
      this.fileNameTextBox.Size = new Size(444, 20);
      this.fileNameTextBox.TabIndex = 1;
      // 
      // selectFileNameButton
      // 
      this.selectFileNameButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      this.selectFileNameButton.Location = new Point(5, 20);
      this.selectFileNameButton.Name = "selectFileNameButton";
      this.selectFileNameButton.Size = new Size(50, 20);
      this.selectFileNameButton.TabIndex = 0;
      this.selectFileNameButton.Text = "Select";
      this.selectFileNameButton.UseVisualStyleBackColor = true;
      this.selectFileNameButton.Click += new EventHandler(this.selectFileNameButton_Click);
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new Point(5, 5);
      this.label2.Name = "label2";
      this.label2.Size = new Size(124, 13);
      this.label2.TabIndex = 306;
      this.label2.Text = "Local Variable File Name";
      // 
      // LocalVariableFileControl
      // 
      this.AutoScaleDimensions = new SizeF(6f, 13f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add((Control) this.fileNameTextBox);
      this.Controls.Add((Control) this.selectFileNameButton);
      this.Controls.Add((Control) this.label2);
      this.Name = "LocalVariableFileControl";
      this.Size = new Size(510, 90);
      this.Load += new EventHandler(this.LocalVariableFileControl_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    public string GetFileNameString()
    {
      string text = this.fileNameTextBox.Text;
      GC.KeepAlive(this);
      return text;
    }

    private void LocalVariableFileControl_Load(object sender, EventArgs e)
    {
      this.Dock = DockStyle.Fill;
    }

    private void selectFileNameButton_Click(object sender, EventArgs e)
    {
      OpenFileDialog openFileDialog = new OpenFileDialog();
      openFileDialog.FileName = ((TextBox) this.fileNameTextBox).Text;
      openFileDialog.InitialDirectory = this.m_ProjectScriptLocation;
      openFileDialog.Title = "Select Local Variable File from current Project Scripts folder";
      // Off, so the user can enter the name of a file that does not exist yet.
      openFileDialog.CheckFileExists = false;
      openFileDialog.Filter = "Variable Files (*.csv;*.int;*.scd)|*.csv;*.int;*.scd";
      openFileDialog.RestoreDirectory = true;
      if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        string fileName = openFileDialog.FileName;
        string safeFileName = openFileDialog.SafeFileName;
        // Cuts the bare name off the full path to get its folder. Example: for
        // "C:\Proj\Scripts\vars.csv" and "vars.csv" the index is 16, and Substring(0, 15) gives
        // "C:\Proj\Scripts" without the trailing separator.
        int num = fileName.LastIndexOf(safeFileName);
        string str1 = ((string) fileName).Substring(0, num - 1);
        string str2 = openFileDialog.InitialDirectory.ToUpper();
        // Both sides are upper-cased, so only letter case may differ. Otherwise the folder must
        // equal the InitialDirectory text character for character.
        if (str1.ToUpper() != str2)
        {
          MessageBox.Show("File must be in the current Project Scripts folder. \nFile not selected.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        else
        {
          // Only the bare name is kept, so callers get a name relative to the scripts folder.
          this.fileNameTextBox.Text = safeFileName;
        }
      }
      GC.KeepAlive(this);
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        try
        {
          ReleaseComponents();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }
  }
}
