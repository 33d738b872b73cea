// Stand-in of the game's host machinery, written from this project's calls: it loads the mods,
// starts both sides in one process, joins the player and drives the one clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;

namespace Host
{
    /// <summary>Where a mod comes from: its folder (modinfo.json, assets/) and the assembly holding its mod systems.</summary>
    public class ModSource
    {
        public string Folder;
        public Assembly Assembly;
        public ModInfo Info;
        /// <summary>Only the mod systems of this namespace, for the mods that live in the stand-in's assembly.</summary>
        public string Namespace;

        public static ModSource FromFolder(string folder, Assembly assembly)
        {
            var info = JsonConvert.DeserializeObject<ModInfo>(File.ReadAllText(Path.Combine(folder, "modinfo.json")));
            return new ModSource { Folder = folder, Assembly = assembly, Info = info };
        }

        private static string StubsFolder(string root) => Path.Combine(root, "stubs");
        public static ModSource Game(string root) => new ModSource { Folder = StubsFolder(root), Assembly = typeof(GameHost).Assembly, Namespace = "Vintagestory.GameContent", Info = new ModInfo { ModID = "game", Name = "Game", Version = "1.0.0" } };
        public static ModSource ConfigLib(string root) => new ModSource { Folder = null, Assembly = typeof(GameHost).Assembly, Namespace = "ConfigLib", Info = new ModInfo { ModID = "configlib", Name = "Config lib", Version = "1.0.0" } };
        /// <summary>The version of the installed Cartographer, a plain setting read when the host is made.</summary>
        public static string CartographerVersion = "2.0.11";
        public static ModSource Cartographer(string root) => new ModSource { Folder = null, Assembly = typeof(GameHost).Assembly, Namespace = "NB.Cartographer", Info = new ModInfo { ModID = "nbcartographer", Name = "Cartographer", Version = CartographerVersion } };
    }

    public partial class GameHost
    {
        public static GameHost Current;

        public readonly ClassRegistry Registry = new ClassRegistry();
        public readonly AssetManager Assets = new AssetManager();
        public readonly ServerSide Server;
        public readonly ClientSide Client;
        public readonly string DataPath;
        public readonly List<string> Output = new List<string>();
        public readonly List<string> SoundLog = new List<string>();
        public readonly List<string> ParticleLog = new List<string>();
        public readonly List<string> AnimationLog = new List<string>();
        /// <summary>Called with each printed line, as it is printed.</summary>
        public Action<string> OnPrint;
        public long ElapsedMilliseconds;
        /// <summary>The climate everywhere, as plain settings: degrees Celsius, rainfall 0..1, wind in blocks per second.</summary>
        public float Temperature = 15;
        public float Rainfall = 0.5f;
        public Vec3d Wind = new Vec3d(0.5, 0, 0);
        public long NextEntityId = 1;
        public HostPlayer ServerPlayer, ClientPlayer;
        private readonly HostWorldPlayerData playerData = new HostWorldPlayerData();
        private readonly List<ModSource> sources;

        public const int TickMs = 50;

        public GameHost(string dataPath, IEnumerable<ModSource> mods)
        {
            Current = this;
            DataPath = dataPath;
            sources = mods.ToList();
            Server = new ServerSide(this);
            Client = new ClientSide(this);
        }

        /// <summary>The folder holding Games.sln, found upwards from the running program.</summary>
        public static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Games.sln"))) dir = dir.Parent;
            return dir?.FullName ?? throw new DirectoryNotFoundException("Games.sln not found above " + AppContext.BaseDirectory);
        }

        public void Print(string line)
        {
            Output.Add(line);
            OnPrint?.Invoke(line);
        }

        /// <summary>A sound, particle or animation event of a side, kept in the host's logs.</summary>
        public static void Log(ICoreAPI api, string kind, string message)
        {
            var host = Current;
            if (host == null) return;
            string line = $"[{api?.Side.ToString().ToLowerInvariant() ?? "host"} {kind}] {message}";
            (kind == "particles" ? host.ParticleLog : kind == "animation" ? host.AnimationLog : host.SoundLog).Add(line);
        }

        public static ItemStack ResolveStack(string code, int size)
        {
            var collectible = Current?.Server.HostWorld.GetCollectible(new AssetLocation(code));
            return collectible == null ? null : new ItemStack(collectible, size);
        }

