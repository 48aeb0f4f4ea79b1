/*
 * Code-behind for the add-project dialog; it hides the maximize, restore and minimize buttons and
 * multiplies its designed width and height by the main view model's scale.
 */
using System.Windows;
using nVe.ViewModel;

namespace nVe.Views.Dialogs;
/// <summary>
/// Interaction logic for DlgAddProjectView.xaml
/// </summary>
public partial class DlgAddProjectView : nVe.Utils.CommandWindow
{
	public DlgAddProjectView()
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
