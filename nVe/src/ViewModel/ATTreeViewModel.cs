/*
 * Shows the script files of a project folder as a tree and acts on the selected file.
 * InitMainTreeView asks ItemProvider for the items under ATFolder. It refills TreeItems with the
 * top-level items and TreeItemsFlat with every file found at any depth, then refreshes the
 * auto-complete sources. The commands work on SelectedNodeItem only when it is a FileItem: insert
 * as a call, find references, delete, set the locked flag or pick the always-run script. Deleting
 * a file or choosing a project folder rebuilds both collections, and all but two commands are
 * disabled while a script runs.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using nVe.DataServices;
using nVe.Utils;
using nVe.ViewModel.Dialogs;
using VWF.AT;
using VWF.AT.Config;
using VWF.AT.PluginService;
using Config = VWF.AT.Config.Config;


namespace nVe.ViewModel
{
    public class ATTreeViewModel : NveVMBase {

        private readonly IConfigDataService ConfigDataService;
        private readonly IDialogService DialogService;

        public ATTreeViewModel(IConfigDataService cfgData, IDialogService dlgService)
        {
            ConfigDataService = cfgData;
            DialogService = dlgService;
        }

        /// <summary>
        /// Top-level items as ItemProvider returns them. The collection is cleared and refilled
        /// rather than replaced, so views bound to it see the changes.
        /// </summary>
        private readonly ObservableCollection<Item> _treeItems = new ObservableCollection<Item>();



        public ObservableCollection<Item> TreeItems
        {
            get { return _treeItems; }
        }

        /// <summary>
        /// Holds only FileItem entries gathered from every folder level. SetIsAlwaysRun walks it to
        /// clear the flag on every other file.
        /// </summary>
        private readonly ObservableCollection<Item> _treeItemsFlat = new ObservableCollection<Item>();
        public ObservableCollection<Item> TreeItemsFlat
        {
            get { return _treeItemsFlat; }
        }

        #region Commands

        private RelayCommand _refreshTree;
        public RelayCommand RefreshTree
        {
            // Each command is built on first access and cached, so the same instance is handed to
            // every binding.
            get { return _refreshTree ?? (_refreshTree = new RelayCommand(() =>
            {
                InitMainTreeView();
            }, () => !ATTabViewModel.IsScriptRunning)); }
        }

        private RelayCommand _setProjectFolder;
        public RelayCommand SetProjectFolder
        {
            get
            {
                return _setProjectFolder ?? (_setProjectFolder = new RelayCommand(() =>
                {
                    // The tree is rebuilt once the dialog call returns, so it reflects whatever
                    // ATFolder holds by then.
                    ViewModelLocator.AT.SetProjectFolderDialog(true, true);
                    InitMainTreeView();
                }, () => !ATTabViewModel.IsScriptRunning));
            }
        }

        private RelayCommand _insertCommand;
        public RelayCommand InsertCommand
        {
            get
            {
                return _insertCommand ?? (_insertCommand = new RelayCommand(() =>
                {
                    // The type test is repeated here because a folder may be selected when the
                    // command runs, even though CanExecute also checks it; folders are ignored.
                    if (SelectedNodeItem is FileItem item)
                    {
                        ViewModelLocator.AT.InsertAsCall(item.BaseName);
                    }
                }, () => !ATTabViewModel.IsScriptRunning&& SelectedNodeItem is FileItem));
            }
        }

        private RelayCommand _findReferencesCommand;
        public RelayCommand FindReferencesCommand
        {
            get
            {
                return _findReferencesCommand ?? (_findReferencesCommand = new RelayCommand(() =>
                {
                    if (SelectedNodeItem is FileItem item)
                    {
                        DlgFilesFoundViewModel vm = ViewModelLocator.DlgFilesFound;
                        // Init returns false when nothing refers to the file. In that case an info
                        // box is shown instead of an empty results dialog.
                        if (vm.Init(item.BaseName))
                        {
                            DialogService.ShowDialog<Views.Dialogs.AT.DlgFilesFoundView>(this, vm);
                        }
                        else
                        {
                            ViewModelLocator.Main.ShowOkDialog("Not Found", "No references found", DIALOG_ICON.Info);
                        }
                    }
                }, () => SelectedNodeItem is FileItem));
            }
        }

        private RelayCommand _deleteFileCommand;
        public RelayCommand DeleteFileCommand
        {
            get
            {
                return _deleteFileCommand ?? (_deleteFileCommand = new RelayCommand(() =>
                {
                    if (SelectedNodeItem is FileItem item)
                    {
                        try
                        {
                            // The tree is rebuilt only after a successful delete. If File.Delete
                            // throws, for example for a read-only or in-use file, its message is
                            // shown and the tree stays as it was.
                            File.Delete(item.FullName);
                            InitMainTreeView();
                        }
                        catch (Exception ex)
                        {
                            ViewModelLocator.Main.ShowOkDialog("Deletion Failed", ex.Message, DIALOG_ICON.Error);
                        }
                    }
                }, () => SelectedNodeItem is FileItem));
            }
        }

        private RelayCommand<bool> _setIsLocked;
        public RelayCommand<bool> SetIsLocked
        {
            get
            {
                return _setIsLocked ??( _setIsLocked = new RelayCommand<bool>((bool islocked) =>
                {
                    if (SelectedNodeItem is FileItem item)
                    {
                        // The config is updated first, whatever happens next, so the lock setting
                        // is stored even if rewriting the file below fails.
                        Config.Instance.SetScriptLocked(item.BaseName, islocked);
                        ATViewModel vm = ViewModelLocator.AT;

                        // If the script is open, set the locked flag and re-save
                        ATTabViewModel tabVm = null;
                        foreach (ATTabViewModel tab in vm.ScriptTabs)
                        {
                            // Tabs are matched by name, ignoring case under the current culture,
                            // and the first match wins.
                            if (tab.TabName.Equals(item.BaseName, StringComparison.CurrentCultureIgnoreCase))
                            {
                                tabVm = tab;
                                break;
                            }
                        }

                        // Update the tab
                        if (tabVm != null)
                        {
                            // When the script is open, the file on disk is not touched here. The
                            // tab is marked dirty only if its flag really changes, so that its own
                            // save writes the new value.
                            if (tabVm.IsLocked != islocked)
                            {
                                tabVm.DirtyFile = true;
                                tabVm.IsLocked = islocked;
                            }
                        }

                        // Update the file
                        else
                        {
                            ScriptParser sp = new ScriptParser();
                            ScriptParser.SwitchInfoUpdateType updateType = ScriptParser.SwitchInfoUpdateType.FullUpdate;
                            Boolean valuesChanged = false;
                            Boolean versionUpToDate = true;
                            // When the script is not open, it is fully loaded and rewritten with
                            // the new lock flag. If LoadFile returns false, the file is left
                            // unchanged.
                            if (sp.LoadFile(item.FullName, updateType, ref versionUpToDate, ref valuesChanged))
                            {
                                sp.WriteFullXmlFile(item.FullName, sp.Commands, islocked);
                            }
                        }

                    }
                }, (bool islocked) => !ATTabViewModel.IsScriptRunning && SelectedNodeItem is FileItem));
            }
        }

        private RelayCommand<bool> _setIsAlwaysRun;
        public RelayCommand<bool> SetIsAlwaysRun
        {
            get
            {
                return _setIsAlwaysRun ?? (_setIsAlwaysRun = new RelayCommand<bool>((bool isAlwaysRun) =>
                    {
                        if (SelectedNodeItem is FileItem item)
                        {
                            Config config = Config.Instance;
                            // Only one script may be the always-run script. Every other entry in
                            // the flat list is cleared (compared by reference with the selection)
                            // before the name is stored. Unsetting stores an empty name and leaves
                            // the other items' flags alone.
                            if (isAlwaysRun)
                            {
                                // unset everything
                                foreach (Item item1 in TreeItemsFlat)
                                {
                                    if (SelectedNodeItem != item1)
                                    {
                                        item1.IsAlwaysRun = false;
                                    }
                                }

                                config.SetAlwaysRunScript(item.BaseName);
                            }
                            else
                            {
                                config.SetAlwaysRunScript(string.Empty);
                            }
                        }
                    },
                    (bool isAlwaysRun) => !ATTabViewModel.IsScriptRunning && SelectedNodeItem is FileItem));
            }
        }

        

        #endregion


        private Item _selectedNodeItem;
        /// <summary>
        /// Change notification is raised only when a different reference is assigned. Because the
        /// file commands test this value in CanExecute, setting it to null disables them.
        /// </summary>
        public Item SelectedNodeItem
        {
            get
            {
                return _selectedNodeItem;
            }
            set
            {
                if (_selectedNodeItem != value)
                {
                    _selectedNodeItem = value;
                    OnPropertyChanged("SelectedNodeItem");
                }
            }
        }

        private string _ATFolder = string.Empty;
        public bool DisplayedCollisionError { get; set; }
        public object ProjectFolderLock { get; set; }

        /// <summary>
        /// InitMainTreeView reads this folder, so a new value appears in the tree only after the
        /// next rebuild.
        /// </summary>
        public string ATFolder
        {
            get { return _ATFolder; }
            set
            {
                if (_ATFolder != value)
                {
                    _ATFolder = value;
                    OnPropertyChanged("ATFolder");
                }
            }
        }

        private bool _IsLocked;
        /// <summary>
        /// Changing this value copies it onto SelectedNodeItem. It therefore assumes a node is
        /// selected whenever the value differs from the stored one.
        /// </summary>
        public bool IsLocked
        {
            get { return _IsLocked; }
            set
            {
                if (_IsLocked != value)
                {
                    _IsLocked = value;
                    OnPropertyChanged("IsLocked");
                    SelectedNodeItem.IsLocked = value;
                }
            }
        }

        private bool _isAlwaysRun;
        /// <summary>
        /// Like IsLocked, the new value is forwarded to the selected node and needs a selection.
        /// </summary>
        public bool IsAlwaysRun
        {
            get { return _isAlwaysRun; }
            set
            {
                if (_isAlwaysRun != value)
                {
                    _isAlwaysRun = value;
                    OnPropertyChanged("IsAlwaysRun");
                    SelectedNodeItem.IsAlwaysRun = value;

                }
            }
        }

        public void ReLoadTreeView()
        {
            ConfigDataService.GetProject((ProjectItem item, NveException error) =>
            {
                if (error != null)
                    return;
            });

            // The selection is cleared after the project request, which disables the commands that
            // need a selected file.
            SelectedNodeItem = null;
        }

        /// <summary>
        /// Walks the tree depth-first, adding files and descending into folders; any other item
        /// kind is skipped. Example: folder A holding a.xml and subfolder B with b.xml, then
        /// top-level c.xml, gives the flat order a.xml, b.xml, c.xml.
        /// </summary>
        void AddToFlatTreeView(Item item)
        {
            FileItem fileItem = item as FileItem;
            if (fileItem != null)
            {
                TreeItemsFlat.Add(fileItem);
            }
            else
            {
                FolderItem folderItem = item as FolderItem;
                if (folderItem != null)
                {
                    foreach (Item item1 in folderItem.Items)
                    {
                        AddToFlatTreeView(item1);
                    }
                }
            }
        }

        public void InitMainTreeView()
        {
            ItemProvider ip = new ItemProvider();
            // The items are fetched before either collection is cleared, so if GetItems throws,
            // the old tree stays on screen.
            Collection<Item> items = ip.GetItems(ATFolder, null);
            TreeItems.Clear();
            TreeItemsFlat.Clear();
            // Each top-level item goes into TreeItems as it is, while its files are also flattened
            // into TreeItemsFlat, keeping the two lists in step after every rebuild.
            foreach (Item item in items)
            {
                TreeItems.Add(item);
                AddToFlatTreeView(item);
            }

            // Auto Complete list update
            ViewModelLocator.AT.UpdateAutoCompleteSources();
        }
    }
}
