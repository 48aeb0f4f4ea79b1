// Stands in for MvvmDialogs.IDialogService (MvvmDialogs package, not served here).
using System.ComponentModel;
using System.Windows;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using MvvmDialogs.FrameworkDialogs.SaveFile;

namespace MvvmDialogs
{
    /// <summary>
    /// Opens dialogs on behalf of view models; the owner of each dialog is the window that shows
    /// the owner view model.
    /// </summary>
    public interface IDialogService
    {
        void Show<T>(INotifyPropertyChanged ownerViewModel, INotifyPropertyChanged viewModel) where T : Window;

        bool? ShowDialog<T>(INotifyPropertyChanged ownerViewModel, IModalDialogViewModel viewModel) where T : Window;

        MessageBoxResult ShowMessageBox(INotifyPropertyChanged ownerViewModel, string messageBoxText, string caption = "");

        bool? ShowOpenFileDialog(INotifyPropertyChanged ownerViewModel, OpenFileDialogSettings settings);

        bool? ShowSaveFileDialog(INotifyPropertyChanged ownerViewModel, SaveFileDialogSettings settings);
    }
}
