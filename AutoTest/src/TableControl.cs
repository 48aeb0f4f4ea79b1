/*
 * A WinForms user control that collects the settings of one table step: control node number,
 * override type, unique name, an X value source, a Y value destination, and the interpolate and
 * read-from-file options. Public getters hand these values to the caller. The table itself comes
 * either from a TableDataControl or from m_TableData, chosen by the read-from-file box. Ticking
 * time as X replaces the X text with a fixed description and keeps the typed source in a field,
 * which the getter returns and unticking restores. Picking a node refreshes both text boxes'
 * autocomplete lists from m_ValueSelector, and disposing frees the native table buffer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Common.TextBoxAscii;
using Ookii.Dialogs.WinForms;
using std;

namespace AutoTest
{
    public partial class TableControl : UserControl
    {
        private Label labelOvrdType;

        private ComboBox ovrdTypeCombo;

        private Label label1;

        private ComboBox nceNumberCombo;

        private Label label3;

        private CheckBox readTableFromFileCheckBox;

        private CheckBox interpolateCheckBox;

        private CheckBox useTimeForXCheckBox;

        private TextBoxAscii xValueSourceTextBox;

        private Button selectXValueButton;

        private Label label2;

        private Label xValueSourceType;

        private TextBoxAscii yValueDestTextBox;

        private Button selectYValueButton;

        private Label label4;

        private Label yValueDestType;

        private SplitContainer splitContainer1;

        private ComboBox comboBoxUniqueName;

        private ContextMenuStrip contextMenuStripGoToGAP;

        private ToolStripMenuItem gAPToolStripMenuItem;

        private IContainer components;

        /// <summary>
        /// Holds the table editor for the current read-from-file setting. The getters cast it to
        /// TableFileReadControl when the box is checked and to TableDataControl when it is not, so
        /// its type must match the box.
        /// </summary>
        private UserControl m_Control;

        private int m_splitterDistance;

        /// <summary>
        /// The X source text saved while time is the X input. It is null until the time box is
        /// first checked.
        /// </summary>
        private string m_XValueSourceTextBox;

        /// <summary>
        /// Returned by GetFileNameString only while the read-from-file box is unchecked.
        /// </summary>
        private string m_FileNameString;

        /// <summary>
        /// Returned by GetTableNameString only while the read-from-file box is unchecked.
        /// </summary>
        private string m_TableNameString;

        private string m_ProjectScriptLocation;

        /// <summary>
        /// Native table data, released in ReleaseResources only while components is non-null.
        /// </summary>
        private unsafe bi* m_TableData;

        /// <summary>
        /// Public so the owner can supply it. The Select buttons pass it on without a null check,
        /// while the node handler skips its update when it is null.
        /// </summary>
        public ControlVarSelector m_ValueSelector;

        /// <summary>
        /// Called only from Dispose(true). It disposes the designer container first and then the
        /// native table buffer.
        /// </summary>
        private unsafe void ReleaseResources()
        {
            IContainer container = this.components;
            if (container != null)
            {
                container.Dispose();
                // The table buffer is freed only inside the components check, so it is left alone
                // when components was never created.
                bi* ptr = this.m_TableData;
                if (ptr != null)
                {
                    // The buffer is handed to Module1.ataa before its 12 bytes are freed, and this
                    // order must be kept.
                    Module1.ataa((std.bi*)ptr);
                    Module1.delete((void*)ptr, 12U);
                    this.m_TableData = null;
                }
            }
            // KeepAlive keeps this object reachable until the method ends, so it is not finalized
            // while its fields are still in use; the same call closes most methods here.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds and lays out the child controls. All of them sit in the upper panel of a
        /// horizontal split container fixed at 279 pixels, and both text boxes share one context
        /// menu whose single item goes to gAPToolStripMenuItem_Click. Layout is suspended while
        /// properties are set and resumed at the end, so the control lays out once.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.labelOvrdType = new Label();
            this.ovrdTypeCombo = new ComboBox();
            this.label1 = new Label();
            this.nceNumberCombo = new ComboBox();
            this.label3 = new Label();
            this.readTableFromFileCheckBox = new CheckBox();
            this.interpolateCheckBox = new CheckBox();
            this.useTimeForXCheckBox = new CheckBox();
            this.xValueSourceTextBox = new TextBoxAscii();
            this.contextMenuStripGoToGAP = new ContextMenuStrip(this.components);
            this.gAPToolStripMenuItem = new ToolStripMenuItem();
            this.selectXValueButton = new Button();
            this.label2 = new Label();
            this.xValueSourceType = new Label();
            this.yValueDestTextBox = new TextBoxAscii();
            this.selectYValueButton = new Button();
            this.label4 = new Label();
            this.yValueDestType = new Label();
            this.splitContainer1 = new SplitContainer();
            this.comboBoxUniqueName = new ComboBox();
            ((ISupportInitialize)this.splitContainer1).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.contextMenuStripGoToGAP.SuspendLayout();
            this.SuspendLayout();
            this.labelOvrdType.AutoSize = true;
            this.labelOvrdType.Location = new System.Drawing.Point(5, 45);
            this.labelOvrdType.Name = "labelOvrdType";
            this.labelOvrdType.Size = new System.Drawing.Size(74, 13);
            this.labelOvrdType.TabIndex = 317;
            this.labelOvrdType.Text = "Override Type";
            this.ovrdTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ovrdTypeCombo.FormattingEnabled = true;
            this.ovrdTypeCombo.Location = new System.Drawing.Point(5, 60);
            this.ovrdTypeCombo.Name = "ovrdTypeCombo";
            this.ovrdTypeCombo.Size = new System.Drawing.Size(113, 21);
            this.ovrdTypeCombo.TabIndex = 1;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 85);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 13);
            this.label1.TabIndex = 319;
            this.label1.Text = "Unique Name";
            this.nceNumberCombo.FormattingEnabled = true;
            this.nceNumberCombo.Location = new System.Drawing.Point(5, 20);
            this.nceNumberCombo.Name = "nceNumberCombo";
            this.nceNumberCombo.Size = new System.Drawing.Size(140, 21);
            this.nceNumberCombo.TabIndex = 0;
            this.nceNumberCombo.SelectedIndexChanged += new System.EventHandler(this.nceNumberCombo_SelectedIndexChanged);
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 5);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(69, 13);
            this.label3.TabIndex = 321;
            this.label3.Text = "Control Node Number";
            this.readTableFromFileCheckBox.AutoSize = true;
            this.readTableFromFileCheckBox.Location = new System.Drawing.Point(5, 255);
            this.readTableFromFileCheckBox.Name = "readTableFromFileCheckBox";
            this.readTableFromFileCheckBox.Size = new System.Drawing.Size(169, 17);
            this.readTableFromFileCheckBox.TabIndex = 9;
            this.readTableFromFileCheckBox.Text = "Read table from file during test";
            this.readTableFromFileCheckBox.UseVisualStyleBackColor = true;
            this.readTableFromFileCheckBox.CheckedChanged += new System.EventHandler(this.readTableFromFileCheckBox_CheckedChanged);
            this.interpolateCheckBox.AutoSize = true;
            this.interpolateCheckBox.Location = new System.Drawing.Point(5, 232);
            this.interpolateCheckBox.Name = "interpolateCheckBox";
            this.interpolateCheckBox.Size = new System.Drawing.Size(76, 17);
            this.interpolateCheckBox.TabIndex = 8;
            this.interpolateCheckBox.Text = "Interpolate";
            this.interpolateCheckBox.UseVisualStyleBackColor = true;
            this.useTimeForXCheckBox.AutoSize = true;
            this.useTimeForXCheckBox.Location = new System.Drawing.Point(5, 127);
            this.useTimeForXCheckBox.Name = "useTimeForXCheckBox";
            this.useTimeForXCheckBox.Size = new System.Drawing.Size(117, 17);
            this.useTimeForXCheckBox.TabIndex = 3;
            this.useTimeForXCheckBox.Text = "Use time as X-input";
            this.useTimeForXCheckBox.UseVisualStyleBackColor = true;
            this.useTimeForXCheckBox.CheckedChanged += new System.EventHandler(this.useTimeForXCheckBox_CheckedChanged);
            this.xValueSourceTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.xValueSourceTextBox.AutoCompleteMode = AutoCompleteMode.Suggest;
            this.xValueSourceTextBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
            this.xValueSourceTextBox.ContextMenuStrip = this.contextMenuStripGoToGAP;
            this.xValueSourceTextBox.Location = new System.Drawing.Point(60, 165);
            this.xValueSourceTextBox.Name = "xValueSourceTextBox";
            this.xValueSourceTextBox.Size = new System.Drawing.Size(445, 20);
            this.xValueSourceTextBox.TabIndex = 5;
            this.xValueSourceTextBox.TextChanged += new System.EventHandler(this.xValueSourceTextBox_TextChanged);
            this.contextMenuStripGoToGAP.Items.AddRange(new ToolStripItem[]
            {
                this.gAPToolStripMenuItem
            });
            this.contextMenuStripGoToGAP.Name = "contextMenuStripGoToGAP";
            this.contextMenuStripGoToGAP.Size = new System.Drawing.Size(119, 26);
            this.gAPToolStripMenuItem.Name = "gAPToolStripMenuItem";
            this.gAPToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.gAPToolStripMenuItem.Text = "--> GAP";
            this.gAPToolStripMenuItem.Click += new System.EventHandler(this.gAPToolStripMenuItem_Click);
            this.selectXValueButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.selectXValueButton.Location = new System.Drawing.Point(5, 165);
            this.selectXValueButton.Name = "selectXValueButton";
            this.selectXValueButton.Size = new System.Drawing.Size(50, 20);
            this.selectXValueButton.TabIndex = 4;
            this.selectXValueButton.Text = "Select";
            this.selectXValueButton.UseVisualStyleBackColor = true;
            this.selectXValueButton.Click += new System.EventHandler(this.selectXValueButton_Click);
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 150);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(81, 13);
            this.label2.TabIndex = 327;
            this.label2.Text = "X Value Source";
            this.xValueSourceType.Location = new System.Drawing.Point(64, 150);
            this.xValueSourceType.Name = "xValueSourceType";
            this.xValueSourceType.Size = new System.Drawing.Size(440, 13);
            this.xValueSourceType.TabIndex = 328;
            this.xValueSourceType.Text = "GAP BLOCK";
            this.xValueSourceType.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.yValueDestTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.yValueDestTextBox.AutoCompleteMode = AutoCompleteMode.Suggest;
            this.yValueDestTextBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
            this.yValueDestTextBox.ContextMenuStrip = this.contextMenuStripGoToGAP;
            this.yValueDestTextBox.Location = new System.Drawing.Point(59, 205);
            this.yValueDestTextBox.Name = "yValueDestTextBox";
            this.yValueDestTextBox.Size = new System.Drawing.Size(445, 20);
            this.yValueDestTextBox.TabIndex = 7;
            this.yValueDestTextBox.TextChanged += new System.EventHandler(this.yValueDestTextBox_TextChanged);
            this.selectYValueButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.selectYValueButton.Location = new System.Drawing.Point(4, 205);
            this.selectYValueButton.Name = "selectYValueButton";
            this.selectYValueButton.Size = new System.Drawing.Size(50, 20);
            this.selectYValueButton.TabIndex = 6;
            this.selectYValueButton.Text = "Select";
            this.selectYValueButton.UseVisualStyleBackColor = true;
            this.selectYValueButton.Click += new System.EventHandler(this.selectYValueButton_Click);
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(4, 190);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 13);
            this.label4.TabIndex = 331;
            this.label4.Text = "Y Value Destination";
            this.yValueDestType.Location = new System.Drawing.Point(63, 190);
            this.yValueDestType.Name = "yValueDestType";
            this.yValueDestType.Size = new System.Drawing.Size(440, 13);
            this.yValueDestType.TabIndex = 332;
            this.yValueDestType.Text = "GAP BLOCK";
            this.yValueDestType.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.FixedPanel = FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Margin = new Padding(0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.comboBoxUniqueName);
            this.splitContainer1.Panel1.Controls.Add(this.nceNumberCombo);
            this.splitContainer1.Panel1.Controls.Add(this.yValueDestTextBox);
            this.splitContainer1.Panel1.Controls.Add(this.ovrdTypeCombo);
            this.splitContainer1.Panel1.Controls.Add(this.selectYValueButton);
            this.splitContainer1.Panel1.Controls.Add(this.labelOvrdType);
            this.splitContainer1.Panel1.Controls.Add(this.label4);
            this.splitContainer1.Panel1.Controls.Add(this.yValueDestType);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            this.splitContainer1.Panel1.Controls.Add(this.xValueSourceTextBox);
            this.splitContainer1.Panel1.Controls.Add(this.label3);
            this.splitContainer1.Panel1.Controls.Add(this.selectXValueButton);
            this.splitContainer1.Panel1.Controls.Add(this.useTimeForXCheckBox);
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            this.splitContainer1.Panel1.Controls.Add(this.interpolateCheckBox);
            this.splitContainer1.Panel1.Controls.Add(this.xValueSourceType);
            this.splitContainer1.Panel1.Controls.Add(this.readTableFromFileCheckBox);
            this.splitContainer1.Size = new System.Drawing.Size(510, 525);
            this.splitContainer1.SplitterDistance = 279;
            this.splitContainer1.SplitterWidth = 1;
            this.splitContainer1.TabIndex = 333;
            this.comboBoxUniqueName.FormattingEnabled = true;
            this.comboBoxUniqueName.Location = new System.Drawing.Point(5, 100);
            this.comboBoxUniqueName.Name = "comboBoxUniqueName";
            this.comboBoxUniqueName.Size = new System.Drawing.Size(140, 21);
            this.comboBoxUniqueName.TabIndex = 2;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            base.Name = "TableControl";
            this.Size = new System.Drawing.Size(510, 525);
            base.Load += new System.EventHandler(this.TableControl_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            ((ISupportInitialize)this.splitContainer1).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.contextMenuStripGoToGAP.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// With time as X, the type label is hidden and Select is disabled, since no source is
        /// picked.
        /// </summary>
        private void useTimeForXCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            bool flag = this.useTimeForXCheckBox.Checked;
            this.xValueSourceType.Visible = !flag;
            this.selectXValueButton.Enabled = !flag;
            if (flag)
            {
                // The typed source is saved before the box is overwritten with the time
                // description, so unchecking can restore it.
                this.m_XValueSourceTextBox = this.xValueSourceTextBox.Text;
                this.xValueSourceTextBox.Text = "Delta time from when this command starts";
            }
            else
            {
                // Restores the text saved when the box was checked; if the box was never checked,
                // the saved value is null.
                this.xValueSourceTextBox.Text = this.m_XValueSourceTextBox;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The file option swaps the table editor, so which control m_Control holds depends on this
        /// box.
        /// </summary>
        private void readTableFromFileCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The getters cast m_Control according to this box, so SetControlType runs on every
            // change of the box.
            this.SetControlType();
        }

        private void selectXValueButton_Click(object sender, EventArgs e)
        {
            // The current node number text goes to the selector together with the X box and its
            // type label.
            string nceNumberString = this.nceNumberCombo.Text;
            // The fourth argument is false for the X source and true for the Y destination;
            // otherwise the two handlers pass the same values.
            Module1.SelectValueFromSelector(this.m_ValueSelector, this.xValueSourceTextBox, this.xValueSourceType, false, false, false, false, nceNumberString);
            GC.KeepAlive(this);
        }

        private void selectYValueButton_Click(object sender, EventArgs e)
        {
            string nceNumberString = this.nceNumberCombo.Text;
            Module1.SelectValueFromSelector(this.m_ValueSelector, this.yValueDestTextBox, this.yValueDestType, true, false, false, false, nceNumberString);
            GC.KeepAlive(this);
        }

        public string GetFileNameString()
        {
            // With the file option on, the name comes from m_Control, which must then be a
            // TableFileReadControl or the cast throws.
            string result;
            if (this.readTableFromFileCheckBox.Checked)
            {
                result = ((TableFileReadControl)this.m_Control).GetFileNameString();
            }
            else
            {
                // With the file option off, m_FileNameString is returned as stored, which may be
                // null.
                result = this.m_FileNameString;
            }
            GC.KeepAlive(this);
            return result;
        }

        public string GetTableNameString()
        {
            string result;
            if (this.readTableFromFileCheckBox.Checked)
            {
                // Same rule as GetFileNameString: a checked box requires m_Control to be a
                // TableFileReadControl.
                result = ((TableFileReadControl)this.m_Control).GetTableNameString();
            }
            else
            {
                result = this.m_TableNameString;
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// The branches are the reverse of the name getters: typed tables come from a
        /// TableDataControl in m_Control, and file-read tables use m_TableData.
        /// </summary>
        public unsafe bi* GetTableData()
        {
            bi* result;
            if (!this.readTableFromFileCheckBox.Checked)
            {
                // Example: with the box unchecked, the pointer comes from the TableDataControl.
                // With it checked, the result is m_TableData, which is null after ReleaseResources
                // has freed it.
                result = ((TableDataControl)this.m_Control).GetTableData();
            }
            else
            {
                result = this.m_TableData;
            }
            GC.KeepAlive(this);
            return result;
        }

        public string GetOverrideTypeString()
        {
            // Text is read rather than SelectedItem, so an empty string comes back when no type is
            // chosen.
            string text = this.ovrdTypeCombo.Text;
            GC.KeepAlive(this);
            return text;
        }

        public string GetNceNumberString()
        {
            // This combo is editable, so the result is whatever was typed, not only listed items.
            string text = this.nceNumberCombo.Text;
            GC.KeepAlive(this);
            return text;
        }

        public string GetUniqueNameString()
        {
            string text = this.comboBoxUniqueName.Text;
            GC.KeepAlive(this);
            return text;
        }

        /// <summary>
        /// With time as X, the box holds only the description text, so the saved source is returned
        /// instead.
        /// </summary>
        public string GetXValueSourceString()
        {
            string result;
            if (this.useTimeForXCheckBox.Checked)
            {
                // Example: type R1 and tick time, and this returns R1 while the box shows the
                // description. If time is ticked while the box is empty, it returns an empty
                // string.
                result = this.m_XValueSourceTextBox;
            }
            else
            {
                result = this.xValueSourceTextBox.Text;
            }
            GC.KeepAlive(this);
            return result;
        }

        public string GetXValueSourceTypeString()
        {
            // The label starts as GAP BLOCK from InitializeComponent and is also handed to
            // SelectValueFromSelector.
            string text = this.xValueSourceType.Text;
            GC.KeepAlive(this);
            return text;
        }

        public string GetYValueDestString()
        {
            string text = this.yValueDestTextBox.Text;
            GC.KeepAlive(this);
            return text;
        }

        public string GetYValueDestTypeString()
        {
            string text = this.yValueDestType.Text;
            GC.KeepAlive(this);
            return text;
        }

        /// <summary>
        /// U1 marshals the bool as a single byte for native callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetUseTimeForX()
        {
            bool @checked = this.useTimeForXCheckBox.Checked;
            GC.KeepAlive(this);
            return @checked;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetInterpolate()
        {
            bool @checked = this.interpolateCheckBox.Checked;
            GC.KeepAlive(this);
            return @checked;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetReadTableFromFile()
        {
            bool @checked = this.readTableFromFileCheckBox.Checked;
            GC.KeepAlive(this);
            return @checked;
        }

        private void TableControl_Load(object sender, EventArgs e)
        {
            // Fills the parent once loaded, so the fixed 510 by 525 size from InitializeComponent
            // does not hold.
            this.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Y suggestions take states and variables and X suggestions take registers, both for the
        /// chosen node; nothing changes until a selector is set.
        /// </summary>
        private void nceNumberCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.m_ValueSelector != null)
            {
                ControlVarSelector valueSelector = this.m_ValueSelector;
                // Two separate lists are built from the same node text, one for each box.
                this.yValueDestTextBox.AutoCompleteCustomSource = valueSelector.UpdateAutoCompleteString(this.nceNumberCombo.Text, AutoComplete.AC_STATE | AutoComplete.AC_VAR);
                this.xValueSourceTextBox.AutoCompleteCustomSource = this.m_ValueSelector.UpdateAutoCompleteString(this.nceNumberCombo.Text, AutoComplete.AC_REGISTER);
            }
            GC.KeepAlive(this);
        }

        private void gAPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Passes the clicked menu item on; this one item serves both text boxes.
            Module1.GAPToolStripMenuItem_Click(sender);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Lets corrupted-state exceptions from native cleanup reach the finally block, so base
        /// disposal still runs.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // base.Dispose(true) runs even if freeing native data throws.
                try
                {
                    this.ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // On this path ReleaseResources is skipped, so the native table buffer is not
                // freed.
                base.Dispose(false);
            }
        }
    }
}
