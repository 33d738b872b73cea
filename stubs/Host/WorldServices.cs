// Stand-in of the game's host machinery, written from this project's calls: what a side's world
// offers beyond blocks and entities. Sounds and particles go to the host's logs; items dropped
// into the world are entities of the server; entity renderers are made on the client.
using System;
using System.Collections.Generic;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;
using Vintagestory.GameContent;

namespace Host
{
    public partial class HostWorld
    {
        /// <summary>The client's renderer of each entity whose type names one.</summary>
        public readonly Dictionary<long, EntityRenderer> EntityRenderers = new Dictionary<long, EntityRenderer>();

        /// <summary>
        /// On the client, spawning an entity whose type names a registered renderer class creates
        /// that renderer for the Opaque stage, and despawning disposes it. Sounds and particles are
        /// only logged.
        /// </summary>
        public IClassRegistryAPI ClassRegistry => side.Host.Registry;
        public ILogger Logger => side.Logger;

        /// <summary>Only the server's world drops items; the client sees them when they are mirrored.</summary>
        public Entity SpawnItemEntity(ItemStack itemstack, Vec3d position, Vec3d velocity = null)
        {
            if (Side != EnumAppSide.Server || itemstack == null) return null;
            var item = (EntityItem)side.Host.Registry.CreateEntity(GetEntityType(new AssetLocation("game:item")));
            item.Itemstack = itemstack;
            item.ServerPos.SetPos(position);
            if (velocity != null) item.ServerPos.Motion.Set(velocity);
            SpawnEntity(item);
            return item;
        }

        /// <summary>
        /// The sound is only logged and randomizePitch and dualCallByPlayer are ignored, whereas
        /// the game plays the sound to players in range.
        /// </summary>
        public void PlaySoundAt(AssetLocation location, double posx, double posy, double posz, IPlayer dualCallByPlayer = null, bool randomizePitch = true, float range = 32, float volume = 1)
        {
            GameHost.Log(side, "sound", $"{location} at {posx:0.#} {posy:0.#} {posz:0.#} range {range:0.#} volume {volume:0.##}");
        }

        public void PlaySoundAt(AssetLocation location, Entity atEntity, IPlayer dualCallByPlayer = null, bool randomizePitch = true, float range = 32, float volume = 1)
        {
            PlaySoundAt(location, atEntity.SidedPos.X, atEntity.SidedPos.Y, atEntity.SidedPos.Z, dualCallByPlayer, randomizePitch, range, volume);
        }

        public void SpawnParticles(float quantity, int color, Vec3d minPos, Vec3d maxPos, Vec3f minVelocity, Vec3f maxVelocity, float lifeLength, float gravityEffect, float scale = 1, EnumParticleModel model = EnumParticleModel.Quad, IPlayer dualCallByPlayer = null)
        {
            GameHost.Log(side, "particles", $"{model} x{quantity:0.##} at {minPos}");
        }

        /// <summary>
        /// synchronize and relight are ignored.
        /// </summary>
        public ICachingBlockAccessor GetCachingBlockAccessor(bool synchronize, bool relight) => new HostCachingBlockAccessor(this);

        public ILoadedSound LoadSound(SoundParams param) => new HostLoadedSound(side, param);

        /// <summary>After a spawn: the client makes the entity's renderer, if its type names a registered one.</summary>
        private void OnSpawned(Entity entity)
        {
            if (side is not ClientSide capi) return;
            string name = entity.Properties?.Client?.Renderer;
            if (name == null || !side.Host.Registry.EntityRendererClasses.TryGetValue(name, out var type)) return;
            var renderer = (EntityRenderer)Activator.CreateInstance(type, entity, capi);
            EntityRenderers[entity.EntityId] = renderer;
            capi.Events.RegisterRenderer(renderer, EnumRenderStage.Opaque);
        }

