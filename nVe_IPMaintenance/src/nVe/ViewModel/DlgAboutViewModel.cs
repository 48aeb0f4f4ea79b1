using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using MvvmDialogs;
using nVe.Utils;

namespace nVe.ViewModel
{
    public class DlgAboutViewModel : NveVMBase, IModalDialogViewModel
    {
        public DlgAboutViewModel()
        {
        }

        public void Init()
        {
            MainViewModel mvm = ViewModelLocator.Main;

            TransformScale = mvm.TransformScale;
        }

        private static string TextContent =>
            "©2019-2025 Obtanix, Inc." + Environment.NewLine + "All rights reserved.";

        private static string TextVersion {
            get {
                // Evaluated by the field initializer, so each instance captures FileVersion as it
                // stands at construction.
                return "IP Maintenance Version: " + NveAppAttributes.FileVersion;
            }
        }

        private static string TextDate {
            get {
                string? fileFolder = Assembly.GetExecutingAssembly().Location;

                // Uses the last write time of the running assembly's file. The invariant culture
                // puts the month first and keeps AM/PM in English whatever the system locale.
                return File.GetLastWriteTime(fileFolder).ToString("MM/dd/yyyy h:mm tt", CultureInfo.InvariantCulture);
            }
        }

        public string Content {
            get => _content;
            set {
                if (_content == value) {
                    return;
                }

                _content = value;
                OnPropertyChanged(nameof(Content));
            }
        }

        public string WindowTitle {
            get => _windowTitle;
            set {
                if (_windowTitle == value) {
                    return;
                }

                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        public string VersionText {
            get => _versionText;
            set {
                if (_versionText == value) {
                    return;
                }

                _versionText = value;
                OnPropertyChanged(nameof(VersionText));
            }
        }

        /// <summary>
        /// Re-reads the file time on every get; nothing is cached.
        /// </summary>
        public static string Date => TextDate;

        public bool? DialogResult {
            get => dialogResult;
            private set => SetProperty(ref dialogResult, value);
        }

        private bool? dialogResult;
        private string _content = TextContent;
        private string _versionText = TextVersion;
        private string _windowTitle = "About IP Maintenance";
    }
}
