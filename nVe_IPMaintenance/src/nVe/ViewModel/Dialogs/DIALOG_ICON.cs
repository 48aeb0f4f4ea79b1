/*
 * Icon choices for message dialogs; DlgYesNoViewModel maps each to an image.
 */
using nVe.ViewModel.Dialogs;

namespace nVe.ViewModel.Dialogs
{
    public enum DIALOG_ICON { Default, Info, Warn, Error };
}