        private void OnDespawned(Entity entity)
        {
            if (!EntityRenderers.Remove(entity.EntityId, out var renderer)) return;
            side.Events.UnregisterRenderer(renderer, EnumRenderStage.Opaque);
            renderer.Dispose();
        }

        public void OnShapeModified(Entity entity)
        {
            if (EntityRenderers.TryGetValue(entity.EntityId, out var renderer)) (renderer as EntityShapeRenderer)?.TesselateShape();
        }
    }

    /// <summary>Reads straight from the world; Begin and Dispose have nothing to do.</summary>
    public class HostCachingBlockAccessor : ICachingBlockAccessor
    {
        private readonly HostWorld world;
        public HostCachingBlockAccessor(HostWorld world) { this.world = world; }

        public Block GetBlock(BlockPos pos) => world.GetBlock(pos);
        public Block GetBlock(int x, int y, int z) => world.GetBlock(x, y, z);
        public void SetBlock(int blockId, BlockPos pos) => world.SetBlock(blockId, pos);
        public BlockEntity GetBlockEntity(BlockPos pos) => world.GetBlockEntity(pos);
        public T GetBlockEntity<T>(BlockPos pos) where T : BlockEntity => world.GetBlockEntity<T>(pos);
        public IWorldChunk GetChunkAtBlockPos(BlockPos pos) => world.GetChunkAtBlockPos(pos);
        public IWorldChunk GetChunk(int chunkX, int chunkY, int chunkZ) => world.GetChunk(chunkX, chunkY, chunkZ);
        public ClimateCondition GetClimateAt(BlockPos pos, EnumGetClimateMode mode = EnumGetClimateMode.NowValues) => world.GetClimateAt(pos, mode);
        public int GetDistanceToRainFall(BlockPos pos, int horizontalSearchWidth = 4, int verticalSearchWidth = 1) => world.GetDistanceToRainFall(pos, horizontalSearchWidth, verticalSearchWidth);
        public Vec3d GetWindSpeedAt(BlockPos pos) => world.GetWindSpeedAt(pos);
        public void Begin() { }
        public void Dispose() { }

        /// <summary>
        /// centerOrder is ignored: blocks always come in x, y, z order from minPos.
        /// </summary>
        public void WalkBlocks(BlockPos minPos, BlockPos maxPos, Action<Block, int, int, int> onBlock, bool centerOrder = false)
        {
            for (int x = minPos.X; x <= maxPos.X; x++)
                for (int y = minPos.Y; y <= maxPos.Y; y++)
                    for (int z = minPos.Z; z <= maxPos.Z; z++)
                        onBlock(world.GetBlock(x, y, z), x, y, z);
        }
    }

    /// <summary>A loaded sound: starting, stopping and fading it are logged.</summary>
    public class HostLoadedSound : ILoadedSound
    {
        private readonly ICoreAPI api;
        private readonly SoundParams param;
        public float Volume;

        public HostLoadedSound(ICoreAPI api, SoundParams param)
        {
            this.api = api;
            this.param = param;
            Volume = param.Volume;
            GameHost.Log(api, "sound", $"loaded {param.Location}{(param.ShouldLoop ? " (loop)" : "")}");
        }

        public bool IsPlaying { get; private set; }

        public void Start()
        {
            IsPlaying = true;
            GameHost.Log(api, "sound", $"start {param.Location} volume {Volume:0.##}");
        }

        public void Stop()
        {
            if (IsPlaying) GameHost.Log(api, "sound", $"stop {param.Location}");
            IsPlaying = false;
        }

        public void SetVolume(float volume) { Volume = volume; }

        /// <summary>
        /// The volume changes at once and onFaded runs before returning, ignoring duration, while
        /// the game fades over that time.
        /// </summary>
        public void FadeTo(float newVolume, float duration, Action<ILoadedSound> onFaded)
        {
            Volume = newVolume;
            onFaded?.Invoke(this);
        }

        public void Dispose() { IsPlaying = false; }
    }
}
