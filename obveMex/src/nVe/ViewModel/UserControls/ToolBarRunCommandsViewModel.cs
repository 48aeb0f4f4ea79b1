/*
 * Backs the run toolbar. Its four commands forward to the same-named commands on MainViewModel,
 * and each re-checks CanExecute before calling Execute. Their own CanExecute predicates ask the
 * main view model and return false while Main is null. Two dictionaries feed the step-size
 * choices, labelled in ms, and the run-speed choices. The pairs SelectedSingleStep/SingleStepSize
 * and SelectedRunSpeed/DesiredRunSpeed keep each other in step. A DesiredRunSpeed change also
 * pushes the value, cast to CESpeed, into MainViewModel.RunSpeedEnumValue. InitRunSpeed or
 * InitToolbar loads the default step size from application attributes and selects Real Time.
 */
using CommunityToolkit.Mvvm.Input;
using nVe.Utils;
using System.Collections.Generic;
using VWF.VWF_Common;

namespace nVe.ViewModel.UserControls
{
    public class ToolBarRunCommandsViewModel : NveVMBase
    {
        private RelayCommand _runCommand;
        private RelayCommand _pauseCommand;
        private RelayCommand _singleStepCommand;
        private RelayCommand _connectCommand;

        /// <summary>
        /// Starts at 100. In this class it is only read and written through the RunSpeed property.
        /// </summary>
        private uint _runSpeed = 100;

        /// <summary>
        /// -1 matches no entry in SingleStepSizeSettings, so SelectedSingleStep stays at its
        /// default until a listed size is set.
        /// </summary>
        private int _singleStepSize = -1; // value from SingleStepSizeSettings
        /// <summary>
        /// -1 matches no run speed entry, so no speed is selected until an Init method runs.
        /// </summary>
        private int _desiredRunSpeed = -1;
        /// <summary>
        /// Backing field for LastRunSpeedEnumValue. Nothing in this class assigns it apart from its
        /// own setter.
        /// </summary>
        private CESpeed _lastRunSpeedEnumValue;

        /// <summary>
        /// A default KeyValuePair has a null Key, so the first real selection always passes the key
        /// comparison in the setters.
        /// </summary>
        private KeyValuePair<string, int> _selectedSingleStep;
        private KeyValuePair<string, int> _selectedRunSpeed;

        /// <summary>
        /// Readonly references filled once in the constructor. Bindings see the same dictionary
        /// objects for the object's whole lifetime.
        /// </summary>
        private readonly Dictionary<string, int> _singleStepSizeSettings = new Dictionary<string, int>();
        private readonly Dictionary<string, int> _runSpeedSettings = new Dictionary<string, int>();

        private double _serverTime = 0.0;

        public ToolBarRunCommandsViewModel()
        {
            // Keys are the labels shown to the user, and values are the step sizes passed to
            // SingleStepCommand.
            SingleStepSizeSettings.Add("1 ms", 1);
            SingleStepSizeSettings.Add("5 ms", 5);
            SingleStepSizeSettings.Add("10 ms", 10);
            SingleStepSizeSettings.Add("20 ms", 20);
            SingleStepSizeSettings.Add("40 ms", 40);
            SingleStepSizeSettings.Add("80 ms", 80);
            SingleStepSizeSettings.Add("160 ms", 160);

            // default until application attributes are read
            SingleStepSize = -1;

            // These values are cast directly to CESpeed in DesiredRunSpeed, so each number is read
            // as that enum's value.
            RunSpeedSettings.Add("Quarter", 1);
            RunSpeedSettings.Add("Real Time", 2);
            RunSpeedSettings.Add("2x Speed", 3);
            RunSpeedSettings.Add("3x Speed", 4);
            RunSpeedSettings.Add("4x Speed", 5);
            RunSpeedSettings.Add("6x Speed", 6);
            RunSpeedSettings.Add("8x Speed", 7);
            RunSpeedSettings.Add("Full Speed", 8);

            // default until the run speed is initialized
            DesiredRunSpeed = -1;
        }

        /// <summary>
        /// Same body as InitToolbar. It must run once Main exists, because the DesiredRunSpeed
        /// setter reads Main without a null check.
        /// </summary>
        public void InitRunSpeed()
        {
            GetSingleStepSize();   // set single step size from application attributes
            // 2 is "Real Time". The setter selects that pair and sets mainVM.RunSpeedEnumValue to
            // (CESpeed)2.
            DesiredRunSpeed = 2;   // start off in Real Time mode
        }

        public void InitToolbar()
        {
            GetSingleStepSize();   // set single step size from application attributes
            // Setting 2 again when it is already 2 returns early, so MainViewModel is not told
            // again.
            DesiredRunSpeed = 2;   // start off in Real Time mode
        }

        public RelayCommand RunCommand
        {
            get
            {
                return _runCommand ??
                       (_runCommand = new RelayCommand(() =>
                       {
                           var mainVM = ViewModelLocator.Main;
                           // Checked again at execution time, so a run requested after the main
                           // command became unavailable does nothing.
                           if (mainVM.RunCommand.CanExecute(null))
                           {
                               mainVM.RunCommand.Execute(null);
                           }
                       },
                       () => ViewModelLocator.Main?.RunCommand.CanExecute(null) ?? false));
            }
        }

