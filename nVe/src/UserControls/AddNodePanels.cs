using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace nVe.UserControls
{
    /// <summary>
    /// Base of the per-type input panels of the Add Node dialog (DataContext: DlgAddNodeViewModel)
    /// and of the step editor: rows of a label, a text box or check box bound to the view model,
    /// an optional browse button, and buttons bound to commands.
    /// </summary>
    public abstract class RowsPanel : UserControl
    {
        protected readonly StackPanel _rows = new StackPanel();

        protected RowsPanel()
        {
            Content = _rows;
        }

        protected TextBox Text(string label, string path, string command = null)
        {
            _rows.Children.Add(new TextBlock { Text = label, Margin = new Thickness(2) });
            var box = new TextBox { Margin = new Thickness(2) };
            box.SetBinding(TextBox.TextProperty, new Binding(path) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            if (command == null)
            {
                _rows.Children.Add(box);
                return box;
            }
            var row = new DockPanel();
            var button = new System.Windows.Controls.Button { Content = "...", Margin = new Thickness(2), MinWidth = 30 };
            button.SetBinding(System.Windows.Controls.Button.CommandProperty, new Binding(command));
            DockPanel.SetDock(button, Dock.Right);
            row.Children.Add(button);
            row.Children.Add(box);
            _rows.Children.Add(row);
            return box;
        }

        /// <summary>
        /// A GAP variable's box in the step editor: its context menu is the application's
        /// GoToGapMenu, whose Go To GAP opens the name in the box.
        /// </summary>
        protected void Variable(string label, string path, string command)
        {
            Text(label, path, command).ContextMenu = Application.Current.Resources["GoToGapMenu"] as ContextMenu;
        }

        protected void Check(string label, string path, string command = null)
        {
            var box = new CheckBox { Content = label, Margin = new Thickness(2) };
            box.SetBinding(CheckBox.IsCheckedProperty, new Binding(path));
            if (command != null)
            {
                // The command gets the new state. The parameter is bound first, so the command is
                // never asked about a null parameter.
                box.SetBinding(CheckBox.CommandParameterProperty, new Binding("IsChecked") { Source = box });
                box.SetBinding(CheckBox.CommandProperty, new Binding(command));
            }
            _rows.Children.Add(box);
        }

        protected void Action(string label, string command)
        {
            var button = new System.Windows.Controls.Button { Content = label, Margin = new Thickness(2), HorizontalAlignment = HorizontalAlignment.Left };
            button.SetBinding(System.Windows.Controls.Button.CommandProperty, new Binding(command));
            _rows.Children.Add(button);
        }
    }

    public class AddNodeGapControl : RowsPanel
    {
        public AddNodeGapControl()
        {
            Text("GAP Dll", "NodeDll", "BrowseDllCommand");
            Text("I/O Spreadsheet", "NodeIOXls", "BrowseIOXlsCommand");
            Text("IP Address", "NodeIP");
            Check("Start Communications", "NodeStartComs");
            Check("Manual Start", "NodeManualStart");
            Check("Disable GAP Variables", "NodeDisableGapVars");
        }
    }

    public class AddNodeUserControl : RowsPanel
    {
        public AddNodeUserControl()
        {
            Text("Control Dll", "NodeDll", "BrowseDllCommand");
            Text("I/O Spreadsheet", "NodeIOXls", "BrowseIOXlsCommand");
            Text("IP Address", "NodeIP");
            Check("Start Communications", "NodeStartComs");
        }
    }

    public class AddNodeEgdControl : RowsPanel
    {
        public AddNodeEgdControl()
        {
            Text("EGD Definition", "NodeEgdDefinition", "BrowseEgdDefinitionCommand");
            Action("Create EGD Definition", "CreateEgdDefinitionCommand");
            Text("IP Address", "NodeIP");
            Text("Control IP", "NodeControlIP");
            Text("Model IP", "NodeModelIP");
            Text("Rate", "NodeRate");
            Text("Producer ID", "NodeProdID");
            Text("Consumer ID", "NodeConsID");
            Text("Consumer Timeout", "NodeConsTimeout");
        }
    }

    public class AddNodeObtanixModel : RowsPanel
    {
        public AddNodeObtanixModel()
        {
            Check("Specify Program", "IsSpecifyProgramChecked");
            Text("Model Program", "NodeModelExe", "BrowseModelExeCommand");
            Text("Arguments", "NodeModelExeArguments");
            Text("Model Number", "NodeModelNumber");
        }
    }

    public class AddNodeExternalModel : RowsPanel
    {
        public AddNodeExternalModel()
        {
            Check("Specify Program", "IsSpecifyProgramChecked");
            Text("Model Program", "NodeModelExe", "BrowseModelExeCommand");
            Text("Arguments", "NodeModelExeArguments");
        }
    }

    public class AddNodeEgdModel : RowsPanel
    {
        public AddNodeEgdModel()
        {
            Text("EGD Definition", "NodeEgdDefinition", "BrowseEgdDefinitionCommand");
            Action("Create EGD Definition", "CreateEgdDefinitionCommand");
            Text("IP Address", "NodeIP");
            Text("Model IP", "NodeModelIP");
            Text("Rate", "NodeRate");
            Text("Model Number", "NodeModelNumber");
            Text("Producer ID", "NodeProdID");
            Text("Consumer ID", "NodeConsID");
            Text("Consumer Timeout", "NodeConsTimeout");
            Check("Time Sync", "NodeTimeSync");
            Text("Model Program", "NodeModelExe", "BrowseModelExeCommand");
            Text("Arguments", "NodeModelExeArguments");
        }
    }

    public class AddNodeMMSControl : RowsPanel
    {
        public AddNodeMMSControl()
        {
            Text("Control Dll", "NodeDll", "BrowseDllCommand");
            Text("IP Address", "NodeIP");
        }
    }

    public class AddNodeDefaultControl : RowsPanel
    {
        public AddNodeDefaultControl()
        {
            Text("Node File", "NodeXcf", "BrowseXcfCommand");
        }
    }
}
