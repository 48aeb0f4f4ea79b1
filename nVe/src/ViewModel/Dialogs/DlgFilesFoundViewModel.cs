/*
 * Lists the project scripts that CALL a given script and lets the user open one of them. Init
 * takes the target script and updates the message through the File setter. It then reloads the
 * script dictionary and keeps the relative name of each file that refers to the target. Its return
 * value tells the caller whether there is anything to show. OpenFileCommand turns the chosen
 * relative name back into a full path under the project script location and opens it through the
 * AT view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using VWF.AT;
using VWF.AT.CommonTypes;
using VWF.AT.Config;
using Config = VWF.AT.Config.Config;


namespace nVe.ViewModel.Dialogs
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.mvvmlight.net
    /// </para>
    /// </summary>
    /// 
    public class DlgFilesFoundViewModel : NveVMBase, IModalDialogViewModel, INotifyPropertyChanged
    {
        private string _windowTitle = "Files Found";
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

        private string _message = string.Empty;
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message == value)
                {
                    return;
                }

                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        private string _file = string.Empty;
        public string File
        {
            get { return _file; }
            set
            {
                if (_file == value)
                {
                    return;
                }

                _file = value;
                // Setting File also rewrites Message, so the header names the current target.
                // Message raises its own notification before File's is raised.
                Message = "Files containing a CALL to: " + value;
                OnPropertyChanged(nameof(File));
            }
        }

        /// <summary>
        /// A plain List that raises no change events. Init clears and refills it before returning.
        /// </summary>
        private readonly List<string> _fileList = new List<string>();
        public List<string> FileList
        {
            get { return _fileList; }
        }

        private string _openFileName = string.Empty;
        /// <summary>
        /// Relative name of the script to open, in the same form as the FileList entries.
        /// OpenFileCommand expands it to a full path.
        /// </summary>
        public string OpenFileName
        {
            get { return _openFileName; }
            set
            {
                if (_openFileName == value)
                {
                    return;
                }

                _openFileName = value;
                OnPropertyChanged(nameof(OpenFileName));
            }
        }


        #region Constructor

        public DlgFilesFoundViewModel()
        {
        }
        #endregion    // Constructor

        #region IModalDialogViewModel Members

        /// <summary>
        /// Initializes the dialog data and returns whether any calling scripts were found.
        /// </summary>
        public bool Init(string file)
        {
            MainViewModel mainView = ViewModelLocator.Main;
            TransformScale = mainView.TransformScale;
            DialogResult = null;
            File = file;

            Config config = Config.Instance;
            // The return value of the reload is not used. The dictionary is read from the config
            // only after the reload has run.
            ScriptParser.ReloadScriptDictionary();
            Dictionary<string, ScriptFileInfo> newScripts = config.ScriptDictionary;

            // build the list of scripts using this file in a CALL command
            FileList.Clear();
            foreach (KeyValuePair<string, ScriptFileInfo> scriptInfo in newScripts)
            {
                // Only entries of node type File or InitFile are checked, and every other node
                // type in the dictionary is skipped.
                if ((scriptInfo.Value.NodeType == VWF.ScriptTreeNode.File) || (scriptInfo.Value.NodeType == VWF.ScriptTreeNode.InitFile))
                {
                    // Entries without a script name are skipped before their file is scanned for
                    // references to the target.
                    if (!string.IsNullOrEmpty(scriptInfo.Value.ScriptName) && ScriptParser.HasRefsToSubscript(scriptInfo.Value.FullPath, file))
                    {
                        // Stored relative to the project script location, which is the form
                        // OpenFileCommand expands again.
                        FileList.Add(AT_Utils.GetRelativeName(scriptInfo.Value.FullPath, config.ProjectScriptLocation));
                    }
                }
            }
            // True when at least one calling script was found. With none, the list is empty and
            // the caller can skip showing the dialog.
            return FileList.Count > 0;
        }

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

        #region Commands

        private RelayCommand _OkCommand;
        /// <summary>
        /// Handle pressing of the OK button.
        /// </summary>
        public RelayCommand OkCommand
        {
            get
            {
                return _OkCommand ?? (_OkCommand = new RelayCommand(
                           () =>
                           {
                               DialogResult = true;
                               OnPropertyChanged(nameof(DialogResult));
                           }));
            }
        }

        private RelayCommand _openFileCommand;
        /// <summary>
        /// Open the file and edit its contents
        /// </summary>
        public RelayCommand OpenFileCommand
        {
            get
            {
                return _openFileCommand ?? (_openFileCommand = new RelayCommand(
                           () =>
                           {
                               // Records acceptance first, then expands OpenFileName against the
                               // project script location and opens the result.
                               DialogResult = true;
                               OnPropertyChanged(nameof(DialogResult));
                               Config config = Config.Instance;
                               ATViewModel atVm = ViewModelLocator.AT;
                               string fullFileName = AT_Utils.GetFullPath(config.ProjectScriptLocation, OpenFileName);
                               atVm?.OpenFileCommand.Execute(fullFileName);
                           }));
            }
        }

        #endregion    // Commands
    }

}
