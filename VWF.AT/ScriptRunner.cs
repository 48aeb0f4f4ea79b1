using System;
using System.Globalization;
using System.Threading;
using VWF.AT.Commands;
using ATStatuses = VWF.AT.CommonTypes.CommonTypes.ATStatuses;

namespace VWF.AT
{
    /// <summary>
    /// Error in a step that stops it (unknown variable, value that is not a number...).
    /// </summary>
    public class ATException : Exception
    {
        public ATException(string message) : base(message) { }
    }

    /// <summary>
    /// Runs the script on top of Config.Scripts, from its current instruction, on a thread of its
    /// own. The run pauses on request, at a breakpoint (before the step) and after each step in
    /// single-step mode, and reports steps, log lines and its state through ViewModelEvents.
    /// </summary>
    public class ScriptRunner
    {
        public static ScriptRunner Instance { get; } = new ScriptRunner();

        readonly object _lock = new object();
        readonly ManualResetEvent _resume = new ManualResetEvent(true);
        bool _pauseRequested, _singleStep, _stopRequested, _stopAllFailure, _dirtyTabs;

        public bool Running { get; private set; }

        public bool Paused { get; private set; }

        /// <summary>
        /// MSGBOX steps do not ask the user but take their default answer.
        /// </summary>
        public bool BypassMessageBox { get; set; }

        /// <summary>
        /// Lock-step mode (LOCKSTEP step): the model is frozen and WaitModelTime advances it.
        /// </summary>
        public bool InLockStep { get; set; }

        /// <summary>
        /// Model time a wait advances the model by in lock-step mode.
        /// </summary>
        public const int LockStepMs = 20;

        bool Headless { get; set; }

        /// <summary>
        /// Set to end the run thread (program closing).
        /// </summary>
        public EventWaitHandle TerminateRunThread { get; } = new ManualResetEvent(false);

        /// <summary>
        /// The last reply a node sent to an AT message.
        /// </summary>
        public MessageResponse LastResponse { get; private set; }

        /// <summary>
        /// Index of the step that runs after the present one; flow commands change it.
        /// </summary>
        public int NextInstruction { get; set; }

        public double ModelTime => VWF_Model.vwfLibInterface.SystemTime;

        /// <summary>
        /// The whole run is to end (stop, a STOPALL failure, program closing).
        /// </summary>
        public bool StopAllRequested => _stopRequested || _stopAllFailure || TerminateRunThread.WaitOne(0);

        #region Control

        /// <summary>
        /// Starts the run; dirtyTabs tells that some open scripts are not saved (the run uses
        /// the steps as edited).
        /// </summary>
        public void StartRunning(bool singleStep, bool dirtyTabs, bool headless)
        {
            lock (_lock)
            {
                if (Running) { return; }
                Running = true;
                Headless = headless;
                _dirtyTabs = dirtyTabs;
                _singleStep = singleStep;
                _pauseRequested = _stopRequested = _stopAllFailure = false;
                _resume.Set();
            }
            ViewModelEvents.Context = SynchronizationContext.Current;
            NativeMethodAccessors.SetAtStatus(NveStatus.AT_STATUS_RUNNING);
            TerminateRunThread.Reset();
            ViewModelEvents.SetSRRunning(true);
            new Thread(Run) { IsBackground = true, Name = "AT script runner" }.Start();
        }

        /// <summary>
        /// Resumes a paused run.
        /// </summary>
        public void RunScript()
        {
            lock (_lock)
            {
                _singleStep = false;
                _pauseRequested = false;
                _resume.Set();
            }
        }

        public void PauseScript()
        {
            lock (_lock) { _pauseRequested = true; }
        }

        /// <summary>
        /// Runs the next step of a paused run and pauses again.
        /// </summary>
        public void SingleStep()
        {
            lock (_lock)
            {
                _singleStep = true;
                _pauseRequested = false;
                _resume.Set();
            }
        }

        /// <summary>
        /// Asks the run to end; it ends after the present step (Running then turns false and
        /// ViewModelEvents reports it). It does not wait, as the run thread may be waiting for
        /// the UI thread.
        /// </summary>
        public void HandleStopModel()
        {
            lock (_lock)
            {
                _stopRequested = true;
                _resume.Set();
            }
        }

        /// <summary>
        /// Ends a run started without a user (API, command line) and lets the view reset.
        /// </summary>
        public void HandleStopHeadless()
        {
            HandleStopModel();
            ViewModelEvents.StopHelper(false);
        }

        public void HandleAtResponse(MessageResponse response)
        {
            LastResponse = response;
        }

        #endregion

        #region Run thread

