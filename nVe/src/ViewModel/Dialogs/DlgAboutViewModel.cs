/*
 * Supplies the text for a modal About dialog: a fixed notice, a version line built from
 * NveAppAttributes.FileVersion, and a timestamp read from the executing assembly file. Init must
 * be called before the dialog is shown so that TransformScale follows the main view model's scale.
 * The help command only forwards to the main view model's own help command.
 */
using System;
using System.Globalization;
using System.IO;
using nVe.Utils;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Reflection;

namespace nVe.ViewModel.Dialogs
{
    public class DlgAboutViewModel : NveVMBase, MvvmDialogs.IModalDialogViewModel
    {
        public DlgAboutViewModel() {}

        /// <summary>
        /// ViewModelLocator.Main must already exist, because its TransformScale is read without a
        /// null check.
        /// </summary>
        public void Init()
        {
            MainViewModel VMMain = ViewModelLocator.Main;
            TransformScale = VMMain.TransformScale;
        }

        private RelayCommand _showHelpCommand;
        public RelayCommand ShowHelpCommand
        {
            get
            {
                // Created on first access and cached, so every binding gets the same command
                // instance.
                return _showHelpCommand ?? (_showHelpCommand = new RelayCommand(
                    () =>
                    {
                        var mainVM = ViewModelLocator.Main;
                        // The comparison with true treats a missing main view model as not
                        // executable, so nothing runs.
                        if (mainVM?.ShowHelpCommand.CanExecute(null) == true)
                        {
                            mainVM.ShowHelpCommand.Execute(null);
                        }
                    }));
            }
        }

        private static string TextContent
        {
            get { return "©2019-2025 Sample Vendor Ltd." + Environment.NewLine + "All rights reserved."; }
        }

        private static string TextVersion
        {
            get { return "nVe Version: " + NveAppAttributes.FileVersion; }
        }

        private static string TextDate
        {
            get
            {
                // Read from disk on each access, and formatted with the invariant culture so
                // separators and the AM/PM marker do not follow the user's locale.
                return new FileInfo(Assembly.GetExecutingAssembly().Location)
                    .LastWriteTime
                    .ToString("MM/dd/yyyy h:mm tt", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Filled from the static text when the instance is built; the setter can replace it later.
        /// </summary>
        private string _content = TextContent;
        public string Content
        {
            get { return _content; }
            set
            {
                if (_content == value)
                    return;

                _content = value;
                OnPropertyChanged(nameof(Content));
            }
        }

        private string _windowTitle = "About nVe";
        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                if (_windowTitle == value)
                    return;

                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        private string _versionText = TextVersion;
        public string VersionText
        {
            get { return _versionText; }
            set
            {
                if (_versionText == value)
                    return;

                _versionText = value;
                OnPropertyChanged(nameof(VersionText));
            }
        }

        /// <summary>
        /// Not cached: each read queries the assembly file again.
        /// </summary>
        public static string Date
        {
            get { return TextDate; }
        }

        bool? dialogResult = null;
        public bool? DialogResult
        {
            get { return dialogResult; }
            // SetProperty raises the change notification only when the value actually differs.
            private set { SetProperty(ref dialogResult, value, nameof(DialogResult)); }
        }
    }
}
