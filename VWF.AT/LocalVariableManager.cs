using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace VWF.AT
{
    /// <summary>
    /// A local variable of the scripts: a name and its text value.
    /// </summary>
    public class LocalVariableData : INotifyPropertyChanged
    {
        string _value = string.Empty;

        public string VarName { get; set; }

        public string Value
        {
            get { return _value; }
            set { _value = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value))); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Local variables kept in name order (ignoring case).
    /// </summary>
    public class LocalVarSortedCollection : ObservableCollection<LocalVariableData>
    {
        public void AddSorted(LocalVariableData item)
        {
            var i = 0;
            while (i < Count && string.Compare(this[i].VarName, item.VarName, StringComparison.OrdinalIgnoreCase) < 0) { i++; }
            Insert(i, item);
        }
    }

    /// <summary>
    /// The scripts' local variables and the AT task names. A script names a local variable as
    /// NAME or &lt;NAME&gt;. Changes of the list are made on the UI thread when a run has one.
    /// </summary>
    public class LocalVariableManager
    {
        public static LocalVariableManager Instance { get; } = new LocalVariableManager();

        public LocalVarSortedCollection LocalVariables { get; } = new LocalVarSortedCollection();

        /// <summary>
        /// Task names used by CHECKEVENT and REMOVETASK steps, with how many steps name each.
        /// </summary>
        public Dictionary<string, int> TaskNames { get; } = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Number of control nodes running, as the view model last read it.
        /// </summary>
        public string TotalNumNCEs { get; set; } = "0";

        public event EventHandler CollectionUpdatedEvent;

        public static string StripBrackets(string name)
        {
            name = (name ?? string.Empty).Trim();
            return name.StartsWith("<") && name.EndsWith(">") ? name.Substring(1, name.Length - 2) : name;
        }

        LocalVariableData Find(string name) =>
            LocalVariables.FirstOrDefault(v => v.VarName.Equals(StripBrackets(name), StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Makes a change and tells the listeners, on the UI thread when a run has one.
        /// </summary>
        void Change(Action change)
        {
            Action both = () => { change(); CollectionUpdatedEvent?.Invoke(this, EventArgs.Empty); };
            var ctx = ViewModelEvents.Context;
            if (ctx == null || ctx == System.Threading.SynchronizationContext.Current) { both(); }
            else { ctx.Send(_ => both(), null); }
        }

        public bool IsVariableKnown(string name) => Find(name) != null;

        /// <summary>
        /// Makes a variable known (with an empty value) if it is not yet.
        /// </summary>
        public void AddStringVariable(string name)
        {
            if (IsVariableKnown(name)) { return; }
            Change(() => LocalVariables.AddSorted(new LocalVariableData { VarName = StripBrackets(name) }));
        }

        public void SetVariable(string name, string value)
        {
            var v = Find(name);
            if (v == null)
            {
                Change(() => LocalVariables.AddSorted(new LocalVariableData { VarName = StripBrackets(name), Value = value }));
            }
            else
            {
                Change(() => v.Value = value);
            }
        }

        public bool GetVariable(string name, out string value)
        {
            value = Find(name)?.Value;
            return value != null;
        }

        public void SetTimeVariable(string name, double time) => SetVariable(name, AT_Utils.FormatValue(time));

        public void ClearLocalVariables() => Change(() => LocalVariables.Clear());

        public void AddTaskName(string name)
        {
            if (string.IsNullOrEmpty(name)) { return; }
            TaskNames[name] = TaskNames.TryGetValue(name, out var n) ? n + 1 : 1;
        }
    }
}
