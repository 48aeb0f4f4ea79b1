/*
 * View model for a modal About dialog that supplies a notice text, a window title, a version line
 * built from the file version attribute, and a file-timestamp string. Content and VersionText are
 * seeded once from static getters when the object is created, so later changes to their sources
 * are not reflected. Init copies the main view model's TransformScale and needs
 * ViewModelLocator.Main to be available when it runs.
 */
using MvvmDialogs;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using nVe.Utils;

namespace nVe.ViewModel.Dialogs
{
    public class DlgAboutViewModel : NveVMBase, IModalDialogViewModel
    {
        /// <summary>
        /// A nullable result required by the modal-dialog interface. The private setter goes
        /// through SetProperty so that changes are raised.
        /// </summary>
        private bool? dialogResult;
        public bool? DialogResult
        {
            get { return dialogResult; }
            private set { SetProperty(ref dialogResult, value); }
        }

        public DlgAboutViewModel()
        { }

        private string _content = DlgAboutViewModel.TextContent;
        public string Content
        {
            get { return _content; }
            set
            {
                if (_content == value)
                    return;
                _content = value;
                OnPropertyChanged("Content");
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
                OnPropertyChanged("WindowTitle");
            }
        }


        private static string TextContent
        {
            get { return "©2019-2025 Obtanix, Inc." + Environment.NewLine + "All rights reserved."; }
        }

        private string _versionText = DlgAboutViewModel.TextVersion;
        public string VersionText
        {
            get { return _versionText; }
            set
            {
                if (_versionText == value)
                    return;
                _versionText = value;
                OnPropertyChanged("VersionText");
            }
        }


        private static string TextVersion
        {
            get
            {
                // A null or empty FileVersion leaves just the label text.
                return "nVe Server Version: " + NveAppAttributes.FileVersion;
            }
        }

        public void Init()
        {
            MainViewModel mvm = ViewModelLocator.Main;
            this.TransformScale = mvm.TransformScale;
        }

        private static string TextDate
        {
            get
            {
                // Reads the assembly file's last write time on each access, without caching, and
                // formats it with the invariant culture in 12-hour form, so a write at 14:05 ends
                // in "2:05 PM".
                string ftDate = File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location).ToString("MM/dd/yyyy h:mm tt", CultureInfo.InvariantCulture);
                return ftDate;
            }
        }

        public static string Date
        { get { return DlgAboutViewModel.TextDate; } }
    }
}
