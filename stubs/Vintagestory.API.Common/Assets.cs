// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls.
using System;
using System.Collections.Generic;

namespace Vintagestory.API.Common
{
    /// <summary>A "domain:path" name, lower case; the domain is "game" when none is given.</summary>
    public class AssetLocation : IEquatable<AssetLocation>
    {
        public string Domain { get; set; }
        public string Path { get; set; }

        public AssetLocation(string location)
        {
            int i = location.IndexOf(':');
            Domain = i < 0 ? "game" : location.Substring(0, i).ToLowerInvariant();
            Path = (i < 0 ? location : location.Substring(i + 1)).ToLowerInvariant();
        }

        public AssetLocation(string domain, string path)
        {
            Domain = (domain ?? "game").ToLowerInvariant();
            Path = path.ToLowerInvariant();
        }

        public string FirstCodePart() => Path.Split('-')[0];
        public bool PathStartsWith(string start) => Path.StartsWith(start, StringComparison.Ordinal);
        public AssetLocation Clone() => new AssetLocation(Domain, Path);
        public AssetLocation WithPathPrefix(string prefix) { Path = prefix + Path; return this; }
        public AssetLocation WithPathAppendix(string appendix) { Path = Path + appendix; return this; }

        public bool Equals(AssetLocation other) => other is not null && other.Domain == Domain && other.Path == Path;
        public override bool Equals(object obj) => obj is AssetLocation a && Equals(a);
        public override int GetHashCode() => HashCode.Combine(Domain, Path);
        public static bool operator ==(AssetLocation a, AssetLocation b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(AssetLocation a, AssetLocation b) => !(a == b);
        public static implicit operator string(AssetLocation loc) => loc?.ToString();
        public override string ToString() => Domain + ":" + Path;
    }

    public interface IAsset
    {
        AssetLocation Location { get; }
        string Name { get; }
        byte[] Data { get; }
        T ToObject<T>();
        string ToText();
    }

    public interface IAssetManager
    {
        IAsset Get(AssetLocation location);
        IAsset TryGet(AssetLocation location);
        bool Exists(AssetLocation location);
        List<IAsset> GetMany(string pathBegins, string domain = null);
    }

    public interface ILogger
    {
        void Notification(string message, params object[] args);
        void Warning(string message, params object[] args);
        void Error(string message, params object[] args);
        void Debug(string message, params object[] args);
        void Event(string message, params object[] args);
        void Error(Exception e);
    }

    public delegate bool ActionConsumable<T>(T t);
    public delegate bool ActionBoolReturn();
}