        void Run()
        {
            var cfg = Config.Config.Instance;
            var name = cfg.GetScriptName();
            Logger.Instance.LogRemoveAllIndents();
            Logger.Instance.LogText($"Script \"{name}\" started", LogType.LOG_START_END);
            if (_dirtyTabs) { Logger.Instance.LogText("Some open scripts are not saved: the run uses them as edited", LogType.LOG_NORMAL); }
            ViewModelEvents.SetScriptStatus(new Config.ScriptStatus { Status = ATStatuses.Running });
            var result = ExecResult.Fail;
            try
            {
                // A run from the top first runs the project's always-run script, as a CALL would.
                var init = cfg.GetAlwaysRunScript();
                result = ExecResult.Pass;
                if (init.Length > 0 && cfg.GetScriptInstruction() == 0 && !init.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    result = new CallCommand(init, ErrorAction.STOPALL, null).Execute(this);
                    cfg.UpdateScriptInstruction(0);
                }
                if (result == ExecResult.Pass) { result = RunCommands(name, cfg.GetScript(name)); }
            }
            finally
            {
                ATTasks.RemoveAll();
                InLockStep = false;
                var message = result == ExecResult.Pass ? $"Script \"{name}\" completed" : $"Script \"{name}\" stopped";
                Logger.Instance.LogText(message, LogType.LOG_START_END);
                lock (_lock)
                {
                    Running = false;
                    Paused = false;
                }
                NativeMethodAccessors.SetAtStatus(NveStatus.AT_STATUS_FINISHED);
                ViewModelEvents.SetSRRunning(false);
                ViewModelEvents.SetScriptStatus(new Config.ScriptStatus { Status = ATStatuses.Ready });
                // A run a user watches ends with the script-done box; closing it with OK (or a
                // run without a user) resets the view as Stop does.
                if (!_stopRequested && (Headless || !ViewModelEvents.ShowScriptDoneBox(message))) { ViewModelEvents.StopHelper(!Headless); }
            }
        }

        /// <summary>
        /// Runs one script's steps; returns Stop when the run or the script was stopped.
        /// </summary>
        public ExecResult RunCommands(string name, CommandList cmds)
        {
            var cfg = Config.Config.Instance;
            var pc = cfg.GetScriptInstruction();
            var breakpointDone = -1;
            while (pc < cmds.Count)
            {
                var cmd = cmds[pc];
                if (cmd.IsDummy || !cmd.Enabled)
                {
                    cfg.UpdateScriptInstruction(++pc);
                    continue;
                }
                if (breakpointDone != pc && cfg.IsBreakPointSet(name, pc))
                {
                    breakpointDone = pc;
                    Row(name, pc, CommandState.Breakpoint, true);
                    Logger.Instance.LogText($"Breakpoint at step {pc + 1}", LogType.LOG_PAUSE);
                    lock (_lock) { _pauseRequested = true; }
                }
                if (!WaitWhilePaused(name, pc)) { return ExecResult.Stop; }

                LocalVariableManager.Instance.SetTimeVariable("MODEL TIME", ModelTime);
                Row(name, pc, CommandState.Running, false);
                NextInstruction = pc + 1;
                ExecResult r;
                try
                {
                    r = cmd.Execute(this);
                }
                catch (ATException e)
                {
                    r = StepFailed(cmd, $"{cmd.CmdName}: {e.Message}");
                }
                ATTasks.Tick(this);
                cmd.CmdState = r == ExecResult.Pass ? CommandState.Passed : CommandState.Failed;
                Row(name, pc, cmd.CmdState, false);
                if (r == ExecResult.Stop || StopAllRequested) { return ExecResult.Stop; }
                pc = NextInstruction;
                cfg.UpdateScriptInstruction(pc);
                if (pc < cmds.Count) { Row(name, pc, CommandState.Next, false); }
                lock (_lock) { if (_singleStep) { _pauseRequested = true; } }
            }
            return ExecResult.Pass;
        }

        /// <summary>
        /// Waits while a pause is asked for; false when the run is to stop.
        /// </summary>
        bool WaitWhilePaused(string name, int pc)
        {
            lock (_lock)
            {
                if (!_pauseRequested) { return !StopAllRequested; }
                _resume.Reset();
                Paused = true;
            }
            Row(name, pc, CommandState.Next, true);
            NativeMethodAccessors.SetAtStatus(NveStatus.AtPaused);
            ViewModelEvents.SetScriptStatus(new Config.ScriptStatus { Status = ATStatuses.Paused });
            while (true)
            {
                WaitHandle.WaitAny(new WaitHandle[] { _resume, TerminateRunThread });
                lock (_lock)
                {
                    if (!_pauseRequested || StopAllRequested) { break; }
                    _resume.Reset();
                }
            }
            lock (_lock) { Paused = false; }
            if (StopAllRequested) { return false; }
            NativeMethodAccessors.SetAtStatus(NveStatus.AT_STATUS_RUNNING);
            ViewModelEvents.SetScriptStatus(new Config.ScriptStatus { Status = ATStatuses.Running });
            return true;
        }

