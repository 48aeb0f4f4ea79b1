/*
 * Exposes the main window's file, snapshot, run-control, AT and utility actions as lazily created
 * relay commands that views can bind to. Each command getter builds its RelayCommand once and
 * caches it, pairing an action with a can-execute predicate built from project state checks such
 * as loaded, running, licensed or snapshot-ready. Most actions follow one pattern: reset a dialog
 * view model taken from ViewModelLocator, fill in its starting folder or file type, show it
 * through DialogService, and on OK call ConfigDataService or NodeDataService with a callback. Each
 * service callback passes any NveException to the matching NveException handler. Run, pause and
 * single-step update the shared IsProjectRunning flag only when their callback reports no error,
 * and that flag is also what enables PauseCommand.
 */
using CommunityToolkit.Mvvm.Input;
using log4net.Filter;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using MvvmDialogs.FrameworkDialogs.SaveFile;
using Ookii.Dialogs.Wpf;
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using VWF;
using VWF.VWF_Common;
using nVe.Utils;
using nVe.Views.Dialogs;
using nVe.DataServices;
using nVe.ViewModel.Dialogs;

namespace nVe.ViewModel
{
    public partial class MainViewModel
    {
        /// <summary>
        /// Gets the SaveAsCommand.
        /// </summary>
        public RelayCommand SaveAsCommand
        {
            get
            {
                // The ?? assignment builds the command on the first get and hands back the same
                // cached instance on later gets, so every binding shares one command object and
                // its can-execute state; each getter in this class uses this pattern.
                return _saveAsCommand
                    ?? (_saveAsCommand = new RelayCommand(() =>
                    {

                        // Falls back to a null file name when no project info is available,
                        // because the ?. operator yields null rather than throwing.
                        string oldName = string.Empty;
                        oldName = GetProjectInfo()?.Name;

                        // CheckFileExists is false so the user can type a new project name; an
                        // existing file is handled by the overwrite prompt below instead of by the
                        // dialog.
                        var dlgSaveAs = new SaveFileDialogSettings
                        {
                            Title = "Save " + NveAppAttributes.ProjectAlias + " As...",
                            FileName = oldName,
                            InitialDirectory = LastProjectFolder,
                            Filter = "nVe Project|*." + NetsimDataConst.NVEPRJEXT,
                            CheckFileExists = false,
                        };
                        // ShowSaveFileDialog returns a nullable bool, so comparing with true
                        // treats both cancel (false) and null as "do nothing".
                        if (DialogService.ShowSaveFileDialog(this, dlgSaveAs) == true)
                        {
                            // Only asks for confirmation when the target file is already on disk;
                            // cancelling the prompt leaves everything untouched.
                            if (File.Exists(dlgSaveAs.FileName))
                            {
                                if (ShowOkCancelDialog("File Exists", "Project already exists. Are you sure you want to overwrite?", DIALOG_ICON.Warn) != true)
                                {
                                    return;
                                }
                            }

                            //Check If chosen directory is different to current project directory
                            DirectoryInfo fi = new DirectoryInfo(dlgSaveAs.FileName);
                            // DirectoryInfo on the chosen file path makes Parent the folder that
                            // holds the file, e.g. C:\Prj\New.ext gives C:\Prj, which must match
                            // LastProjectFolder ignoring case or the save is refused before
                            // anything is written.
                            if (string.Compare(LastProjectFolder, fi.Parent.FullName, StringComparison.CurrentCultureIgnoreCase) != 0)
                            {
                                ShowOkDialog("Error", "The new project must be in the same folder as the existing project", DIALOG_ICON.Error);
                                return;
                            }

                            FileInfo prjFI = null;
                            try
                            {
                                prjFI = new FileInfo(dlgSaveAs.FileName);
                            }
                            catch (Exception)
                            {
                            }
                            
                            // Saves under the new name first; any error passed to the callback is
                            // shown through the config-data error handler.
                            ConfigDataService.SaveAsProject(dlgSaveAs.FileName, (NveException error) =>
                            {
                                if (error != null)
                                {
                                    NveException.HandleCfgDataException(error, true);
                                }
                            });

                            // Records the new project under the file name alone, without its
                            // folder, taken from the FileInfo built above.
                            Telemetry.NewProjectCreated(prjFI.Name);

                            // Opens the newly saved file, so from here on the session works on the
                            // new project and not the one it was copied from.
                            OpenNveProjectFile(dlgSaveAs.FileName);
                        }
                    },
                     () => IsProjectOpenAndNotLoaded() && this.Licensed)
                    );
            }

        }
        /// <summary>
        /// Gets the DeleteCommand
        /// </summary>
        public RelayCommand DeleteCommand
        {
            get
            {
                return _deleteCommand
                    ?? (_deleteCommand = new RelayCommand(() =>
                    {
                        // An open-file dialog is used just to pick which project to delete; no
                        // file is opened.
                        var dlgAsk = new OpenFileDialogSettings
                        {
                            Title = "Delete " + NveAppAttributes.ProjectAlias,
                            InitialDirectory = LastProjectFolder,
                            Filter = "nVe Project|*." + NetsimDataConst.NVEPRJEXT,
                            CheckFileExists = false
                        };
                        if (DialogService.ShowOpenFileDialog(this, dlgAsk) == true)
                        {
                            // The chosen path is handed to DeleteNveProjectFile without a further
                            // confirmation prompt in this command.
                            string fileName = dlgAsk.FileName;

                            // a nVe Project
                            DeleteNveProjectFile(fileName);

                            ILog("Deleting project file " + fileName + " and its node config files");
                        }

                    }, () => !IsProjectLoadedOrLoading() && this.Licensed)
                );
            }

        }

