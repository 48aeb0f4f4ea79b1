using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using VWF.AT;
using VWF.AT.Commands;

namespace AutoTest
{
    public partial class EditDlgCommand
    {
        /// <summary>
        /// The editor of command name's own fields, filled from cmd; null for a command with no
        /// fields of its own.
        /// </summary>
        private unsafe Control MakeControl(string name, BaseCommand cmd)
        {
            List<string> nces = Module1.AvailableNceNumbers();
            string folder = VWF.AT.Config.Config.Instance.ProjectScriptLocation;
            string nce = cmd.ControlNumber;
            string varType = cmd.Var0Type.ToString();
            switch (name)
            {
                case "COMMENT":
                    return new CommentControl(cmd.Message);
                case "TITLE":
                    TitleCommand title = (TitleCommand)cmd;
                    return new TitleControl(cmd.Message, title.JustifyTypeString, title.Underline, Color.FromArgb(title.Color),
                        title.FontSizeMultiplier, title.Bold, title.Italics);
                case "SETVAR":
                    return new SetVarControl(nces, m_ValueSelector, nce, cmd.OvrdType.ToString(), cmd.Var0, varType, NewMathControl(cmd));
                case "VERIFY":
                    return new VerifyControl(nces, m_ValueSelector, nce, cmd.LocalVarName, NewMathControl(cmd), cmd.Timeout, cmd.ErrorActionString);
                case "VERIFY_BAND":
                    VerifyBandCommand band = (VerifyBandCommand)cmd;
                    return new VerifyBandControl(nces, m_ValueSelector, nce, cmd.Var0, varType, NewMathControl(cmd), band.Tolerance,
                        cmd.Timeout, band.TimeBand, cmd.ErrorActionString);
                case "CHECK_TIME":
                    CheckTimeCommand time = (CheckTimeCommand)cmd;
                    return new CheckTimeControl(nces, m_ValueSelector, nce, cmd.LocalVarName, cmd.Var0, varType, cmd.Val0, time.ValueTol,
                        time.DeltaT, time.DeltaTTol, cmd.ErrorActionString);
                case "CHECKEVENT":
                    return new CheckEventControl(nces, m_ValueSelector, nce, cmd.UniqueName, NewMathControl(cmd), cmd.ErrorActionString);
                case "CLEAR_SW":
                    return new ClearSwControl(nces, m_ValueSelector, nce, ((ClearSwCommand)cmd).ClearOp.ToString(), cmd.Var0, varType);
                case "CALL":
                    return new CallControl(cmd.UniqueName, Module1.NewTable(Rows(cmd.Parameters)));
                case "RUN":
                    return new RunCommandControl(((RunCommand)cmd).Time);
                case "LOAD":
                    return new LoadControl(folder, cmd.FileName, ((LoadCommand)cmd).LoadSwitches, true);
                case "SAVE":
                    return new LoadControl(folder, cmd.FileName, false, false);
                case "LOOP":
                case "LOOP_COLLECTION":
                    LoopIntegerCommand loop = (cmd as LoopIntegerCommand) ?? new LoopIntegerCommand("1", "1", "I", "1");
                    return new LoopControl((cmd is LoopCollectionCommand) ? "COLLECTION" : "INTEGER", cmd.UniqueName, loop.Begin, loop.End,
                        loop.LocalVarName, loop.Increment, string.Empty);
                case "LOCALVARIABLE":
                    return new LocalVariableControl(folder, cmd.Var0, cmd.Val0, cmd.UseFile, cmd.FileName);
                case "LOCKSTEP":
                    return new LockStepControl(((VWF.AT.Commands.LockStepCommand)cmd).InLockStepMode);
                case "LOG":
                    return new LogControl(nces, m_ValueSelector, nce, ((LogCommand)cmd).Operation.ToString(), cmd.Var0, varType, cmd.Message);
                case "MODBUS_FORCE":
                    ModbusForceCommand modbus = (ModbusForceCommand)cmd;
                    return new ModbusForceControl(nces, nce, NewMathControl(cmd), m_Comms, m_CommsType, modbus.ModbusName, modbus.FunctionType,
                        modbus.RepeatNumber, modbus.ExitForce);
                case "MSGBOX":
                    return new MsgBoxControl(cmd.Message, cmd.ErrorActionString);
                case "NETSIM":
                    return MakeNetsimControl(nces, folder, cmd);
                case "REMOVETASK":
                    return new RemoveTaskControl(nces, nce, ((RemoveTaskCommand)cmd).RemoveAll, cmd.UniqueName);
                case "SAVE_VALUE":
                    SaveValueCommand save = (SaveValueCommand)cmd;
                    return new SaveValueControl(nces, m_ValueSelector, cmd.LocalVarName, nce, save.SaveValueOperationString, NewMathControl(cmd), save.UserPrompt);
                case "TABLE":
                    TableCommand table = (TableCommand)cmd;
                    return new TableControl(nces, m_ValueSelector, folder, nce, cmd.OvrdType.ToString(), cmd.UniqueName, cmd.ValueArray[0],
                        cmd.ValueTypeArray[0].ToString(), cmd.ValueArray[1], cmd.ValueTypeArray[1].ToString(), table.UseTimeAsX, table.Interpolate,
                        table.ReadTableFromFile, cmd.FileName, table.TableName, Module1.NewTable(Rows(cmd.Parameters)));
                case "TOGGLE":
                    return new ToggleControl(nces, m_ValueSelector, nce, cmd.Var0, varType, NewMathControl(cmd), cmd.Timeout);
                case "IF":
                case "ELSEIF":
                    return new IfControl(nces, nce, NewMathControl(cmd));
                case "ELSE":
                    return new ElseControl();
                case "ENDIF":
                    return new EndIfControl();
                default:
                    return null;
            }
        }

