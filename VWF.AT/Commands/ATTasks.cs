using System;
using System.Collections.Generic;
using System.Linq;

namespace VWF.AT.Commands
{
    /// <summary>
    /// Background tasks of a run (CHECKEVENT monitors, TABLE outputs) by unique name. The runner
    /// ticks them after each step and while a step waits for model time; a tick that returns false
    /// ends its task. REMOVETASK removes them; the end of a run removes them all.
    /// </summary>
    public static class ATTasks
    {
        class Task
        {
            public BaseCommand Owner;
            public Func<ScriptRunner, bool> Tick;
        }

        static readonly Dictionary<string, Task> _tasks = new Dictionary<string, Task>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Starts a task; one of the same name is replaced.
        /// </summary>
        public static void Add(string name, BaseCommand owner, Func<ScriptRunner, bool> tick)
        {
            lock (_tasks) { _tasks[name] = new Task { Owner = owner, Tick = tick }; }
        }

        public static bool Remove(string name)
        {
            lock (_tasks) { return _tasks.Remove(name); }
        }

        public static void RemoveAll()
        {
            lock (_tasks) { _tasks.Clear(); }
        }

        public static bool IsRunning(string name)
        {
            lock (_tasks) { return _tasks.ContainsKey(name); }
        }

        /// <summary>
        /// Runs each task once. A task whose variable cannot be read or set fails as its step's
        /// error action says and ends.
        /// </summary>
        public static void Tick(ScriptRunner runner)
        {
            KeyValuePair<string, Task>[] all;
            lock (_tasks) { all = _tasks.ToArray(); }
            foreach (var t in all)
            {
                bool more;
                try
                {
                    more = t.Value.Tick(runner);
                }
                catch (ATException e)
                {
                    runner.StepFailed(t.Value.Owner, $"{t.Value.Owner.CmdName} {t.Key}: {e.Message}");
                    more = false;
                }
                if (more) { continue; }
                lock (_tasks)
                {
                    if (_tasks.TryGetValue(t.Key, out var now) && now == t.Value) { _tasks.Remove(t.Key); }
                }
            }
        }
    }
}
