// Stands in for MvvmDialogs.FrameworkDialogs.OpenFile.OpenFileDialogSettings (MvvmDialogs package, not served here).
namespace MvvmDialogs.FrameworkDialogs.OpenFile
{
    public class OpenFileDialogSettings : FileDialogSettings
    {
    }
}
