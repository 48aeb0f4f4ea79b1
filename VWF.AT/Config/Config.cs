using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using VWF.AT.Commands;

namespace VWF.AT.Config
{
    /// <summary>
    /// A row of a script's step list whose state the runner changed.
    /// </summary>
    public class ViewRowDetails
    {
        public string TabName { get; set; }
        public int Index { get; set; }
        public CommandState State { get; set; }
        public bool SetAsSelected { get; set; }
    }

    /// <summary>
    /// Run state for the run buttons, with the stop button's text when it changes.
    /// </summary>
    public class ScriptStatus
    {
        public CommonTypes.CommonTypes.ATStatuses Status { get; set; }
        public string StopButtonText { get; set; } = string.Empty;
    }

    public class FontSettings
    {
        public string FontFamily { get; set; } = string.Empty;
        public float FontSize { get; set; }
    }

    /// <summary>
    /// A script on the run stack: the script started first, then the scripts it calls.
    /// </summary>
    public class ScriptInfo
    {
        public string ScriptName { get; set; }
        public string FullPath { get; set; }
        public int Instruction { get; set; }
    }

    /// <summary>
    /// AutoTest settings and the scripts in memory. User settings (prompts, last answers, log
    /// font, script folder) are kept in ConfigFile; project settings (locked scripts, the
    /// always-run script) in ProjectFileName inside the script folder.
    /// </summary>
    public class Config
    {
        public const string ProjectFileName = "ATProject.cfg";

        static Config _instance;

        /// <summary>
        /// Made on first use, from ConfigFile.
        /// </summary>
        public static Config Instance => _instance ?? (_instance = new Config());

        /// <summary>
        /// The user settings file.
        /// </summary>
        public static string ConfigFile { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "nVe", "ATConfig.xml");

        readonly Dictionary<string, CommandList> _scripts = new Dictionary<string, CommandList>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, CommandList> _scriptsNoSubs = new Dictionary<string, CommandList>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, List<int>> _indents = new Dictionary<string, List<int>>(StringComparer.OrdinalIgnoreCase);
        readonly HashSet<string> _lockedScripts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        string _alwaysRunScript = string.Empty;

        bool _promptAtFileSave = true, _lastFileSaveAnswer = true;
        bool _promptAtEnd = true, _lastLogSaveAnswer, _lastClearSwitchesAnswer;
        bool _autoRunValidate = true;

        Config()
        {
            LoadConfigData();
        }

        public int StartingInstruction { get; set; }

