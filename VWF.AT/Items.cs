using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace VWF.AT
{
    /// <summary>
    /// An entry of the script folder tree.
    /// </summary>
    public abstract class Item : INotifyPropertyChanged
    {
        bool _isLocked, _isAlwaysRun, _isSubroutine;

        public string Name { get; set; }
        public string FullName { get; set; }
        public Item Parent { get; set; }

        public bool IsLocked { get { return _isLocked; } set { _isLocked = value; Changed(nameof(IsLocked)); } }
        public bool IsAlwaysRun { get { return _isAlwaysRun; } set { _isAlwaysRun = value; Changed(nameof(IsAlwaysRun)); } }
        public bool IsSubroutine { get { return _isSubroutine; } set { _isSubroutine = value; Changed(nameof(IsSubroutine)); } }

        public event PropertyChangedEventHandler PropertyChanged;

        void Changed(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// A script file; BaseName is its name without extension, the script's name.
    /// </summary>
    public class FileItem : Item
    {
        public string BaseName => Path.GetFileNameWithoutExtension(Name);
    }

    /// <summary>
    /// The script files of the project folder.
    /// </summary>
    public class FileList : Collection<FileItem>
    {
    }

    public class FolderItem : Item
    {
        public Collection<Item> Items { get; } = new Collection<Item>();
    }
}

namespace VWF.AT.PluginService
{
    /// <summary>
    /// Builds the script folder tree: subfolders first, then the *.xml scripts, each in name
    /// order, with the lock, always-run and subroutine marks of each script.
    /// </summary>
    public class ItemProvider
    {
        public Collection<Item> GetItems(string folder, FolderItem parent)
        {
            var items = new Collection<Item>();
            if (!Directory.Exists(folder)) { return items; }
            var cfg = Config.Config.Instance;
            foreach (var dir in Directory.GetDirectories(folder).OrderBy(d => d))
            {
                var fi = new FolderItem { Name = Path.GetFileName(dir), FullName = dir, Parent = parent };
                foreach (var child in GetItems(dir, fi)) { fi.Items.Add(child); }
                items.Add(fi);
            }
            foreach (var file in Directory.GetFiles(folder, "*.xml").OrderBy(f => f))
            {
                var error = false;
                var item = new FileItem { Name = Path.GetFileName(file), FullName = file, Parent = parent };
                item.IsSubroutine = ScriptParser.QuickParseFile(file, ref error).Item1;
                item.IsLocked = cfg.IsLockedScript(item.BaseName);
                item.IsAlwaysRun = item.BaseName.Equals(cfg.GetAlwaysRunScript(), System.StringComparison.OrdinalIgnoreCase);
                items.Add(item);
            }
            return items;
        }
    }
}
