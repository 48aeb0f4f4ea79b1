/*
 * Node detail view model with no behaviour of its own, handing every constructor argument
 * unchanged to NodeDetailViewModel.
 */
using nVe.DataServices;

namespace nVe.ViewModel
{
   public class IOVarNodeDetailViewModel : NodeDetailViewModel
   {
      public IOVarNodeDetailViewModel(NodeItem node, string name, NodeAction ndAction, NodeItemViewModel parentNode) :
      base(node, name, ndAction, parentNode)
      {         
      }
   }
}
