/*
 * Holds the dotted address string reported by the change event; the constructor stores whatever
 * string it is given, and the settable property can replace it later.
 */
using System;
using System.Drawing;

namespace nVe.Utility.IP {
  [ToolboxBitmap(typeof(IpControl1), "IpControlApp.bmp")]
  public class IPAddressChangeEventArgs : EventArgs {
    #region members
    private string ip;
    #endregion
    #region construction
    public IPAddressChangeEventArgs(string ip) {
      this.ip = ip;
    }
    #endregion
    #region properties
    public string IPAddress {
      get { return ip; }
      set { ip = value; }
    }
    #endregion
  }
}
