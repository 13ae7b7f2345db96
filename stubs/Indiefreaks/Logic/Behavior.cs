// Stand-in for the Indiefreaks Game Framework (IGF): behaviors and their local commands.
using System.Collections.Generic;

namespace Indiefreaks.Xna.Logic
{
    public class Command
    {
    }

    public delegate object ClientCommand(Command command);

    /// <summary>
    /// Added to its agent with Agent.Add; each local command runs on every update of the agent.
    /// </summary>
    public abstract class Behavior
    {
        private readonly List<ClientCommand> _localCommands = new List<ClientCommand>();
        private readonly Command _command = new Command();

        public Agent Agent { get; internal set; }

        public virtual void Initialize()
        {
        }

        protected void AddLocalCommand(ClientCommand command)
        {
            _localCommands.Add(command);
        }

        internal void RunLocalCommands()
        {
            foreach (var command in _localCommands)
            {
                command(_command);
            }
        }
    }
}
