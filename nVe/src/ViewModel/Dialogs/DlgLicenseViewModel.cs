/*
 * Lets the user create a standard or a trial license through native code and records the outcome.
 * Both commands call NativeMethodAccessors.VWFCreateLicense with the main window's handle, passing
 * false for the standard license and true for the trial, and store the result as NveLicenseLevel.
 * A non-empty message from the call is shown as an error or a warning, depending on the err flag.
 * The level and the selected type are then sent to telemetry and DialogResult is set to true. Init
 * copies the main view's scale and clears DialogResult.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;

using nVe.DataServices;
using nVe.Telemetry;
using nVe.Utils;

using log4net;
using MvvmDialogs;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;

using VWF;
using VWF.VWF_Common;

namespace nVe.ViewModel.Dialogs
{
    public class DlgLicenseViewModel : NveVMBase, IModalDialogViewModel
    {
        private readonly ITelemetry Telemetry;

        public DlgLicenseViewModel()
        {
            // Telemetry is resolved from Ioc.Default at construction rather than passed in, and it
            // is used after every license attempt.
            Telemetry = Ioc.Default.GetService<ITelemetry>();
        }

        #region Overrides
        public void Init()
        {
            MainViewModel main = ViewModelLocator.Main;
            TransformScale = main.TransformScale;
            // Clearing DialogResult means a value from an earlier showing does not remain.
            DialogResult = null;
        }
        #endregion

        #region Member Variables
        private string _windowTitle = "Create License";
        public string WindowTitle
        {
            get => _windowTitle;
            set
            {
                if (_windowTitle == value)
                {
                    return;
                }

                _windowTitle = value;
                OnPropertyChanged("WindowTitle");
            }
        }

        LicenseLevel _nveLicenseLevel;
        public LicenseLevel NveLicenseLevel
        {
            get => _nveLicenseLevel;
            set
            {
                if (_nveLicenseLevel == value)
                {
                    return;
                }

                _nveLicenseLevel = value;
                OnPropertyChanged("NveLicenseLevel");
            }
        }

        RelayCommand _standardLicenseCommand;
        public RelayCommand StandardLicenseCommand
        {
            get
            {
                return _standardLicenseCommand ?? (_standardLicenseCommand = new RelayCommand(
                () =>
                {
                    // Create a license in the given project
                    bool err = false;
                    // err starts false and is set by the native call. errStr and typeSel come back
                    // as out values, and the returned number is cast straight to LicenseLevel.
                    NveLicenseLevel = (LicenseLevel)NativeMethodAccessors.VWFCreateLicense( new WindowWrapper( Application.Current.MainWindow ).Handle, ref err, out string errStr, out string typeSel, false);
                    // The message is shown only when it is non-empty; err picks the error or
                    // warning wording and icon.
                    if (!string.IsNullOrEmpty(errStr))
                    {
                        if (err)
                        {
                            errStr = "Error creating license: " + errStr;
                            ViewModelLocator.Main.ShowOkDialog("nVe Licensing", errStr, DIALOG_ICON.Error);
                        }
                        else
                        {
                            errStr = "Warning creating license: " + errStr;
                            ViewModelLocator.Main.ShowOkDialog("nVe Licensing", errStr, DIALOG_ICON.Warn);
                        }
                    }
                    // Telemetry and closing run even after an error was reported, using whatever
                    // level the call returned.
                    Telemetry.NveLicensed(MainViewModel.GetLicenseLevelString(NveLicenseLevel), typeSel);
                    DialogResult = true;
                    OnPropertyChanged("DialogResult");
                },
                () =>true ));
            }
        }

        RelayCommand _trialLicenseCommand;
        public RelayCommand TrialLicenseCommand
        {
            get
            {
                return _trialLicenseCommand ?? (_trialLicenseCommand = new RelayCommand(
                () =>
                {
                    // Create a license in the given project
                    bool err = false;
                    // Same flow as the standard command, except the final argument is true.
                    NveLicenseLevel = (LicenseLevel)NativeMethodAccessors.VWFCreateLicense( new WindowWrapper(Application.Current.MainWindow).Handle, ref err, out string errStr, out string typeSel, true );
                    if (!string.IsNullOrEmpty(errStr))
                    {
                        if (err)
                        {
                            errStr = "Error creating license: " + errStr;
                            ViewModelLocator.Main.ShowOkDialog("nVe Licensing", errStr, DIALOG_ICON.Error);
                        }
                        else
                        {
                            errStr = "Warning creating license: " + errStr;
                            ViewModelLocator.Main.ShowOkDialog("nVe Licensing", errStr, DIALOG_ICON.Warn);
                        }
                    }
                    Telemetry.NveLicensed(MainViewModel.GetLicenseLevelString(NveLicenseLevel), typeSel);
                    DialogResult = true;
                    OnPropertyChanged("DialogResult");
                },
                () => true )) ;
            }
        }
        #endregion

        #region Dialog Support

        bool? dialogResult = null;
        public bool? DialogResult
        {
            get => dialogResult;
            private set
            {
                SetProperty( ref dialogResult, value );
            }
        }
        #endregion
    }
}
