/*
 * Sets up a borderless dialog window whose custom chrome shows only the close button, sizes it by
 * the main view model's scale factor, and closes it through the close command bindings.
 */
using nVe.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace nVe.Views.Dialogs
{
   /// <summary>
   /// Interaction logic for DlgOkCancelView.xaml
   /// </summary>
   public partial class DlgOkCancelView : Window
   {
      public DlgOkCancelView()
      {
         InitializeComponent();

         this.windowsChrome.MaximizeButton.Visibility = Visibility.Collapsed;
         this.windowsChrome.RestoreButton.Visibility = Visibility.Collapsed;
         this.windowsChrome.MinimizeButton.Visibility = Visibility.Collapsed;

         MainViewModel vm = ViewModelLocator.Main;
         // The XAML size is multiplied once, at construction, so a width of 400 at a factor of
         // 0.75 becomes 300.
         this.Width  = this.Width   * vm.TransformScale;
         this.Height = this.Height  * vm.TransformScale;
      }

      #region close button

      private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = true;
      }

      private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
      {
         SystemCommands.CloseWindow(this);
      }

      #endregion
   }
}
