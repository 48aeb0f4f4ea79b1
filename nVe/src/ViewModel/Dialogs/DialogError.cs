namespace nVe.ViewModel.Dialogs
{
    /// <summary>
    /// Values of a dialog's IsErrorConition: nothing wrong, a warning, an error.
    /// </summary>
    public enum DialogError { NoError = 0, Warning = 1, Error = 2 }
}
