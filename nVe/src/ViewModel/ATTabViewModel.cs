/*
 * View model for one tab of the AT script editor. It holds the tab's step list (TestSteps), the
 * current selection (a single item, an index and a multi-select list), the file's name, path,
 * dirty and lock flags, and the relay commands that edit the steps. Each list-changing command
 * follows the same path: it changes TestSteps, sets DirtyFile, calls ATViewModel.UpdateScript and
 * UpdateDisplayedIndents so indents are recomputed, restores the selection, and then calls
 * CreateUndoRedoPoint so Undo and Redo can bring the state back through RestoreState. Most of
 * these commands refuse to run while a script is running. Breakpoints, lock state and indents are
 * read from Config.Instance, keyed by TabName. The last entry of TestSteps is never moved, edited
 * or inserted after.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using nVe.Properties;
using nVe.ViewModel.Dialogs;
using nVe.Views.Dialogs;
using nVe.Views.Dialogs.AT;
using VWF.AT;
using VWF.AT.Commands;
using VWF.AT.Config;

namespace nVe.ViewModel
 {
  public class ATTabViewModel : NveVMBase
  {
    /// <summary>
    /// Used to open the change-number and edit-step dialogs with this view model as their owner.
    /// </summary>
    private readonly IDialogService DialogService;
    /// <summary>
    /// Snapshot history for this tab. CreateUndoRedoPoint adds to it, UndoCommand and RedoCommand
    /// read from it, and ClearTab empties it.
    /// </summary>
    private readonly AtUndoRedoList _undoRedoList = new AtUndoRedoList();
    private ObservableCollection<global::AT.ATStep> _testSteps = new ObservableCollection<global::AT.ATStep>();

    private ObservableCollection<global::AT.ATStep> _selectedVarList = new ObservableCollection<global::AT.ATStep>();
    private int _selectedVarIndex;

    private global::AT.ATStep _selectedVarItem;
    private bool _selectedVarItemEnabled;
    private bool _selectedVarItemBpEnabled;
    private bool _isVarSelected;

    private string _tabHeader = string.Empty;
    private string _tabName;
    private string _fullName;
    private string _fullPath;
    private bool _dirtyFile;
    private bool _isLocked;
    private bool _isSubroutine;
    /// <summary>
    /// Edit-step dialog model used by EditStepCommand and the next/previous navigation.
    /// InitEditingStep reconfigures it before each use.
    /// </summary>
    public DlgATEditStepViewModel editDialog { get; set; } = ViewModelLocator.DlgATEditStep;

    public ATTabViewModel(IDialogService dlgService)
    {
     DialogService = dlgService;
     SelectedVarIndex = 0; // Force early evaluation so the initialized attribute in vwf.xml works (Used for Checkin and Checkout)
    }

    /// <summary>
    /// False when ViewModelLocator.AT is null, because the property pattern does not match null.
    /// </summary>
    public static bool IsScriptRunning => ViewModelLocator.AT is { SRRunning: true };

    /// <summary>
    /// True only when ViewModelLocator.AT exists, SRRunning is false and NotRunning is true.
    /// </summary>
    public static bool IsRunFromHereEanbled => ViewModelLocator.AT is { SRRunning: false, NotRunning: true };

    /// <summary>
    /// Raised after the enable and move commands rebuild SelectedVarList, so listeners can apply
    /// the new selection.
    /// </summary>
    public event Action UpdateSelectedList;

    public const string UNTITLED = "Untitled";

    public AtUndoRedoList UndoRedoList
    {
      get
      {
        return _undoRedoList;
      }
    }

    public ObservableCollection<global::AT.ATStep> TestSteps
    {
      get
      {
        return _testSteps;
      }
      set
      {
        if (_testSteps == value)
          return;
        _testSteps = value;
        OnPropertyChanged(nameof(TestSteps));
      }
    }

    public  ObservableCollection<global::AT.ATStep> SelectedVarList
    {
      get
      {
        return _selectedVarList;
      }
      set
      {
        if (_selectedVarList == value)
          return;
        _selectedVarList = value;
        OnPropertyChanged(nameof(SelectedVarList));
      }
    }

    /// <summary>
    /// An index of -1 means nothing is selected. Each change also reads the breakpoint flag for the
    /// new index from Config for this tab, so SelectedVarItemBpEnabled always describes the row at
    /// this index.
    /// </summary>
    public int SelectedVarIndex
    {
      get
      {
        return _selectedVarIndex;
      }
      set
      {
        if (_selectedVarIndex == value)
          return;
        _selectedVarIndex = value;
        OnPropertyChanged(nameof(SelectedVarIndex));
        IsVarSelected = value != -1;
        var config = Config.Instance;
        SelectedVarItemBpEnabled = config.IsBreakPointSet(TabName, _selectedVarIndex);
      }
    }

    /// <summary>
    /// Setting the item also refreshes SelectedVarItemEnabled. Because that setter writes back into
    /// the item, the step's own Enabled flag is brought into line with its command's Enabled flag.
    /// </summary>
    public global::AT.ATStep SelectedVarItem
    {
      get
      {
        return _selectedVarItem;
      }
      set
      {
        if (_selectedVarItem == value)
          return;
        _selectedVarItem = value;
        // The pattern matches only a non-null item whose Cmd is non-null and disabled. A null item
        // therefore counts as enabled.
        SelectedVarItemEnabled = _selectedVarItem is not { Cmd.Enabled: false };
        OnPropertyChanged(nameof(SelectedVarItem));
        IsVarSelected = value != null;
      }
    }

    /// <summary>
    /// Besides raising the change, the setter pushes the value into the selected step's Enabled
    /// property. It is the link that keeps the step flag and the UI flag equal.
    /// </summary>
    public bool SelectedVarItemEnabled
    {
      get
      {
        return _selectedVarItemEnabled;
      }

      set
      {
        if(_selectedVarItemEnabled == value)
          return;
        if (SelectedVarItem != null)
          SelectedVarItem.Enabled = value;
        _selectedVarItemEnabled = value;
        OnPropertyChanged(nameof(SelectedVarItemEnabled));
      }
    }

    public bool SelectedVarItemBpEnabled
    {
      get
      {
        return _selectedVarItemBpEnabled;
      }

      set
      {
        if(_selectedVarItemBpEnabled == value)
          return;
        _selectedVarItemBpEnabled = value;
        OnPropertyChanged(nameof(SelectedVarItemBpEnabled));
      }
    }

    public bool IsVarSelected
    {
      get
      {
        return _isVarSelected;
      }
      set
      {
        if (_isVarSelected == value)
          return;
        _isVarSelected = value;
        OnPropertyChanged(nameof(IsVarSelected));
      }
    }

    public string TabHeader
    {
      get
      {
        return _tabHeader;
      }
      private set
      {
        if (_tabHeader == value)
          return;
        _tabHeader = value;
        OnPropertyChanged(nameof(TabHeader));
      }
    }

    public string TabName
    {
      get
      {
        return _tabName;
      }
      set
      {
        if (_tabName == value)
          return;
        _tabName = value;
        TabHeader = value; // Initially, the tab header will be the same as the tab name
        OnPropertyChanged(nameof(TabName));
      }
    }

    public string FullName
    {
      get
      {
        return _fullName;
      }
      set
      {
        if (_fullName == value)
          return;
        _fullName = value;
        OnPropertyChanged(nameof(FullName));
      }
    }

    public string FullPath
    {
      get
      {
        return _fullPath;
      }
      set
      {
        if (_fullPath == value)
          return;
        _fullPath = value;
        OnPropertyChanged(nameof(FullPath));
      }
    }

    /// <summary>
    /// Mirrors the value into the tab header and into the AT view model's ATModifiedFlag. For
    /// example, a TabName of "Main" shows as "Main*" while dirty and as "Main" once cleared.
    /// </summary>
    public bool DirtyFile
    {
      get
      {
        return _dirtyFile;
      }
      set
      {
        if (_dirtyFile == value)
          return;

        if (value) // If dirty then set '*' at the end of the tab name
        {
          TabHeader = TabName + "*";
        }
        else
          TabHeader = TabName;

        _dirtyFile = value;
        OnPropertyChanged(nameof(DirtyFile));
        ViewModelLocator.AT.ATModifiedFlag = value;
      }
    }

    public bool IsLocked
    {
      get
      {
        return _isLocked;
      }

      set
      {
        if (_isLocked == value)
          return;
        _isLocked = value;
        OnPropertyChanged(nameof(IsLocked));
      }
    }

    public bool IsSubroutine
    {
      get
      {
        return _isSubroutine;
      }

      set
      {
        if (_isSubroutine == value)
          return;
        _isSubroutine = value;
        OnPropertyChanged(nameof(IsSubroutine));
      }
    }

    private RelayCommand _toggleBreakPointCommand;

    public RelayCommand ToggleBreakPointCommand
    {
      get
      {
        // Each command property builds its RelayCommand on first access and returns the same
        // instance afterwards.
        return _toggleBreakPointCommand ?? (_toggleBreakPointCommand = new RelayCommand(
            () =>
      {
      // Because the list indexes are 0-based and the instructions are 1-based,
      // the breakpoints will be set on the previous indexes. This is intended.
        if (SelectedVarItem == null)
          return;
        var config = Config.Instance;
        config.ToggleBreakpoint(TabName, _selectedVarIndex);
        SelectedVarItemBpEnabled = config.IsBreakPointSet(TabName, _selectedVarIndex);
        // CommandState values at or above Breakpoint carry the breakpoint mark. Setting the mark
        // adds Breakpoint to the base state and clearing it subtracts Breakpoint again, so a state
        // S becomes S + Breakpoint and later goes back to S.
        if(SelectedVarItemBpEnabled)
        {
          if((int)SelectedVarItem.State < (int)CommandState.Breakpoint)
            SelectedVarItem.State = (CommandState)((int)SelectedVarItem.State + (int)CommandState.Breakpoint);
        }
        else
        {
          if((int)SelectedVarItem.State >= (int)CommandState.Breakpoint)
            SelectedVarItem.State = (CommandState)((int)SelectedVarItem.State - (int)CommandState.Breakpoint);
        }
        // Asks the AT view model to redraw this row so the new state is shown right away.
        ViewModelLocator.AT.InvalidateListViewItem(TabName, _selectedVarIndex);
        SelectedVarItem.BpEnabled = SelectedVarItemBpEnabled;
      }, () => { return true; }));
      }
    }

    private RelayCommand _RunFromHereCommand;

    public RelayCommand RunFromHereCommand
    {
      get
      {
        return _RunFromHereCommand ?? (_RunFromHereCommand = new RelayCommand(
            () =>
                {
                    // Integrated runs are refused once legacy mode has been used in this
                    // simulation.
                    if (ViewModelLocator.Main.GetAtRunMode() == VWF.VWF_Common.ATRunMode.Legacy)
                    {
                        ViewModelLocator.Main.ShowOkDialog("AT Legacy Error",
                            "Cannot run integrated AT after starting a script with AT legacy. Re-start simulation to do so",
                            DIALOG_ICON.Error);
                        return;
                    }

                    if (SelectedVarItem != null)
                    {
                        var startingInstruction = SelectedVarIndex;
                        var config = Config.Instance;
                        config.StartingInstruction = startingInstruction;

                        ViewModelLocator.AT.RunHelper();

                        // reset startingInstruction because it will be reset right after running
                        config.StartingInstruction = startingInstruction;
                    }
                }, () => { return true; }
            ));
      }
    }

    private RelayCommand _findCommand;

    public RelayCommand FindCommand
    {
      get
      {
        return _findCommand ?? (_findCommand = new RelayCommand(
            () =>
                {
                    if (IsScriptRunning == true)
                        return;
                    ViewModelLocator.Main.ShowAtFind();
                }, () => { return true; }
            ));
      }
    }

    private RelayCommand _changeControlNumberCommand;

    public RelayCommand ChangeControlNumberCommand
    {
      get
      {
        return _changeControlNumberCommand ?? (_changeControlNumberCommand = new RelayCommand(
            () =>
        {
          // The first selected step's control number is the dialog's default. After the user
          // accepts, every selected step with a different number gets the new number, and its Cmd
          // is replaced by the command that BaseCommand.MakeCommandFromBaseCommand builds from it.
          if (SelectedVarList == null)
            return;
          if (SelectedVarList?.Count > 0 && !IsScriptRunning) // ignore if iterating or nothing selected
          {
            var selectedStep = SelectedVarList[0];
            if (selectedStep != null)
            {
              var dlg = ViewModelLocator.DlgChangeNumber;
              dlg.Init();
              dlg.SelectedControlNumber = selectedStep.Cmd.ControlNumber;
              var result = DialogService.ShowDialog<DlgChangeNumberView>(this, dlg);
              // The return value of ShowDialog is not used. The dialog's own DialogResult decides
              // whether the change is applied.
              if (dlg.DialogResult == true)
              {
                foreach (var ts in SelectedVarList)
                {
                  if (ts != null)
                  {
                    var cmd = ts;
                    if (cmd.Cmd.ControlNumber != dlg.SelectedControlNumber)
                    {
                      cmd.Cmd.ControlNumber = dlg.SelectedControlNumber;
                      var bc = BaseCommand.MakeCommandFromBaseCommand(cmd.Cmd);
                      cmd.Cmd = bc;
                      DirtyFile = true;
                    }
                  }
                }
              }
            }
          }
        }, () => { return true; }));
      }
    }

    private RelayCommand _EnableCommand;

    public RelayCommand EnableCommand
    {
      get
      {
        return _EnableCommand ?? (_EnableCommand = new RelayCommand(
            () =>
        {
          // Flips the command Enabled flag of each selected step, except dummy commands. The
          // selection is copied to a local list first, because SelectedVarItem is reassigned
          // inside the loop and SelectedVarList is cleared and refilled afterwards.
          if (SelectedVarList?.Count > 0 && !IsScriptRunning) // ignore if iterating or nothing selected
          {
            var selIndex = SelectedVarItem;
            var sel = new List<global::AT.ATStep>();
            sel.AddRange(SelectedVarList);

            foreach (var ts in sel)
            {
              // Making each step the selected item lets the SelectedVarItem and
              // SelectedVarItemEnabled setters copy the new command state into the step's own
              // Enabled flag.
              SelectedVarItem = ts;
              {
                if (!ts.Cmd.IsDummy)  // dont enable dummy commands
                  ts.Cmd.Enabled = !ts.Cmd.Enabled;
              }
              SelectedVarItemEnabled = SelectedVarItem.Cmd.Enabled;
            }

            DirtyFile = true;
            ATViewModel.UpdateScript(TabName, TestSteps);
            ATViewModel.UpdateDisplayedIndents(this);
            // The previously selected item and the full multi-selection are put back after the
            // loop has moved SelectedVarItem through every step.
            SelectedVarItem = selIndex;
            SelectedVarList.Clear();
            foreach (var ds in sel)
              SelectedVarList.Add(ds);
            CreateUndoRedoPoint();
            UpdateSelectedList();
          }
        }, () => { return true; }));
      }
    }

    /// <summary>
    /// Resets the tab to an empty untitled script. DirtyFile is cleared after TabName is set, so
    /// the header reads "Untitled" without a star. The undo history is emptied so old snapshots
    /// cannot be restored into the new script.
    /// </summary>
    public  void ClearTab()
    {
      TestSteps.Clear();
      SelectedVarItem = null;
      SelectedVarList.Clear();
      TabName = UNTITLED;
      FullPath = string.Empty;
      FullName = string.Empty;
      DirtyFile = false;
      IsSubroutine=false;
      UndoRedoList.Clear();
    }

    /// <summary>
    /// Called by the edit dialog through MoveNextPrevious. If the dialog's command differs from the
    /// current step and no script is running, the user is asked to save. Yes stores the edit
    /// through UpdateSelectedVar, No discards it, and Cancel (null) stops the move. Moving forward
    /// only happens while index &lt; Count - 2, so with 5 steps navigation stops at index 3 and
    /// never reaches the final entry.
    /// </summary>
    private void ChooseNextPreviousCommand(bool next)
    {
      var index = TestSteps.IndexOf(SelectedVarItem);

      if (IsScriptRunning == false &&
          TestSteps[index].Cmd.IsEqual(editDialog.OutputCommand) == false) // Check for unsaved changes
      {
        var result = ViewModelLocator.Main.ShowYesNoCancelDialog("Close Without Save?",
            "The command has been modified. Would you like to save?",
            DIALOG_ICON.Warn);
        if (result == true)
        {
          UpdateSelectedVar(editDialog.OutputCommand);
        }
        else
        {
          if (result == null)
            return; /* dont handle */
        }
      }

      if (next)
      {
        if (index < TestSteps.Count - 2)
        {
          SelectedVarItem = TestSteps[index + 1];
          // Reinitialising the dialog loads the newly selected step's command. If initialisation
          // fails, the button states are left unchanged.
          if (InitEditingStep(SelectedVarItem.Cmd) == false)
            return;
        }
      }
      else
      {
        if (index > 0)
        {
          SelectedVarItem = TestSteps[index - 1];
          if (InitEditingStep(SelectedVarItem.Cmd) == false)
            return;
        }
      }

      editDialog.DownButtonEnabled = SelectedVarIndex < (TestSteps.Count - 2);
      editDialog.UpButtonEnabled = SelectedVarIndex > 0;
    }

    /// <summary>
    /// Prepares the shared edit dialog for one step. It reads this tab's lock state from Config,
    /// initialises the dialog with it, wires next/previous navigation back into this view model,
    /// sets the command and the up/down buttons, and rebuilds the dialog's variable and
    /// control-number lists.
    /// </summary>
    private bool InitEditingStep(BaseCommand selectedCommand)
    {
      var config = Config.Instance;
      IsLocked = config.IsLockedScript(TabName);

      if (editDialog.Init(IsLocked) == false)
        return false; // cannot init dlg for unknown reasons, disable edit;

      editDialog.MoveNextPrevious = ChooseNextPreviousCommand;
      editDialog.StepCommand = selectedCommand;
      editDialog.DownButtonEnabled = SelectedVarIndex < (TestSteps.Count - 2);
      editDialog.UpButtonEnabled = SelectedVarIndex > 0;
      editDialog.WindowTitle = "Edit AT Command";
      UpdateDlgATEditStepViewModel(editDialog);
      return true;
    }

    private RelayCommand _editStepCommand;
    public RelayCommand EditStepCommand
    {
      get
      {
        return _editStepCommand ?? (_editStepCommand = new RelayCommand(
            () =>
                {
                        // The final entry cannot be edited. Activating it opens the add dialog
                        // instead, so a new step is inserted before it.
                        if (SelectedVarIndex != (TestSteps.Count - 1))
                        {
                            if (InitEditingStep(SelectedVarItem.Cmd) == false)
                                return; // cannot init dlg for unknown reasons, disable edit;
                            var dialogResult = DialogService.ShowDialog<DlgATEditStepView>(this, editDialog);
                            // Only an accepted dialog changes the step and records an undo point.
                            if (editDialog.DialogResult == true)
                            {
                                UpdateSelectedVar(editDialog.OutputCommand);
                                CreateUndoRedoPoint();
                            }
                        }
                        else
                        {
                            // Add Step
                            if (AddStepCommand.CanExecute(null))
                            {
                                AddStepCommand.Execute(null);
                            }
                        }
                    }, () => SelectedVarItem != null
            ));
      }
    }

    private RelayCommand _addStepCommand;

    public RelayCommand AddStepCommand
    {
      get
      {
        return _addStepCommand ?? (_addStepCommand = new RelayCommand(
            () =>
        {
          // Adding uses the dialog without next/previous navigation. It is initialised with this
          // tab's lock state from Config, and stops when initialisation fails.
          var dlg = ViewModelLocator.DlgATEditStep;
          dlg.SelectedTypeCommand = dlg.SelectedTypeCommand;  // Force pre-processor
          var config = Config.Instance;
          if (dlg.Init(config.IsLockedScript(TabName)) == false)
            return;  // cannot init dlg for unknown reasons, disable edit
          dlg.MoveNextPrevious = null;   // Not applicable during add
          dlg.UpButtonEnabled = false; // Not applicable during add
          dlg.DownButtonEnabled = false; // Not applicable during add
          dlg.WindowTitle = "Add AT Command";
          UpdateDlgATEditStepViewModel(dlg);
          var diag_result = DialogService.ShowDialog<DlgATEditStepView>(this, dlg);
          if (dlg.DialogResult == true)
          {
            if (dlg.OutputCommand != null)
            {
              // The new step goes right after the selected one, clamped to Count - 1 so it is
              // never placed after the final entry. With 5 steps and index 4 selected, min(5, 4) =
              // 4 puts it just before the last entry. With nothing selected it goes to index 0.
              var index = SelectedVarItem == null ? 0 : Math.Min(TestSteps.IndexOf(SelectedVarItem) + 1, TestSteps.Count - 1);
              var indents = 0;
              // This indent is only a starting value. UpdateScript and UpdateDisplayedIndents
              // recompute every step's indent right after the insert.
              config.GetIndent(TabName, index, ref indents);
              global::AT.ATStep ts = new global::AT.ATStep
              {
                Cmd = dlg.OutputCommand,
                BpEnabled = false,
                Enabled = true,
                CommandIndents = indents
              };
              TestSteps.Insert(index, ts);
              DirtyFile = true;
              ATViewModel.UpdateScript(TabName, TestSteps);  // in this selection, we need to reevaluate all indents again.
              ATViewModel.UpdateDisplayedIndents(this);
              SelectedVarItem = ts;
              CreateUndoRedoPoint();
            }
          }
        }, () => { return !IsScriptRunning; }
            ));
      }
    }

    /// <summary>
    /// Replaces the selected step with a new ATStep at the same index, only when the command really
    /// changed. The breakpoint flag is carried over. Enabled is kept, except that a locked script
    /// forces it to false. The new step becomes SelectedVarItem, so the selection follows the
    /// replacement.
    /// </summary>
    private void UpdateSelectedVar(BaseCommand newCommand) // null newCommand is ignored
    {
      var index = TestSteps.IndexOf(SelectedVarItem);
      if (index != -1 && newCommand != null)
      {
        if (TestSteps[index].Cmd.IsEqual(newCommand) == false)
        {
          var config = Config.Instance;
          var indents = 0;
          config.GetIndent(TabName, index, ref indents);
          var ts = new global::AT.ATStep
          {
            Cmd = newCommand,
            BpEnabled = TestSteps[index].BpEnabled,
            Enabled = (!config.IsLockedScript(TabName)) ? TestSteps[index].Enabled : false,
            CommandIndents = indents
          };
          TestSteps.RemoveAt(index);
          TestSteps.Insert(index, ts);
          DirtyFile = true;
          ATViewModel.UpdateScript(TabName, TestSteps);
          ATViewModel.UpdateDisplayedIndents(this);
          SelectedVarItem = ts;
        }
      }
    }

    private RelayCommand _moveStepUpCommand;

    public RelayCommand MoveStepUpCommand
    {
      get
      {
        return _moveStepUpCommand ?? (_moveStepUpCommand = new RelayCommand(
            () =>
        {
          // Each selected non-dummy step moves up one row. The step is inserted one row above,
          // then the old copy, now shifted down by one, is removed. For [A,B,C], moving C (index
          // 2) gives [A,C,B,C] and then [A,C,B]. A selected step that is already at index 0 ends
          // the command.
          var sel = new List<global::AT.ATStep>();
          var newSel = new List<global::AT.ATStep>();
          sel.AddRange(SelectedVarList);

          for (int i = 0; i < sel.Count; i++)
          {
            if (!sel[i].Cmd.IsDummy)
            {
              var index = TestSteps.IndexOf(sel[i]);
              if (index < 1)
                return;
              TestSteps.Insert(index - 1, sel[i]);
              TestSteps.RemoveAt(index + 1);
              newSel.Add(TestSteps[index - 1]);
              DirtyFile = true;
            }
          }

          ATViewModel.UpdateScript(TabName, TestSteps);

          ATViewModel.UpdateDisplayedIndents(this);
          SelectedVarList.Clear();
          foreach (var ds in newSel)
            SelectedVarList.Add(ds);

          UpdateSelectedList();
          CreateUndoRedoPoint();
        }, () =>
        {
          // Enabled only when nothing is running and the first selected step is below the top row.
          if (IsScriptRunning == false)
          {
            if (SelectedVarList?.Count > 0)
            {
              return TestSteps.IndexOf(SelectedVarList[0]) > 0;
            }
          }

          return false;
        }
            ));
      }
    }

    private RelayCommand _moveStepDownCommand;

    public RelayCommand MoveStepDownCommand
    {
      get
      {
        return _moveStepDownCommand ?? (_moveStepDownCommand = new RelayCommand(
            () =>
        {
          // Steps are handled from the last selected to the first. Each is inserted two rows ahead
          // and then removed from its old index. For [A,B,C,D], moving A gives [A,B,A,C,D] and
          // then [B,A,C,D]. Steps at Count - 2 or later, or steps not in the list, end the
          // command, so nothing moves past the final entry.
          var sel = new List<global::AT.ATStep>();
          var newSel = new List<global::AT.ATStep>();
          sel.AddRange(SelectedVarList);

          for (int i = sel.Count - 1; i >= 0; i--)
          {
            if (!sel[i].Cmd.IsDummy)
            {
              var index = TestSteps.IndexOf(sel[i]);
              if (index >= (TestSteps.Count - 2) || index < 0)
                return;
              TestSteps.Insert(index + 2, sel[i]);
              TestSteps.RemoveAt(index);
              newSel.Add(TestSteps[index + 1]);
              DirtyFile = true;
            }
          }

          ATViewModel.UpdateScript(TabName, TestSteps);

          ATViewModel.UpdateDisplayedIndents(this);
          SelectedVarList.Clear();
          // newSel was filled in reverse order, so it is read backwards to restore the original
          // selection order.
          for (int i = newSel.Count - 1; i >= 0; i--)
            SelectedVarList.Add(newSel[i]);

          UpdateSelectedList();
          CreateUndoRedoPoint();
        },
            () =>
            {
              if (IsScriptRunning == false)
              {
                if (SelectedVarList?.Count > 0)
                {
                  // Enabled only when the last selected step can still move down without passing
                  // the final entry. With 5 steps, that means index 2 or less.
                  return TestSteps.IndexOf(SelectedVarList[SelectedVarList.Count - 1]) < TestSteps.Count - 2;
                }
              }

              return false;
            }
            ));
      }
    }

    /// <summary>
    /// Rebuilds the dialog's choice lists from current script data. The three selected values are
    /// saved first and set again at the end, because the lists they refer to are cleared. Control
    /// numbers run from "1" to the number of GAP variable lists, with at least "1" when there are
    /// none, followed by one "&lt;name&gt;" entry for each local variable.
    /// </summary>
    private static void UpdateDlgATEditStepViewModel(DlgATEditStepViewModel dlg)
    {
      var ctrlCopy = dlg.SelectedControlNumber;
      var localVarCopy = dlg.SelectedLocalVariable;
      var taskNameCopy = dlg.SelectedTaskName;

      dlg.VariableListsLV.Clear();
      dlg.LocalVariables.Clear();
      dlg.ControlNumbers.Clear();
      dlg.TaskNames.Clear();

      var vc = Math.Max(1, ScriptData.Instance.VariableListsGAP.Count);
      for (int i = 0; i < vc; i++)
        dlg.ControlNumbers.Add((i + 1).ToString());

      var lvm = LocalVariableManager.Instance;
      foreach (var vt in lvm.LocalVariables)
      {
        dlg.VariableListsLV.Add("<" + vt.VarName + ">");
        dlg.LocalVariables.Add(vt.VarName);
        dlg.ControlNumbers.Add("<" + vt.VarName + ">");
      }

      foreach (var tn in lvm.TaskNames)
        dlg.TaskNames.Add(tn.Key);

      dlg.SelectedTaskName = taskNameCopy;
      dlg.SelectedControlNumber = ctrlCopy;
      dlg.SelectedLocalVariable = localVarCopy;
    }

    /// <summary>
    /// The snapshot's steps are wrapped in a new collection, so later edits to TestSteps do not
    /// change the stored node. SelectedVarItemEnabled is set after SelectedVarItem, so the saved
    /// flag replaces the one the item setter derives.
    /// </summary>
    private void RestoreState(AtUndoRedoNode state)
    {
      DirtyFile = state.DirtyFile;
      TestSteps = new ObservableCollection<global::AT.ATStep>(state.TestSteps);
      SelectedVarList = state.SelectedVarList;
      SelectedVarIndex = state.SelectedVarIndex;
      SelectedVarItem = state.SelectedVarItem;
      SelectedVarItemEnabled = state.SelectedVarItemEnabled;
      SelectedVarItemBpEnabled = state.SelectedVarItemBpEnabled;
    }

    private RelayCommand _undoCommand;

    public RelayCommand UndoCommand
    {
      get
      {
        return _undoCommand ?? (_undoCommand = new RelayCommand(
            () =>
                {
                    // Undo returns null when there is no earlier state, and the tab is then left
                    // as it is.
                    AtUndoRedoNode lastState = UndoRedoList.Undo();
                    if (lastState != null)
                        RestoreState(lastState);
                }, () =>
                {
                    return IsScriptRunning == false;
                }
            ));
      }
    }

    private RelayCommand _redoCommand;

    public RelayCommand RedoCommand
    {
      get
      {
        return _redoCommand ?? (_redoCommand = new RelayCommand(
            () =>
                {
                    AtUndoRedoNode lastState = UndoRedoList.Redo();
                    if (lastState != null)
                        RestoreState(lastState);
                }, () =>
                {
                    return IsScriptRunning == false;
                }
            ));
      }
    }

    /// <summary>
    /// Records the tab's current state. Each step is cloned, so later changes to TestSteps do not
    /// alter the snapshot. SelectedVarList and SelectedVarItem are stored as they are, without
    /// cloning.
    /// </summary>
    public void CreateUndoRedoPoint()
    {
      AtUndoRedoNode newState = new AtUndoRedoNode();
      List<global::AT.ATStep> l = TestSteps.Select(x => (global::AT.ATStep)x.Clone()).ToList();
      newState.TestSteps = new ObservableCollection<global::AT.ATStep>(l);
      newState.DirtyFile = DirtyFile;
      newState.SelectedVarList = SelectedVarList;
      newState.SelectedVarIndex = SelectedVarIndex;
      newState.SelectedVarItem = SelectedVarItem;
      newState.SelectedVarItemEnabled = SelectedVarItemEnabled;
      newState.SelectedVarItemBpEnabled = SelectedVarItemBpEnabled;
      UndoRedoList.Add(newState);
    }

    public void OnSave()
    {
      // Lets the undo list note the save point.
      UndoRedoList.OnSave();
    }

    private RelayCommand _copyStepCommand;

    public RelayCommand CopyStepCommand
    {
      get
      {
        return _copyStepCommand ?? (_copyStepCommand = new RelayCommand(
            () =>
                {
                    if (IsScriptRunning)
                    {
                        ViewModelLocator.Main.ShowOkDialog("Copy Error", "Cannot copy steps while running", DIALOG_ICON.Info);
                        return;
                    }

                    // The clipboard is emptied before any check, so a failed copy also clears
                    // earlier copied steps.
                    ViewModelLocator.AT.CopiedSteps.Clear();

                    if (SelectedVarList != null)
                    {
                        if (SelectedVarList.Count == 0 && SelectedVarItem == null)
                        {
                            ViewModelLocator.Main.ShowOkDialog("Copy Error", "No test steps have been copied", DIALOG_ICON.Info);
                            return;
                        }

                        // With no multi-selection, the single SelectedVarItem alone is copied.
                        if (SelectedVarList.Count == 0)
                        {
                            ViewModelLocator.AT.CopiedSteps.Add(SelectedVarItem);
                            return;
                        }

                        foreach (var sel in SelectedVarList)
                            ViewModelLocator.AT.CopiedSteps.Add(sel);
                        // Copied steps are sorted by their position in TestSteps, so pasting keeps
                        // script order whatever order they were selected in.
                        ViewModelLocator.AT.CopiedSteps.Sort((p1, p2) =>
                        {
                            return TestSteps.IndexOf(p1).CompareTo(TestSteps.IndexOf(p2));
                        });

                    }
                }, () =>  // CanExecute
            {
              return (!IsScriptRunning && SelectedVarList?.Count > 0);
            }
                ));
      }
    }

    private RelayCommand _pasteStepCommand;

    public RelayCommand PasteStepCommand
    {
      get
      {
        return _pasteStepCommand ?? (_pasteStepCommand = new RelayCommand(
            () =>
        {
          if (IsScriptRunning)
          {
            ViewModelLocator.Main.ShowOkDialog("Paste Error", "Cannot paste steps while running", DIALOG_ICON.Info);
            return;
          }
          if (ViewModelLocator.AT.CopiedSteps != null)
          {
            if (ViewModelLocator.AT.CopiedSteps.Count == 0)
            {
              ViewModelLocator.Main.ShowOkDialog("Paste Error", "No test steps have been copied", DIALOG_ICON.Info);
              return;
            }

            // Pasting inserts before the selected row, and at row 0 when the index is -1. The
            // index grows with each insert, so copied [X,Y] pasted at index 2 lands as X at 2 and
            // Y at 3. Dummy commands are skipped, and each pasted step gets a command built by
            // BaseCommand.MakeCommandFromBaseCommand.
            var index = Math.Max(0, SelectedVarIndex);
            var restoreIndex = index;
            var config = Config.Instance;
            foreach (var ts in ViewModelLocator.AT.CopiedSteps)
            {
              if (!ts.Cmd.IsDummy)
              {
                var indents = 0;
                config.GetIndent(TabName, index, ref indents);
                global::AT.ATStep nts = new global::AT.ATStep
                {
                  Cmd = BaseCommand.MakeCommandFromBaseCommand(ts.Cmd),
                  Enabled = ts.Enabled,
                  CommandIndents = indents
                };
                TestSteps.Insert(index++, nts);
                DirtyFile = true;
              }
            }

            ATViewModel.UpdateScript(TabName, TestSteps);

            ATViewModel.UpdateDisplayedIndents(this);
            // The selection goes back to the position of the first pasted step.
            SelectedVarIndex = restoreIndex;
            CreateUndoRedoPoint();
          }

        }, () =>
        {
          // With ViewModelLocator.AT null, the comparison is null > 0, which is false, so the
          // command is disabled.
          return IsScriptRunning == false && ViewModelLocator.AT?.CopiedSteps.Count > 0;
        }
            ));
      }
    }

    private RelayCommand _cutStepCommand;

    public RelayCommand CutStepCommand
    {
      get
      {
        return _cutStepCommand ?? (_cutStepCommand = new RelayCommand(
            () =>
        {
          // Cut replaces the clipboard with the selected non-dummy steps, in the order they appear
          // in SelectedVarList, and removes them from TestSteps.
          ViewModelLocator.AT.CopiedSteps.Clear();
          var l = new List<global::AT.ATStep>();
          // The selection moves to the row above the old index. For example, 3 becomes 2, and 0
          // becomes -1, which means nothing is selected.
          var psi = SelectedVarIndex - 1;

          foreach (var ts in SelectedVarList)
          {
            if (ts.Cmd.IsDummy == false)
            {
              l.Add(ts);
              DirtyFile = true;
            }
          }
          foreach (var ts in l)
          {
            ViewModelLocator.AT.CopiedSteps.Add(ts);
            TestSteps.Remove(ts);
          }

          ATViewModel.UpdateScript(TabName, TestSteps);

          ATViewModel.UpdateDisplayedIndents(this);
          SelectedVarIndex = psi;
          CreateUndoRedoPoint();
        }, () =>
        {
          return IsScriptRunning == false && SelectedVarList?.Count > 0;
        }
            ));
      }
    }

    private RelayCommand _deleteStepCommand;

    public RelayCommand DeleteStepCommand
    {
      get
      {
        return _deleteStepCommand ?? (_deleteStepCommand = new RelayCommand(
            () =>
                {
                    var l = new List<global::AT.ATStep>();
                    var psi = SelectedVarIndex;

                    foreach (var ts in SelectedVarList)
                    {
                        if (ts.Cmd.IsDummy == false)
                        {
                            l.Add(ts);
                        }
                    }

                    // A selection made only of dummy commands changes nothing: no dirty flag and
                    // no undo point.
                    if (l.Count == 0)
                        return;

                    DirtyFile = true;
                    foreach (var ts in l)
                    {
                        TestSteps.Remove(ts);
                    }

                    ATViewModel.UpdateScript(TabName, TestSteps);

                    ATViewModel.UpdateDisplayedIndents(this);
                    // The selection stays at the same index but is clamped to the new last row. If
                    // 4 steps remain and the old index was 6, index 3 is selected.
                    SelectedVarIndex = Math.Min(psi, TestSteps.Count - 1);
                    CreateUndoRedoPoint();
                }, () =>
                {
                    return IsScriptRunning == false && SelectedVarList?.Count > 0;
                }
            ));
      }
    }

    private RelayCommand _selectPreviousStepCommand;

    public RelayCommand SelectPreviousStepCommand
    {
      get
      {
        return _selectPreviousStepCommand ?? (_selectPreviousStepCommand = new RelayCommand(
            () =>
        {
          // Moving up stops at the top row, and also when SelectedVarItem is not in the list
          // (IndexOf gives -1).
          if (TestSteps.IndexOf(SelectedVarItem) < 1)
            return;

          SelectedVarIndex--;
        }, () =>
        {
          return true;
        }
            ));
      }
    }

    private RelayCommand _selectNextStepCommand;

    public RelayCommand SelectNextStepCommand
    {
      get
      {
        return _selectNextStepCommand ?? (_selectNextStepCommand = new RelayCommand(
            () =>
        {
          // Moving down may reach the final entry at Count - 1, unlike the move commands, which
          // stop before it.
          if (TestSteps.IndexOf(SelectedVarItem) >= TestSteps.Count - 1)
            return;
          SelectedVarIndex++;
        }, () =>
        {
          return true;
        }));
      }
    }
  }
}
