// Stands in for Ookii.Dialogs.WinForms.VistaFolderBrowserDialog (Ookii.Dialogs.WinForms package,
// not served here): shows the classic folder browser of System.Windows.Forms, the one Ookii itself
// falls back to where the Vista dialog is not available.
using System.Windows.Forms;

namespace Ookii.Dialogs.WinForms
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

        public bool ShowNewFolderButton { get; set; } = true;

        /// <summary>
        /// OK when a folder was chosen; SelectedPath then holds it.
        /// </summary>
        public DialogResult ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { Description = Description, SelectedPath = SelectedPath, ShowNewFolderButton = ShowNewFolderButton })
            {
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    SelectedPath = dialog.SelectedPath;
                }
                return result;
            }
        }
    }
}
