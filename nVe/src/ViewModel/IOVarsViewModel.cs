/*
 * Shows the IO switch variables of one node for one of four kinds (SWIN, SWOUT, XREFIN, XREFOUT),
 * and lets the user override or freeze values, filter and search the list, pin variables to a
 * separate ordered list, and save or load overrides and pins in a per-view file. Node must be set
 * first, because InitWorkspace, the SelectedIOType setter and the file commands all dereference
 * it. InitWorkspace names the tab, loads the variables through GetIOVars and loads pins. Its
 * messenger handlers react to server status: on a heartbeat they start a one-second timer that
 * polls every variable's value and override. Each edit is pushed through UpdateIOVar and followed
 * by a reload that rebuilds IoVars, re-matches pins by VarName, and marks the tab with the
 * modified prefix until a save or load clears it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using System.Xml;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using nVe.DataServices;
using nVe.Notifications;
using nVe.Utility;
using nVe.Utils;
using nVe.ViewModel.Dialogs;
using VWF;
using VWF.VWF_Common;

namespace nVe.ViewModel
{
  /// <summary>
  /// Each instance holds one NodeItem and one IO kind at a time. IoVars holds fresh IOVar copies
  /// that are replaced on every reload, while PinnedIoVars keeps an ordered subset that
  /// RefreshPinnedVars maps back onto the new copies by VarName.
  /// </summary>
  public class IOVarsViewModel: WorkspaceViewModel
  {
    #region StaticConstantMembers

    #region Private
 
      /// <summary>
      /// SelectedListType is compared against these exact display strings. GetControlIOVars keeps
      /// only IsPrimary lines while the primary text is selected.
      /// </summary>
      const string AllLinesString = "All Lines";
      const string PrimaryLinesOnlyString = "Primary Lines Only";
      #endregion
      #endregion

      #region Members
      /// <summary>
      /// Choices bound to the list-type selector. The SelectedIOType setter rebuilds them and
      /// offers the primary-only entry just for SWIN and SWOUT.
      /// </summary>
      public ObservableCollection<string> ListType { get; } = new ObservableCollection<string>();
      private readonly INodeDataService NodeDataService;
      /// <summary>
      /// A null value means polling is stopped. StartModelTimer creates the timer and
      /// StopModelTimer nulls it, so the null check in the heartbeat handler keeps a second timer
      /// from starting.
      /// </summary>
      private DispatcherTimer modelUpdateTimer;

      /// <summary>
      /// Starts at SWIN so the constructor can build the clear-button text. It also selects the
      /// file extension, the data-service setter and the action string used for bulk freeze or
      /// clear.
      /// </summary>
      private EnControlVar _selectedIOType = EnControlVar.SWIN;


      private RelayCommand<System.Collections.IList> _selectItemsCommand;

      private RelayCommand _ovrdFilterCommand;
      private RelayCommand _filterCommand;
      private RelayCommand _clearFilterCommand;
      private RelayCommand _freezeAllCommand;
      private RelayCommand _clearAllOvrdCommand;
      private RelayCommand _clearSelectedOvrdCommand;
      private RelayCommand _toggleSelectedOvrdCommand;
      private RelayCommand _saveCommand;
      private RelayCommand _loadFileCommand;
      private RelayCommand _showOvrdCommand;
      private RelayCommand _findCommand;
      private RelayCommand _clearSearchCommand;
      private RelayCommand _deleteViewCommand;
      private RelayCommand _goToGAPCommand;
      private RelayCommand _loadPinsCommand;
      private RelayCommand _pinToTopCommand;
      private RelayCommand _unPinFromTopCommand;
      private RelayCommand _unPinAllFromTopCommand;
      private RelayCommand _moveUpCommand;
      private RelayCommand _moveDownCommand;
      private RelayCommand _showHelpCommand;


    private bool _isPinning;
      private bool _isSingleVarSelected;
      private bool _isVarSelected = false;
      private int _totalVarCount;
      private string _clearButtonText = "Clear Overrides";
      private string _varFilter = string.Empty;
      private string _statusMessage = string.Empty;
      private string _filterMessage = "None";
      private string _activeOverridesMessage = "0";
      /// <summary>
      /// A dialog shared through the locator. Other views may subscribe to the same close event,
      /// which is why IOVarOvrdClosed checks the dialog's Owner before acting.
      /// </summary>
      private readonly DlgIOVarOvrdViewModel DlgOvrd = ViewModelLocator.DlgIOVarOvrd;
    /// <summary>
    /// Read by the pin and unpin commands and by AllowPinning. UnPinFromTopCommand empties it after
    /// unpinning.
    /// </summary>
    private ObservableCollection<IOVar> _selectedVarList = new ObservableCollection<IOVar>();
      private IOVar _selectedVarItem;
      private string _selectedListType= AllLinesString;
      /// <summary>
      /// Readonly so the CollectionChanged handler hooked in the constructor stays attached.
      /// Reloads clear and refill this instance rather than replacing it.
      /// </summary>
      private readonly ObservableCollection<IOVar> _ioVars = new ObservableCollection<IOVar>();
    /// <summary>
    /// Unlike IoVars, this instance is replaced by RefreshPinnedVars, so bindings depend on the
    /// "PinnedIoVars" notification raised there.
    /// </summary>
    private ObservableCollection<IOVar> _pinnedIoVars= new ObservableCollection<IOVar>();
      
      private bool _isSelectedVarPinned = true;
      private bool _supportsGoToGap;
      private NodeItem _node;
      /// <summary>
      /// Cached by the Node setter. GetIOVars switches on it: USER, GAP and XREF nodes load
      /// variables, NONE only sets a status message, and any other type leaves the list empty.
      /// </summary>
      private EvwNodeType _nodeType = EvwNodeType.NONE;
    private RelayCommand _refreshSwitchesCommand;
    #endregion
    #region Constructors

    /// <summary>
    /// Builds the map from IO kind to base name, the clear-button text and the list types. It hooks
    /// the dialog close event, which OnDispose removes, and the IoVars change event used for
    /// override counting.
    /// </summary>
    public IOVarsViewModel(INodeDataService nodeData)
    {
      NodeDataService = nodeData;
      IOVarOptions = new Dictionary<EnControlVar, string>();
      IOVarOptions.Add(EnControlVar.SWIN, NveAppAttributes.ConfigFileInSwBaseName);
      IOVarOptions.Add(EnControlVar.SWOUT, NveAppAttributes.ConfigFileOutSwBaseName);
      IOVarOptions.Add(EnControlVar.XREFIN, NveAppAttributes.ConfigFileXrefinBaseName);
      IOVarOptions.Add(EnControlVar.XREFOUT, NveAppAttributes.ConfigFileXrefoutBaseName);
      // The button text is the base name with " Switches" removed. A base name of "Input Switches"
      // would give "Clear Input Overrides".
      string tmp = IOVarOptions[_selectedIOType];
      tmp = tmp.Replace(" Switches", "");
      ClearButtonText = "Clear " + tmp + " Overrides";

      ListType.Add(AllLinesString);
      ListType.Add(PrimaryLinesOnlyString);

      DlgOvrd.EventIOVarOvrdClosed += IOVarOvrdClosed;
      IoVars.CollectionChanged += IoVarsCollectionChanged;
    }

    #endregion

    #region Methods 

    #region Commands

    /// <summary>
    /// Receives the view's selected items; a null list counts as no selection. Setting
    /// IsVarSelected also refreshes IsSelectedVarPinned from SelectedVarItem, even when the flag's
    /// value does not change.
    /// </summary>
    public RelayCommand<System.Collections.IList> SelectItemsCommand
        {
            get => _selectItemsCommand
              ?? (_selectItemsCommand = new RelayCommand<System.Collections.IList>(
                said =>
                    {
                      // With three items selected, IsSingleVarSelected becomes false and
                      // IsVarSelected becomes true; with one item, both become true.
                      IsSingleVarSelected = (said != null? said.Count == 1: false);
                      IsVarSelected       = (said != null? said.Count >0: false);
                    },
                    sai => { return true; }
                ));
        }

        /// <summary>
        /// Replaces the default view's filter so only variables with a non-empty OverrideStr stay
        /// visible. Search state is reset first because the cached search list is built from the
        /// visible items.
        /// </summary>
        public RelayCommand OvrdFilterCommand
        {
            get => _ovrdFilterCommand
              ?? (_ovrdFilterCommand = new RelayCommand(
                    () =>
                    {
                      ResetSearchParameters();
                      CollectionViewSource.GetDefaultView(IoVars).Filter = VarsCollection_OvrdFilter;
                      FilterMessage = "Overrides";
                    },
                    () => { return true; }));
        }

        

        /// <summary>
        /// Applies the description filter to the default view. It is enabled only while VarFilter
        /// is non-empty, and the VarFilter setter re-raises CanExecute on each edit.
        /// </summary>
        public RelayCommand FilterCommand
        {
            get => _filterCommand
              ?? (_filterCommand = new RelayCommand(
                    () =>
                    {
                      ResetSearchParameters();
                      CollectionViewSource.GetDefaultView(IoVars).Filter = VarsCollection_Filter;
                      // Typing abc gives a FilterMessage of "abc" wrapped in double quotes.
                      FilterMessage ="\"" + VarFilter + "\"";
                    },
                    () => { return IsFilterOK();}));
        }

        /// <summary>
        /// Empties VarFilter and keeps VarsCollection_Filter as the view filter. With empty text
        /// that filter passes every item, which also replaces an active overrides-only filter.
        /// </summary>
        public RelayCommand ClearFilterCommand
        {
            get => _clearFilterCommand
              ?? (_clearFilterCommand = new RelayCommand(
                    () =>
                    {
                      ResetSearchParameters();
                      VarFilter = string.Empty;
                      CollectionViewSource.GetDefaultView(IoVars).Filter = VarsCollection_Filter;
                      FilterMessage = "None";                     
                    },
                    () => { return true;}));
        }

        /// <summary>
        /// Asks the data service to freeze every switch of the current kind. On failure it reports
        /// an error and leaves the modified flag unchanged. IoVars is not reloaded here.
        /// </summary>
        public RelayCommand FreezeAllCommand
        {
            get => _freezeAllCommand
              ?? (_freezeAllCommand = new RelayCommand(
                    () =>
                    {
                      if (!FreezeAllVars())
                      {
                        NveException.HandleCfgDataException(new NveException("Failed to Freeze All"));
                        return;
                      }
                      SetModifiedFlag();
                    }));
        }

        /// <summary>
        /// ClearAllOvrdVars already reloads the list itself; on success the list is reloaded once
        /// more before the tab is marked modified.
        /// </summary>
        public RelayCommand ClearAllOvrdCommand
        {
            get => _clearAllOvrdCommand
              ?? (_clearAllOvrdCommand = new RelayCommand(
                    () =>
                    {
                      if (!ClearAllOvrdVars())
                      {
                        NveException.HandleCfgDataException(new NveException("Failed to Clear All Overrides"));
                        return;
                      }

                      GetIOVars(true);
                      SetModifiedFlag();
                    }));
        }

        /// <summary>
        /// With no selected item, ClearOverride skips the data-service call but still reloads, and
        /// the tab is marked modified anyway.
        /// </summary>
        public RelayCommand ClearSelectedOvrdCommand
        {
            get => _clearSelectedOvrdCommand
              ?? (_clearSelectedOvrdCommand = new RelayCommand(
                    () =>
                    {
                      ClearOverride(SelectedVarItem);
                      SetModifiedFlag();
                    }));
        }

        /// <summary>
        /// An Override of 0 means no override. Freezing sets it to 1 and clearing sets it back to
        /// 0; both paths push the change and reload the list.
        /// </summary>
        public RelayCommand ToggleSelectedOvrdCommand
        {
            get => _toggleSelectedOvrdCommand
              ?? (_toggleSelectedOvrdCommand = new RelayCommand(
                    () =>
                    {
                      if (SelectedVarItem != null)
                      {
                        if (SelectedVarItem.Override == 0)
                        {
                          FreezeVar(SelectedVarItem);
                        }
                        else
                        {
                          ClearOverride(SelectedVarItem);
                        }

                        SetModifiedFlag();
                      }
                    }));
        }

        /// <summary>
        /// Writes every entry of IoVars as XML, independent of the view filter. Each VAR holds
        /// DESC, OVRD, VALUE, PINNED ('1' or '0') and PINNED_POSITION. The XML loaders match
        /// entries back by DESC.
        /// </summary>
        public RelayCommand SaveCommand
        {
            get => _saveCommand
              ?? (_saveCommand = new RelayCommand(
                    () =>
                    {


                      string ExtString;
                      switch (_selectedIOType)
                      {
                        case EnControlVar.SWIN:     ExtString = NveAppAttributes.ConfigFileExtInSw; break;
                        case EnControlVar.SWOUT:    ExtString = NveAppAttributes.ConfigFileExtOutSw; break;
                        case EnControlVar.XREFIN:   ExtString = NveAppAttributes.ConfigFileExtXrefinSw; break;
                        case EnControlVar.XREFOUT:  ExtString = NveAppAttributes.ConfigFileExtXrefoutSw; break;
                        default:                    ExtString = NveAppAttributes.ConfigFileExtInSw; break;
                      }
                      
                      // Save, load, delete and pin loading all build this same path from the
                      // node's config folder, DisplayNameUnMod and the kind's extension, so all
                      // four operate on one file per view and kind.
                      string pathname = NetSimUtils.CombinePathClean(_node.GetConfigPath(), DisplayNameUnMod + "." + ExtString);

                      XmlWriterSettings settings = new XmlWriterSettings
                      {
                        Indent = true,
                      };
                      XmlWriter writer = XmlWriter.Create(pathname, settings);
                      try
                      {
                        
                        writer.WriteStartDocument();
                        writer.WriteStartElement("IOVARS");

                        int count = IoVars.Count;
                        for (int i = 0; i < count; i++)
                        {
                          int pinnedPosition = -1;
                          char pinned = '0';
                          if (IoVars[i].IsPinned)
                          {
                            pinned = '1';
                            // The position is the index in PinnedIoVars, so the third pinned
                            // variable is written as 2; unpinned variables are written as -1.
                            pinnedPosition = PinnedIoVars.IndexOf(IoVars[i]);
                          }
                          writer.WriteStartElement("VAR"); 
                          writer.WriteStartElement("DESC"); writer.WriteString(IoVars[i].Description.ToString());  writer.WriteEndElement();
                          writer.WriteStartElement("OVRD"); writer.WriteString(IoVars[i].Override.ToString());    writer.WriteEndElement();
                          writer.WriteStartElement("VALUE"); writer.WriteString(IoVars[i].VarValue.ToString());  writer.WriteEndElement();
                          writer.WriteStartElement("PINNED"); writer.WriteString(pinned.ToString()); writer.WriteEndElement();
                          writer.WriteStartElement("PINNED_POSITION"); writer.WriteString(pinnedPosition.ToString()); writer.WriteEndElement();
                          writer.WriteEndElement();
                        }                      
                        writer.WriteEndElement();
                        writer.Close();
                        // The modified prefix is cleared only after Close succeeds, so a failed
                        // write leaves the tab marked as changed.
                        ClearModifiedFlag();
                      }
                      catch (Exception ex) 
                      {
                        NveException.HandleCriticalException(new NveException(ex.Message));
                      }
                       
                    }
              ));
        }

        /// <summary>
        /// Applies overrides from the view's file for the current kind. The NveExceptions thrown
        /// for a missing file or a line-count mismatch become warnings. LoadOvrdsFromFile does
        /// nothing unless the project is running.
        /// </summary>
        public RelayCommand LoadFileCommand
        {
            get => _loadFileCommand
              ?? (_loadFileCommand = new RelayCommand(
                    () =>
                    {
 
 
                      string ExtString;
                      switch (_selectedIOType)
                      {
                        case EnControlVar.SWIN:     ExtString = NveAppAttributes.ConfigFileExtInSw; break;
                        case EnControlVar.SWOUT:    ExtString = NveAppAttributes.ConfigFileExtOutSw; break;
                        case EnControlVar.XREFIN:   ExtString = NveAppAttributes.ConfigFileExtXrefinSw; break;
                        case EnControlVar.XREFOUT:  ExtString = NveAppAttributes.ConfigFileExtXrefoutSw; break;
                        default:                    ExtString = NveAppAttributes.ConfigFileExtInSw; break;
                      }
                      
                      try
                      {
 
                        string pathname = NetSimUtils.CombinePathClean(_node.GetConfigPath(), DisplayNameUnMod + "." + ExtString);

                        LoadOvrdsFromFile(pathname);
                        ClearModifiedFlag();
                      }
                      catch (NveException nex)
                      {
                        NveException.HandleWarningException(nex);
                      }
                        
                    }
                ));
      }

        /// <summary>
        /// Raising the SelectedVarItem change first makes bindings resend their current selection.
        /// The dialog is then shown and given the variable, the config path and the node. Owner is
        /// set so only this view handles the close event.
        /// </summary>
        public RelayCommand ShowOvrdCommand
        {
            get => _showOvrdCommand
              ?? (_showOvrdCommand = new RelayCommand(
                    () =>
                    {
                      OnPropertyChanged("SelectedVarItem"); //force update

                      if (SelectedVarItem == null)
                        return;

                      ViewModelLocator.Main.ShowIOVarOvrd();

                      DlgOvrd.Init();
                      DlgOvrd.ControlVariable = SelectedVarItem;
                      DlgOvrd.DllPath = _node.GetConfigPath();
                      DlgOvrd.Node = Node;
                      DlgOvrd.Owner = this;

                    }));
        }

        /// <summary>
        /// Reacts only when the sender is the override dialog and its Owner is this instance. The
        /// work runs on the application dispatcher. OK raises an IoVars change, and the tab is
        /// marked modified whether or not OK was pressed.
        /// </summary>
        private void IOVarOvrdClosed(object sender, EventArgs ae)
        {
          DlgIOVarOvrdViewModel dlgovd = sender as DlgIOVarOvrdViewModel;
          if (dlgovd == null) return;
          IOVarsViewModel dwws = dlgovd.Owner as IOVarsViewModel;
          if (dwws == null) return;
          if(!dwws.Equals(this)) return;


          Application.Current.Dispatcher.Invoke((Action)(() =>
          {

            if (ae is IOVarOvrdCloseEventArgs ioVarCloseEvent)
            {
             
              if (ioVarCloseEvent.OkPressed)
              {
                OnPropertyChanged("IoVars");
              }
            }
            SetModifiedFlag();

          }));

        }



        /// <summary>
        /// Enabled only while SearchText is non-empty. FindCommandCompleted fires after every
        /// search, including one that found nothing and showed the failure dialog.
        /// </summary>
        public RelayCommand FindCommand
        {
            get => _findCommand
              ?? (_findCommand = new RelayCommand(
                    () =>
                    {
                      PerformSearch();
                      FindCommandCompleted?.Invoke();
                    },
                    () => { return IsSearchOK();}));
        }

        /// <summary>
        /// Setting SearchText already resets the search, but only when the text changes; the
        /// explicit reset also covers text that was already empty.
        /// </summary>
        public RelayCommand ClearSearchCommand
        {
            get => _clearSearchCommand
              ?? (_clearSearchCommand = new RelayCommand(
                    () =>
                    {
                      SearchText= "";
                      ResetSearchParameters();
                    }));
        }

        /// <summary>
        /// Acts only when the view file exists. After confirmation it deletes the file and closes
        /// the workspace; the close runs after the catch, so it also happens when the delete
        /// reported an error. A declined or absent dialog only clears the modified flag.
        /// </summary>
        public RelayCommand DeleteViewCommand
        {
            get => _deleteViewCommand
              ?? (_deleteViewCommand = new RelayCommand(
                    () =>
                    {

 
                      string ExtString;
                      switch (_selectedIOType)
                      {
                        case EnControlVar.SWIN:     ExtString = NveAppAttributes.ConfigFileExtInSw; break;
                        case EnControlVar.SWOUT:    ExtString = NveAppAttributes.ConfigFileExtOutSw; break;
                        case EnControlVar.XREFIN:   ExtString = NveAppAttributes.ConfigFileExtXrefinSw; break;
                        case EnControlVar.XREFOUT:  ExtString = NveAppAttributes.ConfigFileExtXrefoutSw; break;
                        default:                    ExtString = NveAppAttributes.ConfigFileExtInSw; break;
                      }
                      
                      string pathname = NetSimUtils.CombinePathClean(_node.GetConfigPath(), DisplayNameUnMod + "." + ExtString);

                      if (File.Exists(pathname))
                      {
                        bool? res = ViewModelLocator.Main?.ShowOkCancelDialog("Delete Existing View", "Do you want to delete this view?",
                          DIALOG_ICON.Warn);
                        if (res == true)
                        {
                          try
                          {
                            File.Delete(pathname);
                            ClearModifiedFlag();
                           
                            
                          }
                          catch (Exception ex)
                          {
                            NveException.HandleWarningException(new NveException(ex.Message));

                          }

                          if(CloseCommand.CanExecute(null))
                          {
                            CloseCommand.Execute(null);
                          }


                        }
                        else
                        {
                          ClearModifiedFlag();
                        }
                      }
                    },
                    () => { return true;}));
        }

        /// <summary>
        /// Passes the node and the selected VarName to the main view model. Without a selection
        /// nothing happens.
        /// </summary>
        public RelayCommand GoToGAPCommand
        {
            get => _goToGAPCommand
              ?? (_goToGAPCommand = new RelayCommand(
                    () =>
                    {
                      var vm = ViewModelLocator.Main;
                      if(SelectedVarItem!=null)
                        vm?.GoToGap(Node, SelectedVarItem.VarName);
                    },
                    () => { return true;}));
        }

        /// <summary>
        /// Loads pins from the view file, then raises ListHeightUpdate so the view can resize its
        /// pinned list. A thrown NveException becomes a warning.
        /// </summary>
        public RelayCommand LoadPinsCommand
        {
            get => _loadPinsCommand
              ?? (_loadPinsCommand = new RelayCommand(
                    () =>
                    {
                      try
                      {
                        LoadPinsFromFile();
                        ListHeightUpdate?.Invoke();
                      }
                      catch (NveException nex)
                      {
                        NveException.HandleWarningException(nex);
                      }
                    }
                ));
        }

        /// <summary>
        /// Appends each selected variable that is not already pinned to the end of PinnedIoVars, in
        /// selection order. IsPinning stays true for the duration of the loop, and the tab is
        /// marked modified once for each variable newly pinned.
        /// </summary>
        public RelayCommand PinToTopCommand
        {
            get => _pinToTopCommand
              ?? (_pinToTopCommand = new RelayCommand(
                    () =>
                    {
                      
                      if (SelectedVarList.Count > 0)
                      {
                        IsSelectedVarPinned = true;
                        IsPinning = true;
                        for (int i = 0; i < SelectedVarList.Count; i++)
                        {
                          if (!SelectedVarList[i].IsPinned)
                          {
                            PinnedIoVars.Add(SelectedVarList[i]);
                            SelectedVarList[i].PinToTop();
                            SetModifiedFlag();
                          }
                        }

                        IsPinning = false;
                      }
                    },
                    () => { return true;}));
        }

        /// <summary>
        /// Unpins every selected pinned variable, removes it from PinnedIoVars, then empties
        /// SelectedVarList. IsPinning stays true while this happens.
        /// </summary>
        public RelayCommand UnPinFromTopCommand
        {
            get => _unPinFromTopCommand
              ?? (_unPinFromTopCommand = new RelayCommand(
                    () =>
                    {
                      if (SelectedVarList.Count > 0)
                      {
                        IsPinning = true;
                        for (int i = 0; i < SelectedVarList.Count; i++)
                        {
                          if (SelectedVarList[i].IsPinned)
                          {
                            SelectedVarList[i].UnPinFromTop();
                            PinnedIoVars.Remove(SelectedVarList[i]);
                            SetModifiedFlag();
                          }
                        }

                        SelectedVarList.Clear();

                        IsPinning = false;
                      }
                    },
                    () => { return true;}));
        }

        /// <summary>
        /// Resets IsPinned on the IoVars entries that match each pinned VarName. Single requires
        /// exactly one IoVars entry per pinned name; RefreshPinnedVars keeps the pinned list to
        /// names found in IoVars.
        /// </summary>
        public RelayCommand UnPinAllFromTopCommand
        {
            get => _unPinAllFromTopCommand
              ?? (_unPinAllFromTopCommand = new RelayCommand(
                    () =>
                    {
                      foreach (IOVar ioVar in PinnedIoVars)
                      {
                        IoVars.Single(x=>x.VarName == ioVar.VarName).IsPinned = false;
                      }
                      PinnedIoVars.Clear();
                      SetModifiedFlag();
                      ListHeightUpdate?.Invoke();
                    },
                    () => { return true;}));
        }

        /// <summary>
        /// Moves a pinned selection one place up in PinnedIoVars. For index 2, the item is removed
        /// and reinserted at 1, and the selection is set to the moved item at its new index. At
        /// index 0 nothing happens.
        /// </summary>
        public RelayCommand MoveUpCommand
        {
            get => _moveUpCommand
              ?? (_moveUpCommand = new RelayCommand(
                    () =>
                    {
                      if ((SelectedVarItem != null))
                      {
                        if (SelectedVarItem.IsPinned)
                        {
                          int index = PinnedIoVars.IndexOf(SelectedVarItem);

                          var ioVar = SelectedVarItem;

                          if (index != 0)
                          {
                            PinnedIoVars.Remove(SelectedVarItem);
                            PinnedIoVars.Insert(index - 1, ioVar);
                            SelectedVarItem = PinnedIoVars[index - 1];
                          }
                        }
                      }
                    },
                    () => { return true;}));
        }

        /// <summary>
        /// Moves a pinned selection one place down. With four pins and index 1, removal leaves
        /// three and the item is reinserted at 2. The last index is left in place.
        /// </summary>
        public RelayCommand MoveDownCommand
        {
            get => _moveDownCommand
              ?? (_moveDownCommand = new RelayCommand(
                    () =>
                    {
                      if ((SelectedVarItem != null))
                      {
                        if (SelectedVarItem.IsPinned)
                        {
                          
                          int index = PinnedIoVars.IndexOf(SelectedVarItem);
                          
                          
                          var ioVar = SelectedVarItem;

                          if (index != PinnedIoVars.Count - 1)
                          {
                            PinnedIoVars.Remove(SelectedVarItem);
                            PinnedIoVars.Insert(index + 1, ioVar);
                            SelectedVarItem = PinnedIoVars[index + 1];

                          }
                        }
                      }
                    },
                    () => { return true;}));
        }

        /// <summary>
        /// Opens a fixed help page through the main view model's help command, only when that
        /// command can execute.
        /// </summary>
        public RelayCommand ShowHelpCommand
        {
            get => _showHelpCommand
              ?? (_showHelpCommand = new RelayCommand(
                    () =>
                    {
                      MainViewModel vm = ViewModelLocator.Main;

                      if (vm?.ShowHelpHtmlCommand.CanExecute(null) == true)
                        vm.ShowHelpHtmlCommand.Execute("GAP Node IO Switches.html");
                    }));
        }
    #endregion



        public bool IsPinning
        {
            get => _isPinning;
            set
            {
                if (_isPinning == value) {return;}
                _isPinning = value;
                OnPropertyChanged("IsPinning");
            }
        }

        /// <summary>
        /// True when something is selected and nothing is pinned yet, or when any selected variable
        /// is not in PinnedIoVars. For example, selecting A and B with only A pinned gives true.
        /// The value is computed on each read, and no change notification is raised for it in this
        /// class.
        /// </summary>
        public bool AllowPinning
        {
            get
            {
                bool res = false;
                if (SelectedVarList.Count > 0 && PinnedIoVars.Count == 0)
                    res = true;
                else
                {
                    foreach (IOVar varItem in SelectedVarList)
                    {
                        if (!PinnedIoVars.Contains(varItem))
                        {
                            res = true;
                            break;
                        }
                    }
                }

                return res;
            }
        }

        public bool IsSingleVarSelected
        {
            get => _isSingleVarSelected;
            set
            {
                if(_isSingleVarSelected == value) {return;}
                _isSingleVarSelected = value;
                OnPropertyChanged("IsSingleVarSelected");
            }
        }

        /// <summary>
        /// The pinned-state refresh runs on both paths, so resending the same value still updates
        /// IsSelectedVarPinned. With no selected item it is set to true.
        /// </summary>
        public bool IsVarSelected
        {
          get => _isVarSelected;
          set
          {
            if(_isVarSelected == value) 
            {
              if (SelectedVarItem == null)
                IsSelectedVarPinned = true;
              else
                IsSelectedVarPinned = SelectedVarItem.IsPinned;
              
               return;
            }
            _isVarSelected = value;
            if (SelectedVarItem == null)
              IsSelectedVarPinned = true;
            else
              IsSelectedVarPinned = SelectedVarItem.IsPinned;
            
            OnPropertyChanged("IsVarSelected");
          }
        }

        /// <summary>
        /// Raises a notification on every assignment, with no equality check, so IsVarSelected can
        /// force a refresh.
        /// </summary>
        public bool IsSelectedVarPinned
        {
            get => _isSelectedVarPinned;
            set
            {
                _isSelectedVarPinned = value;
                OnPropertyChanged("IsSelectedVarPinned");
            }
        }

        /// <summary>
        /// Asks the main view model whether the node's DLL is loaded for NodeID. Returns false when
        /// there is no main view model. The timer tick uses this to stop polling.
        /// </summary>
        public bool IsNodeDllLoaded
        {
          get
          {
            MainViewModel vm = ViewModelLocator.Main;
            return vm != null && vm.IsNodeDllLoaded(NodeID);
           
          }
        }

        


        /// <summary>
        /// Maps each IO kind to the base name used for the clear-button text and the tab's
        /// DisplayName.
        /// </summary>
        public Dictionary<EnControlVar, string> IOVarOptions { get; }

        /// <summary>
        /// Switching kind goes through the unsaved-changes prompt. If the user declines, the
        /// notification is re-raised so the selector reverts to the old value. The type is stored
        /// before GetIOVars, so the reload fetches the new kind. Node must already be set.
        /// </summary>
        public EnControlVar SelectedIOType
        {
          get => _selectedIOType;
          set
          {
            if(_selectedIOType == value) {return;}

            
            if (!IsWorkspaceOkToClose(false))
            {
              OnPropertyChanged("SelectedIOType");
              return;}

            
            ClearModifiedFlag();
            _selectedIOType = value;

            GetIOVars(false);
            string tmp = IOVarOptions[_selectedIOType];
            tmp = tmp.Replace(" Switches", "");
            ClearButtonText = "Clear " + tmp + " Overrides";

            ListType.Clear();
            ListType.Add(AllLinesString);

            if (value is EnControlVar.SWIN or EnControlVar.SWOUT)
            {
              ListType.Add(PrimaryLinesOnlyString);
            }

            VarFilter = "";
            // The tab name is rebuilt from the node name and the kind's base name.
            // DisplayNameUnMod, which names the view file, is left unchanged here.
            DisplayName = Node.NodeName + " " + IOVarOptions[_selectedIOType];
            SupportsGoToGap = Node.NodeType == EvwNodeType.NODE_GAP && (SelectedIOType == EnControlVar.SWIN ||
              SelectedIOType == EnControlVar.SWOUT);
            NodeID = _node.NodeID;
            OnPropertyChanged("SelectedIOType");
          }
        }

        public string ClearButtonText
        {
            get => _clearButtonText;
            set
            {
                if(_clearButtonText == value) {return;}
                _clearButtonText = value;
                OnPropertyChanged("ClearButtonText");
            }
        }

        /// <summary>
        /// Edits the filter text and re-evaluates FilterCommand's enabled state. Applying the
        /// filter to the view is left to FilterCommand.
        /// </summary>
        public string VarFilter
        {
          get => _varFilter;
          set
          {
            if(_varFilter == value) {return;}
            _varFilter = value;
            OnPropertyChanged("VarFilter");
            FilterCommand.NotifyCanExecuteChanged();
          }
        }

        public int TotalVarCount
        {
            get => _totalVarCount;
            set
            {
                if(_totalVarCount == value) {return;}
                _totalVarCount = value;
                OnPropertyChanged("TotalVarCount");
            }
        }

        public string StatusMessage
        {
            get => _statusMessage;
            set
            {
                if(_statusMessage == value) {return;}
                _statusMessage = value;
                OnPropertyChanged("StatusMessage");
            }
        }

        public string FilterMessage
        {
            get => _filterMessage;
            set
            {
                if(_filterMessage == value) {return;}
                _filterMessage = value;
                OnPropertyChanged("FilterMessage");
            }
        }

        /// <summary>
        /// Text form of the active override count. It is written by CountActiveOverrides,
        /// FreezeAllVars, ClearAllOvrdVars and ClearVarLists.
        /// </summary>
        public string ActiveOverridesMessage
        {
            get => _activeOverridesMessage;
            set
            {
                if(_filterMessage == value) {return;}
                _activeOverridesMessage = value;
                OnPropertyChanged("ActiveOverridesMessage");
            }
        }

        /// <summary>
        /// Compared by reference. Because every reload creates new IOVar objects, GetIOVars
        /// re-selects the matching copy by VarName.
        /// </summary>
        public IOVar SelectedVarItem
        {
          get => _selectedVarItem;
          set
          {
            if(_selectedVarItem == value ) {return;}
            _selectedVarItem = value;
            OnPropertyChanged("SelectedVarItem");
            
          }

        }

        public ObservableCollection<IOVar> SelectedVarList
        {
          get => _selectedVarList;
          set
          {
            if(_selectedVarList == value) {return;}
            _selectedVarList = value;
            OnPropertyChanged("SelectedVarList");
          }
        }

        /// <summary>
        /// A change reloads through GetIOVars without forcing a data-service reload, so the
        /// primary-line rule is reapplied to the fetched list.
        /// </summary>
        public string SelectedListType
        {
          get => _selectedListType;
          set
          {
            if(_selectedListType == value) {return;}
            _selectedListType = value;
            GetIOVars(false);
            OnPropertyChanged("SelectedListType");
          }
        }

        public ObservableCollection<IOVar> IoVars => _ioVars;

        /// <summary>
        /// The setter raises no notification; RefreshPinnedVars raises "PinnedIoVars" after
        /// swapping in a new collection.
        /// </summary>
        public ObservableCollection<IOVar> PinnedIoVars
        {
            get {return _pinnedIoVars;}
            set {_pinnedIoVars = value;}
        }

        public static bool IsIoSwitch => true;
        public bool SupportsGoToGap
        {
          get => _supportsGoToGap;
          set
          {
            if(_supportsGoToGap == value) {return;}
            _supportsGoToGap = value;
            OnPropertyChanged("SupportsGoToGap");
          }
        }

        /// <summary>
        /// Ignores null and an unchanged node. It caches the node type and id and recomputes
        /// SupportsGoToGap, which holds only for GAP nodes showing SWIN or SWOUT. It does not load
        /// any variables.
        /// </summary>
        public NodeItem Node
        {
          get => _node;
          set
          {
            if (value == null || _node == value)
              return;
            _node = value;
            _nodeType = _node.NodeType;
            NodeID = _node.NodeID;
            SupportsGoToGap = _nodeType == EvwNodeType.NODE_GAP && (SelectedIOType == EnControlVar.SWIN ||
              SelectedIOType == EnControlVar.SWOUT);
            NodeID = _node.NodeID;
            OnPropertyChanged("Node");
          }
        }

      #region Search 


        /// <summary>
        /// Raised after each FindCommand run.
        /// </summary>
        public event Action FindCommandCompleted;
    
        /// <summary>
        /// Uppercased descriptions of the visible items, in view order. PerformSearch builds the
        /// list lazily, and ResetSearchParameters empties it whenever the search text or a filter
        /// changes.
        /// </summary>
        private List<string> _serachVarsList = new List<string>();
        private string _searchText = "";
      

        /// <summary>
        /// Any new text restarts the search from the first match and re-evaluates FindCommand's
        /// enabled state.
        /// </summary>
        public string SearchText
        {
          get => _searchText;
          set
          {
            if(_searchText == value) {return;}
            _searchText = value;
            ResetSearchParameters();
            OnPropertyChanged("SearchText");
            FindCommand.NotifyCanExecuteChanged();
          }
        }




    /// <summary>
    /// Maps a node action to an IO kind, falling back to SWIN. Assigning through the setter applies
    /// the unsaved-changes prompt and the reload, and passing the current kind does nothing.
    /// </summary>
    public void SetSelectedIO(NodeAction na)
    {
      EnControlVar selectedIOType;
      switch (na)
      {
        case NodeAction.InSw: selectedIOType = EnControlVar.SWIN;break;
        case NodeAction.OutSw: selectedIOType = EnControlVar.SWOUT;break;
        case NodeAction.XrefIn: selectedIOType = EnControlVar.XREFIN;break;
        case NodeAction.XrefOut: selectedIOType = EnControlVar.XREFOUT;break;
        default:       selectedIOType = EnControlVar.SWIN;break;
      }

      SelectedIOType = selectedIOType;

    }


    #endregion

    #region Helpers

    private bool IsSearchOK()
  {
    if (string.IsNullOrEmpty(_searchText))
      return false;
    return true;
  }

    private bool IsFilterOK()
    {
      if (VarFilter.Length == 0)
        return false;
       return true;

    }





  /// <summary>
  /// Forces the data service to reload the variables rather than reuse its fetched list.
  /// </summary>
  public RelayCommand RefreshSwitchesCommand
  {
    get => _refreshSwitchesCommand
     ?? (_refreshSwitchesCommand = new RelayCommand(
      () =>
       {
        GetIOVars(true);
       }));
  }


    /// <summary>
    /// Always empties IoVars first, so a node that is not connected or heartbeating ends up with an
    /// empty list. The previous selection is found again by VarName in the new copies. Pins are
    /// re-matched before IoVars is announced as changed.
    /// </summary>
    private void GetIOVars(bool bReLoad = false)
    {
      IOVar currentSelected = SelectedVarItem;//keep track of last selected item
      IoVars.Clear();
     switch (_nodeType)
      {
        case EvwNodeType.NODE_USER:
        case EvwNodeType.NODE_GAP:
        case EvwNodeType.NODE_XREF:
         {
           if (Node.NodeServerStatus == NdMsg.EStatus.CONNECTED || Node.NodeServerStatus == NdMsg.EStatus.HEARTBEAT)
           {
             GetControlIOVars(bReLoad);
             if (currentSelected != null)
             {
               foreach (var ioVar in IoVars)
               {
                 if (currentSelected.VarName == ioVar.VarName)
                   SelectedVarItem = ioVar;
               }
             }
           }
         }
          break;
        case EvwNodeType.NONE:
          StatusMessage = "Project Node Type is not set. Node Status: " + NdMsg.GetStat(Node.NodeServerStatus);
          ILog(StatusMessage);
          break;
      }

      // Runs for every node type, so pins whose names no longer exist in the new list are dropped.
      RefreshPinnedVars();

      OnPropertyChanged("IoVars");
    }


    /// <summary>
    /// Case-insensitive substring match on Description, using the current culture. For example, the
    /// filter "pump" keeps "Main PUMP run". Empty filter text passes every item.
    /// </summary>
    private bool VarsCollection_Filter(object item)
    {
      if (string.IsNullOrEmpty(VarFilter))
        return true;
      if ((item as IOVar).Description.Contains(VarFilter, StringComparison.CurrentCultureIgnoreCase))
        return true;

      return false;
    }

    /// <summary>
    /// Keeps only variables with a non-empty OverrideStr.
    /// </summary>
    private bool VarsCollection_OvrdFilter(object item)
    {
      if (string.IsNullOrEmpty((item as IOVar).OverrideStr))
        return false;

      return true;
    }

    /// <summary>
    /// Adds a new IOVar copy of each returned variable for the current kind; each Add hooks
    /// OnIOVarPropertyChanged through IoVarsCollectionChanged. With Primary Lines Only selected,
    /// non-primary lines are skipped. On an error the exception is handled and IoVars stays empty,
    /// with the status and count unchanged.
    /// </summary>
    private void GetControlIOVars(bool bReLoad)
    {
      NodeDataService.GetIOVarsList(Node, bReLoad, SelectedIOType, (item, error) =>
      {
        if (error != null)
        {
          NveException.HandleNodeDataException(error);
          return;
        }

        foreach (IOVar cv in item)
        {
          if (SelectedListType == PrimaryLinesOnlyString)
          {
            if (cv.IsPrimary)
            {
              IoVars.Add(new IOVar(cv, SelectedIOType));
            }
          }
          else
          {
            IoVars.Add(new IOVar(cv, SelectedIOType));
          }
        }

        if (IoVars.Count==0)
        {
          StatusMessage = "IO Variables Failed to initialize";

        }
        else
        {
          StatusMessage = "IO Variables Initialized: ";
        }
        // The count covers only the variables added, so it reflects the primary-only choice.
        TotalVarCount = IoVars.Count;
      });
    }

    /// <summary>
    /// Sets the override to 0 and pushes it. If the push fails, it reports the error and returns
    /// false without reloading. A null variable skips the push but still triggers a reload.
    /// </summary>
    private bool ClearOverride(IOVar cv)
    {
      if (cv != null)
      {
        cv.Override = 0;
        if (!UpdateIOVar(cv))
        {
          NveException.HandleCfgDataException(new NveException("Failed to Clear Override: " + cv.Description));
          return false;
        }
      }

      GetIOVars(true);
      return true;
    }


    /// <summary>
    /// Builds a new pinned list in the old order, using the IoVars copy that matches each VarName
    /// and setting IsPinned on it. Names missing from IoVars are dropped. SingleOrDefault throws if
    /// two IoVars entries share a name.
    /// </summary>
    private void RefreshPinnedVars()
    {
      ObservableCollection<IOVar> reorderedPinnedVars = new ObservableCollection<IOVar>();
      foreach (IOVar ioVar in PinnedIoVars)
      {
        IOVar tmp=IoVars.SingleOrDefault(x => x.VarName == ioVar.VarName);
        if (tmp != null)
        {
          tmp.IsPinned = true;
          IOVar SelectedPinnedVarItem = tmp;
          reorderedPinnedVars.Add(SelectedPinnedVarItem);
        }

      }
      PinnedIoVars = reorderedPinnedVars;
      OnPropertyChanged("PinnedIoVars");
    }

    /// <summary>
    /// Sets the override to 1 and pushes it, with the same failure and null handling as
    /// ClearOverride.
    /// </summary>
    private bool FreezeVar(IOVar cv)
    {
      
      if (cv != null)
      {
        cv.Override = 1;
        if (!UpdateIOVar(cv))
        {
          NveException.HandleCfgDataException(new NveException("Failed to Freeze: " + cv.Description));
          return false;
        }
      }
      GetIOVars(true);

      return true;
    }

    /// <summary>
    /// Hooks every variable added to IoVars so that any of its property changes triggers a recount
    /// of active overrides; variables listed as removed are unhooked.
    /// </summary>
    private void IoVarsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.NewItems != null) // Check for items being added
      {
        foreach (var newItem in e.NewItems)
        {
          ((IOVar)newItem).PropertyChanged += OnIOVarPropertyChanged;
        }
      }

      if (e.OldItems != null) // Check for items being removed
      {
        foreach (var oldItem in e.OldItems)
        {
          ((IOVar)oldItem).PropertyChanged -= OnIOVarPropertyChanged;
        }
      }
    }

    private void OnIOVarPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Any property change may affect the override count, so recount
      CountActiveOverrides();
    }

    /// <summary>
    /// Counts variables whose Override is non-zero; three overridden out of ten gives "3". It runs
    /// after each property change, including every value written by the polling timer.
    /// </summary>
    private void CountActiveOverrides()
    {
      int activeOverridesMessage = 0;
      foreach (var ioVar in IoVars)
      {
        if (ioVar.Override != 0)
        {
          activeOverridesMessage++;
        }
      }

      ActiveOverridesMessage = activeOverridesMessage.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Sends the variable to the data-service setter for the current kind. Returns false for a null
    /// variable or an unmatched kind.
    /// </summary>
    private bool UpdateIOVar(IOVar cv)
    {
      bool success = false;
      if (cv != null)
      {
        switch (_selectedIOType)
        {
          case EnControlVar.SWIN:
            success = NodeDataService.SetGapInSw(cv);
            break;
          case EnControlVar.SWOUT:
            success = NodeDataService.SetGapOutSw(cv);
            break;
          case EnControlVar.XREFIN:
            success = NodeDataService.SetGapXrefIn(cv);
            break;
          case EnControlVar.XREFOUT:
            success = NodeDataService.SetGapXrefOut(cv);
            break;
        }
      }

      return success;
    }

    /// <summary>
    /// Picks the action string for the current kind, with "INVALID" when none matches, and asks the
    /// service to freeze all switches on the node. The displayed count is then set to the number of
    /// entries in IoVars without reloading.
    /// </summary>
    private bool FreezeAllVars()
    {
      string actionString = "INVALID";
      switch (_selectedIOType)
      {
        case EnControlVar.SWIN:
          actionString = "INSW";
          break;
        case EnControlVar.SWOUT:
          actionString = "OUTSW";
          break;
        case EnControlVar.XREFIN:
          actionString = "XREFINSW";
          break;
        case EnControlVar.XREFOUT:
          actionString = "XREFOUTSW";
          break;
      }

      var success = NodeDataService.FreezeAllIoSwitches(Node.NodeID,actionString);
      ActiveOverridesMessage = IoVars.Count.ToString(CultureInfo.InvariantCulture);
      return success;
    }

    /// <summary>
    /// Clears every override of the current kind on the node, sets the displayed count to "0", and
    /// reloads whether or not the service call succeeded.
    /// </summary>
    private bool ClearAllOvrdVars()
    {
      string actionString = "INVALID";
      switch (_selectedIOType)
      {
        case EnControlVar.SWIN:
          actionString = "INSW";
          break;
        case EnControlVar.SWOUT:
          actionString = "OUTSW";
          break;
        case EnControlVar.XREFIN:
          actionString = "XREFINSW";
          break;
        case EnControlVar.XREFOUT:
          actionString = "XREFOUTSW";
          break;
      }

      var success = NodeDataService.ClearAllIoSwitches(Node.NodeID,actionString);
      ActiveOverridesMessage = "0";
      GetIOVars(true);

      return success;
    }

    /// <summary>
    /// Index into the current match list of the match to select next; PerformSearch advances it
    /// after each hit.
    /// </summary>
    private int _findNext=0;
    private void ResetSearchParameters()
    {
      _serachVarsList = new List<string>();
      _findNext = 0;
    }

    /// <summary>
    /// Selects the next variable whose description contains the search text, cycling through
    /// matches. With matches [A,B,C] and B selected, GetSelectedFindNext gives 2, C is selected and
    /// the index becomes 3. A later search with C selected gives 3, which wraps to 0 and selects A.
    /// </summary>
    private void PerformSearch()
    {

       string findVar = string.Empty;
      if(IoVars.Count==0) return;
      // Items come from the default view, so filtered-out variables are never searched and matches
      // follow the view's order.
      List<ControlVar> Vars =
        CollectionViewSource.GetDefaultView(IoVars).Cast<ControlVar>().ToList();

      if (_serachVarsList.Count == 0)
      {
        for (int i = 0; i < Vars.Count; i++)
        {
          _serachVarsList.Add(Vars[i].Description.ToUpper(CultureInfo.InvariantCulture));
        }
      }

      if (_serachVarsList.Count > 0)
      {
        var nameMatches = _serachVarsList.Where(s => s.IndexOf(_searchText, StringComparison.InvariantCultureIgnoreCase) >-1).ToList();
        int numMatches = nameMatches.Count;
        if (numMatches == 0)
        {
          // The dialog call dereferences the main view model directly.
          MainViewModel? vm1 = ViewModelLocator.Main;
          
          string message = "\"" + _searchText + "\" not found";
          vm1.ShowOkDialog("Search Failed", message, DIALOG_ICON.Default);
          return;
        }

        _findNext = GetSelectedFindNext(nameMatches, _findNext); 

        if (_findNext >= numMatches)
          _findNext = 0;
        else if (_findNext<0)
          _findNext = 0;

        findVar = nameMatches[_findNext];

      }


      if (findVar.Length==0)
        return;

      foreach (IOVar ioVar in IoVars)
      {
        // Selects the first IoVars entry whose description equals the match, ignoring case;
        // duplicate descriptions resolve to the first one.
        if (string.Compare(ioVar.Description, findVar, StringComparison.InvariantCultureIgnoreCase) == 0)
        {
          SelectedVarItem=ioVar;
          break;
        }
      }

      _findNext++;
    }

    /// <summary>
    /// When the selected item is itself a match, returns the index just after it. Otherwise it
    /// returns the first match found from the selection's position onward in the cached list, or 0
    /// when none is found. With no selection, the current index is kept.
    /// </summary>
    private int GetSelectedFindNext(List<string> nameMatches, int currentFindIndex)
    {
      int findNext = currentFindIndex;
      if (SelectedVarItem != null)
      {
        string VarItem = SelectedVarItem.Description.ToUpper(CultureInfo.CurrentCulture);
        if (nameMatches.Contains(VarItem)) //consecutive
        {
          findNext = nameMatches.IndexOf(VarItem) + 1;
        }
        else
        {
          var nextFind = FindNextVarname(nameMatches, VarItem);
          if (nextFind > -1)
          {
            findNext = nextFind;
          }

          else //Wrap around
          {
            findNext = 0;
          }
        }

      }

      return findNext;
    }


    /// <summary>
    /// Raised after pins are loaded or all pins are removed, so the view can adjust the pinned
    /// list's height.
    /// </summary>
    public delegate void ListHeightUpdateAction();
    public event ListHeightUpdateAction ListHeightUpdate;

    /// <summary>
    /// Scans the cached list from varname's position for the first entry that is also a match, and
    /// returns its index in nameMatches. With the list [A,B,C,D], matches [C,D] and varname B, the
    /// scan passes B, finds C and returns 0. It returns -1 when varname is not cached or no later
    /// entry matches.
    /// </summary>
    private int FindNextVarname(List<string> nameMatches, string varname)
    {
      int next=-1;
      if (_serachVarsList.Count == 0)
        return next;

      int count = _serachVarsList.Count;
      if (_serachVarsList.Contains(varname))
      {
        int startIndex = _serachVarsList.IndexOf(varname);
        for (int i = startIndex; i < count; i++)
        {
          string tmp = _serachVarsList[i];
          if (nameMatches.Contains(tmp))
          {
            next = nameMatches.IndexOf(tmp);
            break;
          }
        }
      }
        
    
      return next;
    }

    #endregion

    /// <summary>
    /// Adds the modified prefix to DisplayName only once, checked case-insensitively.
    /// </summary>
    private void SetModifiedFlag()
    {

      ModifiedFlag = true;
      if (!DisplayName.StartsWith(NveAppAttributes.ModifiedFlagTabDisplay, StringComparison.CurrentCultureIgnoreCase))
        DisplayName = NveAppAttributes.ModifiedFlagTabDisplay + DisplayName;
    }

    /// <summary>
    /// For each VAR element it reads DESC, OVRD and VALUE in that order. It sets the value and
    /// override on the variable whose Description matches, then pushes them. An unparsable OVRD
    /// becomes 0, PINNED fields are ignored, and one reload follows the whole file.
    /// </summary>
    private void LoadOvrdsFromXMLFile(string pathname)
    {
     
      XmlReaderSettings settings = new XmlReaderSettings();

      using XmlReader reader = XmlReader.Create(pathname,settings);


      int oVrd =0;
      // Exceptions during reading are reported as critical. Creating the reader happens before
      // this try block.
      try
      {
       
          while (reader.Read())
          {
            if (reader.NodeType == XmlNodeType.Element
              && reader.Name == "VAR")
            {
              reader.ReadSubtree();
              reader.ReadToDescendant("DESC");
              reader.Read();
              string varName = reader.Value;

              reader.ReadToFollowing("OVRD");
              reader.Read();
             int.TryParse(reader.Value, out oVrd);

              reader.ReadToFollowing("VALUE");
              reader.Read();
              var ovrdValue = reader.Value;

              if (IoVars.Any(x=>x.Description==varName))
              {
                IoVars.Single(x => x.Description == varName).VarValue = ovrdValue;
                IoVars.Single(x => x.Description == varName).Override = oVrd;
                UpdateIOVar(IoVars.Single(x => x.Description == varName));
              }

            } 
          }

          GetIOVars(true);
      }
      catch (Exception ex)
      {
        NveException.HandleCriticalException(new NveException(ex.Message));
      }
    }

    /// <summary>
    /// Runs only while the project is running; a missing file throws an NveException, which
    /// LoadFileCommand shows as a warning. A first line starting with '&lt;' selects the XML
    /// reader. Otherwise the text format is used.
    /// </summary>
    private void LoadOvrdsFromFile(string pathName)
    {
      

      if (ViewModelLocator.Main.IsProjectRunning)
      {
        if (!File.Exists(pathName))
          throw new NveException("Can not read switch overrides from: " + pathName +
                                                ". The file does not exist");

        string[] lines = File.ReadAllLines(pathName);
        if (lines.Length > 0 && lines[0].StartsWith("<"))
        {
          LoadOvrdsFromXMLFile(pathName);
          return;
        }
        // Blank lines and lines starting with '#' are ignored. The rest must equal IoVars.Count in
        // number, because line i is applied to IoVars[i] by position.
        var fileLines = File.ReadAllLines(pathName).Where(line => !string.IsNullOrEmpty(line)) // Filter out empty lines
                 .Where(line => !line.StartsWith("#", StringComparison.InvariantCultureIgnoreCase)).ToList(); // Filter out comment lines

        int numVars = fileLines.Count;
        int numVarsInList = IoVars.Count;
        if(numVars != numVarsInList)
          throw new NveException("Number of variables does not match the number of overrides in file: " + pathName);

        for (int i = 0; i < numVars; i++)
        {
          string varName = "";
          int ovrdValue = 0;
          // The first comma field is parsed as the override code, and the second field becomes the
          // value only when that code is non-zero. Lines with fewer than two fields, or a first
          // field that is not an integer, are skipped.
          string[] splitLines = fileLines[i].Split(',');
          if (splitLines.Length != 0)
          {
              varName = splitLines[0];
          }

          if (splitLines.Length > 1)
          {
            var IOV = IoVars[i];
            if (IOV != null && int.TryParse(varName, out ovrdValue))
            {
              IOV.Override = ovrdValue;
              if (ovrdValue != 0)
                IOV.VarValue = splitLines[1];
              UpdateIOVar(IOV);
            }
          }
        }

        GetIOVars(true);
      }

    }

    /// <summary>
    /// Collects pinned VARs keyed by PINNED_POSITION so they are appended to PinnedIoVars in saved
    /// order; variables that are already pinned are skipped. A repeated position makes
    /// SortedList.Add throw, which is reported as critical before anything is appended.
    /// </summary>
    private void LoadPinsFromXMLFile(string filepath)
    {
      XmlReaderSettings settings = new XmlReaderSettings();
      using XmlReader reader = XmlReader.Create(filepath, settings);
      SortedList<int, IOVar> pinList = new SortedList<int, IOVar>();
      int pinPosition = 0;
      bool bPinned = false;
      try
      {
        while (reader.Read())
        {
          if (reader.NodeType == XmlNodeType.Element
            && reader.Name == "VAR")
          {

            bPinned = false;
            reader.ReadSubtree();
            reader.ReadToDescendant("DESC");
            reader.Read();
            string varName = reader.Value;
            reader.ReadToFollowing("PINNED");
            reader.Read();
            if (reader.Value.Equals("1"))
            {
               bPinned = true;
               reader.ReadToFollowing("PINNED_POSITION");
               reader.Read();
               int.TryParse(reader.Value, out pinPosition);
            }
               
            if (bPinned)
            {
              if (IoVars.Any(x=>x.Description==varName))
              {
                if (!IoVars.Single(x => x.Description == varName).IsPinned)
                {
                  IoVars.Single(x => x.Description == varName).IsPinned = bPinned;
                  pinList.Add(pinPosition, IoVars.Single(x => x.Description == varName));
                }
              }
            }
          }
        }

        foreach (var ioVar in pinList.Values)
        {
          PinnedIoVars.Add(ioVar);
        }

        OnPropertyChanged("PinnedIoVars");
      }
      catch (Exception ex)
      {
        NveException.HandleCriticalException(new NveException(ex.Message));
      }
    }

    /// <summary>
    /// Runs only while the project is loaded or loading; a missing file is silently ignored. XML
    /// files go to LoadPinsFromXMLFile. In the text format the third field of line i set to "1"
    /// pins IoVars[i], in file order.
    /// </summary>
    private void LoadPinsFromFile()
    {

      if (ViewModelLocator.Main.IsProjectLoadedOrLoading())
      {
        string ExtString;
        switch (_selectedIOType)
        {
          case EnControlVar.SWIN:     ExtString = NveAppAttributes.ConfigFileExtInSw; break;
          case EnControlVar.SWOUT:    ExtString = NveAppAttributes.ConfigFileExtOutSw; break;
          case EnControlVar.XREFIN:   ExtString = NveAppAttributes.ConfigFileExtXrefinSw; break;
          case EnControlVar.XREFOUT:  ExtString = NveAppAttributes.ConfigFileExtXrefoutSw; break;
          default:                    ExtString = NveAppAttributes.ConfigFileExtInSw; break;
        }
        var pathname = NetSimUtils.CombinePathClean(_node.GetConfigPath(), DisplayNameUnMod + "." +ExtString);
        if (!File.Exists(pathname))
          return;


        string[] lines = File.ReadAllLines(pathname);
        if (lines.Length > 0 && lines[0].StartsWith("<"))
        {
          LoadPinsFromXMLFile(pathname);
          return;
        }


        var fileLines = File.ReadAllLines(pathname).Where(line => !string.IsNullOrEmpty(line)) // Filter out empty lines
                 .Where(line => !line.StartsWith("#", StringComparison.InvariantCultureIgnoreCase)).ToList(); // Filter out comment lines

        int numVars = fileLines.Count;
        int numVarsInList = IoVars.Count;
        // A text pins file whose line count no longer matches a non-empty list is deleted outright
        // and nothing is pinned. On the next save, an XML file is written in its place.
        if (numVars != numVarsInList)
        {
          if (numVarsInList > 0)
            File.Delete(pathname);
          return;
        }

        for (int i = 0; i < numVars; i++)
        {

          string[] splitLines = fileLines[i].Split(',');

          // The first line with fewer than three fields ends the load; pins added from earlier
          // lines stay.
          if (splitLines.Length < 3)
          {
            return;
          }
          if (IoVars[i] != null && splitLines[2].Equals("1") && !IoVars[i].IsPinned)
          {
            IoVars[i].IsPinned = true;
            PinnedIoVars.Add(IoVars[i]);
          }
        }
      }
    }

    #region OverrideMethodsForTheATWV

    /// <summary>
    /// Names the tab from the node's action, or from the node's IO config file name when one is
    /// set, and copies that into DisplayNameUnMod for file paths. It then loads variables and pins.
    /// The IsRegistered checks keep a repeated init from registering the message handlers twice.
    /// </summary>
    public override void InitWorkspace()
    {
      base.InitWorkspace();

      string TabTitle;
      switch (_node.NodeAction)
      {
        case NodeAction.InSw:
          TabTitle = NveAppAttributes.ConfigFileInSwBaseName;
          break;
        case NodeAction.OutSw:
          TabTitle = NveAppAttributes.ConfigFileOutSwBaseName;
          break;
        case NodeAction.XrefIn:
          TabTitle = NveAppAttributes.ConfigFileXrefinBaseName;
          break;
        case NodeAction.XrefOut:
          TabTitle = NveAppAttributes.ConfigFileXrefoutBaseName;
          break;
        default:
          TabTitle = NveAppAttributes.ConfigFileInSwBaseName;
          break;
      }

      DisplayName = TabTitle;

      if (Node != null)
      {

        StatusMessage= NdMsg.GetStat(Node.NodeServerStatus);
        
        if (_node.IOVarsCfgFile.Length > 0)
          DisplayName = _node.IOVarsCfgFile;
        else

          WLog($"IO config file name is empty... using default file");

        DisplayNameUnMod = DisplayName;
        GetIOVars();
      }

      LoadPinsFromFile();

      if (!WeakReferenceMessenger.Default.IsRegistered<NotificationMessage<ConnectionNotification>>(this))
      {
        // Handles server-status messages for this node; a null Target counts as addressed to every
        // view. CONNECTED reloads variables and pins. HEARTBEAT loads them only if the list is
        // empty and starts the one-second polling timer once. The disconnected states stop polling
        // and empty the lists.
        WeakReferenceMessenger.Default.Register<NotificationMessage<ConnectionNotification>>(this, (r, nm) =>
        {
          if (nm.Notification == "serverstatus")
          {
            if (nm.Target != null && !nm.Target.Equals(this)) return;
            if (Node == null) return;
            if (Node.NodeID != nm.Content.NodeID) return;

            Node.NodeServerStatus = nm.Content.NodeStatus;
            StatusMessage = NdMsg.GetStat(Node.NodeServerStatus);

            if (Node.NodeServerStatus == NdMsg.EStatus.CONNECTED)
            {
              GetIOVars();

              LoadPinsFromFile();

            }
            else
            {
              if (Node.NodeServerStatus == NdMsg.EStatus.HEARTBEAT)
              {
                if (IoVars.Count == 0)
                {
                  GetIOVars();

                  LoadPinsFromFile();
                }

                if (modelUpdateTimer == null)
                  StartModelTimer(1000);
              }
              else if (Node.NodeServerStatus == NdMsg.EStatus.NOT_CONNECTED ||
                Node.NodeServerStatus == NdMsg.EStatus.FAILED_TO_CONNECT ||
                Node.NodeServerStatus == NdMsg.EStatus.UNKNOWN_STATE)
              {
                StopModelTimer();
                ClearVarLists();
              }
            }
          }
        }); //end register
      }
      if (!WeakReferenceMessenger.Default.IsRegistered<NotificationMessage<VWFNotification>>(this))
      {
        //Catch VWF messages
        WeakReferenceMessenger.Default.Register<NotificationMessage<VWFNotification>>(this, (r, vwfm) =>
        {
          if (vwfm.Notification == "vwfnodemessage")
          {
            if (vwfm.Target != null && !vwfm.Target.Equals(this)) return;
            if (Node == null) return;
            if (Node.NodeID != vwfm.Content.NodeID) return;

           

            if (vwfm.Content.VWFMessage == VwfMsg.EStatus.DYN_IO_LOADED)
            {
              if (Node.NodeServerStatus == NdMsg.EStatus.CONNECTED || Node.NodeServerStatus == NdMsg.EStatus.HEARTBEAT)
                GetIOVars(true);
            }
          }
        }); //end register
      }
    }


    /// <summary>
    /// Empties both lists, resets the counters and clears the modified flag, so unsaved overrides
    /// are dropped without a prompt when the node disconnects.
    /// </summary>
    private void ClearVarLists()
    {
      TotalVarCount = 0;
      ClearModifiedFlag();
      IoVars.Clear();
      PinnedIoVars.Clear();
      ActiveOverridesMessage = "0";
    }

    /// <summary>
    /// Prompts only when modified and the main view model's CloseAllWithoutSaving is off. A false
    /// answer blocks the close. A null answer sets CloseAllWithoutSaving so later checks skip the
    /// prompt, and this one allows the close. The SelectedIOType setter also uses this check,
    /// passing false.
    /// </summary>
    public override bool IsWorkspaceOkToClose(bool closingAll)
    {
      bool isOkToClose = true;

      MainViewModel? activeWs = ViewModelLocator.Main;
      if (ModifiedFlag && !activeWs.CloseAllWithoutSaving)
      {
        bool? dlgRes;
        if (closingAll)
        {
          dlgRes = activeWs?.ShowYesNoYesToAllDialog("WARNING: " + DisplayNameUnMod + " overrides are modified",
            "Do you want to close without saving?", DIALOG_ICON.Warn);
        }
        else
        {
          dlgRes = activeWs?.ShowYesNoDialog("WARNING: " + DisplayNameUnMod + " overrides are modified",
            "Do you want to close without saving?", DIALOG_ICON.Warn);
        }
        
        
        if (dlgRes == null)
        {
          activeWs.CloseAllWithoutSaving = true;
        }
        else
        {
          if (dlgRes == false)
          {
            isOkToClose = false;
          }
        }
      }

      return isOkToClose;
    }

      /// <summary>
      /// Removes every messenger registration and the dialog subscription, and stops polling,
      /// before the base cleanup runs.
      /// </summary>
      protected override void OnDispose()
    {

       WeakReferenceMessenger.Default.UnregisterAll(this);
       DlgOvrd.EventIOVarOvrdClosed -= IOVarOvrdClosed;
      StopModelTimer();
      base.OnDispose();
    }

    /// <summary>
    /// Strips the modified prefix so DisplayName matches DisplayNameUnMod again.
    /// </summary>
    public override void ClearModifiedFlag()
    {
      ModifiedFlag = false;
      if (DisplayName.StartsWith(NveAppAttributes.ModifiedFlagTabDisplay, StringComparison.CurrentCultureIgnoreCase))
        DisplayName = DisplayName.Remove(0, NveAppAttributes.ModifiedFlagTabDisplay.Length);
    }

    /// <summary>
    /// DispatcherTimer raises Tick on the dispatcher thread that created it; 1000 ms gives one poll
    /// per second.
    /// </summary>
    private void StartModelTimer(int msec)
    {
      modelUpdateTimer = new DispatcherTimer();
      modelUpdateTimer.Tick += ModelUpdateTimer_Tick;
      modelUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, milliseconds: msec);
      modelUpdateTimer.Start();
    }

    public void StopModelTimer()
    {
      modelUpdateTimer?.Stop();
      modelUpdateTimer = null;
    }

    /// <summary>
    /// If the node's DLL is no longer loaded, it marks the node not connected, stops polling and
    /// empties the lists. Otherwise, while connected or heartbeating, it reads each variable's
    /// value and override by NodeID and Index for the current kind. Each write raises
    /// PropertyChanged, which recounts overrides.
    /// </summary>
    private void ModelUpdateTimer_Tick(object sender, EventArgs e)
    {
      if (!IsNodeDllLoaded)
      {
        Node.NodeServerStatus = NdMsg.EStatus.NOT_CONNECTED;
        StopModelTimer();
        ClearVarLists();
        return;
      }

      if (IoVars.Count > 0)
      {
        if (Node.NodeServerStatus == NdMsg.EStatus.CONNECTED || Node.NodeServerStatus == NdMsg.EStatus.HEARTBEAT)
        {
          foreach (IOVar ioVar in IoVars)
          {
            ioVar.NodeID = Node.NodeID;
            switch (_selectedIOType)
            {
              case EnControlVar.SWIN:
                ioVar.VarValue = NodeDataService.GetGapInSw(ioVar.NodeID,ioVar.Index, out int ovrd);ioVar.Override = ovrd;break;
              case EnControlVar.SWOUT:
                ioVar.VarValue = NodeDataService.GetGapOutSw(ioVar.NodeID,ioVar.Index, out ovrd);ioVar.Override = ovrd;break;
              case EnControlVar.XREFIN:
                ioVar.VarValue = NodeDataService.GetGapXrefIn(ioVar.NodeID,ioVar.Index, out ovrd);ioVar.Override = ovrd;break;
              case EnControlVar.XREFOUT:
                ioVar.VarValue = NodeDataService.GetGapXrefOut(ioVar.NodeID,ioVar.Index, out ovrd);ioVar.Override = ovrd;break;
              default:
                ioVar.VarValue = NodeDataService.GetGapInSw(ioVar.NodeID,ioVar.Index, out ovrd);
                ioVar.Override = ovrd;
                break;
            }
          }
        }
      }

    }



    #endregion
    #endregion
  }
}
