using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace VWF.AT.Commands
{
    /// <summary>
    /// A LOOP step: runs the steps up to its ENDLOOP once per pass. The step starts the loop (and
    /// skips past the ENDLOOP when there is no pass); the ENDLOOP asks for the next pass.
    /// </summary>
    public abstract class LoopCommand : BaseCommand
    {
        protected LoopCommand() : base(CommandId.CMD_LOOP, "LOOP", string.Empty, true, string.Empty) { }

        public override int IndentAfter => 1;

        /// <summary>
        /// Sets up the first pass; false when there is none.
        /// </summary>
        protected abstract bool Start(ScriptRunner runner);

        /// <summary>
        /// Sets up the next pass; false when the loop is done.
        /// </summary>
        public abstract bool Next(ScriptRunner runner);

        public override ExecResult Execute(ScriptRunner runner)
        {
            Logger.Instance.LogText(Description, LogType.LOG_NORMAL, Id);
            if (!Start(runner)) { runner.NextInstruction = Flow.NextBranch(Flow.Script, Flow.Here) + 1; }
            return ExecResult.Pass;
        }
    }

    /// <summary>
    /// Counts the local variable IteratorName (kept in LocalVarName) from Begin to End by
    /// Increment.
    /// </summary>
    public class LoopIntegerCommand : LoopCommand
    {
        int _value, _end, _increment;

        public LoopIntegerCommand(string begin, string end, string iteratorName, string increment)
        {
            Begin = begin;
            End = end;
            LocalVarName = iteratorName;
            Increment = increment;
        }

        public string Begin { get; set; }
        public string End { get; set; }
        public string Increment { get; set; }
        public string IteratorName => LocalVarName;

        public override string Description => $"LOOP {IteratorName} = {Begin} TO {End} STEP {Increment}";

        bool Set()
        {
            if (_increment > 0 ? _value > _end : _value < _end) { return false; }
            LocalVariableManager.Instance.SetVariable(IteratorName, _value.ToString());
            return true;
        }

        protected override bool Start(ScriptRunner runner)
        {
            if (!IsValidInteger(Begin, ref _value) || !IsValidInteger(End, ref _end) || !IsValidInteger(Increment, ref _increment) || _increment == 0)
            {
                throw new ATException("invalid begin, end or increment");
            }
            return Set();
        }

        public override bool Next(ScriptRunner runner)
        {
            _value += _increment;
            return Set();
        }

        public override string Validate(ScriptValidator validator)
        {
            var n = 0;
            if (AT_Utils.InvalidName(IteratorName) || IteratorName.IndexOfAny(new[] { '<', '>', ' ' }) >= 0) { return "Invalid Iterator name"; }
            if (!IsValidInteger(Begin, ref n)) { return "Invalid Begin Value. Must be an integer."; }
            if (!IsValidInteger(End, ref n)) { return "Invalid End Value. Must be an integer."; }
            if (!IsValidInteger(Increment, ref n) || n == 0) { return "Invalid Increment Value. Must be a non-zero integer."; }
            validator.NoteLocal(IteratorName);
            return string.Empty;
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Begin", Begin);
            e.SetAttribute("End", End);
            e.SetAttribute("Increment", Increment);
        }

        public override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            Begin = e.GetAttribute("Begin");
            End = e.GetAttribute("End");
            Increment = e.GetAttribute("Increment");
        }
    }

    /// <summary>
    /// Makes one pass per row of a collection file (named in UniqueName, in the script folder):
    /// its first line names local variables, comma separated, and each further line gives their
    /// values for one pass. The file is read when the loop starts. Its script file step is
    /// LOOP_COLLECTION.
    /// </summary>
    public class LoopCollectionCommand : LoopCommand
    {
        string[] _names;
        List<string[]> _rows;
        int _row;

        public LoopCollectionCommand(string uniqueName)
        {
            UniqueName = uniqueName;
        }

        public override string Description => $"LOOP OVER {UniqueName}";

        string FullPath => AT_Utils.GetFullPath(Config.Config.Instance.ProjectScriptLocation, UniqueName);

        static string[] Split(string line) => line.Split(',').Select(s => s.Trim()).ToArray();

        bool Read(out string error)
        {
            error = string.Empty;
            try
            {
                var lines = File.ReadAllLines(FullPath).Where(l => l.Trim().Length > 0).ToList();
                if (lines.Count == 0) { error = $"collection file \"{UniqueName}\" is empty"; return false; }
                _names = Split(lines[0]);
                _rows = lines.Skip(1).Select(Split).ToList();
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                error = $"cannot read collection file \"{UniqueName}\": {e.Message}";
                return false;
            }
        }

        bool Set()
        {
            if (_row >= _rows.Count) { return false; }
            var row = _rows[_row];
            for (var i = 0; i < _names.Length; i++) { LocalVariableManager.Instance.SetVariable(_names[i], i < row.Length ? row[i] : string.Empty); }
            return true;
        }

        protected override bool Start(ScriptRunner runner)
        {
            if (!Read(out var error)) { throw new ATException(error); }
            _row = 0;
            return Set();
        }

        public override bool Next(ScriptRunner runner)
        {
            _row++;
            return Set();
        }

        public override string Validate(ScriptValidator validator)
        {
            if (AT_Utils.InvalidName(UniqueName)) { return "Invalid Unique Name"; }
            if (!Read(out var error)) { return error; }
            foreach (var name in _names) { validator.NoteLocal(name); }
            return string.Empty;
        }

        public override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            e.SetAttribute("Cmd", "LOOP_COLLECTION");
        }
    }

    /// <summary>
    /// Ends a LOOP's steps: goes back for the next pass, or on when the loop is done.
    /// </summary>
    public class EndLoopCommand : BaseCommand
    {
        public EndLoopCommand() : base(CommandId.CMD_ENDLOOP, "ENDLOOP", string.Empty, true, string.Empty) { }

        public override int IndentBefore => -1;

        public override ExecResult Execute(ScriptRunner runner)
        {
            var cl = Flow.Script;
            var loop = Flow.Loop(cl, Flow.Here, true);
            if (loop >= 0 && ((LoopCommand)cl[loop]).Next(runner)) { runner.NextInstruction = loop + 1; }
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            var open = validator.OpenBlock;
            return open != null && !(open is LoopCommand) ? "ENDLOOP closes an IF block" : string.Empty;
        }
    }

    /// <summary>
    /// Leaves the innermost LOOP: the run goes on after its ENDLOOP.
    /// </summary>
    public class BreakLoopCommand : BaseCommand
    {
        public BreakLoopCommand() : base(CommandId.CMD_BREAKLOOP, "BREAKLOOP", string.Empty, true, string.Empty) { }

        public override ExecResult Execute(ScriptRunner runner)
        {
            var cl = Flow.Script;
            var loop = Flow.Loop(cl, Flow.Here, false);
            if (loop < 0) { throw new ATException("not inside a LOOP"); }
            Logger.Instance.LogText(CmdName, LogType.LOG_NORMAL, Id);
            runner.NextInstruction = Flow.NextBranch(cl, loop) + 1;
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator) => validator.InLoop ? string.Empty : "BREAKLOOP outside a LOOP";
    }
}
