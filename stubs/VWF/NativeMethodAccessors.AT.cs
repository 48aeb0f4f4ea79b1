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
    }
}
