using System;

namespace VWF.AT.Commands
{
    /// <summary>
    /// Block structure of the script being run, for the flow commands: a step's level is its
    /// indent in the step list (ELSEIF, ELSE and ENDIF stand at their IF's level, ENDLOOP at its
    /// LOOP's); steps that are disabled do not count.
    /// </summary>
    static class Flow
    {
        public static CommandList Script => Config.Config.Instance.GetScript(Config.Config.Instance.GetScriptName());

        public static int Here => Config.Config.Instance.GetScriptInstruction();

        static bool Runs(BaseCommand c) => c.Enabled && !c.IsDummy;

        static int[] Levels(CommandList cl)
        {
            var levels = new int[cl.Count];
            var level = 0;
            for (var i = 0; i < cl.Count; i++)
            {
                if (Runs(cl[i])) { level = Math.Max(0, level + cl[i].IndentBefore); }
                levels[i] = level;
                if (Runs(cl[i])) { level += cl[i].IndentAfter; }
            }
            return levels;
        }

        /// <summary>
        /// The step after step k's block or branch: the ELSEIF, ELSE, ENDIF or ENDLOOP at k's
        /// level; cl.Count when there is none.
        /// </summary>
        public static int NextBranch(CommandList cl, int k)
        {
            var lv = Levels(cl);
            for (var i = k + 1; i < cl.Count; i++)
            {
                if (Runs(cl[i]) && lv[i] <= lv[k]) { return i; }
            }
            return cl.Count;
        }

        /// <summary>
        /// The ENDIF of the IF chain that step k is a branch of.
        /// </summary>
        public static int EndOfChain(CommandList cl, int k)
        {
            while (k < cl.Count && !(cl[k] is EndifCommand)) { k = NextBranch(cl, k); }
            return k;
        }

        /// <summary>
        /// The LOOP step that the ENDLOOP at m closes (closing is true) or, for any other step,
        /// the innermost LOOP around it; -1 when there is none.
        /// </summary>
        public static int Loop(CommandList cl, int m, bool closing)
        {
            var lv = Levels(cl);
            var min = lv[m] + (closing ? 1 : 0);
            for (var i = m - 1; i >= 0; i--)
            {
                if (!Runs(cl[i]) || lv[i] >= min) { continue; }
                if (cl[i] is LoopCommand) { return i; }
                min = lv[i];
            }
            return -1;
        }
    }

    /// <summary>
    /// Runs the steps up to its ELSEIF, ELSE or ENDIF when the expression part is true (not zero);
    /// otherwise the first ELSEIF whose expression is true, or the ELSE, takes the turn.
    /// </summary>
    public class IfCommand : BaseCommand
    {
        public IfCommand(MathControlData mcd, string controlNumber) : this(CommandId.CMD_IF, "IF", mcd, controlNumber) { }

        protected IfCommand(CommandId id, string cmdName, MathControlData mcd, string controlNumber)
            : base(id, cmdName, controlNumber, true, string.Empty)
        {
            SetMath(mcd);
        }

        public override int IndentAfter => 1;

        public override string Description => $"{CmdName} {MathText()}";

        /// <summary>
        /// Evaluates the condition and logs it.
        /// </summary>
        public bool IsTrue(ScriptRunner runner)
        {
            var value = EvaluateMath(runner) != 0;
            Logger.Instance.LogText($"{Description}: {(value ? "TRUE" : "FALSE")}", LogType.LOG_NORMAL, Id);
            return value;
        }

        public override ExecResult Execute(ScriptRunner runner)
        {
            if (IsTrue(runner)) { return ExecResult.Pass; }
            var cl = Flow.Script;
            var k = Flow.NextBranch(cl, Flow.Here);
            while (k < cl.Count && cl[k] is ElseIfCommand elseIf && !elseIf.IsTrue(runner)) { k = Flow.NextBranch(cl, k); }
            runner.NextInstruction = k + 1;
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            if (!validator.ControlNumberValid(ControlNumber)) { return "Invalid Control Node Number"; }
            return ValidateMath(validator);
        }
    }

    /// <summary>
    /// A further condition of an IF. Reached from the branch before it, which ran, it ends the
    /// chain: the run goes on after the ENDIF.
    /// </summary>
    public class ElseIfCommand : IfCommand
    {
        public ElseIfCommand(MathControlData mcd, string controlNumber) : base(CommandId.CMD_ELSEIF, "ELSEIF", mcd, controlNumber) { }

        public override int IndentBefore => -1;

        public override ExecResult Execute(ScriptRunner runner)
        {
            runner.NextInstruction = Flow.EndOfChain(Flow.Script, Flow.Here) + 1;
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            var open = validator.OpenBlock;
            if (open is ElseCommand) { return "ELSEIF after ELSE"; }
            if (open != null && !(open is IfCommand)) { return "ELSEIF without IF"; }
            return base.Validate(validator);
        }
    }

    /// <summary>
    /// The branch of an IF taken when no condition was true. Reached from a branch that ran, it
    /// ends the chain.
    /// </summary>
    public class ElseCommand : BaseCommand
    {
        public ElseCommand() : base(CommandId.CMD_ELSE, "ELSE", string.Empty, true, string.Empty) { }

        public override int IndentBefore => -1;

        public override int IndentAfter => 1;

        public override ExecResult Execute(ScriptRunner runner)
        {
            runner.NextInstruction = Flow.EndOfChain(Flow.Script, Flow.Here) + 1;
            return ExecResult.Pass;
        }

        public override string Validate(ScriptValidator validator)
        {
            var open = validator.OpenBlock;
            if (open is ElseCommand) { return "Second ELSE of an IF"; }
            return open != null && !(open is IfCommand) ? "ELSE without IF" : string.Empty;
        }
    }

    /// <summary>
    /// Closes an IF chain.
    /// </summary>
    public class EndifCommand : BaseCommand
    {
        public EndifCommand() : base(CommandId.CMD_ENDIF, "ENDIF", string.Empty, true, string.Empty) { }

        public override int IndentBefore => -1;

        public override string Validate(ScriptValidator validator)
        {
            var open = validator.OpenBlock;
            return open != null && !(open is IfCommand) && !(open is ElseCommand) ? "ENDIF without IF" : string.Empty;
        }
    }
}
