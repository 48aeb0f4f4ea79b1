/*
 * Provides a control that holds one ASCII text box with a comment that documents the script. The
 * constructor runs the designer setup and fills the box with the given text. GetCommentTextString
 * reads the text back for the caller. If setup throws, the control is disposed before the
 * exception is rethrown.
 */
using Common.TextBoxAscii;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AutoTest
{
    /// <summary>
    /// The CommentControl class holds the UserControl used for defining (and editing) the behavior of the 'Comment' node of an auto test script.
    /// </summary>
    public class CommentControl:UserControl
    {
        #region GENERATED_CODE
        private Label param1Label;
        private TextBoxAscii commentTextBox;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and only base.Dispose
            // does any work.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>

        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.param1Label = new System.Windows.Forms.Label();
            this.commentTextBox = new TextBoxAscii();
            this.SuspendLayout();
            // 
            // param1Label
            // 
            this.param1Label.AutoSize = true;
            this.param1Label.Location = new System.Drawing.Point(5, 5);
            this.param1Label.Name = "param1Label";
            this.param1Label.Size = new System.Drawing.Size(176, 13);
            this.param1Label.TabIndex = 109;
            this.param1Label.Text = "Comment for documenting the script";
            // 
            // commentTextBox
            // 
            this.commentTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.commentTextBox.Location = new System.Drawing.Point(5, 25);
            this.commentTextBox.Name = "commentTextBox";
            this.commentTextBox.Size = new System.Drawing.Size(500, 20);
            this.commentTextBox.TabIndex = 110;
            // 
            // CommentControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.commentTextBox);
            this.Controls.Add(this.param1Label);
            this.Name = "CommentControl";
            this.Size = new System.Drawing.Size(510, 50);
            this.Load += new System.EventHandler(this.CommentControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion
        #region OURCODE
        public CommentControl(string commentText)
        {
            try
            {
                InitializeControl(commentText);
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }
        void InitializeControl(string commentText)
        {
            // This must run first: commentTextBox is created here, and setting its text before
            // then would throw a NullReferenceException.
            InitializeComponent();
            commentTextBox.Text = commentText;
        }
        public string GetCommentTextString()
        {
            string ToReturn;
            ToReturn = commentTextBox.Text;
            return ToReturn;
        }
        private void CommentControl_Load(object sender, EventArgs e)
        {
            // Filling the parent at load time overrides the 510x50 designer size.
            this.Dock = DockStyle.Fill;
        }
        #endregion
    }
}
