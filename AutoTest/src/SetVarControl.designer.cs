namespace AutoTest
{
    partial class SetVarControl
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложь.</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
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

        #region Код, автоматически созданный конструктором компонентов

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.nceNumberCombo = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.labelOvrdType = new System.Windows.Forms.Label();
            this.ovrdTypeCombo = new System.Windows.Forms.ComboBox();
            this.selectVarNameButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.varNameTypeLabel = new System.Windows.Forms.Label();
            this.contextMenuStripGoToGAP = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.gAPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.varNameTextBox = new Common.TextBoxAscii.TextBoxAscii();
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
            this.label3.TabIndex = 313;
            this.label3.Text = "Control Node Number";
            // 
            // labelOvrdType
            // 
            this.labelOvrdType.AutoSize = true;
            this.labelOvrdType.Location = new System.Drawing.Point(196, 5);
            this.labelOvrdType.Name = "labelOvrdType";
            this.labelOvrdType.Size = new System.Drawing.Size(74, 13);
            this.labelOvrdType.TabIndex = 315;
            this.labelOvrdType.Text = "Override Type";
            // 
            // ovrdTypeCombo
            // 
            this.ovrdTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ovrdTypeCombo.FormattingEnabled = true;
            this.ovrdTypeCombo.Location = new System.Drawing.Point(199, 20);
            this.ovrdTypeCombo.Name = "ovrdTypeCombo";
            this.ovrdTypeCombo.Size = new System.Drawing.Size(113, 21);
            this.ovrdTypeCombo.TabIndex = 1;
            // 
            // selectVarNameButton
            // 
            this.selectVarNameButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.selectVarNameButton.Location = new System.Drawing.Point(5, 60);
            this.selectVarNameButton.Name = "selectVarNameButton";
            this.selectVarNameButton.Size = new System.Drawing.Size(50, 20);
            this.selectVarNameButton.TabIndex = 2;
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
            this.label2.TabIndex = 318;
            this.label2.Text = "Variable Name";
            // 
            // varNameTypeLabel
            // 
            this.varNameTypeLabel.Location = new System.Drawing.Point(64, 45);
            this.varNameTypeLabel.Name = "varNameTypeLabel";
            this.varNameTypeLabel.Size = new System.Drawing.Size(440, 13);
            this.varNameTypeLabel.TabIndex = 319;
            this.varNameTypeLabel.Text = "GAP BLOCK";
            this.varNameTypeLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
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
            // varNameTextBox
            // 
            this.varNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.varNameTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.varNameTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.varNameTextBox.ContextMenuStrip = this.contextMenuStripGoToGAP;
            this.varNameTextBox.Location = new System.Drawing.Point(60, 60);
            this.varNameTextBox.Name = "varNameTextBox";
            this.varNameTextBox.Size = new System.Drawing.Size(445, 20);
            this.varNameTextBox.TabIndex = 3;
            this.varNameTextBox.TextChanged += new System.EventHandler(this.varNameTextBox_TextChanged);
            // 
            // SetVarControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.varNameTextBox);
            this.Controls.Add(this.selectVarNameButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.varNameTypeLabel);
            this.Controls.Add(this.labelOvrdType);
            this.Controls.Add(this.ovrdTypeCombo);
            this.Controls.Add(this.nceNumberCombo);
            this.Controls.Add(this.label3);
            this.Name = "SetVarControl";
            this.Size = new System.Drawing.Size(510, 90);
            this.Load += new System.EventHandler(this.SetVarControl_Load);
            this.Resize += new System.EventHandler(this.SetVarControl_Resize);
            this.contextMenuStripGoToGAP.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox nceNumberCombo;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labelOvrdType;
        private System.Windows.Forms.ComboBox ovrdTypeCombo;
        private Common.TextBoxAscii.TextBoxAscii varNameTextBox;
        private System.Windows.Forms.Button selectVarNameButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label varNameTypeLabel;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripGoToGAP;
        private System.Windows.Forms.ToolStripMenuItem gAPToolStripMenuItem;

    }
}
