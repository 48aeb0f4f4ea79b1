/*
 * Provides a WinForms panel where the user enters up to six variable values and, optionally, a
 * calculation over them. The constructor copies a hidden template row (select button, text box,
 * name label, type label) six times into parallel lists, stacking the copies at a fixed vertical
 * pitch. UpdateControlsShowing shows as many rows as are in use and moves the calculation box
 * below the last one. The Add and Remove buttons keep the row count between 1 and 6, and the Use
 * Math check box decides whether more than the first row shows. Select buttons pass a row's text
 * box and type label, with the stored nce number string, to Module1, and the getters let the
 * caller read back the values, types, calculation and settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace AutoTest
{
	/// <summary>
	/// Summary description for Math.
	/// </summary>
	public partial class MathControl : UserControl
	{	
		/// <summary>
		/// Variables used by this control
		/// </summary>
		private int m_numVariables;
		private Label labelVar1;
		private Button buttonRemove;
		private Button buttonAdd;
		private Button buttonValidate;
		private Common.TextBoxAscii.TextBoxAscii textBoxCalc;
		private Label labelCalculation;
		private CheckBox checkBoxUseMath;
		private Common.TextBoxAscii.TextBoxAscii textBoxV1;
		private Button buttonSelectV1;
		/// <summary>
		/// These lists run in parallel, so index i in each list belongs to the same generated row.
		/// Only the generated rows are stored here; the designer's template controls are not.
		/// </summary>
		private List<TextBox> textBoxVariables; 
		private List<Button> buttonVariables;
		private List<Label> labelVariables;
		private List<Label> labelVariableTypes;
        private Label labelV1Type;
        private GroupBox groupBoxMath;
		/// <summary>
		/// This is the vertical distance between rows, measured in the constructor from the
		/// designer layout.
		/// </summary>
		private int m_spacing;
		private int m_nceNumber;
        /// <summary>
        /// Supplies the autocomplete lists for the rows and is passed to Module1 on every Select
        /// click.
        /// </summary>
        private ControlVarSelector m_ValueSelector;
        /// <summary>
        /// Used for autocomplete and handed to the selector on each Select click. It starts as "1"
        /// until SetNceNumberString replaces it.
        /// </summary>
        private string m_nceNumberString;
        private ContextMenuStrip contextMenuStripGoToGAP;
        private ToolStripMenuItem gAPToolStripMenuItem;

        private System.ComponentModel.IContainer components;
								
        /// <summary>  
        /// General constructor used by most components. This constructor will
        /// create the Math structure.
        /// </summary>
		public MathControl(ControlVarSelector valueSelector)
		{
            textBoxVariables = new List<TextBox>();
			buttonVariables = new List<Button>();
			labelVariables = new List<Label>();
			labelVariableTypes = new List<Label>();

			//  This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// The row count starts at one, so Remove is disabled until Add has been pressed.
			m_numVariables = 1;
			buttonRemove.Enabled = false;
			
			//  This will load the remaining math variable controls with the default exception of validate
			Point oldPos= textBoxCalc.Location;
			Point newPos = textBoxV1.Location;
			// The pitch comes from the designer layout: textBoxCalc sits at Y 95 and textBoxV1 at
			// Y 55, giving 40. Row i is therefore placed 40*i below the template.
			m_spacing = oldPos.Y - newPos.Y;
			for (int i = 0; i < 6; i++)
			{
				// n is the one-based row number used in control names and the "V" captions.
				int n = i + 1;
				TextBox textBoxNew= new TextBox();
				textBoxNew.Anchor = textBoxV1.Anchor;
				textBoxNew.Size = textBoxV1.Size;
				textBoxNew.AutoCompleteMode = textBoxV1.AutoCompleteMode;
				textBoxNew.AutoCompleteSource = textBoxV1.AutoCompleteSource;
				textBoxNew.Enabled = textBoxV1.Enabled;
				textBoxNew.Name = "textBoxV_" + n.ToString();
				// Tag holds the zero-based row index, matching the position in textBoxVariables.
				textBoxNew.Tag = i;
                textBoxNew.BackColor = textBoxV1.BackColor;
				textBoxVariables.Add(textBoxNew);
				// Row 0 gets a zero offset and lands exactly on the hidden template textBoxV1. Row
				// 2 lands 80 pixels lower.
				Size sizeNew = new Size(0,m_spacing*i);
				Point locationNew = textBoxV1.Location + sizeNew;
                textBoxNew.Location = locationNew;
                // Every row shares the template's context menu, so each text box offers the "-->
                // GAP" item.
                textBoxNew.ContextMenuStrip = textBoxV1.ContextMenuStrip;
                textBoxNew.TextChanged += new EventHandler(this.textBox_TextChanged);
				// Autocomplete starts from nce number "1", matching the default m_nceNumberString
				// set below. SetNceNumberString refreshes it later.
				textBoxNew.AutoCompleteCustomSource = valueSelector.UpdateAutoCompleteString("1", AutoComplete.All);
                // Tab order interleaves each row as button then text box: row 0 gets 3 and 4, row
                // 1 gets 5 and 6. These follow the check box (0), Add (1) and Remove (2).
                textBoxNew.TabIndex = i * 2 + 4;

                Button buttonNew = new Button();
				buttonNew.Size = buttonSelectV1.Size;
				buttonNew.Text = "Select";
				buttonNew.Name = "buttonV_" + n.ToString();
				// buttonSelect_Click reads this Tag to find which row's text box and type label to
				// fill.
				buttonNew.Tag = i;
                buttonNew.BackColor = buttonSelectV1.BackColor;
				Size sizeDifference = new Size(0,m_spacing*i);
				Point locationDifference = buttonSelectV1.Location + sizeDifference;
				buttonNew.Location = locationDifference;
				buttonNew.Click += new System.EventHandler(this.buttonSelect_Click);
                buttonNew.TabIndex = i * 2 + 3;
				buttonVariables.Add(buttonNew);

				Label labelNew = new Label();
				labelNew.Size = labelVar1.Size;
				labelNew.Text = "V" + n.ToString();
				labelNew.Name = "labelV_" + n.ToString();
				labelNew.TextAlign = labelVar1.TextAlign;
                labelNew.BackColor = labelVar1.BackColor;
				Size sizeNew1 = new Size(0,m_spacing*i);
				Point locationNew1 = labelVar1.Location + sizeNew1;
				labelNew.Location = locationNew1;
				labelVariables.Add(labelNew);

				Label labelType= new Label();
				labelType.Size = labelV1Type.Size;
				labelType.TextAlign = labelV1Type.TextAlign;
				labelType.Name = "labelVType_" + n.ToString();
				labelType.Tag = i;
				labelType.TextAlign = labelV1Type.TextAlign;
                labelType.BackColor = labelV1Type.BackColor;
				labelVariableTypes.Add(labelType);
				Size sizeDifference1 = new Size(0,m_spacing*i);
				Point locationDifference1 = labelV1Type.Location + sizeDifference1;
				labelType.Location = locationDifference1;
				
                // The rows are added to the control itself, not to groupBoxMath, so their
                // coordinates match those of the templates they copy.
                Controls.Add(textBoxNew);
                Controls.Add(buttonNew);
                Controls.Add(labelNew);
                Controls.Add(labelType);
			} 
			// Later-added controls sit lower in the z-order, so without this the group box would
			// cover the generated rows.
			groupBoxMath.SendToBack();

            //  Store the value selector
            m_ValueSelector = valueSelector;

            //  Default ncenumberstring value.
            m_nceNumberString = "1";

            //  Clear the checkbox and invisible stuff
            checkBoxUseMath.Checked = false;

			// Setting Checked to false raises no CheckedChanged when the box is already clear, so
			// this call applies the initial layout: only row 0 shows, captioned "Variable".
			UpdateControlsShowing();
		} // End Constructor


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // base.Dispose runs in the finally block, so the control is still released if
                // disposing the designer components throws.
                try
                {
                    if(components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose( true );
                }
            }
            else
            {
                // On the finalizer path only the base class is released; the components container
                // is left alone.
                base.Dispose( false );
            }
        }


        #region Component Designer generated code


        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelVar1 = new System.Windows.Forms.Label();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonValidate = new System.Windows.Forms.Button();
            this.textBoxCalc = new Common.TextBoxAscii.TextBoxAscii();
            this.labelCalculation = new System.Windows.Forms.Label();
            this.checkBoxUseMath = new System.Windows.Forms.CheckBox();
            this.textBoxV1 = new Common.TextBoxAscii.TextBoxAscii();
            this.buttonSelectV1 = new System.Windows.Forms.Button();
            this.labelV1Type = new System.Windows.Forms.Label();
            this.groupBoxMath = new System.Windows.Forms.GroupBox();
            this.contextMenuStripGoToGAP = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.gAPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupBoxMath.SuspendLayout();
            this.contextMenuStripGoToGAP.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelVar1
            // 
            this.labelVar1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.labelVar1.Location = new System.Drawing.Point(10, 40);
            this.labelVar1.Name = "labelVar1";
            this.labelVar1.Size = new System.Drawing.Size(50, 15);
            this.labelVar1.TabIndex = 337;
            this.labelVar1.Text = "Variable 1";
            this.labelVar1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelVar1.Visible = false;
            // 
            // buttonRemove
            // 
            this.buttonRemove.Location = new System.Drawing.Point(359, 13);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(112, 23);
            this.buttonRemove.TabIndex = 2;
            this.buttonRemove.Text = "Remove Variable";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // buttonAdd
            // 
            this.buttonAdd.Location = new System.Drawing.Point(225, 13);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(102, 23);
            this.buttonAdd.TabIndex = 1;
            this.buttonAdd.Text = "Add Variable";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // buttonValidate
            // 
            this.buttonValidate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonValidate.Location = new System.Drawing.Point(390, 92);
            this.buttonValidate.Name = "buttonValidate";
            this.buttonValidate.Size = new System.Drawing.Size(108, 23);
            this.buttonValidate.TabIndex = 101;
            this.buttonValidate.Text = "Validate Calculation";
            this.buttonValidate.UseVisualStyleBackColor = true;
            this.buttonValidate.Click += new System.EventHandler(this.buttonValidate_Click);
            // 
            // textBoxCalc
            // 
            this.textBoxCalc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxCalc.Location = new System.Drawing.Point(13, 95);
            this.textBoxCalc.Name = "textBoxCalc";
            this.textBoxCalc.Size = new System.Drawing.Size(371, 20);
            this.textBoxCalc.TabIndex = 100;
            this.textBoxCalc.Text = "V1";
            // 
            // labelCalculation
            // 
            this.labelCalculation.BackColor = System.Drawing.SystemColors.ControlLight;
            this.labelCalculation.Location = new System.Drawing.Point(10, 80);
            this.labelCalculation.Name = "labelCalculation";
            this.labelCalculation.Size = new System.Drawing.Size(59, 14);
            this.labelCalculation.TabIndex = 332;
            this.labelCalculation.Text = "Calculation";
            this.labelCalculation.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // checkBoxUseMath
            // 
            this.checkBoxUseMath.AutoSize = true;
            this.checkBoxUseMath.BackColor = System.Drawing.SystemColors.ControlLight;
            this.checkBoxUseMath.Location = new System.Drawing.Point(81, 15);
            this.checkBoxUseMath.Name = "checkBoxUseMath";
            this.checkBoxUseMath.Size = new System.Drawing.Size(72, 17);
            this.checkBoxUseMath.TabIndex = 0;
            this.checkBoxUseMath.Text = "Use Math";
            this.checkBoxUseMath.UseVisualStyleBackColor = false;
            this.checkBoxUseMath.CheckedChanged += new System.EventHandler(this.checkBoxUseMath_CheckedChanged);
            // 
            // textBoxV1
            // 
            this.textBoxV1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxV1.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.textBoxV1.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.textBoxV1.ContextMenuStrip = this.contextMenuStripGoToGAP;
            this.textBoxV1.Location = new System.Drawing.Point(61, 55);
            this.textBoxV1.Name = "textBoxV1";
            this.textBoxV1.Size = new System.Drawing.Size(437, 20);
            this.textBoxV1.TabIndex = 4;
            this.textBoxV1.Visible = false;
            this.textBoxV1.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            // 
            // buttonSelectV1
            // 
            this.buttonSelectV1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonSelectV1.Location = new System.Drawing.Point(10, 55);
            this.buttonSelectV1.Name = "buttonSelectV1";
            this.buttonSelectV1.Size = new System.Drawing.Size(45, 20);
            this.buttonSelectV1.TabIndex = 3;
            this.buttonSelectV1.Text = "Select";
            this.buttonSelectV1.UseVisualStyleBackColor = true;
            this.buttonSelectV1.Visible = false;
            this.buttonSelectV1.Click += new System.EventHandler(this.buttonSelect_Click);
            // 
            // labelV1Type
            // 
            this.labelV1Type.BackColor = System.Drawing.SystemColors.ControlLight;
            this.labelV1Type.Location = new System.Drawing.Point(56, 39);
            this.labelV1Type.Name = "labelV1Type";
            this.labelV1Type.Size = new System.Drawing.Size(437, 16);
            this.labelV1Type.TabIndex = 330;
            this.labelV1Type.Text = "GAP BLOCK";
            this.labelV1Type.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.labelV1Type.Visible = false;
            // 
            // groupBoxMath
            // 
            this.groupBoxMath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxMath.BackColor = System.Drawing.SystemColors.ControlLight;
            this.groupBoxMath.Controls.Add(this.labelV1Type);
            this.groupBoxMath.Controls.Add(this.labelCalculation);
            this.groupBoxMath.Location = new System.Drawing.Point(5, 0);
            this.groupBoxMath.Name = "groupBoxMath";
            this.groupBoxMath.Size = new System.Drawing.Size(500, 320);
            this.groupBoxMath.TabIndex = 338;
            this.groupBoxMath.TabStop = false;
            this.groupBoxMath.Text = "Value";
            // 
            // contextMenuStripGoToGAP
            // 
            this.contextMenuStripGoToGAP.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.gAPToolStripMenuItem});
            this.contextMenuStripGoToGAP.Name = "contextMenuStripGoToGAP";
            this.contextMenuStripGoToGAP.Size = new System.Drawing.Size(119, 26);
            // 
            // gAPToolStripMenuItem
            // 
            this.gAPToolStripMenuItem.Name = "gAPToolStripMenuItem";
            this.gAPToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.gAPToolStripMenuItem.Text = "--> GAP";
            this.gAPToolStripMenuItem.Click += new System.EventHandler(this.gAPToolStripMenuItem_Click);
            // 
            // MathControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelVar1);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.buttonValidate);
            this.Controls.Add(this.textBoxCalc);
            this.Controls.Add(this.checkBoxUseMath);
            this.Controls.Add(this.textBoxV1);
            this.Controls.Add(this.buttonSelectV1);
            this.Controls.Add(this.groupBoxMath);
            this.Name = "MathControl";
            this.Size = new System.Drawing.Size(510, 325);
            this.groupBoxMath.ResumeLayout(false);
            this.contextMenuStripGoToGAP.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion



        /// <summary>
        /// Supposed to Add another Math variable
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonAdd_Click(object sender, System.EventArgs e)
        {
            // Add a new variable
            buttonRemove.Enabled = true;
            // The count is capped at six, the number of rows built. Going from 5 to 6 disables
            // Add, so later code never indexes past the lists.
            m_numVariables = m_numVariables + 1;
            if (m_numVariables >= 6)
                buttonAdd.Enabled = false;
            UpdateControlsShowing();			
        } // End buttonAdd_Click


        /// <summary>
        /// Supposed to remove this Math variable
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonRemove_Click(object sender, System.EventArgs e)
        {
            // Remove remove the last variable
            buttonAdd.Enabled = true;
            // The last row's text is cleared before the count drops, so the row comes back empty
            // if Add shows it again. With 3 rows this clears index 2.
            textBoxVariables[m_numVariables-1].Text = "";
            m_numVariables = m_numVariables - 1;
            // Remove is disabled at one, so this button cannot take the count below one row.
            if (m_numVariables <= 1)
                buttonRemove.Enabled = false;
            UpdateControlsShowing();			
        } // End buttonRemove_Click

        /// <summary>
        /// Event called when the check box changes values
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxUseMath_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateControlsShowing();
        } // End checkBoxUseMath_CheckedChanged

        /// <summary>
        /// Updates what is showing based on checkboxes and textboxes
        /// </summary>
        private void UpdateControlsShowing()
        {
            // Set show or not show the add and remove buttons
            buttonAdd.Visible = checkBoxUseMath.Checked;
            buttonRemove.Visible = checkBoxUseMath.Checked;
            // Show or not show the calulation stuff
            buttonValidate.Visible = checkBoxUseMath.Checked;
            textBoxCalc.Visible = checkBoxUseMath.Checked;
            labelCalculation.Visible = checkBoxUseMath.Checked;
            
            // Set the "V1" label
            if (checkBoxUseMath.Checked)
                labelVariables[0].Text = "V1";
            else
                labelVariables[0].Text = "Variable";
            
            // Readjust the calculation and calculation labels
            int vert = m_numVariables * m_spacing;
            // The calculation row goes one pitch below the last row in use. With 2 rows vert is
            // 80, so the text box and Validate button move to Y 55+80=135 and the label to
            // 40+80=120. The stored count is used even when Use Math is off, though these controls
            // are then hidden.
            labelCalculation.Location = new Point(labelCalculation.Location.X,
                                                  labelVar1.Location.Y + vert);
            textBoxCalc.Location = new Point(textBoxCalc.Location.X,
                                             textBoxV1.Location.Y + vert);
            buttonValidate.Location = new Point(buttonValidate.Location.X,
                                                textBoxV1.Location.Y + vert);

            // Now show only the number of variables we need.
            int numShows = m_numVariables;
            // If we don't need all the text boxes, just set the first control showing to true
            if (!checkBoxUseMath.Checked)
                numShows = 1;
            // With Use Math off only row 0 shows, but m_numVariables is kept. Turning Use Math
            // back on restores the earlier rows and their text.
            for (int i = 0; i < numShows; i++)
            {
                textBoxVariables[i].Visible = true;
                labelVariables[i].Visible = true;
                buttonVariables[i].Visible = true;
                labelVariableTypes[i].Visible = true;
            }
            // Make sure we make the other invisible
            for (int i = numShows; i < 6; i++)
            {
                // Rows past the count are hidden but keep their text, except for the row that
                // Remove cleared.
                textBoxVariables[i].Visible = false;
                labelVariables[i].Visible = false;
                buttonVariables[i].Visible = false;
                labelVariableTypes[i].Visible = false;
            }
        } // End UpdateControlsShowing

        /// <summary>
        /// Returns the value string from the specified string
        /// </summary>
        /// <param name="varNumber">the number to get the value of</param>
        /// <returns></returns>
        public String GetValueString(int varNumber)
        {
            // varNumber is a zero-based row index; values outside 0 to 5 throw from the list
            // indexer. Hidden rows and rows beyond GetNumVariables still return whatever text they
            // hold.
            return (textBoxVariables[varNumber]).Text;
        } // End GetValueString

        /// <summary>
        /// Returns the value type name from the specified value type
        /// </summary>
        /// <param name="varNumber">the number of the variable to get</param>
        /// <returns></returns>
        public String GetValueTypeString(int varNumber)
        {
            // Generated type labels start empty and are filled only through the selector call in
            // buttonSelect_Click.
            return (labelVariableTypes[varNumber]).Text;
        } // End GetValueTypeString()

        /// <summary>
        /// Gets the calculation string of the current calulation
        /// </summary>
        /// <returns>the resulting string</returns>
        public String GetCalculationString()
        {
            return textBoxCalc.Text;
        } // End GetCalculationString

        /// <summary>
        /// Returns true if we are using a calculation, false if not.
        /// </summary>
        /// <returns>a bool determining if we are using the calculation or not</returns>
        public bool GetUseCalculation()
        {
            // When this is false only row 0 is shown, whatever GetNumVariables returns.
            return checkBoxUseMath.Checked;
        } // End GetUseCalculation

        /// <summary>
        /// Returns the number of variables being used by the calculation
        /// </summary>
        /// <returns>the number of variables</returns>
        public int GetNumVariables()
        {
            // This returns the stored count even when Use Math is off and only one row shows, so
            // callers need GetUseCalculation to know how many rows apply.
            return m_numVariables;
        } // End GetNumVariables

        /// <summary>
        /// Sets the title on the group box.
        /// </summary>
        /// <param name="title">the title to set to the group box</param>
        public void SetTitle(String title)
        {
            groupBoxMath.Text = title;
        } // End SetTitle

        /// <summary>
        /// Sets the Nce number string
        /// </summary>
        /// <param name="nceNumberString">the nce number string</param>
        public void SetNceNumberString(String nceNumberString)
        {
            // The new string is stored for later Select clicks, and autocomplete is refreshed on
            // all six rows, hidden ones included.
            m_nceNumberString = nceNumberString;

            // Copy in the auto complete string to the value strings
            for (int i = 0; i < 6; i++)
                textBoxVariables[i].AutoCompleteCustomSource = m_ValueSelector.UpdateAutoCompleteString(nceNumberString, AutoComplete.All);
        } // End SetNceNumberString

        /// <summary>
        /// clicking on a Select button opens the appropriate value selection UI
        /// Load the method selection form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonSelect_Click(object sender, System.EventArgs e)
        {
            // The row index comes from the Tag that the constructor set on each generated button.
            int index = (int)(((Button)sender).Tag);			
            TextBox textBox = textBoxVariables[index];
            Label label = labelVariableTypes[index];
            String ncenumber = m_nceNumberString;

            // The selector receives the row's own text box and type label, together with the
            // current nce number string rather than the constructor default.
            Module1.SelectValueFromSelector(m_ValueSelector, textBox, label, false, false, true, true, ncenumber);
        } // End buttonSelect_Click


		private void gAPToolStripMenuItem_Click(object sender, EventArgs e)
		{
            // The sender is the menu item shared by every row's text box, and it is forwarded
            // unchanged to Module1.
            Module1.GAPToolStripMenuItem_Click(sender);
        }

    }
}