        void Row(string name, int index, CommandState state, bool select) =>
            ViewModelEvents.ViewRowDetails(new Config.ViewRowDetails { TabName = name, Index = index, State = state, SetAsSelected = select });

        /// <summary>
        /// Waits a little model time; false when the run is to stop.
        /// </summary>
        public bool WaitModelTime()
        {
            if (!InLockStep || !NativeMethodAccessors.SingleStep(LockStepMs)) { Thread.Sleep(20); }
            ATTasks.Tick(this);
            return !StopAllRequested;
        }

        /// <summary>
        /// Logs a failed step as its error action says and tells the loop what follows: CONT and
        /// WARN go on, STOP ends the script, STOPALL the run.
        /// </summary>
        public ExecResult StepFailed(BaseCommand cmd, string message)
        {
            switch (cmd.ErrorAction)
            {
                case ErrorAction.WARN:
                    Logger.Instance.LogText(message, LogType.LOG_WARNING, cmd.Id);
                    return ExecResult.Fail;
                case ErrorAction.CONT:
                    Logger.Instance.LogText(message, LogType.LOG_ERROR, cmd.Id);
                    return ExecResult.Fail;
                case ErrorAction.STOPALL:
                    _stopAllFailure = true;
                    break;
            }
            Logger.Instance.LogText(message, LogType.LOG_ERROR, cmd.Id);
            return ExecResult.Stop;
        }

        #endregion

        #region Variables

        static int ControlNumber(string controlNumber)
        {
            var text = controlNumber;
            if (LocalVariableManager.StripBrackets(text) != text.Trim() && LocalVariableManager.Instance.GetVariable(text, out var local)) { text = local; }
            if (!int.TryParse(text, out var n) || n < 1) { throw new ATException($"invalid control number \"{controlNumber}\""); }
            return n;
        }

        /// <summary>
        /// Engine node id of a step's control number.
        /// </summary>
        internal static uint NodeId(string controlNumber)
        {
            var nid = NativeMethodAccessors.ATNodeId(ControlNumber(controlNumber));
            if (nid == 0) { throw new ATException($"no control node {controlNumber}"); }
            return nid;
        }

        internal static EnControlVar Kind(VarTypes type)
        {
            switch (type)
            {
                case VarTypes.INPUTSWITCH: return EnControlVar.SWIN;
                case VarTypes.OUTPUTSWITCH: return EnControlVar.SWOUT;
                case VarTypes.XREFINSWITCH: return EnControlVar.XREFIN;
                case VarTypes.XREFOUTSWITCH: return EnControlVar.XREFOUT;
                default: return EnControlVar.GAP;
            }
        }

        static bool IsLocal(string name, VarTypes type) => type == VarTypes.LOCALSTRING || LocalVariableManager.StripBrackets(name) != name.Trim();

        /// <summary>
        /// Value of a constant, a local variable or a control node's variable.
        /// </summary>
        public double GetValue(string name, VarTypes type, string controlNumber)
        {
            if (type == VarTypes.CONSTANT && !IsLocal(name, type))
            {
                if (AT_Utils.TryParseBoolean(name, out var b)) { return b ? 1 : 0; }
                if (double.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) { return d; }
                throw new ATException($"\"{name}\" is not a number");
            }
            if (IsLocal(name, type))
            {
                if (!LocalVariableManager.Instance.GetVariable(name, out var text)) { throw new ATException($"unknown local variable \"{name}\""); }
                if (AT_Utils.TryParseBoolean(text, out var b)) { return b ? 1 : 0; }
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) { return d; }
                throw new ATException($"local variable \"{name}\" holds \"{text}\", not a number");
            }
            MessageSent?.Invoke(this, EventArgs.Empty);
            if (!NativeMethodAccessors.ATGetVarValue(ControlNumber(controlNumber), Kind(type), name, out var value))
            {
                throw new ATException($"unknown variable \"{name}\" on control node {controlNumber}");
            }
            return value;
        }

        /// <summary>
        /// Raised for each message sent to a control node.
        /// </summary>
        public event EventHandler MessageSent;

        public void SetValue(string name, VarTypes type, string controlNumber, double value, OvrdTypes ovrdType)
        {
            if (IsLocal(name, type))
            {
                LocalVariableManager.Instance.SetVariable(name, AT_Utils.FormatValue(value));
                return;
            }
            MessageSent?.Invoke(this, EventArgs.Empty);
            if (!NativeMethodAccessors.ATSetVarValue(ControlNumber(controlNumber), Kind(type), name, value, ovrdType == OvrdTypes.BIAS))
            {
                throw new ATException($"unknown variable \"{name}\" on control node {controlNumber}");
            }
        }

        #endregion
    }
}
