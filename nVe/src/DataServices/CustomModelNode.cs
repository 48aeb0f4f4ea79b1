/*
 * Node item whose type is CUSTOM; each constructor gives it that type, either by assignment or
 * through the base call.
 */
namespace nVe.DataServices
{
    /// <summary>
    /// Node for a new, custom model
    /// </summary>
    public class CustomModelNode : NodeItem
    {
        public CustomModelNode(IConfigDataService cfgData)
            : base(cfgData)
        {
            // This constructor's base call passes no type, so the type is assigned here.
            this.NodeType = VWF.VWF_Common.EvwNodeType.CUSTOM;
        }

        public CustomModelNode(IConfigDataService cfgData, string name, string description)
            : base(cfgData, name, VWF.VWF_Common.EvwNodeType.CUSTOM, description)
        {
        }
    }
}
