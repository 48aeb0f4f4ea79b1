/*
 * Presents a fixed-size modal dialog with one Files tab for the default project folder, how the
 * project folder is chosen at startup, and whether to ask before saving. The designer code builds
 * the controls and wires every edit control to a handler that only enables the Apply button, which
 * starts disabled. Apply and OK both call OnApply. OK also closes the dialog with DialogResult.OK,
 * while Cancel or Escape closes it with DialogResult.Cancel without calling OnApply.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using Ookii.Dialogs.WinForms;


namespace AutoTest
{
    public partial class Options : Form
    {
        private System.Windows.Forms.TabControl optionTabs;
        private System.Windows.Forms.Button OK;
        /// <summary>
        /// Labelled Cancel and set as the form's CancelButton, so pressing Escape acts the same as
        /// clicking it.
        /// </summary>
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button apply;
        private System.Windows.Forms.TabPage tabFiles;
        private System.Windows.Forms.GroupBox groupBoxProject;
        /// <summary>
        /// The three radio buttons share groupBoxProject, so WinForms keeps exactly one of them
        /// checked, and the Ask at Startup button starts checked.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonSetProject;
        private System.Windows.Forms.RadioButton radioButtonPreviousProject;
        private System.Windows.Forms.RadioButton radioButtonDefaultProject;
        private System.Windows.Forms.Button browseProjectScript;
        private Common.TextBoxAscii.TextBoxAscii projectDefaultScriptLocation;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.GroupBox groupBoxSaveQuestions;
        private System.Windows.Forms.CheckBox askResetTestSettingsSave;
        private System.Windows.Forms.CheckBox askFileSave;
        /// <summary>
        /// Holds designer-created components for disposal; InitializeComponent never assigns it, so
        /// it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Options()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while the children are added and sized, so positioning runs once at
        /// the end. Each handler is attached after its control's starting value is set. Because of
        /// that, the initial .\Project text and the checked startup radio button do not raise the
        /// edit handlers, and Apply stays disabled when the dialog opens.
        /// </summary>
        private void InitializeComponent()
        {
            this.optionTabs = new System.Windows.Forms.TabControl();
            this.tabFiles = new System.Windows.Forms.TabPage();
            this.groupBoxSaveQuestions = new System.Windows.Forms.GroupBox();
            this.askFileSave = new System.Windows.Forms.CheckBox();
            this.askResetTestSettingsSave = new System.Windows.Forms.CheckBox();
            this.groupBoxProject = new System.Windows.Forms.GroupBox();
            this.radioButtonPreviousProject = new System.Windows.Forms.RadioButton();
            this.radioButtonDefaultProject = new System.Windows.Forms.RadioButton();
            this.radioButtonSetProject = new System.Windows.Forms.RadioButton();
            this.browseProjectScript = new System.Windows.Forms.Button();
            this.projectDefaultScriptLocation = new Common.TextBoxAscii.TextBoxAscii();
            this.label7 = new System.Windows.Forms.Label();
            this.OK = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.apply = new System.Windows.Forms.Button();
            this.optionTabs.SuspendLayout();
            this.tabFiles.SuspendLayout();
            this.groupBoxSaveQuestions.SuspendLayout();
            this.groupBoxProject.SuspendLayout();
            this.SuspendLayout();
            // 
            // optionTabs
            // 
            this.optionTabs.Controls.Add(this.tabFiles);
            this.optionTabs.Dock = System.Windows.Forms.DockStyle.Top;
            this.optionTabs.Location = new System.Drawing.Point(0, 0);
            this.optionTabs.Name = "optionTabs";
            this.optionTabs.SelectedIndex = 0;
            this.optionTabs.Size = new System.Drawing.Size(553, 172);
            this.optionTabs.TabIndex = 0;
            // 
            // tabFiles
            // 
            this.tabFiles.Controls.Add(this.groupBoxSaveQuestions);
            this.tabFiles.Controls.Add(this.groupBoxProject);
            this.tabFiles.Controls.Add(this.browseProjectScript);
            this.tabFiles.Controls.Add(this.projectDefaultScriptLocation);
            this.tabFiles.Controls.Add(this.label7);
            this.tabFiles.Location = new System.Drawing.Point(4, 22);
            this.tabFiles.Name = "tabFiles";
            this.tabFiles.Size = new System.Drawing.Size(545, 146);
            this.tabFiles.TabIndex = 2;
            this.tabFiles.Text = "Files";
            this.tabFiles.UseVisualStyleBackColor = true;
            // 
            // groupBoxSaveQuestions
            // 
            this.groupBoxSaveQuestions.Controls.Add(this.askFileSave);
            this.groupBoxSaveQuestions.Controls.Add(this.askResetTestSettingsSave);
            this.groupBoxSaveQuestions.Location = new System.Drawing.Point(213, 57);
            this.groupBoxSaveQuestions.Name = "groupBoxSaveQuestions";
            this.groupBoxSaveQuestions.Size = new System.Drawing.Size(214, 81);
            this.groupBoxSaveQuestions.TabIndex = 1;
            this.groupBoxSaveQuestions.TabStop = false;
            this.groupBoxSaveQuestions.Text = "Save Questions";
            // 
            // askFileSave
            // 
            this.askFileSave.AutoSize = true;
            this.askFileSave.Location = new System.Drawing.Point(7, 44);
            this.askFileSave.Name = "askFileSave";
            this.askFileSave.Size = new System.Drawing.Size(112, 17);
            this.askFileSave.TabIndex = 1;
            this.askFileSave.Text = "Ask for File Save?";
            this.askFileSave.UseVisualStyleBackColor = true;
            this.askFileSave.CheckedChanged += new System.EventHandler(this.askFileSave_CheckedChanged);
            // 
            // askResetTestSettingsSave
            // 
            this.askResetTestSettingsSave.AutoSize = true;
            this.askResetTestSettingsSave.Location = new System.Drawing.Point(7, 20);
            this.askResetTestSettingsSave.Name = "askResetTestSettingsSave";
            this.askResetTestSettingsSave.Size = new System.Drawing.Size(150, 17);
            this.askResetTestSettingsSave.TabIndex = 0;
            this.askResetTestSettingsSave.Text = "Ask for ResetTest Options";
            this.askResetTestSettingsSave.UseVisualStyleBackColor = true;
            this.askResetTestSettingsSave.CheckedChanged += new System.EventHandler(this.askResetTestSettingsSave_CheckedChanged);
            // 
            // groupBoxProject
            // 
            this.groupBoxProject.Controls.Add(this.radioButtonPreviousProject);
            this.groupBoxProject.Controls.Add(this.radioButtonDefaultProject);
            this.groupBoxProject.Controls.Add(this.radioButtonSetProject);
            this.groupBoxProject.Location = new System.Drawing.Point(8, 57);
            this.groupBoxProject.Name = "groupBoxProject";
            this.groupBoxProject.Size = new System.Drawing.Size(177, 81);
            this.groupBoxProject.TabIndex = 0;
            this.groupBoxProject.TabStop = false;
            this.groupBoxProject.Text = "Project Folder Startup Options";
            // 
            // radioButtonPreviousProject
            // 
            this.radioButtonPreviousProject.AutoSize = true;
            this.radioButtonPreviousProject.Location = new System.Drawing.Point(7, 54);
            this.radioButtonPreviousProject.Name = "radioButtonPreviousProject";
            this.radioButtonPreviousProject.Size = new System.Drawing.Size(132, 17);
            this.radioButtonPreviousProject.TabIndex = 2;
            this.radioButtonPreviousProject.Text = "Use Previous Location";
            this.radioButtonPreviousProject.UseVisualStyleBackColor = true;
            this.radioButtonPreviousProject.CheckedChanged += new System.EventHandler(this.radioButtonPreviousProject_CheckedChanged);
            // 
            // radioButtonDefaultProject
            // 
            this.radioButtonDefaultProject.AutoSize = true;
            this.radioButtonDefaultProject.Location = new System.Drawing.Point(7, 37);
            this.radioButtonDefaultProject.Name = "radioButtonDefaultProject";
            this.radioButtonDefaultProject.Size = new System.Drawing.Size(125, 17);
            this.radioButtonDefaultProject.TabIndex = 1;
            this.radioButtonDefaultProject.Text = "Use Default Location";
            this.radioButtonDefaultProject.UseVisualStyleBackColor = true;
            this.radioButtonDefaultProject.CheckedChanged += new System.EventHandler(this.radioButtonDefaultProject_CheckedChanged);
            // 
            // radioButtonSetProject
            // 
            this.radioButtonSetProject.AutoSize = true;
            this.radioButtonSetProject.Checked = true;
            this.radioButtonSetProject.Location = new System.Drawing.Point(7, 20);
            this.radioButtonSetProject.Name = "radioButtonSetProject";
            this.radioButtonSetProject.Size = new System.Drawing.Size(92, 17);
            this.radioButtonSetProject.TabIndex = 0;
            this.radioButtonSetProject.TabStop = true;
            this.radioButtonSetProject.Text = "Ask at Startup";
            this.radioButtonSetProject.UseVisualStyleBackColor = true;
            this.radioButtonSetProject.CheckedChanged += new System.EventHandler(this.radioButtonSetProject_CheckedChanged);
            // 
            // browseProjectScript
            // 
            this.browseProjectScript.Location = new System.Drawing.Point(7, 22);
            this.browseProjectScript.Name = "browseProjectScript";
            this.browseProjectScript.Size = new System.Drawing.Size(75, 23);
            this.browseProjectScript.TabIndex = 3;
            this.browseProjectScript.Text = "Browse";
            this.browseProjectScript.UseVisualStyleBackColor = true;
            this.browseProjectScript.Click += new System.EventHandler(this.browseProjectDefaultScript_Click);
            // 
            // projectDefaultScriptLocation
            // 
            this.projectDefaultScriptLocation.Location = new System.Drawing.Point(88, 25);
            this.projectDefaultScriptLocation.Name = "projectDefaultScriptLocation";
            this.projectDefaultScriptLocation.Size = new System.Drawing.Size(440, 20);
            this.projectDefaultScriptLocation.TabIndex = 4;
            this.projectDefaultScriptLocation.Text = ".\\Project";
            this.projectDefaultScriptLocation.TextChanged += new System.EventHandler(this.projectDefaultScriptLocation_TextChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(5, 7);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(124, 13);
            this.label7.TabIndex = 2;
            this.label7.Text = " Default Project Location";
            // 
            // OK
            // 
            this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OK.Location = new System.Drawing.Point(158, 175);
            this.OK.Name = "OK";
            this.OK.Size = new System.Drawing.Size(75, 23);
            this.OK.TabIndex = 1;
            this.OK.Text = "OK";
            this.OK.UseVisualStyleBackColor = true;
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Location = new System.Drawing.Point(239, 175);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "Cancel";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // apply
            // 
            this.apply.Enabled = false;
            this.apply.Location = new System.Drawing.Point(320, 175);
            this.apply.Name = "apply";
            this.apply.Size = new System.Drawing.Size(75, 23);
            this.apply.TabIndex = 3;
            this.apply.Text = "Apply";
            this.apply.UseVisualStyleBackColor = true;
            this.apply.Click += new System.EventHandler(this.apply_Click);
            // 
            // Options
            // 
            this.AcceptButton = this.OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button1;
            this.ClientSize = new System.Drawing.Size(553, 205);
            this.Controls.Add(this.apply);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.optionTabs);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Options";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Options";
            this.Load += new System.EventHandler(this.Options_Load);
            this.optionTabs.ResumeLayout(false);
            this.tabFiles.ResumeLayout(false);
            this.tabFiles.PerformLayout();
            this.groupBoxSaveQuestions.ResumeLayout(false);
            this.groupBoxSaveQuestions.PerformLayout();
            this.groupBoxProject.ResumeLayout(false);
            this.groupBoxProject.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Apply and OK both run OnApply, so both paths commit the settings the same way.
        /// </summary>
        private void apply_Click(object sender, EventArgs e)
        {
            OnApply();
        }

        private void Options_Load(object sender, EventArgs e)
        {
            Update();
        }

        /// <summary>
        /// The button's DialogResult is OK, so the form closes only after this handler returns and
        /// OnApply has run.
        /// </summary>
        private void OK_Click(object sender, EventArgs e)
        {
            OnApply();
        }
        private string ValidateCommand()
        {
            return "";
        }

        private void browseProjectDefaultScript_Click(object sender, EventArgs e)
        {
            // A relative location such as .\Project is resolved against the current working
            // directory. An empty or malformed location opens the browser with no folder selected.
            string selectedPath = string.Empty;
            try
            {
                selectedPath = Path.GetFullPath(projectDefaultScriptLocation.Text);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
            {
            }
            // ShowNewFolderButton lets the user create the project folder from inside the browser,
            // and UseDescriptionForTitle shows the description as the window title.
            VistaFolderBrowserDialog folderBrowserDialog1 = new VistaFolderBrowserDialog{
                UseDescriptionForTitle = true,
                Description = "Project Default Folder Browser",
                SelectedPath = selectedPath,
                ShowNewFolderButton = true
            };

            // Cancelling the browser leaves the text unchanged. Accepting replaces the text, which
            // raises TextChanged and enables Apply.
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                projectDefaultScriptLocation.Text =folderBrowserDialog1.SelectedPath;
            }
        }
        private void commSettings_Click(object sender, EventArgs e)
        {
            apply.Enabled = true;
        }
        /// <summary>
        /// Apply starts disabled, and each edit handler below enables it whatever the new value.
        /// </summary>
        private void projectDefaultScriptLocation_TextChanged(object sender, EventArgs e)
        {
            apply.Enabled = true;
        }

        /// <summary>
        /// Picking a different radio button raises CheckedChanged on both the button being cleared
        /// and the one being set, so Apply is enabled twice for one click, with no further effect.
        /// </summary>
        private void radioButtonSetProject_CheckedChanged(object sender, EventArgs e)
        {
            apply.Enabled = true;
        }

        private void radioButtonDefaultProject_CheckedChanged(object sender, EventArgs e)
        {
            apply.Enabled = true;
        }

        private void radioButtonPreviousProject_CheckedChanged(object sender, EventArgs e)
        {
            apply.Enabled = true;
        }

        private void askFileSave_CheckedChanged(object sender, EventArgs e)
        {
            apply.Enabled = true;
        }

        private void askResetTestSettingsSave_CheckedChanged(object sender, EventArgs e)
        {
            apply.Enabled = true;
        }
    }
}
