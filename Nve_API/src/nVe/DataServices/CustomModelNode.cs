/*
 * Defines a NodeItem whose node type is always VWF_NT_MODEL_BASIC. It is either set after the base
 * constructor runs or passed to it along with a name and description.
 */
using VWF;
using VWF.VWF_Common;

namespace nVe.DataServices;

/// <summary>
/// A basic model node
/// </summary>
public class CustomModelNode : NodeItem
{
    public CustomModelNode(IConfigDataService cfgData) : base(cfgData)
    {
        NodeType = EvwNodeType.VWF_NT_MODEL_BASIC;
    }

    public CustomModelNode(IConfigDataService cfgData, string name, string description) : base(cfgData, name, EvwNodeType.VWF_NT_MODEL_BASIC, description)
    {
    }
}
