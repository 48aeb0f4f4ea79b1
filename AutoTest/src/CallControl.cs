/*
 * A Windows Forms control for picking a sub-script by name and showing its parameters as
 * Parameter/Value rows in a grid that users cannot add to, delete from or sort. Typing a name and
 * choosing one from the sorted list both run the same selection handler. The control owns a native
 * parameter block, which Dispose releases through ReleaseResources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;
using System.Runtime.ExceptionServices;

namespace AutoTest
{
   public partial class CallControl : UserControl
   {
      /// <summary>
      /// Native parameter block for the current call. It belongs to this control and is freed in
      /// ReleaseResources.
      /// </summary>
      unsafe std.bi* m_CurrentCallParameters = null;

      private System.Windows.Forms.Label param1Label;
      private System.Windows.Forms.ComboBox subScriptNameCombo;
      private System.Windows.Forms.Button branchToSubScriptButton;
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.DataGridView paramListDataGridView;
      private System.Windows.Forms.DataGridViewTextBoxColumn parameterColumn;
      private System.Windows.Forms.DataGridViewTextBoxColumn valueColumn;
      private System.ComponentModel.Container components = null;
      
      public CallControl()
      {
         InitializeComponent();
      }

      unsafe void ReleaseResources()
      {
         if (components != null)
         {
            components.Dispose();
         }

         // ataa runs on the block before delete frees its memory. The size passed to delete must
         // be sizeof(std.bi).
         if (this.m_CurrentCallParameters != null)
         {
            Module1.ataa(m_CurrentCallParameters);
            Module1.delete(this.m_CurrentCallParameters, (uint)sizeof(std.bi));
            // Clearing the pointer makes a second call skip the native cleanup.
            this.m_CurrentCallParameters = null;
         }
      }

      /// <summary>
      /// Layout is suspended and the grid held in BeginInit until all properties are set, so the
      /// layout runs once at the end.
      /// </summary>
      private void InitializeComponent()
      {
         this.param1Label = new System.Windows.Forms.Label();
         this.subScriptNameCombo = new System.Windows.Forms.ComboBox();
         this.branchToSubScriptButton = new System.Windows.Forms.Button();
         this.label1 = new System.Windows.Forms.Label();
         this.paramListDataGridView = new System.Windows.Forms.DataGridView();
         this.parameterColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
         this.valueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
         ((System.ComponentModel.ISupportInitialize)(this.paramListDataGridView)).BeginInit();
         this.SuspendLayout();

         this.param1Label.AutoSize = true;
         this.param1Label.Location = new System.Drawing.Point(5, 5);
         this.param1Label.Name = "param1Label";
         this.param1Label.Size = new System.Drawing.Size(87, 13);
         this.param1Label.TabIndex = 110;
         this.param1Label.Text = "Sub-Script Name";

         this.subScriptNameCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.subScriptNameCombo.FormattingEnabled = true;
         this.subScriptNameCombo.Location = new System.Drawing.Point(5, 20);
         this.subScriptNameCombo.Name = "subScriptNameCombo";
         this.subScriptNameCombo.Size = new System.Drawing.Size(331, 21);
         this.subScriptNameCombo.Sorted = true;
         this.subScriptNameCombo.TabIndex = 0;
         this.subScriptNameCombo.SelectedIndexChanged += new System.EventHandler(this.subScriptNameCombo_SelectedIndexChanged);
         this.subScriptNameCombo.TextUpdate += new System.EventHandler(this.subScriptNameCombo_TextUpdate);

         this.branchToSubScriptButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.branchToSubScriptButton.Location = new System.Drawing.Point(361, 20);
         this.branchToSubScriptButton.Name = "branchToSubScriptButton";
         this.branchToSubScriptButton.Size = new System.Drawing.Size(116, 20);
         this.branchToSubScriptButton.TabIndex = 1;
         this.branchToSubScriptButton.Text = "Branch to Sub-Script";
         this.branchToSubScriptButton.UseVisualStyleBackColor = true;
         this.branchToSubScriptButton.Click += new System.EventHandler(this.branchToSubScriptButton_Click);

         this.label1.AutoSize = true;
         this.label1.Location = new System.Drawing.Point(5, 45);
         this.label1.Name = "label1";
         this.label1.Size = new System.Drawing.Size(74, 13);
         this.label1.TabIndex = 203;
         this.label1.Text = "Parameter List";

         this.paramListDataGridView.AllowUserToAddRows = false;
         this.paramListDataGridView.AllowUserToDeleteRows = false;
         this.paramListDataGridView.AllowUserToResizeRows = false;
         this.paramListDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.paramListDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
         this.paramListDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
         this.paramListDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.parameterColumn,
            this.valueColumn});
         this.paramListDataGridView.Location = new System.Drawing.Point(5, 60);
         this.paramListDataGridView.Name = "paramListDataGridView";
         this.paramListDataGridView.RowHeadersVisible = false;
         this.paramListDataGridView.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
         this.paramListDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
         this.paramListDataGridView.Size = new System.Drawing.Size(491, 405);
         this.paramListDataGridView.TabIndex = 2;

         this.parameterColumn.HeaderText = "Parameter";
         this.parameterColumn.Name = "parameterColumn";
         this.parameterColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;

         this.valueColumn.HeaderText = "Value";
         this.valueColumn.Name = "valueColumn";
         this.valueColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;

         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.paramListDataGridView);
         this.Controls.Add(this.label1);
         this.Controls.Add(this.branchToSubScriptButton);
         this.Controls.Add(this.subScriptNameCombo);
         this.Controls.Add(this.param1Label);
         this.Name = "CallControl";
         this.Size = new System.Drawing.Size(510, 475);
         this.Load += new System.EventHandler(this.CallControl_Load);
         ((System.ComponentModel.ISupportInitialize)(this.paramListDataGridView)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      /// <summary>
      /// Reads the combo's Text, so a typed name that is not in the list is returned as typed.
      /// </summary>
      public string GetsubScriptName()
      {
         string sn = subScriptNameCombo.Text;

         return sn;
      }

      private void subScriptNameCombo_TextUpdate(object sender, EventArgs e)
      {
         // Editing the name by typing is treated the same as picking it from the list, so the
         // parameter list stays in step with the text that was typed.
         subScriptNameCombo_SelectedIndexChanged(sender, e);
      }

      private void CallControl_Load(object sender, EventArgs e)
      {
         // Docking with Fill on Load makes the control take its parent's client area instead of
         // the designed 510 by 475 size.
         this.Dock = System.Windows.Forms.DockStyle.Fill;
      }

      /// <summary>
      /// The native block is freed before base.Dispose runs; the attribute makes sure the base
      /// dispose still happens if that native cleanup fails.
      /// </summary>
      [HandleProcessCorruptedStateExceptions()]
      protected unsafe override void Dispose( bool disposing )
      {
         // Only an explicit Dispose releases the components and the native block; the finalizer
         // path goes straight to the base class.
         if( disposing )
         {
            try
            {
               this.ReleaseResources();
            }
            finally
            {
               base.Dispose(disposing);
            }
         }
         else
         {
            base.Dispose(disposing);
         }
      }
   }
}
