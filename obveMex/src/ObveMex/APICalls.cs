/*
 * Wraps a single shared WCF client so the rest of the program can drive a remote server without
 * handling communication errors. It covers projects, snapshots, run speed, stepping, node files,
 * AT files, data logs, status and log messages. InitializeClient must run first, because every
 * other method reads the static obveMex field it sets. Callers learn of a failure only through the
 * fallback value and ServerNotFoundEvent, so one subscriber can handle lost connections for the
 * whole program. GetReturnCodeString, GetLogValue and GetProjectList use null-conditional access,
 * so with no client they return null without raising the event; the other wrappers throw
 * NullReferenceException inside their try blocks and report it.
 */
using nVe.NveServerReference;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace ObveMex
{
    /// <summary>
    /// Thin wrapper over the WCF client. Every call catches any exception, raises
    /// ServerNotFoundEvent and returns a fallback value. Server faults and unreachable servers look
    /// the same to callers.
    /// </summary>
    internal static class APICalls
    {
        /// <summary>
        /// The one client shared by every method. It is null until InitializeClient runs and is
        /// replaced, not mutated, on each later InitializeClient call.
        /// </summary>
        private static NveServiceClient obveMex;

        /// <summary>
        /// Raised once per failed call, on the thread that made the call, so five calls in a row
        /// against a dead server raise it five times.
        /// </summary>
        internal static event Action ServerNotFoundEvent;

        /// <summary>
        /// Disposes any earlier client before replacing it, so switching servers does not leave a
        /// channel open. Calls made before this method is called hit a null client, which the catch
        /// blocks turn into ServerNotFoundEvent.
        /// </summary>
        internal static void InitializeClient(string serverIp)
        {
            // Close can throw when the channel is faulted. Abort then tears it down without the
            // graceful close, so the old client is never left half open.
            try
            {
                obveMex?.Close();
            }
            catch
            {
                obveMex.Abort();
            }

            var binding = new BasicHttpBinding();
            // Buffer, message, string and array limits are all set to 10,000,000 bytes. Responses
            // such as data log downloads larger than this fail and are reported as server not
            // found.
            binding.MaxBufferSize = 10000000;
            // The pool size is 512 * 1024 = 524,288 bytes, unlike the 10,000,000 limits around it.
            binding.MaxBufferPoolSize = 512 * 1024;
            binding.MaxReceivedMessageSize = 10000000;
            // Limits nesting depth and the bytes read per step when parsing incoming XML; a reply
            // deeper than 128 levels is rejected and ends up in a catch block.
            binding.ReaderQuotas.MaxDepth = 128;
            binding.ReaderQuotas.MaxStringContentLength = 10000000;
            binding.ReaderQuotas.MaxArrayLength = 10000000;
            binding.ReaderQuotas.MaxBytesPerRead = 4096;
            binding.ReaderQuotas.MaxNameTableCharCount = 10000000;
            // The port and service path are fixed; only the host part comes from serverIp.
            var endpointAddress = new EndpointAddress("http://" + serverIp + ":8733/Design_Time_Addresses/NveServer/ServiceNve/");
            // Constructing the client does not contact the server. An unreachable host shows up
            // only when a later call throws.
            obveMex = new NveServiceClient(binding, endpointAddress);
        }

        /// <summary>
        /// This is the server-side initialization call and needs InitializeClient to have run
        /// first.
        /// </summary>
        internal static VWF.RET_CODE Initialize()
        {
            // NOT_CONNECTED is returned when the call throws. The same default is used by every
            // RET_CODE wrapper below.
            var result = VWF.RET_CODE.NOT_CONNECTED;
            try
            {
                result = obveMex.Initialize();
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        /// <summary>
        /// The three ref values are passed through to the server call; on success they hold
        /// whatever the server sends back.
        /// </summary>
        internal static VWF.RET_CODE OpenProject(ref int projectIndex, ref string projectName, ref string projectDescription)
        {
            var result = VWF.RET_CODE.NOT_CONNECTED;
            try
            {
                result = obveMex.OpenProject(ref projectIndex, ref projectName, ref projectDescription);
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        internal static VWF.RET_CODE RunProject()
        {
            var result = VWF.RET_CODE.NOT_CONNECTED;
            try
            {
                result = obveMex.RunProject();
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        internal static VWF.RET_CODE CloseProject()
        {
            var result = VWF.RET_CODE.NOT_CONNECTED;
            try
            {
                result = obveMex.CloseProject();
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        internal static VWF.RET_CODE StopProject()
        {
            var result = VWF.RET_CODE.NOT_CONNECTED;
            try
            {
                result = obveMex.StopProject();
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        internal static VWF.RET_CODE SaveSnapshot(String snapshotName)
        {
            var result = VWF.RET_CODE.NOT_CONNECTED;
            try
            {
                result = obveMex.SaveSnapshot(snapshotName);
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        internal static VWF.RET_CODE LoadSnapshot(String snapshotName)
        {
            var result = VWF.RET_CODE.NOT_CONNECTED;
            try
            {
                result = obveMex.LoadSnapshot(snapshotName);
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        internal static VWF.RET_CODE SetRunSpeed(int speedIndex)
        {
            var result = VWF.RET_CODE.NOT_CONNECTED;
            try
            {
                result = obveMex.SetRunSpeed(speedIndex);
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        /// <summary>
        /// Returns nothing, so the raised event is the only sign that the server could not be
        /// reached.
        /// </summary>
        internal static void ConnectionTest()
        {
            try
            {
                obveMex.ConnectionTest();
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
        }

        /// <summary>
        /// speedIndex is unsigned here, while SetRunSpeed takes an int.
        /// </summary>
        internal static VWF.RET_CODE GetRunSpeed(ref UInt32 speedIndex)
        {
            var result = VWF.RET_CODE.NOT_CONNECTED;
            try
            {
                result = obveMex.GetRunSpeed(ref speedIndex);
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        internal static VWF.RET_CODE SingleStep(int mSeconds)
        {
            var result = VWF.RET_CODE.NOT_CONNECTED;
            try
            {
                result = obveMex.SingleStep(mSeconds);
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        internal static VWF.RET_CODE PauseProject()
        {
            var result = VWF.RET_CODE.NOT_CONNECTED;
            try
            {
                result = obveMex.PauseProject();
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        internal static string GetProjectName()
        {
            var result = string.Empty;
            try
            {
                result = obveMex.GetProjectName();
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        /// <summary>
        /// Returns NveStatus.NOT_CONNECTED if the call throws.
        /// </summary>
        internal static VWF.NveStatus GetStatus()
        {
            var result = VWF.NveStatus.NOT_CONNECTED;
            try
            {
                result = obveMex.GetStatus();
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        /// <summary>
        /// Returns null when the status has no entry in StatusDictionary.
        /// </summary>
        internal static string GetProjectStatusString(VWF.NveStatus status)
        {
            string result;
            VWF.ProjectStatus.StatusDictionary.TryGetValue(status, out result);
            return result;
        }

        internal static VWF.NveStatus GetAtStatus()
        {
            // On failure this reports AT_NOT_RUNNING rather than NOT_CONNECTED, unlike GetStatus.
            var result = VWF.NveStatus.AT_NOT_RUNNING;
            try
            {
                result = obveMex.GetAtStatus();
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        /// <summary>
        /// The whole file goes to the server as one byte array in a single message.
        /// </summary>
        internal static VWF.RET_CODE UpdateNodeFile(byte[] fileInBytes, int index)
        {
            var result = VWF.RET_CODE.NOT_CONNECTED;
            try
            {
                result = obveMex.UpdateNodeFile(fileInBytes, index);
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        // get GAP node names
        internal static Dictionary<string, int> GetGAPNodes()
        {
            // The empty dictionary is only the fallback. On success the server's dictionary
            // replaces it, so callers get whatever instance the server call returns.
            var result = new Dictionary<string, int>();

            try
            {
                result = obveMex.GetGAPNodes();
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }

            return result;
        }

        // get GUI model nodes
        internal static Dictionary<string, int> GetModelNodes()
        {
            var result = new Dictionary<string, int>();

            try
            {
                result = obveMex.GetModelNodes();
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }

            return result;
        }

        // get at file names
        internal static List<string> GetATFiles()
        {
            var result = new List<string>();

            try
            {
                // ToList copies the returned array into a new list. A null array makes ToList
                // throw, which is caught and reported, leaving the empty list.
                result = obveMex.GetATFiles().ToList();
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }

            return result;
        }

        // run at file
        internal static VWF.RET_CODE RunATFile(int index)
        {
            var result = VWF.RET_CODE.NOT_CONNECTED;
            try
            {
                result = obveMex.RunATFile(index);
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        // stop at
        internal static VWF.RET_CODE StopAT()
        {
            VWF.RET_CODE result = VWF.RET_CODE.NOT_CONNECTED;
            try
            {
                result = obveMex.StopAT();
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        // get data log files
        internal static VWF.RET_CODE GetDataLogFiles(uint nodeId, ref Dictionary<string, string> dataLogs)
        {
            var result = VWF.RET_CODE.NOT_CONNECTED;
            try
            {
                // dataLogs is assigned only when the call returns, so on failure the caller's
                // dictionary is left as it was.
                dataLogs = obveMex.GetDataLogFiles(nodeId);
                // OK is set locally because the server call returns the dictionary, not a
                // RET_CODE.
                result = VWF.RET_CODE.OK;
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        // download data log files
        internal static byte[] RetrieveDataLogFile(string dataLogFullPath)
        {
            // With the default text encoding the bytes travel as base64, which adds a third. With
            // the 10,000,000 byte message limit, a file of about 7,500,000 bytes or more
            // (10,000,000 × 3 / 4) fails and yields null.
            try
            {
                return obveMex.RetrieveDataLog(dataLogFullPath);
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            // Callers must check for null before using the result.
            return null;
        }

        /// <summary>
        /// Returns 0 on failure, which cannot be told apart from a real 0.
        /// </summary>
        internal static double GetRealTimePct()
        {
            double realTimePct = 0;
            try
            {
                realTimePct = obveMex.GetRealTimePct();
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return realTimePct;
        }

        internal static double GetTime()
        {
            double time = 0;
            try
            {
                time = obveMex.GetTime();
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return time;
        }

        internal static string GetReturnCodeString(VWF.RET_CODE retCode)
        {
            string retString = string.Empty;
            try
            {
                // With no client, the null-conditional access sets retString to null rather than
                // leaving string.Empty, and no event is raised.
                retString = obveMex?.GetReturnCodeString(retCode);
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return retString;
        }

        /// <summary>
        /// Returns null when there is no client or the server reports no entry. numRemaining is
        /// updated by the server call. The message text is the time, a space, then the value.
        /// </summary>
        internal static VWF.LogItem GetLogValue(ref int numRemaining)
        {
            VWF.LogItem logResult = null;

            string wTime, value;
            int level;
            string invokerName;

            try
            {
                // Skipping the call when there is no client keeps polling loops from raising
                // ServerNotFoundEvent before InitializeClient has run.
                if (obveMex != null)
                {
                    if (obveMex.GetLogValue(ref numRemaining, out wTime, out value, out level, out invokerName))
                    {
                        // level is cast without a range check, so a value outside EnLogLevel's
                        // members is kept as that bare number. A time of T and a value of V give
                        // the message "T V".
                        logResult = new VWF.LogItem(wTime + " " + value, VWF.EnLogType.msg, (VWF.EnLogLevel)level, invokerName);
                    }
                }
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return logResult;
        }

        internal static List<string> GetProjectList()
        {
            var result = new List<string>();
            try
            {
                // With no client the whole expression is null, so null is returned. A null array
                // from the server makes ToList throw, which raises the event and keeps the empty
                // list.
                result = obveMex?.GetProjectList().ToList();
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
            return result;
        }

        /// <summary>
        /// Only tells the server to uninitialize. The client is neither closed nor cleared, so
        /// later calls still go to the same endpoint until InitializeClient replaces it.
        /// </summary>
        internal static void Uninitialize()
        {
            try
            {
                obveMex.Uninitialize();
            }
            catch
            {
                ServerNotFoundEvent?.Invoke();
            }
        }
    }
}
