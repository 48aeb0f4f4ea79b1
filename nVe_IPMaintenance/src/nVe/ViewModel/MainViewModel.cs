/*
 * Drives the main window. On construction it restores user settings, reports program start, and
 * fills IpTreeItems with a tree of adapters, their IPv4 addresses with masks, and their gateways.
 * The selected node decides whether Add or Delete applies. Add asks for an address through a
 * dialog, checks the adapter and its gateway, calls the IP helper and rebuilds the tree. Delete
 * looks up the address's NTE context in the native adapter list and removes it. Errors and
 * warnings go through the shared OK/Cancel and Yes/No dialog view models.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;

using nVe.Properties;
using nVe.Telemetry;
using nVe.ViewModel.Dialogs;
using nVe.Views.Dialogs;

using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace nVe.ViewModel
{
    public class MainViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Settings must load before the telemetry call reads ColorTheme, and the tree is built
        /// last so the window has data when it opens.
        /// </summary>
        public MainViewModel(IDialogService dialogService, ITelemetry telemetry)
        {
            DialogService = dialogService;
            Telemetry = telemetry;
            WindowTitle = "IP Maintenance";
            InitMain();
            Telemetry?.ProgramOpened(WindowTitle, Settings.Default.ColorTheme);
            FindIPAddresses();
        }

        /// <summary>
        /// Loads user settings. When the UpgradeRequired flag is set, it runs Settings.Upgrade and
        /// clears the flag so the upgrade happens once.
        /// </summary>
        private static void InitMain()
        {
            string filename = string.Empty;
            try {
                Settings.Default.Reload();
                if (Settings.Default.UpgradeRequired) {
                    Settings.Default.Upgrade();
                    Settings.Default.UpgradeRequired = false;
                }
            }
            catch (ConfigurationErrorsException ex) {
                if (ex.Filename != null) {
                    filename = ex.Filename;
                }
                else if (ex.InnerException != null) {
                    filename = ((ConfigurationErrorsException)ex.InnerException).Filename;
                }

                // If no file name was found or the file is already gone, the exception is
                // swallowed and startup goes on.
                if (File.Exists(filename)) {
                    FileInfo fileInfo = new FileInfo(filename);
                    // The watcher is created before the delete so the Deleted event can't be
                    // missed if the removal finishes late.
                    using (FileSystemWatcher watcher = new FileSystemWatcher(fileInfo.Directory.FullName, fileInfo.Name)) {
                        File.Delete(filename);
                        if (File.Exists(filename)) {
                            watcher.WaitForChanged(WatcherChangeTypes.Deleted);
                        }

                        _ = MessageBox.Show("User configuration file " + filename + @" is corrupt and has been deleted. Please restart nVe IpMaintenance to recover.", @"Starting nVe nVe IpMaintenance", MessageBoxButton.OK, MessageBoxImage.Hand);
                        // Exits with code 0 after the message; the user restarts without the
                        // deleted file.
                        Environment.Exit(0);
                    }
                }
            }
        }
        

        public string WindowTitle {
            get {
                return _windowTitle;
            }
            set {
                if (_windowTitle == value) {
                    return;
                }

                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        public int ExitCode { get; set; }

        public ObservableCollection<TreeItem> IpTreeItems {
            get {
                return _ipTreeItems;
            }
            set {
                if (_ipTreeItems == value) {
                    return;
                }

                _ipTreeItems = value;
                OnPropertyChanged(nameof(IpTreeItems));
            }
        }
        /// <summary>
        /// Mirrors the selected node's CanAdd flag and is kept in step only through SelectedNode.
        /// </summary>
        public bool CanSelectedAdd {
        
            get {
                return _canSelectedAdd;
            }
            set {
                if (_canSelectedAdd == value) {
                    return;
                }

                _canSelectedAdd = value;
                OnPropertyChanged(nameof(CanSelectedAdd));
            }
        }
        /// <summary>
        /// Mirrors the selected node's CanDelete flag and is kept in step only through
        /// SelectedNode.
        /// </summary>
        public bool CanSelectedDelete {
            get {
                return _canSelectedDelete;
            }
            set {
                if (_canSelectedDelete == value) {
                    return;
                }

                _canSelectedDelete = value;
                OnPropertyChanged(nameof(CanSelectedDelete));
            }
        }
        public TreeItem? SelectedNode {
            get {
                return _selectedNode;
            }
            set {
                if (_selectedNode == value) {
                    return;
                }

                _selectedNode = value;
                // A null selection turns off both Add and Delete. Both flags are updated before
                // SelectedNode's own change is raised.
                CanSelectedAdd = _selectedNode?.CanAdd ?? false;
                CanSelectedDelete = _selectedNode?.CanDelete ?? false;
                OnPropertyChanged(nameof(SelectedNode));
            }

        }

        public RelayCommand ExitCommand =>
            _exitCommand
            ?? (_exitCommand = new RelayCommand(() =>
            {
                // Makes the process report ExitCode when it ends.
                Environment.ExitCode = ExitCode;
                Application.Current.MainWindow.Close();
            },
            () => {
                return true;
            }));
        

        public RelayCommand ShowAboutCommand =>
            _showAboutCommand
            ?? (_showAboutCommand = new RelayCommand(() =>
            {
                // A fresh About view model each time, unlike the other dialogs, which reuse
                // singletons from the locator.
                DlgAboutViewModel dlgAboutVM = new();

                dlgAboutVM.Init();

                DialogService.ShowDialog<DlgAboutView>(this, dlgAboutVM);
            }));
        
        public RelayCommand RefreshCommand =>
            _refreshCommand
            ?? (_refreshCommand = new RelayCommand(() =>
            {
                FindIPAddresses();
            },
            () => {
                return true;
            }));

        public RelayCommand AddCommand =>
            _AddCommand
            ?? (_AddCommand = new RelayCommand(() =>
            {
                // Shared singleton: Init clears the previous result but not the previous address
                // and mask.
                DlgAddIpViewModel dlgAddVM = ViewModelLocator.DlgAddIp;

                dlgAddVM.Init();
                if (DialogService.ShowDialog<DlgAddIpView>(this, dlgAddVM) == true) {
                    // An empty address ends the command with no message.
                    if (string.IsNullOrEmpty(dlgAddVM.IpAddress)) {
                        return;
                    }

                    // Only adapter nodes carry a NetworkInterface. Address, mask, gateway and root
                    // nodes have none and are refused here.
                    NetworkInterface? networkInterface = SelectedNode?.NetworkIntfc;
                    if (networkInterface == null) {
                        ShowOkDialog(WindowTitle, "Can't add to this node type", DIALOG_ICON.Error);
                        return;
                    }

                    // With no gateway the user is warned and may cancel; OK goes on with the add.
                    if (networkInterface.GetIPProperties().GatewayAddresses.Count == 0) {
                        if (!ShowOkCancelDialog(WindowTitle, $"This adapter does not have a valid gateway.\nControl Engine might not be able to use this new\nIP address unless you manually add it to the hosts file", DIALOG_ICON.Warn)) {
                            return;
                        }
                    }

                    // The adapter is named by its IPv4 interface index, which is what the native
                    // add call takes.
                    AddIPAddress(networkInterface.GetIPProperties().GetIPv4Properties().Index, dlgAddVM.IpAddress, dlgAddVM.IpMask);
                    // Logged whether or not the add worked, since AddIPAddress reports failures
                    // only through dialogs.
                    Ioc.Default.GetService<ITelemetry>()?.GenericEvent("IP Maintenance Attempted To Create IP");
                    // Blocks the calling thread for two seconds before the tree is rebuilt.
                    Thread.Sleep(2000);
                    FindIPAddresses();
                }
            },
            () => {
                return true;
            }));

        public RelayCommand DeleteCommand =>
            _DeleteCommand
            ?? (_DeleteCommand = new RelayCommand(() =>
            {
                // Deleting needs the NTE context that belongs to the address. It is found by
                // walking the native adapter list for the selected node's address string.
                int context = GetContext(SelectedNode.Ip);
                if (context != -1) {
                    // Any context other than -1 is passed to the IP helper. Zero back means
                    // success, and the tree is then rebuilt.
                    if (Iphlpapi.DeleteIPAddress(context) == 0) {
                        FindIPAddresses();
                    }
                    else {
                        ShowOkDialog(WindowTitle, "Unable to delete the IP address", DIALOG_ICON.Error);
                    }
                }
                else {
                    ShowOkDialog(WindowTitle, "Unable to delete the IP address", DIALOG_ICON.Error);
                }
            },
            () => {
                return true;
            }));

        /// <summary>
        /// Reuses the shared Yes/No view model, so title, message and icon are set after Init on
        /// every call. Only an explicit true result counts as yes; null or false count as no.
        /// </summary>
        public bool ShowYesNoDialog(string title, string message, DIALOG_ICON level)
        {
            bool result = false;
            DlgYesNoViewModel dlgYesNoVM = ViewModelLocator.DlgYesNo;

            dlgYesNoVM.Init();
            dlgYesNoVM.WindowTitle = title;
            dlgYesNoVM.Message = message;
            dlgYesNoVM.AlertType = level;
            if (DialogService.ShowDialog<DlgYesNoView>(this, dlgYesNoVM) == true) {
                result = true;
            }

            return result;
        }

        public void ShowOkDialog(string title, string message, DIALOG_ICON level)
        {
            DlgOkCancelViewModel dlgOkCancelVM = ViewModelLocator.DlgOkCancel;

            dlgOkCancelVM.Init();
            dlgOkCancelVM.WindowTitle = title;
            dlgOkCancelVM.Message = message;
            dlgOkCancelVM.AlertType = level;
            // The shared model keeps IsCancelVisible between calls, so each helper sets it: hidden
            // here, shown in ShowOkCancelDialog.
            dlgOkCancelVM.IsCancelVisible = false;

            // The result is ignored because this dialog only informs.
            _ = DialogService.ShowDialog<DlgOkCancelView>(this, dlgOkCancelVM);
        }

        public bool ShowOkCancelDialog(string title, string message, DIALOG_ICON level)
        {
            DlgOkCancelViewModel dlgOkCancelVM = ViewModelLocator.DlgOkCancel;

            dlgOkCancelVM.Init();
            dlgOkCancelVM.WindowTitle = title;
            dlgOkCancelVM.Message = message;
            dlgOkCancelVM.AlertType = level;
            dlgOkCancelVM.IsCancelVisible = true;

            // True only when OK was pressed; a null or false result counts as cancel.
            return DialogService.ShowDialog<DlgOkCancelView>(this, dlgOkCancelVM) == true;
        }

        /// <summary>
        /// Sets overall scale factor in this and any derived windows
        /// </summary>
        /// <param name="scaling"></param>
        public void SetScale(double scaling)
        {
            // Stores the scale in both properties. TransformScaleContext's getter still reads
            // Main.TransformScale rather than the stored value.
            TransformScale = scaling;
            TransformScaleContext = scaling;
        }

        private bool FindIPAddresses()
        {
            // Clears the bound collection in place rather than replacing it, so views bound to
            // IpTreeItems see the change on the same reference.
            IpTreeItems.Clear();

            ObservableCollection<TreeItem> items = new ObservableCollection<TreeItem>();
            // find the IP adapters / addresses in the system
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces()) {
                // Adapters with no unicast address are skipped. An adapter whose addresses are all
                // IPv6 still gets a node, holding only its gateway line.
                if (ni.GetIPProperties().UnicastAddresses.Count > 0) {
                    ObservableCollection<TreeItem> addrs = new ObservableCollection<TreeItem>();
                    // Adapter nodes are the only CanAdd nodes, and they keep the NetworkInterface
                    // that AddCommand needs.
                    TreeItem adapter = new TreeItem("Adapter: " + ni.Name, addrs, nVe.ViewModel.NodeType.CanAdd) { NetworkIntfc = ni };
                    items.Add(adapter);

                    // Only IPv4 entries that have a mask and are past tentative duplicate-address
                    // detection become nodes.
                    foreach (UnicastIPAddressInformation info in ni.GetIPProperties().UnicastAddresses) {
                        // filter out IPV6 and other not useful addresses
                        if (info.Address.AddressFamily == AddressFamily.InterNetwork && info.IPv4Mask != null && info.DuplicateAddressDetectionState != DuplicateAddressDetectionState.Tentative) {
                            ObservableCollection<TreeItem> mask = new ObservableCollection<TreeItem>();
                            mask.Add(new TreeItem(string.Format("Subnet Mask: {0}", info.IPv4Mask), null, nVe.ViewModel.NodeType.None));
                            // Each address node can be deleted. It keeps the bare dotted address
                            // in Ip, which GetContext compares against native entries, and its
                            // only child is the mask line.
                            TreeItem ip = new TreeItem(string.Format("IP: {0}", info.Address), mask, nVe.ViewModel.NodeType.CanDelete) { Ip = info.Address.ToString() };
                            addrs.Add(ip);
                        }
                    }

                    // grab Gateway address - there should only be a single one defined
                    GatewayIPAddressInformationCollection ipAddrGW = ni.GetIPProperties().GatewayAddresses;
                    string strGateway = "0.0.0.0";
                    if (ipAddrGW.Count > 0) {
                        strGateway = ipAddrGW[0].Address.ToString();
                    }
                    addrs.Add(new TreeItem("Default Gateway: " + strGateway, null, nVe.ViewModel.NodeType.None));
                }
            }

            // The whole adapter list sits under one root node that allows neither add nor delete.
            IpTreeItems.Add(new TreeItem("IP Configuration Data", items, nVe.ViewModel.NodeType.None));

            return true;
        }

        // Returns a -1 on error or when context not found for ip address.
        // Context is used when deleting an ip address.
        internal static int GetContext(string ip)
        {
            int context;
            IPAdapterInfo pAdapterInfo = new IPAdapterInfo();
            IPAddrString ipAddr = new IPAddrString();
            IntPtr nextPtr;
            IntPtr last;

            int outBufLen = 0;
            // With a null buffer, the first call only reports the needed size in outBufLen. The
            // second call then fills a buffer of exactly that size.
            int status = Iphlpapi.GetAdaptersInfo(null, ref outBufLen);
            switch (status) {
                // we need a bigger buffer, or there weren't any net adapters (111 is only with W2K or higher)
                case 0:
                case 111: {
                    byte[] pbuffer = new byte[outBufLen];
                    status = Iphlpapi.GetAdaptersInfo(pbuffer, ref outBufLen);
                    if (status != 0) {
                        // -4 marks a failure of the native call itself, as distinct from -1 for an
                        // address that was not found.
                        return -4;
                    }
                    // The buffer starts with the first adapter's structure. Later adapters and
                    // address entries are reached through the native pointers they hold and are
                    // copied one struct at a time.
                    MemoryCopier.ByteArray_To_IPAdapterInfo(ref pAdapterInfo, pbuffer, Marshal.SizeOf(pAdapterInfo));
                    do {
                        nextPtr = pAdapterInfo.IPAddressList.NextPointer;
                        // Walks the address chain from the pointer stored in the embedded list
                        // head until it reaches a null pointer. The first dotted string equal to
                        // ip wins.
                        while (nextPtr.ToInt64() != 0) {
                            MemoryCopier.IntPtr_To_IPAddrString(ref ipAddr, nextPtr, Marshal.SizeOf(ipAddr));
                            if (ip == ipAddr.IPAddressString) {
                                context = ipAddr.Context;
                                return context;		// 0 or greater is valid context
                            }
                            nextPtr = ipAddr.NextPointer;
                        }
                        // Moves to the next adapter. The loop ends at a null next pointer, and -1
                        // then means the address was not found.
                        last = pAdapterInfo.NextPointer;
                        if (last.ToInt64() != 0) {
                            MemoryCopier.IntPtr_To_IPAdapterInfo(ref pAdapterInfo, last, Marshal.SizeOf(pAdapterInfo));
                        }
                    }
                    while (last.ToInt64() != 0);
                    return -1;

                }
                default:
                    return -4;
            }
        }

        private void AddIPAddress(int adapterIndex, string IPString, string IPMaskString)
        {
            // internal uint types, but int is allowed
            int NTEinstance = 0;
            int NTEcontext = 0;

            // Both strings must parse as IP addresses. Each failure shows its own message, and
            // nothing is sent to the IP helper.
            if (!System.Net.IPAddress.TryParse(IPString, out System.Net.IPAddress? ipAddress)) {
                ShowOkDialog(WindowTitle, IPString + " is not in proper IP notation", DIALOG_ICON.Error);
                return;
            }

            if (!System.Net.IPAddress.TryParse(IPMaskString, out System.Net.IPAddress? ipMask)) {
                ShowOkDialog(WindowTitle, IPMaskString + " is not in proper IP mask notation", DIALOG_ICON.Error);
                return;
            }

            try {
                int IntIPAddr = BitConverter.ToInt32(ipAddress.GetAddressBytes(), 0);
                int IntIPMask = BitConverter.ToInt32(ipMask.GetAddressBytes(), 0);

                int status = 0;
                // The context and instance come back into locals only, so a later delete has to
                // find the context again through GetContext.
                status = Iphlpapi.AddIPAddress(IntIPAddr, IntIPMask, adapterIndex, ref NTEcontext, ref NTEinstance);
                // Statuses 5 and 55 show the same text, 0 stays silent, and any other status is
                // shown as a number.
                switch (status) {

                    case 5:
                        ShowOkDialog(WindowTitle, "Could not add " + IPString + ", error code is: access denied", DIALOG_ICON.Error);
                        break;

                    case 55:
                        ShowOkDialog(WindowTitle, "Could not add " + IPString + ", error code is: access denied", DIALOG_ICON.Error);
                        break;

                    case 0:
                        break;

                    default:
                        ShowOkDialog(WindowTitle, "Could not add " + IPString + "," + string.Format(" error code is: {0}", status), DIALOG_ICON.Error);
                        break;
                }
            }
            catch (Exception ex) {
                // Any exception from the conversion or the native call is shown in full, stack
                // trace included, rather than being passed up.
                ShowOkDialog(WindowTitle, string.Format("\n****\nException: {0}", ex), DIALOG_ICON.Error);
            }
        }

        private bool _canSelectedAdd;
        private bool _canSelectedDelete;
        private TreeItem? _selectedNode;
        private RelayCommand? _exitCommand;
        private RelayCommand? _showAboutCommand;
        private RelayCommand? _refreshCommand;
        private RelayCommand? _AddCommand;
        private RelayCommand? _DeleteCommand;
        /// <summary>
        /// Replaced by the constructor's title before the window shows.
        /// </summary>
        private string _windowTitle = "Obtanix nVe (NetSim Virtual Environment)";
        /// <summary>
        /// FindIPAddresses clears and refills this instance rather than assigning a new one.
        /// </summary>
        private ObservableCollection<TreeItem> _ipTreeItems = new();
        private readonly IDialogService DialogService;
        private readonly ITelemetry Telemetry;
    }
}
