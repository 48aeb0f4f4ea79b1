using nVe.Utils;
using VWF;

namespace nVe.DataServices
{
    /// <summary>
    /// 
    /// CustomModelNode Class
    /// 
    ///	Used to manage the settings and attributes for CustomModel nodes
    /// 
    /// </summary>
    public class CustomModelNode : NodeItem
    {
        /// <summary>
        /// Class constructor:  Pass only the configuration data service
        /// </summary>
        public CustomModelNode(IConfigDataService cfgData) : base(cfgData)
        {
            // Only this constructor sets the node type here; the other passes it to the base
            // constructor instead.
            NodeType = VWF_Common.EvwNodeType.eCUSTOMMODEL;
        }

        /// <summary>
        /// Class constructor that sets more initial values
        /// </summary>
        public CustomModelNode(IConfigDataService cfgData, string name, string description)
            : base(cfgData, name, VWF_Common.EvwNodeType.eCUSTOMMODEL, description)
        {
        }
    }
}
