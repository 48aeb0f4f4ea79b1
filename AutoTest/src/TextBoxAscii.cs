using System.Windows.Forms;

namespace Common.TextBoxAscii
{
    /// <summary>
    /// A TextBox that takes only ASCII text: other characters typed or pasted are dropped, because
    /// scripts and the engine's variable names are plain ASCII.
    /// </summary>
    public class TextBoxAscii : TextBox
    {
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (e.KeyChar > 127)
            {
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            string ascii = ToAscii(this.Text);
            if (ascii != this.Text)
            {
                int caret = this.SelectionStart;
                this.Text = ascii;
                this.SelectionStart = System.Math.Min(caret, ascii.Length);
                return;
            }
            base.OnTextChanged(e);
        }

        private static string ToAscii(string text)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (c <= 127)
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
