// Stands in for MvvmDialogs.IModalDialogViewModel (MvvmDialogs package, not served here).
using System.ComponentModel;

namespace MvvmDialogs
{
    /// <summary>
    /// A view model shown as a modal dialog. Setting DialogResult (with a PropertyChanged for it)
    /// closes the dialog with that result.
    /// </summary>
    public interface IModalDialogViewModel : INotifyPropertyChanged
    {
        bool? DialogResult { get; }
    }
}
