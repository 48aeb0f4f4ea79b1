using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using nVe.DataServices;
using nVe.ViewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using VWF;
using VWF_Common = VWF.VWF_Common;
using VWF.AT;
using VWF.AT.Commands;
using VWF.AT.Config;

namespace nVe.Utils
{
    /// <summary>
    /// Public interface to Netsim's external API
    /// </summary>
    /// <remarks>This class provides the public API.  All methods are proxies to the main API object</remarks>
    public static class PublicAPI
    {

        /// <summary>
        /// One shared instance holds the session state (log queue, project path, project name).
        /// Calls that need that state go through it; the others go to static members.
        /// </summary>
        private static readonly API privateApi = new API();

        /// <summary>
        /// Initializes the API interface.  Must be called before any other API functions are called
        /// </summary>
        /// <returns>RET_CODE: Function return code</returns>
        public static RET_CODE Initialize()
        {
            // Must run before GetLogValue can return anything, because it creates the log queue
            // and starts polling the log file.
            return privateApi.Initialize();
        }

        /// <summary>
        /// Do not call this method.  It is here for internal employment for nVe when legacy nVe is running
        /// </summary>
        public static void ReInit()
        {
            API.ReInit();
        }

        /// <summary>
        /// Loads the specified project.  Project must have an absolute path
        /// </summary>
        /// <param name="projectWithPath">Full path to project file</param>
        /// <param name="projectName">Name of the Loaded project</param>
        /// <param name="projectDescription">Projet description of loaded project</param>
        /// <returns>RET_CODE: Function return code</returns>
        public static RET_CODE OpenProject(string projectWithPath, ref string projectName, ref string projectDescription)
        {
            // Also records the project path that GetATFiles and RunATFile resolve the AT folder
            // against.
            return privateApi.OpenProject(projectWithPath, ref projectName, ref projectDescription);
        }

        /// <summary>
        /// Tests whether simulation is hung (i.e.Stuck loading)
        /// </summary>
        /// <returns></returns>
        public static bool SimulationHung()
        {
            return API.SimulationHung();
        }


        /// <summary>
        /// Runs the already loaded project (eventually)
        /// </summary>
        /// <returns>RET_CODE: Function return code</returns>
        public static RET_CODE RunProject()
        {
            return API.RunProject();
        }

        /// <summary>
        /// Closes the project and allows another one to be opened.  
        /// This method makes it safe to allow the public API consumer end their session without forcing an exit form the application
        /// </summary>
        /// <returns>Closes the currently running project</returns>
        public static RET_CODE CloseProject()
        {
            return API.CloseProject();
        }

        /// <summary>
        /// Save a snapshot of the simulation in memory
        /// </summary>
        /// <param name="snapshotName"></param>
        /// <returns></returns>
        public static RET_CODE SaveSnapshot(string snapshotName)
        {
            return API.SaveSnapshot(snapshotName);
        }

        /// <summary>
        /// Loads the snapshot in memory
        /// </summary>
        /// <param name="snapshotName"></param>
        /// <returns></returns>
        public static RET_CODE LoadSnapshot(string snapshotName)
        {
            return API.LoadSnapshot(snapshotName);
        }

        /// <summary>
        /// Set the speed index for game clock
        /// </summary>
        /// <param name="speedIndex"></param>
        /// <returns></returns>
        public static RET_CODE SetRunSpeed(int speedIndex)
        {
            return API.SetRunSpeed(speedIndex);
        }

        /// <summary>
        /// speedIndex is left untouched when the call fails.
        /// </summary>
        public static RET_CODE GetRunSpeed(ref uint speedIndex)
        {
            return API.GetRunSpeed(ref speedIndex);
        }

        /// <summary>
        /// Single step the game clock
        /// </summary>
        /// <param name="mSeconds"></param>
        /// <returns></returns>
        public static RET_CODE SingleStep(int mSeconds)
        {
            return API.SingleStep(mSeconds);
        }

        /// <summary>
        /// Pause the project
        /// </summary>
        /// <returns></returns>
        public static RET_CODE PauseProject()
        {
            return API.PauseProject();
        }

        /// <summary>
        /// Stop the currently running project
        /// </summary>
        /// <returns></returns>
        public static RET_CODE StopProject()
        {
            return API.StopProject();
        }

        /// <summary>
        /// Name of project loaded for use by NetSim
        /// </summary>
        /// <returns>Name of currently loaded project</returns>
        public static string GetProjectName()
        {
            // Empty until OpenProject has run on the shared instance. After that it holds the name
            // the view model reported during that call.
            return privateApi.ProjectName;
        }

        /// <summary>
        /// Current status of the nVe instance.
        /// </summary>
        /// <returns></returns>
        public static NveStatus GetStatus()
        {
            return API.GetStatus();
        }

        /// <summary>
        /// Returns the status of the AT thread
        /// </summary>
        public static NveStatus GetAtStatus()
        {
            return API.GetAtStatus();
        }

        /// <summary>
        /// Updates a node file
        /// </summary>
        /// <param name="fileInBytes">Updated file in byte format</param>
        /// <param name="index">Index of file in the order they were extracted.  See GetGAPNodes()</param>
        /// <returns> RET_CODE: Function return code</returns>
        /// <remarks>This method does not perform any business logic checks</remarks>
        public static RET_CODE UpdateNodeFile(Byte[] fileInBytes, int index)
        {
            return API.UpdateNodeFile(fileInBytes, index);
        }

        /// <summary>
        /// Retrieves a datalog from NetSim
        /// </summary>
        /// <param name="datalogWithPath"></param>
        /// <returns>Datalog in bytes</returns>
        public static byte[] RetrieveDataLog(string datalogWithPath)
        {
            return API.RetrieveDataLog(datalogWithPath);
        }

        /// <summary>
        /// Returns list of raw node names and ids from NetSim.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, int> GetGAPNodes()
        {
            return API.GetGAPNodes();
        }

