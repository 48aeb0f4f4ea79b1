using nVe.Utility.IP;
using Xunit;

namespace nVe.Utility.IP.Tests {
  public class IpControl1Tests {
    [Fact]
    public void IPAddress_SetIsReadBackAndReported() {
      using (IpControl1 ip = new IpControl1()) {
        string reported = null;
        ip.IPAddrChangedEvent += (s, e) => reported = e.IPAddress;
        ip.IPAddress = "10.0.12.255";
        Assert.Equal("10.0.12.255", ip.IPAddress);
        Assert.Equal("10.0.12.255", reported);
      }
    }

    // Missing dot, empty part (FormatException), part above 255 (OverflowException).
    [Theory]
    [InlineData("1.2.3")]
    [InlineData("1..2.3")]
    [InlineData("1.2.256.4")]
    public void IPAddress_RejectedValueKeepsAddress(string value) {
      using (IpControl1 ip = new IpControl1()) {
        ip.IPAddress = "127.0.0.1";
        bool reported = false;
        ip.IPAddrChangedEvent += (s, e) => reported = true;
        ip.IPAddress = value;
        Assert.Equal("127.0.0.1", ip.IPAddress);
        Assert.False(reported);
      }
    }
  }
}
