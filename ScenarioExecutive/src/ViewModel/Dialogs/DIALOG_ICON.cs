namespace zenvoLin.ViewModel.Dialogs
{
    /// <summary>
    /// The message dialogs show the application icon for Default and for any unlisted value.
    /// </summary>
    public enum DIALOG_ICON { Default, Info, Warn, Error };
}
