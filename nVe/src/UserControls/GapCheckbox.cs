using System;
using System.Windows.Controls;

namespace nVe.UserControls
{
    /// <summary>
    /// Check box for one GAP file of the runtime-archive dialog. It shows the file relative to the
    /// project folder; TextActual is the file as given.
    /// </summary>
    public class GapCheckbox : CheckBox
    {
        public GapCheckbox(string file, string projectPath)
        {
            TextActual = file;
            var shown = file;
            if (!string.IsNullOrEmpty(projectPath) && file.StartsWith(projectPath, StringComparison.OrdinalIgnoreCase))
                shown = file.Substring(projectPath.Length).TrimStart('\\', '/');
            Content = shown;
        }

        public string TextActual { get; }

        public bool IsBoxChecked
        {
            get { return IsChecked == true; }
            set { IsChecked = value; }
        }
    }
}