        public Dictionary<string, BreakpointList> BreakpointMap { get; } = new Dictionary<string, BreakpointList>(StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, ScriptFileInfo> ScriptDictionary { get; } = new Dictionary<string, ScriptFileInfo>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The run stack; the first entry is the script the run started with.
        /// </summary>
        public List<ScriptInfo> Scripts { get; } = new List<ScriptInfo>();

        public string ProjectScriptLocation { get; private set; } = Directory.GetCurrentDirectory();

        public FontSettings LogFontSettings { get; } = new FontSettings();

        public bool AutoRunValidate
        {
            get { return _autoRunValidate; }
            set { _autoRunValidate = value; SaveConfigData(); }
        }

        #region Scripts in memory

        /// <summary>
        /// A copy of every step, so a run or an edit of one list leaves the other alone.
        /// </summary>
        public static CommandList CopyCommandVec(CommandList cl)
        {
            var copy = new CommandList();
            foreach (var cmd in cl) { copy.Add((BaseCommand)cmd.Clone()); }
            return copy;
        }

        static string Key(string name) => Path.GetFileNameWithoutExtension(name ?? string.Empty);

        /// <summary>
        /// The script the runner executes, with its indents worked out.
        /// </summary>
        public void UpdateScript(string name, CommandList cl)
        {
            _scripts[Key(name)] = cl;
            var indents = new List<int>();
            var level = 0;
            foreach (var cmd in cl)
            {
                level = Math.Max(0, level + cmd.IndentBefore);
                indents.Add(level);
                level += cmd.IndentAfter;
            }
            _indents[Key(name)] = indents;
        }

        /// <summary>
        /// The script as edited, which the step lists are rebuilt from after a run.
        /// </summary>
        public void UpdateScriptNoSubs(string name, CommandList cl) => _scriptsNoSubs[Key(name)] = CopyCommandVec(cl);

        public CommandList GetScript(string name) => _scripts.TryGetValue(Key(name), out var cl) ? cl : new CommandList();

        public CommandList GetScriptNoSubs(string name) =>
            _scriptsNoSubs.TryGetValue(Key(name), out var cl) ? CopyCommandVec(cl) : new CommandList();

        public bool CheckScriptOpen(string name) => _scripts.ContainsKey(Key(name));

        public void RemoveUserScript(string name)
        {
            _scripts.Remove(Key(name));
            _scriptsNoSubs.Remove(Key(name));
            _indents.Remove(Key(name));
        }

        public void GetIndent(string name, int index, ref int indents)
        {
            indents = _indents.TryGetValue(Key(name), out var list) && index >= 0 && index < list.Count ? list[index] : 0;
        }

        /// <summary>
        /// Makes name the only script on the run stack, at its first step.
        /// </summary>
        public void SetScript(string name, string fullPath)
        {
            Scripts.Clear();
            Scripts.Add(new ScriptInfo { ScriptName = Key(name), FullPath = fullPath, Instruction = 0 });
        }

        public void PushScript(string name, string fullPath) => Scripts.Add(new ScriptInfo { ScriptName = Key(name), FullPath = fullPath });

        public void PopScript() { if (Scripts.Count > 0) { Scripts.RemoveAt(Scripts.Count - 1); } }

        public string GetScriptName() => Scripts.Count > 0 ? Scripts[Scripts.Count - 1].ScriptName : string.Empty;

        public int GetScriptInstruction() => Scripts.Count > 0 ? Scripts[Scripts.Count - 1].Instruction : 0;

        public void UpdateScriptInstruction(int instruction)
        {
            if (Scripts.Count > 0) { Scripts[Scripts.Count - 1].Instruction = instruction; }
        }

        public bool IsBreakPointSet(string name, int index) => BreakpointMap.TryGetValue(Key(name), out var bp) && bp.Contains(index);

        public void ToggleBreakpoint(string name, int index)
        {
            if (!BreakpointMap.TryGetValue(Key(name), out var bp))
            {
                BreakpointMap[Key(name)] = new BreakpointList { index };
            }
            else if (!bp.Remove(index))
            {
                bp.Add(index);
            }
            else if (bp.Count == 0)
            {
                BreakpointMap.Remove(Key(name));
            }
        }

        public ScriptFileInfo GetScriptFileInfoForName(string name) =>
            ScriptDictionary.Values.FirstOrDefault(s => s.ScriptName.Equals(Key(name), StringComparison.OrdinalIgnoreCase));

        public SubroutineList GetSubroutineNames()
        {
            var list = new SubroutineList();
            list.AddRange(ScriptDictionary.Values.Where(s => s.IsSubroutine).Select(s => new SubroutinePair(s.ScriptName, s.Parameters)));
            return list;
        }

        #endregion

        #region Project settings

        public void SetProjectScriptLocation(string folder)
        {
            ProjectScriptLocation = folder;
            SaveConfigData();
        }

        public bool IsLockedScript(string name) => _lockedScripts.Contains(Key(name));

        public void SetScriptLocked(string name, bool locked)
        {
            if (locked) { _lockedScripts.Add(Key(name)); } else { _lockedScripts.Remove(Key(name)); }
            SaveProjectFile();
        }

        /// <summary>
        /// Records a lock read from a script file; a file not marked locked leaves the lock the
        /// project keeps (set from the script tree) as it is.
        /// </summary>
        internal void NoteLocked(string name, bool locked)
        {
            if (locked) { _lockedScripts.Add(Key(name)); }
        }

        /// <summary>
        /// The script run before any other; empty for none.
        /// </summary>
        public void SetAlwaysRunScript(string name)
        {
            _alwaysRunScript = Key(name);
            foreach (var sfi in ScriptDictionary.Values.Where(s => s.NodeType != ScriptTreeNode.DIRECTORY))
            {
                sfi.NodeType = sfi.ScriptName.Equals(_alwaysRunScript, StringComparison.OrdinalIgnoreCase) ? ScriptTreeNode.DEFAULT_FILE : ScriptTreeNode.SCRIPT_FILE;
            }
            SaveProjectFile();
        }

        public string GetAlwaysRunScript() => _alwaysRunScript;

        /// <summary>
        /// Reads the project settings of the script folder (none when the folder has no file).
        /// </summary>
        public void LoadProjectFile()
        {
            _lockedScripts.Clear();
            _alwaysRunScript = string.Empty;
            var file = Path.Combine(ProjectScriptLocation, ProjectFileName);
            if (!File.Exists(file)) { return; }
            var root = XDocument.Load(file).Root;
            foreach (var e in root.Elements("Locked")) { _lockedScripts.Add(e.Value); }
            _alwaysRunScript = (string)root.Element("AlwaysRun") ?? string.Empty;
        }

        void SaveProjectFile()
        {
            if (!Directory.Exists(ProjectScriptLocation)) { return; }
            new XDocument(new XElement("ATProject",
                _lockedScripts.Select(s => new XElement("Locked", s)),
                new XElement("AlwaysRun", _alwaysRunScript))).Save(Path.Combine(ProjectScriptLocation, ProjectFileName));
        }

        #endregion

        #region User settings

        public bool AskForFileSave() => _promptAtFileSave;

        public bool LastFileSaveAnswer() => _lastFileSaveAnswer;

        public void SetPromptAtFileSave(bool prompt) { _promptAtFileSave = prompt; SaveConfigData(); }

        public void SetFileQuestionSettings(bool prompt, bool save)
        {
            _promptAtFileSave = prompt;
            _lastFileSaveAnswer = save;
            SaveConfigData();
        }

        public bool AskForResetTestOptions() => _promptAtEnd;

        public bool LastLogSaveAnswer() => _lastLogSaveAnswer;

        public bool LastClearSwitchesAnswer() => _lastClearSwitchesAnswer;

        public void SetPromptAtEnd(bool prompt) { _promptAtEnd = prompt; SaveConfigData(); }

        public void SetResetTestQuestionSettings(bool prompt, bool saveLog, bool clearSwitches)
        {
            _promptAtEnd = prompt;
            _lastLogSaveAnswer = saveLog;
            _lastClearSwitchesAnswer = clearSwitches;
            SaveConfigData();
        }

        public void SaveConfigData()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
            new XDocument(new XElement("ATConfig",
                new XElement("ScriptLocation", ProjectScriptLocation),
                new XElement("AutoRunValidate", _autoRunValidate),
                new XElement("PromptAtFileSave", _promptAtFileSave),
                new XElement("LastFileSaveAnswer", _lastFileSaveAnswer),
                new XElement("PromptAtEnd", _promptAtEnd),
                new XElement("LastLogSaveAnswer", _lastLogSaveAnswer),
                new XElement("LastClearSwitchesAnswer", _lastClearSwitchesAnswer),
                new XElement("LogFont", new XAttribute("Family", LogFontSettings.FontFamily), new XAttribute("Size", LogFontSettings.FontSize))))
                .Save(ConfigFile);
        }

