// Stand-in of the game's host machinery, written from this project's calls: what the two sides'
// APIs share (mod loader, assets, registries, mod config files, logger, events, world).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Vintagestory.API.Common;

namespace Host
{
    /// <summary>
    /// The constructor builds the side's events, network, world and a logger that sends lines to
    /// the host, prefixed with the side's name and level. Tick fires events, then ticks each entity
    /// that is not despawned and logs the animation codes that appeared or vanished.
    /// </summary>
    public class HostLogger : ILogger
    {
        private readonly GameHost host;
        private readonly string side;
        public HostLogger(GameHost host, string side) { this.host = host; this.side = side; }

        private void Log(string level, string message, object[] args) => host.Print($"[{side} {level}] " + (args.Length > 0 ? string.Format(message, args) : message));

        public void Notification(string message, params object[] args) => Log("notification", message, args);
        public void Warning(string message, params object[] args) => Log("warning", message, args);
        public void Error(string message, params object[] args) => Log("error", message, args);
        /// <summary>
        /// Debug messages are dropped here, whereas the game's logger writes them to its debug log.
        /// </summary>
        public void Debug(string message, params object[] args) { }
        public void Event(string message, params object[] args) => Log("event", message, args);
        public void Error(Exception e) => Log("error", e.ToString(), new object[0]);
    }

    public class HostModLoader : IModLoader
    {
        public readonly List<Mod> ModList = new List<Mod>();
        public readonly List<ModSystem> SystemList = new List<ModSystem>();

        public IEnumerable<Mod> Mods => ModList;
        public IEnumerable<ModSystem> Systems => SystemList;
        public bool IsModEnabled(string modID) => ModList.Any(m => m.Info.ModID == modID);
        public Mod GetMod(string modID) => ModList.FirstOrDefault(m => m.Info.ModID == modID);

        public T GetModSystem<T>(bool withInheritance = true) where T : ModSystem
        {
            return (T)SystemList.FirstOrDefault(s => withInheritance ? s is T : s.GetType() == typeof(T));
        }
    }

    public abstract partial class SideApi : ICoreAPI
    {
        public readonly GameHost Host;
        public readonly HostModLoader Loader = new HostModLoader();
        public readonly HostEvents Events;
        public readonly HostNetwork Network;
        public readonly HostChatCommands Commands = new HostChatCommands();
        public readonly HostWorld HostWorld;

        protected SideApi(GameHost host, string name)
        {
            Host = host;
            Events = new HostEvents(host);
            Network = new HostNetwork(host);
            HostWorld = new HostWorld(this);
            Logger = new HostLogger(host, name);
        }

        public abstract EnumAppSide Side { get; }
        public IModLoader ModLoader => Loader;
        public IAssetManager Assets => Host.Assets;
        public ILogger Logger { get; }
        INetworkAPI ICoreAPI.Network => Network;
        public IChatCommandApi ChatCommands => Commands;
        IEventAPI ICoreAPI.Event => Events;
        IWorldAccessor ICoreAPI.World => HostWorld;
        public string DataBasePath => Host.DataPath;

        private string ConfigPath(string filename) => Path.Combine(Host.DataPath, "ModConfig", filename);

        public T LoadModConfig<T>(string filename)
        {
            string path = ConfigPath(filename);
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : default;
        }

        public void StoreModConfig<T>(T jsonSerializeableData, string filename)
        {
            string path = ConfigPath(filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(jsonSerializeableData, Formatting.Indented));
        }

        public void RegisterItemClass(string className, Type itemType) => Host.Registry.ItemClasses[className] = itemType;
        public void RegisterBlockClass(string className, Type blockType) => Host.Registry.BlockClasses[className] = blockType;
        public void RegisterBlockEntityClass(string className, Type blockentityType) => Host.Registry.BlockEntityClasses[className] = blockentityType;
        public void RegisterBlockEntityBehaviorClass(string className, Type blockEntityBehaviorType) => Host.Registry.BlockEntityBehaviorClasses[className] = blockEntityBehaviorType;
        public void RegisterEntity(string className, Type entity) => Host.Registry.EntityClasses[className] = entity;
        public void RegisterEntityBehaviorClass(string className, Type entityBehavior) => Host.Registry.EntityBehaviorClasses[className] = entityBehavior;

        /// <summary>Runs the side's listeners and ticks its entities; the animations an entity starts or stops go to the host's log.</summary>
        public virtual void Tick(float dt)
        {
            Events.Fire();
            foreach (var entity in HostWorld.Entities.Values.ToArray())
            {
                if (entity.State == Vintagestory.API.Common.Entities.EnumEntityState.Despawned) continue;
                var running = entity.AnimManager?.ActiveAnimationsByAnimCode.Keys.ToList() ?? new List<string>();
                entity.OnGameTick(dt);
                var now = entity.AnimManager?.ActiveAnimationsByAnimCode.Keys.ToList() ?? new List<string>();
                foreach (var code in now.Except(running)) GameHost.Log(this, "animation", $"{entity.Code} {entity.EntityId} starts {code}");
                foreach (var code in running.Except(now)) GameHost.Log(this, "animation", $"{entity.Code} {entity.EntityId} stops {code}");
            }
        }
    }
}
