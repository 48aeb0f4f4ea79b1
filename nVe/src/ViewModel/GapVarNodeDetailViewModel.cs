/*
 * Node detail view model that adds no behaviour of its own and passes every constructor argument
 * unchanged to NodeDetailViewModel.
 */
using nVe.DataServices;

namespace nVe.ViewModel
{
   public class GapVarNodeDetailViewModel : NodeDetailViewModel
   {
      public GapVarNodeDetailViewModel(NodeItem node, string name, NodeAction ndAction, NodeItemViewModel parentNode) :
      base(node, name, ndAction, parentNode)
      {         
      }
   }
}
