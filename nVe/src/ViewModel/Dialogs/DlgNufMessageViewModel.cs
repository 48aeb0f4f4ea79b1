/*
 * Backs a simple message window with a title, a message text and an icon chosen from AlertType. A
 * positive timeout passed to the constructor starts a DispatcherTimer that closes the window once
 * after that many seconds; zero or less leaves it open until CloseWindowCommand runs. Closing only
 * raises RequestClose, so whatever subscribes to that event does the actual closing.
 */
using CommunityToolkit.Mvvm.Input;
using System;
using System.Windows.Threading;

namespace nVe.ViewModel.Dialogs
{
    public class DlgNufMessageViewModel : NveVMBase
    {
        private DispatcherTimer timeoutTimer;
        private readonly double _timeout;
        private RelayCommand _closeWindowCommand;
        private string _alertImgStr = "../../Media/nVe_48.png";
        private string _windowTitle = "nVe Message";
        private string _message = string.Empty;
        private DIALOG_ICON _alertType;

        public DlgNufMessageViewModel(double sec)
        {
            _timeout = sec;
            // The timer starts here, so the countdown runs from construction rather than from when
            // the window is shown.
            if (_timeout > 0 && timeoutTimer == null)
            {
                SetTimeOut(sec);
            }

            var mainViewModel = ViewModelLocator.Main;
            TransformScale = mainViewModel.TransformScale;
        }

        public RelayCommand CloseWindowCommand => _closeWindowCommand ??= new RelayCommand(() => Close());

        public string AlertImgStr
        {
            get => _alertImgStr;
            set
            {
                if (_alertImgStr == value)
                {
                    return;
                }

                _alertImgStr = value;
                OnPropertyChanged(nameof(AlertImgStr));
            }
        }

        public DIALOG_ICON AlertType
        {
            get => _alertType;
            set
            {
                if (_alertType == value)
                {
                    return;
                }

                _alertType = value;
                // Any value other than Info, Warn and Error falls back to the application icon,
                // and the image path is updated before AlertType is announced.
                switch (_alertType)
                {
                    case DIALOG_ICON.Info:
                        AlertImgStr = "../../Media/info.png";
                        break;
                    case DIALOG_ICON.Warn:
                        AlertImgStr = "../../Media/warning.png";
                        break;
                    case DIALOG_ICON.Error:
                        AlertImgStr = "../../Media/error.png";
                        break;
                    default:
                        AlertImgStr = "../../Media/nVe_48.png";
                        break;
                }

                OnPropertyChanged(nameof(AlertType));
            }
        }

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
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                if (_message == value)
                {
                    return;
                }

                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public event Action RequestClose;
        /// <summary>
        /// Can be overridden; with no subscriber to RequestClose it does nothing.
        /// </summary>
        public virtual void Close() => RequestClose?.Invoke();

        private void SetTimeOut(double sec)
        {
            // Splits the seconds into whole seconds and milliseconds for the TimeSpan, e.g. 2.75
            // gives 2 s and 750 ms; Convert.ToInt32 rounds the millisecond part to the nearest
            // integer.
            var secs = Math.Truncate(sec);
            var msecd = 1000.0 * (sec - secs);

            var isecs = Convert.ToInt32(secs);
            var imsecs = Convert.ToInt32(msecd);

            timeoutTimer = new DispatcherTimer();
            timeoutTimer.Tick += TimeoutTimer_Tick;

            timeoutTimer.Interval = new TimeSpan(0, 0, 0, isecs, imsecs);
            timeoutTimer.Start();
        }

        /// <summary>
        /// Fires once: the window is asked to close, then the timer is stopped and released so it
        /// cannot tick again.
        /// </summary>
        private void TimeoutTimer_Tick(object sender, EventArgs e)
        {
            Close();
            timeoutTimer.Stop();
            timeoutTimer = null;
        }
    }
}
