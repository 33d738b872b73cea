// Stand-in of the game's host machinery, written from this project's calls: one side's world,
// with blocks in a sparse map (air elsewhere), block entities, entities and players.
using System;
using System.Collections.Generic;
using System.Linq;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;

namespace Host
{
    public partial class HostWorld : IServerWorldAccessor, IClientWorldAccessor, IBlockAccessor
    {
        /// <summary>
        /// Holds one side's world in maps: blocks by position, where an absent position means id 0;
        /// block entities, which SetBlock creates from the block's registered class; entities by
        /// id; and players. Chunks are built on request from entity positions.
        /// </summary>
        public readonly SideApi side;
        public readonly List<Block> Blocks = new List<Block>();
        public readonly List<Item> Items = new List<Item>();
        private readonly Dictionary<AssetLocation, CollectibleObject> byCode = new Dictionary<AssetLocation, CollectibleObject>();
        public readonly Dictionary<BlockPos, int> BlockIds = new Dictionary<BlockPos, int>();
        public readonly Dictionary<BlockPos, BlockEntity> BlockEntities = new Dictionary<BlockPos, BlockEntity>();
        public readonly Dictionary<long, Entity> Entities = new Dictionary<long, Entity>();
        public readonly List<HostPlayer> Players = new List<HostPlayer>();

        public HostWorld(SideApi side) { this.side = side; }

        public EnumAppSide Side => side.Side;
        public ICoreAPI Api => side;
        public Random Rand { get; } = new Random(1);
        public long ElapsedMilliseconds => side.Host.ElapsedMilliseconds;
        public IBlockAccessor BlockAccessor => this;
        public IPlayer[] AllOnlinePlayers => Players.ToArray<IPlayer>();
        public IClientPlayer Player => Players.FirstOrDefault();

        public void AddBlock(Block block)
        {
            block.Id = Blocks.Count;
            Blocks.Add(block);
            byCode[block.Code] = block;
        }

        public void AddItem(Item item)
        {
            item.Id = Items.Count + 1;
            Items.Add(item);
            byCode[item.Code] = item;
        }

        public CollectibleObject GetCollectible(AssetLocation code) => code != null && byCode.TryGetValue(code, out var c) ? c : null;
        public Item GetItem(AssetLocation itemCode) => GetCollectible(itemCode) as Item;
        public Block GetBlock(AssetLocation blockCode) => GetCollectible(blockCode) as Block;
        public Block GetBlock(int blockId) => blockId >= 0 && blockId < Blocks.Count ? Blocks[blockId] : null;
        public EntityProperties GetEntityType(AssetLocation entityCode) => entityCode != null && side.Host.Registry.EntityTypes.TryGetValue(entityCode, out var t) ? t : null;

        public IPlayer PlayerByUid(string playerUid) => Players.FirstOrDefault(p => p.PlayerUID == playerUid);

        // Blocks

        public Block GetBlock(BlockPos pos) => Blocks[BlockIds.TryGetValue(pos, out var id) ? id : 0];
        public Block GetBlock(int x, int y, int z) => GetBlock(new BlockPos(x, y, z));

        public void SetBlock(int blockId, BlockPos pos)
        {
            pos = pos.Copy();
            if (BlockEntities.TryGetValue(pos, out var old))
            {
                BlockEntities.Remove(pos);
                old.OnBlockRemoved();
            }
            if (blockId == 0) BlockIds.Remove(pos);
            else BlockIds[pos] = blockId;
            var block = Blocks[blockId];
            if (block.EntityClass != null)
            {
                if (!side.Host.Registry.BlockEntityClasses.TryGetValue(block.EntityClass, out var type)) throw new InvalidOperationException($"block entity class {block.EntityClass} of {block.Code} is not registered");
                var be = (BlockEntity)Activator.CreateInstance(type);
                be.Pos = pos;
                be.Block = block;
                be.CreateBehaviors(block, this);
                BlockEntities[pos] = be;
                be.Initialize(side);
            }
        }

        public BlockEntity GetBlockEntity(BlockPos pos) => BlockEntities.TryGetValue(pos, out var be) ? be : null;
        public T GetBlockEntity<T>(BlockPos pos) where T : BlockEntity => GetBlockEntity(pos) as T;

        /// <summary>
        /// Every position counts as loaded in this stub, while the game returns false where the
        /// chunk is not loaded.
        /// </summary>
        public bool IsFullyLoadedChunk(BlockPos pos) => true;

        private class HostChunk : IWorldChunk
        {
            public Entity[] Entities { get; set; }
            public int EntitiesCount => Entities.Length;
            /// <summary>The world has no chunks to save; marking one modified does nothing.</summary>
            public void MarkModified() { }
        }

        /// <summary>Every chunk is loaded; a chunk lists the entities standing in its 32 blocks.</summary>
        public IWorldChunk GetChunk(int chunkX, int chunkY, int chunkZ)
        {
            int size = GlobalConstants.ChunkSize;
            return new HostChunk
            {
                Entities = Entities.Values.Where(e => e.State != EnumEntityState.Despawned
                    && Math.Floor(e.SidedPos.X / size) == chunkX && Math.Floor(e.SidedPos.Y / size) == chunkY && Math.Floor(e.SidedPos.Z / size) == chunkZ).ToArray()
            };
        }

