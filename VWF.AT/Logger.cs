using System;
using System.Diagnostics;
using VWF.AT.Commands;

namespace VWF.AT
{
    public enum LogType
    {
        LOG_NORMAL, LOG_DEBUG, LOG_PASS, LOG_ERROR, LOG_COMMAND_ERROR, LOG_WARNING, LOG_PAUSE, LOG_START_END, LOG_TITLE, LOG_TIMEDLOG
    }

    /// <summary>
    /// Font of a log line (titles set their own).
    /// </summary>
    public class TextProperties
    {
        public int Color { get; set; } = System.Drawing.Color.Black.ToArgb();
        public string Justification { get; set; } = "LEFT";
        public double FontSizeMultiplier { get; set; } = 1.0;
        public bool Bold { get; set; }
        public bool Italics { get; set; }
        public bool Underline { get; set; }
    }

    /// <summary>
    /// One log line and where in which script it came from.
    /// </summary>
    public class LogData
    {
        public string Line { get; set; }
        public LogType LineType { get; set; } = LogType.LOG_NORMAL;
        public CommandId CmdId { get; set; } = CommandId.CMD_NONE;
        public string ScriptFileName { get; set; } = string.Empty;
        public int ScriptLineNumber { get; set; }
        public TextProperties TextProperties { get; set; } = new TextProperties();
    }

    /// <summary>
    /// What the log window receives: the text for the run log, for the summary and, for errors,
    /// for the error summary. An item whose Ld.Line is null is plain text.
    /// </summary>
    public class ATLogItem
    {
        public string Buffer { get; set; } = string.Empty;
        public string BufferSummary { get; set; } = string.Empty;
        public string ErrorString { get; set; } = string.Empty;
        public LogData Ld { get; set; } = new LogData();
    }

    /// <summary>
    /// Writes the run log: each line is indented by the current block depth and sent to the log
    /// window through ViewModelEvents.UpdateLog.
    /// </summary>
    public class Logger
    {
        public static Logger Instance { get; } = new Logger();

        int _indents;

        public void LogIndent() => _indents++;

        public void LogUnindent() { if (_indents > 0) { _indents--; } }

        public void LogRemoveAllIndents() => _indents = 0;

        public void LogText(string line, LogType type, CommandId cmdId = CommandId.CMD_NONE, TextProperties props = null)
        {
            var cfg = Config.Config.Instance;
            LogTextWithLineNumber(line, type, false, cfg.GetScriptInstruction(), cfg.GetScriptName(), cmdId, props);
        }

        /// <summary>
        /// Errors and warnings also go to the summary and carry an error string; odsDebug copies
        /// the line to the debugger output.
        /// </summary>
        public void LogTextWithLineNumber(string line, LogType type, bool odsDebug, int scriptLineNumber, string scriptFileName,
            CommandId cmdId = CommandId.CMD_NONE, TextProperties props = null)
        {
            var text = new string(' ', 4 * _indents) + line;
            var isError = type == LogType.LOG_ERROR || type == LogType.LOG_COMMAND_ERROR || type == LogType.LOG_WARNING;
            var item = new ATLogItem
            {
                Buffer = text,
                BufferSummary = isError || type == LogType.LOG_START_END ? line : string.Empty,
                ErrorString = isError ? line : string.Empty,
                Ld = new LogData
                {
                    Line = line, LineType = type, CmdId = cmdId, ScriptFileName = scriptFileName ?? string.Empty,
                    ScriptLineNumber = scriptLineNumber, TextProperties = props ?? new TextProperties()
                }
            };
            if (odsDebug) { Debug.WriteLine(text); }
            ViewModelEvents.UpdateLog(item);
        }
    }
}
