// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls.
using System.Collections.Generic;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;

namespace Vintagestory.API.Common
{
    /// <summary>A block type placed in the world's sparse map; air has id 0.</summary>
    public partial class Block : CollectibleObject
    {
        public int BlockId => Id;
        public string EntityClass;
        /// <summary>The block-entity behaviour entries of the type ("name" and "properties").</summary>
        public List<JsonObject> BlockEntityBehaviors = new List<JsonObject>();
        public bool AllSidesOpaque = true;
        /// <summary>Solid blocks stop entities; air and other non-solid blocks do not.</summary>
        public bool IsSolid = true;

        public override EnumItemClass ItemClass => EnumItemClass.Block;

        /// <summary>
        /// Empty in this stub, while the game's Block spawns the block entity named by EntityClass
        /// at the new position.
        /// </summary>
        public virtual void OnBlockPlaced(IWorldAccessor world, BlockPos blockPos, ItemStack byItemStack = null) { }
        /// <summary>
        /// Empty in this stub, while the game's Block tells the block entity at the position and
        /// removes it.
        /// </summary>
        public virtual void OnBlockRemoved(IWorldAccessor world, BlockPos pos) { }
    }

    /// <summary>The data and logic kept at one placed block.</summary>
    public partial class BlockEntity
    {
        public ICoreAPI Api;
        public BlockPos Pos;
        public Block Block;
        public List<BlockEntityBehavior> Behaviors = new List<BlockEntityBehavior>();
        public readonly List<long> TickHandlers = new List<long>();

        /// <summary>Makes the behaviours the block type lists; the host calls it before Initialize.</summary>
        public virtual void CreateBehaviors(Block block, IWorldAccessor worldForResolve)
        {
            foreach (var entry in block.BlockEntityBehaviors)
            {
                var behavior = Host.GameHost.Current.Registry.CreateBlockEntityBehavior(entry["name"].AsString(), this);
                if (behavior == null) continue;
                behavior.properties = entry["properties"];
                Behaviors.Add(behavior);
            }
        }

        public virtual void Initialize(ICoreAPI api)
        {
            Api = api;
            foreach (var behavior in Behaviors) behavior.Initialize(api, behavior.properties);
        }

        public T GetBehavior<T>() where T : class
        {
            foreach (var b in Behaviors) if (b is T t) return t;
            return null;
        }

        public virtual long RegisterGameTickListener(System.Action<float> onGameTick, int millisecondInterval, int initialDelayOffsetMs = 0)
        {
            long id = Api.Event.RegisterGameTickListener(onGameTick, millisecondInterval, initialDelayOffsetMs);
            TickHandlers.Add(id);
            return id;
        }

        public virtual void UnregisterGameTickListener(long listenerId)
        {
            Api.Event.UnregisterGameTickListener(listenerId);
            TickHandlers.Remove(listenerId);
        }

        public virtual void OnBlockRemoved()
        {
            foreach (var id in TickHandlers) Api.Event.UnregisterGameTickListener(id);
            TickHandlers.Clear();
            foreach (var b in Behaviors) b.OnBlockRemoved();
        }

        /// <summary>
        /// Does nothing in this stub, while the game's MarkDirty has the block accessor send the
        /// block entity again.
        /// </summary>
        public virtual void MarkDirty(bool redrawOnClient = false, IPlayer skipPlayer = null) { }

        /// <summary>
        /// Writes nothing in this stub, while the game's BlockEntity saves its position, block code
        /// and behaviours here.
        /// </summary>
        public virtual void ToTreeAttributes(ITreeAttribute tree) { }
        public virtual void FromTreeAttributes(ITreeAttribute tree, IWorldAccessor worldAccessForResolve) { }
    }

    public abstract partial class BlockEntityBehavior
    {
        public BlockEntity Blockentity;
        public ICoreAPI Api;
        public JsonObject properties;

        public BlockEntityBehavior(BlockEntity blockentity) { Blockentity = blockentity; }

        public BlockPos Pos => Blockentity.Pos;
        public Block Block => Blockentity.Block;

        public virtual void Initialize(ICoreAPI api, JsonObject properties)
        {
            Api = api;
            this.properties = properties;
        }

        public virtual void OnBlockRemoved() { }
    }
}