        /// <summary>
        /// Returns a collection of the datalogs known to the project
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        /// <remarks>This method returns a name, path dictionary of data log files</remarks>
        public static Dictionary<string, string> GetDataLogFiles(uint nodeId)
        {
            return API.GetDataLogFiles(nodeId);
        }

        /// <summary>
        /// Returns list of model names and ids from NetSim
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, int> GetModelNodes()
        {
            return API.GetModelNodes();
        }

        /// <summary>
        /// Returns a list of AT files
        /// </summary>
        /// <returns></returns>
        public static List<string> GetATFiles()
        {
            // The order of this list defines the indices RunATFile accepts.
            return privateApi.GetATFiles();
        }

        /// <summary>
        /// Executes an autotuning file based on its position in the list.  List of AT files can be retrieved with GetATFiles()
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static RET_CODE RunATFile(int index)
        {
            return privateApi.RunATFile(index);
        }

        /// <summary>
        /// Executes the specified AT file (absolute path)
        /// </summary>
        /// <param name="fileWithPath"></param>
        /// <returns></returns>
        public static RET_CODE RunAT(string fileWithPath)
        {
            // Unlike RunATFile, this takes a path directly and does not depend on the stored
            // project path.
            return API.RunAt(fileWithPath);
        }

        /// <summary>
        /// Stops the actively running AT file
        /// </summary>
        /// <returns></returns>
        public static RET_CODE StopAT()
        {
            return API.StopAt();
        }

        /// <summary>
        /// Percentage game clock is running at. This is equal to the percentage the speed setting is in Run/Play mode and 100% in initialization mode
        /// </summary>
        /// <returns></returns>
        public static double GetRealTimePct()
        {
            return API.GetRealTimePct();
        }

        /// <summary>
        /// Returns the current simulation time
        /// </summary>
        /// <returns></returns>
        public static double GetTime()
        {
            return API.GetTime();
        }

        /// <summary>
        /// Returns a string version of a return code
        /// </summary>
        /// <param name="retCode"></param>
        /// <returns></returns>
        public static string GetReturnCodeString(VWF.RET_CODE retCode)
        {
            return API.GetReturnCodeString(retCode);
        }

        /// <summary>
        /// Returns a string version of the nVe status enum
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static string GetProjectStatusString(NveStatus status)
        {
            return API.GetProjectStatusString(status);
        }

        /// <summary>
        ///  Retrieve the next log message.
        /// </summary>
        /// <param name="numRemaining"></param>
        /// <param name="date"></param>
        /// <param name="time"></param>
        /// <param name="logLevel"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool GetLogValue(ref int numRemaining, out string date, out string time, out int logLevel, out string message)
        {
            // Before Initialize this returns false with numRemaining set to 0.
            return privateApi.GetLogValue(ref numRemaining, out date, out time, out logLevel, out message);
        }

        /// <summary>
        /// Shut down loaded project and end the nVe process
        /// </summary>
        public static void Uninitialize()
        {
            API.Uninitialize();
        }

        /// <summary>
        /// Private implementation of the API
        /// </summary>
        private class API
        {
            /// <summary>
            /// Log levels supported by the Log system
            /// </summary>
            private enum EnLogLevel
            {
                nLOG_NONE = 0,
                nLOG_ALERT = 1,
                nLOG_CRITICAL = 2,
                nLOG_ERROR = 3,
                nLOG_WARNING = 4,
                nLOG_NOTICE = 5,
                nLOG_INFO = 6,
                nLOG_VERBOSE = 7,
                nLOG_UNDEF = 999
            }

            /// <summary>
            /// The project name loaded in NetSim
            /// </summary>
            public string ProjectName { get; private set; } = string.Empty;

            /// <summary>
            /// Returns project states as strings
            /// </summary>
            /// <param name="status"></param>
            /// <returns></returns>
            internal static string GetProjectStatusString(NveStatus status)
            {
                string statString;
                // TryGetValue leaves statString null for a status missing from the dictionary, so
                // callers can receive null.
                ProjectStatus.StatusDictionary.TryGetValue(status, out statString);
                return statString;
            }

            /// <summary>
            /// Returns the return code as a string
            /// </summary>
            /// <param name="retCode"></param>
            /// <returns></returns>
            internal static string GetReturnCodeString(RET_CODE retCode)
            {
                string retString;

                // Any code without a case here maps to "Error" through the default branch.
                switch (retCode)
                {
                    case RET_CODE.RC_OK: // = 0,
                        retString = "OK";
                        break;

                    case RET_CODE.RC_NOT_VALID_WHEN_RUNNING: // = 1,
                        retString = "Not valid when the project is loading, running or stopping";
                        break;

                    case RET_CODE.RC_NOT_VALID_WHEN_LOADING: // = 2,
                        retString = "Not valid when the project is loading";
                        break;

                    case RET_CODE.RC_NOT_VALID_WHEN_STOPPING: // = 3,
                        retString = "Not valid when the project is stopping";
                        break;

                    case RET_CODE.RC_NOT_VALID_WHEN_INITIALIZED: // = 4,
                        retString = "Not valid when the project is loaded";
                        break;

                    case RET_CODE.RC_CMD_NOT_VALID_BEFORE_INITIALIZE: // = 5,
                        retString = "Not valid before Initialize() is called";
                        break;

                    case RET_CODE.RC_NOT_VALID_WHEN_ALREADY_INITIALIZED: // = 6,
                        retString = "Not valid when already initialized";
                        break;

                    case RET_CODE.RC_PARM_MISSING: // = 7,
                        retString = "Parameter for the command is missing";
                        break;

                    case RET_CODE.RC_PARM_INVALID: // = 8,
                        retString = "Invalid value for the parameter";
                        break;

                    case RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED: // = 9,
                        retString = "Not valid when a project is not loaded";
                        break;

                    case RET_CODE.RC_NOT_SUCCESSFUL: // = 11,
                        retString = "Not successful";
                        break;

                    case RET_CODE.RC_NOT_VALID_WHEN_NO_PROJECT_IS_OPEN: // = 10,
                        retString = "Not valid when a project is not open";
                        break;

                    case RET_CODE.RC_NETSIM_EXE_RUNNING: // = 12,
                        retString = "You must close all instances of NetSim to use this API";
                        break;

                    case RET_CODE.RC_CONFIGEDITOR_EXE_RUNNING: // = 14,
                        retString = "You must close all instances of ce.exe to use this API";
                        break;

                    case RET_CODE.RC_SIMULATION_HUNG:
                        retString = "A simulation is hung. Go to Task Manager and kill the model and ce.exes";
                        break;

                    case RET_CODE.RC_PROJECT_NOT_STARTED: // = 15,
                        retString = "Project is open but not running";
                        break;

                    case RET_CODE.RC_PROJECT_INDEX_INVALID: // = 16,
                        retString = "Invalid Project Index";
                        break;

                    default:
                        retString = "Error";
                        break;
                }
                return retString;
            }

