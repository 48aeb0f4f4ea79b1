using System;
using System.Windows.Forms;

namespace AutoTest
{
    /// <summary>
    /// The local variables and their present values, kept up to date while scripts run. Closing
    /// only hides it.
    /// </summary>
    public class VariableViewer : System.Windows.Forms.Form
    {
        private ListView variableList;
        private ColumnHeader nameColumn;
        private ColumnHeader valueColumn;
        private VWF.AT.LocalVariableManager m_localVariables;

        /// <summary>
        /// The folder the command line's -folder gives; a value's #ScriptFolder# is shown as it.
        /// </summary>
        public string ScriptFolder { get; set; }

        public VariableViewer()
        {
            InitializeComponent();
            m_localVariables = Module1.LocalVariables();
            m_localVariables.CollectionUpdatedEvent += new EventHandler(this.LocalVariables_CollectionUpdated);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_localVariables.CollectionUpdatedEvent -= new EventHandler(this.LocalVariables_CollectionUpdated);
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.variableList = new ListView();
            this.nameColumn = new ColumnHeader();
            this.valueColumn = new ColumnHeader();
            this.SuspendLayout();
            this.nameColumn.Text = "Variable";
            this.nameColumn.Width = 180;
            this.valueColumn.Text = "Value";
            this.valueColumn.Width = 180;
            this.variableList.Columns.AddRange(new ColumnHeader[] { this.nameColumn, this.valueColumn });
            this.variableList.Dock = DockStyle.Fill;
            this.variableList.FullRowSelect = true;
            this.variableList.View = View.Details;
            this.variableList.Name = "variableList";
            this.ClientSize = new System.Drawing.Size(380, 300);
            this.Controls.Add(this.variableList);
            this.Name = "VariableViewer";
            this.ShowInTaskbar = false;
            this.Text = "Local Variables";
            this.VisibleChanged += new EventHandler(this.VariableViewer_VisibleChanged);
            this.FormClosing += new FormClosingEventHandler(this.VariableViewer_FormClosing);
            this.ResumeLayout(false);
        }

        private void FillList()
        {
            variableList.BeginUpdate();
            variableList.Items.Clear();
            foreach (VWF.AT.LocalVariableData v in m_localVariables.LocalVariables)
            {
                string value = (ScriptFolder != null) ? v.Value.Replace("#ScriptFolder#", ScriptFolder) : v.Value;
                variableList.Items.Add(new ListViewItem(new string[] { "<" + v.VarName + ">", value }));
            }
            variableList.EndUpdate();
        }

        private void LocalVariables_CollectionUpdated(object sender, EventArgs e)
        {
            if (!this.IsHandleCreated || !this.Visible)
            {
                return;
            }
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(FillList));
            }
            else
            {
                FillList();
            }
        }

        private void VariableViewer_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                FillList();
            }
        }

        private void VariableViewer_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
