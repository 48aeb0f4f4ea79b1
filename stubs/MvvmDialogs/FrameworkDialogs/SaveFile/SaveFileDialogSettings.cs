// Stands in for MvvmDialogs.FrameworkDialogs.SaveFile.SaveFileDialogSettings (MvvmDialogs package, not served here).
namespace MvvmDialogs.FrameworkDialogs.SaveFile
{
    public class SaveFileDialogSettings : FileDialogSettings
    {
        public bool OverwritePrompt { get; set; } = true;
    }
}
