// Stand-in of the game's content (Vintagestory.GameContent), written from this project's calls:
// the game's own blocks, block entities and behaviours that the smoke meets.
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;

namespace Vintagestory.GameContent
{
    /// <summary>The generic block entity that only carries behaviours.</summary>
    public class BlockEntityGeneric : BlockEntity
    {
    }

    /// <summary>A fire: burns from placement until put out, then the block goes.</summary>
    public class BEBehaviorBurning : BlockEntityBehavior
    {
        public BEBehaviorBurning(BlockEntity blockentity) : base(blockentity) { }

        public bool IsBurning { get; private set; } = true;

        public float GetTemperature() => IsBurning ? 1100 : 20;

        public void KillFire(bool consumeFuel)
        {
            if (!IsBurning) return;
            IsBurning = false;
            Host.GameHost.Log(Api, "sound", $"fire at {Pos} goes out");
            if (Api.Side == EnumAppSide.Server) Api.World.BlockAccessor.SetBlock(0, Pos);
        }
    }

    public class BlockTorchHolder : Block
    {
        public bool Empty => Variant.TryGetValue("state", out var state) && state == "empty";
    }

    public class BlockEntityTorchHolder : BlockEntity
    {
    }

    public class EntityBehaviorBreathe : EntityBehavior
    {
        public EntityBehaviorBreathe(Entity entity) : base(entity) { }

        public bool HasAir { get; set; } = true;

        public override string PropertyName() => "breathe";
    }
}
