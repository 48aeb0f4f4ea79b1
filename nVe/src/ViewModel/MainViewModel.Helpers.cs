/*
 * Helper members of the main view model that drive the project lifecycle: adding a node, reloading
 * after an add, closing the project and confirming application exit. They share the project open,
 * loaded and dirty flags, the singletons reached through ViewModelLocator, and project settings
 * read and written through ConfigDataService. Every close path first goes through
 * ConfirmCloseProject, which may save, before workspaces and the project are cleared.
 * GetLogSettings and SaveLogSettings mirror each other over the same five log-filter settings. The
 * remaining helpers query the license and AT run state, persist user settings at shutdown and
 * choose the welcome background image.
 */
using System;
using System.Management;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VWF.VWF_Common;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Input;
using nVe.ViewModel.Dialogs;
using nVe.Utils;
using nVe.DataServices;
using nVe.Notifications;
using nVe.Views.Dialogs;
using Application = System.Windows.Application;
using nVe.Telemetry;
using static nVe.ViewModel.NveConst;
using MvvmDialogs;
using Microsoft.Win32;
using File = System.IO.File;
using System.IO;

namespace nVe.ViewModel
{
    /// <summary>
    /// Main View has its own Main View Model
    /// </summary>
    public partial class MainViewModel : WorkspaceViewModel
    {
        #region public commands

        /// <summary>
        /// Refuses to add a node when no project is open, or when the project holds exactly one
        /// node whose config folder has the same name as the project folder. In every other case it
        /// initializes the add-node view model and shows it as a modal dialog owned by this view
        /// model.
        /// </summary>
        private void AddNodeItemToCurrentPrj()
        {
            if (!IsProjectOpen())
            {
                NveVMBase.NLog($"No {NveAppAttributes.ProjectAlias} is loaded, cannot add item");
                return;
            }

            ProjectViewModel prjVM = ViewModelLocator.MainTree.Project;
            if (prjVM.Children.Count == 1)
            {
                // The single child is read as a NodeItemViewModel to reach its node's config file
                // path.
                FileInfo firstNodeCfg = new FileInfo((prjVM.Children[0] as NodeItemViewModel).Node.XCfg);
                DirectoryInfo parentOnProject = new DirectoryInfo(firstNodeCfg.DirectoryName);
                DirectoryInfo prjFolder = new DirectoryInfo(prjVM.ProjectInfo.Location);

                // Only the two folder names are compared, ignoring case, not the full paths. For
                // example, a project at ...\Plant with a node config at ...\Plant\n1.cfg gives
                // "Plant" against "Plant", so the add is refused.
                if (string.Equals(parentOnProject.Name, prjFolder.Name, StringComparison.OrdinalIgnoreCase))
                {
                    ShowOkDialog("Can't Add Node", "Not allowed to add a node to this project structure", DIALOG_ICON.Warn);
                    return;
                }
            }

            var vmAdd = ViewModelLocator.AddNode;
            vmAdd.Init();

            DialogService.ShowDialog<DlgAddNodeView>(this, vmAdd);
        }

        /// <summary>
        /// A null node is ignored. Otherwise the current project file is reopened from its stored
        /// path, so the tree picks up the new node. The node is then validated and pushed to the
        /// config service.
        /// </summary>
        public void ReloadProjectAfterAddingNode(NodeItem nd)
        {
            if (nd == null)
            {
                return;
            }

            ProjectItem prjItem = GetProjectInfo();
            if (prjItem != null)
                OpenNveProjectFile(prjItem.FilePath);
            // The node is passed by ref, so the validation may replace the instance that
            // UpdateNode then receives.
            if (IsNveProjectNodeValid(ref nd))
                UpdateNode(nd);
        }

        /// <summary>
        /// Clears the tree, rebuilds it, and expands the root project entry. It stops silently if
        /// there is no tree view model, or if no project exists after the reload.
        /// </summary>
        public static void ReloadProjectTree()
        {
            MainTreeViewModel vmTree = ViewModelLocator.MainTree;
            if (vmTree == null)
                return;
            vmTree.ClearTreeView();
            vmTree.ReLoadTreeView();
            var prj = vmTree.Project;
            if (prj == null)
                return;
            prj.IsExpanded = true;
        }

