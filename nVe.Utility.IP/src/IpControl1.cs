/*
 * A Windows Forms control that edits a four-part dotted address through four text boxes separated
 * by three dot labels. The address string m_address is the shared state. Assigning IPAddress
 * validates it, then copies its parts into the boxes; typing in a box clamps that box, rebuilds
 * the string from all four boxes and raises IPAddrChangedEvent. KeyDown records the key for the
 * per-box KeyPress handlers, which filter characters and move focus. m_initialized keeps
 * programmatic box fills from rebuilding the address.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;

namespace nVe.Utility.IP {
  public class IpControl1 : System.Windows.Forms.UserControl {    
    #region constants
    public delegate void IPAddressChangedEventHandler(object sender,IPAddressChangeEventArgs e);
    #endregion
    #region members
    /// <summary>
    /// Set by Edit_KeyDown for each key and read by the KeyPress handlers, since KeyDown fires
    /// before KeyPress for the same key.
    /// </summary>
    private bool              m_allow_key;     
    /// <summary>
    /// Kept so KeyPress can tell Backspace apart, because KeyPress only sees the character.
    /// </summary>
    private Keys              m_last_key;      
    /// <summary>
    /// While false, Edit_TextChanged still clamps box text but neither rebuilds m_address nor
    /// raises the event, so filling the boxes from m_address cannot feed back into it.
    /// </summary>
    private bool              m_initialized;     
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.TextBox byte0;
    private System.Windows.Forms.TextBox byte1;
    private System.Windows.Forms.TextBox byte2;
    private System.Windows.Forms.TextBox byte3;
    private System.Windows.Forms.Label dot1;
    private System.Windows.Forms.Label dot2;
    private System.Windows.Forms.Label dot3;
    /// <summary>
    /// Always has exactly three dots when SetControlIP reads it, because only validated or rebuilt
    /// strings are stored here.
    /// </summary>
    private string            m_address = "0.0.0.0";
    #endregion
    #region construction
    public IpControl1(){
      InitializeComponent();
      this.Text = m_address;
      m_initialized = false;
    }
    #endregion
    #region events
    public event IPAddressChangedEventHandler IPAddrChangedEvent;     

    /// <summary>
    /// Subscribers are called on the caller's thread. The control is repainted only when at least
    /// one handler is attached.
    /// </summary>
    protected void OnIPAddressChanged(IPAddressChangeEventArgs e) {
      if(IPAddrChangedEvent != null) {
        IPAddrChangedEvent(this,e);    
        this.Invalidate();
      }
    }
    #endregion
    #region properties
    /// <summary>
    /// A null or invalid value is ignored without an error. A valid value is stored, spread across
    /// the boxes and reported, even when it equals the current address.
    /// </summary>
    public string IPAddress {
      get {
        return m_address;
      }
      set {
        if(value == null)
          return;
        //validate the  address
        if(ValidateStringAddress(value)){
          m_address = value;
          SetControlIP();        
          IPAddressChangeEventArgs arg = new 
            IPAddressChangeEventArgs(m_address);
          OnIPAddressChanged(arg);
        }
      }
    }
    #endregion
    #region methods
    private static bool ValidateStringAddress(string value) {
      int dot1 = value.IndexOf('.');
      int dot2 = value.IndexOf('.',dot1+1);
      int dot3 = value.IndexOf('.',dot2+1);
      if(dot1 < 0 || dot2 < 0 || dot3 < 0)
        return false;
      try {
        Convert.ToByte(value.Substring(0,dot1),CultureInfo.InvariantCulture);
        Convert.ToByte(value.Substring(dot1+1,dot2-dot1-1),CultureInfo.InvariantCulture);
        Convert.ToByte(value.Substring(dot2+1,dot3-dot2-1),CultureInfo.InvariantCulture);
        Convert.ToByte(value.Substring(dot3+1),CultureInfo.InvariantCulture);
      }
      catch(OverflowException){
        return false;
      }
      catch(FormatException){
        return false;
      }
      return true;
    }
    public override string ToString() {
      return m_address;
    }
    private string BuildIPAddressFromParts()
    {
           
      return (byte0.Text.Length > 0 ? byte0.Text : "0") + "." +
        (byte1.Text.Length > 0 ? byte1.Text : "0") +  "." +
        (byte2.Text.Length > 0 ? byte2.Text : "0") +  "." +
        (byte3.Text.Length > 0 ? byte3.Text : "0");

    }

    /// <summary>
    /// Sizing and colouring the boxes at load time makes them match the control as it was set up
    /// before it was shown.
    /// </summary>
    private void IpControl1_Load(object sender, System.EventArgs e) {
      SetControlIP();   
      byte0.BackColor = this.BackColor;
      byte1.BackColor = this.BackColor;
      byte2.BackColor = this.BackColor;
      byte3.BackColor = this.BackColor;
      byte0.Height = this.Height;
      byte1.Height = this.Height;
      byte2.Height = this.Height;
      byte3.Height = this.Height;
      SetControlIP();           
      m_initialized = true;

    }
    private void SetControlIP() {
      // Setting each box's Text fires Edit_TextChanged. The flag is cleared first so that those
      // four events do not rebuild m_address from half-updated boxes.
      m_initialized = false;
      int dot1 = m_address.IndexOf('.');
      int dot2 = m_address.IndexOf('.',dot1+1);
      int dot3 = m_address.IndexOf('.',dot2+1);
      byte0.Text = m_address.Substring(0,dot1);
      byte1.Text = m_address.Substring(dot1+1,dot2-dot1-1);
      byte2.Text = m_address.Substring(dot2+1,dot3-dot2-1);
      byte3.Text = m_address.Substring(dot3+1);
      m_initialized = true;
    }
    #endregion
    private void Edit_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
      m_last_key = e.KeyCode;
      // Digits, keypad digits, the period, Backspace, Delete and the arrow, Home and End keys are
      // allowed. Every other key makes the next KeyPress get swallowed.
      if(e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9 
        || e.KeyCode ==  Keys.OemPeriod
        || e.KeyCode ==  Keys.Delete
        || e.KeyCode ==  Keys.Left
        || e.KeyCode ==  Keys.Right
        || e.KeyCode ==  Keys.Up
        || e.KeyCode ==  Keys.Down
        || e.KeyCode ==  Keys.End
        || e.KeyCode ==  Keys.Home
        || e.KeyCode ==  Keys.Back
        || (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9))
        m_allow_key = true;
      else
        m_allow_key = false;
    }

    private void IpControl1_Resize(object sender, System.EventArgs e)
    {
      // The first box is pinned to the left edge and the last to the right. The middle two sit at
      // one and two thirds of the span between them. With a client width of 126 and a box width of
      // 27, byte3 lands at 99, byte1 at 33 and byte2 at 66.
      Rectangle rc = this.ClientRectangle;
      byte0.Left = rc.Left;
      byte3.Left = rc.Right - byte3.Width;
      byte1.Left = (byte3.Left - byte0.Left)/3;
      byte2.Left = 2 * (byte3.Left - byte0.Left)/3;
    
      // Each dot is centred in its gap. With byte0.Right at 27, byte1 at 33 and a width of 10, the
      // dot lands at 25.
      dot1.Left = (byte0.Right + byte1.Left)/2 - dot1.Width/2;
      dot2.Left = (byte1.Right + byte2.Left)/2 - dot2.Width/2;
      dot3.Left = (byte2.Right + byte3.Left)/2 - dot3.Width/2;

    }

    #region text box events
    private void Byte0_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      if(!m_allow_key)
        e.Handled = true;
      // A period is never inserted into a box. Instead it moves to the next box and selects that
      // box's text, so the next digit replaces it.
      if(e.KeyChar == '.') {
        e.Handled = true;
        byte1.Focus();
        byte1.SelectAll();
      }
    }

    private void Byte1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      if(!m_allow_key)
        e.Handled = true;
      if(e.KeyChar == '.') {
        e.Handled = true;
        byte2.Focus();
        byte2.SelectAll();
      }
      // KeyPress sees the text before Backspace acts. Length 0 therefore means the box was already
      // empty, and focus steps back to the previous box. A SelectionStart of 5 is past the
      // three-character limit, so the caret goes to the end.
      if(m_last_key  == Keys.Back && ((TextBox)sender).Text.Length == 0) {
        byte0.Focus();
        byte0.SelectionStart = 5;
      }
    }

    private void Byte2_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      if(!m_allow_key)
        e.Handled = true;
      if(e.KeyChar == '.') {
        e.Handled = true;
        byte3.Focus();
        byte3.SelectAll();
      }
      if(m_last_key  == Keys.Back && ((TextBox)sender).Text.Length == 0) {
        byte1.Focus();
        byte1.SelectionStart = 5;
      }
    }

    private void Byte3_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      if(!m_allow_key)
        e.Handled = true;
      // This is the last box, so a period is only swallowed.
      if(e.KeyChar == '.') {
        e.Handled = true;
      }
      if(m_last_key  == Keys.Back && ((TextBox)sender).Text.Length == 0) {
        byte2.Focus();
        byte2.SelectionStart = 5;
      }
    }


    private void Edit_TextChanged(object sender, System.EventArgs e)
    {
      try {
        // A value over 255, such as "300", becomes "255". Non-numeric text becomes "0", and an
        // empty box is left empty. Setting Text inside this handler raises TextChanged again for
        // the corrected value.
        Convert.ToByte(((TextBox)sender).Text,CultureInfo.InvariantCulture);
      }
      catch (OverflowException){
        ((TextBox)sender).Text = "255";
      }
      catch(FormatException) {
        if(((TextBox)sender).Text.Length > 0)
          ((TextBox)sender).Text = "0";
      }
      if(!m_initialized)
        return;
      // Every box edit rebuilds the whole address from all four boxes.
      m_address = BuildIPAddressFromParts();
      IPAddressChangeEventArgs arg = new IPAddressChangeEventArgs(m_address);
      OnIPAddressChanged(arg);
    }

    #endregion
    /// <summary>
    /// The child boxes and labels are given the control's colour explicitly, and Refresh repaints
    /// the whole control at once.
    /// </summary>
    private void IpControl1_BackColorChanged(object sender, System.EventArgs e)
    {
      byte0.BackColor = this.BackColor;
      byte1.BackColor = this.BackColor;
      byte2.BackColor = this.BackColor;
      byte3.BackColor = this.BackColor;
      dot1.BackColor = this.BackColor;               
      dot2.BackColor = this.BackColor;
      dot3.BackColor = this.BackColor;
      this.Refresh();
    }

    private void IpControl1_ForeColorChanged(object sender, System.EventArgs e)
    {
      byte0.ForeColor = this.ForeColor;
      byte1.ForeColor = this.ForeColor;
      byte2.ForeColor = this.ForeColor;
      byte3.ForeColor = this.ForeColor;
      dot1.ForeColor = this.ForeColor;               
      dot2.ForeColor = this.ForeColor;
      dot3.ForeColor = this.ForeColor;
      this.Refresh();
    }

    private void IpControl1_FontChanged(object sender, System.EventArgs e)
    {
      byte0.Font = this.Font;
      byte1.Font = this.Font;
      byte2.Font = this.Font;
      byte3.Font = this.Font;
      dot1.Font = this.Font;               
      dot2.Font = this.Font;
      dot3.Font = this.Font;
      this.Refresh();
    }

    /// <summary>
    /// Clicks on the child controls go to those children, so this handler sees only clicks in the
    /// gaps. The width is split into quarters: with a width of 120, X below 30 focuses byte0, 30 to
    /// 59 focuses byte1, 90 and above focuses byte3, and anything else focuses byte2.
    /// </summary>
    private void IpControl1_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      Point p = e.Location;
      Rectangle rc = this.ClientRectangle;
      int byte_width = rc.Width/4;
      if(p.X < rc.Left + byte_width)
        byte0.Focus();
      else if(p.X >= rc.Left + byte_width && p.X < rc.Left + 2*byte_width)
        byte1.Focus();
      else if(p.X >= rc.Right - byte_width)
        byte3.Focus();
      else
        byte2.Focus();
    }

    /// <summary>
    /// Clicking a dot focuses the box to its right.
    /// </summary>
    private void Dot3_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      byte3.Focus();
    }

    private void Dot2_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      byte2.Focus();
    }

    private void Dot1_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      byte1.Focus();
    }

    #region component designer
    protected override void Dispose(bool disposing)
    {
      if(disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Each box is borderless, centred and limited to three characters. Every box shares
    /// Edit_KeyDown and Edit_TextChanged but has its own KeyPress handler. The initial "0" texts
    /// are set before the handlers are attached.
    /// </summary>
    private void InitializeComponent()
    {
      this.byte0 = new System.Windows.Forms.TextBox();
      this.byte1 = new System.Windows.Forms.TextBox();
      this.byte2 = new System.Windows.Forms.TextBox();
      this.byte3 = new System.Windows.Forms.TextBox();
      this.dot1 = new System.Windows.Forms.Label();
      this.dot2 = new System.Windows.Forms.Label();
      this.dot3 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // byte0
      // 
      this.byte0.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.byte0.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.byte0.Location = new System.Drawing.Point(1, 3);
      this.byte0.MaxLength = 3;
      this.byte0.Name = "byte0";
      this.byte0.Size = new System.Drawing.Size(27, 13);
      this.byte0.TabIndex = 0;
      this.byte0.Text = "0";
      this.byte0.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.byte0.WordWrap = false;
      this.byte0.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Byte0_KeyPress);
      this.byte0.TextChanged += new System.EventHandler(this.Edit_TextChanged);
      this.byte0.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Edit_KeyDown);
      // 
      // byte1
      // 
      this.byte1.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.byte1.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.byte1.Location = new System.Drawing.Point(34, 3);
      this.byte1.MaxLength = 3;
      this.byte1.Name = "byte1";
      this.byte1.Size = new System.Drawing.Size(27, 13);
      this.byte1.TabIndex = 1;
      this.byte1.Text = "0";
      this.byte1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.byte1.WordWrap = false;
      this.byte1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Byte1_KeyPress);
      this.byte1.TextChanged += new System.EventHandler(this.Edit_TextChanged);
      this.byte1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Edit_KeyDown);
      // 
      // byte2
      // 
      this.byte2.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.byte2.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.byte2.Location = new System.Drawing.Point(67, 3);
      this.byte2.MaxLength = 3;
      this.byte2.Name = "byte2";
      this.byte2.Size = new System.Drawing.Size(27, 13);
      this.byte2.TabIndex = 2;
      this.byte2.Text = "0";
      this.byte2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.byte2.WordWrap = false;
      this.byte2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Byte2_KeyPress);
      this.byte2.TextChanged += new System.EventHandler(this.Edit_TextChanged);
      this.byte2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Edit_KeyDown);
      // 
      // byte3
      // 
      this.byte3.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.byte3.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.byte3.Location = new System.Drawing.Point(100, 3);
      this.byte3.MaxLength = 3;
      this.byte3.Name = "byte3";
      this.byte3.Size = new System.Drawing.Size(27, 13);
      this.byte3.TabIndex = 3;
      this.byte3.Text = "0";
      this.byte3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.byte3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Byte3_KeyPress);
      this.byte3.TextChanged += new System.EventHandler(this.Edit_TextChanged);
      this.byte3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Edit_KeyDown);
      // 
      // dot1
      // 
      this.dot1.AutoSize = true;
      this.dot1.Location = new System.Drawing.Point(27, 3);
      this.dot1.Name = "dot1";
      this.dot1.Size = new System.Drawing.Size(10, 13);
      this.dot1.TabIndex = 4;
      this.dot1.Text = ".";
      this.dot1.UseMnemonic = false;
      this.dot1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Dot1_MouseClick);
      // 
      // dot2
      // 
      this.dot2.AutoSize = true;
      this.dot2.Location = new System.Drawing.Point(59, 3);
      this.dot2.Name = "dot2";
      this.dot2.Size = new System.Drawing.Size(10, 13);
      this.dot2.TabIndex = 5;
      this.dot2.Text = ".";
      this.dot2.UseMnemonic = false;
      this.dot2.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Dot2_MouseClick);
      // 
      // dot3
      // 
      this.dot3.AutoSize = true;
      this.dot3.Location = new System.Drawing.Point(93, 3);
      this.dot3.Name = "dot3";
      this.dot3.Size = new System.Drawing.Size(10, 13);
      this.dot3.TabIndex = 6;
      this.dot3.Text = ".";
      this.dot3.UseMnemonic = false;
      this.dot3.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Dot3_MouseClick);
      // 
      // IpControl1
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Window;
      this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.Controls.Add(this.byte3);
      this.Controls.Add(this.byte2);
      this.Controls.Add(this.byte1);
      this.Controls.Add(this.byte0);
      this.Controls.Add(this.dot1);
      this.Controls.Add(this.dot2);
      this.Controls.Add(this.dot3);
      this.ForeColor = System.Drawing.SystemColors.WindowText;
      this.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.Name = "IpControl1";
      this.Size = new System.Drawing.Size(130, 23);
      this.Load += new System.EventHandler(this.IpControl1_Load);
      this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.IpControl1_MouseClick);
      this.FontChanged += new System.EventHandler(this.IpControl1_FontChanged);
      this.Resize += new System.EventHandler(this.IpControl1_Resize);
      this.ForeColorChanged += new System.EventHandler(this.IpControl1_ForeColorChanged);
      this.BackColorChanged += new System.EventHandler(this.IpControl1_BackColorChanged);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

  }
}
