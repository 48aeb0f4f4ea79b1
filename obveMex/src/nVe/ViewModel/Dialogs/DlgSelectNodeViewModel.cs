using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;

namespace nVe.ViewModel.Dialogs
{
    /// <summary>
    /// Backs the dialog that picks a node and browses to its replacement file. The caller reads
    /// SelectedNodeId and SelectedFile when DialogResult is true.
    /// </summary>
    public class DlgSelectNodeViewModel : NveVMBase, IModalDialogViewModel
    {
        #region -- Private Members --

        private RelayCommand _BrowseFileCommand;
        private RelayCommand _UpdateCommand;
        private string _windowTitle = "Select Node";

        private int _selectedNodeIndex = -1;
        private string _selectedNode = string.Empty;
        private List<int> _NodeIds = new List<int>();

        private ObservableCollection<string> _nodesList = new ObservableCollection<string>();

        private Dictionary<string, int> _nodesDictionary;
        private NodeType _ProjectNodeType;


        private int _selectedNodeId = -1;
        private string _selectedFile = string.Empty;
        private string _fileFilter = string.Empty;
        private bool? _dialogResult;


        #endregion

        #region -- Constructors --

        public DlgSelectNodeViewModel()
        {
        }

        #endregion

        #region -- Public Methods --

        /// <summary>
        /// Init the select node dialog with a node type and a list of all nodes in the configuration
        /// </summary>
        public void Init(NodeType nodeType, Dictionary<string, int> nodesDictionary)
        {
            ProjectNodeType = nodeType;

            NodesDictionary = nodesDictionary;

            // We will use the main window's library to determine fonts, colors, and styles for the window controls
            var vm = ViewModelLocator.Main;
            TransformScale = vm.TransformScale;

            // clear dialog result
            DialogResult = null;

            // load node names and their ids into the dialog's lists
            NodesList.Clear();
            NodeIds.Clear();
            // Both lists are filled in the same loop, so position i in NodesList and NodeIds
            // refers to the same node.
            foreach (var node in NodesDictionary)
            {
                NodesList.Add(node.Key);
                NodeIds.Add(node.Value);
            }

            // This does not set SelectedNode or SelectedNodeId itself. With an empty dictionary
            // the index points past the end of the list.
            SelectedNodeIndex = 0;
            
            // The filters use the "description|patterns" pair format of the open file dialog. GAP
            // nodes accept .xlsx or .dll files, and every other node type accepts .exe only.
            if (nodeType == NodeType.GAP)
            {
                // restrict files to Excel or debug code files for GAPs
                FileFilter = "GAP Files (*.xlsx;*.dll;)|*.xlsx;*.dll;";
            }
            else
            {
                FileFilter = "model Files (*.exe)|*.exe";
            }
        }

        #endregion

        #region -- Public Properties --

        /// <summary>
        /// The browse button click command
        /// </summary>
        public RelayCommand BrowseFileCommand 
        {   
            get
            {
                return _BrowseFileCommand ?? (_BrowseFileCommand = new RelayCommand(
                    () =>
                    {
                        // Bring up file open dialog window
                        OpenFileDialogSettings settings = new OpenFileDialogSettings
                        {
                            Title = "Browse to File",
                            CheckFileExists = false,
                            CheckPathExists = true,
                            AddExtension = false,
                            Filter = FileFilter,
                            FileName = string.Empty
                        };

                        // SelectedFile changes only when the browse call returns true, so
                        // cancelling keeps the earlier choice.
                        if (ViewModelLocator.Main.BrowseFileCommand(settings))
                        {
                            SelectedFile = settings.FileName;
                            UpdateCommand.NotifyCanExecuteChanged();
                        }
                        
                    },
                    () =>
                    {
                        // Browsing is allowed only once a node name is selected.
                        return !string.IsNullOrEmpty(SelectedNode);
                    }));
            }
        }
    
        /// <summary>
        /// The update button click command
        /// </summary>
        public RelayCommand UpdateCommand
        {
            get
            {
                return _UpdateCommand ?? (_UpdateCommand = new RelayCommand(
                    () =>
                    {
                        // Update is enabled only after a file has been chosen.
                        DialogResult = true;
                        // Raised again because SetProperty stays silent when the value is already
                        // true.
                        OnPropertyChanged("DialogResult");
                    },
                    () =>
                    {
                        return !string.IsNullOrEmpty(SelectedFile);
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
        /// Project Type of the Nodes (GAPs or Models)
        /// </summary>
        public NodeType ProjectNodeType
        {
            get { return _ProjectNodeType; }
            set
            {
                if (_ProjectNodeType == value)
                {
                    return;
                }

                _ProjectNodeType = value;
                OnPropertyChanged("ProjectNodeType");
            }
        }

        /// <summary>
        /// Index of the item selected in the list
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

                // Throws KeyNotFoundException for a name not in NodesDictionary, or
                // ArgumentNullException for null.
                SelectedNodeId = NodesDictionary[_selectedNode];
            }
        }

        /// <summary>
        /// List of nodes (models or GAPs) from which user can select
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
        /// List of node node ids in the same order as node names in the List so updates are quick.
        /// </summary>
        public List<int> NodeIds
        {
            get => _NodeIds;
            set
            {
                if (_NodeIds == value)
                {
                    return;
                }

                _NodeIds = value;
                OnPropertyChanged("NodeIds");
            }
        }

        /// <summary>
        /// Dictionary of nodes keyed by node name/label
        /// useful for internal while processing command inputs.
        /// </summary>
        public Dictionary<string, int> NodesDictionary
        {
            get => _nodesDictionary;
            set
            {
                if (_nodesDictionary == value)
                {
                    return;
                }

                _nodesDictionary = value;
                OnPropertyChanged("NodesDictionary");
            }
        }

        /// <summary>
        /// Id of the currently selected node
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
        /// Full path name of the selected file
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

                // This is not tied to the node, so changing the node keeps the file already
                // chosen.
                _selectedFile = value; 
                OnPropertyChanged("SelectedFile");
            }
        }
        
        /// <summary>
        /// Format to use to filter files as the user navigates folders.
        /// </summary>
        public string FileFilter
        {
            get => _fileFilter;
            set
            {
                if (_fileFilter == value)
                {
                    return;
                }

                _fileFilter = value;
                OnPropertyChanged("FileFilter");
            }
        }


        /// <summary>
        /// The result of the modal dialog that is assigned when the user
        /// clicks the send or cancel button
        /// </summary>
        public bool? DialogResult
        {
            get => _dialogResult;
            // Only Update sets this to true, and Init resets it to null.
            private set => SetProperty(ref _dialogResult, value, "DialogResult");
        }



        #endregion
    }
}