        /// <summary>
        /// The order matters here. The user is asked first, and Cancel aborts before anything is
        /// touched. Project-specific workspaces are cleared next, then the project itself. NUF
        /// messages are cleared only when ClearCurrentProject reports success, although the
        /// workspaces are already gone if it fails.
        /// </summary>
        private void CloseCurrentProject()
        {
            Telemetry.GenericEvent("CloseCurrentProject called");

            if (!ConfirmCloseProject())
            {
                return;
            }

            DockManagerViewModel.ClearAllProjectSpecificWorkspaces();

            NveVMBase.VLog($"Closing {NveAppAttributes.ProjectAlias}");

            if (!ClearCurrentProject(true))
            {
                return;
            }

            ViewModelLocator.AllNufMsg.ClearNufMessages();
        }

        /// <summary>
        /// Unknown enum values fall through to "Limited", the same text as CE_LIC_LIMITED.
        /// </summary>
        public static string GetLicenseLevelString(LicenseLevel ll)
        {
            string strLic;
            switch (ll)
            {
                case LicenseLevel.CE_LIC_LIMITED:
                    strLic = "Limited";
                    break;
                case LicenseLevel.CE_LIC_GAPONLY:
                    strLic = "GAP Nodes Only";
                    break;
                case LicenseLevel.CE_LIC_FULL:
                    strLic = "Full";
                    break;
                case LicenseLevel.CE_LIC_SF:
                    strLic = "Site Full";
                    break;
                default:
                    strLic = "Limited";
                    break;
            }
            return strLic;
        }

        /// <summary>
        /// Returns true unless the user cancels. A clean project passes without a prompt. On a
        /// dirty project, Yes saves and continues, No continues without saving, and Cancel (a null
        /// result) returns false.
        /// </summary>
        private bool ConfirmCloseProject()
        {
            bool bContinue = true;//Default. If project is open but not changed, default yes
            if (IsProjectDirty)
            {
                string msg = $"The current {NveAppAttributes.ProjectAlias}: {ProjectTitle} has not been saved! Would you like to save the current {NveAppAttributes.ProjectAlias} before closing?";
                bool? res = ShowYesNoCancelDialog($"Close Without Save?", msg, DIALOG_ICON.Warn);
                if (res == true)
                {
                    NveVMBase.ILog($"Saving {NveAppAttributes.ProjectAlias}: {ProjectTitle}");
                    SaveNveProjectFile();
                }
                else if (res == null)
                    return false;
            }
            return bContinue;
        }

        /// <summary>
        /// Any modified workspace that the dock manager refuses to release aborts the exit
        /// immediately. In that case CloseAllWithoutSaving is not reset.
        /// </summary>
        public bool ConfirmAppExit()
        {
            bool bContinue = true;

            if (!DockManagerViewModel.CheckModifiedFlags())
                return false;

            // The AT execute thread is stopped before the user is asked anything, so it stays
            // stopped even if the exit is declined.
            DockManagerViewModel.StopAtExecuteThread();
            Telemetry.GenericEvent("In ConfirmAppExit");
            // While a project is loaded or loading, the return value stays false whatever the
            // answer. When the user agrees, CloseNveRequest is set and the unload command is
            // executed instead.
            if (IsProjectLoadedOrLoading())
            {
                bContinue = false;
                bool? res = ShowYesNoDialog($"Closing nVe", "A project is running. Do you want to shutdown the project and exit nVe?", DIALOG_ICON.Default);
                if (res == true)
                {
                    if (ConfirmCloseProject())
                    {
                        // A null SR is treated as not running.
                        if (ATViewModel.SR?.Running ?? false)
                        {
                            //Stop ATD and the model if it is running
                            Telemetry.GenericEvent("Shutdown AT in ConfirmAppExit");
                            ViewModelLocator.AT.StopTestHelper(true);
                            ATViewModel.SR.HandleStopModel();
                        }
                        // If the unload command cannot execute, nothing is unloaded and
                        // CloseNveRequest is left as it was.
                        if (UnloadProjectCommand.CanExecute(null))
                        {
                            CloseNveRequest = true;
                            CloseProjectAfterShutdown();
                            Telemetry.GenericEvent("Unload project in ConfirmAppExit");
                            UnloadProjectCommand.Execute(null);
                        }
                    }
                }
            }
            else if (IsProjectOpen())
            {
                CloseProjectCommand.Execute(null);
                bContinue = true;
            }
            // Reached on every path except the early return for modified workspaces.
            CloseAllWithoutSaving = false;
            return bContinue;

        }

