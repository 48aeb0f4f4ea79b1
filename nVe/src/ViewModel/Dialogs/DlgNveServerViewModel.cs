/*
 * Configures and runs a WCF service host for NveServer at an HTTP address built from the selected
 * IP, and keeps a list of projects that is persisted with that IP in the server configuration XML
 * file. Init loads the file, then fills the IP choices. Start builds and opens a fresh host, Stop
 * closes it, and Save writes the file back. The running flag disables saving and project deletion
 * while the host is up. A static helper launches the nVe_AT.exe script runner on its own thread
 * and sends a success or failure text to the client over TCP.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text;
using System.Threading;
using System.Xml;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using nVe.Utils;
using nVe.Views.Dialogs;
using Nve_API;
using VWF;

namespace nVe.ViewModel.Dialogs;

public class DlgNveServerViewModel : NveVMBase, IModalDialogViewModel, INotifyPropertyChanged
{
    #region Properties

    private readonly IDialogService DialogService;
    private readonly nVe.DataServices.IConfigDataService ConfigDataService;
    /// <summary>
    /// These static fields are shared by every instance of this view model, so a second dialog sees
    /// the same projects, selection, requests and address.
    /// </summary>
    private static List<string> _requestList = new();
    private static ObservableCollection<Project> _projects = [];
    /// <summary>
    /// Starts as an empty Project, so DeleteProjectCommand never receives null before the user
    /// selects something.
    /// </summary>
    private static Project _selectedProjectItem = new();
    private bool? dialogResult;
    private bool _isServerRunning;
    private static string? _serverAddress;
    private string _windowTitle = "nVe Server Configuration";
    private readonly ObservableCollection<string> _ipAddresses = [];
    private ServiceHost? _host;
    private string _serverIP = string.Empty;
    private readonly object _requestListLock = new();

    /// <summary>
    /// The dialog result is what gets returned when the dialog is closed.
    /// </summary>
    public bool? DialogResult
    {
        get => dialogResult;
        private set => SetProperty(ref dialogResult, value);
    }

    public string WindowTitle
    {
        get => _windowTitle;
        set
        {
            if (_windowTitle == value)
            {
                return;
            }

            _windowTitle = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<string> IPAddresses => _ipAddresses;

    public bool IsServerRunning
    {
        get => _isServerRunning;
        set
        {
            if (_isServerRunning == value)
            {
                return;
            }

            _isServerRunning = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The host part of the server address: "http://YourIP:8733/Design_Time_Addresses/NveServer/ServiceNve/"
    /// </summary>
    public string ServerIP
    {
        get => _serverIP;
        set
        {
            if (_serverIP == value)
            {
                return;
            }

            _serverIP = value;
            ServerAddress = $"http://{ServerIP}:8733/Design_Time_Addresses/NveServer/ServiceNve/";
            OnPropertyChanged();
        }
    }

    public string? ServerAddress
    {
        get => _serverAddress;
        set
        {
            if (_serverAddress == value)
            {
                return;
            }

            _serverAddress = value;
            OnPropertyChanged();
        }
    }

    public List<string> RequestList
    {
        get => _requestList;
        set
        {
            if (_requestList == value)
            {
                return;
            }

            _requestList = value;
            OnPropertyChanged();
        }
    }

    public object RequestListLock => _requestListLock;

    public ServiceHost? Host
    {
        get => _host;
        set
        {
            if (_host == value)
            {
                return;
            }

            _host = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<Project> Projects
    {
        get => _projects;
        set
        {
            if (_projects == value)
            {
                return;
            }

            _projects = value;
            OnPropertyChanged();
        }
    }

    public Project SelectedProjectItem
    {
        get => _selectedProjectItem;
        set
        {
            if (_selectedProjectItem == value)
            {
                return;
            }

            _selectedProjectItem = value;
            OnPropertyChanged();
        }
    }

    #endregion

    public DlgNveServerViewModel(nVe.DataServices.IConfigDataService cfgDataService, IDialogService dlgService)
    {
        DialogService = dlgService;
        ConfigDataService = cfgDataService;
        // Going through the property also sets ServerAddress, so a host can be built with a valid
        // Uri even if no configuration file is loaded.
        ServerIP = "127.0.0.1";
    }

    public void Init()
    {
        LoadServerConfig();
        // ServerIP is captured after the configuration load and written back after IPAddresses is
        // cleared and refilled, so any change made to it during the refill is undone.
        var ip = ServerIP;
        IPAddresses.Clear();
        new List<string>(ConfigDataService?.GetAvailableIPs()!)
            .ForEach(IPAddresses.Add);
        ServerIP = ip;

        var viewModelMain = ViewModelLocator.Main;
        // Copies the main window's scale so the dialog is drawn at the same size.
        TransformScale = viewModelMain.TransformScale;
    }

    private bool SetUpServiceHost()
    {
        try
        {
            // Any previous host is closed first and a failure there is ignored, so each start
            // builds a new host.
            Host?.Close();
        }
        catch (Exception)
        {
            // ignored
        }

        Host = new ServiceHost(typeof(NveServer), new Uri(ServerAddress));
        var smb = new ServiceMetadataBehavior { HttpGetEnabled = true, HttpsGetEnabled = true };
        // Description.Behaviors holds one behavior per type and rejects a second one of the same
        // type, so the existing one is removed before the new one is added.
        Host.Description.Behaviors.Remove(typeof(ServiceMetadataBehavior));
        Host.Description.Behaviors.Add(smb);

        var smdb = new ServiceDebugBehavior { IncludeExceptionDetailInFaults = true };
        Host.Description.Behaviors.Remove(typeof(ServiceDebugBehavior));
        Host.Description.Behaviors.Add(smdb);

        // Allows messages and strings of up to 10,000,000 bytes, nesting up to 128 levels deep,
        // and reads of 4096 bytes each.
        var binding = new BasicHttpBinding
        {
            MaxBufferSize       = 10000000,
            MaxBufferPoolSize   = 512 * 1024,
            MaxReceivedMessageSize = 10000000,
        };
        binding.ReaderQuotas.MaxDepth = 128;
        binding.ReaderQuotas.MaxStringContentLength = 10000000;
        binding.ReaderQuotas.MaxArrayLength = 10000000;
        binding.ReaderQuotas.MaxBytesPerRead = 4096;
        binding.ReaderQuotas.MaxNameTableCharCount = 10000000;

        try
        {
            Host.AddServiceEndpoint(typeof(INveService), binding, ServerAddress!);
            Host.Open();
        }
        catch (Exception ex)
        {
            // On failure the host is aborted and false is returned, so StartCommand leaves
            // IsServerRunning false.
            ViewModelLocator.Main.ShowOkDialog("Error", "Unable to start nVe server. Exception: " + ex, DIALOG_ICON.Error);
            Host?.Abort();
            return false;
        }

        return true;
    }

    public void StopServiceHost()
    {
        Host?.Close();
    }

    public void LoadServerConfig()
    {
        // The list is cleared first, so a missing file leaves it empty. A parse error is
        // swallowed, and projects added before the error stay in the list.
        Projects.Clear();
        var doc = new XmlDocument();

        if (File.Exists(ViewModelLocator.Main.ServerConfigurationFile))
        {
            try
            {
                doc.Load(ViewModelLocator.Main.ServerConfigurationFile);

                if (doc.DocumentElement.ChildNodes.Count == 0)
                {
                    NLog("No projects available");
                }
                else
                {
                    foreach (XmlNode docNode in doc.DocumentElement.ChildNodes)
                    {
                        // Inside ip_address, each ip child overwrites ServerIP and therefore
                        // ServerAddress, so the last one wins.
                        if (docNode.Name.Equals("ip_address", StringComparison.OrdinalIgnoreCase))
                        {
                            foreach (XmlNode node in docNode)
                            {
                                if (node.Name.Equals("ip", StringComparison.OrdinalIgnoreCase))
                                {
                                    ServerIP = node.InnerText;
                                }
                            }

                            continue;
                        }

                        if (docNode.Name.Equals("projects", StringComparison.OrdinalIgnoreCase))
                        {
                            // Every child of projects is read as a project whatever its element
                            // name. Only title and path children are used.
                            foreach (XmlNode node in docNode)
                            {
                                var p = new Project();

                                foreach (XmlNode pnode in node)
                                {
                                    if (pnode.Name.Equals("title", StringComparison.OrdinalIgnoreCase))
                                    {
                                        p.Title = pnode.InnerText;
                                    }

                                    if (pnode.Name.Equals("path", StringComparison.OrdinalIgnoreCase))
                                    {
                                        p.Path = pnode.InnerText;
                                    }
                                }

                                // Entries missing either title or path are dropped.
                                if (!string.IsNullOrEmpty(p.Path) && !string.IsNullOrEmpty(p.Title))
                                {
                                    Projects.Add(p);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }

    private void SaveServerConfig()
    {
        // Overwrites the file with the layout LoadServerConfig reads: server containing
        // projects/project/title and path, then ip_address/ip. The loader does not depend on the
        // order of these two sections.
        using (var writer = new XmlTextWriter(ViewModelLocator.Main.ServerConfigurationFile, Encoding.UTF8))
        {
            writer.WriteStartDocument();
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;
            writer.WriteStartElement("server");
            writer.WriteStartElement("projects");

            foreach (var p in Projects)
            {
                writer.WriteStartElement("project");
                writer.WriteElementString("title", p.Title);
                writer.WriteElementString("path", p.Path);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
            writer.WriteStartElement("ip_address");
            writer.WriteElementString("ip", ServerIP);
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }
    }

    #region "Helper Functions"

    /// <summary>
    /// Returns true as soon as the thread starts. It does not wait for the script, and errors
    /// inside the thread are handled there, not by this catch.
    /// </summary>
    internal static bool RunATFile(string filePath, string clientIp)
    {
        try
        {
            var executeThread = new Thread(() =>
            {
                RunATHelperAsync(filePath, clientIp);
            });
            
            executeThread.Start();
            return true;
        }
        catch (Exception ex)
        {
            NativeMethodAccessors.NLogE("Error running AT script. Exception: " + ex);
            return false;
        }
    }

    /// <summary>
    /// Runs on the dedicated thread started by RunATFile, so WaitForExit blocks only that thread.
    /// Being async void, it reports failures only through its own logging.
    /// </summary>
    private static async void RunATHelperAsync(string filePath, string clientIp)
    {
        string? nVeDir = Environment.GetEnvironmentVariable("nVe");
        // Quotes are stripped from the path before it is wrapped in a single pair, so a path with
        // spaces arrives as one argument, followed by "-rc".
        var atFile = Process.Start(Path.Combine(nVeDir!, "nVe_AT.exe"), "\"" + filePath?.Replace("\"", string.Empty) + "\" -rc");
        atFile!.WaitForExit();
        IPAddress ipAtClient;

        try
        {
            // The client address is parsed only after the script has finished. An invalid one is
            // logged and no result is sent.
            ipAtClient = IPAddress.Parse(clientIp);
        }
        catch (Exception ex) when (ex is IndexOutOfRangeException || ex is FormatException)
        {
            NativeMethodAccessors.NLogE("  (2/2) Failed to run nVe AT files. Please contact Obtanix to fix the App.ini file on their end.");
            return;
        }

        try
        {
            using var lClient = new TcpClient();
            await lClient.ConnectAsync(ipAtClient, 41400);
            using var lNetStream = lClient.GetStream();
            // Exit code 0 sends "Success!" and any other code sends "Failure.", written as ASCII
            // bytes with no terminator before the stream is disposed.
            var msg = (atFile.ExitCode == 0) ? "Success!" : "Failure.";

            byte[] outputToAT = new ASCIIEncoding().GetBytes(msg);
            lNetStream.Write(outputToAT, 0, outputToAT.Length);
        }
        catch (Exception ex)
        {
            NativeMethodAccessors.NLogE("Failed to send AT result to client. Exception: " + ex);
        }
    }

    /// <summary>
    /// Returns -1 without adding when a project already has the same title (case-sensitive string
    /// equality), and 0 after adding. Titles therefore act as unique keys.
    /// </summary>
    public int AddProject(string projectName, string projectPath)
    {
        bool isNotUnique = false;

        foreach (var p in Projects)
        {
            if (p.Title == projectName)
            {
                isNotUnique = true;
            }
        }

        if (isNotUnique)
        {
            return -1;
        }

        var np = new Project
        {
            Title = projectName,
            Path = projectPath
        };
        Projects.Add(np);

        return 0;
    }
    #endregion

    #region COMMAND

    private RelayCommand? _saveCommand;
    private RelayCommand? _startCommand;
    private RelayCommand? _stopCommand;
    private RelayCommand? _deleteProjectCommand;
    private RelayCommand? _addProjectCommand;
    private RelayCommand? _showHelpCommand;

    public RelayCommand SaveCommand => _saveCommand ??= new RelayCommand(() =>
    {
        SaveServerConfig();
        NLog("Server configuration saved.");
    },
    () =>
    {
        // Saving is disabled while the server runs.
        return !IsServerRunning;
    });

    public RelayCommand StartCommand => _startCommand ??= new RelayCommand(() =>
    {
        // IsServerRunning is set only after the host has opened, so a failed start keeps Start
        // enabled and Stop disabled.
        if (!SetUpServiceHost()) { return; }
        IsServerRunning = true;
        NLog("nVe server started.");
    },
    () =>
    {
        return !IsServerRunning;
    });

    public RelayCommand StopCommand => _stopCommand ??= new RelayCommand(() =>
    {
        // Closes the host, then clears the flag so Save, Delete and Start become allowed again.
        StopServiceHost();
        IsServerRunning = false;
        NLog("nVe server stopped.");
    },
    () =>
    {
        return IsServerRunning;
    });

    public RelayCommand DeleteProjectCommand => _deleteProjectCommand ??= new RelayCommand(() =>
    {
        // If the selection is not in the list, for example the initial empty Project, Remove finds
        // nothing and the list is unchanged.
        Projects.Remove(SelectedProjectItem);
    },
    () =>
    {
        return !IsServerRunning;
    });

    public RelayCommand AddProjectCommand => _addProjectCommand ??= new RelayCommand(() =>
    {
        // The project dialog's view model comes from the locator and is re-initialised before each
        // showing. This view model is passed as the owner.
        var dlgServerProj = ViewModelLocator.DlgNveServerProject;
        dlgServerProj.Init();
        DialogService.ShowDialog<DlgNveServerProjectView>(this, dlgServerProj);
    });

    public RelayCommand ShowHelpCommand => _showHelpCommand ??= new RelayCommand(() =>
    {
        var vmMain = ViewModelLocator.Main;
        // The help page opens only if the main view model exists and its help command can execute.
        if (vmMain?.ShowHelpHtmlCommand.CanExecute(null) == true)
        {
            vmMain.ShowHelpHtmlCommand.Execute("nVe Server.html");
        }
    });

    #endregion

}

#region NVE Server Project
/// <summary>
/// Plain holder for a served project. Title and Path are both required for a project to load from
/// the configuration file.
/// </summary>
public class Project
{
    public string Title { get; set; }
    public string Path { get; set; }

    public Project()
    {
    }
}

#endregion
