/*
 * Asks what to do when a script is reset: whether to save the log, whether to clear CE switches
 * set during the test, and whether to remember these answers. The caller seeds the first two boxes
 * through the public constructor and shows the form. It then reads the check states through the
 * four getters.
 */
namespace AutoTest
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Runtime.ExceptionServices;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Summary description for ScriptEndOptions.
  /// </summary>
  public class ScriptEndOptions : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Button OK;
    private System.Windows.Forms.CheckBox SaveLog;
    private System.Windows.Forms.CheckBox ClearSwitches;
    private System.Windows.Forms.CheckBox RememberChoices;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Replaces the designer defaults, which start SaveLog and ClearSwitches checked.
    /// RememberChoices is not set here, so it starts unchecked.
    /// </summary>
    public ScriptEndOptions(
      bool save,
      bool clear)
    {
      InitializeComponent();
      SaveLog.Checked = save;
      ClearSwitches.Checked = clear;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Private, so outside code must pass both initial states.
    /// </summary>
    private ScriptEndOptions() : base()
    {
      InitializeComponent();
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

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetSaveLogState()
    {
      bool b = this.SaveLog.Checked;
      GC.KeepAlive(this);
      return b;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetClearSwitchesState()
    {
      bool c = this.ClearSwitches.Checked;
      GC.KeepAlive(this);
      return c;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetRememberChoicesState()
    {
      bool b = this.RememberChoices.Checked;
      GC.KeepAlive(this);
      return b;
    }

    /// <summary>
    /// Always the inverse of GetRememberChoicesState, for callers that keep an ask-again flag.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetAskChoicesState()
    {
      bool b = !this.RememberChoices.Checked;
      GC.KeepAlive(this);
      return b;
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptEndOptions));
      this.OK = new System.Windows.Forms.Button();
      this.SaveLog = new System.Windows.Forms.CheckBox();
      this.ClearSwitches = new System.Windows.Forms.CheckBox();
      this.RememberChoices = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // OK
      // 
      this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.OK.Location = new System.Drawing.Point(105, 81);
      this.OK.Name = "OK";
      this.OK.Size = new System.Drawing.Size(75, 23);
      this.OK.TabIndex = 3;
      this.OK.Text = "OK";
      this.OK.UseVisualStyleBackColor = true;
      this.OK.Click += new System.EventHandler(this.OK_Click);
      // 
      // SaveLog
      // 
      this.SaveLog.AutoSize = true;
      this.SaveLog.Checked = true;
      this.SaveLog.CheckState = System.Windows.Forms.CheckState.Checked;
      this.SaveLog.Location = new System.Drawing.Point(43, 12);
      this.SaveLog.Name = "SaveLog";
      this.SaveLog.Size = new System.Drawing.Size(90, 17);
      this.SaveLog.TabIndex = 0;
      this.SaveLog.Text = "Save log file?";
      this.SaveLog.UseVisualStyleBackColor = true;
      // 
      // ClearSwitches
      // 
      this.ClearSwitches.AutoSize = true;
      this.ClearSwitches.Checked = true;
      this.ClearSwitches.CheckState = System.Windows.Forms.CheckState.Checked;
      this.ClearSwitches.Location = new System.Drawing.Point(43, 35);
      this.ClearSwitches.Name = "ClearSwitches";
      this.ClearSwitches.Size = new System.Drawing.Size(213, 17);
      this.ClearSwitches.TabIndex = 1;
      this.ClearSwitches.Text = "Clear CE switches set during this test?";
      this.ClearSwitches.UseVisualStyleBackColor = true;
      // 
      // RememberChoices
      // 
      this.RememberChoices.AutoSize = true;
      this.RememberChoices.Location = new System.Drawing.Point(43, 58);
      this.RememberChoices.Name = "RememberChoices";
      this.RememberChoices.Size = new System.Drawing.Size(224, 17);
      this.RememberChoices.TabIndex = 2;
      this.RememberChoices.Text = "Remember these choice. Don\'t ask again.";
      this.RememberChoices.UseVisualStyleBackColor = true;
      // 
      // ScriptEndOptions
      // 
      this.AcceptButton = this.OK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(284, 115);
      this.ControlBox = false;
      this.Controls.Add(this.RememberChoices);
      this.Controls.Add(this.ClearSwitches);
      this.Controls.Add(this.SaveLog);
      this.Controls.Add(this.OK);
      this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ScriptEndOptions";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Reset Script Options";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    /// <summary>
    /// The OK button carries DialogResult.OK and is the AcceptButton, so a click or Enter closes
    /// the form with OK on its own.
    /// </summary>
    private void OK_Click(object sender, System.EventArgs e)
    {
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
