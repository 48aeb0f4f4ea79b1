/*
 * Backs a modal dialog for choosing a SnapIC file name from a directory listing and, for the
 * Restore type, a model time. The caller sets CurrentDirectory, FileExt and ICType, then calls
 * LoadFileList, which fills FileCollection with sorted names without extensions and preselects the
 * first. Validation runs through the IDataErrorInfo indexer that WPF bindings query. The indexer
 * records its verdicts in _isFileNameOK and _isModelTimeOK, which OKCommand's can-execute check
 * reads, so OK depends on the view having validated both properties. KeyGenerator is a separate
 * static helper that builds random keys from a fixed alphabet.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using MvvmDialogs;
using System;
using VWF;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;

namespace nVe.ViewModel.Dialogs
{
    public class DlgSnapICViewModel : NveVMBase, IModalDialogViewModel, IDataErrorInfo
    {
        public EnSnapICType ICType { get; set; }
        /// <summary>
        /// Computed on each read; true only when ICType is Restore.
        /// </summary>
        public bool ShowTimeOption { get { return ICType == EnSnapICType.Restore; } }

        public DlgSnapICViewModel()
        {
        }
        
        public void Init()
        {
            MainViewModel main = ViewModelLocator.Main;
            TransformScale = main.TransformScale;
            DialogResult = null;
            // Cleared so that the next LoadFileList picks the name again.
            this.SnapICFileName = string.Empty;
        }


        private RelayCommand _okCommand = null!;
        public RelayCommand OKCommand => _okCommand ?? (_okCommand =
        new RelayCommand(
            () =>
            {
                DialogResult = true;
                OnPropertyChanged("DialogResult");
            },
            () =>
            {
                // Both the file name and the model time must have passed their last validation.
                return IsFileListValid() && IsModelTimeValid();
            }));

        private readonly ObservableCollection<string> _fileCollection = new ObservableCollection<string>();
        public ObservableCollection<String> FileCollection
        {
            get { return this._fileCollection; }
        }

        private string _windowTitle = "Create New View";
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

        private string _fileExt = string.Empty;
        public string FileExt
        {
            get { return _fileExt; }
            set
            {
                if (_fileExt == value)
                    return;
                _fileExt = value;
                OnPropertyChanged("FileExt");
            }
        }

        private string _modelTime = string.Empty;
        public string ModelTime
        {
            get { return _modelTime; }
            set
            {
                if (_modelTime == value)
                    return;
                _modelTime = value;
                OnPropertyChanged("ModelTime");
            }
        }

        private string _currentDirectory = string.Empty;
        public string CurrentDirectory
        {
            get { return _currentDirectory; }
            set
            {
                if (_currentDirectory == value)
                    return;
                _currentDirectory = value;
                OnPropertyChanged("CurrentDirectory");
            }
        }


        private string _snapICFileName = string.Empty;
        public string SnapICFileName
        {
            get { return _snapICFileName; }
            set
            {
                if (_snapICFileName == value)
                    return;
                _snapICFileName = value;
                OnPropertyChanged("SnapICFileName");
            }
        }

        public void LoadFileList()
        {
            string filePattern = "*.*";
            List<string> tmpCollection = new List<string>();
            // With no directory, the method returns before touching FileCollection, so earlier
            // entries remain.
            if(CurrentDirectory.Length == 0)
            {
                return;
            }
            if(FileExt.Length > 0)
            {
                filePattern = "*." + FileExt;
            }
            // Enumeration errors, such as a missing directory, are not caught here and reach the
            // caller.
            foreach (string s in Directory.EnumerateFiles(CurrentDirectory, filePattern, SearchOption.TopDirectoryOnly))
            {
                FileInfo f = new FileInfo(s);
                // Re-checks the extension because Windows pattern matching with a three-letter
                // extension also matches longer ones: *.abc would also return x.abcd. The
                // comparison ignores case.
                if (FileExt.Length == 0 || f.Extension.Equals("." + FileExt, StringComparison.CurrentCultureIgnoreCase))
                {
                    string n = Path.GetFileNameWithoutExtension(s);
                    // The __nce_boot entry is hidden only when ICType holds the enum's default
                    // value; for other types it is listed.
                    if (ICType != default(EnSnapICType) || string.Compare(n, "__nce_boot", StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        // Names are stored without extension, so with no FileExt both run.dat and
                        // run.txt collapse into a single run entry.
                        if (!tmpCollection.Contains(n))
                        {
                            tmpCollection.Add(n);
                        }
                    }
                }
            }
            tmpCollection.Sort();
            // The names are built in a temporary list and sorted first, so the bound collection is
            // refilled in its final order.
            FileCollection.Clear();
            foreach (string s in tmpCollection)
            {
                FileCollection.Add(s);
            }
            // With no matches, SnapICFileName keeps its previous value, which after Init is empty.
            if(FileCollection.Count > 0)
            {
                SnapICFileName = FileCollection[0];
            }
        }

        //Check the User inputs
        private bool _isFileNameOK = false;
        /// <summary>
        /// An empty name fails here even though the indexer accepts it, because the indexer checks
        /// only for invalid characters.
        /// </summary>
        private bool IsFileListValid()
        {
            if(SnapICFileName.Length > 0 && _isFileNameOK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts false, so OK stays disabled until the view has queried ModelTime validation at
        /// least once, even when the time option is hidden.
        /// </summary>
        private bool _isModelTimeOK = false;
        private bool IsModelTimeValid()
        {
            if (_isModelTimeOK)
            {
                return true;
            }
            return false;
        }

        public string Error
        {
            get
            {
                // Null means there is no object-level error; only per-property messages are
                // reported.
                return null!;
            }
        }

        public string this[string propname]
        {
            get
            {
                // Each query overwrites the matching flag read by OKCommand. For example, snap1
                // passes, while a/b contains an invalid character and returns the error text.
                if(propname == "SnapICFileName")
                {
                    if (SnapICFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    {
                        _isFileNameOK = false;
                        return "Invalid file name";
                    }
                    _isFileNameOK = true;
                }
                else if(propname == "ModelTime")
                {
                    // An empty ModelTime counts as valid and falls through to the true flag below.
                    if (ModelTime.Length != 0)
                    {
                        double mTime = -1;
                        _isModelTimeOK = true;
                        try
                        {
                            // Parsed with the invariant culture, so 1.5 passes, abc fails to
                            // parse, and -2 parses but is rejected as negative.
                            mTime = Double.Parse(ModelTime, CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                            _isModelTimeOK = false;
                        }
                        if (_isModelTimeOK == false || mTime < 0)
                        {
                            _isModelTimeOK = false;
                            return "Invalid model time";
                        }
                    }
                    _isModelTimeOK = true;
                }
                return string.Empty;
            }
        }

        private bool? dialogResult;
        public bool? DialogResult
        {
            get { return this.dialogResult; }
            private set { SetProperty(ref this.dialogResult, value); }
        }
    }

    public static class KeyGenerator
    {
        /// <summary>
        /// The alphabet has 36 characters: 26 letters and 10 digits.
        /// </summary>
        internal static readonly char[] chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ1234567890".ToCharArray();

        public static string GetUniqueKey(int size)
        {
            // Four random bytes are drawn for each output character.
            byte[] data = new byte[4 * size];
            using (var crypto = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                crypto.GetBytes(data);
            }
            var result = new System.Text.StringBuilder(size);
            for (int i = 0; i < size; i++)
            {
                var rnd = BitConverter.ToUInt32(data, i * 4);
                // Each 32-bit value is reduced modulo 36. For example, 100 gives index 28, the
                // character 3. A size of 0 gives an empty string.
                var idx = rnd % chars.Length;

                result.Append(chars[idx]);
            }

            return result.ToString();
        }

    }
}
