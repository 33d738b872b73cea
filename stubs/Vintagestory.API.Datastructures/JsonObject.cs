// Stand-in of the game's API (Vintagestory.API.Datastructures), written from this project's calls.
using Newtonsoft.Json.Linq;

namespace Vintagestory.API.Datastructures
{
    /// <summary>
    /// Read-only view of a JSON value from an asset; a missing key gives an object that does not exist.
    /// </summary>
    public class JsonObject
    {
        public readonly JToken Token;

        public JsonObject(JToken token) { Token = token; }

        public JsonObject this[string key] => new JsonObject(Token is JObject o ? o[key] : null);

        public bool Exists => Token != null && Token.Type != JTokenType.Null;

        public string AsString(string defaultValue = null) => Exists && Token.Type != JTokenType.Object && Token.Type != JTokenType.Array ? Token.ToString() : defaultValue;
        public int AsInt(int defaultValue = 0) => Exists && (Token.Type == JTokenType.Integer || Token.Type == JTokenType.Float) ? (int)Token : defaultValue;
        public float AsFloat(float defaultValue = 0) => Exists && (Token.Type == JTokenType.Integer || Token.Type == JTokenType.Float) ? (float)Token : defaultValue;
        public bool AsBool(bool defaultValue = false) => Exists && Token.Type == JTokenType.Boolean ? (bool)Token : defaultValue;

        public override string ToString() => Token?.ToString(Newtonsoft.Json.Formatting.None) ?? "";
    }
}
