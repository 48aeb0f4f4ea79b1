using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using MvvmDialogs;
using zenvoLin.Utils;

namespace zenvoLin.ViewModel.Dialogs
{
    /// <summary>
    /// Created with new on each open rather than taken from the container, so its texts are rebuilt
    /// every time.
    /// </summary>
    public class DlgAboutViewModel : ZenvolinVMBase, IModalDialogViewModel
    {
        private bool? dialogResult;
        private string _content = "©2019-2025 Obtanix, Inc." + Environment.NewLine + "All rights reserved.";
        private string _versionText = "Scenario Executive Version: " + ZenvolinAppAttributes.FileVersion;
        private string _windowTitle = "About Scenario Executive";

        public void Init()
        {
            // Copies the main window's scale once.
            TransformScale = ViewModelLocator.Main.TransformScale;
        }

        public string Content
        {
            get => _content;
            set => SetProperty(ref _content, value);
        }

        public string WindowTitle
        {
            get => _windowTitle;
            set => SetProperty(ref _windowTitle, value);
        }

        public string VersionText
        {
            get => _versionText;
            set => SetProperty(ref _versionText, value);
        }

        /// <summary>
        /// The assembly file's last write time, e.g. "03/07/2025 2:15 PM".
        /// </summary>
        public static string Date => File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location).ToString("MM/dd/yyyy h:mm tt", CultureInfo.InvariantCulture);

        public bool? DialogResult
        {
            get => dialogResult;
            private set => SetProperty(ref dialogResult, value);
        }
    }
}
