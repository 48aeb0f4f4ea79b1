/*
 * Hosts a loop-step editor: a loop-type drop-down above a split area, plus one child panel held in
 * m_Control for the chosen type. Each Get...String method reads from the live child panel when
 * m_Type names that panel's type. Otherwise it returns the string saved in a field, so values for
 * loop types not on screen pass through unchanged. The constructor hands its arguments to
 * InitializeControl, and if that throws, the control is disposed and the exception still reaches
 * the caller. Once loaded the control fills its host, and each resize widens the current child
 * panel to match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design.Serialization;

namespace AutoTest
{
    public partial class LoopControl : UserControl
    {
        private Label labelLoopType;
        private ComboBox loopTypeCombo;
        private SplitContainer splitContainer1;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// m_Control holds the panel for the current loop type. Each getter casts it according to
        /// m_Type, so the two must agree or the cast throws InvalidCastException.
        /// </summary>
        private UserControl m_Control;
        private int m_splitterDistance;
        private LoopType m_Type;
        private List<string> m_AvailableNCENumbers;
        private ControlVarSelector m_ValueSelector;
        private string m_NceNumberString;
        private string m_VarNameString;
        private string m_VarNameTypeString;
        private string m_Value1String;
        private string m_Value1TypeString;
        private string m_Value2String;
        private string m_Value2TypeString;
        private string m_MathOpString;
        private string m_MaxLoopsString;
        private string m_CollectionNameString;
        /// <summary>
        /// These fields hold values for loop types not currently shown; a getter returns them
        /// unchanged when m_Type is a different type.
        /// </summary>
        private string m_LoopTypeString;
        private string m_BeginString;
        private string m_EndString;
        private string m_IteratorString;
        private string m_IncrementString;

        /// <summary>
        /// The seven strings are passed unchanged, in the same order, to InitializeControl; begin,
        /// end, iterator and increment are the counted-loop values that GetBeginString and its
        /// siblings return later.
        /// </summary>
        public LoopControl(
            string loopTypeString,
            string uniqueNameString,
            string beginString,
            string endString,
            string iteratorString,
            string incrementString,
            string maxLoopsString)
        {
            // On failure the half-built control is disposed before the exception leaves the
            // constructor.
            bool initialized = false;
            try
            {
                this.InitializeControl(
                    loopTypeString,
                    uniqueNameString,
                    beginString,
                    endString,
                    iteratorString,
                    incrementString,
                    maxLoopsString);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// The designer's component container is released only on an explicit dispose; when
        /// disposing is false, only the base cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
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
            this.labelLoopType = new System.Windows.Forms.Label();
            this.loopTypeCombo = new System.Windows.Forms.ComboBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelLoopType
            // 
            this.labelLoopType.AutoSize = true;
            this.labelLoopType.Location = new System.Drawing.Point(5, 5);
            this.labelLoopType.Name = "labelLoopType";
            this.labelLoopType.Size = new System.Drawing.Size(58, 13);
            this.labelLoopType.TabIndex = 317;
            this.labelLoopType.Text = "Loop Type";
            // 
            // loopTypeCombo
            // 
            this.loopTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.loopTypeCombo.FormattingEnabled = true;
            this.loopTypeCombo.Location = new System.Drawing.Point(5, 20);
            this.loopTypeCombo.Name = "loopTypeCombo";
            this.loopTypeCombo.Size = new System.Drawing.Size(113, 21);
            this.loopTypeCombo.TabIndex = 316;
            this.loopTypeCombo.SelectedIndexChanged += new System.EventHandler(this.loopTypeCombo_SelectedIndexChanged);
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
            this.splitContainer1.Size = new System.Drawing.Size(510, 135);
            this.splitContainer1.SplitterDistance = 45;
            this.splitContainer1.SplitterWidth = 1;
            this.splitContainer1.TabIndex = 335;
            // 
            // LoopControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelLoopType);
            this.Controls.Add(this.loopTypeCombo);
            this.Controls.Add(this.splitContainer1);
            this.Name = "LoopControl";
            this.Size = new System.Drawing.Size(510, 135);
            this.Load += new System.EventHandler(this.LoopControl_Load);
            this.Resize += new System.EventHandler(this.LoopControl_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void LoopControl_Load(object sender, EventArgs e)
        {
            // Fills whatever container hosts it once loaded.
            this.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Reads the name live from the collection panel while that type is selected, so unsaved
        /// edits are included; for any other type it returns m_CollectionNameString.
        /// </summary>
        public string GetCollectionNameString()
        {
            if (this.m_Type == LoopType.Collection)
                return ((LoopCollectionControl)this.m_Control).GetCollectionNameString();
            else
                return this.m_CollectionNameString;
        }

        public string GetLoopTypeString()
        {
            // Returns the displayed item text, not m_Type; with nothing selected in this drop-down
            // list it is empty.
            return this.loopTypeCombo.Text;
        }

        /// <summary>
        /// While the integer type is selected, the text comes straight from the panel's box, so
        /// whatever is typed there is returned at once; for other types m_BeginString is returned
        /// as stored.
        /// </summary>
        public string GetBeginString()
        {
            if (this.m_Type == LoopType.Integer)
                return ((LoopIntegerControl)this.m_Control).GetBeginString();
            else
                return this.m_BeginString;
        }

        /// <summary>
        /// Uses the same m_Type dispatch as GetBeginString, but reads the end box.
        /// </summary>
        public string GetEndString()
        {
            if (this.m_Type == LoopType.Integer)
                return ((LoopIntegerControl)this.m_Control).GetEndString();
            else
                return this.m_EndString;
        }

        public string GetIteratorString()
        {
            // Only the live integer panel upper-cases the iterator; the stored value comes back as
            // it was given.
            if (this.m_Type == LoopType.Integer)
                return ((LoopIntegerControl)this.m_Control).GetIteratorString();
            else
                return this.m_IteratorString;
        }

        /// <summary>
        /// Uses the same m_Type dispatch; the increment is returned as text, and nothing here
        /// checks that it is a number.
        /// </summary>
        public string GetIncrementString()
        {
            if (this.m_Type == LoopType.Integer)
                return ((LoopIntegerControl)this.m_Control).GetIncrementString();
            else
                return this.m_IncrementString;
        }

        private void LoopControl_Resize(object sender, EventArgs e)
        {
            // m_Control is null until a loop panel is created. Only the width follows this
            // control; the panel keeps its own height.
            if (this.m_Control != null)
            {
                // For example, if this control becomes 640 wide and the panel is 90 high, the
                // panel is resized to 640 by 90.
                this.m_Control.Size = new Size(this.Size.Width, this.m_Control.Size.Height);
            }
        }
    }
}
