/*
 * Builds the band verification editor control and attaches a context menu from application
 * resources to its variable name text box.
 */
using System.Windows;
using System.Windows.Controls;

namespace nVe.UserControls.AT;

/// <summary>
/// Interaction logic for VerifyBandEdit.xaml
/// </summary>
public partial class VerifyBandEdit
{
    public VerifyBandEdit()
    {
        InitializeComponent();
        // This must follow InitializeComponent, which creates variableNameTB; the "as" cast leaves
        // no menu if the resource is not a ContextMenu.
        variableNameTB.ContextMenu = Application.Current.Resources["GoToGapMenu"] as ContextMenu;
    }
}
