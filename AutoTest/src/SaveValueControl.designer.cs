namespace AutoTest
{
    partial class SaveValueControl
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
            this.localVarCombo = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.selectLocalVarButton = new System.Windows.Forms.Button();
            this.valToSaveCombo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // localVarCombo
            // 
            this.localVarCombo.FormattingEnabled = true;
            this.localVarCombo.Location = new System.Drawing.Point(5, 20);
            this.localVarCombo.Name = "localVarCombo";
            this.localVarCombo.Size = new System.Drawing.Size(160, 21);
            this.localVarCombo.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 5);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(105, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Local Variable Name";
            // 
            // selectLocalVarButton
            // 
            this.selectLocalVarButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.selectLocalVarButton.Location = new System.Drawing.Point(190, 20);
            this.selectLocalVarButton.Name = "selectLocalVarButton";
            this.selectLocalVarButton.Size = new System.Drawing.Size(124, 20);
            this.selectLocalVarButton.TabIndex = 1;
            this.selectLocalVarButton.Text = "Select Local Variable";
            this.selectLocalVarButton.UseVisualStyleBackColor = true;
            this.selectLocalVarButton.Click += new System.EventHandler(this.selectLocalVarButton_Click);
            // 
            // valToSaveCombo
            // 
            this.valToSaveCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.valToSaveCombo.FormattingEnabled = true;
            this.valToSaveCombo.Location = new System.Drawing.Point(5, 60);
            this.valToSaveCombo.Name = "valToSaveCombo";
            this.valToSaveCombo.Size = new System.Drawing.Size(160, 21);
            this.valToSaveCombo.TabIndex = 2;
            this.valToSaveCombo.SelectedIndexChanged += new System.EventHandler(this.valToSaveCombo_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 45);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 13);
            this.label1.TabIndex = 322;
            this.label1.Text = "Value to Save";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.valToSaveCombo);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            this.splitContainer1.Panel1.Controls.Add(this.selectLocalVarButton);
            this.splitContainer1.Panel1.Controls.Add(this.localVarCombo);
            this.splitContainer1.Panel2MinSize = 5;
            this.splitContainer1.Size = new System.Drawing.Size(510, 460);
            this.splitContainer1.SplitterDistance = 90;
            this.splitContainer1.SplitterWidth = 1;
            this.splitContainer1.TabIndex = 0;
            this.splitContainer1.TabStop = false;
            // 
            // SaveValueControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.splitContainer1);
            this.Name = "SaveValueControl";
            this.Size = new System.Drawing.Size(510, 460);
            this.Load += new System.EventHandler(this.SaveValueControl_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox localVarCombo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button selectLocalVarButton;
        private System.Windows.Forms.ComboBox valToSaveCombo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.SplitContainer splitContainer1;

    }
}
