/*
 * Holds the text the user types as an update rate in a modal dialog and reports validation
 * messages through IDataErrorInfo. The indexer accepts only non-empty text that parses as an int,
 * with the value in milliseconds according to its message. OK has no can-execute check, so it sets
 * DialogResult to true even while UpdateRate fails validation. Callers reading UpdateRate after OK
 * still have to parse it themselves.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;

namespace nVe.ViewModel.Dialogs
{
    public class DlgSetUpdateRateViewModel : NveVMBase, IModalDialogViewModel, IDataErrorInfo
    {
        RelayCommand _okCommand;

        string _windowTitle = "Rate";

        /// <summary>
        /// Kept as a string so that invalid input can be held and reported by the indexer instead
        /// of being rejected by binding.
        /// </summary>
        string _updateRate = string.Empty;

        bool? dialogResult;

        public DlgSetUpdateRateViewModel()
        { }

        /// <summary>
        /// Clears any previous result before showing, then copies the main view model's scale.
        /// </summary>
        public void Init()
        {
            DialogResult = null;

            MainViewModel vm = ViewModelLocator.Main;
            TransformScale = vm.TransformScale;
        }

        #region ICommands

        public RelayCommand OKCommand => _okCommand ?? (_okCommand = new RelayCommand(
            () =>
            {
                DialogResult = true;
                // Raised explicitly so the view is notified even when DialogResult was already
                // true and SetProperty stayed silent.
                OnPropertyChanged(nameof(DialogResult));
            }));

        #endregion ICommands

        #region Properties

        public string WindowTitle
        {
            get
            {
                return _windowTitle;
            }
            set
            {
                if (_windowTitle == value)
                    return;

                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        public string UpdateRate
        {
            get
            {
                return _updateRate;
            }
            set
            {
                if (_updateRate == value)
                    return;

                _updateRate = value;
                OnPropertyChanged(nameof(UpdateRate));
            }
        }
        #endregion Properties

        #region Error Handling

        /// <summary>
        /// Only the "UpdateRate" name is checked, and every other name gets an empty message. For
        /// example, "" gives the empty-rate message, "12.5" gives the integer message, and "250" or
        /// "-5" give no message, since int.TryParse accepts signs and surrounding whitespace.
        /// </summary>
        public string this[string propname]
        {
            get
            {
                string error = string.Empty;

                switch (propname)
                {
                    case "UpdateRate":
                        if (UpdateRate.Length == 0)
                        {
                            error = "update rate can not be empty";
                        }
                        else
                        {
                            int updRate;
                            if (!int.TryParse(UpdateRate, out updRate))
                            {
                                error = "update rate must be a valid integer (ms)";
                            }
                        }
                        break;
                }

                return error;
            }
        }

        /// <summary>
        /// Null means no object-level error. Only the per-property indexer reports problems.
        /// </summary>
        public string Error => null;

        #endregion Error Handling

        #region IModalDialogViewModel Members

        /// <summary>DialogResult property.</summary>
        public bool? DialogResult
        {
            get { return dialogResult; }
            private set { SetProperty(ref dialogResult, value, nameof(DialogResult)); }
        }
        #endregion
    }
}
