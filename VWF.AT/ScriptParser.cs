using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using VWF.AT.Commands;

namespace VWF.AT
{
    /// <summary>
    /// Reads and writes script files. A script is an XML file:
    /// &lt;ATScript Version="2" Locked="false"&gt; with one &lt;Step Cmd="SETVAR" ...&gt; per step
    /// (see BaseCommand.WriteXml). Files of the older format (root &lt;AutoTest&gt;, &lt;Command
    /// Name=".." Node=".." Disabled=".."&gt;, &lt;Value1&gt;..&lt;Value6&gt;, older command names) are
    /// read and marked for update.
    /// </summary>
    public class ScriptParser
    {
        public const int CurrentVersion = 2;

        /// <summary>
        /// The user's answer to updating (or saving) files: this one, all of them, or none.
        /// </summary>
        public enum FileUpdateType
        {
            FILEUPDATE_NONE = 0, None = 0, NoType = 0, NONE = 0, DoNotUpdateCurrentFile = 0,
            FILEUPDATE_UPDATEONLY = 1, UpdateCurrentFile = 1, SAVE_FILE = 1,
            FILEUPDATE_UPDATEALL = 2, UpdateAllFiles = 2, SAVE_FILE_ALWAYS = 2,
            FILEUPDATE_SKIPALL = 3, DoNotUpdateAllFiles = 3, NONE_ALWAYS = 3
        }

        /// <summary>
        /// How switch names are brought up to date with the project's I/O lists: not at all;
        /// a switch whose name is gone but whose location (extra data) is known takes the name
        /// now at that location, after asking (TOLOC) or without asking (SUPPRESS_POP_UP);
        /// FullUpdate also refreshes the stored location of every known switch.
        /// </summary>
        public enum SwitchInfoUpdateType { SWITCHINFOUPDATE_NONE, SWITCHINFOUPDATE_TOLOC, SUPPRESS_POP_UP, FullUpdate }

        /// <summary>
        /// Command names of the older format that have a new name.
        /// </summary>
        static readonly Dictionary<string, string> ArchaicNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["VERIFYBAND"] = "VERIFY_BAND", ["SETVARFILE"] = "SETVAR_FILE", ["CLEARSW"] = "CLEAR_SW",
            ["MODBUSFORCE"] = "MODBUS_FORCE", ["SAVEVALUE"] = "SAVE_VALUE", ["CHECKTIME"] = "CHECK_TIME",
            ["DELETEDLOGS"] = "DELETE_DLOGS", ["LOCALVAR"] = "LOCALVARIABLE"
        };

