/*
 * Shows a list of project summary lines in a modal dialog and lets the user copy them to the
 * clipboard or save them as a text file. Init clears PrjSummary, so the caller must add lines
 * after calling it. Both actions walk the collection in order: the clipboard copy joins lines with
 * "\n", and the file save writes one WriteLine per entry. No command here sets DialogResult, so it
 * stays null after Init.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using nVe.Utils;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using System.IO;
using MvvmDialogs.FrameworkDialogs;

namespace nVe.ViewModel.Dialogs
{
    public class DlgProjectSummaryViewModel : NveVMBase, IModalDialogViewModel
    {
        private readonly IDialogService DialogService;

        public DlgProjectSummaryViewModel(IDialogService dlgService)
        {
            DialogService = dlgService;
        }
        
        public void Init()
        {
            MainViewModel main = ViewModelLocator.Main;
            TransformScale = main.TransformScale;
            // Both scale properties take the main window's value.
            TransformScaleContext = main.TransformScale;
            DialogResult = null;
            PrjSummary.Clear();
        }

        private string _windowTitle = "Project Summary";
        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                if (_windowTitle == value)
                    return;
                _windowTitle = value;
                OnPropertyChanged("WindowTitle");
            }
        }

        /// <summary>
        /// The same collection instance is kept for the dialog's life, so bindings stay attached.
        /// Its contents change only through Clear and Add.
        /// </summary>
        private readonly ObservableCollection<string> _prjSummary = new ObservableCollection<string>();
        public ObservableCollection<String> PrjSummary
        {
            get { return this._prjSummary; }
        }

        private RelayCommand _copyToClipboardCommand = null!;
        public RelayCommand CopyToClipboardCommand => _copyToClipboardCommand ?? (_copyToClipboardCommand =
        new RelayCommand(
            () =>
            {
                string xx = string.Empty;
                // hdr marks the first entry so that no leading newline is written. For A, B, C the
                // text is "A\nB\nC", and an empty list gives an empty string.
                bool hdr = true;
                foreach (string s in PrjSummary)
                {
                    if(!hdr)
                    {
                        xx = xx + "\n" + s;
                    }
                    else
                    {
                        hdr = false;
                        xx = s;
                    }
                }
                try
                {
                    // Clipboard access can throw, for example when another process holds the
                    // clipboard. The error text is then shown in a message box with an empty
                    // caption instead of propagating.
                    Clipboard.SetText(xx);
                }
                catch (Exception ex)
                {
                    DialogService.ShowMessageBox(
                                this,
                                "Failed to copy data to the clipboard. Error is " + ex.Message + ".",
                                "");
                }
            }));

        private RelayCommand _saveToFileCommand = null!;
        public RelayCommand SaveToFileCommand => _saveToFileCommand ?? (_saveToFileCommand =
        new RelayCommand(
            () =>
            {
                MainViewModel mv = ViewModelLocator.Main;
                string path = mv.GetProjectPath();
                // An open-file dialog serves as the save picker. CheckFileExists is false so that
                // a new name can be typed, and overwriting is confirmed separately below.
                var settings = new OpenFileDialogSettings 
                { 
                    Title = "Select Summary File Name",
                    InitialDirectory = path,
                    FileName = "ProjectSummary.txt",
                    Filter = "Txt Files|*.txt|All Files (*.*)|*.*",
                    CheckFileExists = false
                };

                bool? result = DialogService.ShowOpenFileDialog(this, settings);

                if (result == true)
                {
                    FileInfo f = new FileInfo(settings.FileName);
                    if (f.Exists == true)
                    {
                        // Any answer other than an explicit true abandons the save, including a
                        // null from a missing main view model.
                        bool? answ = mv?.ShowOkCancelDialog("File Exists", "File already exists. Are you sure you want to overwrite?", DIALOG_ICON.Warn);
                        if (answ != true)
                            return;
                    }
                    // Write errors are caught and discarded, so a failed save shows no message.
                    try
                    {
                        // StreamWriter truncates an existing file, and the using block flushes and
                        // closes it even if a write throws.
                        using (StreamWriter file = new StreamWriter(settings.FileName))
                        {
                            foreach (string s in PrjSummary)
                            {
                                file.WriteLine(s);
                            }
                        }
                    }
                    catch
                    {
                        
                    }
                }
            }));

        private RelayCommand _showHelpCommand = null!;
        public RelayCommand ShowHelpCommand => _showHelpCommand ?? (_showHelpCommand =
        new RelayCommand(
            () =>
            {
                MainViewModel mv = ViewModelLocator.Main;
                if (mv?.ShowHelpHtmlCommand.CanExecute(null) == true)
                {
                    // Opens this dialog's help page through the main view model's command.
                    mv.ShowHelpHtmlCommand.Execute("ProjectSummary.html");
                }
            }));

        private bool? dialogResult;
        public bool? DialogResult
        {
            get { return this.dialogResult; }
            private set { SetProperty(ref this.dialogResult, value); }
        }
    }
}
