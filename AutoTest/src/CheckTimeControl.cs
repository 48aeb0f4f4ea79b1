/*
 * Lays out the input fields for a timing check, fills them from saved strings, and returns each
 * field's current text through its own getter. InitializeComponent builds the layout first, then
 * InitializeControl restores values in a fixed order, because handlers fired by those writes read
 * the node combo and m_ValueSelector. Changing the node rebuilds the variable autocomplete list,
 * and editing the variable name refreshes its type label through Module1. The Select button and
 * the context-menu item hand their work to Module1, and Dispose releases the designer container
 * that owns the context menu.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Common.TextBoxAscii;
namespace AutoTest
{
	/// <summary>
	/// Panel for a timing check: node, start-time variable, monitored variable, target value, time
	/// window, tolerances and error action.
	/// </summary>
	public class CheckTimeControl : UserControl
	{
		/// <summary>
		/// Stays null until InitializeControl assigns it partway through, so handlers that can fire
		/// earlier must not assume it is set.
		/// </summary>
		public ControlVarSelector m_ValueSelector;

		private ComboBox errorActCombo;
		private Label label8;
		private ComboBox nceNumberCombo;
		private Label label3;
		private TextBoxAscii varNameTextBox;
		private Button selectVarNameButton;
		private Label label2;
		private Label label1;
		private TextBoxAscii valForOpTextBox;
		private Label label5;
		private TextBoxAscii tolForValTextBox;
		private Label label6;
		private TextBoxAscii tolForDeltaTTextBox;
		private Label label7;
		private TextBoxAscii deltaTTextBox;
		private Label varNameTypeLabel;
		private Label label4;
		private ComboBox varForInitTimeCombo;
		private ContextMenuStrip contextMenuStripGoToGAP;
		private ToolStripMenuItem gAPToolStripMenuItem;
		/// <summary>
		/// Created first in InitializeComponent so the context menu can be registered with it, and
		/// released by DisposeComponents.
		/// </summary>
		private IContainer components;

		/// <summary>
		/// A failure while building disposes the control before the exception leaves the
		/// constructor.
		/// </summary>
		public CheckTimeControl(List<string> availableNCENumbers, ControlVarSelector valueSelector, string nceNumberString, string varForInitTimeString, string varNameString, string varNameTypeString, string valForOpString, string tolForValString, string deltaTString, string tolForDeltaTString, string errorActString)
		{
			// Becomes true only once InitializeControl returns, so the finally block disposes only
			// on the exception path.
			bool obj = default(bool);
			try
			{
				InitializeControl(availableNCENumbers, valueSelector, nceNumberString, varForInitTimeString, varNameString, varNameTypeString, valForOpString, tolForValString, deltaTString, tolForDeltaTString, errorActString);
				obj = true;
			}
			finally
			{
				if (!obj)
				{
					base.Dispose(true);
				}
			}
		}

		private void InitializeControl(List<string> availableNCENumbers, ControlVarSelector valueSelector, string nceNumberString, string varForInitTimeString, string varNameString, string varNameTypeString, string valForOpString, string tolForValString, string deltaTString, string tolForDeltaTString, string errorActString)
		{
			// Every later step writes into controls created here, so this call must come first.
			InitializeComponent();
			// Called before the variable name is restored, so the TextChanged handler and the
			// autocomplete lookup both see the saved node rather than an empty combo.
			Module1.InitNceNumberCombo(nceNumberCombo, availableNCENumbers, nceNumberString);
			Module1.InitLocalVarCombo(varForInitTimeCombo, varForInitTimeString);
			// Stored before the variable name text is set, so the TextChanged handler can run with
			// the selector already available.
			m_ValueSelector = valueSelector;
			// Assigning Text raises TextChanged, which runs Module1.VarNameTextBox_TextChanged
			// against the node number already restored above.
			varNameTextBox.Text = varNameString;
			// The type label is written after the name, overriding whatever the TextChanged
			// handler put there for the restored name.
			varNameTypeLabel.Text = varNameTypeString;
			valForOpTextBox.Text = valForOpString;
			tolForValTextBox.Text = tolForValString;
			deltaTTextBox.Text = deltaTString;
			tolForDeltaTTextBox.Text = tolForDeltaTString;
			// The combo is a DropDownList, so only entries placed in its list by this call can be
			// shown as its text.
			Module1.InitErrorActionCombo(errorActCombo, errorActString);
			// Autocomplete entries depend on the node, so they are built only after the node combo
			// holds its initial value.
			varNameTextBox.AutoCompleteCustomSource = m_ValueSelector.UpdateAutoCompleteString(nceNumberCombo.Text, AutoComplete.GridValue);
			// Keeps the instance reachable until the method ends, even though the last use of this
			// comes earlier.
			GC.KeepAlive(this);
		}

		private void DisposeComponents()
		{
			// Copied to a local and tested, so disposal is skipped when the container was never
			// created.
			IContainer obj = components;
			if (obj != null)
			{
				obj.Dispose();
			}
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			errorActCombo = new ComboBox();
			label8 = new Label();
			nceNumberCombo = new ComboBox();
			label3 = new Label();
			varNameTextBox = new TextBoxAscii();
			selectVarNameButton = new Button();
			label2 = new Label();
			label1 = new Label();
			valForOpTextBox = new TextBoxAscii();
			label5 = new Label();
			tolForValTextBox = new TextBoxAscii();
			label6 = new Label();
			tolForDeltaTTextBox = new TextBoxAscii();
			label7 = new Label();
			deltaTTextBox = new TextBoxAscii();
			varNameTypeLabel = new Label();
			label4 = new Label();
			varForInitTimeCombo = new ComboBox();
			contextMenuStripGoToGAP = new ContextMenuStrip(components);
			gAPToolStripMenuItem = new ToolStripMenuItem();
			contextMenuStripGoToGAP.SuspendLayout();
			SuspendLayout();
			errorActCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			errorActCombo.FormattingEnabled = true;
			errorActCombo.Location = new Point(390, 20);
			errorActCombo.Name = "errorActCombo";
			errorActCombo.Size = new Size(113, 21);
			errorActCombo.TabIndex = 2;
			label8.AutoSize = true;
			label8.Location = new Point(391, 5);
			label8.Name = "label8";
			label8.Size = new Size(62, 13);
			label8.TabIndex = 308;
			label8.Text = "Error Action";
			nceNumberCombo.FormattingEnabled = true;
			nceNumberCombo.Location = new Point(5, 20);
			nceNumberCombo.Name = "nceNumberCombo";
			nceNumberCombo.Size = new Size(140, 21);
			nceNumberCombo.TabIndex = 0;
			nceNumberCombo.SelectedIndexChanged += nceNumberCombo_SelectedIndexChanged;
			label3.AutoSize = true;
			label3.Location = new Point(5, 5);
			label3.Name = "label3";
			label3.Size = new Size(69, 13);
			label3.TabIndex = 303;
			label3.Text = "Control Node Number";
			varNameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			varNameTextBox.AutoCompleteMode = AutoCompleteMode.Suggest;
			varNameTextBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
			varNameTextBox.ContextMenuStrip = contextMenuStripGoToGAP;
			varNameTextBox.Location = new Point(60, 60);
			varNameTextBox.Name = "varNameTextBox";
			varNameTextBox.Size = new Size(444, 20);
			varNameTextBox.TabIndex = 4;
			varNameTextBox.TextChanged += varNameTextBox_TextChanged;
			selectVarNameButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			selectVarNameButton.Location = new Point(5, 60);
			selectVarNameButton.Name = "selectVarNameButton";
			selectVarNameButton.Size = new Size(50, 20);
			selectVarNameButton.TabIndex = 3;
			selectVarNameButton.Text = "Select";
			selectVarNameButton.UseVisualStyleBackColor = true;
			selectVarNameButton.Click += selectVarNameButton_Click;
			label2.AutoSize = true;
			label2.Location = new Point(5, 45);
			label2.Name = "label2";
			label2.Size = new Size(76, 13);
			label2.TabIndex = 300;
			label2.Text = "Variable Name";
			label1.AutoSize = true;
			label1.Location = new Point(5, 85);
			label1.Name = "label1";
			label1.Size = new Size(98, 13);
			label1.TabIndex = 299;
			label1.Text = "Value for Operation";
			valForOpTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			valForOpTextBox.Location = new Point(5, 100);
			valForOpTextBox.Name = "valForOpTextBox";
			valForOpTextBox.Size = new Size(499, 20);
			valForOpTextBox.TabIndex = 5;
			label5.AutoSize = true;
			label5.Location = new Point(5, 125);
			label5.Name = "label5";
			label5.Size = new Size(100, 13);
			label5.TabIndex = 311;
			label5.Text = "Tolerance for Value";
			tolForValTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tolForValTextBox.Location = new Point(5, 140);
			tolForValTextBox.Name = "tolForValTextBox";
			tolForValTextBox.Size = new Size(499, 20);
			tolForValTextBox.TabIndex = 6;
			label6.AutoSize = true;
			label6.Location = new Point(5, 205);
			label6.Name = "label6";
			label6.Size = new Size(155, 13);
			label6.TabIndex = 315;
			label6.Text = "Tolerance for Delta t (Seconds)";
			tolForDeltaTTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tolForDeltaTTextBox.Location = new Point(5, 220);
			tolForDeltaTTextBox.Name = "tolForDeltaTTextBox";
			tolForDeltaTTextBox.Size = new Size(499, 20);
			tolForDeltaTTextBox.TabIndex = 8;
			label7.AutoSize = true;
			label7.Location = new Point(5, 165);
			label7.Name = "label7";
			label7.Size = new Size(89, 13);
			label7.TabIndex = 313;
			label7.Text = "Delta t (Seconds)";
			deltaTTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			deltaTTextBox.Location = new Point(5, 180);
			deltaTTextBox.Name = "deltaTTextBox";
			deltaTTextBox.Size = new Size(499, 20);
			deltaTTextBox.TabIndex = 7;
			varNameTypeLabel.Location = new Point(60, 44);
			varNameTypeLabel.Name = "varNameTypeLabel";
			varNameTypeLabel.Size = new Size(444, 14);
			varNameTypeLabel.TabIndex = 316;
			varNameTypeLabel.Text = "GAP BLOCK";
			varNameTypeLabel.TextAlign = ContentAlignment.TopCenter;
			label4.AutoSize = true;
			label4.Location = new Point(185, 5);
			label4.Name = "label4";
			label4.Size = new Size(113, 13);
			label4.TabIndex = 305;
			label4.Text = "Variable for Initial Time";
			varForInitTimeCombo.FormattingEnabled = true;
			varForInitTimeCombo.Location = new Point(185, 20);
			varForInitTimeCombo.Name = "varForInitTimeCombo";
			varForInitTimeCombo.Size = new Size(140, 21);
			varForInitTimeCombo.TabIndex = 1;
			contextMenuStripGoToGAP.Items.AddRange(new ToolStripItem[] { gAPToolStripMenuItem });
			contextMenuStripGoToGAP.Name = "contextMenuStripGoToGAP";
			contextMenuStripGoToGAP.Size = new Size(119, 26);
			gAPToolStripMenuItem.Name = "gAPToolStripMenuItem";
			gAPToolStripMenuItem.Size = new Size(152, 22);
			gAPToolStripMenuItem.Text = "--> GAP";
			gAPToolStripMenuItem.Click += gAPToolStripMenuItem_Click;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(label6);
			Controls.Add(tolForDeltaTTextBox);
			Controls.Add(label7);
			Controls.Add(deltaTTextBox);
			Controls.Add(label5);
			Controls.Add(tolForValTextBox);
			Controls.Add(errorActCombo);
			Controls.Add(label8);
			Controls.Add(varForInitTimeCombo);
			Controls.Add(label4);
			Controls.Add(nceNumberCombo);
			Controls.Add(label3);
			Controls.Add(varNameTextBox);
			Controls.Add(selectVarNameButton);
			Controls.Add(label2);
			Controls.Add(label1);
			Controls.Add(valForOpTextBox);
			Controls.Add(varNameTypeLabel);
			Name = "CheckTimeControl";
			Size = new Size(510, 250);
			Load += CheckTimeControl_Load;
			contextMenuStripGoToGAP.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// Each getter returns the raw control text without parsing or checks, so an empty field
		/// comes back as an empty string.
		/// </summary>
		public string GetNceNumberString()
		{
			string text = nceNumberCombo.Text;
			GC.KeepAlive(this);
			return text;
		}

		public string GetVarForInitTimeString()
		{
			string text = varForInitTimeCombo.Text;
			GC.KeepAlive(this);
			return text;
		}

		public string GetVarNameString()
		{
			string text = varNameTextBox.Text;
			GC.KeepAlive(this);
			return text;
		}

		public string GetVarNameTypeString()
		{
			string text = varNameTypeLabel.Text;
			GC.KeepAlive(this);
			return text;
		}

		public string GetValForOpString()
		{
			string text = valForOpTextBox.Text;
			GC.KeepAlive(this);
			return text;
		}

		public string GetTolForValString()
		{
			string text = tolForValTextBox.Text;
			GC.KeepAlive(this);
			return text;
		}

		public string GetDeltaTString()
		{
			string text = deltaTTextBox.Text;
			GC.KeepAlive(this);
			return text;
		}

		public string GetTolForDeltaTString()
		{
			string text = tolForDeltaTTextBox.Text;
			GC.KeepAlive(this);
			return text;
		}

		public string GetErrorActString()
		{
			string text = errorActCombo.Text;
			GC.KeepAlive(this);
			return text;
		}

		/// <summary>
		/// Picks a variable for the current node and writes its name and type into the text box and
		/// label.
		/// </summary>
		private void selectVarNameButton_Click(object sender, EventArgs e)
		{
			string nceNumberString = nceNumberCombo.Text;
			Module1.SelectValueFromSelector(m_ValueSelector, varNameTextBox, varNameTypeLabel, false, false, false, false, nceNumberString);
			GC.KeepAlive(this);
		}

		private void CheckTimeControl_Load(object sender, EventArgs e)
		{
			Dock = DockStyle.Fill;
		}

		/// <summary>
		/// Each edit of the variable name updates the type label, judged against the currently
		/// selected node.
		/// </summary>
		private void varNameTextBox_TextChanged(object sender, EventArgs e)
		{
			Module1.VarNameTextBox_TextChanged(sender, varNameTypeLabel, nceNumberCombo);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Changing node rebuilds the autocomplete list for the new node. The null test covers
		/// selection events raised by InitNceNumberCombo before m_ValueSelector is assigned.
		/// </summary>
		private void nceNumberCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			ControlVarSelector valueSelector = m_ValueSelector;
			if (valueSelector != null)
			{
				// Replaces the whole suggestion collection, so entries for the previous node are
				// not kept.
				varNameTextBox.AutoCompleteCustomSource = valueSelector.UpdateAutoCompleteString(nceNumberCombo.Text, AutoComplete.GridValue);
			}
			GC.KeepAlive(this);
		}

		private void gAPToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Only the clicked menu item is passed on, and none of this control's fields are
			// handed over with it.
			Module1.GAPToolStripMenuItem_Click(sender);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Releases the designer container, which owns the context menu, and always calls the base
		/// Dispose even if that throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			try
			{
				if (disposing)
				{
					DisposeComponents();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
