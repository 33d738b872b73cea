// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls.
using System.Collections.Generic;
using Vintagestory.API.Client;
using Vintagestory.API.Server;

namespace Vintagestory.API.Common
{
    public enum EnumAppSide { Server = 1, Client = 2, Universal = 3 }

    public static class EnumAppSideExtensions
    {
        public static bool IsServer(this EnumAppSide side) => side == EnumAppSide.Server;
        public static bool IsClient(this EnumAppSide side) => side == EnumAppSide.Client;
    }

    /// <summary>A mod's entry: the host makes one of each subclass in a mod's assembly, on each side.</summary>
    public abstract class ModSystem
    {
        public Mod Mod { get; set; }

        public virtual bool ShouldLoad(EnumAppSide forSide) => true;
        public virtual double ExecuteOrder() => 0.1;
        public virtual void StartPre(ICoreAPI api) { }
        public virtual void Start(ICoreAPI api) { }
        public virtual void AssetsLoaded(ICoreAPI api) { }
        public virtual void AssetsFinalize(ICoreAPI api) { }
        public virtual void StartServerSide(ICoreServerAPI api) { }
        public virtual void StartClientSide(ICoreClientAPI api) { }
        public virtual void Dispose() { }
    }

    public class ModInfo
    {
        public string Type { get; set; } = "code";
        public string ModID { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }
        public EnumAppSide Side { get; set; } = EnumAppSide.Universal;
    }

    public class Mod
    {
        public ModInfo Info { get; set; }
        /// <summary>The folder the mod was loaded from (its assets/ lie below it).</summary>
        public string SourcePath { get; set; }
        public List<ModSystem> Systems { get; } = new List<ModSystem>();
    }

    public interface IModLoader
    {
        IEnumerable<Mod> Mods { get; }
        IEnumerable<ModSystem> Systems { get; }
        bool IsModEnabled(string modID);
        Mod GetMod(string modID);
        T GetModSystem<T>(bool withInheritance = true) where T : ModSystem;
    }
}