        private unsafe NetsimControl MakeNetsimControl(List<string> nces, string folder, BaseCommand cmd)
        {
            // The operation's name is what the step's file holds.
            System.Xml.XmlElement step = new System.Xml.XmlDocument().CreateElement("Step");
            cmd.WriteXml(step);
            NetSimCommsCommand comms = cmd as NetSimCommsCommand;
            NetSimDataLogCommand log = (cmd as NetSimDataLogCommand) ?? new NetSimDataLogCommand(DataLogOperation.CONFIG, OverwriteOperation.OVERWRITE,
                string.Empty, 5, false, false, false, false, cmd.ControlNumber);
            NetSimSetIpCommand ip = (cmd as NetSimSetIpCommand) ?? new NetSimSetIpCommand(null, null, null, null, null, null, null, null, cmd.ControlNumber);
            NetSimSpeedCommand speed = cmd as NetSimSpeedCommand;
            NetsimOverrideRangeCommand range = cmd as NetsimOverrideRangeCommand;
            NetSimBackToFutureCommand future = cmd as NetSimBackToFutureCommand;
            return new NetsimControl(nces, m_Comms, folder, step.GetAttribute("Operation"), cmd.ControlNumber,
                (comms != null) ? comms.CommsName : string.Empty, (comms != null) ? comms.CommsOp.ToString() : "START",
                log.DataLogOperationString, cmd.FileName, log.LogRate.ToString(), log.TimeZero, log.NoCat, log.NoField, log.OnlyComment,
                (log.OverwriteOp == OverwriteOperation.OVERWRITE) ? "YES" : "NO", (speed != null) ? speed.CESpeedString : "REAL_TIME",
                ip.Ip_1_String, ip.Ip_2_String, ip.Ip_3_String, ip.Ip_4_String, ip.Ip_5_String, ip.Ip_6_String, cmd.ErrorActionString,
                range != null && range.InOverrideRangeMode, future != null && future.InBackToFutureMode);
        }