        public RelayCommand PauseCommand
        {
            get
            {
                return _pauseCommand ??
                       (_pauseCommand = new RelayCommand(() =>
                       {
                           var mainVM = ViewModelLocator.Main;
                           if (mainVM.PauseCommand.CanExecute(null))
                           {
                               mainVM.PauseCommand.Execute(null);
                           }
                       },
                       () => ViewModelLocator.Main?.PauseCommand.CanExecute(null) ?? false));
            }
        }
        public RelayCommand SingleStepCommand
        {
            get
            {
                return _singleStepCommand ??
                       (_singleStepCommand = new RelayCommand(() =>
                       {
                           var mainVM = ViewModelLocator.Main;

                           // The current SingleStepSize is the parameter for both the check and
                           // the call. It is -1 if no Init method has run.
                           if (mainVM.SingleStepCommand.CanExecute(SingleStepSize))
                           {
                               mainVM.SingleStepCommand.Execute(SingleStepSize);
                           }
                       },
                       () => ViewModelLocator.Main?.SingleStepCommand.CanExecute(SingleStepSize) ?? false));
            }
        }
        public RelayCommand ConnectCommand
        {
            get
            {
                return _connectCommand ??
                       (_connectCommand = new RelayCommand(() =>
                       {
                           var mainVM = ViewModelLocator.Main;

                           if (mainVM.ConnectCommand.CanExecute(null))
                           {
                               mainVM.ConnectCommand.Execute(null);
                           }
                       },
                       () => ViewModelLocator.Main?.ConnectCommand.CanExecute(null) ?? false));
            }
        }
        public int SingleStepSize
        {
            get => _singleStepSize;
            set
            {
                if (_singleStepSize == value)
                    return;

                // The field is stored before the loop. When the nested SelectedSingleStep setter
                // assigns SingleStepSize back, it hits the equality check and stops the recursion.
                // Example: setting 10 finds "10 ms", SelectedSingleStep stores it, its write-back
                // of 10 returns, and then both properties notify. A value with no entry, such as
                // 7, leaves SelectedSingleStep at its previous pair.
                _singleStepSize = value;

                //  loop thru the values and assign selectedSingleStep
                foreach (var s in SingleStepSizeSettings)
                {
                    if (s.Value == _singleStepSize)
                    {
                        SelectedSingleStep = s;
                        break;
                    }
                }

                OnPropertyChanged(nameof(SingleStepSize));
            }
        }

        public int DesiredRunSpeed
        {
            get => _desiredRunSpeed;
            set
            {
                if (_desiredRunSpeed == value)
                    return;

                // Same pattern as SingleStepSize: the field is set first, so the write-back from
                // SelectedRunSpeed returns immediately.
                _desiredRunSpeed = value;
                foreach (var s in RunSpeedSettings)
                {
                    if (s.Value == _desiredRunSpeed)
                    {
                        SelectedRunSpeed = s;
                        break;
                    }
                }

                // Inform MainVM of the Desired RunSpeedEnumsValue
                var mainVM = ViewModelLocator.Main;
                // Casts the requested value even when no RunSpeedSettings entry matched. Main is
                // used without a null check.
                mainVM.RunSpeedEnumValue = (CESpeed)value;

                OnPropertyChanged(nameof(DesiredRunSpeed));
            }
        }


        public CESpeed LastRunSpeedEnumValue
        {
            get => _lastRunSpeedEnumValue;
            set
            {
                if (_lastRunSpeedEnumValue == value)
                    return;

                _lastRunSpeedEnumValue = value;

                OnPropertyChanged(nameof(LastRunSpeedEnumValue));
            }
        }
        public KeyValuePair<string, int> SelectedSingleStep
        {
            get => _selectedSingleStep;
            set
            {
                // Compares only keys. Selecting the entry already held, for example "10 ms" again,
                // changes nothing.
                if (_selectedSingleStep.Key == value.Key)
                    return;

                _selectedSingleStep = value;
                // Example: choosing "40 ms" sets the step to 40. The SingleStepSize loop finds the
                // same pair, and the nested SelectedSingleStep call returns on the equal key.
                SingleStepSize = value.Value;
                OnPropertyChanged(nameof(SelectedSingleStep));
            }
        }
        public KeyValuePair<string, int> SelectedRunSpeed
        {
            get => _selectedRunSpeed;
            set
            {
                if (_selectedRunSpeed.Key == value.Key)
                    return;

                _selectedRunSpeed = value;
                // Going through DesiredRunSpeed is what passes a user's combo choice on to
                // MainViewModel.
                DesiredRunSpeed = value.Value;
                OnPropertyChanged(nameof(SelectedRunSpeed));
            }
        }
        public Dictionary<string, int> SingleStepSizeSettings => _singleStepSizeSettings;
        public Dictionary<string, int> RunSpeedSettings => _runSpeedSettings;

        /// <summary>
        /// Shared by both Init methods. The attribute value only selects a combo entry if it equals
        /// one of the listed step sizes.
        /// </summary>
        private void GetSingleStepSize() => SingleStepSize = NveAppAttributes.DefaultSingleStepSize;

        public double ServerTime
        {
            get => _serverTime;
            set
            {
                // Exact double comparison: any difference in the value raises a notification.
                if (_serverTime == value)
                    return;

                _serverTime = value;
                OnPropertyChanged(nameof(ServerTime));
            }
        }
        public uint RunSpeed
        {
            get => _runSpeed;
            set
            {
                if (_runSpeed == value)
                    return;

                _runSpeed = value;
                OnPropertyChanged(nameof(RunSpeed));
            }
        }
    }
}
