// Stands in for MvvmDialogs.DialogService (MvvmDialogs package, not served here): dialog views are
// WPF windows whose DataContext is the dialog view model; file dialogs are Microsoft.Win32's.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using MvvmDialogs.FrameworkDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using MvvmDialogs.FrameworkDialogs.SaveFile;

namespace MvvmDialogs
{
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Shows a modeless dialog of type T owned by the owner view model's window.
        /// </summary>
        public void Show<T>(INotifyPropertyChanged ownerViewModel, INotifyPropertyChanged viewModel) where T : Window
        {
            CreateDialog<T>(ownerViewModel, viewModel).Show();
        }

        /// <summary>
        /// Shows a modal dialog of type T. While it is open, each change of the view model's
        /// DialogResult is passed to the window, which closes it with that result. The answer is the
        /// view model's DialogResult, so a dialog closed without a choice (Cancel, Esc, the title-bar
        /// X) returns the null that its Init set.
        /// </summary>
        public bool? ShowDialog<T>(INotifyPropertyChanged ownerViewModel, IModalDialogViewModel viewModel) where T : Window
        {
            T dialog = CreateDialog<T>(ownerViewModel, viewModel);

            void OnViewModelChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(IModalDialogViewModel.DialogResult))
                {
                    dialog.DialogResult = viewModel.DialogResult;
                }
            }

            viewModel.PropertyChanged += OnViewModelChanged;
            dialog.Closed += (s, e) => viewModel.PropertyChanged -= OnViewModelChanged;
            try
            {
                dialog.ShowDialog();
                return viewModel.DialogResult;
            }
            finally
            {
                viewModel.PropertyChanged -= OnViewModelChanged;
            }
        }

        public MessageBoxResult ShowMessageBox(INotifyPropertyChanged ownerViewModel, string messageBoxText, string caption = "")
        {
            Window owner = FindOwnerWindow(ownerViewModel);
            return owner != null
                ? MessageBox.Show(owner, messageBoxText, caption)
                : MessageBox.Show(messageBoxText, caption);
        }

        public bool? ShowOpenFileDialog(INotifyPropertyChanged ownerViewModel, OpenFileDialogSettings settings)
        {
            return ShowFileDialog(ownerViewModel, new OpenFileDialog(), settings);
        }

        public bool? ShowSaveFileDialog(INotifyPropertyChanged ownerViewModel, SaveFileDialogSettings settings)
        {
            return ShowFileDialog(ownerViewModel, new SaveFileDialog { OverwritePrompt = settings.OverwritePrompt }, settings);
        }

        private static bool? ShowFileDialog(INotifyPropertyChanged ownerViewModel, FileDialog dialog, FileDialogSettings settings)
        {
            dialog.AddExtension = settings.AddExtension;
            dialog.CheckFileExists = settings.CheckFileExists;
            dialog.CheckPathExists = settings.CheckPathExists;
            dialog.DefaultExt = settings.DefaultExt;
            dialog.FileName = settings.FileName;
            dialog.Filter = settings.Filter;
            dialog.InitialDirectory = settings.InitialDirectory;
            dialog.Title = settings.Title;

            bool? result = dialog.ShowDialog(FindOwnerWindow(ownerViewModel));
            if (result == true)
            {
                settings.FileName = dialog.FileName;
                settings.SafeFileName = dialog.SafeFileName;
            }
            return result;
        }

        private static T CreateDialog<T>(INotifyPropertyChanged ownerViewModel, INotifyPropertyChanged viewModel) where T : Window
        {
            Window owner = FindOwnerWindow(ownerViewModel);
            T dialog = (T)Activator.CreateInstance(typeof(T));
            dialog.DataContext = viewModel;
            if (owner != null)
            {
                dialog.Owner = owner;
            }
            return dialog;
        }

        /// <summary>
        /// The window whose DataContext is the owner view model; for a view model shown inside a
        /// window (a workspace, a user control) it is the active window.
        /// </summary>
        private static Window FindOwnerWindow(INotifyPropertyChanged ownerViewModel)
        {
            Window[] windows = Application.Current.Windows.OfType<Window>().ToArray();
            return windows.FirstOrDefault(w => ReferenceEquals(w.DataContext, ownerViewModel))
                ?? windows.FirstOrDefault(w => w.IsActive);
        }
    }
}
