using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using VWF.AT.Commands;

namespace AT
{
    /// <summary>
    /// A row of a script's step list: the command, its state, breakpoint and indent.
    /// </summary>
    public class ATStep : INotifyPropertyChanged, ICloneable
    {
        BaseCommand _cmd;
        CommandState _state;
        bool _enabled, _bpEnabled;
        int _commandIndents;
        string _index = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        void Set<T>(ref T field, T value, string name)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) { return; }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public BaseCommand Cmd
        {
            get { return _cmd; }
            set { Set(ref _cmd, value, nameof(Cmd)); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Description))); }
        }

        public CommandState State { get { return _state; } set { Set(ref _state, value, nameof(State)); } }

        /// <summary>
        /// Also enables or disables the command.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set { Set(ref _enabled, value, nameof(Enabled)); if (_cmd != null) { _cmd.Enabled = value; } }
        }

        public bool BpEnabled { get { return _bpEnabled; } set { Set(ref _bpEnabled, value, nameof(BpEnabled)); } }

        public int CommandIndents { get { return _commandIndents; } set { Set(ref _commandIndents, value, nameof(CommandIndents)); } }

        /// <summary>
        /// Row number as shown ("1", "2"...; empty for the closing dummy row).
        /// </summary>
        public string Index { get { return _index; } set { Set(ref _index, value, nameof(Index)); } }

        /// <summary>
        /// The command as the step list shows it, indented by its block depth.
        /// </summary>
        public string Description => _cmd == null || _cmd.IsDummy ? string.Empty : new string(' ', 4 * _commandIndents) + _cmd.Description;

        /// <summary>
        /// A copy with its own copy of the command.
        /// </summary>
        public object Clone()
        {
            var copy = (ATStep)MemberwiseClone();
            copy.PropertyChanged = null;
            copy._cmd = (BaseCommand)_cmd?.Clone();
            return copy;
        }
    }

    public static class ATUtil
    {
        public static MruList MRU { get; } = new MruList();
    }

    /// <summary>
    /// Recently opened scripts, newest first, kept beside the AT user settings.
    /// </summary>
    public class MruList
    {
        public const int MaxFiles = 10;

        static string FileName => Path.Combine(Path.GetDirectoryName(VWF.AT.Config.Config.ConfigFile), "ATRecentFiles.txt");

        public List<string> Files => File.Exists(FileName) ? File.ReadAllLines(FileName).ToList() : new List<string>();

        public void InsertFile(string fullName)
        {
            var files = Files.Where(f => !f.Equals(fullName, StringComparison.OrdinalIgnoreCase)).ToList();
            files.Insert(0, fullName);
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            File.WriteAllLines(FileName, files.Take(MaxFiles));
        }
    }
}
