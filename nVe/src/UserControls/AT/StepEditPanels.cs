using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;

namespace nVe.UserControls.AT
{
    /// <summary>
    /// Base of the step editor's per-command panels (DataContext: DlgATEditStepViewModel): a line
    /// saying what the command does, then rows bound to the view model's step fields.
    /// </summary>
    public abstract class StepEditPanel : RowsPanel
    {
        protected StepEditPanel(string what)
        {
            _rows.Children.Add(new TextBlock { Text = what, FontWeight = FontWeights.Bold, Margin = new Thickness(2) });
        }

        protected void Choice(string label, string items, string selected)
        {
            _rows.Children.Add(new TextBlock { Text = label, Margin = new Thickness(2) });
            var combo = new ComboBox { Margin = new Thickness(2) };
            combo.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(items));
            combo.SetBinding(Selector.SelectedItemProperty, new Binding(selected));
            _rows.Children.Add(combo);
        }

        /// <summary>
        /// A grid of name/value pairs (StringPair), both columns editable.
        /// </summary>
        protected void Grid(string label, string items, string first, string second)
        {
            _rows.Children.Add(new TextBlock { Text = label, Margin = new Thickness(2) });
            var grid = new DataGrid { Margin = new Thickness(2), MaxHeight = 200, AutoGenerateColumns = false };
            grid.Columns.Add(new DataGridTextColumn { Header = first, Binding = new Binding("Item1") });
            grid.Columns.Add(new DataGridTextColumn { Header = second, Binding = new Binding("Item2") });
            grid.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(items));
            _rows.Children.Add(grid);
        }

        /// <summary>
        /// The expression rows (MathControlEdit) that IF, SETVAR, VERIFY and the like read.
        /// </summary>
        protected void Math()
        {
            _rows.Children.Add(new MathControlEdit());
        }

        protected void View(string path)
        {
            var host = new ContentControl { Margin = new Thickness(2) };
            host.SetBinding(ContentControl.ContentProperty, new Binding(path));
            _rows.Children.Add(host);
        }
    }

    public class BreakLoopEdit : StepEditPanel
    {
        public BreakLoopEdit() : base("BREAKLOOP: leaves the current loop")
        {
        }
    }

    public class CallEdit : StepEditPanel
    {
        public CallEdit() : base("CALL: runs a subscript")
        {
            Choice("Subscript", "SubScripts", "SelectedSubScript");
            Grid("Parameters", "Parameters", "Name", "Value");
            Action("Add Parameter", "AddParameter");
            Action("Remove Parameter", "RemoveParameter");
            Choice("On Error", "ErrorActions", "SelectedErrorAction");
            Action("Open Subscript", "BranchCommand");
        }
    }

    public class CheckEventEdit : StepEditPanel
    {
        public CheckEventEdit() : base("CHECKEVENT: watches a variable for a value")
        {
            Text("Task Name", "SelectedTaskName");
            Math();
            Choice("On Error", "ErrorActions", "SelectedErrorAction");
        }
    }

    public class CheckTimeEdit : StepEditPanel
    {
        public CheckTimeEdit() : base("CHECKTIME: checks the model time")
        {
            Text("Local Variable", "SelectedLocalVariable");
            Variable("Variable", "Var0", "SelectV0Command");
            Text("Value", "Val0");
            Text("Value Tolerance", "ValueTol");
            Text("Delta T", "DeltaT");
            Text("Delta T Tolerance", "DeltaTTol");
            Choice("On Error", "ErrorActions", "SelectedErrorAction");
        }
    }

    public class ClearSwitchEdit : StepEditPanel
    {
        public ClearSwitchEdit() : base("CLEARSWITCH: clears switch overrides")
        {
            Choice("Operation", "ClearOperations", "SelectedClearOperation");
            Variable("Switch", "Var0", "SelectV0Command");
        }
    }

    public class DeleteDlogsEdit : StepEditPanel
    {
        public DeleteDlogsEdit() : base("DELETEDLOGS: deletes a node's data logs")
        {
        }
    }

    public class CommentEdit : StepEditPanel
    {
        public CommentEdit() : base("COMMENT")
        {
            Text("Comment", "Comment");
        }
    }

    public class ElseIfEdit : StepEditPanel
    {
        public ElseIfEdit() : base("ELSEIF: condition")
        {
            Math();
        }
    }

    public class IfEdit : StepEditPanel
    {
        public IfEdit() : base("IF: condition")
        {
            Math();
        }
    }

    public class ElseEdit : StepEditPanel
    {
        public ElseEdit() : base("ELSE")
        {
        }
    }

    public class EndIfEdit : StepEditPanel
    {
        public EndIfEdit() : base("ENDIF")
        {
        }
    }

    public class EndLoopEdit : StepEditPanel
    {
        public EndLoopEdit() : base("ENDLOOP")
        {
        }
    }

    public class BlankEdit : StepEditPanel
    {
        public BlankEdit() : base("No parameters")
        {
        }
    }

    public class LoadEdit : StepEditPanel
    {
        public LoadEdit() : base("LOAD: restores a snapshot")
        {
            Text("Snapshot", "FileName", "SelectSnapshotCommand");
            Check("Load Switches", "LoadSwitches");
        }
    }

    public class LockStepEdit : StepEditPanel
    {
        public LockStepEdit() : base("LOCKSTEP: lock-step mode")
        {
            Check("Lock Step Mode", "InLockStepMode");
        }
    }

    public class LogEdit : StepEditPanel
    {
        public LogEdit() : base("LOG: data logging")
        {
            Choice("Operation", "LogOperations", "SelectedLogOperation");
            Variable("Variable", "Var0", "SelectV0Command");
        }
    }

    public class ModbusForceEdit : StepEditPanel
    {
        public ModbusForceEdit() : base("MODBUSFORCE: forces a Modbus value")
        {
            Choice("Modbus", "VariableListsModbus", "SelectedModbusName");
            Choice("Type", "ModbusTypes", "SelectedModbusType");
            Text("Repeat Number", "RepeatNumber");
            Check("Exit Force", "ExitForce");
            Math();
        }
    }

    public class MsgBoxEdit : StepEditPanel
    {
        public MsgBoxEdit() : base("MSGBOX: shows a message")
        {
            Choice("Type", "MsgBoxTypes", "SelectedMsgBoxType");
            Choice("On Error", "ErrorActions", "SelectedErrorAction");
        }
    }

    public class NetsimEdit : StepEditPanel
    {
        public NetsimEdit() : base("NETSIM: engine operation")
        {
            Choice("Operation", "CEOperations", "SelectedCEOperation");
            View("EditNetsimView");
        }
    }

    public class RunEdit : StepEditPanel
    {
        public RunEdit() : base("RUN: runs the model")
        {
            Text("Time", "Time");
        }
    }

    public class SaveValueEdit : StepEditPanel
    {
        public SaveValueEdit() : base("SAVEVALUE: saves a value")
        {
            Choice("Value", "ValueToSaves", "SelectedValueToSave");
            Text("Local Variable", "SelectedLocalVariable");
            Text("User Prompt", "UserPrompt");
            Math();
        }
    }

    public class SetVarEdit : StepEditPanel
    {
        public SetVarEdit() : base("SETVAR: sets a variable")
        {
            Variable("Variable", "Var0", "SelectV0Command");
            Choice("Override", "OverrideTypes", "SelectedOverrideType");
            Math();
        }
    }

    public class SubroutineEdit : StepEditPanel
    {
        public SubroutineEdit() : base("SUBROUTINE: parameters")
        {
            Grid("Parameters", "Parameters", "Name", "Value");
            Action("Add Parameter", "AddParameter");
            Action("Remove Parameter", "RemoveParameter");
        }
    }

    public class TableEdit : StepEditPanel
    {
        public TableEdit() : base("TABLE: follows a table")
        {
            Text("Unique Name", "SelectedTaskName");
            Check("Read Table From File", "ReadTableFromFile");
            Text("Table File", "FileName", "SelectTableFileCommand");
            Text("Table Name", "TableName");
            Check("Use Time As X", "UseTimeAsX", "UseTimeAsXCommand");
            Variable("X Variable", "VarX", "SelectXCommand");
            Variable("Y Variable", "VarY", "SelectYCommand");
            Choice("Override", "OverrideTypes", "SelectedOverrideType");
            Check("Interpolate", "Interpolate");
            Grid("Table Points", "Parameters", "X", "Y");
            Action("Add Point", "AddParameter");
            Action("Remove Point", "RemoveParameter");
        }
    }

    public class TitleEdit : StepEditPanel
    {
        public TitleEdit() : base("TITLE: log title")
        {
            Text("Title", "Title");
            Check("Bold", "Bold");
            Check("Italics", "Italics");
            Check("Underline", "Underline");
            Choice("Justification", "Justifications", "SelectedJustification");
            Text("Font Size Multiplier", "FontSizeMultiplier");
            Text("Color", "TitleColor", "SelectColorCommand");
        }
    }

    public class ToggleEdit : StepEditPanel
    {
        public ToggleEdit() : base("TOGGLE: toggles a switch")
        {
            Variable("Variable", "Var0", "SelectV0Command");
            Text("Duration", "Timeout");
            Math();
        }
    }

    public class SaveEdit : StepEditPanel
    {
        public SaveEdit() : base("SAVE: saves a snapshot")
        {
            Text("Snapshot", "FileName", "SelectSnapshotCommand");
        }
    }

    public class SetVarFileEdit : StepEditPanel
    {
        public SetVarFileEdit() : base("SETVAR_FILE: sets variables from a file")
        {
            Text("File", "FileName", "SelectVarFileCommand");
        }
    }

    public class NetsimBTFEdit : StepEditPanel
    {
        public NetsimBTFEdit() : base("Back to the future")
        {
            Check("Back To The Future Mode", "InBackToFutureMode");
        }
    }

    public class NetsimCommsEdit : StepEditPanel
    {
        public NetsimCommsEdit() : base("Communications")
        {
            Choice("Link", "VariableListsAllComms", "SelectedAllComms");
            Choice("Start/Stop", "StartStops", "SelectedStartStop");
        }
    }

    public class NetsimDeleteEEEdit : StepEditPanel
    {
        public NetsimDeleteEEEdit() : base("Delete EE")
        {
        }
    }

    public class NetsimFileConvertEdit : StepEditPanel
    {
        public NetsimFileConvertEdit() : base("File convert")
        {
            Text("File", "FileName", "SelectFileConvertCommand");
        }
    }

    public class NetsimOverrideRangeEdit : StepEditPanel
    {
        public NetsimOverrideRangeEdit() : base("Override ranges")
        {
            Check("Override Mode", "InOverrideMode");
        }
    }

    public class NetsimReadTcEdit : StepEditPanel
    {
        public NetsimReadTcEdit() : base("Read tunables")
        {
            Text("File", "FileName", "SelectTCFileCommand");
            Choice("On Error", "ErrorActions", "SelectedErrorAction");
        }
    }

    public class NetsimSaveTunablesEdit : StepEditPanel
    {
        public NetsimSaveTunablesEdit() : base("Save tunables")
        {
        }
    }

    public class NetsimSetIpEdit : StepEditPanel
    {
        public NetsimSetIpEdit() : base("Set IP addresses")
        {
            Text("IP 1", "IP1");
            Text("IP 2", "IP2");
            Text("IP 3", "IP3");
            Text("IP 4", "IP4");
            Text("IP 5", "IP5");
            Text("IP 6", "IP6");
            Text("IP 7", "IP7");
            Text("IP 8", "IP8");
        }
    }

    public class NetsimSetSpeedEdit : StepEditPanel
    {
        public NetsimSetSpeedEdit() : base("Set speed")
        {
            Choice("Speed", "RunSpeeds", "SelectedRunSpeed");
        }
    }
}