        /// <summary>
        /// The step command name makes from its editor's values (m_cmd's other fields kept where
        /// the editor has none of them); for a command with no editor, the step itself or a new
        /// one.
        /// </summary>
        private unsafe BaseCommand MakeCommand(string name)
        {
            Control c = m_commandControl;
            BaseCommand cmd = (m_cmd != null && String.Compare(m_cmd.CmdName, name, StringComparison.OrdinalIgnoreCase) == 0) ?
                m_cmd : VWF.AT.ScriptParser.CommandFactory[name]();
            switch (name)
            {
                case "COMMENT":
                    return new CommentCommand(((CommentControl)c).GetCommentTextString());
                case "TITLE":
                    TitleControl title = (TitleControl)c;
                    return new TitleCommand(title.GetTitleString(), title.GetUnderline(), title.GetJustificationString(), title.GetColor(),
                        title.GetFontSizeMultiplierString(), title.GetBold(), title.GetItalics());
                case "SETVAR":
                    SetVarControl setVar = (SetVarControl)c;
                    return new SetVarCommand(setVar.GetVarNameString(), Extra(setVar.GetVarNameString(), setVar.GetNceNumberString(), setVar.GetVarNameTypeString()),
                        BaseCommand.GetVarTypeHelper(setVar.GetVarNameTypeString()), m_mathControl.GetMathData(setVar.GetNceNumberString()),
                        setVar.GetNceNumberString(), BaseCommand.GetOvrdTypeHelper(setVar.GetOverrideTypeString()));
                case "VERIFY":
                    VerifyControl verify = (VerifyControl)c;
                    return new VerifyCommand(verify.GetVarForInitTimeString(), BaseCommand.GetErrorActionHelper(verify.GetErrorActString()),
                        m_mathControl.GetMathData(verify.GetNceNumberString()), verify.GetNceNumberString(), verify.GetTimeoutString());
                case "VERIFY_BAND":
                    VerifyBandControl band = (VerifyBandControl)c;
                    return new VerifyBandCommand(band.GetVarNameString(), Extra(band.GetVarNameString(), band.GetNceNumberString(), band.GetVarNameTypeString()),
                        BaseCommand.GetVarTypeHelper(band.GetVarNameTypeString()), m_mathControl.GetMathData(band.GetNceNumberString()),
                        band.GetValueToleranceString(), band.GetTimeoutString(), band.GetTimebandString(),
                        BaseCommand.GetErrorActionHelper(band.GetErrorActString()), band.GetNceNumberString());
                case "CHECK_TIME":
                    CheckTimeControl time = (CheckTimeControl)c;
                    return new CheckTimeCommand(time.GetVarForInitTimeString(), time.GetVarNameString(),
                        Extra(time.GetVarNameString(), time.GetNceNumberString(), time.GetVarNameTypeString()), BaseCommand.GetVarTypeHelper(time.GetVarNameTypeString()),
                        time.GetValForOpString(), time.GetTolForValString(), time.GetDeltaTString(), time.GetTolForDeltaTString(),
                        BaseCommand.GetErrorActionHelper(time.GetErrorActString()), time.GetNceNumberString());
                case "CHECKEVENT":
                    CheckEventControl check = (CheckEventControl)c;
                    VWF.AT.LocalVariableManager.Instance.AddTaskName(check.GetUniqueNameString());
                    return new CheckEventCommand(check.GetUniqueNameString(), m_mathControl.GetMathData(check.GetNceNumberString()),
                        BaseCommand.GetErrorActionHelper(check.GetErrorActString()), check.GetNceNumberString());
                case "CLEAR_SW":
                    ClearSwControl clear = (ClearSwControl)c;
                    return new ClearSwCommand(clear.GetClearOpString() == "ALL" ? ClearOperation.ALL : ClearOperation.VAR, clear.GetVarNameString(),
                        Extra(clear.GetVarNameString(), clear.GetNceNumberString(), clear.GetVarNameTypeString()),
                        BaseCommand.GetVarTypeHelper(clear.GetVarNameTypeString()), clear.GetNceNumberString());
                case "CALL":
                    CallControl call = (CallControl)c;
                    return new CallCommand(call.GetsubScriptName(), cmd.ErrorAction, Pairs(Module1.TableRows(call.GetParameters())));
                case "RUN":
                    return new RunCommand(((RunCommandControl)c).GetTimeString());
                case "LOAD":
                    return new LoadCommand(((LoadControl)c).GetSnapshotNameString(), ((LoadControl)c).GetLoadSwitches());
                case "SAVE":
                    return new SaveCommand(((LoadControl)c).GetSnapshotNameString());
                case "LOOP":
                case "LOOP_COLLECTION":
                    LoopControl loop = (LoopControl)c;
                    if (loop.GetLoopTypeString() == "COLLECTION")
                    {
                        return new LoopCollectionCommand(loop.GetCollectionNameString());
                    }
                    return new LoopIntegerCommand(loop.GetBeginString(), loop.GetEndString(), loop.GetIteratorString(), loop.GetIncrementString());
                case "LOCALVARIABLE":
                    LocalVariableControl local = (LocalVariableControl)c;
                    AddLocalVariable(local.GetLocalVarNameString());
                    return new LocalVariableCommand(local.GetLocalVarNameString(), local.GetValueString(), local.GetUseFile(), local.GetFileNameString());
                case "LOCKSTEP":
                    return new VWF.AT.Commands.LockStepCommand(((LockStepControl)c).GetInLockStep());
                case "LOG":
                    LogControl log = (LogControl)c;
                    return new LogCommand(LogCommand.GetLogOperation(log.GetLogOperationString()), log.GetMessageString(), log.GetVarNameString(),
                        Extra(log.GetVarNameString(), log.GetNceNumberString(), log.GetVarNameTypeString()),
                        BaseCommand.GetVarTypeHelper(log.GetVarNameTypeString()), log.GetNceNumberString());
                case "MODBUS_FORCE":
                    ModbusForceControl modbus = (ModbusForceControl)c;
                    return new ModbusForceCommand(modbus.GetCommsName(), modbus.GetCommsTypeString(), modbus.GetExitForce(), modbus.GetChannelNumber(),
                        m_mathControl.GetMathData(modbus.GetNceNumberString()), modbus.GetNceNumberString());
                case "MSGBOX":
                    MsgBoxControl box = (MsgBoxControl)c;
                    return new MsgBoxCommand(((MsgBoxCommand)cmd).Type, BaseCommand.GetErrorActionHelper(box.GetErrorActString()), box.GetMessageString());
                case "NETSIM":
                    return MakeNetsimCommand((NetsimControl)c);
                case "REMOVETASK":
                    RemoveTaskControl remove = (RemoveTaskControl)c;
                    VWF.AT.LocalVariableManager.Instance.AddTaskName(remove.GetUniqueNameString());
                    return new RemoveTaskCommand(remove.GetUniqueNameString(), remove.GetRemoveAll(), remove.GetNceNumberString());
                case "SAVE_VALUE":
                    SaveValueControl save = (SaveValueControl)c;
                    AddLocalVariable(save.GetLocalVarNameString());
                    return new SaveValueCommand(SaveValueCommand.GetSaveValueOperation(save.GetSaveValueOperationString()), save.GetLocalVarNameString(),
                        save.GetUserPromptString(), m_mathControl.GetMathData(save.GetNceNumberString()), save.GetNceNumberString());
                case "TABLE":
                    TableControl table = (TableControl)c;
                    string nce = table.GetNceNumberString();
                    return new TableCommand(table.GetUniqueNameString(), table.GetXValueSourceString(),
                        Extra(table.GetXValueSourceString(), nce, table.GetXValueSourceTypeString()), BaseCommand.GetVarTypeHelper(table.GetXValueSourceTypeString()),
                        table.GetYValueDestString(), Extra(table.GetYValueDestString(), nce, table.GetYValueDestTypeString()),
                        BaseCommand.GetVarTypeHelper(table.GetYValueDestTypeString()), table.GetUseTimeForX(), table.GetInterpolate(),
                        table.GetFileNameString(), table.GetTableNameString(), table.GetReadTableFromFile(),
                        table.GetReadTableFromFile() ? cmd.Parameters : Pairs(Module1.TableRows(table.GetTableData())), nce,
                        BaseCommand.GetOvrdTypeHelper(table.GetOverrideTypeString()));
                case "TOGGLE":
                    ToggleControl toggle = (ToggleControl)c;
                    return new ToggleCommand(toggle.GetVarNameString(), Extra(toggle.GetVarNameString(), toggle.GetNceNumberString(), toggle.GetVarNameTypeString()),
                        BaseCommand.GetVarTypeHelper(toggle.GetVarNameTypeString()), m_mathControl.GetMathData(toggle.GetNceNumberString()),
                        toggle.GetDurationString(), toggle.GetNceNumberString());
                case "IF":
                    return new IfCommand(m_mathControl.GetMathData(((IfControl)c).GetNceNumberString()), ((IfControl)c).GetNceNumberString());
                case "ELSEIF":
                    return new ElseIfCommand(m_mathControl.GetMathData(((IfControl)c).GetNceNumberString()), ((IfControl)c).GetNceNumberString());
                default:
                    return (cmd == m_cmd) ? (BaseCommand)cmd.Clone() : cmd;
            }
        }