        /// <summary>
        /// Reads ConfigFile; missing entries keep their defaults.
        /// </summary>
        public void LoadConfigData()
        {
            if (!File.Exists(ConfigFile)) { return; }
            var root = XDocument.Load(ConfigFile).Root;
            bool Flag(string name, bool def) => root.Element(name) == null ? def : (bool)root.Element(name);
            var location = (string)root.Element("ScriptLocation");
            if (Directory.Exists(location)) { ProjectScriptLocation = location; }
            _autoRunValidate = Flag("AutoRunValidate", _autoRunValidate);
            _promptAtFileSave = Flag("PromptAtFileSave", _promptAtFileSave);
            _lastFileSaveAnswer = Flag("LastFileSaveAnswer", _lastFileSaveAnswer);
            _promptAtEnd = Flag("PromptAtEnd", _promptAtEnd);
            _lastLogSaveAnswer = Flag("LastLogSaveAnswer", _lastLogSaveAnswer);
            _lastClearSwitchesAnswer = Flag("LastClearSwitchesAnswer", _lastClearSwitchesAnswer);
            var font = root.Element("LogFont");
            if (font != null)
            {
                LogFontSettings.FontFamily = (string)font.Attribute("Family") ?? string.Empty;
                LogFontSettings.FontSize = (float?)font.Attribute("Size") ?? 0f;
            }
        }

        #endregion
    }
}
