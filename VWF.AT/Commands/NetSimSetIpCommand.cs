using System.Linq;
using System.Xml;

namespace VWF.AT.Commands
{
    /// <summary>
    /// NETSIM SET IP: sets the IP addresses (slots 1 to 8) of a control node; empty slots are
    /// left as they are.
    /// </summary>
    public class NetSimSetIpCommand : BaseCommand
    {
        string[] _ips;

        public NetSimSetIpCommand(string ip1, string ip2, string ip3, string ip4, string ip5, string ip6, string ip7, string ip8, string controlNumber)
            : base(CommandId.CMD_NETSIM, "NETSIM", controlNumber, true, string.Empty)
        {
            _ips = new[] { ip1, ip2, ip3, ip4, ip5, ip6, ip7, ip8 }.Select(ip => ip ?? string.Empty).ToArray();
        }

        public string Ip_1_String => _ips[0];
        public string Ip_2_String => _ips[1];
        public string Ip_3_String => _ips[2];
        public string Ip_4_String => _ips[3];
        public string Ip_5_String => _ips[4];
        public string Ip_6_String => _ips[5];

        public override string Description => $"NETSIM SET IP {string.Join(", ", _ips.Where(ip => ip.Length > 0))} on control node {ControlNumber}";

        public override ExecResult Execute(ScriptRunner runner)
        {
            var nid = ScriptRunner.NodeId(ControlNumber);
            var ok = true;
            for (var i = 0; i < _ips.Length; i++)
            {
                if (_ips[i].Length > 0) { ok &= NativeMethodAccessors.SetIpAddr(nid, i + 1, _ips[i]); }
            }
            return NetSimCommand.Done(this, runner, ok);
        }

        /// <summary>
        /// The first address is needed, the others are checked when filled.
        /// </summary>
        public override string Validate(ScriptValidator validator)
        {
            if (!validator.ControlNumberValid(ControlNumber)) { return "Invalid Control Node Number"; }
            for (var i = 0; i < _ips.Length; i++)
            {
                if ((i == 0 || _ips[i].Length > 0) && !IsValidIP(_ips[i])) { return $"IP {i + 1} is not a valid IP"; }
            }
            return string.Empty;
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Operation", "SET IP");
            for (var i = 0; i < _ips.Length; i++)
            {
                if (_ips[i].Length > 0) { e.SetAttribute("Ip" + (i + 1), _ips[i]); }
            }
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            _ips = Enumerable.Range(1, 8).Select(i => e.GetAttribute("Ip" + i)).ToArray();
        }
    }
}
