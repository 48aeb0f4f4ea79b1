namespace nVe.ViewModel
{
    /// <summary>
    /// Title and message of the "please wait" status window the main view model opens around long jobs.
    /// </summary>
    public class CustomStatusViewModel : NveVMBase
    {
        private string _statusMessage;
        public string StatusMessage
        {
            get => _statusMessage;
            set
            {
                if (_statusMessage == value) return;
                _statusMessage = value;
                OnPropertyChanged(nameof(StatusMessage));
            }
        }

        private string _windowTitle;
        public string WindowTitle
        {
            get => _windowTitle;
            set
            {
                if (_windowTitle == value) return;
                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }
    }
}
