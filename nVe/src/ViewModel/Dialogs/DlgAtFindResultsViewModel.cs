/*
 * Holds the list of matches produced by a find-all search and lets the user jump to one of them.
 * FindResultsData carries the full path used for opening, a shorter name for display and a 1-based
 * line number. The search view model clears and fills Results and sets SearchString as the
 * heading. OpenScriptCommand opens the selected entry's file through the AT view model and then
 * selects the matching line in its tab. Init resets the scale and the result, and Close raises
 * RequestClose.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace nVe.ViewModel.Dialogs
{
    /// <summary>
    /// One search hit. FullFileName is the path used to open the file and to match tabs,
    /// RelScriptName is only shown, and LineNumber counts from 1.
    /// </summary>
    public struct FindResultsData
    {
        public FindResultsData(string fullFileName, string relScriptName, int lineNumber)
        {
            FullFileName = fullFileName;
            RelScriptName = relScriptName;
            LineNumber = lineNumber;
        }

        public string FullFileName { get; set; }

        public string RelScriptName { get; set; }

        public int LineNumber { get; set; }
    }

    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.mvvmlight.net
    /// </para>
    /// </summary>
    /// 
    public class DlgAtFindResultsViewModel : NveVMBase, IModalDialogViewModel, INotifyPropertyChanged
    {
        /////////////////////////////////////////////////////////////////////////////////////////////////////
        #region Public properties
        private readonly ObservableCollection<FindResultsData> _results = new ObservableCollection<FindResultsData>();

        /// <summary>
        /// The property has only a getter, so the collection instance never changes and bindings
        /// stay attached while callers Clear and Add to it.
        /// </summary>
        public ObservableCollection<FindResultsData> Results
        {
            get { return _results; }
        }

        private FindResultsData _selectedResult;

        public FindResultsData SelectedResult
        {
            get { return _selectedResult; }
            set
            {
                _selectedResult = value;
                OnPropertyChanged(nameof(SelectedResult));
            }
        }

        private string _windowTitle = "AT Find";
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

        private string _searchString = string.Empty;
        public string SearchString
        {
            get { return _searchString; }
            set
            {
                if (_searchString == value)
                {
                    return;
                }
                _searchString = value;
                OnPropertyChanged(nameof(SearchString));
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
                               // Reads the config singleton and discards it, so its getter has run
                               // before the file is opened.
                               _ = VWF.AT.Config.Config.Instance;
                               string fullFileName = SelectedResult.FullFileName;
                               ATViewModel atVm = ViewModelLocator.AT;
                               // Opening runs first so that the file's tab is in ScriptTabs when
                               // the loop below searches for it.
                               atVm?.OpenFileCommand.Execute(fullFileName);

                               // select the line of the command
                               foreach (ATTabViewModel atTabVm in atVm.ScriptTabs)
                               {
                                   // Tabs are matched by full path, ignoring case, and only the
                                   // first match is changed.
                                   if (atTabVm.FullName.Equals(SelectedResult.FullFileName, StringComparison.CurrentCultureIgnoreCase))
                                   {
                                       atTabVm.SelectedVarIndex = SelectedResult.LineNumber - 1;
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
        /// Raised by Close so the view can shut its window without the view model referring to it.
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
