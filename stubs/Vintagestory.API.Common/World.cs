// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls.
using System;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;

namespace Vintagestory.API.Common
{
    public partial interface IWorldAccessor
    {
        /// <summary>
        /// Covers only part of the game's IWorldAccessor and IBlockAccessor. The game's interfaces
        /// declare many more members, such as block marking and exchange calls on the block
        /// accessor.
        /// </summary>
        EnumAppSide Side { get; }
        ICoreAPI Api { get; }
        Random Rand { get; }
        long ElapsedMilliseconds { get; }
        IBlockAccessor BlockAccessor { get; }
        IPlayer[] AllOnlinePlayers { get; }

        IPlayer PlayerByUid(string playerUid);
        Item GetItem(AssetLocation itemCode);
        Block GetBlock(AssetLocation blockCode);
        Block GetBlock(int blockId);
        EntityProperties GetEntityType(AssetLocation entityCode);

        Entity GetEntityById(long entityId);
        void SpawnEntity(Entity entity);
        void DespawnEntity(Entity entity, EntityDespawnData reason);
        Entity[] GetEntitiesAround(Vec3d position, float horRange, float vertRange, ActionConsumable<Entity> matches = null);
        Entity GetNearestEntity(Vec3d position, float horRange, float vertRange, ActionConsumable<Entity> matches = null);

        void SpawnParticles(IParticlePropertiesProvider particlePropertiesProvider, IPlayer dualCallByPlayer = null);

        long RegisterGameTickListener(Action<float> onGameTick, int millisecondInterval, int initialDelayOffsetMs = 0);
        long RegisterCallback(Action<float> onDelayedCallback, int millisecondDelay);
        void UnregisterGameTickListener(long listenerId);
        void UnregisterCallback(long listenerId);
    }

    public partial interface IBlockAccessor
    {
        Block GetBlock(BlockPos pos);
        Block GetBlock(int x, int y, int z);
        void SetBlock(int blockId, BlockPos pos);
        BlockEntity GetBlockEntity(BlockPos pos);
        T GetBlockEntity<T>(BlockPos pos) where T : BlockEntity;
        IWorldChunk GetChunkAtBlockPos(BlockPos pos);
        IWorldChunk GetChunk(int chunkX, int chunkY, int chunkZ);
        ClimateCondition GetClimateAt(BlockPos pos, EnumGetClimateMode mode = EnumGetClimateMode.NowValues);
        int GetDistanceToRainFall(BlockPos pos, int horizontalSearchWidth = 4, int verticalSearchWidth = 1);
        Vec3d GetWindSpeedAt(BlockPos pos);
    }
}
