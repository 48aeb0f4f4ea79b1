// Stands in for Ookii.Dialogs.Wpf.VistaOpenFileDialog (Ookii.Dialogs.Wpf package, not served here):
// shows Microsoft.Win32's open file dialog.
using Microsoft.Win32;

namespace Ookii.Dialogs.Wpf
{
    public class VistaOpenFileDialog
    {
        public string Title { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;
        public string Filter { get; set; } = string.Empty;
        public bool CheckFileExists { get; set; } = true;

        /// <summary>
        /// true when a file was chosen; FileName then holds it.
        /// </summary>
        public bool? ShowDialog()
        {
            OpenFileDialog dialog = new OpenFileDialog { Title = Title, FileName = FileName, Filter = Filter, CheckFileExists = CheckFileExists };
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                FileName = dialog.FileName;
            }
            return result;
        }
    }
}
