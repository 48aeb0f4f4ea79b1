using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;

namespace nVe.ViewModel.Dialogs
{
    /// <summary>
    /// Backs the Retrieve Datalog dialog. The caller reads SelectedNodeId and SelectedFileFullPath
    /// once DialogResult is true.
    /// </summary>
    public class DlgRetrieveDatalogViewModel : NveVMBase, IModalDialogViewModel
    {
        #region -- Private Members --

        private RelayCommand _retrieveCommand;
        private string _windowTitle = "Retrieve Datalog";

        private int _selectedNodeIndex = -1;
        private string _selectedNode = string.Empty;
        private ObservableCollection<string> _nodesList = new ObservableCollection<string>();
        private ObservableCollection<string> _datalogsList = new ObservableCollection<string>();
        private Dictionary<string, int> _gapNodesDictionary;
        private Dictionary<int, Dictionary<string, string>> _datalogFilesDictionary;
        private int _selectedNodeId = -1;
        private string _selectedFile = string.Empty;
        private int _selectedFileIndex = -1;
        private string _selectedFileFullPath = string.Empty;
        private bool? _dialogResult;

        #endregion

        #region -- Constructors --

        public DlgRetrieveDatalogViewModel()
        {
        }

        #endregion

        #region -- Public Methods --

        /// <summary>
        /// Initialize dialog with node names and list of datalog files by nodeId
        /// </summary>
        public void Init(Dictionary<string, int> gapNodesDictionary, Dictionary<int, Dictionary<string, string>> datalogFilesDictionary)
        {
            // available nodes
            GapNodesDictionary = gapNodesDictionary;

            // available datalogs
            DatalogFilesDictionary = datalogFilesDictionary;

            // We will use the main window's library to determine fonts, colors, and styles for the window controls
            var vm = ViewModelLocator.Main;
            TransformScale = vm.TransformScale;

            // clear dialog result
            DialogResult = null;

            // setup nodes list 
            NodesList.Clear();
            // The node list follows the key enumeration order of GapNodesDictionary.
            foreach (string name in GapNodesDictionary.Keys)
            {
                NodesList.Add(name);
            }

            // This only sets the index and does not fill the datalog list, which happens in the
            // SelectedNode setter. If the index is already 0 from an earlier Init, no change is
            // raised.
            SelectedNodeIndex = 0;
        }

        #endregion

        #region -- Public Properties --

        /// <summary>
        /// The retrieve button click command
        /// </summary>
        public RelayCommand RetrieveCommand
        {
            get
            {
                // Created once and then reused, so the can-execute check always reads this
                // instance's current SelectedFileFullPath.
                return _retrieveCommand ?? (_retrieveCommand = new RelayCommand(
                    () =>
                    {
                        DialogResult = true;
                        // SetProperty raises nothing when the value is already true. This explicit
                        // raise makes a repeated Retrieve still notify.
                        OnPropertyChanged("DialogResult");
                    },
                    () =>
                    {
                        // Retrieve stays disabled until a file name has resolved to a full path.
                        return !(String.IsNullOrEmpty(SelectedFileFullPath));
                    }));
            }
        }

        /// <summary>
        ///  This dialog window title
        /// </summary>
        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                if (_windowTitle == value)
                {
                    return;
                }

