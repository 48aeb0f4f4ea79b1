/*
 * Drives the server's main window. On construction it repairs or upgrades user settings, starts
 * native logging, and loads the saved project list and server IP from an XML file. It then starts
 * a half-second polling timer and hosts the WCF service at that IP. Each tick drains a static,
 * lock-guarded message queue into the log document and refreshes the two status strings and the
 * server time. Changing the IP rebuilds the host and rewrites the file, and accepting the projects
 * dialog rewrites the file. OnApplicationExit must run on shutdown to close the project, stop the
 * timer, close the host and uninitialize the API.
 */
using CommunityToolkit.Mvvm.Input;
using nVe.DataServices;
using nVe.Telemetry;
using nVe.ViewModel.Dialogs;
using Nve_API;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using MvvmDialogs.FrameworkDialogs.SaveFile;
using nVe.Views.Dialogs;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Security.Policy;
using VWF.VWF_Model;
using VWF;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using System.Text;
using System.Linq;
using System.Configuration;
using System.Xml.Linq;
using System.ComponentModel;

namespace nVe.ViewModel
{
    public class MainViewModel : WorkspaceViewModel
    {
        private readonly IDialogService DialogService;
        private readonly IConfigDataService ConfigDataService;
        private readonly ITelemetry Telemetry;
        /// <summary>
        /// Null until the first SetUpServiceHost; each rebuild closes the previous host before
        /// replacing it.
        /// </summary>
        private ServiceHost? Host;
        private string _serverConfigurationFile = string.Empty;
        private readonly ObservableCollection<string> _ipAddresses = new ObservableCollection<string>();
        private string _serverIP = "127.0.0.1";

        private string _NveStatus = "nVe Not Open";
        private string _AtStatus = "nVe Not Open";

        private double _serverTime;
        private DispatcherTimer modelUpdateTimer;

        private readonly ObservableCollection<string> _logDocument = new ObservableCollection<string>();

        private string _windowTitle = "Obtanix nVe Server";
        private List<Project> _projects = new List<Project>();

        /// <summary>
        /// Static first-in, first-out queue of pending log messages, filled by AddToLogList and
        /// drained on the UI timer; every access holds RequestListLock.
        /// </summary>
        private static List<string> RequestList { get; set; } = new List<string>();
        private static readonly object RequestListLock = new object();

