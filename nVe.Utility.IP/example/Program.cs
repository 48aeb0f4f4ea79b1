using System;
using System.Drawing;
using System.Windows.Forms;
using nVe.Utility.IP;

namespace IpControlExample {
  // A form with the IP control; the label shows each address the control reports.
  static class Program {
    [STAThread]
    static void Main() {
      Form form = new Form { Text = "IpControl1 example", ClientSize = new Size(260, 80) };
      IpControl1 ip = new IpControl1 { Location = new Point(10, 10) };
      Label shown = new Label { Location = new Point(10, 45), AutoSize = true, Text = "(no change yet)" };
      ip.IPAddrChangedEvent += (s, e) => shown.Text = "IPAddressChanged: " + e.IPAddress;
      form.Controls.Add(ip);
      form.Controls.Add(shown);
      ip.IPAddress = "192.168.1.20";
      // Mono scales the control before its parts, so Resize placed them for the old size; resize once more.
      form.Shown += (s, e) => ip.Width++;
      Application.Run(form);
    }
  }
}
