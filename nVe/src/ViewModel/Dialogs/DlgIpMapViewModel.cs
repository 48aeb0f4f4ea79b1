/*
 * Edits the IP addresses assigned to each project node and sends only the changed ones to the
 * native side. Init builds one row per Node, DockerNode or BaremetalNode item and fills it through
 * ConfigDataService.GetIpNumbers. It then copies every row into IpMapVarsClean in the same order.
 * SaveIpMap first checks all rows against the host address list cached by IpMapList. It then sends
 * each slot that differs from its clean copy through NativeMethodAccessors.SetIpAddr and updates
 * that copy. The load command fills rows from a comma-separated text file, and IpValidationRule
 * checks each edited cell against the same cached list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

using log4net;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using CommunityToolkit.Mvvm.Input;

using nVe.DataServices;
using nVe.Utils;
using VWF;
using VWF.VWF_Common;

namespace nVe.ViewModel.Dialogs
{
    /// <summary>
    /// Lets the user edit the IP addresses of each project node. IpMapVars holds the rows being
    /// edited. IpMapVarsClean holds a copy taken when the dialog opens and updated by each save, so
    /// that on save only the changed addresses are sent to the native side.
    /// </summary>
    public class DlgIpMapViewModel : NveVMBase, IModalDialogViewModel
    {
        private readonly IDialogService DialogService;
        private readonly IConfigDataService ConfigDataService;

        public ObservableCollection<ControlIpList> IpMapVarsClean { get; } = new ObservableCollection<ControlIpList>();

        public DlgIpMapViewModel( IConfigDataService configDataService, IDialogService dialogService )
        {
            ConfigDataService = configDataService;
            DialogService = dialogService;
        }


        #region Overrides

        /// <summary>
        /// Call this before the dialog is shown. It refreshes the host IP cache, rebuilds IpMapVars
        /// from the project tree and clears DialogResult, so a value from an earlier showing does
        /// not remain.
        /// </summary>
        public void Init()
        {
            MainViewModel main = ViewModelLocator.Main;
            TransformScale = main.TransformScale;
            DialogResult = null;

            // refresh the IP addresses available
            IpMapList.RefreshIps();

            //project items
            ProjectViewModel projVM = ViewModelLocator.MainTree?.Project;
            // nodeNumber counts every NodeItemViewModel, including node types that get no row, so
            // a row's number is its position among all nodes. For example, children Node, another
            // node type and DockerNode give rows numbered 1 and 3.
            uint nodeNumber = 0;
            IpMapVars.Clear();
            foreach( NveTreeItemViewModel item in projVM.Children )
            {
                if( item is NodeItemViewModel nivm )
                {              // only a node has IPs
                    nodeNumber++;
                    if( nivm.NodeType == EvwNodeType.Node
                        || nivm.NodeType == EvwNodeType.DockerNode || nivm.NodeType == EvwNodeType.BaremetalNode )
                    {
                        ControlIpList ct = new ControlIpList() { NodeNumber = nodeNumber };
                        // The callback fills the row only when error is null. On failure the row
                        // is still added, but without the name and addresses from the service.
                        ConfigDataService.GetIpNumbers( nodeNumber, ( ipnums, error ) =>
                        {
                            if( error == null )
                            {
                                ct.ControlString = nivm.NodeName;
                                foreach( IPSetting ipn in ipnums )
                                {
                                    // ipn.Number is 1-based and IPNumber is 0-based, so a setting
                                    // with Number 2 lands in slot 1.
                                    ct.IPNumber[ipn.Number - 1] = ipn.IP;
                                }
                            }
                        } );

                        IpMapVars.Add( ct );
                    }
                }
            }

            // We need to keep a clean list from the start if the user modifies any of the IPs but then cancels
            IpMapVarsClean.Clear();
            // Clean rows are built with the ControlIpList(cp) constructor in the same order as
            // IpMapVars, because SaveIpMap pairs each row with its clean copy by position.
            foreach( ControlIpList cp in IpMapVars )
            {
                ControlIpList tmp = new ControlIpList( cp );
                IpMapVarsClean.Add( tmp );
            }
        }
        #endregion

        #region Dialog Support

        bool? dialogResult = null;
        public bool? DialogResult
        {
            get => dialogResult;
            private set
            {
                SetProperty( ref dialogResult, value );
            }
        }
        #endregion

        #region Member Variables

        private string _windowTitle = "IP Map";
        public string WindowTitle
        {
            get => _windowTitle;
            set
            {
                if( _windowTitle == value )
                {
                    return;
                }

                _windowTitle = value;
                OnPropertyChanged( "WindowTitle" );
            }
        }

        ControlIpList _selectedVarItem;
        public ControlIpList SelectedVarItem
        {
            get => _selectedVarItem;
            set
            {
                // Compared by reference, so assigning a different instance with equal content
                // still raises the change notification.
                if( (object)_selectedVarItem == (object)value )
                {
                    return;
                }

                _selectedVarItem = value;
                OnPropertyChanged( "SelectedVarItem" );
            }
        }

        private readonly ObservableCollection<ControlIpList> _IpMapVars = new ObservableCollection<ControlIpList>();
        public ObservableCollection<ControlIpList> IpMapVars => _IpMapVars;

        public List<string> ValidIps { get; }

        private RelayCommand _saveIpMapCommand;
        public RelayCommand SaveIpMapCommand
        {
            get
            {
                // The command is created on first read and reused on later reads.
                return _saveIpMapCommand ?? (_saveIpMapCommand = new RelayCommand( () =>
                {
                    // On success, DialogResult becomes true, which the MvvmDialogs modal dialog
                    // uses to close. Otherwise the dialog stays open and an error is shown.
                    if( SaveIpMap() )
                    {
                        DialogResult = true;
                        OnPropertyChanged( "DialogResult" );
                    }
                    else
                    {
                        ViewModelLocator.Main.ShowOkDialog( "Invalid IPs", "All IPs must exist on this computer!", DIALOG_ICON.Error );
                    }
                } ) );
            }
        }

        private RelayCommand _createIpMapFileCommand;
        public RelayCommand CreateIpMapFileCommand
        {
            get
            {
                return _createIpMapFileCommand ?? (_createIpMapFileCommand = new RelayCommand( () =>
                {
                    MainViewModel main = ViewModelLocator.Main;
                    // Writing the file is allowed only while the project is running. Otherwise a
                    // warning is shown and nothing is saved.
                    if (!main.IsProjectRunning)
                    {
                        main?.ShowOkDialog("Include IP Map", "Saving the IP Map to a file requires the project to be running.", DIALOG_ICON.Warn);
                        return;
                    }

                    // 1. Save our IP numbers so the values as stored in memory are updated
                    if (SaveIpMap())
                    {
                        // 2. Write them out to a file
                        if (main?.CreateIpMapFileCommand.CanExecute(null) == true)
                        {
                            // The file itself is written by the main view model's command, which
                            // runs only when it reports that it can execute.
                            main.CreateIpMapFileCommand.Execute(null);
                        }
                    }
                    else
                    {
                        main.ShowOkDialog( "Create IP map file", "Failed. Couldn't save the current IPs", DIALOG_ICON.Error );
                    }
                } )) ;
            }
        }

        private RelayCommand _loadIpMapFileCommand;
        public RelayCommand LoadIpMapFileCommand
        {
            get
            {
                return _loadIpMapFileCommand ?? (_loadIpMapFileCommand = new RelayCommand( () =>
                {
                    MainViewModel main = ViewModelLocator.Main;
                    OpenFileDialogSettings settings = new OpenFileDialogSettings();
                    settings.Title = "Read IP Map File";
                    settings.InitialDirectory = main.GetProjectPath();
                    settings.FileName = "IP_Map.txt";
                    settings.Filter = "Text Files (.txt)|*.txt| All Files (*.*)|*.*";
                    settings.CheckFileExists = true;

                    // A null answer from the open-file dialog is treated the same as cancel.
                    if (this.DialogService.ShowOpenFileDialog(this, settings) ?? false)
                    {
                        try
                        {
                            // read the file into memory
                            var content = File.ReadAllLines(settings.FileName);
                            // Line i of the file is applied to row i of IpMapVars in display
                            // order, and each line is split on commas into up to eight slots.
                            for (int i = 0; i < content.Length; i++)
                            {
                                IndexableStringArray list = new IndexableStringArray();
                                List<string> parts = content[i].Split(',').ToList();
                                for (int j = 0; j < 8; j++)
                                {
                                    list[j] = parts.Count > j ? parts[j] : String.Empty;
                                }

                                // The slots replace the row's whole IPNumber array with no check
                                // here; addresses are validated only when saved, through
                                // AllIpsValid.
                                IpMapVars[i].IPNumber = list;
                            }
                        }
                        catch (Exception e)
                        {
                            // Any exception from reading the file or applying a line is shown in a
                            // dialog. Rows already assigned before the exception keep their new
                            // values.
                            main.ShowOkDialog( "Load IP Map", "Failed :" + e.Message, DIALOG_ICON.Error);
                        }
                    }
                } ) );
            }
        }

        private RelayCommand _showHelpCommand;
        public RelayCommand ShowHelpCommand
        {
            get
            {
                return _showHelpCommand ?? (_showHelpCommand = new RelayCommand(() =>
                {
                    MainViewModel main = ViewModelLocator.Main;
                    if (main?.ShowHelpHtmlCommand.CanExecute(null) == true)
                    {
                        // The help page name is passed as the command parameter.
                        main.ShowHelpHtmlCommand.Execute("IP Map.html");
                    }
                }));
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns false at the first row with a rejected address. It refreshes the cache first so
        /// the check uses the host's current addresses.
        /// </summary>
        private bool AllIpsValid()
        {
            IpMapList.RefreshIps();
            List<String> ips = IpMapList.GetIps();
            bool validate = true;
            int nodeIndex = 0;
            foreach (ControlIpList cp in IpMapVars)
            {
                // Slot 0 must match a host address, even when it is empty.
                if (!ips.Contains(cp.IPNumber[0])) // All nodes have an IP (we shouldn't hit this case)
                {
                    validate = false;
                    break;
                }

                // Empty IPs are allowed for the additional ports
                int numIpsSupported = ConfigDataService.GetNumIpsSupported((UInt32)cp.NodeNumber);
                // Only slots from 1 up to, but not including, the node's supported count are
                // checked.
                for (int i = 1; i < numIpsSupported; i++)
                {
                    bool testNum = true;
                    // A slot that is blank or does not start with a digit is skipped rather than
                    // rejected. For example, with a supported count of 3 and slots 1 and 2 holding
                    // an empty string and abc, only slot 0 decides the result.
                    if (String.IsNullOrEmpty(cp.IPNumber[i].Trim()) || !Char.IsDigit(cp.IPNumber[i][0]))
                    {
                        testNum = false;
                    }
                    if (testNum && !ips.Contains(cp.IPNumber[i]))
                    {
                        validate = false;
                        break;
                    }
                }
                nodeIndex++;
                if (!validate)
                {
                    break;
                }
            }
            return validate;
        }

        /// <summary>
        /// Sends nothing and returns false when validation fails. Otherwise it sends only the slots
        /// that differ from the clean copy.
        /// </summary>
        private bool SaveIpMap()
        {
            bool saved = true;
            if (AllIpsValid())
            {
                int nodeIndex = 0;
                foreach (ControlIpList dlg in IpMapVars)
                {
                    for (int i=0; i<ConfigDataService.GetNumIpsSupported((UInt32)dlg.NodeNumber); i++)
                    {
                        // Case-insensitive comparison against the clean copy at the same position;
                        // equal slots are not sent.
                        if (String.Compare( dlg.IPNumber[i], IpMapVarsClean[nodeIndex]?.IPNumber[i], true) != 0) // the IPs are different
                        {
                            // The native side numbers addresses from 1, so slot i is sent as i +
                            // 1.
                            NativeMethodAccessors.SetIpAddr(dlg.NodeNumber, i + 1, dlg.IPNumber[i]);
                            if (IpMapVarsClean[nodeIndex] != null)
                            {
                                // Updating the clean copy means a later save in the same session
                                // sends only slots changed since this one.
                                IpMapVarsClean[nodeIndex].IPNumber[i] = dlg.IPNumber[i];
                            }
                        }
                    }
                    nodeIndex++;
                }
            }
            else
            {
                saved = false;
            }

            return saved;
        }
        #endregion
    }

    #region Helpers
    // Manages the list of IPs locally so we don't have to keep calling the native code all the time
    public static class IpMapList
    {
        private static List<string> ValidIps;

        /// <summary>
        /// Rebuilds the cache by asking the native side to collect addresses, then reading them by
        /// index from 0 until a null or empty answer. Each entry is trimmed, so a host with two
        /// addresses takes three GetIp calls.
        /// </summary>
        public static void RefreshIps()
        {
            ValidIps = new List<string>();

            NativeMethodAccessors.InitAvailableIps();
            int i = 0;
            while (true)
            {
                string ip;
                NativeMethodAccessors.GetIp(i++, out ip);
                if (String.IsNullOrEmpty(ip)) break;
                ValidIps.Add(ip.Trim());
            }
        }

        /// <summary>
        /// Loads the cache on first use; later calls return the same list until RefreshIps replaces
        /// it.
        /// </summary>
        public static List<string> GetIps()
        {
            if (ValidIps == null)
            {
                RefreshIps();
            }
            return ValidIps;
        }
    }


    public class IpValidationRule : ValidationRule
    {
        /// <summary>
        /// A null or empty value passes, so unused extra slots can stay blank. Any other text must
        /// exactly match a cached host address.
        /// </summary>
        public override ValidationResult Validate( object value, System.Globalization.CultureInfo cultureInfo )
        {
            string newString = GetBoundValue( value ) as string;
            List<string> ips = IpMapList.GetIps();
            if (ips == null)
            {
                return new ValidationResult(false, "No valid IPs on this computer");
            }
            if (!string.IsNullOrEmpty(newString) && !ips.Contains(newString))
            {
                return new ValidationResult(false, "IP is not valid");
            }

            return new ValidationResult(true, null);
        }

        /// <summary>
        /// When the rule receives a BindingExpression instead of a raw value, the value is read
        /// from the binding's source object through its indexed path.
        /// </summary>
        private static object GetBoundValue( object value )
        {
            if (value is BindingExpression expression)
            {
                // Get the bound object and name of the property.

                object dataItem = expression.DataItem;
                string path = expression.ParentBinding.Path.Path;

                // We only work with index based properties in this IP validation so enforce it
                if (!path.Contains("[") || !path.Contains("]"))
                {
                    throw new NveException("Not proper variable type for map variables");
                }

                // should be for [1] -> [8]
                int ix1 = path.IndexOf("[");
                int ix2 = path.IndexOf("]");
                string prop = path.Substring(0, ix1);
                // For a path of IPNumber[3], prop is IPNumber and indexString is 3. The bracket
                // number is 1-based, so element 2 of the IndexableStringArray is returned.
                string indexString = path.Substring(ix1 + 1, ix2 - ix1 - 1);

                try
                {
                    return (dataItem.GetType().GetProperty( prop ).GetValue( dataItem, null ) as IndexableStringArray)[int.Parse( indexString ) - 1];
                }
                catch (Exception) // can happen if they give an index beyond 8
                {
                    // Any exception here, such as a missing property, a non-numeric index or one
                    // outside the array, yields null, which Validate accepts as an empty value.
                    return null;
                }
            }
            else
            {
                // Any other value is used as the proposed string itself.
                return value;
            }
        }
    }
    #endregion
}
