using System;
using System.Collections.Generic;
using nVe.Utils;
using VWF;

namespace nVe.DataServices
{
	/// <summary>
	/// The nVe log: messages written by the program and the log list read back for the Logs view.
	/// </summary>
	public interface ILogDataService
	{
		void GetNewLogList(EnLogLevel level, Action<List<LogItem>, NveException> callback);
		void LogMessage(EnLogType type, EnLogLevel level, string msg);
	}
}
