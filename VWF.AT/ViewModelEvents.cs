using System;
using System.Threading;
using VWF.AT.Commands;

namespace VWF.AT
{
    /// <summary>
    /// How the engine reaches the user interface: the view model subscribes, the runner raises.
    /// Raised from the run thread, each call is passed to the thread that started the run (the
    /// UI thread), or made directly when there is none.
    /// </summary>
    public static class ViewModelEvents
    {
        /// <summary>
        /// Set by ScriptRunner.StartRunning from the caller's thread.
        /// </summary>
        public static SynchronizationContext Context { get; set; }

        public static event Func<string, bool> ShowScriptDoneBoxEvent;
        public static event Action<string> ResetStatusForTabEvent;
        public static event Func<string, string, bool> ShowReplaceStringDialogEvent;
        public static event Func<ScriptParser.FileUpdateType> UpdateFileFormatEvent;
        public static event Action<string, string> ShowOkErrorDialogEvent;
        public static event Func<string, string, bool> ShowYesNoDialogEvent;
        public static event Action<string, string> ShowOkDialogEvent;
        public static event Func<string, string> ShowUserEntryEvent;
        public static event Action<string, string, string, CommandList, bool, bool> SetCommandVecForNewTabEvent;
        public static event Action<string> RequestShowELog;
        public static event Action<Config.ViewRowDetails> RequestViewRowDetails;
        public static event Action<ATLogItem> RequestUpdateLog;
        public static event Action<Config.ScriptStatus> RequestSetScriptStatus;
        public static event Action<bool> RequestSetSRRunning;
        public static event Action<bool> RequestStopHelper;
        public static event Action<string> RequestCloseTab;

        static T OnUi<T>(Func<T> f)
        {
            var ctx = Context;
            if (ctx == null || ctx == SynchronizationContext.Current) { return f(); }
            T result = default;
            ctx.Send(_ => result = f(), null);
            return result;
        }

        static void OnUi(Action a) => OnUi(() => { a(); return true; });

        public static bool ShowScriptDoneBox(string message) => ShowScriptDoneBoxEvent == null || OnUi(() => ShowScriptDoneBoxEvent(message));
        public static void ResetStatusForTab(string tabName) => OnUi(() => ResetStatusForTabEvent?.Invoke(tabName));
        public static bool ShowReplaceStringDialog(string original, string replacement) =>
            ShowReplaceStringDialogEvent != null && OnUi(() => ShowReplaceStringDialogEvent(original, replacement));

        /// <summary>
        /// With nobody to ask (headless), older files are updated in memory only.
        /// </summary>
        public static ScriptParser.FileUpdateType UpdateFileFormat() =>
            UpdateFileFormatEvent == null ? ScriptParser.FileUpdateType.FILEUPDATE_NONE : OnUi(() => UpdateFileFormatEvent());

        public static void ShowOkErrorDialog(string title, string message) => OnUi(() => ShowOkErrorDialogEvent?.Invoke(title, message));
        public static bool ShowYesNoDialog(string title, string message) => ShowYesNoDialogEvent != null && OnUi(() => ShowYesNoDialogEvent(title, message));
        public static void ShowOkDialog(string title, string message) => OnUi(() => ShowOkDialogEvent?.Invoke(title, message));

        /// <summary>
        /// With no user interface the entry is "NO ENTRY", as for a cancelled dialog.
        /// </summary>
        public static string ShowUserEntry(string prompt) => ShowUserEntryEvent == null ? "NO ENTRY" : OnUi(() => ShowUserEntryEvent(prompt));

        public static void SetCommandVecForNewTab(string tabName, string directoryName, string fullName, CommandList cl, bool dirty, bool subroutine) =>
            OnUi(() => SetCommandVecForNewTabEvent?.Invoke(tabName, directoryName, fullName, cl, dirty, subroutine));

        public static void ShowELog(string message) => OnUi(() => RequestShowELog?.Invoke(message));
        public static void ViewRowDetails(Config.ViewRowDetails details) => OnUi(() => RequestViewRowDetails?.Invoke(details));
        public static void UpdateLog(ATLogItem item) => OnUi(() => RequestUpdateLog?.Invoke(item));
        public static void SetScriptStatus(Config.ScriptStatus status) => OnUi(() => RequestSetScriptStatus?.Invoke(status));
        public static void SetSRRunning(bool running) => OnUi(() => RequestSetSRRunning?.Invoke(running));
        public static void StopHelper(bool showDialog) => OnUi(() => RequestStopHelper?.Invoke(showDialog));
        public static void CloseTab(string tabName) => OnUi(() => RequestCloseTab?.Invoke(tabName));
    }
}