        /// <summary>
        /// Gets the ClearRecentFiles. Clears the recent project menu
        /// </summary>
        public RelayCommand ClearRecentFilesCommand
        {
            get
            {
                return _ClearRecentFilesCommand
                    ?? (_ClearRecentFilesCommand = new RelayCommand(() =>
                    {
                        // Does nothing when the recent-files view model is not available, because
                        // of the null-conditional call.
                        ViewModelLocator.RecentFiles?.RemoveAllRecentProjects();
                    })
                );
            }
        }

        /// <summary>
        /// Gets the ExitCommand.
        /// </summary>
        public RelayCommand ExitCommand
        {
            get
            {
                return _exitCommand
                    ?? (_exitCommand = new RelayCommand(() =>
                    {
                        // Sets the process exit code from the view model's ExitCode before the
                        // main window is closed, so the value is in place when the application
                        // shuts down.
                        Environment.ExitCode = ExitCode;
                        Application.Current.MainWindow.Close();
                    }, () => true)
                );
            }
        }

        /// <summary>
        /// Gets the SaveSnapCommand.
        /// </summary>
        public RelayCommand SaveSnapCommand
        {
            get
            {
                return _saveSnapCommand
                    ?? (_saveSnapCommand = new RelayCommand(() =>
                    {
                        // Snapshots are stored under the first control node's configuration
                        // folder, so the command cannot go on without such a node.
                        NodeItem nodeItem = ConfigDataService.GetFirstControlNode();
                        if (nodeItem != null)
                        {

                            // The dialog view model comes from the locator and is shared, so Init
                            // resets it before the save-specific values are filled in.
                            DlgSnapICViewModel vm = ViewModelLocator.DlgSnapIC;
                            vm.Init();
                            vm.CurrentDirectory = nodeItem.GetConfigPath();
                            vm.WindowTitle = "Save Snapshot File Name";
                            vm.FileExt = NveAppAttributes.SnapICFileExt;
                            vm.ICType = EnSnapICType.Save;
                            // Fills FileCollection with the snapshot files already in
                            // CurrentDirectory; the overwrite check below relies on this list.
                            vm.LoadFileList();

                            if (DialogService.ShowDialog<DlgSnapICView>(this, vm) == true)
                            {
                                // Overwrite is checked against the listed file names, not the file
                                // system; answering No ends the command without saving.
                                if (vm.FileCollection.Contains(vm.SnapICFileName) && //if file exists already
                                    !ShowYesNoDialog("Snaphsot Exists", "Snaphot " + vm.SnapICFileName + " already exists. Overwrite?", DIALOG_ICON.Warn))

                                {
                                    return;
                                }

                                // A blank name is refused here, after the overwrite check, and
                                // reported as a config error.
                                if (string.IsNullOrEmpty(vm.SnapICFileName))
                                {
                                    NveException.HandleCfgDataException(new NveException("Snapshot file name cannot be blank."), true);
                                    return;
                                }

                                // Saves the snapshot under the name the user chose;
                                // QuickSnapCommand calls the same method with an empty name.
                                SaveSnapIC(vm.SnapICFileName, false, false);
                            }
                        }
                        else
                        {
                            // Reached when GetFirstControlNode returns null; nothing is shown or
                            // saved.
                            NveException.HandleCfgDataException(new NveException("Failed to locate a GAP node in the project."), true);
                        }
                    }, () => IsProjectReadyToSnapIC())
                );
            }

        }

