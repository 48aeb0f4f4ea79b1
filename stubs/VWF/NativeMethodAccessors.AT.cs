// Stands in for the native engine wrapper (vwfLib.dll): the AT message reply struct and the
// engine calls that the AutoTest engine VWF.AT makes. Added by the VWF.AT work.
using System;
using System.Globalization;
using System.Linq;
using VWF.VWF_Common;

namespace VWF.AT
{
    /// <summary>
    /// A node's reply to an AT message, as the engine raises it in NodeAtMessageEventArgs.Msg.
    /// VWF.AT.MessageResponse converts it to managed form.
    /// </summary>
    public struct MessageResponseUnsafe
    {
        public uint MsgId;
        public int Result;
        public double Value;
    }
}

namespace VWF
{
    public static partial class NativeMethodAccessors
    {
        /// <summary>
        /// The nodes AT scripts drive (GAP, AT and GAP-only nodes), in project order; AT control
        /// number n is the n-th of them, as in NodeDataService.PopulateATScriptData.
        /// </summary>
        static System.Collections.Generic.IEnumerable<EngineNode> AtControlNodes() =>
            Engine.Nodes.Where(n => n.Type == EvwNodeType.GAP_NODE || n.Type == EvwNodeType.AT_NODE || n.Type == EvwNodeType.GAP_NODE_ONLY);

        static EngineNode AtControlNode(int controlNumber) => AtControlNodes().ElementAtOrDefault(controlNumber - 1);

        static EngineVar AtVar(int controlNumber, EnControlVar kind, string name)
        {
            var node = AtControlNode(controlNumber);
            if (node == null || !node.Vars.TryGetValue(kind, out var list)) return null;
            return list.FirstOrDefault(v => v.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Value of a variable of an AT control node, by name; false if there is no such variable.
        /// </summary>
        public static bool ATGetVarValue(int controlNumber, EnControlVar kind, string name, out double value)
        {
            value = 0;
            lock (Engine.Lock)
            {
                var v = AtVar(controlNumber, kind, name);
                if (v == null) return false;
                if (v.Value.Equals("true", StringComparison.OrdinalIgnoreCase)) { value = 1; return true; }
                if (v.Value.Equals("false", StringComparison.OrdinalIgnoreCase)) { value = 0; return true; }
                return double.TryParse(v.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            }
        }

        /// <summary>
        /// Sets a variable of an AT control node by name. A switch is overridden; with bias the
        /// value is added to the switch's present value.
        /// </summary>
        public static bool ATSetVarValue(int controlNumber, EnControlVar kind, string name, double value, bool bias)
        {
            lock (Engine.Lock)
            {
                var v = AtVar(controlNumber, kind, name);
                if (v == null) return false;
                if (kind != EnControlVar.GAP)
                {
                    if (bias && double.TryParse(v.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var now)) value += now;
                    v.Override = 1;
                }
                v.Value = value.ToString("R", CultureInfo.InvariantCulture);
                return true;
            }
        }

        /// <summary>
        /// Number of AT control nodes in the loaded project.
        /// </summary>
        public static int ATNumControlNodes()
        {
            lock (Engine.Lock) return AtControlNodes().Count();
        }

        /// <summary>
        /// Node id of AT control number n; 0 when there is no such node.
        /// </summary>
        public static uint ATNodeId(int controlNumber)
        {
            lock (Engine.Lock) return AtControlNode(controlNumber)?.Nid ?? 0;
        }

        /// <summary>
        /// Ends the override of a switch of a node, by name; it keeps its value.
        /// </summary>
        public static bool ATClearOverride(uint nid, EnControlVar kind, string name)
        {
            lock (Engine.Lock)
            {
                var v = Engine.Node(nid) is EngineNode n && n.Vars.TryGetValue(kind, out var list)
                    ? list.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase)) : null;
                if (v == null) return false;
                v.Override = 0;
                return true;
            }
        }

        /// <summary>
        /// Forces a Modbus register (channel, function type AR/AW/BR/BW, repeat number) of a node to
        /// a value: the force is kept, enabled, in the node's Modbus force list (GetNodeModbusForce).
        /// </summary>
        public static bool ATModbusForce(uint nid, string modbus, string type, string repeatNumber, double value)
        {
            lock (Engine.Lock)
            {
                if (Engine.Node(nid) == null) return false;
                var index = 1;
                for (var r = Record(nid, "ModbusForces", index); r != null; r = Record(nid, "ModbusForces", ++index))
                    if (r.Length >= 4 && r[0] == modbus && r[2] == type && r[3] == repeatNumber) break;
                var v = value.ToString("R", CultureInfo.InvariantCulture);
                return SetRecord(nid, "ModbusForces", index, modbus, "AT", type, repeatNumber, v, "1",
                    ((int)Math.Round(value)).ToString(CultureInfo.InvariantCulture), "TRUE");
            }
        }

        /// <summary>
        /// Leaves force mode on a Modbus channel (ALL_COMMS: every channel): its forces are disabled.
        /// </summary>
        public static bool ATModbusExitForce(uint nid, string modbus)
        {
            lock (Engine.Lock)
            {
                if (Engine.Node(nid) == null) return false;
                var index = 1;
                for (var r = Record(nid, "ModbusForces", index); r != null; r = Record(nid, "ModbusForces", ++index))
                {
                    if (r.Length < 8 || (modbus != "ALL_COMMS" && r[0] != modbus)) continue;
                    r[7] = "FALSE";
                    SetRecord(nid, "ModbusForces", index, r);
                }
                return true;
            }
        }

        /// <summary>
        /// Sets up a node's data log (DataLogCmd) from a configuration file of log points, "name[,comment]"
        /// a line as nVe's Data Logging dialog reads them, with a rate (ms) and the file options: they
        /// become the node's log points and log settings. False when the file is missing.
        /// </summary>
        public static bool ATDataLogConfig(uint nid, string configFile, int rateMs, bool timeZero, bool noCat, bool noField, bool commentOnly)
        {
            lock (Engine.Lock)
            {
                if (Engine.Node(nid) == null || !System.IO.File.Exists(configFile) || rateMs <= 0) return false;
                ResetNodeLogPoints(nid);
                var index = 0;
                foreach (var terms in System.IO.File.ReadAllLines(configFile).Where(l => l.Trim().Length > 0).Select(l => l.Split(',')))
                    SetNodeLogPoint(nid, ++index, terms[0].Trim(), "TRUE", terms.Length > 1 ? terms[1].Trim() : string.Empty);
                return SetLogSettings(nid, "ASCII_FORMAT", timeZero, noCat, commentOnly, noField, 1000.0 / rateMs);
            }
        }
    }
}
