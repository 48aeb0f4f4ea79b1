namespace AutoTest
{
    partial class ToggleControl
    {
        private System.Windows.Forms.ComboBox nceNumberCombo;
        private System.Windows.Forms.Label label3;
        private Common.TextBoxAscii.TextBoxAscii varNameTextBox;
        private System.Windows.Forms.Button selectVarNameButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label varNameTypeLabel;
        private Common.TextBoxAscii.TextBoxAscii durationTextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripGoToGAP;
        private System.Windows.Forms.ToolStripMenuItem gAPToolStripMenuItem;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.nceNumberCombo = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.varNameTextBox = new Common.TextBoxAscii.TextBoxAscii();
            this.selectVarNameButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.varNameTypeLabel = new System.Windows.Forms.Label();
            this.durationTextBox = new Common.TextBoxAscii.TextBoxAscii();
            this.label4 = new System.Windows.Forms.Label();
            this.contextMenuStripGoToGAP = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.gAPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripGoToGAP.SuspendLayout();
            this.SuspendLayout();
            //
            // nceNumberCombo
            //
            this.nceNumberCombo.FormattingEnabled = true;
            this.nceNumberCombo.Location = new System.Drawing.Point(5, 20);
            this.nceNumberCombo.Name = "nceNumberCombo";
            this.nceNumberCombo.Size = new System.Drawing.Size(140, 21);
            this.nceNumberCombo.TabIndex = 0;
            this.nceNumberCombo.TextChanged += new System.EventHandler(this.nceNumberCombo_SelectedIndexChanged);
            this.nceNumberCombo.SelectedIndexChanged += new System.EventHandler(this.nceNumberCombo_SelectedIndexChanged);
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 5);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(69, 13);
            this.label3.TabIndex = 315;
            this.label3.Text = "Control Node Number";
            //
            // varNameTextBox
            //
            this.varNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.varNameTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.varNameTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.varNameTextBox.ContextMenuStrip = this.contextMenuStripGoToGAP;
            this.varNameTextBox.Location = new System.Drawing.Point(60, 60);
            this.varNameTextBox.Name = "varNameTextBox";
            this.varNameTextBox.Size = new System.Drawing.Size(445, 20);
            this.varNameTextBox.TabIndex = 2;
            this.varNameTextBox.TextChanged += new System.EventHandler(this.varNameTextBox_TextChanged);
            //
            // selectVarNameButton
            //
            this.selectVarNameButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.selectVarNameButton.Location = new System.Drawing.Point(5, 60);
            this.selectVarNameButton.Name = "selectVarNameButton";
            this.selectVarNameButton.Size = new System.Drawing.Size(50, 20);
            this.selectVarNameButton.TabIndex = 1;
            this.selectVarNameButton.Text = "Select";
            this.selectVarNameButton.UseVisualStyleBackColor = true;
            this.selectVarNameButton.Click += new System.EventHandler(this.selectVarNameButton_Click);
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(76, 13);
            this.label2.TabIndex = 322;
            this.label2.Text = "Variable Name";
            //
            // varNameTypeLabel
            //
            this.varNameTypeLabel.Location = new System.Drawing.Point(64, 45);
            this.varNameTypeLabel.Name = "varNameTypeLabel";
            this.varNameTypeLabel.Size = new System.Drawing.Size(440, 13);
            this.varNameTypeLabel.TabIndex = 323;
            this.varNameTypeLabel.Text = "GAP BLOCK";
            this.varNameTypeLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            // durationTextBox
            //
            this.durationTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.durationTextBox.Location = new System.Drawing.Point(5, 100);
            this.durationTextBox.Name = "durationTextBox";
            this.durationTextBox.Size = new System.Drawing.Size(499, 20);
            this.durationTextBox.TabIndex = 3;
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(5, 85);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(96, 13);
            this.label4.TabIndex = 327;
            this.label4.Text = "Duration (seconds)";
            //
            // contextMenuStripGoToGAP
            //
            this.contextMenuStripGoToGAP.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.gAPToolStripMenuItem});
            this.contextMenuStripGoToGAP.Name = "contextMenuStripGoToGAP";
            this.contextMenuStripGoToGAP.Size = new System.Drawing.Size(153, 48);
            //
            // gAPToolStripMenuItem
            //
            this.gAPToolStripMenuItem.Name = "gAPToolStripMenuItem";
            this.gAPToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.gAPToolStripMenuItem.Text = "--> GAP";
            this.gAPToolStripMenuItem.Click += new System.EventHandler(this.gAPToolStripMenuItem_Click);
            //
            // ToggleControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.durationTextBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.varNameTextBox);
            this.Controls.Add(this.selectVarNameButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.varNameTypeLabel);
            this.Controls.Add(this.nceNumberCombo);
            this.Controls.Add(this.label3);
            this.Name = "ToggleControl";
            this.Size = new System.Drawing.Size(510, 130);
            this.Load += new System.EventHandler(this.ToggleControl_Load);
            this.Resize += new System.EventHandler(this.ToggleControl_Resize);
            this.contextMenuStripGoToGAP.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
