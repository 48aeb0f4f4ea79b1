/*
 * Lets the user pick a control number from a drop-down filled from the caller's list, starting on
 * the current selection. Apply closes the form with DialogResult.Yes and Cancel with
 * DialogResult.Cancel. Enter and Escape trigger the same buttons. GetNceNumber returns the combo
 * box text.
 */
namespace AutoTest
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Collections.Generic;
  using System.Runtime.ExceptionServices;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Summary description for SelectControlNumber.
  /// </summary>
  public class SelectControlNumber : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Button cancelBtn;
    private System.Windows.Forms.Button applyBtn;
    private System.Windows.Forms.ComboBox comboBoxControlNum;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    /// <summary>
    /// Holds the list passed to the constructor. The drop-down items are copied from it one by one.
    /// </summary>
    private List<string> m_availableNCENumbers;

    public SelectControlNumber(
      string currentSelection,
      List<string> availableNCENumbers)
    {
      InitializeComponent();
      this.m_availableNCENumbers = availableNCENumbers;
      // A null list throws in the foreach below. An empty list leaves the drop-down empty.
      this.comboBoxControlNum.Items.Clear();
      foreach (string availableNceNumber in availableNCENumbers)
      {
        this.comboBoxControlNum.Items.Add(availableNceNumber);
      }

      // Set as text, so a current selection that is not in the list still shows.
      this.comboBoxControlNum.Text = currentSelection;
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
      this.cancelBtn = new System.Windows.Forms.Button();
      this.applyBtn = new System.Windows.Forms.Button();
      this.comboBoxControlNum = new System.Windows.Forms.ComboBox();
      this.SuspendLayout();
      // 
      // cancelBtn
      // 
      this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelBtn.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.cancelBtn.Location = new System.Drawing.Point(158, 35);
      this.cancelBtn.Name = "cancelBtn";
      this.cancelBtn.Size = new System.Drawing.Size(66, 23);
      this.cancelBtn.TabIndex = 7;
      this.cancelBtn.Text = "Cancel";
      this.cancelBtn.UseVisualStyleBackColor = true;
      // 
      // applyBtn
      // 
      this.applyBtn.DialogResult = System.Windows.Forms.DialogResult.Yes;
      this.applyBtn.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.applyBtn.Location = new System.Drawing.Point(158, 6);
      this.applyBtn.Name = "applyBtn";
      this.applyBtn.Size = new System.Drawing.Size(66, 23);
      this.applyBtn.TabIndex = 6;
      this.applyBtn.Text = "Apply";
      this.applyBtn.UseVisualStyleBackColor = true;
      // 
      // comboBoxControlNum
      // 
      this.comboBoxControlNum.FormattingEnabled = true;
      this.comboBoxControlNum.Location = new System.Drawing.Point(12, 12);
      this.comboBoxControlNum.Name = "comboBoxControlNum";
      this.comboBoxControlNum.Size = new System.Drawing.Size(121, 21);
      this.comboBoxControlNum.TabIndex = 8;
      // 
      // SelectControlNumber
      // 
      this.AcceptButton = this.applyBtn;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.cancelBtn;
      this.ClientSize = new System.Drawing.Size(239, 61);
      this.Controls.Add(this.comboBoxControlNum);
      this.Controls.Add(this.cancelBtn);
      this.Controls.Add(this.applyBtn);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SelectControlNumber";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Select Control Number";
      this.ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// Returns the edit text rather than a list item. The combo box keeps its default editable
    /// style, so a value typed by the user comes back exactly as typed.
    /// </summary>
    public string GetNceNumber()
    {
      string text = this.comboBoxControlNum.Text;
      GC.KeepAlive(this);
      return text;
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
