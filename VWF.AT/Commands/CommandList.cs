using System.Collections.Generic;

namespace VWF.AT.Commands
{
    /// <summary>
    /// The steps of a script, in order.
    /// </summary>
    public class CommandList : List<BaseCommand> { }
}
