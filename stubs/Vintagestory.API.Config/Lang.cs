// Stand-in of the game's API (Vintagestory.API.Config), written from this project's calls.
using System.Collections.Generic;

namespace Vintagestory.API.Config
{
    /// <summary>
    /// Translations from each domain's lang/en.json, keyed "domain:key"; a key without a domain is
    /// looked up in "game". An unknown key comes back as itself.
    /// </summary>
    public static class Lang
    {
        public static readonly Dictionary<string, string> Entries = new Dictionary<string, string>();

        public static string Get(string key, params object[] args)
        {
            string full = key.Contains(':') ? key : "game:" + key;
            string text = Entries.TryGetValue(full, out var found) ? found : key;
            return args.Length > 0 ? string.Format(text, args) : text;
        }

        public static string GetMatching(string key, params object[] args) => Get(key, args);

        public static bool HasTranslation(string key) => Entries.ContainsKey(key.Contains(':') ? key : "game:" + key);
    }

    public static partial class GlobalConstants
    {
        public const int GeneralChatGroup = 0;
        public const int ChunkSize = 32;
    }
}