        /// <summary>
        /// Reports AT_DISABLED whenever no project is loaded. Otherwise the mode comes from the
        /// node data service.
        /// </summary>
        public VWF.VWF_Common.ATRunMode GetAtRunMode()
        {
            VWF.VWF_Common.ATRunMode mode = VWF.VWF_Common.ATRunMode.AT_DISABLED;
            if (IsProjectLoaded)
            {
                mode = NodeDataService.ATRunMode(1);
            }
            return mode;
        }

        /// <summary>
        /// Disabled without a loaded project. In AT_TARGET_NET mode it is always enabled, even
        /// while comms run. In any other mode it is enabled only when comms are not running.
        /// </summary>
        public bool ShowAtStartCommsEnabled()
        {
            if (!IsProjectLoaded)
            {
                return false;
            }
            if (GetAtRunMode() == VWF.VWF_Common.ATRunMode.AT_TARGET_NET)
            {
                return true;
            }
            return !NodeDataService.ATCommsRunning(1);
        }

        /// <summary>
        /// Enabled only while a project is loaded and comms are running. The run mode is not
        /// consulted, so in AT_TARGET_NET mode start and stop can both be enabled.
        /// </summary>
        public bool ShowAtStopCommsEnabled()
        {
            if (!IsProjectLoaded)
            {
                return false;
            }
            return NodeDataService.ATCommsRunning(1);
        }

        /// <summary>
        /// A NodeID of 0 is treated as no node, so nothing is sent.
        /// </summary>
        private void UpdateNode(NodeItem nd)
        {
            if (nd.NodeID == 0)
            {
                return;
            }
            ConfigDataService.UpdateNode(nd, error =>
            {
                if (error != null)
                {
                    NveException.HandleCfgDataException(error);
                }

                // The node descriptions are refreshed even when the update reported an error.
                ViewModelLocator.MainTree.UpdateAllNodeDescriptions();
            });
        }

        /// <summary>
        /// Sends the currently selected _runSpeedEnumValue to the config service. It needs a loaded
        /// project, and errors come back through the callback.
        /// </summary>
        private void SetRunSpeed()
        {
            if (!IsProjectLoaded)
            {
                NveVMBase.NLog($"No {NveAppAttributes.ProjectAlias} is loaded.");
                return;
            }
            ConfigDataService.SetRunSpeed(_runSpeedEnumValue, error =>
            {
                if (error != null)
                {
                    NveException.HandleCfgDataException(error);
                    return;
                }
            });
        }


        /// <summary>
        /// Loads five log-view filters from project settings, passing each one's default text and
        /// description. A flag is true only when the stored text equals ConstVals.VWFS_TRUE, and
        /// any other value hides that log level.
        /// </summary>
        private void GetLogSettings()
        {
            var vm = ViewModelLocator.NLogs;
            try
            {
                string val = ConfigDataService.GetProjectSetting(ConstVals.VWFS_LOGS_SHOW_ERR, "yes", "Log View setting to filter Errors. Default is yes to show");
                // The debug setting drives ShowVerbose, not a property named after Debug.
                vm.ShowErrors = (val == ConstVals.VWFS_TRUE);

                val = ConfigDataService.GetProjectSetting(ConstVals.VWFS_LOGS_SHOW_WAR, "yes", "Log View setting to filter Warnings. Default is yes to show");
                vm.ShowWarnings = (val == ConstVals.VWFS_TRUE);

                val = ConfigDataService.GetProjectSetting(ConstVals.VWFS_LOGS_SHOW_NOT, "yes", "Log View setting to filter Notices. Default is yes to show");
                vm.ShowNotices = (val == ConstVals.VWFS_TRUE);

                val = ConfigDataService.GetProjectSetting(ConstVals.VWFS_LOGS_SHOW_INF, "no", "Log View setting to filter Info logs. Default is no to hide");
                vm.ShowInfo = (val == ConstVals.VWFS_TRUE);

                val = ConfigDataService.GetProjectSetting(ConstVals.VWFS_LOGS_SHOW_DBG, "no", "Log View setting to filter Debug logs. Default is no to hide");
                vm.ShowVerbose = (val == ConstVals.VWFS_TRUE);
            }
            catch (NveException nve)
            {
                NveException.HandleCfgDataException(nve);
            }
        }