        /// <summary>
        /// Makes the empty command of a CmdName; the command classes register here.
        /// </summary>
        public static Dictionary<string, Func<BaseCommand>> CommandFactory { get; } = new Dictionary<string, Func<BaseCommand>>(StringComparer.OrdinalIgnoreCase)
        {
            ["COMMENT"] = () => new CommentCommand(string.Empty),
            ["TITLE"] = () => new TitleCommand(string.Empty, false, "CENTER", System.Drawing.Color.Black.ToArgb(), "1", false, false),
            ["SETVAR"] = () => new SetVarCommand(string.Empty, string.Empty, VarTypes.GAPBLOCK, null, "1", OvrdTypes.OVERRIDE),
            ["VERIFY"] = () => new VerifyCommand(string.Empty, ErrorAction.STOPALL, null, "1", string.Empty),
            ["CALL"] = () => new CallCommand(string.Empty, ErrorAction.STOPALL, null),
            ["SUBROUTINE"] = () => new SubroutineCommand(null),
            ["RUN"] = () => new RunCommand("0"),
            ["LOAD"] = () => new LoadCommand(string.Empty, false),
            ["SAVE"] = () => new SaveCommand(string.Empty),
            ["CLEAR_SW"] = () => new ClearSwCommand(ClearOperation.ALL, string.Empty, string.Empty, VarTypes.INPUTSWITCH, "1"),
            ["DELETE_DLOGS"] = () => new DeleteDlogsCommand("1"),
            ["REMOVETASK"] = () => new RemoveTaskCommand(string.Empty, false, "1"),
            ["MODBUS_FORCE"] = () => new ModbusForceCommand(string.Empty, "AW", false, "1", null, "1"),
            ["NETSIM"] = () => new NetSimCommand(NetSimOperation.RUN, "1"),
            ["IF"] = () => new IfCommand(null, "1"),
            ["ELSEIF"] = () => new ElseIfCommand(null, "1"),
            ["ELSE"] = () => new ElseCommand(),
            ["ENDIF"] = () => new EndifCommand(),
            ["LOOP"] = () => new LoopIntegerCommand("1", "1", "I", "1"),
            ["LOOP_COLLECTION"] = () => new LoopCollectionCommand(string.Empty),
            ["ENDLOOP"] = () => new EndLoopCommand(),
            ["BREAKLOOP"] = () => new BreakLoopCommand(),
            ["LOCALVARIABLE"] = () => new LocalVariableCommand(string.Empty, string.Empty, false, string.Empty),
            ["SETVAR_FILE"] = () => new SetVarFileCommand(string.Empty, "1"),
            ["SAVE_VALUE"] = () => new SaveValueCommand(SaveValueOperation.MODEL_TIME, string.Empty, string.Empty, null, "1"),
            ["TABLE"] = () => new TableCommand(string.Empty, string.Empty, string.Empty, VarTypes.GAPBLOCK, string.Empty, string.Empty, VarTypes.GAPBLOCK,
                false, true, string.Empty, string.Empty, false, null, "1", OvrdTypes.OVERRIDE),
            ["VERIFY_BAND"] = () => new VerifyBandCommand(string.Empty, string.Empty, VarTypes.GAPBLOCK, null, "0", "0", "0", ErrorAction.STOPALL, "1"),
            ["CHECK_TIME"] = () => new CheckTimeCommand("MODEL TIME", string.Empty, string.Empty, VarTypes.GAPBLOCK, "0", "0", "0", "0", ErrorAction.STOPALL, "1"),
            ["CHECKEVENT"] = () => new CheckEventCommand(string.Empty, null, ErrorAction.STOPALL, "1"),
            ["TOGGLE"] = () => new ToggleCommand(string.Empty, string.Empty, VarTypes.INPUTSWITCH, null, "0", "1"),
            ["LOCKSTEP"] = () => new LockStepCommand(false),
            ["LOG"] = () => new LogCommand(LogOperation.MSG, string.Empty, string.Empty, string.Empty, VarTypes.GAPBLOCK, "1"),
            ["MSGBOX"] = () => new MsgBoxCommand(MsgBoxType.YESNO, ErrorAction.STOPALL, string.Empty),
        };

        public CommandList Commands { get; private set; } = new CommandList();

        /// <summary>
        /// The file read differs from what WriteFullXmlFile would write (older format or
        /// switch names brought up to date).
        /// </summary>
        public bool DirtyFile { get; private set; }

        public bool Locked { get; private set; }

        public StringPairList SwitchDescChanges { get; } = new StringPairList();

        /// <summary>
        /// Opens a script for editing or running. For a file in the older format fileChanged is
        /// set and the user is asked (through ViewModelEvents) whether to update it; the answer
        /// comes back in updateType. archaicCmdInUse tells that a command had an older name.
        /// </summary>
        public bool OpenFile(string fileName, ref bool fileChanged, ref bool archaicCmdInUse, ref FileUpdateType updateType)
        {
            if (!Read(fileName, SwitchInfoUpdateType.SWITCHINFOUPDATE_NONE, out var oldFormat, out var archaic)) { return false; }
            archaicCmdInUse = archaic;
            fileChanged = DirtyFile;
            if (oldFormat) { updateType = ViewModelEvents.UpdateFileFormat(); }
            return true;
        }

        /// <summary>
        /// Reads a script to check or update it. versionUpToDate is cleared for a file of the
        /// older format, valuesChanged set when switch names were updated.
        /// </summary>
        public bool LoadFile(string fileName, SwitchInfoUpdateType infoUpdateType, ref bool versionUpToDate, ref bool valuesChanged)
        {
            SwitchDescChanges.Clear();
            if (!Read(fileName, infoUpdateType, out var oldFormat, out _)) { return false; }
            if (oldFormat) { versionUpToDate = false; }
            if (SwitchDescChanges.Count > 0) { valuesChanged = true; }
            return true;
        }

