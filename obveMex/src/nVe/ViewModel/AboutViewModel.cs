using nVe.Utils;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace nVe.ViewModel
{
    public class AboutViewModel : NveVMBase
    {
        private string _content = TextContent;
        private string _windowTitle = "About nVe";
        private string _versionText = TextVersion;
        /// <summary>
        /// The main view model's scale is copied only here; later changes to it do not reach an
        /// open dialog.
        /// </summary>
        public AboutViewModel()
        {
            MainViewModel mvm = ViewModelLocator.Main;
            this.TransformScale = mvm.TransformScale;
        }

        private static string TextContent
        {
            get {
                return "©2019-2024 Obtanix, Inc." + Environment.NewLine +
                       "All rights reserved.";
            }
        }
        private static string TextVersion
        {
            get
            {
                return "nVe Template Version: " + NveAppAttributes.FileVersion;
            }
        }
        private static string TextDate
        {
            get
            {
                // Uses the last write time of the executing assembly's file, formatted with the
                // invariant culture as month/day/year and 12-hour time with AM or PM, so the
                // output is the same in every locale; the file is read again on each access.
                return System.IO.File.GetLastWriteTime(System.Reflection.Assembly.GetExecutingAssembly().Location).ToString("MM/dd/yyyy h:mm tt", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Text to be displayed in the about dialog
        /// </summary>
        public static string Date { get => TextDate; }

        /// <summary>
        /// Text to be displayed in the about dialog
        /// </summary>
        public string Content { get { return _content; } set { if (_content == value) return; _content = value; OnPropertyChanged("Content"); } }

        public string WindowTitle { get { return _windowTitle; } set { if (_windowTitle == value) return; _windowTitle = value; OnPropertyChanged("WindowTitle"); } }

        public string VersionText { get { return _versionText; } set { if (_versionText == value) return; _versionText = value; OnPropertyChanged("VersionText"); } }
    }
}
