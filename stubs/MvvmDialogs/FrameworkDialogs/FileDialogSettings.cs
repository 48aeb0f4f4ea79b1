// Stands in for MvvmDialogs.FrameworkDialogs.FileDialogSettings (MvvmDialogs package, not served here).
namespace MvvmDialogs.FrameworkDialogs
{
    /// <summary>
    /// What an open or save file dialog starts with; after OK, FileName and SafeFileName hold the
    /// chosen file.
    /// </summary>
    public abstract class FileDialogSettings
    {
        public bool AddExtension { get; set; } = true;
        public bool CheckFileExists { get; set; }
        public bool CheckPathExists { get; set; } = true;
        public string DefaultExt { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;
        public string Filter { get; set; } = string.Empty;
        public string InitialDirectory { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string SafeFileName { get; internal set; } = string.Empty;
    }
}
