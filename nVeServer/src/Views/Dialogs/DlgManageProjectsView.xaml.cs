/*
 * Code-behind for the project management dialog; it hides the maximize, restore and minimize
 * buttons and scales its designed size by TransformScale, so 0.75 turns a 400 height into 300.
 */
using System.Windows;
using nVe.ViewModel;

namespace nVe.Views.Dialogs;
/// <summary>
/// Interaction logic for DlgManageProjectsView.xaml
/// </summary>
public partial class DlgManageProjectsView : nVe.Utils.CommandWindow
{
	public DlgManageProjectsView()
	{
		InitializeComponent();

		windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
		windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
		windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

		MainViewModel rootModel = ViewModelLocator.Main;
		Width *= rootModel.TransformScale;
		Height *= rootModel.TransformScale;
	}
}
