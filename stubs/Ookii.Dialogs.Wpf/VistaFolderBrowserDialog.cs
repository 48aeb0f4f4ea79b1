// Stands in for Ookii.Dialogs.Wpf.VistaFolderBrowserDialog (Ookii.Dialogs.Wpf package, not served
// here): shows the classic folder browser of System.Windows.Forms, the one Ookii itself falls back
// to where the Vista dialog is not available.
using System.Windows.Forms;

namespace Ookii.Dialogs.Wpf
{
    public class VistaFolderBrowserDialog
    {
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Applies to the Vista style dialog only; the classic dialog shows the description in
        /// its label.
        /// </summary>
        public bool UseDescriptionForTitle { get; set; }

        public string SelectedPath { get; set; } = string.Empty;

        /// <summary>
        /// true when a folder was chosen; SelectedPath then holds it.
        /// </summary>
        public bool? ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { Description = Description, SelectedPath = SelectedPath })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