        public IWorldChunk GetChunkAtBlockPos(BlockPos pos)
        {
            int size = GlobalConstants.ChunkSize;
            return GetChunk((int)Math.Floor(pos.X / (double)size), (int)Math.Floor(pos.Y / (double)size), (int)Math.Floor(pos.Z / (double)size));
        }

        /// <summary>
        /// Position and mode are ignored, so every block gets the host's single temperature and
        /// rainfall, unlike the game, where climate varies by place and time.
        /// </summary>
        public ClimateCondition GetClimateAt(BlockPos pos, EnumGetClimateMode mode = EnumGetClimateMode.NowValues) => new ClimateCondition { Temperature = side.Host.Temperature, Rainfall = side.Host.Rainfall };

        /// <summary>
        /// The position is ignored; every block gets a copy of the host's one wind vector.
        /// </summary>
        public Vec3d GetWindSpeedAt(BlockPos pos) => side.Host.Wind.Clone();

        /// <summary>0 where rain falls on the block; else the horizontal distance to the nearest such column, or 99.</summary>
        public int GetDistanceToRainFall(BlockPos pos, int horizontalSearchWidth = 4, int verticalSearchWidth = 1)
        {
            int best = 99;
            for (int dx = -horizontalSearchWidth; dx <= horizontalSearchWidth; dx++)
                for (int dz = -horizontalSearchWidth; dz <= horizontalSearchWidth; dz++)
                    for (int dy = -verticalSearchWidth; dy <= verticalSearchWidth; dy++)
                    {
                        int dist = Math.Max(Math.Abs(dx), Math.Abs(dz));
                        if (dist < best && OpenToSky(new BlockPos(pos.X + dx, pos.Y + dy, pos.Z + dz))) best = dist;
                    }
            return best;
        }

        private bool OpenToSky(BlockPos pos)
        {
            if (GetBlock(pos).IsSolid) return false;
            return !BlockIds.Keys.Any(p => p.X == pos.X && p.Z == pos.Z && p.Y > pos.Y && Blocks[BlockIds[p]].IsSolid);
        }

        public static string Describe(IParticlePropertiesProvider particles) => particles is AdvancedParticleProperties advanced ? advanced.Describe() : $"{particles.GetType().Name} x{particles.Quantity:0.##} at {particles.Pos}";

        /// <summary>
        /// Particles are only logged, never spawned or sent to clients, and dualCallByPlayer is
        /// ignored.
        /// </summary>
        public void SpawnParticles(IParticlePropertiesProvider particlePropertiesProvider, IPlayer dualCallByPlayer = null)
        {
            GameHost.Log(side, "particles", Describe(particlePropertiesProvider));
        }

        // Entities

        public Entity GetEntityById(long entityId) => Entities.TryGetValue(entityId, out var e) ? e : null;

        public void SpawnEntity(Entity entity)
        {
            var type = GetEntityType(entity.Code) ?? throw new InvalidOperationException("no entity type " + entity.Code);
            if (entity.EntityId == 0) entity.EntityId = side.Host.NextEntityId++;
            entity.Initialize(type, side, 0);
            entity.Pos.SetFrom(entity.ServerPos);
            Entities[entity.EntityId] = entity;
            entity.OnEntitySpawn();
            OnSpawned(entity);
        }

        public void DespawnEntity(Entity entity, EntityDespawnData reason)
        {
            if (!Entities.Remove(entity.EntityId)) return;
            entity.State = EnumEntityState.Despawned;
            entity.DespawnReason = reason;
            entity.OnEntityDespawn(reason);
            OnDespawned(entity);
        }

        public Entity[] GetEntitiesAround(Vec3d position, float horRange, float vertRange, ActionConsumable<Entity> matches = null)
        {
            return Entities.Values
                .Where(e => e.State != EnumEntityState.Despawned && e.SidedPos.InRangeOf(position, horRange * horRange, vertRange) && (matches == null || matches(e)))
                .ToArray();
        }

        public Entity GetNearestEntity(Vec3d position, float horRange, float vertRange, ActionConsumable<Entity> matches = null)
        {
            return GetEntitiesAround(position, horRange, vertRange, matches).OrderBy(e => e.SidedPos.DistanceTo(position)).FirstOrDefault();
        }

        public long RegisterGameTickListener(Action<float> onGameTick, int millisecondInterval, int initialDelayOffsetMs = 0) => side.Events.RegisterGameTickListener(onGameTick, millisecondInterval, initialDelayOffsetMs);
        public long RegisterCallback(Action<float> onDelayedCallback, int millisecondDelay) => side.Events.RegisterCallback(onDelayedCallback, millisecondDelay);
        public void UnregisterGameTickListener(long listenerId) => side.Events.UnregisterGameTickListener(listenerId);
        public void UnregisterCallback(long listenerId) => side.Events.UnregisterCallback(listenerId);
    }
}
