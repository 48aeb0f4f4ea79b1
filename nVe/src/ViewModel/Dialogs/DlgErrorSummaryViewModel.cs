/*
 * Shows a list of error and warning entries and lets the user open the script of a chosen entry at
 * its line. ErrorSummaryData turns a System.Drawing color into a WPF brush so each row can carry
 * its own color. The view model exposes the entries through a fixed Errors collection that callers
 * fill. OpenScriptCommand resolves the entry's file name through the config, opens the file via
 * the AT view model and selects the line in the matching tab.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace nVe.ViewModel.Dialogs
{
    public struct ErrorSummaryData
    {
        public ErrorSummaryData(string errorString, string fileName, int lineNumber, string description, System.Drawing.Color color)
        {
            // Copies alpha, red, green and blue one to one, so a semi-transparent source color
            // stays semi-transparent in the brush.
            System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
            Brush = brush;
            ErrorString = errorString;
            FileName = fileName;
            LineNumber = lineNumber;
            Description = description;
        }

        public string ErrorString { get; set; }
        public string FileName { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// This number is 1-based, and OpenScriptCommand subtracts one from it to get the step
        /// index.
        /// </summary>
        public int LineNumber { get; set; }
        public System.Windows.Media.SolidColorBrush Brush { get; set; }
    }

    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.mvvmlight.net
    /// </para>
    /// </summary>
    /// 
    public class DlgErrorSummaryViewModel : NveVMBase, IModalDialogViewModel, INotifyPropertyChanged
    {
        /////////////////////////////////////////////////////////////////////////////////////////////////////
        #region Public properties
        private readonly ObservableCollection<ErrorSummaryData> _errors = new ObservableCollection<ErrorSummaryData>();

        /// <summary>
        /// The property has only a getter, so the same collection stays bound while callers change
        /// its contents.
        /// </summary>
        public ObservableCollection<ErrorSummaryData> Errors
        {
            get { return _errors; }
        }

        private ErrorSummaryData _selectedError;

        /// <summary>
        /// Because this is a struct, it holds default values when nothing is selected. There is no
        /// equality check, so each assignment notifies.
        /// </summary>
        public ErrorSummaryData SelectedError
        {
            get { return _selectedError; }
            set
            {
                _selectedError = value;
                OnPropertyChanged(nameof(SelectedError));
            }
        }

        private string _windowTitle = "Error/Warning Summary";
        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                if (_windowTitle == value)
                {
                    return;
                }

                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        #endregion    // Public properties  

        #region Commands
        private RelayCommand _openScriptCommand;
        /// <summary>
        /// Command for opening the selected script
        /// </summary>
        public RelayCommand OpenScriptCommand
        {
            get
            {
                return _openScriptCommand ?? (_openScriptCommand = new RelayCommand(
                           () =>
                           {
                               // FileName is a script name, not a path. The config maps it to a
                               // ScriptFileInfo, and that entry's FullPath is what gets opened.
                               string fullFileName = VWF.AT.Config.Config.Instance.GetScriptFileInfoForName(SelectedError.FileName).FullPath;
                               ATViewModel atVm = ViewModelLocator.AT;
                               atVm?.OpenFileCommand.Execute(fullFileName);

                               // select the line of the command
                               foreach (ATTabViewModel atTabVm in atVm.ScriptTabs)
                               {
                                   // Tabs are matched on TabName with ordinal, case-sensitive
                                   // equality, whereas the find results dialog matches full paths
                                   // ignoring case.
                                   if (atTabVm.TabName == SelectedError.FileName)
                                   {
                                       atTabVm.SelectedVarIndex = SelectedError.LineNumber - 1;
                                       break;
                                   }
                               }
                           }));
            }
        }
        #endregion    // Commands

        #region IModalDialogViewModel Members

        public void Init()
        {
            MainViewModel mainView = ViewModelLocator.Main;
            TransformScale = mainView.TransformScale;
            DialogResult = null;
        }

        /// <summary>
        /// Raised by Close so the view can close its window.
        /// </summary>
        public event Action RequestClose;

        public virtual void Close()
        {
            RequestClose?.Invoke();
        }
        #endregion

        #region IModalDialogViewModel Data Members

        private bool? dialogResult;

        public bool? DialogResult
        {
            get { return dialogResult; }
            private set { SetProperty(ref dialogResult, value); }
        }
        #endregion
    }

}
