/*
 * Backs a modal dialog that turns a serial number into a license transfer key. A serial longer
 * than five characters sets IsValidSerialNumber. GenerateKeyCommand then builds a 20-character
 * random key in groups of four, prefixes it with the serial and clears that flag again. OKCommand
 * only sets DialogResult to true; the caller reads GeneratedKey.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using nVe.Utils;
using System.Security.Cryptography;

namespace nVe.ViewModel.Dialogs
{
    public class DlgTransferLicenseViewModel : NveVMBase, IModalDialogViewModel
    {
        public DlgTransferLicenseViewModel()
        {
        }
        
        public void Init()
        {
            MainViewModel main = ViewModelLocator.Main;
            TransformScale = main.TransformScale;
            // Init does not clear SerialNumber, GeneratedKey or KeyGenerated, so a reused instance
            // shows its previous values.
            DialogResult = null;
        }

        private RelayCommand _okCommand = null!;
        public RelayCommand OKCommand => _okCommand ?? (_okCommand =
        new RelayCommand(
            () =>
            {
                DialogResult = true;
                OnPropertyChanged("DialogResult");
            }));

        private string _windowTitle = "Transfer nVe License";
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

        private RelayCommand _generateKeyCommand = null!;
        public RelayCommand GenerateKeyCommand => _generateKeyCommand ?? (_generateKeyCommand =
        new RelayCommand(
            () =>
            {
                // Once set, KeyGenerated is not reset anywhere in this class.
                this.KeyGenerated = true;
                string newKey = KeyGenerator.GetUniqueKey(20);
                // Each insert shifts the later characters, so positions 4, 9, 14 and 19 already
                // count the earlier spaces. ABCDEFGHIJKLMNOPQRST becomes ABCD EFGH IJKL MNOP QRST,
                // which is 24 characters.
                newKey = newKey.Insert(4, " ");
                newKey = newKey.Insert(9, " ");
                newKey = newKey.Insert(14, " ");
                newKey = newKey.Insert(19, " ");

                // The serial is joined with one space; serial 123456 yields 123456 followed by the
                // grouped key.
                this.GeneratedKey = this.SerialNumber + " " + newKey;
                // The flag stays false until SerialNumber is assigned a different value, because
                // an equal value returns early.
                this.IsValidSerialNumber = false;
            }));

        private bool _keyGenerated = false;
        public bool KeyGenerated
        {
            get { return _keyGenerated; }
            set
            {
                if (_keyGenerated == value)
                    return;
                _keyGenerated = value;
                OnPropertyChanged("KeyGenerated");
            }
        }

        private bool _isValidSerialNumber = false;
        public bool IsValidSerialNumber
        {
            get { return _isValidSerialNumber; }
            set
            {
                if (_isValidSerialNumber == value)
                    return;
                _isValidSerialNumber = value;
                OnPropertyChanged("IsValidSerialNumber");
            }
        }

        private string _generatedKey = string.Empty;
        public string GeneratedKey
        {
            get { return _generatedKey; }
            set
            {
                if (_generatedKey == value)
                    return;
                _generatedKey = value;
                OnPropertyChanged("GeneratedKey");
            }
        }

        private string _serialNumber = string.Empty;
        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                // Null is ignored, and an unchanged serial does not re-run the length check.
                if(value == null || _serialNumber == value)
                    return;
                _serialNumber = value;
                // The length must exceed five: 12345 is invalid, 123456 is valid.
                IsValidSerialNumber = _serialNumber.Length > 5;
                OnPropertyChanged("SerialNumber");
            }
        }

        private bool? dialogResult;
        public bool? DialogResult
        {
            get { return this.dialogResult; }
            private set { SetProperty(ref this.dialogResult, value); }
        }
    }
}
