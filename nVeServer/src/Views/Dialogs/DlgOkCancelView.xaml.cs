/*
 * Code-behind for an OK/Cancel dialog that hides the resize buttons, scales its size by the main
 * view model's scale and stays above other windows.
 */
using System.Windows;
using nVe.ViewModel;

namespace nVe.Views.Dialogs;

public partial class DlgOkCancelView : nVe.Utils.CommandWindow
{
	public DlgOkCancelView()
	{
		InitializeComponent();

		windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
		windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
		windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

		MainViewModel rootModel = ViewModelLocator.Main;
		Width *= rootModel.TransformScale;
		Height *= rootModel.TransformScale;
		Topmost = true;
	}
}
