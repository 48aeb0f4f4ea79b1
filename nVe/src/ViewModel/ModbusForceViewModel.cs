/*
 * Keeps the list of Modbus force entries for one node and keeps that node's stored force table in
 * step with it. The constructor builds a name-sorted list of available Modbus blocks from the port
 * settings' slaves and masters. It then loads the stored forces, dropping any entry whose channel
 * is not in that list. The commands and the collection's change event all write the whole list
 * back through SaveModbusForcesToConfig, which also sends the change to the server when a project
 * is loaded. InitWorkspace subscribes to server status notifications that decide whether Apply is
 * offered, and OnDispose removes that subscription.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MvvmDialogs;
using nVe.DataServices;
using nVe.Notifications;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using nVe.Utils;
using nVe.ViewModel.Dialogs;
using nVe.Views.Dialogs;
using VWF;


namespace nVe.ViewModel
{
   public class ModbusForceViewModel : WorkspaceViewModel
   {
      private readonly IConfigDataService ConfigDataService;
      private readonly IDialogService DialogService;
      /// <summary>
      /// Source of the node and of the slave and master port settings that the block list is built
      /// from.
      /// </summary>
      private readonly PortSetCfgViewModel Portws;

      #region Commands
      private RelayCommand _goToGAPCommand;
      private RelayCommand _applyCommand;
      private RelayCommand _addCommand;
      private RelayCommand _modifyCommand;
      private RelayCommand _toggleEnableCommand;
      private RelayCommand _enableAllCommand;
      private RelayCommand _disableAllCommand;
      private RelayCommand _deleteAllCommand;
      private RelayCommand _showHelpCommand;
      #endregion

      #region ViewModel Properties
      private bool _isVarSelected;
      private NodeItem _node;
      private ModbusVar _selectedVarItem;
      private ModbusVar _lastVarItem;
      private bool      _isApplyValid;
      /// <summary>
      /// Filled once in the constructor: one block per slave setting that has no children, one per
      /// child of the other slave settings, and one per master setting. It is sorted by name and
      /// used to validate loaded forces and to fill the dialog's choices.
      /// </summary>
      private readonly List<ModbusBlock> _modbusBlockList = new();
      private readonly ObservableCollection<ModbusVar> _forceList = new();
      /// <summary>
      /// Starts true, so Apply counts as pending until the server has accepted a save.
      /// </summary>
      private bool _isApplyNeeded = true;
      /// <summary>
      /// Placeholder text shown until the first save stamps a real time.
      /// </summary>
      private string _appliedTime = "--:--:--";
      #endregion


      #region constructor
      public ModbusForceViewModel(PortSetCfgViewModel portws, IConfigDataService cfgData, IDialogService dialogService)
      {
         Node = portws.Node;
         NodeID = Node.NodeID;
         Portws = portws;
         ConfigDataService = cfgData;
         DialogService = dialogService;

         // We are collecting all modbus for this node and put them in ModbusBlockList.
         // The slaves located under its child, and master is an child of this node itself.

         foreach (PortSetting psg in Portws.ModbusSlaves.ListSettings)
         {
            // A slave with no child settings becomes a block itself. A slave with children
            // contributes only its children, never itself.
            if (psg.ListSettings.Count == 0)
            {
               ModbusBlock mblk = new(psg.PortSetCfgName, false, psg.PortSetIndex);
               ModbusBlockList.Add(mblk);
            }
            else
            {
               foreach (PortSetting ps in psg.ListSettings)
               {
                  ModbusBlock mblk = new(ps.PortSetCfgName, false, ps.PortSetIndex);
                  ModbusBlockList.Add(mblk);
               }
            }
         }
         foreach (PortSetting ps in Portws.ModbusMasters.ListSettings)
         {
            // The second constructor argument marks masters true and slaves false.
            ModbusBlock mblk = new(ps.PortSetCfgName, true, ps.PortSetIndex);
              ModbusBlockList.Add(mblk);
         }
         // Ordering uses string.Compare with the current culture, so the list reads alphabetically
         // by block name.
         ModbusBlockList.Sort(delegate(ModbusBlock p1, ModbusBlock p2) { return string.Compare(p1.Name, p2.Name);});
         // Must run after the block list is complete, because only forces whose channel names a
         // block in that list are kept.
         ReadModbusForcesFromConfig();

         // The handler is attached only after loading, so the Adds made while reading do not each
         // trigger a save. From here on, any add, remove or clear of the list rewrites the stored
         // forces. Property edits on an existing entry do not raise this event, which is why the
         // editing commands save explicitly.
         _forceList.CollectionChanged += ForceList_CollectionChanged;
      }

      private void ForceList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
      {
         SaveModbusForcesToConfig();
      }
      #endregion

      #region RelayCommandProperties
      public RelayCommand GoToGAPCommand
      {
         get
         {
            return _goToGAPCommand ??= new RelayCommand(() =>
            {
               {
                  // Asks the main view model to show the GAP view for this node at the selected
                  // entry's channel; nothing happens when there is no main view model.
                  MainViewModel vm = ViewModelLocator.Main;
                  if (vm != null)
                  {
                     vm.GoToGap(Node, SelectedVarItem.ModbusChannel);
                  }
               }
            });
         }
      }

      public RelayCommand ApplyCommand
      {
         get
         {
            // Rewrites and resends the current list unchanged. This is how the user re-applies
            // after the server was unavailable.
            return _applyCommand ??= new RelayCommand(() =>
            {
               SaveModbusForcesToConfig();
            }, () => true);
         }
      }

      public RelayCommand AddCommand
      {
         get
         {
            return _addCommand ??= new RelayCommand(() =>
            {
               // The dialog view model comes from the locator and is re-initialised for this node
               // each time before it is shown.
               DlgModbusForceViewModel dlgModbusForceVM = ViewModelLocator.DlgModbusForce;
               dlgModbusForceVM.Init(Node);
               dlgModbusForceVM.ModbusBlockList = ModbusBlockList;
               // Captured by the callback. On the first callback the entry is created and
               // appended. Any later callback from the same dialog updates that same object rather
               // than adding a second entry.
               ModbusVar newMv = null;
               dlgModbusForceVM.SetCallback(() =>
               {
                  bool addItem = false;
                   //add new Modbus item
                  if(newMv==null)
                  {
                     addItem = true;
                     newMv = new ModbusVar();
                  }
                  newMv.ModbusChannel =dlgModbusForceVM.SelectedModbus;
                  newMv.Comment=dlgModbusForceVM.Comment;
                  newMv.IsMaster=dlgModbusForceVM.IsSelectedMaster ?? false;
                  newMv.RepeatNumber=dlgModbusForceVM.RepeatNumber;
                  newMv.RepeatType=dlgModbusForceVM.SelectedType;
                  newMv.RepeatInput=dlgModbusForceVM.InputValue;
                  newMv.RepeatMultiplier=dlgModbusForceVM.Multiplier;
                  newMv.RepeatValue=dlgModbusForceVM.RepeatValue;
                  newMv.ForceEnabled=dlgModbusForceVM.IsEnabled;
                  newMv.ModbusIndex = dlgModbusForceVM.ModbusConfigIndex;

                  //add new ModbusItem to variable list
                  if (addItem)
                  {
                     // Adding raises CollectionChanged, and that handler saves the list.
                     ForceList.Add(newMv);
                     // Remembered so that the next Add opens the dialog prefilled with this
                     // entry's values.
                     LastVarItem = newMv;
                  }
               }
               );

               // If last item exists, initiate dialog with the last var item
               if (LastVarItem != null)
               {
                  // Prefills the dialog from the most recently added or modified entry. Before the
                  // first add or modify, the dialog keeps the state Init gave it.
                  dlgModbusForceVM.Initialize(LastVarItem);
               }
               DialogService.ShowDialog<DlgModbusForceView>(this, dlgModbusForceVM);
            });
         }
      }

      public RelayCommand ModifyCommand
      {
         get
         {
            return _modifyCommand ??= new RelayCommand(() =>
            {
               // Without a selection there is nothing to edit, so no dialog is opened.
               if (SelectedVarItem == null)  return;
               DlgModbusForceViewModel dlgModbusForceVM = ViewModelLocator.DlgModbusForce;
               dlgModbusForceVM.Init(Node);
               dlgModbusForceVM.ModbusBlockList = ModbusBlockList;
               
               // modify the selected var item
               dlgModbusForceVM.Initialize(SelectedVarItem);
               // Copies the dialog's values back into the selected entry in place; a null master
               // choice counts as a slave.
               dlgModbusForceVM.SetCallback(() =>
               {
                  SelectedVarItem.ForceEnabled = dlgModbusForceVM.IsEnabled;
                  SelectedVarItem.IsMaster=dlgModbusForceVM.IsSelectedMaster ?? false;
                  SelectedVarItem.ModbusChannel=dlgModbusForceVM.SelectedModbus;
                  SelectedVarItem.Comment=dlgModbusForceVM.Comment;
                  SelectedVarItem.RepeatType=dlgModbusForceVM.SelectedType;
                  SelectedVarItem.RepeatNumber=dlgModbusForceVM.RepeatNumber;
                  SelectedVarItem.RepeatInput=dlgModbusForceVM.InputValue;
                  SelectedVarItem.RepeatMultiplier=dlgModbusForceVM.Multiplier;
                  SelectedVarItem.RepeatValue=dlgModbusForceVM.RepeatValue;
                  SelectedVarItem.ModbusIndex = dlgModbusForceVM.ModbusConfigIndex;
                  // The next Add then starts from the values just edited.
                  LastVarItem = SelectedVarItem;
                  // Editing properties in place does not raise CollectionChanged, so the list must
                  // be saved here.
                  SaveModbusForcesToConfig();
               }
               );
               DialogService.ShowDialog<DlgModbusForceView>(this, dlgModbusForceVM);
            });
         }
      }

      public RelayCommand ToggleEnableCommand
      {
         get
         {
            return _toggleEnableCommand ??= new RelayCommand(() =>
            {
               if (SelectedVarItem != null)
               {
                  // Flips only the selected entry, then saves for the same reason as Modify.
                  SelectedVarItem.ForceEnabled = !SelectedVarItem.ForceEnabled;
                  SaveModbusForcesToConfig();
               }
            }, () => true);
         }
      }

      public RelayCommand EnableAllCommand
      {
         get
         {
            return _enableAllCommand ??= new RelayCommand(() =>
            {
               // Marks every entry enabled; entries already enabled are left as they are.
               foreach (ModbusVar mv in ForceList)
               {
                  if (!mv.ForceEnabled)
                  {
                     mv.ForceEnabled = true;
                  }
               }
               // Saves once after the whole loop, not once per entry.
               SaveModbusForcesToConfig();
            }, () => (ForceList.Count > 0)
            );
         }
      }

      public RelayCommand DisableAllCommand
      {
         get
         {
            return _disableAllCommand ??= new RelayCommand(() =>
            {
               // Mirror of EnableAll: every enabled entry is switched off and the list is saved
               // once.
               foreach (ModbusVar mv in ForceList)
               {
                  if (mv.ForceEnabled)
                  {
                     mv.ForceEnabled = false;
                  }
               }
               SaveModbusForcesToConfig();
            }, () => (ForceList.Count > 0)
            );
         }
      }

      public RelayCommand DeleteAllCommand
      {
         get
         {
            return _deleteAllCommand
                   ??= new RelayCommand(() =>
            {
               // Clear raises CollectionChanged, so the handler already resets the stored table
               // and resends the now empty list before the reset below runs.
               ForceList.Clear();
               NativeMethodAccessors.ResetNodeModbusForces(NodeID);
            }, () => (ForceList.Count > 0)
            );
         }
      }

      public RelayCommand ShowHelpCommand
      {
         get
         {
            return _showHelpCommand ??= new RelayCommand(() =>
            {
               MainViewModel vm = ViewModelLocator.Main;
               // Opens the page only when the main view model exists and its help command can run.
               if (vm?.ShowHelpHtmlCommand.CanExecute(null) == true)
               {
                  vm.ShowHelpHtmlCommand.Execute("Gap Node Modbus Force.html");
               }
            });
         }
      }
      #endregion

      #region ViewModelProperties
      public bool IsVarSelected
      {
         get { return _isVarSelected; }
         set
         {
            if (_isVarSelected == value)
            {
               return;
            }
            _isVarSelected = value;
            OnPropertyChanged(nameof(IsVarSelected));
         }
      }
      private static bool IsProjectLoaded()
      {
         MainViewModel vm = ViewModelLocator.Main;
         return (vm != null && vm.IsProjectLoaded);
      }

      public NodeItem Node
      {
         get => _node;
         set
         {
            // Null and repeated assignments are ignored, so once set the node cannot be cleared
            // through this setter.
            if ((value == null) || (_node == value))
            {
               return;
            }
            _node = value;
            OnPropertyChanged(nameof(Node));
         }
      }
      public List<ModbusBlock> ModbusBlockList => _modbusBlockList;
      public ObservableCollection<ModbusVar> ForceList => _forceList;
      public ModbusVar SelectedVarItem
      {
         get => _selectedVarItem;
         set
         {
            // Updated before the guard, so assigning null clears IsVarSelected while
            // _selectedVarItem keeps the previous entry.
            IsVarSelected = (value != null);
            if ((value == null) || (_selectedVarItem == value))
            {
               return;
            }
            _selectedVarItem = value;
            OnPropertyChanged(nameof(SelectedVarItem));
         }
      }

      public ModbusVar LastVarItem
      {
         get => _lastVarItem;
         set
         {
            // Null is ignored, so after the first add or modify there is always a last entry to
            // prefill the dialog.
            if ((value == null) || (_lastVarItem == value))
            {
               return;
            }
            _lastVarItem = value;
            OnPropertyChanged(nameof(LastVarItem));
         }
      }

      /// <summary>
      /// Drives whether Apply is offered. It is set only from server status notifications in
      /// InitWorkspace.
      /// </summary>
      public bool IsApplyValid
      {
         get => _isApplyValid;
         set
         {
            if (_isApplyValid == value)
            {
               return;
            }
            _isApplyValid = value;
            OnPropertyChanged(nameof(IsApplyValid));
         }
      }
         /// <summary>
         /// Becomes false when the server accepts a save. It becomes true when a save happens with
         /// no project loaded.
         /// </summary>
         public bool IsApplyNeeded
      {
         get => _isApplyNeeded;
         set
         {
            if (_isApplyNeeded == value)
            {
               return;
            }
            _isApplyNeeded = value;
            OnPropertyChanged(nameof(IsApplyNeeded));
         }
      }
      public string AppliedTime
      {
         get => _appliedTime;
         set
         {
            if (_appliedTime == value)
            {
               return;
            }
            _appliedTime = value;
            OnPropertyChanged(nameof(AppliedTime));
         }
      }

      #endregion


      // read modbus forces list from config file and populate ForceList
      private void ReadModbusForcesFromConfig()
      {
         // The reference strings are reused on every call, and stored records are numbered from 1.
         bool done = false;
         string modbus = "";
         string comment = "";
         string repType = "";
         string repCount = "";
         string inputValue = "";
         string repFactor = "";
         string repValue = "";
         string enabled = "";
         int index = 1;
         ForceList.Clear();
         bool errorFlag = false;

         // Reading stops at the first index the native call reports as not found, so records after
         // a gap are not read.
         while (!done)
         {
            bool bFound = NativeMethodAccessors.GetNodeModbusForce(NodeID, index++, ref modbus, ref comment, ref repType, ref repCount, ref inputValue, ref repFactor, ref repValue, ref enabled);
            if (bFound)
            {
               //Only add modbus var when it is on the modbus list retrived from config database
               bool isMember = false;
               // Membership is an exact, case-sensitive match on the block name.
               foreach(ModbusBlock m in ModbusBlockList)
               {
                  if (m.Name == modbus)
                  {
                    isMember=true;
                    break;
                  }
               }
               if (isMember)
               {
                  double mult;
                  // Unparsable text gets defaults: the multiplier becomes 1.0 and the value
                  // becomes 0. The input falls back to the integer value, so an unreadable input
                  // with a value of "5" loads as 5.0.
                  if(!double.TryParse(repFactor,out mult))
                  {
                     mult = 1.0;
                  }
                  int intval;
                  if (!int.TryParse(repValue, out intval))
                  {
                     intval = 0;
                  }
                  double input;
                  if (!double.TryParse(inputValue, out input))
                  {
                     input = intval;
                  }
                  ModbusVar mv = new ()
                  {
                     ModbusChannel = modbus,
                     Comment = comment,
                     RepeatType = repType,
                     RepeatNumber = repCount,
                     RepeatInput = input,
                     RepeatMultiplier = mult,
                     RepeatValue = intval,
                     ForceEnabled = false
                  };
                  mv.SetEnabledFlagFromInput(enabled);
                  ForceList.Add(mv);  
               }
               else
               {
                  // An entry whose channel no longer names a block is skipped and flagged so the
                  // stored table can be rewritten.
                  errorFlag = true;
               }
            }
            else
            {
               done = true;
            }
         }
         if (errorFlag)
         {
            // Rewriting the table from the filtered list drops the skipped records and renumbers
            // the rest from 1.
            SaveModbusForcesToConfig();
         }
      }

      // save modbus forces list to config file
      private void SaveModbusForcesToConfig()
      {
         // remove all the records from the variable table
         NativeMethodAccessors.ResetNodeModbusForces(NodeID);

         // write all the records in the list to the tables
         int i;
         // Records are written in list order with indexes from 1, matching the numbering that
         // ReadModbusForcesFromConfig expects.
         for (i = 0; i < ForceList.Count; i++)
         {
            // Numbers are written with ToString in the current culture, the same culture the
            // TryParse calls use when reading them back.
            NativeMethodAccessors.SetNodeModbusForce(NodeID, i + 1, ForceList[i].ModbusChannel, ForceList[i].Comment, ForceList[i].RepeatType, ForceList[i].RepeatNumber,
               ForceList[i].RepeatInput.ToString(), ForceList[i].RepeatMultiplier.ToString(), ForceList[i].RepeatValue.ToString(), ForceList[i].EnabledFlagForOutput);
         }

         // when a project is loaded, send modbus force list to server
         if (IsProjectLoaded())
         {
            // On an error the exception is handled and IsApplyNeeded keeps its previous value;
            // only a successful reply clears it.
            ConfigDataService.SendModbusForcesChanged(Node.NodeID, true, (error) =>
            {
               if (error != null)
               {
                  NveException.HandleCfgDataException(error, true);
                  return;
               }
               IsApplyNeeded = false;
            });
         }
         else
         {
            // Without a project nothing is sent, so the change stays pending until it can be
            // applied.
            IsApplyNeeded = true;
         }

         // Stamped on every save in 12-hour form such as "3:07:09 PM", even before the server has
         // replied.
         AppliedTime = DateTime.Now.ToString("h:mm:ss tt");
      }
      public override void InitWorkspace()
      {
         base.InitWorkspace();
         // The tab title is the node name followed by a fixed suffix.
         DisplayName = Node.NodeName + NveAppAttributes.ModbusForceViewBaseName;

         // The check allows InitWorkspace to run more than once; registering the same recipient
         // twice for one message type would make the messenger throw.
         if (!WeakReferenceMessenger.Default.IsRegistered<NotificationMessage<ConnectionNotification>>(this))
         {
            WeakReferenceMessenger.Default.Register<NotificationMessage<ConnectionNotification>>(this, delegate(object r, NotificationMessage<ConnectionNotification> nm)
            {
               // Only "serverstatus" notifications matter here. A targeted message is handled only
               // when it targets this view model; untargeted ones are accepted.
               if (nm.Notification == "serverstatus")
               {
                  if (nm.Target != null)
                  {
                     if (nm.Target != this)
                     {
                        return;
                     }
                  }
                  if (Node == null)
                  {
                     return;
                  }
                  // Status reports for other nodes are ignored.
                  if (Node.NodeID != nm.Content.NodeID)
                  {
                     return;
                  }
                  Node.NodeServerStatus = nm.Content.NodeStatus;
                  if (Node.NodeServerStatus == NdMsg.EStatus.HEARTBEAT)
                  {
                     // On a heartbeat, Apply is offered only while a change is still pending.
                     IsApplyValid = IsApplyNeeded;
                     return;
                  }
                  // The listed connection-failure states turn Apply off. Any other status leaves
                  // IsApplyValid as it was.
                  if (Node.NodeServerStatus == NdMsg.EStatus.NOT_CONNECTED || Node.NodeServerStatus == NdMsg.EStatus.FAILED_TO_CONNECT || Node.NodeServerStatus == NdMsg.EStatus.NDS_UNDEFINED)
                  {
                     IsApplyValid = false;
                  }
               }
            });
         }
      }

      protected override void OnDispose()
      {
         // Drops every messenger registration of this instance so no status handler runs after
         // disposal.
         WeakReferenceMessenger.Default.UnregisterAll(this);
         base.OnDispose();
      }
   }
}
