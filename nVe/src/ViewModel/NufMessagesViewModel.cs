/*
 * Collects NUF messages pushed by the node data service into a history of log items and passes
 * each new one on to listeners and to the main view model. The constructor registers a callback
 * that flattens line breaks and converts the integer level. Each message is then stored with a
 * timestamp and its node's name. NufMessageEventArgs carries either a stored log item or a
 * free-standing title, text, level and timeout. GetNufMessagesByName filters the history for one
 * node, optionally keeping messages that have no node.
 */
using nVe.DataServices;
using System;
using System.Collections.Generic;
using System.Globalization;
using VWF;

namespace nVe.ViewModel
{
   public class NufMessageEventArgs : EventArgs
   {
      public LogItem LogItem { get; }
      public string Title { get; }
      public string Message { get; }
      public EnLogLevel Level { get; } = EnLogLevel.NORMAL;

      /// <summary>
      /// Zero when built from a log item; only the four-argument constructor sets a timeout.
      /// </summary>
      public double TimeOutSec { get; }

      public NufMessageEventArgs(string title, LogItem li)
      {
         // Level and message are read from the log item, so it must be present.
         if (li == null) throw new ArgumentNullException("li", "Do not call NufMessageEventArgs with a null logitem");

         Title = title;
         Level = li.Level;
         Message = li.Message; 
         TimeOutSec = 0;
         LogItem = li;
      }

      /// <summary>
      /// Builds arguments without a log item, so LogItem stays null and the caller supplies the
      /// level and timeout.
      /// </summary>
      public NufMessageEventArgs(string title, string msg, EnLogLevel level, double sec)
      {
         Title = title;
         Level = level;
         Message = msg;
         TimeOutSec = sec;
      }
   }

   public class NufMessagesViewModel : NveVMBase
   {
      #region constructor

      // Construct the ViewModel
      public NufMessagesViewModel(INodeDataService nodeData)
      {
         // The service is needed at once to register the callback below, so null is rejected here.
         NodeDataService = nodeData ?? throw new ArgumentNullException("nodeData");
         // Subscribe on NUF messages from server
         NodeDataService.RegisterNUFCallback((uint nid, double d, int n, string msg) =>
         {
            string sMessage = msg;
            // Only the platform's newline sequence is replaced with a space, keeping each stored
            // message on one line.
            if (msg.Contains(Environment.NewLine)) sMessage = msg.Replace(Environment.NewLine, " ");
            AddNufMessage(nid, n, sMessage, d);
         });
      }

      #endregion

      #region Private Fields
      /// <summary>
      /// Grows with every message and is emptied only by ClearNufMessages.
      /// </summary>
      private readonly List<LogItem> _allNufMessages = new();
      private readonly INodeDataService NodeDataService;
      #endregion

      #region Public
      public event EventHandler EventNewNufMessage;
      public event EventHandler EventClearNufViews;

      // events that send all of the args
      private void RaiseNewNufMessageEvent(LogItem logItem)
      {
         // Returns early when nobody subscribes, so no arguments are built.
         if (EventNewNufMessage == null) return;
         // Listeners get an empty title and take level and text from the log item.
         NufMessageEventArgs args = new(string.Empty, logItem);
         EventNewNufMessage.Invoke(this, args);
      }

      private void RaiseClearNufViewsEvent()
      {
         if (EventClearNufViews == null) return;
         EventClearNufViews.Invoke(this, new EventArgs());
      }
      #endregion

      // ListView items are bound to NufMessages, for nuf message views
      public List<LogItem> AllNufMessages => _allNufMessages;

      public void AddNufMessage(uint nid, EnLogLevel logLevel, string msg, double timeout)
      {
         string sNode = string.Empty;
         // Node id 0 leaves the node name empty. GetNufMessagesByName treats such messages as
         // belonging to no node.
         if (nid > 0) sNode = MainViewModel.GetNodeName(nid);
         // The timestamp uses the invariant culture with tenths of a second, so its format does
         // not depend on the user's locale.
         LogItem lit = new(DateTime.Now.ToString("MM/dd/yy HH:mm:ss.f", CultureInfo.InvariantCulture), EnLogType.LOGTYPE_USER, logLevel, msg, sNode);
         AllNufMessages.Add(lit);
         RaiseNewNufMessageEvent(lit);
         // The message is stored first, then listeners are told, then the main view model is asked
         // to show it with the given timeout.
         ShowNufMessage(lit, timeout);
      }

      // Implemented for Node instead of NodeID here
      public List<LogItem> GetNufMessagesByName(string nodeName, bool bIncludeNode0 = true)
      {
         List<LogItem> filtered = new();
         {
            foreach (LogItem li in AllNufMessages)
            {
               // Node names match case-insensitively in the current culture.
               if (String.Equals(li.NodeName, nodeName, StringComparison.CurrentCultureIgnoreCase))
               {
                  filtered.Add(li);
               }
               else if (bIncludeNode0)
               {
                  // Messages without a node are included for every node unless the caller passes
                  // false.
                  if (string.IsNullOrEmpty(li.NodeName)) filtered.Add(li);
               }
            }
         }
         return filtered;
      }

      public void ClearNufMessages()
      {
         // Empties the history only; open views are not told. ClearNufWiews does the opposite.
         AllNufMessages.Clear();
      }

      public void ClearNufWiews()
      {
         // Only notifies the views; the stored history is kept.
         RaiseClearNufViewsEvent();
      }

      private void AddNufMessage(uint nid, int logLevel, string msg, double timeout)
      {
         // Converts the service's integer level to the enum before taking the public path.
         EnLogLevel eLevel = LogItem.GetLevel(logLevel);
         AddNufMessage(nid, eLevel, msg, timeout);
      }

      private static void ShowNufMessage(LogItem li, double dSec)
      {
         // Nothing is shown when there is no main view model.
         ViewModelLocator.Main?.HandleNewNufMessage(li, dSec);
      }

   }
}