        bool Read(string fileName, SwitchInfoUpdateType infoUpdateType, out bool oldFormat, out bool archaic)
        {
            oldFormat = archaic = false;
            Commands = new CommandList();
            DirtyFile = false;
            var doc = new XmlDocument();
            try
            {
                doc.Load(fileName);
            }
            catch (Exception e) when (e is IOException || e is XmlException || e is UnauthorizedAccessException)
            {
                Logger.Instance.LogTextWithLineNumber($"Cannot read \"{fileName}\": {e.Message}", LogType.LOG_ERROR, false, 0, fileName);
                return false;
            }
            var root = doc.DocumentElement;
            oldFormat = root.Name != "ATScript" || !int.TryParse(root.GetAttribute("Version"), out var v) || v < CurrentVersion;
            Locked = root.GetAttribute("Locked") == "true" || root.GetAttribute("Locked") == "1";
            Config.Config.Instance.NoteLocked(fileName, Locked);
            var line = 0;
            foreach (XmlElement e in root.ChildNodes.OfType<XmlElement>())
            {
                var step = oldFormat ? UpdateStep(e, ref archaic) : e;
                var name = step.GetAttribute("Cmd");
                if (!CommandFactory.TryGetValue(name, out var make))
                {
                    Logger.Instance.LogTextWithLineNumber($"Unknown command \"{name}\"", LogType.LOG_ERROR, false, line, fileName);
                    return false;
                }
                // NETSIM steps are of the class of their operation.
                var cmd = name.Equals("NETSIM", StringComparison.OrdinalIgnoreCase) ? NetSimCommand.MakeForOperation(step.GetAttribute("Operation")) : make();
                cmd.ReadXml(step);
                if (infoUpdateType != SwitchInfoUpdateType.SWITCHINFOUPDATE_NONE) { UpdateSwitchInfo(cmd, infoUpdateType); }
                Commands.Add(cmd);
                line++;
            }
            DirtyFile = oldFormat || SwitchDescChanges.Count > 0;
            return true;
        }

        /// <summary>
        /// Turns a Command element of the older format into a Step element.
        /// </summary>
        static XmlElement UpdateStep(XmlElement old, ref bool archaic)
        {
            var step = old.OwnerDocument.CreateElement("Step");
            var name = old.GetAttribute("Name");
            if (ArchaicNames.TryGetValue(name, out var newName)) { name = newName; archaic = true; }
            step.SetAttribute("Cmd", name.ToUpperInvariant());
            step.SetAttribute("Enabled", old.GetAttribute("Disabled") == "1" ? "false" : "true");
            foreach (XmlAttribute a in old.Attributes)
            {
                if (a.Name == "Node") { step.SetAttribute("ControlNumber", a.Value); }
                else if (a.Name != "Name" && a.Name != "Disabled") { step.SetAttribute(a.Name, a.Value); }
            }
            foreach (XmlElement c in old.ChildNodes.OfType<XmlElement>())
            {
                XmlElement n;
                if (c.Name.Length == 6 && c.Name.StartsWith("Value") && char.IsDigit(c.Name[5]))
                {
                    n = old.OwnerDocument.CreateElement("Value");
                    n.SetAttribute("Index", c.Name.Substring(5));
                }
                else
                {
                    n = old.OwnerDocument.CreateElement(c.Name);
                }
                foreach (XmlAttribute a in c.Attributes) { n.SetAttribute(a.Name == "type" ? "Type" : a.Name, a.Value); }
                n.InnerText = c.InnerText;
                step.AppendChild(n);
            }
            return step;
        }

        void UpdateSwitchInfo(BaseCommand cmd, SwitchInfoUpdateType updateType)
        {
            if (!int.TryParse(cmd.ControlNumber, out var n) || n < 1) { return; }
            var sd = ScriptData.Instance;
            List<Dictionary<string, string>> maps;
            List<System.Collections.ObjectModel.ObservableCollection<string>> names;
            if (cmd.Var0Type == VarTypes.INPUTSWITCH) { maps = sd.VariableMapsInSwExtra; names = sd.VariableListsInSw; }
            else if (cmd.Var0Type == VarTypes.OUTPUTSWITCH) { maps = sd.VariableMapsOutSwExtra; names = sd.VariableListsOutSw; }
            else { return; }
            if (n > maps.Count || n > names.Count) { return; }
            var map = maps[n - 1];
            if (names[n - 1].Contains(cmd.Var0))
            {
                if (updateType == SwitchInfoUpdateType.FullUpdate && map.TryGetValue(cmd.Var0.ToUpper(), out var loc) && loc != cmd.Var0Extra.ToUpper())
                {
                    cmd.Var0Extra = loc;
                    SwitchDescChanges.Add(new StringPair(cmd.Var0, cmd.Var0));
                }
                return;
            }
            if (string.IsNullOrEmpty(cmd.Var0Extra) || !map.TryGetValue(cmd.Var0Extra.ToUpper(), out var upperName)) { return; }
            var newName = names[n - 1].FirstOrDefault(s => s.ToUpper() == upperName);
            if (newName == null) { return; }
            if (updateType == SwitchInfoUpdateType.SWITCHINFOUPDATE_TOLOC && !ViewModelEvents.ShowReplaceStringDialog(cmd.Var0, newName)) { return; }
            SwitchDescChanges.Add(new StringPair(cmd.Var0, newName));
            cmd.Var0 = newName;
        }

