// Stand-in of the game's host machinery, written from this project's calls: chat commands with
// subcommands, argument parsers and privileges; the result text goes back to the caller.
using System.Collections.Generic;
using System.Linq;
using Vintagestory.API.Common;

namespace Host
{
    public class HostChatCommand : IChatCommand
    {
        private readonly HostChatCommand parent;
        public readonly Dictionary<string, HostChatCommand> SubCommands = new Dictionary<string, HostChatCommand>();
        public ICommandArgumentParser[] Args = new ICommandArgumentParser[0];
        public OnCommandDelegate Handler;
        public string Privilege;
        public string Description;
        public string[] Examples = new string[0];

        public HostChatCommand(string name, HostChatCommand parent) { Name = name; this.parent = parent; }

        public string Name { get; }

        public IChatCommand WithDescription(string description) { Description = description; return this; }
        public IChatCommand WithExamples(params string[] examples) { Examples = examples; return this; }
        public IChatCommand WithArgs(params ICommandArgumentParser[] parsers) { Args = parsers; return this; }
        public IChatCommand RequiresPrivilege(string privilege) { Privilege = privilege; return this; }
        /// <summary>
        /// No check is added in this stub, so any caller, player or not, may run the command; in
        /// the game a command marked this way fails when the caller is not a player.
        /// </summary>
        public IChatCommand RequiresPlayer() => this;
        public IChatCommand HandleWith(OnCommandDelegate handler) { Handler = handler; return this; }

        public IChatCommand BeginSubCommand(string name)
        {
            var sub = new HostChatCommand(name, this);
            SubCommands[name] = sub;
            return sub;
        }

        public IChatCommand EndSubCommand() => parent;

        private string NeededPrivilege => Privilege ?? parent?.NeededPrivilege;

        public TextCommandResult Execute(Queue<string> words, IPlayer caller)
        {
            if (words.Count > 0 && SubCommands.TryGetValue(words.Peek(), out var sub))
            {
                words.Dequeue();
                return sub.Execute(words, caller);
            }
            if (NeededPrivilege != null && caller != null && !caller.HasPrivilege(NeededPrivilege))
            {
                return TextCommandResult.Error("Sorry, you don't have the privilege to use this command");
            }
            if (Handler == null)
            {
                return TextCommandResult.Error(SubCommands.Count > 0 ? "Choose a subcommand: " + string.Join(", ", SubCommands.Keys) : "Unknown command");
            }
            // The parse result is not checked in this stub, so a missing or bad argument still
            // reaches the handler; in the game a failed parse ends the command with an error
            // message instead.
            foreach (var arg in Args) { arg.Reset(); arg.TryParse(words); }
            return Handler(new TextCommandCallingArgs { Caller = new Caller { Player = caller }, SubCmdCode = Name, Parsers = Args });
        }
    }

    public class HostChatCommands : IChatCommandApi
    {
        private readonly Dictionary<string, HostChatCommand> commands = new Dictionary<string, HostChatCommand>();

        public CommandArgumentParsers Parsers { get; } = new CommandArgumentParsers();

        public IChatCommand Create(string commandName)
        {
            var cmd = new HostChatCommand(commandName, null);
            commands[commandName] = cmd;
            return cmd;
        }

        public HostChatCommand Get(string name) => commands.TryGetValue(name, out var c) ? c : null;

        /// <summary>Runs a line without its leading '.' or '/'.</summary>
        public TextCommandResult Execute(string line, IPlayer caller)
        {
            var words = new Queue<string>(line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries));
            if (words.Count == 0 || !commands.TryGetValue(words.Dequeue(), out var cmd)) return TextCommandResult.Error("No such command exists");
            return cmd.Execute(words, caller);
        }
    }
}
