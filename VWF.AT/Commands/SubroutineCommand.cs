using System.Linq;

namespace VWF.AT.Commands
{
    /// <summary>
    /// First step of a subroutine script: names the parameters a CALL must give it.
    /// </summary>
    public class SubroutineCommand : BaseCommand
    {
        public SubroutineCommand(StringList keys) : base(CommandId.CMD_SUBROUTINE, "SUBROUTINE", string.Empty, true, string.Empty)
        {
            foreach (var k in keys ?? new StringList()) { Parameters.Add(new StringPair(k, null)); }
        }

        public StringList Keys => new StringList(Parameters.Select(p => p.Item1));

        public override string Description => "SUBROUTINE(" + string.Join(", ", Keys) + ")";

        public override ExecResult Execute(ScriptRunner runner)
        {
            var missing = Parameters.Where(p => !LocalVariableManager.Instance.IsVariableKnown(p.Item1)).Select(p => p.Item1).ToList();
            return missing.Count == 0 ? ExecResult.Pass : runner.StepFailed(this, "SUBROUTINE: parameter not set: " + string.Join(", ", missing));
        }

        public override string Validate(ScriptValidator validator)
        {
            foreach (var p in Parameters)
            {
                if (AT_Utils.InvalidName(p.Item1) || p.Item1.Contains(" ")) { return $"Invalid parameter name \"{p.Item1}\""; }
                validator.NoteLocal(p.Item1);
            }
            return string.Empty;
        }
    }
}
