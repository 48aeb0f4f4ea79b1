// Stands in for the native engine wrapper vwfLib/VWF: the reader that turns the engine's log file
// into log items and counts them by level for the log views.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

namespace VWF
{
    public class NLogToLogItemList : INotifyPropertyChanged
    {
        private readonly string _logFile;
        private readonly List<LogItem> _items = new List<LogItem>();
        private int _linesRead;

        public NLogToLogItemList(string logFile)
        {
            _logFile = logFile;
            ForceRefresh();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int TotalCount => _items.Count;
        public int ErrorCount => _items.Count(i => i.Level <= EnLogLevel.ERROR && i.Level > EnLogLevel.NONE);
        public int WarningCount => Count(EnLogLevel.WARNING);
        public int NoticeCount => Count(EnLogLevel.NOTICE);
        public int InfoCount => Count(EnLogLevel.INFO);
        public int VerboseCount => Count(EnLogLevel.VERBOSE);

        private int Count(EnLogLevel level) => _items.Count(i => i.Level == level);

        /// <summary>
        /// Reads the lines added to the log file since the last read ("date time| level|message").
        /// </summary>
        public void ForceRefresh()
        {
            if (!File.Exists(_logFile)) return;
            var before = new[] { TotalCount, ErrorCount, WarningCount, NoticeCount, InfoCount, VerboseCount };
            string[] lines;
            using (var reader = new StreamReader(File.Open(_logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.GetEncoding(1252)))
                lines = reader.ReadToEnd().Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length < _linesRead) _linesRead = 0;
            foreach (var line in lines.Skip(_linesRead))
            {
                var parts = line.Split(new[] { '|' }, 3);
                var level = parts.Length == 3 && int.TryParse(parts[1].Trim(), out var l) ? (EnLogLevel)l : EnLogLevel.VERBOSE;
                _items.Add(new LogItem(parts[0], EnLogType.LTYPE_CONTROLLER, level, parts.Length == 3 ? parts[2] : line));
            }
            _linesRead = lines.Length;
            var names = new[] { "TotalCount", "ErrorCount", "WarningCount", "NoticeCount", "InfoCount", "VerboseCount" };
            var after = new[] { TotalCount, ErrorCount, WarningCount, NoticeCount, InfoCount, VerboseCount };
            for (var i = 0; i < names.Length; i++)
                if (before[i] != after[i]) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(names[i]));
        }

        /// <summary>
        /// The log's items at or above the importance of level (level number at most level).
        /// </summary>
        public List<LogItem> GetNewLogItemList<TException>(EnLogLevel level, ref TException error) where TException : Exception
        {
            try
            {
                ForceRefresh();
            }
            catch (IOException e)
            {
                error = (TException)Activator.CreateInstance(typeof(TException), e.Message);
            }
            return _items.Where(i => i.Level <= level).ToList();
        }

        public int GetLogItemCount(EnLogLevel level) => _items.Count(i => i.Level <= level);

        public int GetLogTypeCount(EnLogType type) => _items.Count(i => i.Type == type);
    }
}
