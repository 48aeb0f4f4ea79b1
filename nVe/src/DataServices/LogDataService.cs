/*
 * Writes log messages to the app logger or the native log, keeps a list of LogItems for queries,
 * and relays counters from NLogToLogItemList as messenger notifications. LogMessage appends to the
 * list and routes each message by type and level. GetNewLogList replaces the list with a fresh one
 * from nLog, which GetLastLogString then searches. NLog_PropertyChanged forwards counter changes
 * on nLog, each under its own token.
 */
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using nVe.Notifications;
using nVe.Utils;
using VWF;

namespace nVe.DataServices
{
	public class LogDataService : ILogDataService
	{
		private readonly NLogToLogItemList nLog;
		private List<LogItem> LogItemList = [];

		public LogDataService()
		{
			string title = NveAppAttributes.Title;
			string ver = NveAppAttributes.AssemblyVersion;
			string fver = NveAppAttributes.FileVersion;
			string product = NveAppAttributes.ProductName;
			// This runs before nLog is assigned. It works because AppLog messages go only to the
			// list and to AppLogger, never to nLog.
			LogMessage(EnLogType.AppLog, EnLogLevel.INFO, "Initializing nVe Log: " + title + " Version: " + fver + " Build: " + ver);

			nLog = new NLogToLogItemList(GetLogFileName());
			nLog.PropertyChanged += NLog_PropertyChanged;
		}

		public void ForceLogListRefresh()
		{
			nLog.ForceRefresh();
		}

		public void GetNewLogList(VWF.EnLogLevel level, Action<List<VWF.LogItem>, NveException> callback)
		{
			if (callback == null)
				throw new ArgumentNullException(nameof(callback));

			NveException ev = null;

			// The whole list is replaced, so items appended by LogMessage since the last refresh
			// are dropped from it. Any exception comes back through ev.
			LogItemList = nLog.GetNewLogItemList(level, ref ev);

			callback(LogItemList, ev);

			// Sent after the callback with the token "logupdatecomplete", which differs from the
			// "logcounterall" token used when TotalCount changes.
			LogCounterNotification lcn = new(nLog.TotalCount);
			WeakReferenceMessenger.Default.Send(new NotificationMessage<LogCounterNotification>(lcn, "logupdatecomplete"));
		}

		public int GetNumberOfLogItems(EnLogType type, EnLogLevel level)
		{
			// TestLog and RecLog are counted by type with level ignored; any other type is counted
			// by level alone.
			if (type == EnLogType.TestLog)
			{
				return nLog.GetLogTypeCount(EnLogType.TestLog);
			}
			else if (type == EnLogType.RecLog)
			{
				return nLog.GetLogTypeCount(EnLogType.RecLog);
			}
			else
			{
				return nLog.GetLogItemCount(level);
			}
		}

		public void GetLastLogString(VWF.EnLogLevel level, Action<string, NveException> callback)
		{
			if (callback == null)
				throw new ArgumentNullException(nameof(callback));

			NveException ev = null;
			string str = string.Empty;

			// Walks backwards so the newest matching item wins. If the list is empty or nothing
			// matches, the callback gets an empty string, and ev is always null.
			for (int i = LogItemList.Count - 1; i >= 0; i--)
			{
				if (LogItemList[i].Level <= level)
				{
					str = LogItemList[i].Message;
					break;
				}
			}

			callback(str, ev);
		}

		public string GetLogFileName( )
		{
			return VWF.NativeMethodAccessors.GetLogFileName(); 
		}

		public void LogMessage(VWF.EnLogType type, VWF.EnLogLevel level, string msg)
		{
			// The timestamp uses invariant culture: two-digit month, day and year, then 24-hour
			// time with tenths of a second. Every message is added here, whatever its type.
			LogItemList.Add(new LogItem(DateTime.Now.ToString("MM/dd/yy HH:mm:ss.f", CultureInfo.InvariantCulture), type, level, msg));

			// AppLog messages go to the app logger and stop here. Every other type goes to the
			// native log, where ALWAYS_LOG, FATAL, ERROR and any unlisted level all use the error
			// call.
			if (type == EnLogType.AppLog)
			{
				AppLogger(msg, level);
				return;
			}

			// and log to nLog
				switch (level)
				{
					case EnLogLevel.ALWAYS_LOG:
						NativeMethodAccessors.NLogE(msg);
						break;
					case EnLogLevel.FATAL:
						NativeMethodAccessors.NLogE(msg);
						break;
					case EnLogLevel.ERROR:
						NativeMethodAccessors.NLogE(msg);
						break;
					case EnLogLevel.INFO:
						NativeMethodAccessors.NLogI(msg);
						break;
					case EnLogLevel.WARNING:
						NativeMethodAccessors.NLogW(msg);
						break;
					case EnLogLevel.VERBOSE:
						NativeMethodAccessors.NLogV(msg);
						break;
					case EnLogLevel.NOTICE:
						NativeMethodAccessors.NLogN(msg);
						break;
					default:
						NativeMethodAccessors.NLogE(msg);
						break;
				}
		}

		private static void AppLogger(string str, EnLogLevel level)
		{
			// NOTICE and unlisted levels log as Info, ALWAYS_LOG as Warn and VERBOSE as Debug.
			switch (level)
			{
				case VWF.EnLogLevel.FATAL:
					App.AppLog.Fatal(str);
					break;
				case VWF.EnLogLevel.ERROR:
					App.AppLog.Error(str);
					break;
				case VWF.EnLogLevel.WARNING:
					App.AppLog.Warn(str);
					break;
				case VWF.EnLogLevel.VERBOSE:
					App.AppLog.Debug(str);
					break;
				case VWF.EnLogLevel.NOTICE:
					App.AppLog.Info(str);
					break;
				case VWF.EnLogLevel.ALWAYS_LOG:
					App.AppLog.Warn(str);
					break;
				default:
					App.AppLog.Info(str);
					break;
			}
		}


		void NLog_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Each counter property maps to its own token; any other property name is ignored.
			if (e.PropertyName == "TotalCount")
			{
				LogCounterNotification lcn = new(nLog.TotalCount);
				WeakReferenceMessenger.Default.Send(new NotificationMessage<LogCounterNotification>(lcn, "logcounterall"));
			}
			if (e.PropertyName == "ErrorCount")
			{
				LogCounterNotification lcn = new(nLog.ErrorCount);
				WeakReferenceMessenger.Default.Send(new NotificationMessage<LogCounterNotification>(lcn, "logcountererr"));
			}
			if (e.PropertyName == "InfoCount")
			{
				LogCounterNotification lcn = new(nLog.InfoCount);
				WeakReferenceMessenger.Default.Send(new NotificationMessage<LogCounterNotification>(lcn, "logcounterinf"));
			}
			if (e.PropertyName == "WarningCount")
			{
				LogCounterNotification lcn = new(nLog.WarningCount);
				WeakReferenceMessenger.Default.Send(new NotificationMessage<LogCounterNotification>(lcn, "logcounterwrn"));
			}
			if (e.PropertyName == "NoticeCount")
			{
				LogCounterNotification lcn = new(nLog.NoticeCount);
				WeakReferenceMessenger.Default.Send(new NotificationMessage<LogCounterNotification>(lcn, "logcounternot"));
			}
			if (e.PropertyName == "VerboseCount")
			{
				LogCounterNotification lcn = new(nLog.VerboseCount);
				WeakReferenceMessenger.Default.Send(new NotificationMessage<LogCounterNotification>(lcn, "logcounterver"));
			}
		}
		
	}
}
