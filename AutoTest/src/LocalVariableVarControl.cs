/*
 * Shows and edits one local variable as a name and value pair in two stacked ASCII text boxes. The
 * constructor fills both boxes. GetLocalVarNameString and GetValueString return the current text,
 * including any edits the user has made since.
 */
namespace AutoTest
{
  using Common.TextBoxAscii;
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Runtime.ExceptionServices;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Summary description for LocalVariableVarControl.
  /// </summary>
  public class LocalVariableVarControl : UserControl
  {
    private Label label1;
    private TextBoxAscii valueTextBox;
    private Label param1Label;
    private TextBoxAscii localVarNameTextBox;
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public LocalVariableVarControl(
      string localVariableName,
      string valueString)
    {
      // Must run before the two assignments below, because it creates the text boxes they write
      // to.
      InitializeComponent();
      this.localVarNameTextBox.Text = localVariableName;
      this.valueTextBox.Text = valueString;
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
      this.label1 = new System.Windows.Forms.Label();
      this.valueTextBox = new TextBoxAscii();
      this.param1Label = new System.Windows.Forms.Label();
      this.localVarNameTextBox = new TextBoxAscii();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(5, 45);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(34, 13);
      this.label1.TabIndex = 117;
      this.label1.Text = "Value";
      // 
      // valueTextBox
      // 
      this.valueTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.valueTextBox.Location = new System.Drawing.Point(5, 60);
      this.valueTextBox.Name = "valueTextBox";
      this.valueTextBox.Size = new System.Drawing.Size(500, 20);
      this.valueTextBox.TabIndex = 1;
      // 
      // param1Label
      // 
      this.param1Label.AutoSize = true;
      this.param1Label.Location = new System.Drawing.Point(5, 5);
      this.param1Label.Name = "param1Label";
      this.param1Label.Size = new System.Drawing.Size(105, 13);
      this.param1Label.TabIndex = 116;
      this.param1Label.Text = "Local Variable Name";
      // 
      // localVarNameTextBox
      // 
      this.localVarNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.localVarNameTextBox.Location = new System.Drawing.Point(5, 20);
      this.localVarNameTextBox.Name = "localVarNameTextBox";
      this.localVarNameTextBox.Size = new System.Drawing.Size(500, 20);
      this.localVarNameTextBox.TabIndex = 0;
      // 
      // LocalVariableVarControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.label1);
      this.Controls.Add(this.valueTextBox);
      this.Controls.Add(this.param1Label);
      this.Controls.Add(this.localVarNameTextBox);
      this.Name = "LocalVariableVarControl";
      this.Size = new System.Drawing.Size(510, 90);
      this.Load += new System.EventHandler(this.LocalVariableVarControl_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    public string GetLocalVarNameString()
    {
      string text = this.localVarNameTextBox.Text;
      GC.KeepAlive(this);
      return text;
    }

    public string GetValueString()
    {
      string text = this.valueTextBox.Text;
      GC.KeepAlive(this);
      return text;
    }

    /// <summary>
    /// Docking to Fill on Load makes the control take the size of its parent instead of its 510 by
    /// 90 design size.
    /// </summary>
    private void LocalVariableVarControl_Load(object sender, System.EventArgs e)
    {
      this.Dock = System.Windows.Forms.DockStyle.Fill;
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // The designer container is released first. base.Dispose sits in finally, so the control is
      // still torn down if that release throws.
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
