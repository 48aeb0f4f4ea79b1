/*
 * Defines the main view model's tool, license, help, project and per-node commands as lazily built
 * RelayCommand properties. On first read, each getter creates its command and stores it in a
 * backing field, and later reads return that same instance. Most commands either fetch a dialog
 * view model from ViewModelLocator, call Init and show it modally through DialogService, or ask
 * DockManagerViewModel to show a view for the given NodeItem. Several can-execute predicates
 * disable their command while a project is loaded or loading. Unzipping a project runs
 * UnzipProjectCommand, then ExtractArchive, then ExtractFiles, and finally OpenProjectCommand, so
 * the extracted project opens through the same path as a normal open.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using MvvmDialogs.FrameworkDialogs.SaveFile;
using nVe.DataServices;
using nVe.Properties;
using nVe.Telemetry;
using nVe.Utility;
using nVe.ViewModel.Dialogs;
using nVe.Views.Dialogs;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using VWF;
using VWF_Common = VWF.VWF_Common;
using System.IO.Compression;
using nVe.Utils;
using MvvmDialogs.FrameworkDialogs;

namespace nVe.ViewModel
{
    // nVe specific functionality for the main application
    public partial class MainViewModel
    {
        //-----------------------------------------------------------
        // Commands:
        //-----------------------------------------------------------
        #region Commands

		#region GAP Block Builder

		public RelayCommand GapBlockBuilderCommand
		{
			get
			{
				// The ?? pattern builds the command only when the field is still null, so bindings
				// that read this property repeatedly share one command object and one can-execute
				// state.
				return _gapBlockBuilderCommand ?? (_gapBlockBuilderCommand = new RelayCommand(
					() =>
					{
						InstalledGaps installedGaps;
						// The native query reports through an out value which GAPs are installed;
						// with NO_GAPS the command ends here, before any dialog view model is
						// touched.
						NativeMethodAccessors.GetInstalledGaps(out installedGaps);
						if (installedGaps == InstalledGaps.NO_GAPS)
						{
							ShowOkDialog("GAP Block Builder", "GAP not installed. This utility cannot run.", Dialogs.DIALOG_ICON.Error);
							return;
						}

						var vm = ViewModelLocator.DlgGapBlockBuilder;
						// Init runs before InitialFolder is assigned, so the folder set below is
						// the value the dialog receives.
						vm.Init();

						// GetProjectPath can yield null or empty, for example when no project is
						// open; the next check then falls back to the application-wide
						// NveAppAttributes.ProjectPath.
						vm.InitialFolder = GetProjectPath();
						// if the initial folder was not set, use the default project folder
						if (string.IsNullOrEmpty(vm.InitialFolder))
						{
							vm.InitialFolder = NveAppAttributes.ProjectPath;
						}

						// ShowDialog is modal and blocks until the dialog closes, so the telemetry
						// event is recorded only after the user has finished with the builder.
						DialogService.ShowDialog<DlgGapBlockBuilderView>(this, vm);
						Telemetry.GenericEvent("Running GAP Block Builder");
					},
					() => { return true; }));
			}
		}
		#endregion

		/// <summary>
		/// The NodeItem parameter is not read; the input file always comes from the WinForms open
		/// dialog below, and the can-execute predicate keeps the command always enabled.
		/// </summary>
		public RelayCommand<NodeItem> DataLogConvTmdOtdCommand
        {
            get
            {
                return _dataLogConvTmdOtdCommand ?? (_dataLogConvTmdOtdCommand = new RelayCommand<NodeItem>
                (
                    p => 
                    {
                        // Setup the Open File dialog box to allow the user to select a file for conversion
                        System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog
                        {
                            Title = "Select Data Log",
                            Filter = "DataLogFile (.tmd)|*.tmd",
                            CheckFileExists = true
                        };
                        // Any result other than OK, such as Cancel or closing the dialog, leaves
                        // the command without converting anything. CheckFileExists means a chosen
                        // path names an existing file.
                        if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // Once the file has been selected, convert it to the .otd format
                            NodeDataService.ConvertTmdToOtd(openFileDialog.FileName,
                                (NveException error) =>
                            {
                                // ConvertTmdToOtd reports its outcome through this callback, where
                                // a null error means success. A non-null error goes to
                                // HandleNodeDataException with true, and the return skips the
                                // success message.
                                if (error != null)
                                {
                                    NveException.HandleNodeDataException(error, true);
                                    return;
                                }
                                // Let the user know that this process is finished
                                ShowOKMessage(".tmd to .otd Datalog Conversion", "Success!", EnLogLevel.INFO);
                            });
                        }
                    },
                    p =>
                    {
                        return true;
                    }
                ));
            }
        }

        /// <summary>
        /// Same flow as the .tmd conversion, but it accepts only .otd files and calls
        /// ConvertOtdToCsv. The NodeItem parameter is ignored here as well.
        /// </summary>
        public RelayCommand<NodeItem> DataLogConvOtdCsvCommand
        {
            get
            {
                return _dataLogConvOtdCsvCommand ?? (_dataLogConvOtdCsvCommand = new RelayCommand<NodeItem>
                (
                    p =>
                    {
                        // Setup the Open File dialog box to allow the user to select a file for conversion
                        System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog
                        {
                            Title = "Select Data Log",
                            Filter = "DataLogFile (.otd)|*.otd",
                            CheckFileExists = true
                        };
                        if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // Once the file has been selected, convert it to Comma Separated Values (CSV) format
                            NodeDataService.ConvertOtdToCsv(openFileDialog.FileName,
                                (NveException error) =>
                                {
                                    // A null error means the CSV conversion succeeded; otherwise
                                    // the exception is handled and the success message is skipped.
                                    if (error != null)
                                    {
                                        NveException.HandleNodeDataException(error, true);
                                        return;
                                    }
                                    // Let the user know that this process is finished
                                    ShowOKMessage(".otd to .csv Datalog Conversion", "Success!", EnLogLevel.INFO);
                                }
                            );
                        }
                    },
                    p =>
                    {
                        return true;
                    }
                ));
            }
        }

        /// <summary>
        /// Opens the project build dialog. It is disabled while a project is loaded or being
        /// loaded, like the other project-creating commands in this file.
        /// </summary>
        public RelayCommand<NodeItem> IPCSProjectBuilderCommand
        {
            get
            {
                return _iPCSProjectBuilderCommand ?? (_iPCSProjectBuilderCommand = new RelayCommand<NodeItem>
                (
                    p =>
                    {
                        var vm = ViewModelLocator.DlgProjectBuild;
                        vm.Init();
                        DialogService.ShowDialog<DlgProjectBuildView>(this, vm);
                    },
                    p =>
                    {
                        return (IsProjectLoadedOrLoading() == false);
                    }
                ));
            }
        }

        public RelayCommand NveServerConfigCommand
        {
            get
            {
                return _nveServerConfigCommand ?? (_nveServerConfigCommand = new RelayCommand(
                    () =>
                    {
                        // The server configuration dialog is always available; Init prepares its
                        // view model before it is shown.
                        var vm = ViewModelLocator.DlgNveServer;
                        vm.Init();
                        DialogService.ShowDialog<DlgNveServerView>(this, vm);
                    },
                    () => { return true; }));
            }
        }


        //---------------------------------------------
        // License Commands
        //---------------------------------------------

        public RelayCommand LicenseAuthorizeCommand
        {
            get
            {
                return _licenseAuthorizeCommand ?? (_licenseAuthorizeCommand = new RelayCommand(
                    () =>
                    {
                        var vm = ViewModelLocator.License;
                        vm.Init();
                        // ShowDialog returns bool?; comparing with true treats both false and null
                        // (closed without a result) as not accepted.
                        bool result = DialogService.ShowDialog<DlgLicenseView>(this, vm) == true;
                        // After an accepted license dialog, the level is re-read through
                        // LicenseGetLevelCommand, so NveLicenseLevel and the user's message
                        // reflect the new license. CanExecute is checked first so that any gate on
                        // that command is respected.
                        if (result && LicenseGetLevelCommand.CanExecute(null))
                        {
                            LicenseGetLevelCommand.Execute(null);
                        }
                    },
                    () => { return true; }));
            }
        }

        // Obtain the License Level
        public RelayCommand LicenseGetLevelCommand
        {
            get
            {
                return _licenseGetLevelCommand ?? (_licenseGetLevelCommand = new RelayCommand(
                    () =>
                    {
                        bool licenseNeedsRefresh = false;
                        String status, foo;
                        string errorString;
                        // The native verify call returns a numeric level that is cast to
                        // VWF_Common.LicenseLevel and stored in NveLicenseLevel. It also fills the
                        // status text through an out parameter.
                        NveLicenseLevel = (VWF_Common.LicenseLevel)NativeMethodAccessors.VWFVerifyLicense(ref licenseNeedsRefresh, out status, out errorString);
                        // GetLicenseLevelString turns the stored level into display text. The
                        // dialog then shows that text, a newline, and the native status string.
                        foo = GetLicenseLevelString(NveLicenseLevel);
                        ShowOkDialog("License Level", "License level is " + foo + ".\n" + status, nVe.ViewModel.Dialogs.DIALOG_ICON.Info);
                    },
                    () => { return true; }));
            }
        }


        // Kill License
        public RelayCommand KillLicenseCommand
        {
            get
            {
                return _killLicenseCommand ?? (_killLicenseCommand = new RelayCommand(
                    () =>
                    {
                        // This is a destructive action, so any answer other than OK, including
                        // closing the dialog, returns before the native kill is attempted.
                        var yesno = ShowOkCancelDialog("Kill License", "Are you sure you want to kill the nVe license? nVe will shutdown and need to be re-licensed.", Dialogs.DIALOG_ICON.Warn);
                        if (yesno != true)
                        {
                            return;
                        }

                        string unlicenseResult = String.Empty;
                        // VWFKillLicense reports success through its return value; on failure
                        // unlicenseResult carries the text shown in the warning dialog below.
                        if (NativeMethodAccessors.VWFKillLicense(out unlicenseResult))
                        {
                            // ConfirmAppExit gives the user a chance to stop the shutdown. If it
                            // returns false, the application keeps running and only an
                            // informational dialog is shown.
                            if (ConfirmAppExit())
                            {
                                Application.Current.Shutdown();
                                return;
                            }
                            else
                            {
                                ShowOkDialog("Kill License", "Killing the license was aborted.", Dialogs.DIALOG_ICON.Info);
                            }
                        }
                        else
                        {
                            ShowOkDialog("Kill License", unlicenseResult, Dialogs.DIALOG_ICON.Warn);
                        }
                    },
                    () => { return true; }));
            }
        }

        // Transfer License
        public RelayCommand TransferLicenseCommand
        {
            get
            {
                return _transferLicenseCommand ?? (_transferLicenseCommand = new RelayCommand(
                    () =>
                    {
                        // A transfer is refused while a project is open; the user must close it
                        // before the confirmation is even asked.
                        if (IsProjectOpen() == true)
                        {
                            ShowOkDialog("Transfer License", "Please close the project before transferring the license", Dialogs.DIALOG_ICON.Error);
                            return;
                        }

                        var yesno = ShowYesNoDialog("Transfer License", "Are you sure you want to transfer the nVe license? The nVe license on this computer will be removed.", Dialogs.DIALOG_ICON.Warn);
                        if (yesno != true)
                        {
                            return;
                        }

                        var vm = ViewModelLocator.DlgTransferLicense;
                        vm.Init();
                        // Only a true result from the transfer dialog goes on to remove the local
                        // license. A false or null result ends the command with nothing changed.
                        bool? result = DialogService.ShowDialog<DlgTransferLicenseView>(this, vm);

                        if (result == true)
                        {
                            string unlicenseResult = String.Empty;
                            // The return value of VWFKillLicense is not checked here. The code
                            // looks only at unlicenseResult, and any non-empty text is shown as an
                            // error.
                            NativeMethodAccessors.VWFKillLicense(out unlicenseResult);
                            if (string.IsNullOrEmpty(unlicenseResult) == false)
                            {
                                ShowOkDialog("nVe License Transfer", unlicenseResult, Dialogs.DIALOG_ICON.Error);
                            }
                            // The shutdown runs whether or not an error text was shown, so an
                            // accepted transfer always ends the application.
                            Application.Current.Shutdown();
                        }
                    },
                    () => { return true; }));
            }
        }


		public RelayCommand TestCommand
		{
			get
			{
				return _testCommand ?? (_testCommand =
					new RelayCommand(() =>
					{
						
					},
						() => { return true; }));
			}

		}


		//---------------------------------------------
		// Help Commands
		//---------------------------------------------

		public RelayCommand ShowHelpCommand
        {
            get
            {
                return _showHelpCommand ?? (_showHelpCommand = new RelayCommand(
                    () =>
                    {
						// The compiled help file is expected beside the application in
						// NveAppAttributes.AppPath; no existence check is made before opening it.
						string helpFile = Path.Combine(NveAppAttributes.AppPath, "nVe Help.chm");
                        // Take care of the Help
                        Telemetry.GenericEvent("Opening Help Document");
                        try
                        {
                            // ShowHelp is called with a null parent control. Any exception it
                            // throws is caught below, logged with ELog and reported to the user,
                            // so a missing or broken help file never ends the command with an
                            // error.
                            System.Windows.Forms.Help.ShowHelp(null, helpFile);
                        }
                        catch
                        {
                            ELog("Error opening " + helpFile + ".");
                            ShowOKMessage("nVe Help Error", helpFile + " could not be opened.", EnLogLevel.ERROR);
                        }
					}));
            }
        }

        //---------------------------------------------
        // Show Help Html Command
        //---------------------------------------------

        // Find and open an html within the help document (*.chm). nVe passes its Element descriptor. That html file has already been found and will be
        // displayed to provide context sensitive help.
        public RelayCommand<string> ShowHelpHtmlCommand
        {
            get
            {
                // The string parameter is a topic path inside the .chm. It is passed to ShowHelp
                // with HelpNavigator.Topic so that the viewer opens that page instead of the
                // default one.
                return _showHelpHtmlCommand ?? (_showHelpHtmlCommand = new RelayCommand<string>
                (
                    htmlFile =>
                    {
						string helpFile = Path.Combine(NveAppAttributes.AppPath, "nVe Help.chm");
                        Telemetry.GenericEvent("Opening Help Document");
                        try
                        {
                            // If htmlFile is null or names no topic, the outcome depends on the
                            // help viewer; only exceptions are caught and reported below.
                            System.Windows.Forms.Help.ShowHelp(null, helpFile, System.Windows.Forms.HelpNavigator.Topic, htmlFile);
                        }
                        catch
                        {
                            ELog("Error opening " + helpFile + ".");
                            ShowOKMessage("nVe Help Error", helpFile + " could not be opened.", EnLogLevel.ERROR);
                        }
					}
                ));
            }
        }

		//---------------------------------------------
		// Show Diagnostic Log Command
		//---------------------------------------------
		public RelayCommand ShowDiagnosticLogCommand
        {
            get
            {
                return _showDiagnosticLogCommand ?? (_showDiagnosticLogCommand = new RelayCommand(
                    () =>
                    {
                        // The log is read from the per-user application data folder in
                        // NveDataConst.NveAppDataLocation, not from the install folder.
                        string logfile = Path.Combine(NveDataConst.NveAppDataLocation, "nVe.log");
                        // If the log file does not exist the command does nothing and shows no
                        // message.
                        if(File.Exists(logfile))
                        {
							// The log path is handed directly to Process.Start, so which program
							// opens it is left to the operating system.
							Process.Start(logfile);
						}
                    }));
            }
        }



		//---------------------------------------------
		// About Command
		//---------------------------------------------

		public RelayCommand ShowAboutCommand
        {
            get
            {
                return _showAboutCommand ?? (_showAboutCommand = new RelayCommand(
                    () =>
                    {
                        // Shows the modal About dialog after Init; the command has no can-execute
                        // predicate, so it is always enabled.
                        var vm = ViewModelLocator.DlgAbout;
                        vm.Init();
                        DialogService.ShowDialog<DlgAboutView>(this, vm);
                    }));
            }
        }

        //---------------------------------------------
        // Port Settings
        //---------------------------------------------

        #region Port Settings Commands

        public RelayCommand<PortSetCfgViewModel> LoadPortSettingsCommand
        {
            get
            {
                return _loadPortSettingsCommand ?? (_loadPortSettingsCommand = new RelayCommand<PortSetCfgViewModel>
                (
                    p =>
                    {
                        // The shared CustomStatusViewModel gets its message from the port settings
                        // view model before the status window is raised, so the window opens with
                        // the right text.
                        CustomStatusViewModel csvm = this.CustomStatusViewModel;
                        csvm.StatusMessage = p.StatusMessage;
                        csvm.WindowTitle = "Please Wait ...";
                        RaiseCustomStatusShowEvent();

                        VLog("LoadPortSettingsCommand is creating the thread to read the port settings");
						
                        // LoadSettingsFromConfig(true) runs on a thread-pool task so the status
                        // window can be raised first.
                        Task myTask = Task.Factory.StartNew(() =>
                        {
                            p.LoadSettingsFromConfig(true);
                        });

                        // Close the status window once the settings are loaded.
                        myTask.ContinueWith(task =>
                        {
                            RaiseCustomStatusCloseEvent(true);
                        }, TaskScheduler.FromCurrentSynchronizationContext());

						// WaitAny blocks the calling thread until the load finishes, and it does
						// not rethrow a task's exception. Because the continuation is queued on
						// the same UI context, it can only close the status window after this
						// command returns and the thread is free.
						Task.WaitAny(myTask);
                    },
                    p =>
                    {
                        return true;
                    }
                ));
            }
        }

        #endregion // Port Settings Commands

        #region DynIO Commands

        /// <summary>
        /// Enabled only when IsProjectLoaded is true. The status window is shown before LoadCommand
        /// runs, so it is visible during the load.
        /// </summary>
        public RelayCommand<DlgSpreadsheetViewModel> LoadDynIOCommand
        {
            get
            {
                return _loadDynIOCommand ?? (_loadDynIOCommand = new RelayCommand<DlgSpreadsheetViewModel>
                (
                    p =>
                    {
                        CustomStatusViewModel csvm = this.CustomStatusViewModel;
                        csvm.StatusMessage = p.StatusMessage;
                        csvm.WindowTitle = "Please Wait ...";
                        RaiseCustomStatusShowEvent();

                        // A false result from LoadCommand closes the status window at once. On
                        // true the window stays open, and this method does not close it.
                        if(!p.LoadCommand())
                            RaiseCustomStatusCloseEvent(true);
                    },
                    p =>
                    {
                        return IsProjectLoaded;
                    }
                ));
            }
        }

        #endregion // DynIO Commands

        //---------------------------------------------
        // NVE Project Commands
        //---------------------------------------------

        #region nVe Project Commands

        public RelayCommand<string> OpenProjectCommand
        {
            get
            {
                return _openProjectCommand ?? (_openProjectCommand = new RelayCommand<string>
                (
                    p =>
                    {
                        // The string parameter is the project file path, passed unchanged to
                        // OpenNveProjectFile. ExtractArchive also reaches this command with the
                        // extracted project's path.
                        OpenNveProjectFile(p);
                    },
                    p =>
                    {
                        // Blocks opening a second project while one is loaded or still loading.
                        // ExtractArchive checks this same predicate before opening what it
                        // extracted.
                        return (IsProjectLoadedOrLoading() == false);
                    }
                ));
            }
        }

        #endregion // nVE Project Commands

        #region CreateProjectCommands

        public RelayCommand<string> CreateProjectCommand
        {
            get
            {
                return _createProjectCommand ?? (_createProjectCommand = new RelayCommand<string>
                (
                    p =>
                    {
                        // The parameter is passed unchanged to CreateNveProjectFile, under the
                        // same loaded-or-loading gate as opening a project.
                        CreateNveProjectFile(p);
                    },
                    p =>
                    {
                        return (IsProjectLoadedOrLoading() == false);
                    }
                ));
            }
        }

        #endregion // CreateProjectCommands

        #region IPCSProjectBuildCommand

        public RelayCommand<string> IPCSProjectBuildCommand
        {
            get
            {
                return _iPCSProjectBuildCommand ?? (_iPCSProjectBuildCommand = new RelayCommand<string>
                (
                    p =>
                    {
                        // The command ignores its parameter and reads App.ConfigurationToOpen
                        // instead. FileInfo throws if that value is null or empty, and the
                        // exception is not caught here.
                        FileInfo configFileInfo = new FileInfo(App.ConfigurationToOpen);
                        IPCSProjectBuild ipcsProjectBuild = new IPCSProjectBuild();
                        // The project is built in the directory that holds the configuration file.
                        // The last two arguments are always opposite values derived from
                        // App.ProjectRunOnOpen, so exactly one of them is true.
                        ipcsProjectBuild.BuildIPCSProject(App.ConfigurationToOpen,configFileInfo.DirectoryName, !App.ProjectRunOnOpen, App.ProjectRunOnOpen);
                    },
                    p =>
                    {
                        return (IsProjectLoadedOrLoading() == false);
                    }
                ));
            }
        }

        #endregion // IPCSProjectBuildCommand

        /// <summary>
        /// Writes every file entry of the archive under baseFolder, overwriting files that already exist. The
        /// directories must already exist, which ExtractArchive guarantees.
        /// </summary>
        private static void ExtractFiles(string baseFolder, ZipArchive zipArchive)
        {
            // Entries with an empty Name are directory entries, such as "Proj/", and get no file
            // written. Every path is built relative to baseFolder with
            // NetSimUtils.CombinePathClean.
            foreach (ZipArchiveEntry entry in zipArchive.Entries)
            {
                String path = NetSimUtils.CombinePathClean(baseFolder, entry.FullName);
                // For an entry such as "Proj/a.txt" that already exists on disk, a read-only
                // attribute is cleared first, because ExtractToFile cannot overwrite a read-only
                // file even when overwrite is true.
                if (entry.Name.Length > 0 && File.Exists(path))
                {
			        FileAttributes attr = File.GetAttributes(path);
			        if (attr.HasFlag(FileAttributes.ReadOnly))
			        {
				        // We can't overwrite read-only files
				        // Remove the read-only attribute so we can
				        attr &= ~FileAttributes.ReadOnly;
				        File.SetAttributes(path, attr);
			        }
                }
                if (entry.Name.Length > 0)
                {
                    // Passing true for overwrite replaces existing files instead of throwing an
                    // IOException. The attribute clearing above is what allows this for read-only
                    // targets.
                    entry.ExtractToFile(path, true);
                }
            }
        }

        /// <summary>
        /// Unpacks a project zip next to the zip file itself, then opens the extracted project. Any
        /// exception from reading, creating folders or writing files is caught at the end and shown
        /// as a single error dialog.
        /// </summary>
        private void ExtractArchive(string zipFile)
        {
            string configPath = String.Empty;
            try
            {
                FileInfo zipFileInfo = new FileInfo(zipFile);

                // The archive stays open for reading until the using block ends, which includes
                // the OpenProjectCommand call at the end.
                using (ZipArchive archive = ZipFile.Open(zipFile, ZipArchiveMode.Read))
                {
                    // The first entry whose name ends with the project extension, ignoring case,
                    // becomes the project to open. Its path is resolved against the zip's folder,
                    // so a zip in C:\p holding "Proj/main" plus the extension gives C:\p\Proj\main
                    // plus the extension.
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        if (entry.Name.EndsWith(NetsimDataConst.NVEPRJEXT, StringComparison.InvariantCultureIgnoreCase))
                        {
                            configPath = NetSimUtils.CombinePathClean(zipFileInfo.DirectoryName, entry.FullName);
                            break;
                        }
                    }
                    // An archive without a project file is rejected before anything is written to
                    // disk.
                    if (string.IsNullOrEmpty(configPath))
                    {
                        ShowOkDialog("Unzip and open project", zipFile + " does not contain an nVe project file", Dialogs.DIALOG_ICON.Error);
                        return;
                    }
                    // Check to see if the project path already exists
                    FileInfo configFi = new FileInfo(configPath);
                    // The overwrite prompt checks only the project file's own folder. If the user
                    // declines, the method returns before any directory or file is created.
                    if (Directory.Exists(configFi.DirectoryName))
                    {
                        var yesno = ShowOkCancelDialog("Unzip and open project", configFi.DirectoryName + " already exists. Do you want to overwrite?", Dialogs.DIALOG_ICON.Warn);
                        if (yesno != true)
                        {
                            return;
                        }
                    }
                    // All directories are created before any file is extracted, to meet the
                    // precondition of ExtractFiles. A directory entry creates its own path, and a
                    // file entry creates its parent; CreateDirectory does nothing when the folder
                    // already exists.
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        if (entry.Name.Length == 0)
                        {
                            Directory.CreateDirectory(NetSimUtils.CombinePathClean(zipFileInfo.DirectoryName, entry.FullName));
                        }
                        else
                        {
                            Directory.CreateDirectory(new FileInfo(NetSimUtils.CombinePathClean(zipFileInfo.DirectoryName, entry.FullName)).DirectoryName);
                        }

                    }

                    // Files are written into the zip's folder, the same base used to build
                    // configPath, so the project file ends up exactly at configPath.
                    ExtractFiles(zipFileInfo.DirectoryName, archive);

                    // CanExecute is passed null, but OpenProjectCommand's predicate ignores its
                    // parameter. If a project is loaded or loading, the files are still extracted
                    // but nothing is opened and no message is shown.
                    if (OpenProjectCommand.CanExecute(null))
                    {
                        OpenProjectCommand.Execute(configPath);
                    }
                }
            }
            catch(Exception ex)
            {
                ShowOkDialog("Unzip and open project", ex.Message, Dialogs.DIALOG_ICON.Error);
            }
        }

        #region UnzipProjectCommand

        public RelayCommand<string> UnzipProjectCommand
        {
            get
            {
                return _unzipProjectCommand ?? (_unzipProjectCommand = new RelayCommand<string>
                (
                    p =>
                    {
                        // The parameter is the path of the zip file. The loaded-or-loading gate
                        // below matches OpenProjectCommand's, so the final open step is normally
                        // allowed.
                        ExtractArchive(p);
                    },
                    p =>
                    {
                        return (IsProjectLoadedOrLoading() == false);
                    }
                ));
            }
        }

        #endregion // UnzipProjectCommand


        //---------------------------------------------
        // NvE Node Commands nVe Node
        //---------------------------------------------

        #region nVe Node Commands

        //---------------------------------------------
        // Check NETSim Log

        public RelayCommand<NodeItem> NodeUserFeedbackCommand
        {
            get
            {
                return _nodeUserFeedbackCommand ?? (_nodeUserFeedbackCommand = new RelayCommand<NodeItem>
                (
                    p =>
                    {
                        // Passes the NodeItem, which may be null, straight to DockManagerViewModel
                        // to show that node's user feedback view.
                        DockManagerViewModel.ShowNufView(p);
                    },
                    p =>
                    {
                        return true;
                    }
                ));
            }
        }

		//---------------------------------------------
		// Check GAP Log
		#region GAP Diagnostics Commands

		public RelayCommand<NodeItem> ShowDiagnosticsCommand
		{
			get
			{
				return _showDiagnosticsCommand ?? (_showDiagnosticsCommand = new RelayCommand<NodeItem>
					(
						p =>
						{
							// Shows the GAP diagnostics view for the given node; always enabled
							// and without a null check.
							DockManagerViewModel.ShowGapDiagnosticsView(p);
						},
						p =>
						{
							return true;
						}
					));
			}
		}

		#endregion // GAP Diagnostics Commands


		//---------------------------------------------
		// Modbus Force View
		#region Modbus Commands

		public RelayCommand<NodeItem> ShowModbusForceCommand
        {
            get
            {
                return _showModbusForceCommand ?? (_showModbusForceCommand = new RelayCommand<NodeItem>
                (
                    p =>
                    {
                        // Asks the dock manager for the Modbus force view of the node; no
                        // validation happens here.
                        DockManagerViewModel.ShowModbusForceView(p);
                    },
                    p =>
                    {
                        return true;
                    }
                ));
            }
        }

        #endregion // Modbus Commands


        //---------------------------------------------
        // EGD Commands
        #region EGD Commands

        public RelayCommand<NodeItem> ShowEgdModelCommand
        {
            get
            {
                return _showEgdModelCommand ?? (_showEgdModelCommand = new RelayCommand<NodeItem>
                (
                    p =>
                    {
                        // Opens the EGD model view for the node through
                        // DockManagerViewModel.ShowEgdModelView.
                        DockManagerViewModel.ShowEgdModelView(p);
                    },
                    p =>
                    {
                        return true;
                    }
                ));
            }
        }

        public RelayCommand<NodeItem> ShowEgdControlCommand
        {
            get
            {
                return _showEgdControlCommand ?? (_showEgdControlCommand = new RelayCommand<NodeItem>
                (
                    p =>
                    {
                        // Opens the EGD control view for the node; the command is always enabled.
                        DockManagerViewModel.ShowEgdControlView(p);
                    },
                    p =>
                    {
                        return true;
                    }
                ));
            }
        }

        public RelayCommand<NodeItem> ShowEgdModelViewCommand
        {
            get
            {
                return _showEgdModelViewCommand ?? (_showEgdModelViewCommand = new RelayCommand<NodeItem>
                (
                    p =>
                    {
                        // Runs the same ShowEgdModelView call as ShowEgdModelCommand, so the two
                        // commands behave the same.
                        DockManagerViewModel.ShowEgdModelView(p);
                    },
                    p =>
                    {
                        return true;
                    }
                ));
            }
        }

        #endregion // EGD Commands


        //------------------------
        // ViewModel Commands
        #region ViewModel Commands

        public RelayCommand<NodeItem> NewControlVarsCommand
        {
            get
            {
                // No can-execute delegate is supplied, so the command is always enabled and a null
                // node is filtered inside the action.
                return _newControlVarsCommand ?? (_newControlVarsCommand = new RelayCommand<NodeItem>
                (
                    p =>
                    {
                        if(p == null)
                            return;
                        // The node settings are loaded before the GetNodeDisableGapVars check,
                        // which reads them. When GAP variables are disabled for the node, a notice
                        // is shown and the view is not opened.
                        p.LoadNodeSettings();
                        if(p.GetNodeDisableGapVars())
                        {
                            ShowOKMessage("GAP Variable View Disabled", "GAP variable data for this node has been disabled. Go to this GAP node's properties to change this setting.", EnLogLevel.NOTICE,10);
                            return;
                        }

						DockManagerViewModel.ShowControlVarsView(p);
					}
                ));
            }
        }

        public RelayCommand<NodeItem> NewIOVarsCommand
        {
            get
            {
                // Unlike the control-variables command, this one has no GAP-disable check; only a
                // null node stops it.
                return _newIOVarsCommand ?? (_newIOVarsCommand = new RelayCommand<NodeItem>
                (
                    p =>
                    {
                        if(p == null)
                            return;

                        DockManagerViewModel.ShowIOVarsView(p);
                    }
                ));
            }
        }

        #endregion // VRDB Commands


        //------------------------
        // Port Settings Commands
        #region Port Settings Commands

        public RelayCommand<NodeItem> PortSetConfigCommand
        {
            get
            {
                return _portSetConfigCommand ?? (_portSetConfigCommand = new RelayCommand<NodeItem>
                (
                    p => 
                    {
                        // There is no null guard here; the node is passed to ShowPortSetCfgView as
                        // received.
                        DockManagerViewModel.ShowPortSetCfgView(p);
                    }
                ));
            }
        }

        #endregion // Port Settings Commands


        #region Breakpoint Commands

        public RelayCommand<NodeItem> ShowBreakpointsCommand
        {
            get
            {
                return _showBreakpointsCommand ?? (_showBreakpointsCommand = new RelayCommand<NodeItem>
                (
                    p =>
                    {
                        // Uses the same gate as NewControlVarsCommand: a null node returns at
                        // once, and the node-level disable flag for GAP variables also blocks the
                        // breakpoints view.
                        if(p == null)
                            return;
                        p.LoadNodeSettings();
                        if(p.GetNodeDisableGapVars())
                        {
                            ShowOKMessage("Breakpoints View Disabled", "GAP variable data for this node has been disabled. Go to this GAP node's properties to change this setting.", EnLogLevel.NOTICE, 10);
                            return;
                        }
                        DockManagerViewModel.ShowBreakpointsView(p);
                    },
                    p =>
                    {
                        return true;
                    }
                ));
            }
        }

        #endregion // Breakpoint Commands


        //------------------------
        // Config Cache Commands
        #region Config Cache Commands

        public RelayCommand<NodeItem> EditConfigFilesCommand
        {
            get
            {
                return _editConfigFilesCommand ?? (_editConfigFilesCommand = new RelayCommand<NodeItem>
                (
                    p =>
                    {
                        // The node must be non-null, because its configuration path is read
                        // without a guard. That path becomes the dialog's starting folder.
                        DirectoryInfo currentPath = new DirectoryInfo(p.GetConfigPath());
                        var settings = new OpenFileDialogSettings
                        {
                            Title = "Select file to edit",
                            InitialDirectory = currentPath.FullName,
                            Filter = "Txt Files|*.txt|All Files (*.*)|*.*",
                            CheckFileExists = true,
                        };

                        // On a true result the dialog service has filled settings.FileName with
                        // the chosen file, which CheckFileExists guarantees exists.
                        bool? success = this.DialogService.ShowOpenFileDialog(this, settings);
                        if(success == true)
                        {
							 // The chosen file is handed to Process.Start with no handler for a
							 // failure to launch, unlike the Excel command below.
							 Process.Start(settings.FileName);
						}
                    }
                ));
            }
        }

        public RelayCommand<NodeItem> ViewModelInterfaceFilesCommand
        {
            get
            {
                return _viewModelInterfaceFilesCommand ?? (_viewModelInterfaceFilesCommand = new RelayCommand<NodeItem>
                (
                    p =>
                    {
                        // As in EditConfigFilesCommand, the node must be non-null, and the node's
                        // configuration folder is where the .xlsx file dialog starts.
                        DirectoryInfo currentPath = new DirectoryInfo(p.GetConfigPath());
                        var settings = new OpenFileDialogSettings
                        {
                            Title = "Select interface file to view",
                            InitialDirectory = currentPath.FullName,
                            Filter = "Excel files (*.xlsx)|*.xlsx",
                            CheckFileExists = true,
                        };

                        bool? success = this.DialogService.ShowOpenFileDialog(this, settings);
                        if (success == true)
                        {
                            try
                            {
                                // Excel is started by executable name, with /r and the chosen path
                                // wrapped in quotes so that a path containing spaces stays a
                                // single argument. Any launch failure is caught and the user is
                                // told to open the file manually.
                                Process.Start("EXCEL.exe", "/r \"" + settings.FileName + "\"");
                            }
                            catch(Exception)
                            {
                                ShowOkDialog("Starting Excel", "Failed to start Excel. Manually open the file in file explorer", Dialogs.DIALOG_ICON.Error);
                            }
                        }
                    }
                ));
            }
        }

        #endregion // Config Cache Commands

        #endregion // nVe Node Commands

        #endregion // Commands
	}
}