        /// <summary>
        /// Gets the RestoreSnapCommand.
        /// </summary>
        public RelayCommand RestoreSnapCommand
        {
            get
            {
                return _restoreSnapCommand
                    ?? (_restoreSnapCommand = new RelayCommand(() =>
                    {

                        // Uses the same control-node folder as SaveSnapCommand, so restore lists
                        // the files that save writes.
                        NodeItem nodeItem = ConfigDataService.GetFirstControlNode();
                        if (nodeItem != null)
                        {

                            DlgSnapICViewModel vm = ViewModelLocator.DlgSnapIC;
                            vm.Init();
                            vm.CurrentDirectory = nodeItem.GetConfigPath();
                            vm.WindowTitle = "Restore Snapshot File Name";
                            vm.FileExt = NveAppAttributes.SnapICFileExt;
                            // Restore type tells the shared dialog view model to act as a picker
                            // for an existing snapshot rather than to take a new name.
                            vm.ICType = EnSnapICType.Restore;
                            vm.LoadFileList();

                            if (DialogService.ShowDialog<DlgSnapICView>(this, vm) == true)
                            {
                                // A model time of -1 is passed when the user leaves the field
                                // empty or types something that does not parse, e.g. "abc" gives
                                // -1 while "12.5" gives 12.5.
                                double mt = -1;
                                if (vm.ModelTime.Length > 0)
                                {
                                    try
                                    {
                                        // Invariant culture makes the decimal point always '.',
                                        // whatever the current thread's culture is.
                                        mt = Double.Parse(vm.ModelTime, CultureInfo.InvariantCulture); //must use culture info since using Settings.Default is probably in another thread
                                    }
                                    catch
                                    {
                                        mt = -1;
                                    }
                                }
                                // Restores with false as the second argument; RestoreSnapSwCommand
                                // is the same flow with true there.
                                RestoreSnap(vm.SnapICFileName, false, mt, false);
                            }
                        }
                        else
                        {
                            NveException.HandleCfgDataException(new NveException("Failed to locate a GAP node in the project"), true);
                        }
                    }, () => IsProjectReadyToSnapIC())
                );
            }

        }

        /// <summary>
        /// Gets the QuickSnapCommand.
        /// </summary>
        public RelayCommand QuickSnapCommand
        {
            get
            {
                return _quickSnapCommand
                    ?? (_quickSnapCommand = new RelayCommand(() =>
                    {
                        // Skips the dialog and passes an empty name straight to SaveSnapIC,
                        // whereas SaveSnapCommand refuses a blank name.
                        SaveSnapIC("", false, false);
                    }, () => IsProjectReadyToSnapIC())
                );
            }

        }

