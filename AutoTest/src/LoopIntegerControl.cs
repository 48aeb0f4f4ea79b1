/*
 * Edits a counted loop with four ASCII text boxes: iterator name on the top row, then begin, end
 * and increment side by side below it. The constructor builds the designer layout first and then
 * copies its strings into the boxes. LoopControl calls the getters through m_Control while the
 * integer loop type is selected. The iterator getter is the only one that changes the text.
 */
using Common.TextBoxAscii;
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace AutoTest
{
    /// <summary>
    /// Editor for a counted loop step. Begin, end, iterator and increment are kept and returned as
    /// raw text; nothing here parses or checks them.
    /// </summary>
    public class LoopIntegerControl : UserControl
    {
        private Label labelIncrement;
        private TextBoxAscii textBoxIncrement;
        private Label labelIterator;
        private TextBoxAscii textBoxIterator;
        private Label labelEnd;
        private TextBoxAscii textBoxEnd;
        private Label labelBegin;
        private TextBoxAscii textBoxBegin;
        private System.ComponentModel.Container components = null;


        public LoopIntegerControl(string beginString, string endString, string iteratorString, string incrementString)
        {
            // If building the child controls throws, the partly built control is disposed and the
            // exception still reaches the caller.
            bool initialized = false;
            try
            {
                // A failure in either the designer layout or the text assignments lands in the
                // finally block, because initialized is set only after both finish.
                InitializeControl(beginString, endString, iteratorString, incrementString);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                    base.Dispose(true);
            }
        }

        private void InitializeControl(string beginString, string endString, string iteratorString, string incrementString)
        {
            InitializeComponent();

            // The boxes exist only after InitializeComponent, so the values are filled in after
            // it.
            this.textBoxBegin.Text = beginString;
            this.textBoxEnd.Text = endString;
            this.textBoxIterator.Text = iteratorString;
            this.textBoxIncrement.Text = incrementString;
        }

        /// <summary>
        /// The designer container is disposed only when disposing is true; the child boxes are
        /// released by the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Tab order runs iterator (0), begin (1), end (2), increment (3), which follows the top
        /// row and then the second row from left to right.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelIncrement = new System.Windows.Forms.Label();
            this.textBoxIncrement = new Common.TextBoxAscii.TextBoxAscii();
            this.labelIterator = new System.Windows.Forms.Label();
            this.textBoxIterator = new Common.TextBoxAscii.TextBoxAscii();
            this.labelEnd = new System.Windows.Forms.Label();
            this.textBoxEnd = new Common.TextBoxAscii.TextBoxAscii();
            this.labelBegin = new System.Windows.Forms.Label();
            this.textBoxBegin = new Common.TextBoxAscii.TextBoxAscii();
            this.SuspendLayout();
            // 
            // labelIncrement
            // 
            this.labelIncrement.AutoSize = true;
            this.labelIncrement.Location = new System.Drawing.Point(174, 45);
            this.labelIncrement.Name = "labelIncrement";
            this.labelIncrement.Size = new System.Drawing.Size(54, 13);
            this.labelIncrement.TabIndex = 335;
            this.labelIncrement.Text = "Increment";
            // 
            // textBoxIncrement
            // 
            this.textBoxIncrement.Location = new System.Drawing.Point(177, 60);
            this.textBoxIncrement.Name = "textBoxIncrement";
            this.textBoxIncrement.Size = new System.Drawing.Size(63, 20);
            this.textBoxIncrement.TabIndex = 3;
            // 
            // labelIterator
            // 
            this.labelIterator.AutoSize = true;
            this.labelIterator.Location = new System.Drawing.Point(5, 5);
            this.labelIterator.Name = "labelIterator";
            this.labelIterator.Size = new System.Drawing.Size(71, 13);
            this.labelIterator.TabIndex = 333;
            this.labelIterator.Text = "Iterator Name";
            // 
            // textBoxIterator
            // 
            this.textBoxIterator.Location = new System.Drawing.Point(5, 20);
            this.textBoxIterator.Name = "textBoxIterator";
            this.textBoxIterator.Size = new System.Drawing.Size(232, 20);
            this.textBoxIterator.TabIndex = 0;
            // 
            // labelEnd
            // 
            this.labelEnd.AutoSize = true;
            this.labelEnd.Location = new System.Drawing.Point(89, 44);
            this.labelEnd.Name = "labelEnd";
            this.labelEnd.Size = new System.Drawing.Size(57, 13);
            this.labelEnd.TabIndex = 331;
            this.labelEnd.Text = "End Count";
            // 
            // textBoxEnd
            // 
            this.textBoxEnd.Location = new System.Drawing.Point(92, 60);
            this.textBoxEnd.Name = "textBoxEnd";
            this.textBoxEnd.Size = new System.Drawing.Size(63, 20);
            this.textBoxEnd.TabIndex = 2;
            // 
            // labelBegin
            // 
            this.labelBegin.AutoSize = true;
            this.labelBegin.Location = new System.Drawing.Point(5, 45);
            this.labelBegin.Name = "labelBegin";
            this.labelBegin.Size = new System.Drawing.Size(65, 13);
            this.labelBegin.TabIndex = 329;
            this.labelBegin.Text = "Begin Count";
            // 
            // textBoxBegin
            // 
            this.textBoxBegin.Location = new System.Drawing.Point(5, 60);
            this.textBoxBegin.Name = "textBoxBegin";
            this.textBoxBegin.Size = new System.Drawing.Size(63, 20);
            this.textBoxBegin.TabIndex = 1;
            // 
            // LoopIntegerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelIncrement);
            this.Controls.Add(this.textBoxIncrement);
            this.Controls.Add(this.labelIterator);
            this.Controls.Add(this.textBoxIterator);
            this.Controls.Add(this.labelEnd);
            this.Controls.Add(this.textBoxEnd);
            this.Controls.Add(this.labelBegin);
            this.Controls.Add(this.textBoxBegin);
            this.Name = "LoopIntegerControl";
            this.Size = new System.Drawing.Size(510, 90);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        public string GetBeginString()
        {
            // Returned exactly as typed, with no trimming, so an empty box gives an empty string.
            return this.textBoxBegin.Text;
        }

        public string GetEndString()
        {
            return this.textBoxEnd.Text;
        }

        public string GetIteratorString()
        {
            // Upper-casing happens only when the value is read, so the box itself keeps the user's
            // casing.
            string iteratorString = this.textBoxIterator.Text;

            // The iterator name is upper-cased with the current culture, so "i" and "I" come back
            // identical.
            return iteratorString.ToUpper();
        }

        public string GetIncrementString()
        {
            return this.textBoxIncrement.Text;
        }
    }
}