        /// <summary>Loads the mods and starts the server, then the client, in the game's order.</summary>
        public void Start()
        {
            foreach (var source in sources) if (source.Folder != null) Assets.AddSource(source.Folder);
            Assets.LoadTranslations();
            StartSide(Server, EnumAppSide.Server);
            StartSide(Client, EnumAppSide.Client);
            Client.OpenBlockInfoHud();
            Client.Events.TriggerLevelFinalize();
        }

        private void StartSide(SideApi side, EnumAppSide forSide)
        {
            foreach (var source in sources)
            {
                var mod = new Mod { Info = source.Info, SourcePath = source.Folder };
                side.Loader.ModList.Add(mod);
                var types = source.Assembly.GetTypes()
                    .Where(t => typeof(ModSystem).IsAssignableFrom(t) && !t.IsAbstract && (source.Namespace == null || t.Namespace == source.Namespace));
                foreach (var type in types)
                {
                    var system = (ModSystem)Activator.CreateInstance(type);
                    system.Mod = mod;
                    if (!system.ShouldLoad(forSide)) continue;
                    mod.Systems.Add(system);
                    side.Loader.SystemList.Add(system);
                }
            }
            var systems = side.Loader.SystemList.OrderBy(s => s.ExecuteOrder()).ToList();
            side.Loader.SystemList.Clear();
            side.Loader.SystemList.AddRange(systems);
            foreach (var s in systems) s.StartPre(side);
            foreach (var s in systems) s.Start(side);
            Assets.LoadTypes(Registry);
            Registry.CreateEntityTypes();
            Registry.CreateCollectibles(side);
            foreach (var c in side.HostWorld.Blocks) c.OnLoaded(side);
            foreach (var c in side.HostWorld.Items) c.OnLoaded(side);
            foreach (var s in systems) s.AssetsLoaded(side);
            foreach (var s in systems) s.AssetsFinalize(side);
            foreach (var s in systems)
            {
                if (forSide == EnumAppSide.Server) s.StartServerSide(Server);
                else s.StartClientSide(Client);
            }
        }

        /// <summary>Joins the one player on both sides, standing at the given position.</summary>
        public void JoinPlayer(string name, bool isOperator, Vec3d position)
        {
            string uid = "uid-" + name;
            ServerPlayer = new HostPlayer(Server, uid, name, playerData);
            ClientPlayer = new HostPlayer(Client, uid, name, playerData);
            foreach (var p in new[] { ServerPlayer, ClientPlayer })
            {
                // Privileges are a fixed list in this stub, plus controlserver for an operator; in
                // the game they come from the player's role in the server's configuration.
                p.PrivilegeList.AddRange(new[] { "chat", "build", "useblock" });
                if (isOperator) p.PrivilegeList.Add("controlserver");
            }
            Server.HostWorld.Players.Add(ServerPlayer);
            Client.HostWorld.Players.Add(ClientPlayer);
            var entity = (EntityPlayer)Registry.CreateEntity(Server.HostWorld.GetEntityType(new AssetLocation("game:player")));
            entity.PlayerUID = uid;
            entity.ServerPos.SetPos(position);
            Server.HostWorld.SpawnEntity(entity);
            ServerPlayer.Entity = entity;
            Sync();
            Server.Events.TriggerPlayerJoin(ServerPlayer);
        }

        public void SetPrivilege(string privilege, bool granted)
        {
            foreach (var p in new[] { ServerPlayer, ClientPlayer })
            {
                p.PrivilegeList.Remove(privilege);
                if (granted) p.PrivilegeList.Add(privilege);
            }
        }

        /// <summary>
        /// What the game does when an entity's chunk is unloaded and loaded again: the server entity
        /// is written and removed, and a new one of its type, id and position is read from what was
        /// written and spawned.
        /// </summary>
        public Entity UnloadAndLoad(Entity entity)
        {
            var saved = new MemoryStream();
            entity.ToBytes(new BinaryWriter(saved), false);
            Server.HostWorld.DespawnEntity(entity, new EntityDespawnData { Reason = EnumDespawnReason.Unload });
            Sync();
            var loaded = Registry.CreateEntity(entity.Properties);
            loaded.EntityId = entity.EntityId;
            loaded.ServerPos.SetFrom(entity.ServerPos);
            saved.Position = 0;
            loaded.FromBytes(new BinaryReader(saved), false);
            Server.HostWorld.SpawnEntity(loaded);
            Sync();
            return loaded;
        }

