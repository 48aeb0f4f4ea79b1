/*
 * Holds a collection file name in one text box. The constructor fills it in, and
 * GetCollectionNameString reads back whatever the user has typed.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace AutoTest
{
	// A user control that allows the user to enter loop collection filename ...

	public partial class LoopCollectionControl : UserControl
	{
		private System.Windows.Forms.Label labelCollection;
		private Common.TextBoxAscii.TextBoxAscii collectionNameTextBox;
		private System.Windows.Forms.Button selectCollectionNameButton;
		/// <summary>
		/// InitializeComponent never assigns this, so ReleaseComponents must check it for null.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public LoopCollectionControl(string uniqueNameString)
		{
			// If initialization throws, the control is disposed before the exception is rethrown.
			try
			{
				InitializeControl(uniqueNameString);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		private void InitializeControl(string uniqueNameString)
		{
			InitializeComponent();

			// initialize class members
			this.collectionNameTextBox.Text = uniqueNameString;
		}

		private void ReleaseComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelCollection = new System.Windows.Forms.Label();
			this.collectionNameTextBox = new Common.TextBoxAscii.TextBoxAscii();
			this.selectCollectionNameButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelCollection
			// 
			this.labelCollection.AutoSize = true;
			this.labelCollection.Location = new System.Drawing.Point(5, 5);
			this.labelCollection.Name = "labelCollection";
			this.labelCollection.Size = new System.Drawing.Size(103, 13);
			this.labelCollection.TabIndex = 321;
			this.labelCollection.Text = "Collection File Name";
			// 
			// collectionNameTextBox
			// 
			this.collectionNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.collectionNameTextBox.Location = new System.Drawing.Point(64, 20);
			this.collectionNameTextBox.Name = "collectionNameTextBox";
			this.collectionNameTextBox.Size = new System.Drawing.Size(440, 20);
			this.collectionNameTextBox.TabIndex = 1;
			// 
			// selectCollectionNameButton
			// 
			this.selectCollectionNameButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.selectCollectionNameButton.Location = new System.Drawing.Point(8, 20);
			this.selectCollectionNameButton.Name = "selectCollectionNameButton";
			this.selectCollectionNameButton.Size = new System.Drawing.Size(50, 20);
			this.selectCollectionNameButton.TabIndex = 0;
			this.selectCollectionNameButton.Text = "Select";
			this.selectCollectionNameButton.UseVisualStyleBackColor = true;
			this.selectCollectionNameButton.Click += new System.EventHandler(this.selectCollectionNameButton_Click);
			// 
			// LoopCollectionControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.selectCollectionNameButton);
			this.Controls.Add(this.labelCollection);
			this.Controls.Add(this.collectionNameTextBox);
			this.Name = "LoopCollectionControl";
			this.Size = new System.Drawing.Size(510, 50);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public string GetCollectionNameString()
		{
			return this.collectionNameTextBox.Text;
		}

		protected override void Dispose(bool disposing)
		{
			// base.Dispose runs in finally, so child controls are released even if
			// ReleaseComponents throws.
			if (disposing)
			{
				try
				{
					ReleaseComponents();
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
			{
				base.Dispose( disposing );
			}
		}
	}
}