            /// <summary>
            /// Log messages
            /// </summary>
            private List<string> LogMessages { get; set; }

            /// <summary>
            /// Timer for log refresh
            /// </summary>
            private DispatcherTimer FormUpdateTimer { get; set; }

            /// <summary>
            /// Name of the log file
            /// </summary>
            private string LogFile { get; set; }

            /// <summary>
            /// Number of lines in log file
            /// </summary>
            private int LogLineCount { get; set; }

            /// <summary>
            /// Project name with path
            /// </summary>
            private string ProjectNameWithPath { get; set; }

            /// <summary>
            /// Node data service
            /// </summary>
            private NodeDataService NDS { get; set; }

            /// <summary>
            /// Resets the API
            /// </summary>
            internal static void ReInit()
            {

            }

            /// <summary>
            /// Initializes the public API
            /// </summary>
            /// <returns>Result of API call</returns>
            internal RET_CODE Initialize()
            {
                // Nothing below changes ret, so Initialize always returns RC_OK.
                RET_CODE ret = RET_CODE.RC_OK;
                // The queue must exist before the timer starts, because each tick appends to it.
                LogMessages = new List<string>();
                string commonAppData = VWF.NveDataConst.NveAppDataLocation;
                LogFile = Path.Combine(commonAppData, "nVe.log");
                var vm = ViewModelLocator.Main;
                // NDS must be set before MonitorConnectedNodes, which registers all its callbacks
                // on it.
                NDS = vm.GetNDS();
                MonitorConnectedNodes();
                // Polls the log file every 250 ms.
                InitLogRefreshTimer(250);
                return ret;
            }

            /// <summary>
            /// Opens the desired project
            /// </summary>
            /// <param name="projectWithPath">File with full path</param>
            /// <param name="projectDescription">Out - Project description</param>
            /// <returns>Result of API call</returns>
            internal RET_CODE OpenProject(string projectWithPath, ref string projectName, ref string projectDescription)
            {
                this.ProjectNameWithPath = projectWithPath;
                RET_CODE ret = RET_CODE.RC_OK;

                MainViewModel instance = ViewModelLocator.Main;

                // When the command cannot execute, nothing is opened and ret stays RC_OK. The
                // status check below is the only guard.
                if (instance.OpenProjectCommand.CanExecute(ProjectNameWithPath))
                {
                    instance.OpenProjectCommand.Execute(ProjectNameWithPath);
                }

                // Checked after the open. This relies on NveStatus values being ordered, with the
                // states past INITIALIZING comparing greater.
                if (NativeMethodAccessors.GetNveStatus() > NveStatus.INITIALIZING)
                {
                    NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.RC_NOT_VALID_WHEN_RUNNING));
                    ret = RET_CODE.RC_NOT_VALID_WHEN_RUNNING;
                }

                // Name and description are filled in from the view model's current project info
                // whatever ret is.
                var projectInfo = instance.GetProjectInfo();
                projectName = projectInfo.Name;
                this.ProjectName = projectName;
                projectDescription = projectInfo.Description;

                return ret;
            }

            /// <summary>
            /// Determines if simulation is hung. Very quick call.  Use sparingly
            /// </summary>
            /// <returns></returns>
            internal static bool SimulationHung()
            {
                return NativeMethodAccessors.SimulationHung();
            }

