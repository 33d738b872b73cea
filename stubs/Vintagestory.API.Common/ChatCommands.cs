// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls.
namespace Vintagestory.API.Common
{
    public delegate TextCommandResult OnCommandDelegate(TextCommandCallingArgs args);

    public enum EnumCommandStatus { Success, Error }

    public class TextCommandResult
    {
        public EnumCommandStatus Status;
        public string StatusMessage;

        public static TextCommandResult Success(string message = "") => new TextCommandResult { Status = EnumCommandStatus.Success, StatusMessage = message };
        public static TextCommandResult Error(string message) => new TextCommandResult { Status = EnumCommandStatus.Error, StatusMessage = message };
    }

    public class Caller
    {
        public IPlayer Player;
        public EnumCallerType Type = EnumCallerType.Player;
    }

    public enum EnumCallerType { Player, Console }

    public class TextCommandCallingArgs
    {
        public Caller Caller;
        public string SubCmdCode;
        public ICommandArgumentParser[] Parsers;

        public object this[int index] => Parsers[index].GetValue();
        public int ArgCount => Parsers.Length;
    }

    public interface ICommandArgumentParser
    {
        string ArgumentName { get; }
        bool IsMandatoryArg { get; }
        bool IsMissing { get; }
        object GetValue();
        /// <summary>Takes its value from the words left; returns false when a mandatory word is missing.</summary>
        bool TryParse(System.Collections.Generic.Queue<string> words);
        void Reset();
    }

    public interface IChatCommand
    {
        string Name { get; }
        IChatCommand WithDescription(string description);
        IChatCommand WithExamples(params string[] examples);
        IChatCommand WithArgs(params ICommandArgumentParser[] parsers);
        IChatCommand RequiresPrivilege(string privilege);
        IChatCommand RequiresPlayer();
        IChatCommand HandleWith(OnCommandDelegate handler);
        IChatCommand BeginSubCommand(string name);
        IChatCommand EndSubCommand();
    }

    public interface IChatCommandApi
    {
        IChatCommand Create(string commandName);
        CommandArgumentParsers Parsers { get; }
    }

    public class CommandArgumentParsers
    {
        /// <summary>
        /// The word suggestions are dropped in this stub, while the game's word parser offers them
        /// for completion.
        /// </summary>
        public ICommandArgumentParser Word(string argName, string[] wordSuggestions = null) => new WordArgParser(argName, true);
        public ICommandArgumentParser OptionalWord(string argName) => new WordArgParser(argName, false);
        public ICommandArgumentParser All(string argName) => new AllArgParser(argName);
    }

    public class WordArgParser : ICommandArgumentParser
    {
        private string value;
        public WordArgParser(string name, bool mandatory) { ArgumentName = name; IsMandatoryArg = mandatory; }
        public string ArgumentName { get; }
        public bool IsMandatoryArg { get; }
        public bool IsMissing => value == null;
        public object GetValue() => value;
        public void Reset() => value = null;
        public bool TryParse(System.Collections.Generic.Queue<string> words)
        {
            value = words.Count > 0 ? words.Dequeue() : null;
            return value != null || !IsMandatoryArg;
        }
    }

    /// <summary>The rest of the line as one string.</summary>
    public class AllArgParser : ICommandArgumentParser
    {
        private string value;
        public AllArgParser(string name) { ArgumentName = name; }
        public string ArgumentName { get; }
        public bool IsMandatoryArg => true;
        public bool IsMissing => value == null;
        public object GetValue() => value;
        public void Reset() => value = null;
        public bool TryParse(System.Collections.Generic.Queue<string> words)
        {
            value = words.Count > 0 ? string.Join(" ", words) : null;
            words.Clear();
            return value != null;
        }
    }
}
