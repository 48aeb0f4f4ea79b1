/*
 * Code-behind for an About dialog that hides the maximize, restore and minimize buttons, sizes
 * itself by the main view model's scale, and closes from its button.
 */
using System.Windows;
using nVe.ViewModel;

namespace nVe.Views.Dialogs;
/// <summary>
/// Interaction logic for DlgAboutView.xaml
/// </summary>
public partial class DlgAboutView : nVe.Utils.CommandWindow
{
	public DlgAboutView()
	{
		InitializeComponent();

		windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
		windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
		windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

		MainViewModel rootModel = ViewModelLocator.Main;
		// At scale 1.33, a width of 300 becomes 399.
		Width *= rootModel.TransformScale;
		Height *= rootModel.TransformScale;
	}
	private void Button_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}

}
