using System;
using System.Windows.Forms;

namespace AutoTest
{
    /// <summary>
    /// The errors and warnings of the last run, one row each with the script and step they came
    /// from. Closing only hides it; the log keeps filling it.
    /// </summary>
    public class ErrorSummary : System.Windows.Forms.Form
    {
        private ListView errorList;
        private ColumnHeader errorColumn;
        private ColumnHeader scriptColumn;
        private ColumnHeader lineColumn;

        public ErrorSummary()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.errorList = new ListView();
            this.errorColumn = new ColumnHeader();
            this.scriptColumn = new ColumnHeader();
            this.lineColumn = new ColumnHeader();
            this.SuspendLayout();
            this.errorColumn.Text = "Error";
            this.errorColumn.Width = 380;
            this.scriptColumn.Text = "Script";
            this.scriptColumn.Width = 150;
            this.lineColumn.Text = "Step";
            this.lineColumn.Width = 50;
            this.errorList.Columns.AddRange(new ColumnHeader[] { this.errorColumn, this.scriptColumn, this.lineColumn });
            this.errorList.Dock = DockStyle.Fill;
            this.errorList.FullRowSelect = true;
            this.errorList.View = View.Details;
            this.errorList.Name = "errorList";
            this.errorList.DoubleClick += new EventHandler(this.errorList_DoubleClick);
            this.ClientSize = new System.Drawing.Size(600, 250);
            this.Controls.Add(this.errorList);
            this.Name = "ErrorSummary";
            this.ShowInTaskbar = false;
            this.Text = "Error Summary";
            this.FormClosing += new FormClosingEventHandler(this.ErrorSummary_FormClosing);
            this.ResumeLayout(false);
        }

        public void ClearList()
        {
            errorList.Items.Clear();
        }

        /// <summary>
        /// Adds an error of step lineNumber (1 based) of script fileName.
        /// </summary>
        public void AddError(string errorString, string fileName, int lineNumber)
        {
            ListViewItem item = new ListViewItem(new string[] { errorString, fileName, lineNumber.ToString() });
            item.Tag = fileName;
            errorList.Items.Add(item);
        }

        /// <summary>
        /// Shows the step the error came from in its script's tab.
        /// </summary>
        private void errorList_DoubleClick(object sender, EventArgs e)
        {
            if (errorList.SelectedItems.Count > 0)
            {
                ListViewItem item = errorList.SelectedItems[0];
                int line;
                if (int.TryParse(item.SubItems[2].Text, out line))
                {
                    Form1.staticForm1.InvalidateListViewItem(System.IO.Path.GetFileNameWithoutExtension(item.SubItems[1].Text), line - 1, false, true);
                }
            }
        }

        private void ErrorSummary_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
