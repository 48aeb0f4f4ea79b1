/*
 * Modal end-of-script box that shows a status message with OK and Reset Test buttons. The caller
 * reads the answer from DialogResult: OK for OK, Ignore for Reset Test.
 */
namespace AutoTest
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Runtime.ExceptionServices;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Summary description for ScriptDoneDlg.
  /// </summary>
  public class ScriptDoneDlg : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonReset;

    ///  <summary>
    ///  Required designer variable.
    ///  </summary>
    private System.ComponentModel.Container components = null;
    private System.Windows.Forms.Label ScriptStatus;

    /// <summary>
    /// Leaves the status label at its design text "label1". The other constructor replaces it with
    /// the given message.
    /// </summary>
    public ScriptDoneDlg() : base()
    {
      InitializeComponent();
    }

    public ScriptDoneDlg(
      string message) : base()
    {
      InitializeComponent();
      ScriptStatus.Text = message;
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

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonReset = new System.Windows.Forms.Button();
      this.ScriptStatus = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // buttonOK
      // 
      this.buttonOK.Location = new System.Drawing.Point(154, 53);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 2;
      this.buttonOK.Text = "OK";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // buttonReset
      // 
      this.buttonReset.Location = new System.Drawing.Point(46, 53);
      this.buttonReset.Name = "buttonReset";
      this.buttonReset.Size = new System.Drawing.Size(75, 23);
      this.buttonReset.TabIndex = 1;
      this.buttonReset.Text = "Reset Test";
      this.buttonReset.UseVisualStyleBackColor = true;
      this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
      // 
      // ScriptStatus
      // 
      this.ScriptStatus.AutoSize = true;
      this.ScriptStatus.Location = new System.Drawing.Point(12, 21);
      this.ScriptStatus.Name = "ScriptStatus";
      this.ScriptStatus.Size = new System.Drawing.Size(35, 13);
      this.ScriptStatus.TabIndex = 0;
      this.ScriptStatus.Text = "label1";
      // 
      // ScriptDoneDlg
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(274, 86);
      this.ControlBox = false;
      this.Controls.Add(this.ScriptStatus);
      this.Controls.Add(this.buttonReset);
      this.Controls.Add(this.buttonOK);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ScriptDoneDlg";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "AT Script Complete";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    private void buttonOK_Click(object sender, System.EventArgs e)
    {
      // Setting DialogResult on a form shown with ShowDialog closes it and returns this value to
      // the caller.
      this.DialogResult = System.Windows.Forms.DialogResult.OK;
    }

    private void buttonReset_Click(object sender, System.EventArgs e)
    {
      // Ignore is the value that tells the caller Reset Test was chosen.
      this.DialogResult = System.Windows.Forms.DialogResult.Ignore;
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
