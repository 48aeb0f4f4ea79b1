using System;
using System.IO;
using System.Windows.Forms;

namespace AutoTest
{
    /// <summary>
    /// Steps found by Find, Find All References or Find All Breakpoints: script, step and step
    /// text. Double-clicking a row opens the script at that step. Closing only hides it.
    /// </summary>
    public class FindResults : System.Windows.Forms.Form
    {
        private ListView resultList;
        private ColumnHeader scriptColumn;
        private ColumnHeader stepColumn;
        private ColumnHeader textColumn;

        public FindResults()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.resultList = new ListView();
            this.scriptColumn = new ColumnHeader();
            this.stepColumn = new ColumnHeader();
            this.textColumn = new ColumnHeader();
            this.SuspendLayout();
            this.scriptColumn.Text = "Script";
            this.scriptColumn.Width = 150;
            this.stepColumn.Text = "Step";
            this.stepColumn.Width = 50;
            this.textColumn.Text = "Command";
            this.textColumn.Width = 380;
            this.resultList.Columns.AddRange(new ColumnHeader[] { this.scriptColumn, this.stepColumn, this.textColumn });
            this.resultList.Dock = DockStyle.Fill;
            this.resultList.FullRowSelect = true;
            this.resultList.View = View.Details;
            this.resultList.Name = "resultList";
            this.resultList.DoubleClick += new EventHandler(this.resultList_DoubleClick);
            this.ClientSize = new System.Drawing.Size(600, 250);
            this.Controls.Add(this.resultList);
            this.Name = "FindResults";
            this.ShowInTaskbar = false;
            this.Text = "Find Results";
            this.FormClosing += new FormClosingEventHandler(this.FindResults_FormClosing);
            this.ResumeLayout(false);
        }

        public void ClearResults(string title)
        {
            this.Text = title;
            resultList.Items.Clear();
        }

        /// <summary>
        /// Adds step index (0 based) of the script at fullPath.
        /// </summary>
        public void AddResult(string fullPath, int index, string text)
        {
            ListViewItem item = new ListViewItem(new string[] { Path.GetFileNameWithoutExtension(fullPath), (index + 1).ToString(), text });
            item.Tag = fullPath;
            resultList.Items.Add(item);
        }

        private void resultList_DoubleClick(object sender, EventArgs e)
        {
            if (resultList.SelectedItems.Count > 0)
            {
                ListViewItem item = resultList.SelectedItems[0];
                string fullPath = (string)item.Tag;
                if (File.Exists(fullPath))
                {
                    Form1.staticForm1.OpenScriptFile(fullPath);
                }
                Form1.staticForm1.InvalidateListViewItem(Path.GetFileNameWithoutExtension(fullPath), int.Parse(item.SubItems[1].Text) - 1, false, true);
            }
        }

        private void FindResults_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