                _windowTitle = value;
                OnPropertyChanged("WindowTitle");
            }
        }

        /// <summary>
        /// Index of the node selected in the node list
        /// </summary>
        public int SelectedNodeIndex
        {
            get => _selectedNodeIndex;
            set
            {
                if (_selectedNodeIndex == value)
                {
                    return;
                }

                _selectedNodeIndex = value;
                OnPropertyChanged("SelectedNodeIndex");
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException if the name is not in GapNodesDictionary or its id has no
        /// entry in DatalogFilesDictionary. A null name throws ArgumentNullException.
        /// </summary>
        public string SelectedNode
        {
            get => _selectedNode;
            set
            {
                if (_selectedNode == value)
                {
                    return;
                }

                _selectedNode = value;
                OnPropertyChanged("SelectedNode");

                // get nodeId for selected node
                SelectedNodeId = GapNodesDictionary[_selectedNode];

                // populate datalogs list
                DatalogsList.Clear();
                // Every node id reachable from GapNodesDictionary needs an entry here, even if it
                // holds no files.
                var nodeDatalogsDictionary = DatalogFilesDictionary[SelectedNodeId];
                foreach (string name in nodeDatalogsDictionary.Keys)
                {
                    DatalogsList.Add(name);
                }

                // select first file
                if (DatalogsList.Count > 0)
                {
                    // With no files, SelectedFileIndex, SelectedFile and SelectedFileFullPath keep
                    // their previous values. Setting 0 when the index is already 0 raises nothing.
                    SelectedFileIndex = 0;
                }
            }
        }

        /// <summary>
        /// List of available GAPs
        /// </summary>
        public ObservableCollection<string> NodesList
        {
            get => _nodesList;
            set
            {
                if (_nodesList == value)
                {
                    return;
                }

                _nodesList = value;
                OnPropertyChanged("NodesList");
            }
        }

        /// <summary>
        /// List of datalog files from which user can select
        /// </summary>
        public ObservableCollection<string> DatalogsList
        {
            get => _datalogsList;
            set
            {
                if (_datalogsList == value)
                {
                    return;
                }

                _datalogsList = value;
                OnPropertyChanged("DatalogsList");
            }
        }

        /// <summary>
        /// Dictionary of nodes (Gaps) keyed by node name/label
        /// useful for internal while processing command inputs.
        /// </summary>
        public Dictionary<string, int> GapNodesDictionary
        {
            get => _gapNodesDictionary;
            set
            {
                if (_gapNodesDictionary == value)
                {
                    return;
                }

                _gapNodesDictionary = value;
                OnPropertyChanged("GapNodesDictionary");
            }
        }

        /// <summary>
        /// Dictionary of dictionaries of Datalog files keyed by nodeId and then by file name
        /// </summary>
        public Dictionary<int, Dictionary<string, string>> DatalogFilesDictionary
        {
            get => _datalogFilesDictionary;
            set
            {
                if (_datalogFilesDictionary == value)
                {
                    return;
                }

                _datalogFilesDictionary = value;
                OnPropertyChanged("DatalogFilesDictionary");
            }
        }

        /// <summary>
        /// Currently selected node Id.
        /// </summary>
        public int SelectedNodeId
        {
            get => _selectedNodeId;
            set
            {
                if (_selectedNodeId == value)
                {
                    return;
                }

                _selectedNodeId = value;
                OnPropertyChanged("SelectedNodeId");
            }
        }

        /// <summary>
        /// Currently selected datalog file name
        /// </summary>
        public string SelectedFile
        {
            get => _selectedFile;
            set
            {
                if (_selectedFile == value)
                {
                    return;
                }

                _selectedFile = value;
                OnPropertyChanged("SelectedFile");

                // set selected file's full path
                if (SelectedNodeId < 0 || _selectedFile == null)
                {
                    SelectedFileFullPath = string.Empty;
                }
                else
                {
                    // SelectedNodeId must already belong to the node that owns this file. A name
                    // missing from that node's files throws KeyNotFoundException.
                    var files = DatalogFilesDictionary[SelectedNodeId];
                    SelectedFileFullPath = files[SelectedFile];
                }
            }
        }

        /// <summary>
        /// Currently selected file index
        /// </summary>
        public int SelectedFileIndex
        {
            get => _selectedFileIndex;
            set
            {
                if (_selectedFileIndex == value)
                {
                    return;
                }

                _selectedFileIndex = value;
                OnPropertyChanged("SelectedFileIndex");
            }
        }

        /// <summary>
        /// Currently selected datalog file's full path
        /// </summary>
        public string SelectedFileFullPath
        {
            get => _selectedFileFullPath;
            set
            {
                if (_selectedFileFullPath == value)
                {
                    return;
                }

                _selectedFileFullPath = value;
                OnPropertyChanged("SelectedFileFullPath");
                _retrieveCommand?.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// The result of the modal dialog that is assigned when the user clicks the send or cancel button
        /// </summary>
        public bool? DialogResult
        {
            get => _dialogResult;
            // Only Retrieve sets this to true, and Init resets it to null for each showing.
            private set => SetProperty(ref _dialogResult, value, "DialogResult");
        }

        #endregion
    }
}
