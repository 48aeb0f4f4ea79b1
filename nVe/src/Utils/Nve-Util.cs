using System;
using System.Windows;
using Microsoft.Win32;

namespace nVe.Utils
{
    /// <summary>
    /// The field is created when this type is first initialized, and the same list is shared across
    /// the whole application.
    /// </summary>
    static class Util
    {
        // Register the one and only MRU instance that will be used throughout the application.
        public static readonly RecentFileList MRU = new RecentFileList();

    }

    /// <summary>
    /// Carries the path of a clicked menu entry. The path is set only by the constructor and is not
    /// checked for null.
    /// </summary>
    public class MenuClickEventArgs : EventArgs
    {
        public string Filepath { get; private set; }

        public MenuClickEventArgs(string filepath)
        {
            this.Filepath = filepath;
        }

    }
}