        /// <summary>
        /// For each of the five filters, the stored value is read back and compared with the view
        /// model flag. The setting is written, as VWFS_TRUE or VWFS_FALSE, only when the two
        /// differ. For example, ShowInfo true against a stored non-true value writes VWFS_TRUE.
        /// </summary>
        private void SaveLogSettings()
        {
            var vm = ViewModelLocator.NLogs;
            try
            {
                bool val = (ConfigDataService.GetProjectSetting(ConstVals.VWFS_LOGS_SHOW_ERR, "yes", "Log View setting to filter Errors. Default is yes to show") == ConstVals.VWFS_TRUE);
                if (vm.ShowErrors != val)
                {
                    string setValue = ConstVals.VWFS_FALSE;
                    if (vm.ShowErrors) setValue = ConstVals.VWFS_TRUE;
                    ConfigDataService.UpdateProjectSetting(ConstVals.VWFS_LOGS_SHOW_ERR, setValue, setErr =>
                    {
                        if (setErr != null)
                        {
                            NveException.HandleCfgDataException(setErr);
                        }
                    });
                }

                val = (ConfigDataService.GetProjectSetting(ConstVals.VWFS_LOGS_SHOW_WAR, "yes", "Log View setting to filter Warnings. Default is yes to show") == ConstVals.VWFS_TRUE);
                if (vm.ShowWarnings != val)
                {
                    string setValue = ConstVals.VWFS_FALSE;
                    if (vm.ShowWarnings) setValue = ConstVals.VWFS_TRUE;
                    ConfigDataService.UpdateProjectSetting(ConstVals.VWFS_LOGS_SHOW_WAR, setValue, setErr =>
                    {
                        if (setErr != null)
                        {
                            NveException.HandleCfgDataException(setErr);
                        }
                    });
                }

                val = (ConfigDataService.GetProjectSetting(ConstVals.VWFS_LOGS_SHOW_NOT, "no", "Log View setting to filter Notices. Default is yes to show") == ConstVals.VWFS_TRUE);
                if (vm.ShowNotices != val)
                {
                    string setValue = ConstVals.VWFS_FALSE;
                    if (vm.ShowNotices) setValue = ConstVals.VWFS_TRUE;
                    ConfigDataService.UpdateProjectSetting(ConstVals.VWFS_LOGS_SHOW_NOT, setValue, setErr =>
                    {
                        if (setErr != null)
                        {
                            NveException.HandleCfgDataException(setErr);
                        }
                    });
                }

                val = (ConfigDataService.GetProjectSetting(ConstVals.VWFS_LOGS_SHOW_INF, "no", "Log View setting to filter Info logs. Default is no to hide") == ConstVals.VWFS_TRUE);
                if (vm.ShowInfo != val)
                {
                    string setValue = ConstVals.VWFS_FALSE;
                    if (vm.ShowInfo) setValue = ConstVals.VWFS_TRUE;
                    ConfigDataService.UpdateProjectSetting(ConstVals.VWFS_LOGS_SHOW_INF, setValue, setErr =>
                    {
                        if (setErr != null)
                        {
                            NveException.HandleCfgDataException(setErr);
                        }
                    });
                }

                val = (ConfigDataService.GetProjectSetting(ConstVals.VWFS_LOGS_SHOW_DBG, "no", "Log View setting to filter Debug logs. Default is no to hide") == ConstVals.VWFS_TRUE);
                if (vm.ShowVerbose != val)
                {
                    string setValue = ConstVals.VWFS_FALSE;
                    if (vm.ShowVerbose) setValue = ConstVals.VWFS_TRUE;
                    ConfigDataService.UpdateProjectSetting(ConstVals.VWFS_LOGS_SHOW_DBG, setValue, setErr =>
                    {
                        if (setErr != null)
                        {
                            NveException.HandleCfgDataException(setErr);
                        }
                    });
                }
                // The project is saved once after all five checks, even when no setting changed.
                ConfigDataService.SaveProject(err =>
                {
                    if (err != null)
                    {
                        NveException.HandleCfgDataException(err);
                    }
                });
            }
            catch (NveException nve)
            {
                NveException.HandleCfgDataException(nve);
            }
        }



