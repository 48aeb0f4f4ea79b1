using System;
using System.Windows.Forms;

namespace AutoTest
{
    /// <summary>
    /// Names the file, in the project script folder, a TABLE step reads its table from, and the
    /// table's name within that file.
    /// </summary>
    public class TableFileReadControl : UserControl
    {
        private Label fileNameLabel;
        private Common.TextBoxAscii.TextBoxAscii fileNameTextBox;
        private Button selectFileNameButton;
        private Label tableNameLabel;
        private Common.TextBoxAscii.TextBoxAscii tableNameTextBox;
        private string m_ProjectScriptLocation;

        public TableFileReadControl(string projectScriptLocation, string fileNameString, string tableNameString)
        {
            InitializeComponent();
            m_ProjectScriptLocation = projectScriptLocation;
            fileNameTextBox.Text = fileNameString;
            tableNameTextBox.Text = tableNameString;
        }

        private void InitializeComponent()
        {
            this.fileNameLabel = new Label();
            this.fileNameTextBox = new Common.TextBoxAscii.TextBoxAscii();
            this.selectFileNameButton = new Button();
            this.tableNameLabel = new Label();
            this.tableNameTextBox = new Common.TextBoxAscii.TextBoxAscii();
            this.SuspendLayout();
            this.fileNameLabel.AutoSize = true;
            this.fileNameLabel.Location = new System.Drawing.Point(5, 5);
            this.fileNameLabel.Text = "Table File Name";
            this.fileNameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.fileNameTextBox.Location = new System.Drawing.Point(5, 20);
            this.fileNameTextBox.Size = new System.Drawing.Size(415, 20);
            this.fileNameTextBox.TabIndex = 0;
            this.selectFileNameButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.selectFileNameButton.Location = new System.Drawing.Point(430, 18);
            this.selectFileNameButton.Size = new System.Drawing.Size(75, 23);
            this.selectFileNameButton.TabIndex = 1;
            this.selectFileNameButton.Text = "Select";
            this.selectFileNameButton.Click += new EventHandler(this.selectFileNameButton_Click);
            this.tableNameLabel.AutoSize = true;
            this.tableNameLabel.Location = new System.Drawing.Point(5, 45);
            this.tableNameLabel.Text = "Table Name";
            this.tableNameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.tableNameTextBox.Location = new System.Drawing.Point(5, 60);
            this.tableNameTextBox.Size = new System.Drawing.Size(415, 20);
            this.tableNameTextBox.TabIndex = 2;
            this.Controls.Add(this.fileNameLabel);
            this.Controls.Add(this.fileNameTextBox);
            this.Controls.Add(this.selectFileNameButton);
            this.Controls.Add(this.tableNameLabel);
            this.Controls.Add(this.tableNameTextBox);
            this.Name = "TableFileReadControl";
            this.Size = new System.Drawing.Size(510, 90);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public string GetFileNameString()
        {
            return fileNameTextBox.Text;
        }

        public string GetTableNameString()
        {
            return tableNameTextBox.Text;
        }

        /// <summary>
        /// The file is kept by its name alone, so it must lie in the project script folder.
        /// </summary>
        private void selectFileNameButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = "Select Table File from current Project Scripts folder";
            dlg.InitialDirectory = m_ProjectScriptLocation;
            dlg.Filter = "Table File (*.csv)|*.csv|All Files (*.*)|*.*";
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (String.Compare(System.IO.Path.GetDirectoryName(dlg.FileName), System.IO.Path.GetFullPath(m_ProjectScriptLocation).TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase) != 0)
                {
                    MessageBox.Show("File must be in the current Project Scripts folder. \nFile not selected.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    fileNameTextBox.Text = System.IO.Path.GetFileName(dlg.FileName);
                }
            }
        }
    }
}