        public MainViewModel(IDialogService dialogService, IConfigDataService configDataService, ITelemetry telemetry)
        {
            DialogService = dialogService;
            ConfigDataService = configDataService;
            Telemetry = telemetry;

            //Initialize updated settings/settings update policy
            InitMain();

            //Initialize Logging
            string appDataDir = NveDataConst.NveAppDataLocation;
            // Native logging writes to nve_server.log in the app data folder.
            NativeMethodAccessors.NVWFLoadDLL(Path.Combine(appDataDir, "nve_server.log"), "nVe Server", "1.0.0", "nVe Server", 5);

            //Log Program Open
            Telemetry?.ProgramOpened(WindowTitle, Properties.Settings.Default.ColorTheme);

            // Must be set before UpdateProjectList reads this file and before any SaveServerConfig
            // call writes it.
            ServerConfigurationFile = Path.Combine(appDataDir, "ServerConfig.xml");

            // Loads the projects and stores the saved IP directly in the field, so
            // SetUpServiceHost below binds to the saved address without the setter's rebuild and
            // save.
            UpdateProjectList();
            StartModelTimer(500);
            SetUpServiceHost();

            // Refilling IPAddresses may disturb ServerIP. Writing the saved value back does
            // nothing when it is unchanged; otherwise the setter rebuilds the host and rewrites
            // the config.
            string oldip = ServerIP;

            //Load Available IPs
            IPAddresses.Clear();
            List<string> ips = new List<string>(ConfigDataService?.GetAvailableIPs());
            ips.ForEach(IPAddresses.Add);

            //Assure IP Address Hasn't Been Modified
            ServerIP = oldip;
        }
        /// <summary>
        /// Static and run first in the constructor so the settings are valid before anything reads
        /// them.
        /// </summary>
        private static void InitMain()
        {
            //Profile configuration settings and upgrade settings as necessary
            string configFileName = string.Empty;
            try
            {
                // A corrupted user.config surfaces here as a ConfigurationErrorsException.
                Properties.Settings.Default.Reload();

                //If UpgradeRequired setting is enabled, upgrade the settings and set UpgradeRequired to False
                if (Properties.Settings.Default.UpgradeRequired)
                {
                    // Upgrade carries values forward from the previous version's user settings.
                    Properties.Settings.Default.Upgrade();
                    Properties.Settings.Default.UpgradeRequired = false;
                }
            }
            catch (ConfigurationErrorsException e)
            {
                // The file name may sit on the exception itself or on its inner exception. If
                // neither supplies one, configFileName stays empty, File.Exists is false, and
                // startup continues with the error swallowed.
                if (e.Filename != null)
                {
                    configFileName = e.Filename;
                }
                else if (e.InnerException !=null)
                {
                    configFileName = ((ConfigurationErrorsException)e.InnerException)?.Filename!;
                }

                if (File.Exists(configFileName))
                {
                    //Cannot write to user.config when file is corrupted; must delete it before exiting.
                    //Setup new file watcher to monitor directory of corrupted user config file. 
                    //(There may or may not be a WatcherChangeType.Deleted event, but the file will inevitably be changed.)
                    var fileInfoForConfigPath = new FileInfo(configFileName);
                    // The watcher is created before the delete so a delayed removal is still
                    // observed. Environment.Exit then ends the process, and restarting is left to
                    // the user.
                    using (var fileWatcher = new FileSystemWatcher(fileInfoForConfigPath.Directory.FullName, fileInfoForConfigPath.Name))
                    {
                        File.Delete(configFileName);
                        if (File.Exists(configFileName))
                        {
                            fileWatcher.WaitForChanged(WatcherChangeTypes.Deleted); //Wait for user.config to be deleted by application
                        }

                        //Application Must Be Restarted If The Config File is Deleted
                        MessageBox.Show("User configuration file " + configFileName + " is corrupt and has been deleted. Please restart nVe Server to recover.",
                                        "Starting nVe Server",
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                        Environment.Exit(0);
                    }
                }
            }
        }
        /// <summary>
        /// Holds the log shown in the window, and AddLog appends to whichever document is current.
        /// Assigning a different document also rebuilds the service host and rewrites the config
        /// file.
        /// </summary>
        public FlowDocument LogFlow
        {
            get => _logFlow;
            set
            {
                if (_logFlow == value) return;
                _logFlow = value;

                OnPropertyChanged(nameof(LogFlow));

                SetUpServiceHost();

                //Write Configurations To disk
                SaveServerConfig();
            }
        }
        FlowDocument _logFlow = new FlowDocument();

        public string ServerConfigurationFile
        {
            get => _serverConfigurationFile;
            set
            {
                if (_serverConfigurationFile == value) return;
                _serverConfigurationFile = value;
                OnPropertyChanged(nameof(ServerConfigurationFile));
            }
        }
        public ObservableCollection<string> IPAddresses => _ipAddresses;
        /// <summary>
        /// Each real change closes and reopens the service host on the new address and saves the
        /// config.
        /// </summary>
        public string ServerIP
        {
            get => _serverIP;
            set
            {
                if (_serverIP == value) return;
                _serverIP = value;
                OnPropertyChanged(nameof(ServerIP));

                //Update Connection To Reflect IP Address Change
                SetUpServiceHost();

                //Write Configurations To disk
                SaveServerConfig();
            }
        }

        public string NveStatus
        {
            get => _NveStatus;
            set
            {
                if (_NveStatus == value) return;
                _NveStatus = value;
                OnPropertyChanged(nameof(NveStatus));
            }
        }
        public string AtStatus
        {
            get => _AtStatus;
            set
            {
                if (_AtStatus == value) return;
                _AtStatus = value;
                OnPropertyChanged(nameof(AtStatus));
            }
        }
        public double ServerTime
        {
            get => _serverTime;
            set
            {
                if (_serverTime == value) return;
                _serverTime = value;
                OnPropertyChanged(nameof(ServerTime));
            }
        }
        public ObservableCollection<string> LogDocument => _logDocument;

        public string WindowTitle
        {
            get => _windowTitle;
            set
            {
                if (_windowTitle == value) return;
                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }
        /// <summary>
        /// A plain List, so adding or removing items raises no change notification; only replacing
        /// the whole list does.
        /// </summary>
        public List<Project> Projects
        {
            get => _projects;
            set
            {
                if (_projects == value) return;
                _projects = value;
                OnPropertyChanged(nameof(Projects));
            }
        }

        #region Timers

        // Life Cycle Timer
        private void StartModelTimer(int msec)
        {
            // The timer and its Tick handler are created only once; a later call just changes the
            // interval and restarts it. For example, 500 gives a 500 ms interval.
            if (modelUpdateTimer == null)
            {
                modelUpdateTimer = new DispatcherTimer();
                modelUpdateTimer.Tick += ModelUpdateTimer_Tick;
            }
            modelUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, msec);

            modelUpdateTimer.Start();
        }
        public void StopModelTimer()
        {
            modelUpdateTimer?.Stop();
            // Nulling the timer makes the next StartModelTimer build a fresh timer and attach the
            // handler again.
            modelUpdateTimer = null;
        }
        private void ModelUpdateTimer_Tick(object? sender, EventArgs e)
        {
            // Drains the whole queue on each tick. An empty string means the queue is empty, so a
            // queued empty message also ends the loop, and later messages wait for the next tick.
            string msg = GetFromLogList();
            while (!string.IsNullOrEmpty(msg))
            {
                AddLog(msg);
                msg = GetFromLogList();
            } 

            // DispatcherTimer ticks on the UI thread, so these property updates reach the bindings
            // directly.
            NveStatus = PublicAPI.GetProjectStatusString(PublicAPI.GetStatus());
            AtStatus = PublicAPI.GetProjectStatusString(PublicAPI.GetAtStatus());

            ServerTime = vwfLibInterface.SystemTime;
        }

        #endregion


        #region Commands

        private RelayCommand _exitCommand;
        public RelayCommand ExitCommand => _exitCommand ??= new RelayCommand(Exit);

        private RelayCommand _manageServerProjectsCommand;
        public RelayCommand ManageServerProjectsCommand => _manageServerProjectsCommand ??= new RelayCommand(ManageServerProjects);

        private RelayCommand _showAboutCommand;
        public RelayCommand ShowAboutCommand => _showAboutCommand ??= new(ShowAbout);

        #endregion

        /// <summary>
        /// Overwrites the config file with a server element that holds a projects element and then
        /// an ip_address element with ip. The projects element has one project element with title
        /// and path per entry. UpdateProjectList reads this layout back. The project titles are
        /// also logged as they are written.
        /// </summary>
        private void SaveServerConfig()
        {
            using (XmlTextWriter writer = new XmlTextWriter(ServerConfigurationFile, System.Text.Encoding.UTF8))
            {
                writer.WriteStartDocument();
                writer.Formatting = System.Xml.Formatting.Indented;
                writer.Indentation = 4;
                writer.WriteStartElement("server");

                writer.WriteStartElement("projects");
                AddLog("Projects available:");
                foreach (Project project in Projects)
                {
                    writer.WriteStartElement("project");
                    writer.WriteElementString("title", project.Title);
                    writer.WriteElementString("path", project.Path);
                    writer.WriteEndElement();

                    AddLog("   " + project.Title);
                }
                writer.WriteEndElement();

                writer.WriteStartElement("ip_address");
                writer.WriteElementString("ip", ServerIP);
                writer.WriteEndElement();

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        #region Logging

        internal static void AddToLogList(string message)
        {
            lock (RequestListLock)
            {
                // At most 50 messages wait; while the queue is full, new ones are dropped rather
                // than queued.
                if (RequestList.Count < 50)
                {
                    RequestList.Add(message);
                }
            }
        }
        private static string GetFromLogList()
        {
            string message = string.Empty;
            lock (RequestListLock)
            {
                if (RequestList.Count > 0)
                {
                    // Oldest message first; an empty string is returned when nothing is waiting.
                    message = RequestList[0];
                    RequestList.RemoveAt(0);
                }
            }
            return message;
        }
        private void AddLog(string log)
        {
            AddToLogDocument(log);
        }
        private void AddToLogDocument(string message)
        {
            WriteToDocument(LogFlow, message);

        }

        private static void WriteToDocument(FlowDocument doc, string message)
        {
            Run run = new Run(message);
            // All messages go into one paragraph separated by line breaks, and only the first
            // message creates that paragraph.
            if (doc.Blocks.Count == 0)
            {
                Paragraph p = new Paragraph(run);
                doc.Blocks.Add(p);
            }
            else
            {
                // Takes the last Paragraph among the blocks, so blocks of other types are passed
                // over.
                Paragraph p = doc.Blocks.OfType<Paragraph>().Last();
                p.Inlines.Add(new LineBreak());       //add a line break in the "old" paragraph
                p.Inlines.Add(run);                   //add our text to the paragraph
            }
        }

        #endregion

        private void Exit()
        {
            Application.Current.MainWindow.Close();
        }

        private void ManageServerProjects()
        {
            //Show Manage Server Projects Dialog
            DlgManageProjectsViewModel vm = ViewModelLocator.DlgManageProjects;
            // Init copies Projects into the dialog's own collection, so a cancelled dialog leaves
            // this list untouched.
            vm.Init(Projects);
            bool? result = DialogService.ShowDialog<DlgManageProjectsView>(this, vm);

            //Modify Server Projects as Requested
            if (result.GetValueOrDefault())
            {
                // The contents are replaced in place and the list instance is kept, so no Projects
                // change notification is raised.
                Projects.Clear();
                Projects.AddRange(vm.Projects);

                //Write Configurations To disk
                SaveServerConfig();
            }
        }
        /// <summary>
        /// Rebuilds Projects from the config file and sets _serverIP from its ip element. The field
        /// is written directly, so no host rebuild or save happens here. Element names match
        /// without regard to case. A project lacking a non-empty title or path is skipped. Any load
        /// or parse error ends the read and keeps whatever was collected up to that point.
        /// </summary>
        private void UpdateProjectList()
        {
            Projects.Clear();

            XmlDocument doc = new XmlDocument();
            if (File.Exists(ServerConfigurationFile))
            {
                try
                {
                    doc.Load(ServerConfigurationFile);

                    if (doc.DocumentElement.ChildNodes.Count == 0)
                    {
                        AddLog("No projects available");
                    }
                    else
                    {
                        AddLog("Projects available:");
                        foreach (XmlNode node in doc.DocumentElement!.ChildNodes)
                        {
                            if (node.Name.Equals("ip_address", StringComparison.OrdinalIgnoreCase))
                            {
                                foreach (XmlNode ipNode in node)
                                {
                                    if (ipNode.Name.Equals("ip", StringComparison.OrdinalIgnoreCase))
                                    {
                                        _serverIP = ipNode.InnerText;
                                    }
                                }
                                continue;
                            }
                            if (node.Name.Equals("projects", StringComparison.OrdinalIgnoreCase))
                            {
                                foreach (XmlNode projectNode in node)
                                {
                                    Project project = new Project();
                                    foreach (var content in projectNode)
                                    {
                                        if (((XmlNode)content).Name.Equals("title", StringComparison.OrdinalIgnoreCase))
                                        {
                                            project.Title = ((XmlNode)content).InnerText;
                                        }
                                        if (((XmlNode)content).Name.Equals("path", StringComparison.OrdinalIgnoreCase))
                                        {
                                            project.Path = ((XmlNode)content).InnerText;
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(project.Path) &&
                                        !string.IsNullOrEmpty(project.Title))
                                    {
                                        Projects.Add(project);
                                        AddLog("   " + project.Title);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                AddLog("No projects available.");
            }
        }

        /// <summary>
        /// Closes any existing host, then opens a new one at a URL built from ServerIP, port 8733
        /// and a fixed service path.
        /// </summary>
        private void SetUpServiceHost()
        {
            Host?.Close();
            string url = "http://" + ServerIP + ":8733/Design_Time_Addresses/NveServer/ServiceNve/";
            Host = new ServiceHost(typeof(NveService), new Uri(url));

            // Enable metadata publishing
            ServiceMetadataBehavior smb = new ServiceMetadataBehavior
            {
                HttpGetEnabled = true,
                HttpsGetEnabled = true,
            };
            Host.Description.Behaviors.Add(smb);

            // Removed before adding so only one debug behavior remains; this one makes faults
            // carry exception details.
            Host.Description.Behaviors.Remove(typeof(ServiceDebugBehavior));
            Host.Description.Behaviors.Add(new ServiceDebugBehavior() { IncludeExceptionDetailInFaults = true });

            var myBinding = new BasicHttpBinding
            {
                MaxBufferSize = 10000000,                   // 10 MB, Default 65536, Max Int32, ~2GB
                MaxBufferPoolSize = 524288,                 // 512K
                MaxReceivedMessageSize = 10000000,           // 10 MB, Default 65536, Max Int32, ~2GB
            };
            myBinding.ReaderQuotas.MaxDepth = 128;
            myBinding.ReaderQuotas.MaxStringContentLength = 10000000;    // 10 MB, Default 8192, Max Int32, ~2GB, 
            //  An InvalidDataContractException with a message of "Maximum string content length (1048576) exceeded." implies this is the field that must be modified.            
            myBinding.ReaderQuotas.MaxArrayLength = 10000000;            // 10 MB, Default 16384, Max Int32, ~2GB
            myBinding.ReaderQuotas.MaxBytesPerRead = 4096;               // 4 KB, Default 4096, Max Int32
            myBinding.ReaderQuotas.MaxNameTableCharCount = 10000000;     // 10 MB, Default 16384, Max Int32, "The number of bytes in the buffer is equal to the character count multiplied by the sizeof(WCHAR) [2 bytes].  http://stackoverflow.com/questions/7237036/wcf-quotas-maxnametablecharcount
            // If adding the endpoint or opening fails, the user is told and the new host is
            // aborted, while Host still refers to it.
            try
            {
                Host.AddServiceEndpoint(typeof(INveService), myBinding, url);
                Host.Open();
            }
            catch (System.Exception exc)
            {
                ShowOkDialog("Error", "Unable to start nVe server. Program will not work. Exception: " + exc.ToString(), DIALOG_ICON.Error);
                Host?.Abort();
            }
        }

        /// <summary>
        /// Dialogs copy TransformScale in their Init, so a scale change applies to dialogs opened
        /// afterwards.
        /// </summary>
        public void SetScale(double scaling)
        {
            TransformScale = scaling;
            TransformScaleContext = scaling;
        }
        public void OnApplicationExit()
        {
            // The timer stops before Uninitialize, so no tick polls the API after it is
            // uninitialized.
            PublicAPI.CloseProject();
            StopModelTimer();

            Host?.Close();

            PublicAPI.Uninitialize();
        }

        public void ShowOkDialog(string title, string message, DIALOG_ICON level)
        {
            // The shared dialog is reset, filled and shown modally with Cancel hidden; its result
            // is not read.
            DlgOkCancelViewModel vm = ViewModelLocator.DlgOkCancel;
            vm.Init();
            vm.WindowTitle = title;
            vm.Message = message;
            vm.AlertType = level;
            vm.IsCancelVisible = false;
            DialogService.ShowDialog<DlgOkCancelView>(this, vm);
        }

        private void ShowAbout()
        {
            // The about dialog is created fresh each time instead of being taken from the locator.
            DlgAboutViewModel vm = new();
            vm.Init();
            DialogService.ShowDialog<DlgAboutView>(this, vm);
        }
    }
}
