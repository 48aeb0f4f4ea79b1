using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace nVe.UserControls
{
    /// <summary>
    /// One GAP row of the GAP-GAP builder dialog: its tab folder and GAP file (entries
    /// ControlNumber - 1 of the dialog view model's TabFolders and GapFiles), each with a browse
    /// button running the dialog's select command for this control number.
    /// </summary>
    public class GapToGapControl : UserControl
    {
        public GapToGapControl(int controlNumber)
        {
            ControlNumber = controlNumber;
            var index = controlNumber - 1;
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            AddRow(grid, 0, "GAP " + controlNumber + " Tab Folder:", "TabFolders[" + index + "]", "SelectTabFolderCommand");
            AddRow(grid, 1, "GAP " + controlNumber + " File:", "GapFiles[" + index + "]", "SelectGapFileCommand");
            Content = grid;
        }

        public int ControlNumber { get; }

        void AddRow(Grid grid, int row, string label, string textPath, string commandPath)
        {
            var text = new TextBlock { Text = label, Margin = new Thickness(2) };
            var box = new TextBox { IsReadOnly = true, Margin = new Thickness(2) };
            box.SetBinding(TextBox.TextProperty, new Binding(textPath) { Mode = BindingMode.OneWay });
            var button = new Button { Content = "...", CommandParameter = ControlNumber, Margin = new Thickness(2) };
            button.SetBinding(Button.CommandProperty, new Binding(commandPath));
            Grid.SetRow(text, row);
            Grid.SetRow(box, row);
            Grid.SetColumn(box, 1);
            Grid.SetRow(button, row);
            Grid.SetColumn(button, 2);
            grid.Children.Add(text);
            grid.Children.Add(box);
            grid.Children.Add(button);
        }
    }
}