        /// <summary>
        /// Gets the RestoreSnapSwCommand.
        /// </summary>
        public RelayCommand RestoreSnapSwCommand
        {
            get
            {
                return _restoreSnapSwCommand
                    ?? (_restoreSnapSwCommand = new RelayCommand(() =>
                    {

                        // Same dialog set-up as RestoreSnapCommand; only the flag passed to
                        // RestoreSnap and the error text differ.
                        NodeItem nodeItem = ConfigDataService.GetFirstControlNode();
                        if (nodeItem != null)
                        {

                            DlgSnapICViewModel vm = ViewModelLocator.DlgSnapIC;
                            vm.Init();
                            vm.CurrentDirectory = nodeItem.GetConfigPath();
                            vm.WindowTitle = "Restore Snapshot File Name";
                            vm.FileExt = NveAppAttributes.SnapICFileExt;
                            vm.ICType = EnSnapICType.Restore;
                            vm.LoadFileList();

                            if (DialogService.ShowDialog<DlgSnapICView>(this, vm) == true)
                            {
                                double mt = -1;
                                if (vm.ModelTime.Length > 0)
                                {
                                    try
                                    {
                                        // Parsed with invariant culture as in RestoreSnapCommand,
                                        // falling back to -1 on any parse failure.
                                        mt = Double.Parse(vm.ModelTime, CultureInfo.InvariantCulture);
                                    }
                                    catch
                                    {
                                        mt = -1;
                                    }
                                }
                                // Passes true as the second argument, which is the only change
                                // from RestoreSnapCommand's call.
                                RestoreSnap(vm.SnapICFileName, true, mt, false);
                            }
                        }
                        else
                        {
                            NveException.HandleCfgDataException(new NveException("Failed to locate a Control node in the project"), true);
                        }
                    }, () => IsProjectReadyToSnapIC())
                );
            }

        }