            /// <summary>
            /// Stops the project, but does not close it, leaving the project in initializing mode
            /// </summary>
            /// <returns></returns>
            internal static RET_CODE StopProject()
            {
                RET_CODE ret = RET_CODE.RC_OK;
                MainViewModel instance = ViewModelLocator.Main;
                // Only a RUNNING project can be stopped. INITIALIZING and every other state return
                // RC_NOT_VALID_WHEN_NOT_LOADED.
                if (NativeMethodAccessors.GetNveStatus() != NveStatus.RUNNING)
                {
                    NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED));
                    ret = RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED;
                }
                else
                {
                    instance.ShutdownProject();
                }
                return ret;
            }

            /// <summary>
            /// Runs the project
            /// </summary>
            /// <returns>Result of call</returns>
            internal static RET_CODE RunProject()
            {
                RET_CODE ret = RET_CODE.RC_OK;
                MainViewModel instance = ViewModelLocator.Main;
                // Each branch reads the status afresh from the native side.
                if (NativeMethodAccessors.GetNveStatus() == NveStatus.INITIALIZING)
                {
                    // Starts the run only when nothing is loaded or loading yet and a project is
                    // open. If RunCommand cannot execute, the result is still RC_OK.
                    if (!instance.IsProjectLoadedOrLoading() && MainViewModel.IsProjectOpen())
                    {
                        if (instance.RunCommand.CanExecute(null))
                        {
                            instance.RunCommand.Execute(null);
                        }
                    }
                    else
                    {
                        NativeMethodAccessors.NLogE("Couldn't load the project");
                        ret = RET_CODE.RC_NOT_SUCCESSFUL;
                    }
                }
                else if (NativeMethodAccessors.GetNveStatus() == NveStatus.RUNNING)
                {
                    // Already running: the native call is used directly instead of the view model
                    // command.
                    if (!NativeMethodAccessors.GoToRun(0))
                    {
                        NativeMethodAccessors.NLogE("Couldn't put the project into run mode");
                        ret = RET_CODE.RC_NOT_SUCCESSFUL;
                    }
                }
                else if (NativeMethodAccessors.GetNveStatus() == NveStatus.LOADED)
                {
                    // A LOADED status is reported as RC_NOT_VALID_WHEN_LOADING.
                    NativeMethodAccessors.NLogE("Already loading");
                    ret = RET_CODE.RC_NOT_VALID_WHEN_LOADING;
                }
                else
                {
                    NativeMethodAccessors.NLogE("No project is open");
                    ret = RET_CODE.RC_NOT_VALID_WHEN_NO_PROJECT_IS_OPEN;
                }
                return ret;
            }

            /// <summary>
            /// Closes the currently running project
            /// This method makes it safe to allow the public API consumer end their session without forcing an exit form the application
            /// </summary>
            /// <returns>Closes the currently running project</returns>
            internal static RET_CODE CloseProject()
            {
                RET_CODE ret = RET_CODE.RC_OK;
                MainViewModel vm = ViewModelLocator.Main;
                // Any status from INITIALIZING upward counts as an open project.
                if (NativeMethodAccessors.GetNveStatus() >= NveStatus.INITIALIZING)
                {
                    // If the command cannot execute, nothing closes and RC_OK is still returned.
                    if (vm.CloseProjectCommand.CanExecute(null))
                    {
                        vm.CloseProjectCommand.Execute(null);
                    }
                }
                else
                {
                    ret = RET_CODE.RC_NOT_VALID_WHEN_NO_PROJECT_IS_OPEN;
                    NativeMethodAccessors.NLogE("No projects are currently open.");
                }

                return ret;
            }

            /// <summary>
            /// Save a snapshot of the running simulation in memory
            /// </summary>
            /// <param name="snapshotName"></param>
            /// <returns></returns>
            internal static RET_CODE SaveSnapshot(string snapshotName)
            {
                RET_CODE ret = RET_CODE.RC_OK;
                MainViewModel vm = ViewModelLocator.Main;
                // Only RUNNING is accepted; every other state fails with
                // RC_NOT_VALID_WHEN_NOT_LOADED.
                if (NativeMethodAccessors.GetNveStatus() == NveStatus.RUNNING)
                {
                    // The command's CanExecute gates the call, but the named save goes through
                    // SaveSnapAPI rather than executing the command. When CanExecute is false,
                    // nothing is saved and RC_OK is returned.
                    if (vm.SaveSnapCommand.CanExecute(null))
                    {
                        vm.SaveSnapAPI(snapshotName);
                    }
                }
                else
                {
                    NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED));
                    ret = RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED;
                }

                return ret;
            }

            /// <summary>
            /// Load a snapshot of a simulation.  Will only work if the simulation was running
            /// </summary>
            /// <param name="snapshotName"></param>
            /// <returns></returns>
            internal static RET_CODE LoadSnapshot(string snapshotName)
            {
                RET_CODE ret = RET_CODE.RC_OK;
                MainViewModel vm = ViewModelLocator.Main;
                if (NativeMethodAccessors.GetNveStatus() == NveStatus.RUNNING)
                {
                    // As with saving, CanExecute gates the call and RestoreSnapAPI does the named
                    // restore. A rejected CanExecute still returns RC_OK.
                    if (vm.RestoreSnapCommand.CanExecute(null))
                    {
                        vm.RestoreSnapAPI(snapshotName);
                    }
                }
                else
                {
                    NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED));
                    ret = RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED;
                }

                return ret;
            }


            /// <summary>
            /// Sets the speed at which the simulation runs
            /// </summary>
            /// <param name="speedIndex">Index into the CESpeed enum</param>
            /// <returns></returns>
            internal static RET_CODE SetRunSpeed(int speedIndex)
            {
                RET_CODE ret = RET_CODE.RC_OK;
                MainViewModel vm = ViewModelLocator.Main;
                if (NativeMethodAccessors.GetNveStatus() == NveStatus.RUNNING)
                {
                    // Callers must pass a defined CESpeed value, because the cast itself does not
                    // check the range.
                    vm.RunSpeedEnumValue = (VWF_Common.CESpeed)speedIndex;
                }
                else
                {
                    NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED));
                    ret = RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED;
                }
                return ret;
            }

            /// <summary>
            /// Gets the current speed of the project
            /// </summary>
            /// <param name="speedIndex">Valid values: 0 - 1,2,5,10,45,90 100PCT 2-10 %  45-90%</param>
            /// <returns></returns>
            internal static RET_CODE GetRunSpeed(ref uint speedIndex)
            {
                RET_CODE ret = RET_CODE.RC_OK;
                MainViewModel vm = ViewModelLocator.Main;
                // Valid in every state except NOT_INITIALIZED, so the view model's last speed is
                // returned even when no project is running.
                if (NativeMethodAccessors.GetNveStatus() != NveStatus.NOT_INITIALIZED)
                {
                    speedIndex = (uint)vm.RunSpeedEnumValue;
                }
                else
                {
                    NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.RC_CMD_NOT_VALID_BEFORE_INITIALIZE));
                    ret = RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED;
                }
                return ret;
            }

            /// <summary>
            /// Advnaces the game clock by mSeconds
            /// </summary>
            /// <param name="mSeconds"></param>
            /// <returns></returns>
            internal static RET_CODE SingleStep(int mSeconds)
            {
                RET_CODE ret = RET_CODE.RC_OK;
                MainViewModel vm = ViewModelLocator.Main;
                if (NativeMethodAccessors.GetNveStatus() == NveStatus.RUNNING)
                {
                    // mSeconds travels as the command parameter. If CanExecute rejects it, nothing
                    // steps and RC_OK is still returned.
                    if (vm.SingleStepCommand.CanExecute(mSeconds))
                    {
                        vm.SingleStepCommand.Execute(mSeconds);
                    }
                }
                else
                {
                    NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED));
                    ret = RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED;
                }
                return ret;
            }

            /// <summary>
            /// Pause the project's game clock
            /// </summary>
            /// <returns></returns>
            internal static RET_CODE PauseProject()
            {
                RET_CODE ret = RET_CODE.RC_OK;
                MainViewModel vm = ViewModelLocator.Main;
                if (NativeMethodAccessors.GetNveStatus() == NveStatus.RUNNING)
                {
                    if (vm.PauseCommand.CanExecute(null))
                    {
                        vm.PauseCommand.Execute(null);
                    }
                }
                else
                {
                    NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED));
                    ret = RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED;
                }
                return ret;
            }

            /// <summary>
            /// Returns the current status of the nVe instance
            /// </summary>
            /// <returns></returns>
            internal static NveStatus GetStatus()
            {
                return NativeMethodAccessors.GetNveStatus();
            }

            /// <summary>
            /// Returns the status of the AT thread
            /// </summary>
            /// <returns></returns>
            internal static NveStatus GetAtStatus()
            {
                return NativeMethodAccessors.GetAtStatus();
            }

            /// <summary>
            /// Returns the percentage the game clock is running at.  This will be 100% if the project is not running yet (if it is loading).
            /// </summary>
            /// <returns></returns>
            internal static double GetRealTimePct()
            {
                MainViewModel vm = ViewModelLocator.Main;

                // Every state other than RUNNING reports 100.0, not only loading.
                if (NativeMethodAccessors.GetNveStatus() == NveStatus.RUNNING)
                {
                    return vm.RunSpeed;
                }
                return 100.0;
            }

            /// <summary>
            /// Retrieves a network dependent file
            /// </summary>
            /// <param name="datalogWithPath">Network dependent file</param>
            /// <returns>Specified file in byte format</returns>
            internal static byte[] RetrieveDataLog(string datalogWithPath)
            {
                // Returns null when no project is open, so callers must check for null before
                // using the bytes.
                if (NativeMethodAccessors.GetNveStatus() >= NveStatus.INITIALIZING)
                {
                    return NativeMethodAccessors.RetrieveDataLog(datalogWithPath);
                }
                return null;
            }

            /// <summary>
            /// Updates a node file
            /// </summary>
            /// <param name="fileInBytes">Updated file</param>
            /// <param name="index">Index of file in Get node files</param>
            /// <returns>RET_CODE</returns>
            internal static RET_CODE UpdateNodeFile(Byte[] fileInBytes, int index)
            {
                RET_CODE ret = RET_CODE.RC_OK;
                // Allowed only while INITIALIZING or RUNNING. Any non-OK native result is reported
                // as RC_NOT_SUCCESSFUL.
                if (NativeMethodAccessors.GetNveStatus() == NveStatus.INITIALIZING || NativeMethodAccessors.GetNveStatus() == NveStatus.RUNNING)
                {
                    if (NativeMethodAccessors.UpdateNodeFile(fileInBytes, index) != RET_CODE.RC_OK)
                    {
                        NativeMethodAccessors.NLogE("Updating the node file failed");
                        ret = RET_CODE.RC_NOT_SUCCESSFUL;
                    }
                }
                else
                {
                    NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED));
                    ret = RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED;
                }
                return ret;
            }

            /// <summary>
            /// Returns a list of GAP nodes.
            /// </summary>
            /// <returns></returns>
            internal static Dictionary<string, int> GetGAPNodes()
            {
                var items = new Dictionary<string, int>();
                if (NativeMethodAccessors.GetNveStatus() >= NveStatus.INITIALIZING)
                {
                    int nNodeCount = NativeMethodAccessors.GetNodeCount();
                    // Node numbers run from 1 to the count, inclusive.
                    for (uint i = 1; i <= nNodeCount; i++)
                    {
                        NativeMethodAccessors.GetProjectNodeSetting(i, "nodename", string.Empty, "Name of the Node", out string sNodeName);
                        VwfNodeInfo info = new VwfNodeInfo();
                        // Only NETSIM nodes are kept. Dictionary.Add throws if two kept nodes
                        // share a name.
                        if (NativeMethodAccessors.GetNodeInfo(i, ref info) == VWF_Common.EvwNodeType.NETSIM)

                        {
                            items.Add(sNodeName, (int)info.Nid);
                        }
                    }
                }
                return items;
            }

            /// <summary>
            /// Returns a list of nodes
            /// </summary>
            /// <returns></returns>
            internal static Dictionary<string, int> GetModelNodes()
            {
                var items = new Dictionary<string, int>();
                if (NativeMethodAccessors.GetNveStatus() >= NveStatus.INITIALIZING)
                {
                    int nNodeCount = NativeMethodAccessors.GetNodeCount();
                    for (uint i = 1; i <= nNodeCount; i++)
                    {
                        NativeMethodAccessors.GetProjectNodeSetting(i, "nodename", string.Empty, "Name of the Node", out string sNodeName);
                        VwfNodeInfo info = new VwfNodeInfo();
                        var result = NativeMethodAccessors.GetNodeInfo(i, ref info);
                        // Relies on EvwNodeType ordering: types from NETWORK_REAL inclusive up to
                        // NONSIM exclusive count as model nodes. A repeated name makes Add throw.
                        if ((result >= VWF_Common.EvwNodeType.NETWORK_REAL) && (result < VWF_Common.EvwNodeType.NONSIM))
                        {
                            items.Add(sNodeName, (int)info.Nid);
                        }

                    }
                }
                return items;
            }

            /// <summary>
            /// Returns a list of datalogs for a node
            /// </summary>
            /// <param name="nodeId"></param>
            /// <returns>List of datalogs for the node</returns>
            internal static Dictionary<string, string> GetDataLogFiles(uint nodeId)
            {
                var fileList = new Dictionary<string, string>();
                if (NativeMethodAccessors.GetNveStatus() >= NveStatus.INITIALIZING)
                {
                    // The node's datalog folder and its RamLog subfolder are both scanned. A
                    // folder that does not exist is skipped.
                    string datalogFolder = NativeMethodAccessors.GetDataLogPath(nodeId);
                    if (Directory.Exists(datalogFolder))
                    {
                        string[] files = Directory.GetFiles(datalogFolder, "*.log");
                        foreach (string file in files)
                        {
                            // Open log, check header to see if it is binary
                            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                // Only the first 1024 bytes are read. A file whose text starts
                                // with the marker is listed as a binary datalog, and other logs
                                // are left out. In a shorter file the rest of the buffer stays
                                // zero, which does not affect the prefix test.
                                byte[] buffer = new byte[1024];
                                var utf8 = new UTF8Encoding(true);
                                while (fs.Read(buffer, 0, buffer.Length) > 0)
                                {
                                    string test = utf8.GetString(buffer);
                                    if (test.StartsWith("Obtanix Binary Datalog File"))
                                    {
                                        FileInfo info = new FileInfo(file);
                                        // The key is the file name without its extension, so
                                        // "pump.log" is listed as "pump". The value is the full
                                        // path.
                                        var logName = info.Name.Remove(info.Name.Length - info.Extension.Length);
                                        // A name already listed from this folder is kept when the
                                        // same name appears in the RamLog subfolder.
                                        fileList.Add(logName, info.FullName);
                                    }
                                    // The loop body runs at most once. The while only skips an
                                    // empty file.
                                    break; // Don't read past the first 1024 characters
                                }
                            }
                        }
                    }
                    // Look Ram Log folder
                    datalogFolder = Path.Combine(NativeMethodAccessors.GetDataLogPath(nodeId), "RamLog");
                    // Same header test as above, applied to the RamLog subfolder.
                    if (Directory.Exists(datalogFolder))
                    {
                        string[] files = Directory.GetFiles(datalogFolder, "*.log");
                        foreach (string file in files)
                        {
                            // Open log, check header to see if it is binary
                            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                byte[] buffer = new byte[1024];
                                var utf8 = new UTF8Encoding(true);
                                while (fs.Read(buffer, 0, buffer.Length) > 0)
                                {
                                    string test = utf8.GetString(buffer);
                                    if (test.StartsWith("Obtanix Binary Datalog File"))
                                    {
                                        FileInfo info = new FileInfo(file);
                                        var logName = info.Name.Remove(info.Name.Length - info.Extension.Length);
                                        if (!fileList.ContainsKey(logName))
                                            fileList.Add(logName, info.FullName);
                                    }
                                    break; // Don't read past the first 1024 characters
                                }
                            }
                        }
                    }
                }
                return fileList;
            }

            /// <summary>
            /// Gets a list of AT files relative to the project path
            /// </summary>
            /// <returns>List of full path tot he AT files</returns>
            internal List<string> GetATFiles()
            {
                string[] atfiles = Array.Empty<string>();
                if (NativeMethodAccessors.GetNveStatus() >= NveStatus.INITIALIZING)
                {
                    // The project open in nVe, whether the API or the user opened it.
                    var projectInfo = new FileInfo(ViewModelLocator.Main.GetProjectInfo().FilePath);

                    // A blank at_path setting falls back to an "AT" folder beside the project
                    // file.
                    NativeMethodAccessors.GetProjectSetting("at_path", "", "Project AT Path. Default blank", out string atPath);
                    string atFolderPath;
                    if (string.IsNullOrEmpty(atPath))
                    {
                        atFolderPath = Path.Combine(projectInfo.DirectoryName, "AT");
                    }
                    else
                    {
                        atFolderPath = Path.Combine(projectInfo.DirectoryName, atPath.TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                    }
                    if (Directory.Exists(atFolderPath))
                    {
                        // Searches subfolders too. Directory.GetFiles does not promise an order,
                        // so an index only matches a list fetched while the folder stays
                        // unchanged.
                        atfiles = Directory.GetFiles(atFolderPath, "*.xml", SearchOption.AllDirectories);
                    }
                }
                // The list is empty when no project is open or the folder does not exist.
                return atfiles.ToList();
            }

            /// <summary>
            /// Executes the AT file specified. Only works if
            /// 
            /// a) a file is loaded
            /// b) Simulation is in run mode
            /// </summary>
            /// <param name="index">Index in the AT list (zero based).  Example: 2. </param>
            /// <returns></returns>
            internal RET_CODE RunATFile(int index)
            {
                RET_CODE ret = RET_CODE.RC_OK;
                // Only RUNNING is accepted; every other state logs and returns
                // RC_NOT_VALID_WHEN_NOT_LOADED.
                if (NativeMethodAccessors.GetNveStatus() == NveStatus.RUNNING)
                {
                    MainViewModel vm = ViewModelLocator.Main;
                    string projectPath = vm.GetProjectPath();
                    // If either value is empty, nothing runs and RC_OK is returned.
                    if (!string.IsNullOrEmpty(vm.GetAtFolder()) && !string.IsNullOrEmpty(projectPath))
                    {
                        // The list is rebuilt here, so the index refers to the folder contents at
                        // this call. Indices are zero-based, and anything out of range returns
                        // RC_PARM_INVALID without logging.
                        var atFiles = GetATFiles();
                        if (index < 0 || index >= atFiles.Count)
                        {
                            return RET_CODE.RC_PARM_INVALID;
                        }
                        // The file can disappear between listing and this check. In that case the
                        // result is RC_NOT_SUCCESSFUL.
                        if (File.Exists(atFiles[index]))
                        {
                            var fileInfo = new FileInfo(atFiles[index]);

                            //Set up the AT File for pasring of script file
                            ScriptParser scriptParser = new ScriptParser();
                            ScriptRunner scriptRunner = ScriptRunner.Instance;
                            // Only one script runs at a time. A second request fails instead of
                            // queueing.
                            if (scriptRunner.Running)
                            {
                                return RET_CODE.RC_NOT_SUCCESSFUL;
                            }
                            // Cannot display messageboxes from API
                            scriptRunner.BypassMessageBox = true;
                            bool bAdded = false;
                            bool bHasXmlLoadCommand = false;
                            ScriptParser.FileUpdateType fut = ScriptParser.FileUpdateType.NoType;
                            scriptParser.OpenFile(atFiles[index], ref bAdded, ref bHasXmlLoadCommand, ref fut);

                            // Config keys the script by file name, not by path, so same-named
                            // scripts in different subfolders share one entry. UpdateScriptNoSubs
                            // and UpdateScript receive the same copied list.
                            CommandList commandVec = Config.CopyCommandVec(scriptParser.Commands);
                            Config config = Config.Instance;
                            config.UpdateScriptNoSubs(fileInfo.Name, commandVec);
                            config.UpdateScript(fileInfo.Name, commandVec);
                            config.SetScript(fileInfo.Name, atFiles[index]);
                            config.UpdateScriptInstruction(0);

                            scriptRunner.StartRunning(false, false, true);
                        }
                        else
                        {
                            return RET_CODE.RC_NOT_SUCCESSFUL;
                        }
                    }
                }
                else
                {
                    NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED));
                    ret = RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED;
                }
                return ret;
            }

            /// <summary>
            /// Executes the specified file
            /// </summary>
            /// <param name="fileWithPath"></param>
            /// <returns></returns>
            internal static RET_CODE RunAt(string fileWithPath)
            {
                RET_CODE ret = RET_CODE.RC_OK;

                // fileWithPath must be a full path to a script. It is registered in Config under
                // its file name alone.
                if (NativeMethodAccessors.GetNveStatus() == NveStatus.RUNNING)
                {
                    FileInfo fileInfo = new FileInfo(fileWithPath);
                    //Set up the AT File for pasring of script file
                    ScriptParser scriptParser = new ScriptParser();
                    ScriptRunner scriptRunner = ScriptRunner.Instance;
                    if (scriptRunner.Running)
                    {
                        return RET_CODE.RC_NOT_SUCCESSFUL;
                    }
                    // Cannot display messageboxes from API
                    scriptRunner.BypassMessageBox = true;
                    bool bAdded = false;
                    bool bHasXmlLoadCommand = false;
                    ScriptParser.FileUpdateType fut = ScriptParser.FileUpdateType.NoType;
                    scriptParser.OpenFile(fileWithPath, ref bAdded, ref bHasXmlLoadCommand, ref fut);

                    CommandList commandVec = Config.CopyCommandVec(scriptParser.Commands);
                    Config config = Config.Instance;
                    config.UpdateScriptNoSubs(fileInfo.Name, commandVec);
                    config.UpdateScript(fileInfo.Name, commandVec);
                    config.SetScript(fileInfo.Name, fileWithPath);
                    config.UpdateScriptInstruction(0);

                    scriptRunner.StartRunning(false, false, true);
                }
                else
                {
                    NativeMethodAccessors.NLogE(GetReturnCodeString(RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED));
                    ret = RET_CODE.RC_NOT_VALID_WHEN_NOT_LOADED;
                }
                return ret;
            }

            /// <summary>
            /// Stops the currently running AT file.  Use sparingly.
            /// </summary>
            /// <returns></returns>
            internal static RET_CODE StopAt()
            {
                ScriptRunner scriptRunner = ScriptRunner.Instance;
                // Always returns RC_OK, whether or not a script was running.
                if (scriptRunner.Running)
                {
                    scriptRunner.HandleStopHeadless();
                }
                return RET_CODE.RC_OK;
            }
            /// <summary>
            /// Shut down loaded project and end the nVe process
            /// </summary>
            internal static void Uninitialize()
            {
            }

            /// <summary>
            /// Returns the simulation time
            /// </summary>
            /// <returns></returns>
            internal static double GetTime()
            {
                // No status check, so the view model's server time is returned in every state.
                return ViewModelLocator.Main.ServerTime;
            }

            /// <summary>
            /// Initializes the log refresh timer
            /// </summary>
            /// <param name="msec"></param>
            private void InitLogRefreshTimer(int msec)
            {
                // The timer ticks on the dispatcher of the thread that called Initialize, and only
                // while that thread runs a dispatcher loop. UpdateLogs therefore runs there, not
                // on the threads calling GetLogValue.
                FormUpdateTimer = new DispatcherTimer();
                FormUpdateTimer.Tick += FormUpdateTimer_Tick;
                // For example, the 250 passed from Initialize gives a 250 ms interval.
                FormUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, msec);
                FormUpdateTimer.Start();
            }

            /// <summary>
            /// The timer's event handler to refresh the log messages
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void FormUpdateTimer_Tick(object sender, System.EventArgs e)
            {
                UpdateLogs();
            }

            private void UpdateLogs(bool bForce = false)
            {
                int lineCount = 0;
                // A missing or unreadable log file makes the tick do nothing, and the next tick
                // tries again.
                try
                {
                    // FileShare.ReadWrite lets the file be read while the logger keeps writing to
                    // it. Code page 1252 is Windows-1252, which .NET Framework provides without
                    // extra registration.
                    using (var sr = new StreamReader(File.Open(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)
                        , System.Text.Encoding.GetEncoding(1252)))
                    {
                        while (!sr.EndOfStream)
                        {
                            var line = sr.ReadLine();
                            lineCount++;
                        }
                    }
                    // Re-reads only when the line count has changed since the last pass, or when
                    // bForce is set. If the file now has fewer lines, nothing is queued and the
                    // count drops to the new length.
                    if (bForce || (lineCount != LogLineCount))
                    {
                        UpdateLogItemsFromFile();
                        LogLineCount = lineCount;
                    }
                }
                catch (Exception) { }
            }

            /// <summary>
            /// Guards LogMessages between the timer tick and the threads calling GetLogValue.
            /// </summary>
            private readonly object messageLogLock = new object();
            private bool UpdateLogItemsFromFile()
            {
                int lineCount = 0;
                try
                {
                    using (var sr = new StreamReader(File.Open(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)
                        , System.Text.Encoding.GetEncoding(1252)))
                    {
                        lock (messageLogLock)
                        {
                            while (!sr.EndOfStream)
                            {
                                lineCount++;
                                string line = sr.ReadLine();
                                // The cap is checked before each Add, so the list can reach
                                // MAX_MESSAGES + 1 entries (1001). Lines past that are dropped,
                                // while LogLineCount still advances past them.
                                if ((lineCount > LogLineCount) && (LogMessages.Count <= MAX_MESSAGES))
                                {
                                    LogMessages.Add(line);
                                }
                            }
                        }
                    }
                }
                catch (Exception) { return false; }

                return true;
            }

            /// <summary>
            /// GetLogValue treats a queue longer than this as overflow.
            /// </summary>
            private const int MAX_MESSAGES = 1000;

            /// <summary>
            /// Parses log messages for datestamp, timestamp and loglevel
            /// </summary>
            /// <param name="logString"></param>
            /// <param name="date"></param>
            /// <param name="time"></param>
            /// <param name="logLevel"></param>
            /// <param name="message"></param>
            private static bool ParseLogString(string logString, out string date, out string time, out int logLevel, out string message)
            {
                // Expected layout is an 8-character date, a space, a 10-character time, "|", a
                // 2-character level field, "|", then the message. For example, "aaaaaaaa
                // bbbbbbbbbb| 3|text" gives date "aaaaaaaa", time "bbbbbbbbbb", level 3 and
                // message "text".
                date = string.Empty;
                time = string.Empty;
                logLevel = -1;
                message = string.Empty;
                // An empty string, or any line whose first space is not at index 8, returns false
                // with empty outputs and a level of -1.
                int index = logString.IndexOf(" ");
                if (index != 8)
                {
                    // datestamp is not correct length
                    return false;
                }
                date = logString.Substring(0, index);
                logString = logString.Substring(index + 1);

                index = logString.IndexOf("|");
                if (index != 10)
                {
                    //Timestamp is not correct length
                    return false;
                }
                time = logString.Substring(0, index);
                logString = logString.Substring(index + 1);

                index = logString.IndexOf("|");
                // A line without a third "|" is still valid. The remainder becomes the message and
                // the level stays -1.
                if (index < 0)
                {
                    message = logString;
                    return true;
                }
                if (index != 2)
                {
                    // Length of log level is not correct
                    return false;
                }
                int iLevel;
                // Only the second character of the level field is parsed. A non-digit leaves the
                // level at -1 and still returns true.
                if (int.TryParse(logString.Substring(1, 1), out iLevel))
                {
                    logLevel = iLevel;
                }
                message = logString.Substring(index + 1);
                return true;
            }

            internal bool GetLogValue(ref int numRemaining, out string date, out string time, out int logLevel, out string message)
            {
                string logString = "";
                // Before Initialize, LogMessages is null. Nothing is dequeued and the empty string
                // parses to false.
                if (LogMessages != null)
                {
                    lock (messageLogLock)
                    {
                        // While the queue holds more than MAX_MESSAGES entries, a fixed overflow
                        // notice goes to the parser instead and the oldest entry is dropped.
                        if (LogMessages.Count > MAX_MESSAGES)
                        {
                            logString = $"More than {MAX_MESSAGES} in the queue." + " Messages will be lost";
                            LogMessages.RemoveAt(0);
                        }
                        else if (LogMessages.Count > 0)
                        {
                            // Lines leave the queue oldest first, in file order.
                            logString = LogMessages[0];
                            LogMessages.RemoveAt(0);
                        }
                    }
                }

                // Counted after the removal, so 0 means nothing is left to fetch.
                numRemaining = LogMessages?.Count ?? 0;

                // false means either that nothing was queued or that the line did not match the
                // layout.
                return ParseLogString(logString, out date, out time, out logLevel, out message);
            }

            /// <summary>
            /// List of connected nodes
            /// </summary>
            private readonly List<uint> _connectedNodes = new List<uint>();

            /// <summary>
            /// Monitors the nodes that are connected.  Chance to do state-dependent precondition checks
            /// </summary>
            private void MonitorConnectedNodes()
            {
                NDS.RegisterNodeShutdownCallback((nid) =>
                {
                    return;
                });

                NDS.RegisterNodeConnectedCallback(nid =>
                {
                    // A repeated connect for the same id is logged as a notice and not counted
                    // twice.
                    if (!_connectedNodes.Contains(nid))
                    {
                        _connectedNodes.Add(nid);
                    }
                    else
                    {
                        NativeMethodAccessors.NLogN($"Attempted to add a node ({nid})" +
                            " that already existed");
                    }
                    // The shown callbacks never remove ids, so the total is the number of distinct
                    // nodes seen since Initialize.
                    NativeMethodAccessors.NLogI($"Node Connected: {nid}" +
                        $" for a total" +
                        $" of {_connectedNodes.Count}");
                    return;
                });


                NDS.RegisterNodeHeartbeatCallback((nid) => { return; });
                NDS.RegisterPrjClosingCallback((nid, n, msg) => { return; });
                NDS.RegisterPrjClosedCallback((nid, n, msg) => { return; });
                NDS.RegisterNodeClosingCallback((nid, n, msg) => { return; });
                NDS.RegisterLoadCompleteCallback((nid, n, msg) =>
                {
                    // A non-zero n is logged as a failed load; zero is treated as success.
                    if (n != 0)
                    {
                        NativeMethodAccessors.NLogE("Load failed.");
                        return;
                    }
                    return;
                });
                NDS.RegisterDynIOLoadCompleteCallback((nid, msg) => { return; });
                NDS.RegisterCeUnloadCompleteCallback((nid, msg) => { return; });
                NDS.RegisterCeReloadCompleteCallback((nid, msg) => { return; });

            }
        }
    }
}
