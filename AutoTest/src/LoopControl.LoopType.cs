using System;
using System.Drawing;

namespace AutoTest
{
    public partial class LoopControl
    {
        private void InitializeControl(
            string loopTypeString,
            string uniqueNameString,
            string beginString,
            string endString,
            string iteratorString,
            string incrementString,
            string maxLoopsString)
        {
            this.InitializeComponent();
            this.m_LoopTypeString = loopTypeString;
            this.m_CollectionNameString = uniqueNameString;
            this.m_BeginString = beginString;
            this.m_EndString = endString;
            this.m_IteratorString = iteratorString;
            this.m_IncrementString = incrementString;
            this.m_MaxLoopsString = maxLoopsString;
            this.m_splitterDistance = this.splitContainer1.SplitterDistance;
            this.loopTypeCombo.Items.AddRange(new object[] { "COLLECTION", "INTEGER" });
            // A new LOOP step counts integers.
            this.loopTypeCombo.SelectedItem = (loopTypeString == "COLLECTION") ? "COLLECTION" : "INTEGER";
        }

        /// <summary>
        /// Swaps the panel for the chosen loop type, keeping what the old panel held.
        /// </summary>
        private void loopTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.m_Control != null)
            {
                if (this.m_Type == LoopType.Integer)
                {
                    this.m_BeginString = this.GetBeginString();
                    this.m_EndString = this.GetEndString();
                    this.m_IteratorString = this.GetIteratorString();
                    this.m_IncrementString = this.GetIncrementString();
                }
                else
                {
                    this.m_CollectionNameString = this.GetCollectionNameString();
                }
                this.splitContainer1.Panel2.Controls.Remove(this.m_Control);
                this.m_Control.Dispose();
            }
            this.m_Type = (this.loopTypeCombo.Text == "COLLECTION") ? LoopType.Collection : LoopType.Integer;
            if (this.m_Type == LoopType.Integer)
                this.m_Control = new LoopIntegerControl(this.m_BeginString, this.m_EndString, this.m_IteratorString, this.m_IncrementString);
            else
                this.m_Control = new LoopCollectionControl(this.m_CollectionNameString);
            this.splitContainer1.Panel2.Controls.Add(this.m_Control);
            this.splitContainer1.SplitterDistance = this.m_splitterDistance;
            this.m_Control.Size = new Size(this.Size.Width, this.m_Control.Size.Height);
        }
    }
}