        /// <summary>
        /// Gets the BackToTheFutureCommand.
        /// </summary>
        public RelayCommand BackToTheFutureCommand
        {
            get
            {
                return _backToTheFutureCommand
                    ?? (_backToTheFutureCommand = new RelayCommand(() =>
                    {
                        // Sends the current value of BackToTheFutureOn to the node service; node
                        // errors go to the node-data error handler.
                        NodeDataService.SnapBTF(BackToTheFutureOn, (NveException error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, true);
                            }
                        });
                    }, () => IsProjectReadyToSnapIC())
                );
            }
        }

        /// <summary>
        /// Gets the DeleteAllSnapCommand.
        /// </summary>
        public RelayCommand DeleteAllSnapCommand
        {
            get
            {
                return _deleteAllSnapCommand
                    ?? (_deleteAllSnapCommand = new RelayCommand(() =>
                    {
                        // Deletes every snapshot through the node service with no confirmation
                        // prompt in this command; only errors are reported.
                        NodeDataService.DeleteAllSnaps((NveException error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, true);
                            }
                        });
                    }, () => IsProjectReadyToSnapIC())
                );
            }

        }

        /// <summary>
        /// Gets the OpenStartupViewsCommand.
        /// </summary>
        public RelayCommand OpenStartupViewsCommand
        {
            get
            {
                return _openStartupViewsCommand
                    ?? (_openStartupViewsCommand = new RelayCommand(() =>
                    {
                        // Goes through ShowWelcomeCommand instead of calling the dock manager
                        // directly, so any can-execute rule on that command is respected.
                        if (this.ShowWelcomeCommand.CanExecute(null))
                        {
                            this.ShowWelcomeCommand.Execute(null);
                        }
                    })
                );
            }
        }

        /// <summary>
        /// Gets the LicenseCheckCommand.
        /// </summary>
        public RelayCommand LicenseCheckCommand
        {
            get
            {
                return _licenseCheckCommand
                    ?? (_licenseCheckCommand = new RelayCommand(() =>
                    {
                        string expire;

                        // Both the license level and its expiry text are refreshed together from
                        // one retrying lookup.
                        NveLicenseLevel = GetLicenseLevelWRetry(out expire);
                        NveLicenseExpiration = expire;
                    })
                );
            }
        }

        /// <summary>
        /// Gets the ShowWelcomeCommand.
        /// </summary>
        public RelayCommand ShowWelcomeCommand
        {
            get
            {
                return _showWelcomeCommand
                    ?? (_showWelcomeCommand = new RelayCommand(() =>
                    {
                        DockManagerViewModel.ShowWelcomeView();
                    })
                );
            }

        }

        /// <summary>
        /// Gets the ShowNotes.
        /// </summary>
        public RelayCommand ShowNotesCommand
        {
            get
            {
                return _showNotesCommand
                    ?? (_showNotesCommand = new RelayCommand(() =>
                    {
                        // The command is always enabled, so the open-project check is made here
                        // and reported as an error instead of disabling the menu item.
                        if (IsProjectOpen())
                        {
                            DockManagerViewModel.ShowNotesView();
                        }
                        else
                        {
                            NveException.HandleCfgDataException(new NveException("Please open a project first."), true);
                        }
                    })
                );
            }

        }

        /// <summary>
        /// Gets the ShowLogsCommand.
        /// </summary>
        public RelayCommand ShowLogsCommand
        {
            get
            {
                return _showLogsCommand
                    ?? (_showLogsCommand = new RelayCommand(() =>
                    {
                        DockManagerViewModel.ShowLogsView();
                    })
                );
            }

        }

        /// <summary>
        /// Gets the ShowATCommand.
        /// </summary>
        public RelayCommand ShowATCommand
        {
            get
            {
                return _showATCommand
                    ?? (_showATCommand = new RelayCommand(() =>
                    {
                        // The AT view is given a folder built from the project path and the AT
                        // folder name when both are known, otherwise an empty path.
                        var projPath = GetProjectPath();
                        var atPath = GetAtFolder();
                        if (!string.IsNullOrEmpty(atPath) && !string.IsNullOrEmpty(projPath))
                        {
                            // Plain string concatenation with no separator added, so the result
                            // depends on how the two parts are returned, e.g. "C:\Prj\" + "AT"
                            // gives "C:\Prj\AT".
                            var fullAtPath = projPath + atPath;
                            ViewModelLocator.AT.Init(fullAtPath);
                        }
                        else
                        {
                            ViewModelLocator.AT.Init(string.Empty);
                        }
                        
                        // The view is shown in every case, even when it was given an empty path.
                        DockManagerViewModel.ShowATView();
                    }, () => true)
                );
            }

        }

        /// <summary>
        /// Gets the ATStartCommand.
        /// </summary>
        public RelayCommand ATStartCommand
        {
            get
            {
                return _aTStartCommand
                    ?? (_aTStartCommand = new RelayCommand(() =>
                    {
                        // Legacy AT comms are blocked once the simulation has run in AT tab mode;
                        // the same guard appears in the stop, config and open commands.
                        if (GetAtRunMode() == ATRunMode.AT_ModeAT)
                        {
                            ViewModelLocator.Main.ShowOkDialog("AT Legacy Error", "Cannot run AT legacy comms after running with the AT tab. Re-start simulation to do so", DIALOG_ICON.Error);
                            return;
                        }

                        // The start request goes through the node service, and failures are
                        // reported with a start-specific message.
                        NodeDataService.StartATComs((NveException error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, "Error sending command to start AT", true);
                            }
                        });

                    }, () => ShowAtStartCommsEnabled())
                );
            }

        }


        /// <summary>
        /// Gets the ATStopCommand
        /// </summary>
        public RelayCommand ATStopCommand
        {
            get
            {
                return _aTStopCommand
                    ?? (_aTStopCommand = new RelayCommand(() =>
                    {
                        if (GetAtRunMode() == ATRunMode.AT_ModeAT)
                        {
                            ViewModelLocator.Main.ShowOkDialog("AT Legacy Error", "Cannot run AT legacy comms after running with the AT tab. Re-start simulation to do so", DIALOG_ICON.Error);
                            return;
                        }

                        // Stop uses the same mode guard as start, and its can-execute rule is
                        // ShowAtStopCommsEnabled instead of the start one.
                        NodeDataService.StopATComs((NveException error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, "Error Sending AT Command", true);
                            }
                        });

                    }, () => ShowAtStopCommsEnabled())
                );
            }

        }

        /// <summary>
        /// Gets the ATConfigCommand
        /// </summary>
        public RelayCommand ATConfigCommand
        {
            get
            {
                return _aTConfigCommand
                    ?? (_aTConfigCommand = new RelayCommand(() =>
                    {

                        if (GetAtRunMode() == ATRunMode.AT_ModeAT)
                        {
                            ViewModelLocator.Main.ShowOkDialog("AT Legacy Error", "Cannot run AT legacy comms after running with the AT tab. Re-start simulation to do so", DIALOG_ICON.Error);
                            return;
                        }

                        // The AT configuration dialog view model is shared and is reset by Init
                        // before each showing.
                        var vm = ViewModelLocator.DlgConfigAT;

                        vm.Init();

                        // An error is reported only when the dialog was accepted and the view
                        // model then reports a non-zero error condition; a cancelled dialog shows
                        // nothing.
                        if (DialogService.ShowDialog<DlgConfigATView>(this, vm) == true && vm.IsErrorConition != 0)
                        {
                            ShowOKMessage("AT Configuration Error", vm.ErrorString);
                        }
                    }, () => ShowAtStartCommsEnabled())
                );
            }

        }

        /// <summary>
        /// Gets the ATOpenCommand
        /// </summary>
        public RelayCommand ATOpenCommand
        {
            get
            {
                return _aTOpenCommand
                    ?? (_aTOpenCommand = new RelayCommand(() =>
                    {
                        // Same legacy-mode guard as the other AT commands, but this command is
                        // always enabled.
                        if (GetAtRunMode() == ATRunMode.AT_ModeAT)
                        {
                            ViewModelLocator.Main.ShowOkDialog("AT Legacy Error", "Cannot run AT legacy after running with the AT tab. Re-start simulation to do so", DIALOG_ICON.Error);
                            return;
                        }

                        RunAT();

                    }, () => true)
                );
            }

        }

        /// <summary>
        /// Gets the RunCommand
        /// </summary>
        public RelayCommand RunCommand
        {
            get
            {
                return _runCommand
                    ?? (_runCommand = new RelayCommand(() =>
                    {
                        // When a project is open but not yet loaded, Run only loads all nodes;
                        // running happens on the next Run once loading is done.
                        if (!IsProjectLoadedOrLoading() && IsProjectOpen())
                        {
                            // Goes through LoadAllNodesCommand's own can-execute check so its
                            // rules still apply.
                            if (this.LoadAllNodesCommand.CanExecute(null))
                            {
                                this.LoadAllNodesCommand.Execute(null);
                            }
                        }
                        else
                        {
                            // In every other case all nodes are told to run, and IsProjectRunning
                            // becomes true only if the callback reports no error.
                            NodeDataService.RunAllNodes((NveException error) =>
                            {
                                if (error != null)
                                {
                                    NveException.HandleNodeDataException(error, true);
                                }
                                else
                                {
                                    IsProjectRunning = true;
                                }
                            });
                        }

                    }, () => IsProjectReadyToRun())

                );
            }

        }
        /// <summary>
        /// Gets the pause commmand
        /// </summary>
        public RelayCommand PauseCommand
        {
            get
            {
                return _pauseCommand
                    ?? (_pauseCommand = new RelayCommand(() =>
                    {
                        // On success IsProjectRunning becomes false, which also turns off this
                        // command's own can-execute predicate.
                        NodeDataService.PauseAllNodes((NveException error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, true);
                            }
                            else
                            {
                                IsProjectRunning = false;
                            }
                        });
                    }, () => IsProjectRunning)
                );
            }

        }
        /// <summary>
        /// Steps the nodes by the integer command parameter n, which is passed straight to
        /// SingleStep; on success the project counts as not running.
        /// </summary>
        public RelayCommand<int> SingleStepCommand
        {
            get
            {
                return _singleStepCommand
                    ?? (_singleStepCommand = new RelayCommand<int>((int n) =>
                    {
                        NodeDataService.SingleStep(n, (NveException error) =>
                        {
                            if (error != null)
                            {
                                NveException.HandleNodeDataException(error, true);
                            }
                            else
                            {
                                IsProjectRunning = false;
                            }
                        });
                    }, (int n) => IsProjectReadyToSingleStep())
                );
            }
        }


        /// <summary>
        /// Gets the SetDefaultWelcomeImageCommand.
        /// </summary>
        public RelayCommand SetDefaultWelcomeImageCommand
        {
            get
            {
                return _setDefaultWelcomeImageCommand
                    ?? (_setDefaultWelcomeImageCommand = new RelayCommand(() =>
                    {

                        // The dialog starts from the stored image setting when it is set,
                        // otherwise from the application folder.
                        string currentFile = Properties.Settings.Default.DefaultWelcomeImage.ToString();
                        string dir = NveAppAttributes.AppPath;
                        if (currentFile.Length > 0)
                        {
                            dir = currentFile;
                        }


                        // CheckFileExists is false, so a name that is not on disk can come back
                        // and is handled below.
                        var dlgAsk = new OpenFileDialogSettings
                        {
                            Title = "Select Image",
                            InitialDirectory =  dir,
                            Filter = "Image Files|*.jpg;*.png;*.bmp|All Files (*.*)|*.*",
                            CheckFileExists = false
                        };
                        if (DialogService.ShowOpenFileDialog(this, dlgAsk) == true)
                        {
                            // A chosen file that exists becomes the welcome image; a non-existent
                            // one clears the setting back to an empty string.
                            if (File.Exists(dlgAsk.FileName))
                            {
                                Properties.Settings.Default.DefaultWelcomeImage = dlgAsk.FileName;
                            }
                            else
                            {
                                Properties.Settings.Default.DefaultWelcomeImage = "";
                            }

                            // The setting is saved at once and the welcome background redrawn, so
                            // the change lasts across restarts and shows straight away.
                            Properties.Settings.Default.Save();
                            UpdateWelcomeBackground();
                        }

                    }, () => true));
            }

        }

        /// <summary>
        /// Gets the UpdateSpreadsheetCommand
        /// </summary>
        public RelayCommand UpdateSpreadsheetCommand
        {
            get
            {
                return _updateSpreadsheetCommand
                    ?? (_updateSpreadsheetCommand = new RelayCommand(() =>
                    {
                        InstalledGaps installedGaps;
                        // A value of 0 from GetInstalledGaps means no GAP installation was found,
                        // and the utility stops with an error.
                        NativeMethodAccessors.GetInstalledGaps(out installedGaps);
                        if (installedGaps == 0)
                        {
                            ShowOkDialog("Update Spreadsheet", "GAP not installed. This utility cannot run.", DIALOG_ICON.Error);
                            return;
                        }

                        var vm = ViewModelLocator.DlgIOUpdate;

                        vm.Init();

                        // The table folder defaults to the open project's path and falls back to
                        // the application's project path when there is none; the GAP file starts
                        // empty.
                        vm.TabFolder = GetProjectPath();
                        vm.GapFile = string.Empty;

                        if (string.IsNullOrEmpty(vm.TabFolder))
                        {
                            vm.TabFolder = NveAppAttributes.ProjectPath;
                        }

                        if (DialogService.ShowDialog<DlgIOUpdateView>(this, vm) == true)
                        {
                            Telemetry.GenericEvent("Run Spreadsheet Utility");

                            // Overwrite is checked against the file system for the new spreadsheet
                            // path, and answering No stops before the tool runs.
                            if (File.Exists(vm.NewSpreadFile) && //if file exists already
                                !ShowYesNoDialog("Spreadsheet Utility", "The new spreadsheet already exists. Overwrite?", DIALOG_ICON.Warn))

                            {
                                return;
                            }

                            uint numMissing = 0;
                            string errorMessage = "Await failed";
                            // The checkbox options are passed in order as a fixed list of
                            // booleans; numMissing and errorMessage are filled in by the tool and
                            // read in the callback.
                            NodeDataService.RunSpreadsheetTool(vm.TabFolder, vm.GapFile, vm.TmplSpreadFile, vm.NewSpreadFile, vm.IsUseDescriptionChecked,
                                vm.IsUseUnitsChecked, vm.IsUseGroupChecked, vm.IsUseUsageChecked, vm.IsUseChannelNumberChecked, vm.IsMatchDescriptionChecked,
                                vm.IsMatchBlockNameChecked, vm.IsMatchCategoryChecked, vm.IsMatchGroupChecked, vm.IsMatchUnitsChecked, vm.IsMatchUsageChecked, vm.IsCopyFormatChecked,
                                ref numMissing, out errorMessage, (NveException error) =>
                                {
                                    // A service error is shown as a warning. Otherwise a non-empty
                                    // error message wins, then the count decides, e.g. numMissing
                                    // 3 gives "built successfully but with 3 missing variables."
                                    // plus a pointer to missingData.txt.
                                    if (error != null)
                                    {
                                        NveException.HandleWarningException(error, true);
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(errorMessage))
                                        {
                                             ShowOkDialog("Update Spreadsheet", errorMessage, DIALOG_ICON.Error);
                                        }
                                        else
                                        { 
                                            if (numMissing == 0 )
                                            {
                                                 ShowOkDialog("Update Spreadsheet", vm.NewSpreadFile + " built successfully.",DIALOG_ICON.Info);
                                            }
                                            else
                                            {
                                                ShowOkDialog("Update Spreadsheet", vm.NewSpreadFile + " built successfully but with " + string.Format("{0} missing variables. ", numMissing) +
                                                   "See missingData.txt in the spreadsheet folder for more information.", DIALOG_ICON.Warn);
                                            }
                                        }                                   
                                        
                                    }

                            });

                        }

                    }, () => true));
            }
        }

        /// <summary>
        /// Gets the IpMapCommand
        /// </summary>
        public RelayCommand IpMapCommand
        {
            get
            {
                return _ipMapCommand
                    ?? (_ipMapCommand = new RelayCommand(() =>
                    {
                        // The IP map dialog view model is reset by Init and shown; its result is
                        // not used here.
                        var vm = ViewModelLocator.DlgIpMap;

                        vm.Init();

                        DialogService.ShowDialog<DlgIpMapView>(this, vm);
                    }, () => true));
            }
        }

        /// <summary>
        /// Gets the Nve_IPMaintenanceCommand
        /// </summary>
        public RelayCommand Nve_IPMaintenanceCommand
        {
            get
            {
                return _nve_IPMaintenanceCommand
                    ?? (_nve_IPMaintenanceCommand = new RelayCommand(() =>
                    {

                        // The telemetry event is logged before the tool is started, so it is
                        // recorded even if starting the tool fails.
                        Telemetry.GenericEvent("Run IP Maintenance");

                        RunNve_IPMaintenance();
                    }, () => true));
            }
        }

        /// <summary>
        /// Gets the ControlAssistantCommand
        /// </summary>
        public RelayCommand ControlAssistantCommand
        {
            get
            {
                return _controlAssistantCommand
                    ?? (_controlAssistantCommand = new RelayCommand(() =>
                    {

                        // Logs a telemetry event, then starts the control assistant; the command
                        // is always enabled.
                        Telemetry.GenericEvent("Run Control Assistant");

                        RunControlAssistant();

                    }, () => true));
            }
        }

        /// <summary>
        /// Gets the ToolKitCommand
        /// </summary>
        public RelayCommand ToolKitCommand
        {
            get
            {
                return _ToolKitCommand
                    ?? (_ToolKitCommand = new RelayCommand(() =>
                    {

                        // Logs a telemetry event, then starts the toolkit; the command is always
                        // enabled.
                        Telemetry.GenericEvent("Run ToolKit");

                        RunToolKit();

                    }, () => true));
            }
        }


        /// <summary>
        /// Gets the GapToGapCommand
        /// </summary>
        public RelayCommand GapToGapCommand
        {
            get
            {
                return _gapToGapCommand
                    ?? (_gapToGapCommand = new RelayCommand(() =>
                    {
                        InstalledGaps installedGaps;
                        // Uses the same GAP installation check as the spreadsheet utility and
                        // stops when none is found.
                        NativeMethodAccessors.GetInstalledGaps(out installedGaps);
                        if (installedGaps == 0)
                        {
                            ShowOkDialog("GAP-GAP Builder", "GAP not installed. This utility cannot run.", DIALOG_ICON.Error);
                            return;
                        }

                        var vm = ViewModelLocator.DlgGapToGap;
                        vm.Init();
                        // The dialog starts in the open project's folder, or in the application's
                        // project path when no project path is available.
                        vm.InitialFolder = GetProjectPath();
                        if (string.IsNullOrEmpty(vm.InitialFolder))
                        {
                            vm.InitialFolder = NveAppAttributes.ProjectPath;
                        }

                        DialogService.ShowDialog<DlgGapToGapView>(this, vm);

                        // Logged after the dialog closes, whatever the dialog returned.
                        Telemetry.GenericEvent("Run GAP-GAP Utility");
                    }, () => true));
            }
        }


    }       // class MainViewModel
}           // namespace nVe.ViewModel
