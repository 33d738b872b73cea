// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls: what a
// world offers beyond blocks and entities (sounds, particles, dropped items, a walk over a box of
// blocks) and what a block entity answers to.
using System;
using System.Text;
using Vintagestory.API.Client;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;

namespace Vintagestory.API.Common
{
    public partial interface IWorldAccessor
    {
        IClassRegistryAPI ClassRegistry { get; }
        ILogger Logger { get; }

        /// <summary>Drops a stack into the world as an item entity.</summary>
        Entity SpawnItemEntity(ItemStack itemstack, Vec3d position, Vec3d velocity = null);

        void PlaySoundAt(AssetLocation location, double posx, double posy, double posz, IPlayer dualCallByPlayer = null, bool randomizePitch = true, float range = 32, float volume = 1);
        void PlaySoundAt(AssetLocation location, Entity atEntity, IPlayer dualCallByPlayer = null, bool randomizePitch = true, float range = 32, float volume = 1);

        void SpawnParticles(float quantity, int color, Vec3d minPos, Vec3d maxPos, Vec3f minVelocity, Vec3f maxVelocity, float lifeLength, float gravityEffect, float scale = 1, EnumParticleModel model = EnumParticleModel.Quad, IPlayer dualCallByPlayer = null);

        ICachingBlockAccessor GetCachingBlockAccessor(bool synchronize, bool relight);
    }

    /// <summary>A block accessor for many reads in a row: Begin before a batch, Dispose when done.</summary>
    public interface ICachingBlockAccessor : IBlockAccessor, IDisposable
    {
        void Begin();
        /// <summary>Calls onBlock for every block from minPos to maxPos, both included.</summary>
        void WalkBlocks(BlockPos minPos, BlockPos maxPos, Action<Block, int, int, int> onBlock, bool centerOrder = false);
    }

    public interface IClassRegistryAPI
    {
        /// <summary>A new, not yet spawned entity of the type's class.</summary>
        Entity CreateEntity(EntityProperties entityType);
    }

    public partial interface ICoreAPI
    {
        /// <summary>The factory that rebuilds a seat of the given class from its saved tree.</summary>
        void RegisterMountable(string className, GetMountableDelegate mountableInstancer);
    }

    public partial class BlockEntity
    {
        public virtual void OnReceivedClientPacket(IPlayer fromPlayer, int packetid, byte[] data) { }
        public virtual void OnReceivedServerPacket(int packetid, byte[] data) { }
        public virtual void OnBlockBroken(IPlayer byPlayer = null) { }
        public virtual void OnBlockUnloaded() { }

        /// <summary>Adds the block's meshes; true means the block's default mesh is not wanted.</summary>
        public virtual bool OnTesselation(ITerrainMeshPool mesher, ITesselatorAPI tessThreadTesselator) => false;

        /// <summary>The lines the block-info HUD shows for this block; by default its behaviours' lines.</summary>
        public virtual void GetBlockInfo(IPlayer forPlayer, StringBuilder dsc)
        {
            foreach (var behavior in Behaviors) behavior.GetBlockInfo(forPlayer, dsc);
        }
    }

    public abstract partial class BlockEntityBehavior
    {
        public virtual void GetBlockInfo(IPlayer forPlayer, StringBuilder dsc) { }
    }
}
