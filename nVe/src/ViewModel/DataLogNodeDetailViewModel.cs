/*
 * Detail view model for one node type; it adds nothing to NodeDetailViewModel and passes its four
 * constructor arguments straight to the base.
 */
using System.Windows;
using nVe.DataServices;


namespace nVe.ViewModel
{
    public class DataLogNodeDetailViewModel : NodeDetailViewModel
    {

        public DataLogNodeDetailViewModel(NodeItem node, string name, NodeAction ndAction, NodeItemViewModel parentNode)
            : base(node, name, ndAction, parentNode)
        {
        }
    }
}
