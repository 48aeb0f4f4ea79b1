using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace nVe.Utils
{
    /// <summary>
    /// Most-recently-used file list. Every instance of a kind shares one list kept in a text file in
    /// the nVe data folder (newest first). Placed in a menu, it shows the files as menu items after
    /// itself and raises MenuClick with the chosen path.
    /// </summary>
    public class RecentFileList : Separator
    {
        readonly List<MenuItem> _menuItems = new List<MenuItem>();

        public RecentFileList()
        {
            Loaded += (s, e) => HookParent();
        }

        public event EventHandler<MenuClickEventArgs> MenuClick;

        public int MaxNumberOfFiles { get; set; } = 10;

        protected virtual string StoreName => "RecentFiles.txt";

        string StorePath => Path.Combine(VWF.NveDataConst.NveAppDataLocation, StoreName);

        public List<string> RecentFiles
        {
            get
            {
                if (!File.Exists(StorePath))
                    return new List<string>();
                return File.ReadAllLines(StorePath).Where(l => l.Length > 0).ToList();
            }
        }

        public void InsertFile(string filepath)
        {
            var files = RecentFiles;
            files.RemoveAll(f => string.Equals(f, filepath, StringComparison.OrdinalIgnoreCase));
            files.Insert(0, filepath);
            Save(files.Take(MaxNumberOfFiles));
        }

        public void RemoveFile(string filepath)
        {
            var files = RecentFiles;
            files.RemoveAll(f => string.Equals(f, filepath, StringComparison.OrdinalIgnoreCase));
            Save(files);
        }

        void Save(IEnumerable<string> files)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
            File.WriteAllLines(StorePath, files);
        }

        void HookParent()
        {
            if (Parent is MenuItem parentMenu)
                parentMenu.SubmenuOpened += (s, e) => ShowFiles();
            ShowFiles();
        }

        void ShowFiles()
        {
            if (!(Parent is ItemsControl parent))
                return;
            foreach (var mi in _menuItems)
                parent.Items.Remove(mi);
            _menuItems.Clear();

            int index = parent.Items.IndexOf(this);
            int n = 0;
            foreach (var file in RecentFiles)
            {
                var mi = new MenuItem { Header = $"_{++n} {file}", Tag = file };
                mi.Click += (s, e) => MenuClick?.Invoke(this, new MenuClickEventArgs((string)((MenuItem)s).Tag));
                _menuItems.Add(mi);
                parent.Items.Insert(++index, mi);
            }
            Visibility = _menuItems.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
        }
    }

    /// <summary>
    /// The AutoTest scripts' own most-recently-used list.
    /// </summary>
    public class RecentATFileList : RecentFileList
    {
        protected override string StoreName => "RecentATFiles.txt";
    }
}
