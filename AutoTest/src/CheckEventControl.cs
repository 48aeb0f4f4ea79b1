/*
 * A WinForms user control that gathers a control node number, unique name and error action, and
 * stacks a supplied MathControl beneath those fields. Construction builds the fixed fields, places
 * the MathControl below them, grows the control to fit both, then fills the combos through
 * Module1. Node number edits are passed on to the MathControl, and resizing stretches it to the
 * control's width.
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
	public class CheckEventControl : UserControl
	{
		private Label label1;
		private ComboBox nceNumberCombo;
		private Label label3;
		private ComboBox errorActCombo;
		private Label label8;
		private ComboBox comboBoxUniqueName;
		private Container components;

		public MathControl m_mathControl;

		/// <summary>
		/// If initialization throws, the finally block disposes the partly built control before the
		/// exception propagates.
		/// </summary>
		public CheckEventControl(List<string> availableNCENumbers, ControlVarSelector valueSelector, string nceNumberString, string uniqueNameString, MathControl mathControl, string errorActString)
		{
			bool obj = default(bool);
			try
			{
				InitializeControl(availableNCENumbers, valueSelector, nceNumberString, uniqueNameString, mathControl, errorActString);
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

		private void InitializeControl(List<string> availableNCENumbers, ControlVarSelector valueSelector, string nceNumberString, string uniqueNameString, MathControl mathControl, string errorActString)
		{
			m_mathControl = mathControl;
			InitializeComponent();
			m_mathControl.SetTitle("Monitor for this expression");
			Controls.Add(m_mathControl);
			// InitializeComponent must run first so Size.Height is 90; with a 200-high MathControl
			// it sits at y=90 and both height and minimum height become 290.
			m_mathControl.Location = new Point(0, Size.Height);
			int x = m_mathControl.Size.Height + Size.Height;
			Size size = new Size(MinimumSize.Width, x);
			// Only the minimum height changes; the minimum width is kept.
			MinimumSize = size;
			Size size2 = new Size(Size.Width, x);
			Size = size2;
			Module1.InitNceNumberCombo(nceNumberCombo, availableNCENumbers, nceNumberString);
			Module1.InitTaskNameCombo(comboBoxUniqueName, uniqueNameString);
			Module1.InitErrorActionCombo(errorActCombo, errorActString);
			GC.KeepAlive(this);
		}

		private void DisposeComponents()
		{
			IContainer obj = components;
			if (obj != null)
			{
				obj.Dispose();
			}
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			label1 = new Label();
			nceNumberCombo = new ComboBox();
			label3 = new Label();
			errorActCombo = new ComboBox();
			label8 = new Label();
			comboBoxUniqueName = new ComboBox();
			SuspendLayout();
			label1.AutoSize = true;
			label1.Location = new Point(5, 45);
			label1.Name = "label1";
			label1.Size = new Size(72, 13);
			label1.TabIndex = 115;
			label1.Text = "Unique Name";
			nceNumberCombo.FormattingEnabled = true;
			nceNumberCombo.Location = new Point(5, 20);
			nceNumberCombo.Name = "nceNumberCombo";
			nceNumberCombo.Size = new Size(140, 21);
			nceNumberCombo.TabIndex = 0;
			nceNumberCombo.TextChanged += nceNumberCombo_SelectedIndexChanged;
			nceNumberCombo.SelectedIndexChanged += nceNumberCombo_SelectedIndexChanged;
			label3.AutoSize = true;
			label3.Location = new Point(5, 5);
			label3.Name = "label3";
			label3.Size = new Size(69, 13);
			label3.TabIndex = 163;
			label3.Text = "Control Node Number";
			errorActCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			errorActCombo.FormattingEnabled = true;
			errorActCombo.Location = new Point(200, 60);
			errorActCombo.Name = "errorActCombo";
			errorActCombo.Size = new Size(110, 21);
			errorActCombo.TabIndex = 2;
			label8.AutoSize = true;
			label8.Location = new Point(199, 45);
			label8.Name = "label8";
			label8.Size = new Size(62, 13);
			label8.TabIndex = 299;
			label8.Text = "Error Action";
			comboBoxUniqueName.FormattingEnabled = true;
			comboBoxUniqueName.Location = new Point(5, 60);
			comboBoxUniqueName.Name = "comboBoxUniqueName";
			comboBoxUniqueName.Size = new Size(140, 21);
			comboBoxUniqueName.TabIndex = 1;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(comboBoxUniqueName);
			Controls.Add(errorActCombo);
			Controls.Add(label8);
			Controls.Add(nceNumberCombo);
			Controls.Add(label3);
			Controls.Add(label1);
			Name = "CheckEventControl";
			Size = new Size(510, 90);
			Load += CheckEventControl_Load;
			Resize += CheckEventControl_Resize;
			ResumeLayout(false);
			PerformLayout();
		}

		public string GetNceNumberString()
		{
			string text = nceNumberCombo.Text;
			GC.KeepAlive(this);
			return text;
		}

		public string GetUniqueNameString()
		{
			string text = comboBoxUniqueName.Text;
			GC.KeepAlive(this);
			return text;
		}

		public string GetErrorActString()
		{
			string text = errorActCombo.Text;
			GC.KeepAlive(this);
			return text;
		}

		private void CheckEventControl_Load(object sender, EventArgs e)
		{
			Dock = DockStyle.Fill;
		}

		/// <summary>
		/// Keeps the MathControl's own height and changes only its width.
		/// </summary>
		private void CheckEventControl_Resize(object sender, EventArgs e)
		{
			MathControl mathControl = m_mathControl;
			mathControl.Size = new Size(Size.Width, m_mathControl.Size.Height);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Wired to both TextChanged and SelectedIndexChanged, so typed text as well as list picks
		/// reach the MathControl.
		/// </summary>
		private void nceNumberCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			MathControl mathControl = m_mathControl;
			string text = nceNumberCombo.Text;
			mathControl.SetNceNumberString(text);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The base disposal runs in finally, so it happens even if disposing the components
		/// throws.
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
