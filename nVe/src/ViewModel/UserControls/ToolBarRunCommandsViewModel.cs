/*
 * Backs the run toolbar. It offers fixed tables of single-step sizes and run speeds for combo
 * boxes, and it forwards run, pause, single-step and unload to the main view model's commands. It
 * also keeps its display in step with the server. InitToolbar must be called to hook two messenger
 * handlers. The status handler finishes a deferred run once the local node reports its project
 * loaded, and the time handler copies server time and speed into bound properties. Paired setters
 * keep the numeric values and the selected table entries in sync, and each stops the other through
 * its early equality return.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using nVe.DataServices;
using nVe.Notifications;
using VWF.VWF_Common;
using CommunityToolkit.Mvvm.Messaging;
using MessagingToolkit = CommunityToolkit.Mvvm.Messaging;
using nVe.Utils;

namespace nVe.ViewModel.UserControls
{
  public class ToolBarRunCommandsViewModel : NveVMBase
  {
    /// <summary>
    /// Source of the real-time percentage and the speed enum, both read on each server time message
    /// from node 0.
    /// </summary>
    readonly INodeDataService NodeDataService;

    /// <summary>
    /// Set by RunCommand when it starts a load on a project not set to auto run. The serverstatus
    /// handler clears it and issues the run once node 0 reports PROJECT_LOADED.
    /// </summary>
    private bool _goToRun = false;

    /// <summary>
    /// -1 means no size is chosen yet; it matches no table entry, so no combo item is selected.
    /// </summary>
    private int _singleStepSize = -1;
    private int _desiredRunSpeed = -1;
    private RelayCommand _runCommand;
    private RelayCommand  _pauseCommand;
    private RelayCommand  _singleStepCommand;
    private RelayCommand  _unloadProjectCommand;
    private NdMsg.EStatus _nodeStatus;

    /// <summary>
    /// Last speed reported by the server. The time handler only pushes a new DesiredRunSpeed when
    /// the reported speed differs from this, so a server that keeps the same speed does not reset
    /// the toolbar on every tick.
    /// </summary>
    private CESpeed _lastRunSpeedEnumValue = 0;

    /// <summary>
    /// Display label to step size in milliseconds; the labels are the combo items and the values go
    /// to the single step command.
    /// </summary>
    private readonly Dictionary<string, int> _singleStepSizeSettings = new Dictionary<string, int>();
    /// <summary>
    /// Values are CESpeed members cast to int, so DesiredRunSpeed can be cast straight back to
    /// CESpeed.
    /// </summary>
    private readonly Dictionary<string, int> _runSpeedSettings = new Dictionary<string, int>();

    private KeyValuePair<string, int> _selectedSingleStep;
    private KeyValuePair<string, int> _selectedRunSpeed;

    private double _serverTime = 0;
    private uint _runSpeed = 100;

    public ToolBarRunCommandsViewModel(INodeDataService nodeData)
    {
      NodeDataService = nodeData;

      // load the default test combo box values
      SingleStepSizeSettings.Add("1 ms", 1);
      SingleStepSizeSettings.Add("5 ms", 5);
      SingleStepSizeSettings.Add("10 ms", 10);
      SingleStepSizeSettings.Add("20 ms", 20);
      SingleStepSizeSettings.Add("40 ms", 40);
      SingleStepSizeSettings.Add("80 ms", 80);
      SingleStepSizeSettings.Add("160 ms", 160);
      // The field already holds -1, so the setter returns at once and SelectedSingleStep keeps its
      // default empty pair.
      SingleStepSize = -1;          // default to local node get size

      RunSpeedSettings.Add("Quarter", (int)CESpeed.CES_QUARTER);
      RunSpeedSettings.Add("Real Time", (int)CESpeed.CES_REAL_TIME);
      RunSpeedSettings.Add("2x Speed", (int)CESpeed.CES_2X);
      RunSpeedSettings.Add("3x Speed", (int)CESpeed.CES_3X);
      RunSpeedSettings.Add("4x Speed", (int)CESpeed.CES_4X);
      RunSpeedSettings.Add("6x Speed", (int)CESpeed.CES_6X);
      RunSpeedSettings.Add("8x Speed", (int)CESpeed.CES_8X);
      RunSpeedSettings.Add("Full Speed", (int)CESpeed.CES_FULL_SPEED);
      // Same early return as above: nothing is selected and the main view model's speed enum is
      // not touched.
      DesiredRunSpeed = -1;       // default for init from server
    }

    /// <summary>
    /// Resets the step size to the application default and the speed to real time, without
    /// registering the messenger handlers that InitToolbar adds.
    /// </summary>
    public void InitRunSpeed()
    { 
      GetSingleStepSize();

      DesiredRunSpeed = (int)CESpeed.CES_REAL_TIME;
    }

    public void InitToolbar()
    {
      GetSingleStepSize();      // get the single step size from local node

      DesiredRunSpeed = (int)CESpeed.CES_REAL_TIME;

      // The IsRegistered checks let InitToolbar run more than once without registering the same
      // handler twice.
      if (!MessagingToolkit.WeakReferenceMessenger.Default.IsRegistered<NotificationMessage<ConnectionNotification>>(this))
      {
        MessagingToolkit.WeakReferenceMessenger.Default.Register<NotificationMessage<ConnectionNotification>>(this, (r, nm) =>
        {
          // if the connection is established with this node then change the run
          // mode based on the desired run state
          if ((string)nm.Notification == "serverstatus")
          {
            // A null target is treated as a broadcast; a message aimed at another recipient is
            // dropped.
            if (nm.Target != null && nm.Target != this)
            {
              return;     // return if the message is not for us
            }

            // The status is stored for any node ID, but only node 0 triggers the deferred run and
            // the command refresh below.
            NodeStatus = nm.Content.NodeStatus;

            // if the notification is from this node then see if the status changed
            if (nm.Content.NodeID == 0)
            {
              if (NodeStatus == NdMsg.EStatus.PROJECT_LOADED && _goToRun == true)
              {
                // Clearing the flag first means a later PROJECT_LOADED message does not start the
                // run again.
                _goToRun = false;
                MainViewModel mainVM = ViewModelLocator.Main;
                if (mainVM != null)
                {
                  if (mainVM.RunCommand.CanExecute(null))
                  {
                    mainVM.RunCommand.Execute(null);
                  }
                }
              }

              // update all the command CanExecute states for toolbar
              CommandManager.InvalidateRequerySuggested();
            }
          }
        });
      }

      if (!MessagingToolkit.WeakReferenceMessenger.Default.IsRegistered<NotificationMessage<TimeNotification>>(this))
      {
        MessagingToolkit.WeakReferenceMessenger.Default.Register<NotificationMessage<TimeNotification>>(this, (r, nm) =>
        {       
          if ((string)nm.Notification == "servertime")
          {
            // Messages from other nodes are ignored, so the time and speed shown follow only node
            // 0.
            if (nm.Content.NodeID == 0)
            {
              // when the 1 second timer expires, update the time display
              ServerTime = nm.Content.ServerTime;

              // if server is running
              if (ServerTime >= 0)
              {
                // run speed is a percentage of real time
                RunSpeed = NodeDataService.GetRealTimePct();
                CESpeed serverRunSpeedEnum = (CESpeed)(int)NodeDataService.GetRunSpeedEnum();

                // see if the run speed is different than the last one we recorded
                if (serverRunSpeedEnum != LastRunSpeedEnumValue)
                {
                  // if it is different update the speed percentage on this toolbar
                  LastRunSpeedEnumValue = serverRunSpeedEnum;
                  DesiredRunSpeed = (int)serverRunSpeedEnum;
                }
              }
              else // server is stopped
              {
                // A negative server time is read as stopped. The stored speed is reset to real
                // time, so if the next running tick reports real time it counts as no change.
                RunSpeed = 100;

                // set the display string to Realtime
                DesiredRunSpeed = (int)CESpeed.CES_REAL_TIME;
                LastRunSpeedEnumValue = CESpeed.CES_REAL_TIME;
              }
            }
          }
        });
      }
    }

    public RelayCommand RunCommand => _runCommand
          ?? (_runCommand = new RelayCommand(() =>
          {
            MainViewModel mainVM = ViewModelLocator.Main;
            // When no project is loaded or loading but one is open, Run first loads all nodes;
            // otherwise it just forwards to the main run command.
            if (!mainVM.IsProjectLoadedOrLoading() && MainViewModel.IsProjectOpen())
            {
              if (mainVM.LoadAllNodesCommand.CanExecute(null))
              {
                mainVM.LoadAllNodesCommand.Execute(null);

                // don't execute the project if we are not set to Auto
                if (!mainVM.IsProjectSetToAutoRun())
                {
                  // Without auto run the load alone does not start the project, so the run waits
                  // until the serverstatus handler sees PROJECT_LOADED for node 0.
                  _goToRun = true;
                }
                else if (!mainVM.AbortedStart)
                {
                  mainVM.IsProjectRunning = true;
                }
              }
            }
            else
            {
              if (mainVM.RunCommand.CanExecute(null))
              {
                mainVM.RunCommand.Execute(null);
              }
            }
          },
          () =>
          {
            // Enabled only when the main run command is, and disabled when there is no main view
            // model.
            return ViewModelLocator.Main?.RunCommand.CanExecute(null) ?? false;
          }));


    public RelayCommand PauseCommand => _pauseCommand
          ?? (_pauseCommand = new RelayCommand(() =>
          {
            MainViewModel mainVM = ViewModelLocator.Main;
            if (mainVM.PauseCommand.CanExecute(null))
            {
              mainVM.PauseCommand.Execute(null);
            }
          },
          () =>
          {
            return ViewModelLocator.Main?.PauseCommand.CanExecute(null) ?? false;
          }));


    public RelayCommand SingleStepCommand => _singleStepCommand
          ?? (_singleStepCommand = new RelayCommand(() =>
          {
            MainViewModel mainVM = ViewModelLocator.Main;
            // The chosen step size is passed as the command parameter, both here and in
            // CanExecute, so the main command sees -1 until a size has been set.
            if (mainVM.SingleStepCommand.CanExecute(SingleStepSize))
            {
              mainVM.SingleStepCommand.Execute(SingleStepSize);
            }
          },
          () =>
          {
            return ViewModelLocator.Main?.SingleStepCommand.CanExecute(SingleStepSize) ?? false;
          }));

    public RelayCommand UnloadProjectCommand => _unloadProjectCommand
          ?? (_unloadProjectCommand = new RelayCommand(() =>
          {
            MainViewModel mainVM = ViewModelLocator.Main;
            if (mainVM?.UnloadProjectCommand.CanExecute(null) == true)
            {
              mainVM?.UnloadProjectCommand.Execute(null);
            }
          },
          () =>
          {
            return ViewModelLocator.Main?.UnloadProjectCommand.CanExecute(null) ?? false;
          }));

    public NdMsg.EStatus NodeStatus
    {
      get { return _nodeStatus; }
      set
      {
        if (_nodeStatus == value)
        {
          return;
        }
        _nodeStatus = value;
        OnPropertyChanged("NodeStatus");
      }
    }

    public int SingleStepSize
    {
      get { return _singleStepSize; }
      set
      {
        if (_singleStepSize == value)
        {
          return;
        }

        _singleStepSize = value;

        // Picks the first entry with this value; a value not in the table, such as 15, leaves the
        // previous selection in place. The field is set before this loop, so setting
        // SelectedSingleStep to 20 ms assigns SingleStepSize = 20 again, and that call returns at
        // once.
        foreach(KeyValuePair<string, int> v in SingleStepSizeSettings)
        {
          if (v.Value == _singleStepSize)
          {
            SelectedSingleStep = v;
            break;
          }
        }
        OnPropertyChanged("SingleStepSize");
      }
    }

    public int DesiredRunSpeed
    {
      get { return _desiredRunSpeed; }
      set
      {
        if (_desiredRunSpeed == value)
        {
          return;
        }
        _desiredRunSpeed = value;

        foreach (KeyValuePair<string, int> v in RunSpeedSettings)
        {
          if (v.Value == _desiredRunSpeed)
          {
            SelectedRunSpeed = v;
            break;
          }
        }

        // update enum setting in VM so UI can manage it using IsChecked
        ViewModelLocator.Main.RunSpeedEnumValue = (CESpeed)value;

        OnPropertyChanged("DesiredRunSpeed");
      }
    }

    public CESpeed LastRunSpeedEnumValue
    {
      get { return _lastRunSpeedEnumValue; }
      set
      {
        if (_lastRunSpeedEnumValue == value)
        {
          return;
        }
        _lastRunSpeedEnumValue = value;
        OnPropertyChanged("LastRunSpeedEnumValue");
      }
    }

    public KeyValuePair<string, int> SelectedSingleStep
    {
      get { return _selectedSingleStep; }
      set
      {
        // Only the key is compared. Choosing an entry updates SingleStepSize, while the call
        // coming back from SingleStepSize with the same entry stops here.
        if (_selectedSingleStep.Key == value.Key)
        {
          return;
        }

        _selectedSingleStep = value;
        SingleStepSize = value.Value;
        OnPropertyChanged("SelectedSingleStep");
      }
    }

    public KeyValuePair<string, int> SelectedRunSpeed
    {
      get { return _selectedRunSpeed; }
      set
      {
        // Choosing "2x Speed" in the UI sets DesiredRunSpeed to CES_2X. That setter finds the same
        // entry, whose assignment returns here on the equal key, and then updates the main view
        // model's speed enum.
        if (_selectedRunSpeed.Key == value.Key)
        {
          return;
        }

        _selectedRunSpeed = value;
        DesiredRunSpeed = value.Value;
        OnPropertyChanged("SelectedRunSpeed");
      }
    }

    public Dictionary<string, int> SingleStepSizeSettings
    {
      get { return _singleStepSizeSettings; }
    }

    public Dictionary<string, int>   RunSpeedSettings
    {
      get { return _runSpeedSettings; }
    }

    public double ServerTime
    {
      get => _serverTime;
      set
      {
        if (_serverTime == value)
        {
          return;
        }
        _serverTime = value;
        OnPropertyChanged("ServerTime");
      }
    }

    /// <summary>
    /// Percentage of real time, so 100 means real time; the time handler forces it to 100 while the
    /// server is stopped.
    /// </summary>
    public uint RunSpeed
    {
      get => _runSpeed;
      set
      {
        if (_runSpeed == value)
        {
          return;
        }
        _runSpeed = value;
        OnPropertyChanged("RunSpeed");
      }
    }


    private void GetSingleStepSize()
    {
      // Goes through the SingleStepSize setter so the matching combo entry is selected too.
      SingleStepSize = NveAppAttributes.DefaultSingleStepSize;
    }
  }
}