        /// <summary>Lets the given game time pass, in ticks of 50 ms on both sides.</summary>
        public void Tick(float seconds)
        {
            int ticks = (int)Math.Round(seconds * 1000 / TickMs);
            for (int i = 0; i < ticks; i++)
            {
                ElapsedMilliseconds += TickMs;
                Server.Tick(TickMs / 1000f);
                Sync();
                Client.Tick(TickMs / 1000f);
            }
        }

        public TextCommandResult RunServerCommand(string line) => Server.Commands.Execute(line, ServerPlayer);
        public TextCommandResult RunClientCommand(string line) => Client.Commands.Execute(line, ClientPlayer);

        private static bool SameAttributes(ItemStack a, ItemStack b) =>
            a.Attributes is TreeAttribute ta && b.Attributes is TreeAttribute tb && ta.ToBytes().AsSpan().SequenceEqual(tb.ToBytes());

        /// <summary>Mirrors the server's blocks, entities, watched attributes, the player's hotbar (stacks with their attributes) and open inventories to the client.</summary>
        public void Sync()
        {
            var sw = Server.HostWorld;
            var cw = Client.HostWorld;
            foreach (var kv in sw.BlockIds) if (!cw.BlockIds.TryGetValue(kv.Key, out var id) || id != kv.Value) cw.SetBlock(kv.Value, kv.Key);
            foreach (var pos in cw.BlockIds.Keys.Where(p => !sw.BlockIds.ContainsKey(p)).ToList()) cw.SetBlock(0, pos);

            foreach (var se in sw.Entities.Values.ToList())
            {
                var ce = cw.GetEntityById(se.EntityId);
                if (ce == null)
                {
                    ce = Registry.CreateEntity(se.Properties);
                    ce.EntityId = se.EntityId;
                    if (ce is EntityPlayer cp && se is EntityPlayer sp) cp.PlayerUID = sp.PlayerUID;
                    ce.ServerPos.SetFrom(se.ServerPos);
                    ce.WatchedAttributes.CopyFrom(se.WatchedAttributes.Clone());
                    cw.SpawnEntity(ce);
                    if (ce is EntityPlayer player && ClientPlayer != null && player.PlayerUID == ClientPlayer.PlayerUID) ClientPlayer.Entity = player;
                    continue;
                }
                ce.ServerPos.SetFrom(se.ServerPos);
                ce.Pos.SetFrom(se.ServerPos);
                // Every watched attribute is copied on each sync in this stub, marked dirty or
                // not; the game sends the client only the attribute paths that were marked dirty.
                ce.WatchedAttributes.CopyFrom(se.WatchedAttributes.Clone());
            }
            foreach (var ce in cw.Entities.Values.Where(e => sw.GetEntityById(e.EntityId) == null).ToList())
            {
                cw.DespawnEntity(ce, new EntityDespawnData { Reason = EnumDespawnReason.Removed });
            }
            HostMounts.Mirror(sw, cw);

            if (ServerPlayer != null && ClientPlayer != null)
            {
                var from = ServerPlayer.InventoryManager.Hotbar;
                var to = ClientPlayer.InventoryManager.Hotbar;
                ClientPlayer.InventoryManager.ActiveHotbarSlotNumber = ServerPlayer.InventoryManager.ActiveHotbarSlotNumber;
                for (int i = 0; i < from.Count; i++)
                {
                    var s = from[i].Itemstack;
                    var c = to[i].Itemstack;
                    if (s == null) to[i].Itemstack = null;
                    else if (c == null || c.Collectible.Code != s.Collectible.Code || c.StackSize != s.StackSize || !SameAttributes(c, s))
                    {
                        to[i].Itemstack = new ItemStack(cw.GetCollectible(s.Collectible.Code), s.StackSize) { Attributes = s.Attributes.Clone() };
                    }
                }
            }
            HostInventories.Mirror(this);
        }
    }
}
