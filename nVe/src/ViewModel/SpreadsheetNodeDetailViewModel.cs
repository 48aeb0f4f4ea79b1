/*
 * Node detail view model for spreadsheet nodes that adds nothing of its own, passing node, name,
 * action and parent straight to NodeDetailViewModel.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using nVe.Utility;

namespace nVe.ViewModel
{
    public class SpreadsheetNodeDetailViewModel : NodeDetailViewModel
    {
        public SpreadsheetNodeDetailViewModel(DataServices.NodeItem node, string name, DataServices.NodeAction ndAction, NodeItemViewModel parentNode)
         : base(node, name, ndAction, parentNode)
        {
        }
    }
}