        /// <summary>
        /// Verifies the license through the native call. If the result is lower than the level
        /// already held, it retries up to five more times, stopping at the first result that is at
        /// least that level. The last result is returned even if it is still lower, and
        /// expirationDate comes from that last call. The comparisons rely on the numeric order of
        /// LicenseLevel.
        /// </summary>
        private LicenseLevel GetLicenseLevelWRetry(out string expirationDate)
        {
            bool bValid = false;
            LicenseLevel lastLic = this.NveLicenseLevel;
            // The native result is converted to LicenseLevel by its numeric value, and the
            // validity flag it sets is not used here.
            LicenseLevel ll = (LicenseLevel)(int)VWF.NativeMethodAccessors.VWFVerifyLicense(ref bValid, out _, out expirationDate);
            if (ll < lastLic)
            {
                //Camtasia live stream and other animations can cause this...Retry a few times
                for (int i = 0; i < 5; ++i)
                {
                    ll = (LicenseLevel)(int)VWF.NativeMethodAccessors.VWFVerifyLicense(ref bValid, out _, out expirationDate);
                    if (ll >= lastLic)
                    {
                        break;
                    }
                }
            }
            return ll;
        }

        /// <summary>
        /// An existing project is cleared first. Then the UI preferences and license level are
        /// copied into user settings and saved, and the view model is deactivated last.
        /// </summary>
        public void Cleanup()
        {
            if (GetProjectInfo() != null)
            {
                ClearCurrentProject(false);
            }
            Properties.Settings.Default.AdvancedMenu = AdvancedMenuChecked;
            Properties.Settings.Default.LastProjectFolder = LastProjectFolder;
            Properties.Settings.Default.WrapNufViews = WrapNufViews;
            Properties.Settings.Default.ShowDateTimeLogView=ShowDateTimeLogView;
            Properties.Settings.Default.ShowNodeNameLogView=ShowNodeNameLogView;
            // Stored as its integer value, the form the user settings hold.
            Properties.Settings.Default.LicenseLevel = (int) NveLicenseLevel;
            Properties.Settings.Default.Save();
            OnDeactivated();
        }
        #endregion Public Commands

        /// <summary>
        /// The OnLoad cache option makes EndInit read the whole image into memory, so the file is
        /// not held open after the bitmap is created.
        /// </summary>
        private static BitmapImage BitmapFromUri(Uri source)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = source;
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            return bitmap;
        }

        /// <summary>
        /// Picks the image in this order: the project's welcome-image setting, resolved against the
        /// project folder; then the user's default image; then wlc.JPG in the application folder. A
        /// missing file or any load failure sets WelcomeBackground to null and returns null.
        /// </summary>
        public ImageSource UpdateWelcomeBackground()
        {
            string wlcMain = "";
            var item = GetProjectInfo();
            if (item != null && IsProjectOpen())
            {
                wlcMain = ConfigDataService.GetProjectSetting(ConstVals.VWFS_PRJ_WELCOME_IMAGE, "", "Project Overview Welcome Image. Default blank");
            }
            string path;
            if (wlcMain.Length == 0)
            {
                if (Properties.Settings.Default.DefaultWelcomeImage.Length > 0)
                {
                    path = Properties.Settings.Default.DefaultWelcomeImage;
                }
                else
                {
                    path = Path.Combine(NveAppAttributes.AppPath, "wlc.JPG");
                }
            }
            else
            {
                // item is non-null here, because wlcMain can only be non-empty when project info
                // was found.
                path = Utility.NetSimUtils.CombinePathClean(item.Location, wlcMain);
            }

            // Any exception while checking or decoding the file is swallowed, and the method falls
            // through to the null result.
            try
            {
                if (File.Exists(path))
                {
                    var bitmap = BitmapFromUri(new Uri(path));
                    WelcomeBackground = bitmap;
                    return bitmap;
                }
            }
            catch (Exception)
            {
            }
            WelcomeBackground = null;
            return WelcomeBackground;
        }
    }

}