        /// <summary>
        /// Writes the steps (dummy steps left out) in the current format.
        /// </summary>
        public void WriteFullXmlFile(string fileName, CommandList cl, bool locked)
        {
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            var root = doc.CreateElement("ATScript");
            root.SetAttribute("Version", CurrentVersion.ToString());
            root.SetAttribute("Locked", locked ? "true" : "false");
            doc.AppendChild(root);
            foreach (var cmd in cl.Where(c => !c.IsDummy))
            {
                var e = doc.CreateElement("Step");
                cmd.WriteXml(e);
                root.AppendChild(e);
            }
            doc.Save(fileName);
            DirtyFile = false;
        }

        /// <summary>
        /// Whether a script is a subroutine (its first enabled step other than a comment or
        /// title is SUBROUTINE) and the names of its parameters; error is set when the file
        /// cannot be read.
        /// </summary>
        public static Tuple<bool, StringList> QuickParseFile(string fileName, ref bool error)
        {
            var sp = new ScriptParser();
            var dummy = false;
            if (!sp.LoadFile(fileName, SwitchInfoUpdateType.SWITCHINFOUPDATE_NONE, ref dummy, ref dummy))
            {
                error = true;
                return Tuple.Create(false, new StringList());
            }
            var first = sp.Commands.FirstOrDefault(c => c.Enabled && c.Id != CommandId.CMD_COMMENT && c.Id != CommandId.CMD_TITLE);
            if (first == null || first.Id != CommandId.CMD_SUBROUTINE) { return Tuple.Create(false, new StringList()); }
            return Tuple.Create(true, new StringList(first.Parameters.Select(p => p.Item1)));
        }

        /// <summary>
        /// A CALL of subScriptName; each parameter is "NAME=VALUE".
        /// </summary>
        public static CallCommand MakeCallCommand(string subScriptName, string errorAction, StringList parameters)
        {
            var pairs = new StringPairList();
            foreach (var p in parameters ?? new StringList())
            {
                var eq = p.IndexOf('=');
                pairs.Add(eq < 0 ? new StringPair(p, string.Empty) : new StringPair(p.Substring(0, eq), p.Substring(eq + 1)));
            }
            return new CallCommand(subScriptName, BaseCommand.GetErrorActionHelper(errorAction), pairs);
        }

        /// <summary>
        /// True when the script file calls the script of subScriptFile (a name or a path).
        /// </summary>
        public static bool HasRefsToSubscript(string scriptFile, string subScriptFile)
        {
            var sp = new ScriptParser();
            bool upToDate = true, changed = false;
            var name = Path.GetFileNameWithoutExtension(subScriptFile);
            return sp.LoadFile(scriptFile, SwitchInfoUpdateType.SWITCHINFOUPDATE_NONE, ref upToDate, ref changed) &&
                sp.Commands.OfType<CallCommand>().Any(c => c.CallName.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Rebuilds Config.ScriptDictionary from the script folder and its subfolders, and returns
        /// the script files found.
        /// </summary>
        public static FileList ReloadScriptDictionary()
        {
            var cfg = Config.Config.Instance;
            var files = new FileList();
            cfg.ScriptDictionary.Clear();
            if (!Directory.Exists(cfg.ProjectScriptLocation)) { return files; }
            var alwaysRun = cfg.GetAlwaysRunScript();
            foreach (var dir in Directory.GetDirectories(cfg.ProjectScriptLocation, "*", SearchOption.AllDirectories))
            {
                cfg.ScriptDictionary[dir] = new ScriptFileInfo { ScriptName = Path.GetFileName(dir), FullPath = dir, NodeType = ScriptTreeNode.DIRECTORY };
            }
            foreach (var file in Directory.GetFiles(cfg.ProjectScriptLocation, "*.xml", SearchOption.AllDirectories))
            {
                var error = false;
                var res = QuickParseFile(file, ref error);
                var name = Path.GetFileNameWithoutExtension(file);
                cfg.ScriptDictionary[file] = new ScriptFileInfo
                {
                    ScriptName = name, FullPath = file, IsSubroutine = res.Item1, Parameters = res.Item2,
                    NodeType = name.Equals(alwaysRun, StringComparison.OrdinalIgnoreCase) ? ScriptTreeNode.DEFAULT_FILE : ScriptTreeNode.SCRIPT_FILE
                };
                files.Add(new FileItem { Name = Path.GetFileName(file), FullName = file, IsSubroutine = res.Item1 });
            }
            return files;
        }
    }
}