        private static BaseCommand MakeNetsimCommand(NetsimControl c)
        {
            string nce = c.GetNceNumberString();
            switch (c.GetNceOperationString())
            {
                case "BACK TO THE FUTURE":
                    return new NetSimBackToFutureCommand(c.GetInBackToFuture());
                case "COMMUNICATIONS":
                    return new NetSimCommsCommand(c.GetCommsChannelString(), c.GetStartStopString() == "STOP" ? CommsOperation.STOP : CommsOperation.START, nce);
                case "DATA LOG":
                    int rate;
                    int.TryParse(c.GetDatalogRateString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out rate);
                    string dlog = c.GetDatalogCmdString();
                    return new NetSimDataLogCommand(dlog == "START" ? DataLogOperation.START : (dlog == "STOP" ? DataLogOperation.STOP : DataLogOperation.CONFIG),
                        c.GetdatalogOverwriteString() == "NO" ? OverwriteOperation.NO_OVERWRITE : OverwriteOperation.OVERWRITE, c.GetFileString(), rate,
                        c.GetDatalogWithTimeZero(), c.GetDatalogNoCat(), c.GetdatalogNoField(), c.GetDatalogCommentOnly(), nce);
                case "OTD TO CSV":
                    return new NetSimFileConvertCommand(NetSimFileConvertOperation.OTD2CSV, c.GetFileString());
                case "TMD TO OTD":
                    return new NetSimFileConvertCommand(NetSimFileConvertOperation.TMD2OTD, c.GetFileString());
                case "OVERRIDE RANGE":
                    return new NetsimOverrideRangeCommand(c.GetInOverrideRange(), nce);
                case "READ_TC":
                    return new NetSimReadTcCommand(c.GetFileString(), BaseCommand.GetErrorActionHelper(c.GetErrorActString()), nce);
                case "SET IP":
                    return new NetSimSetIpCommand(c.GetIp1String(), c.GetIp2String(), c.GetIp3String(), c.GetIp4String(), c.GetIp5String(),
                        c.GetIp6String(), null, null, nce);
                case "SPEED":
                    return new NetSimSpeedCommand(NetSimSpeedCommand.GetSpeedOP(c.GetSpeedString()));
                default:
                    // The operations without parameters of their own; any other (RESTORE TUNABLES)
                    // is one the engine does not know.
                    int op = Array.IndexOf(new string[] { "RUN", "PAUSE", "DELETE EE", "DELETE SNAPSHOTS", "SAVE TUNABLES" }, c.GetNceOperationString());
                    return new NetSimCommand((NetSimOperation)(op + 1), nce);
            }
        }

        /// <summary>
        /// The spreadsheet text of a switch value of node nce.
        /// </summary>
        private static string Extra(string value, string nce, string type)
        {
            return ScriptData.Instance.GetSwitchExtraData(value, nce, type);
        }

        /// <summary>
        /// A local variable a step sets is known to the editors from now on.
        /// </summary>
        private static void AddLocalVariable(string name)
        {
            VWF.AT.LocalVariableManager lvm = VWF.AT.LocalVariableManager.Instance;
            if (!String.IsNullOrEmpty(name) && !lvm.IsVariableKnown(name))
            {
                lvm.AddStringVariable(name);
            }
        }

        private static List<string[]> Rows(StringPairList pairs)
        {
            List<string[]> rows = new List<string[]>();
            foreach (StringPair pair in pairs)
            {
                rows.Add(new string[] { pair.Item1, pair.Item2 ?? string.Empty });
            }
            return rows;
        }

        private static StringPairList Pairs(List<string[]> rows)
        {
            StringPairList pairs = new StringPairList();
            foreach (string[] row in rows)
            {
                pairs.Add(new StringPair(row[0], row[1]));
            }
            return pairs;
        }
    }
}
