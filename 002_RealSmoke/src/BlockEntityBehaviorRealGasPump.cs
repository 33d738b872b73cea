/*
 * Moves gas entities from the block below the pump into the block above it, once per second on the
 * server. Initialize registers the tick only for a server API. OnGameTick skips when the mod is
 * disabled or the chunk is not fully loaded, and otherwise calls PumpGas.
 */
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;

namespace RealSmoke;

public class BlockEntityBehaviorRealGasPump : BlockEntityBehavior
{
    public BlockEntityBehaviorRealGasPump(BlockEntity blockentity) : base(blockentity)
    {
    }

    public override void Initialize(ICoreAPI api, JsonObject properties)
    {
        base.Initialize(api, properties);

        if (!(api is ICoreServerAPI sapi)) return;

        _ba = sapi.World.BlockAccessor;
        _sapi = sapi;
        // The static counter gives successive pumps tick offsets of 0, 1, 2 ms and so on, wrapping
        // at 1000, which spreads their ticks over the second.
        Blockentity.RegisterGameTickListener(OnGameTick, 1000, globalTickOffset++ % 1000);
    }

    private static int globalTickOffset;
    private const int TICK_FREQ = 1;
    private IBlockAccessor _ba;
    private ICoreServerAPI _sapi;

    public void OnGameTick(float deltaTime)
    {
        if (!Config.RealSmokeConfig.Instance.Enabled) return;
        if (!_sapi.World.IsFullyLoadedChunk(Pos)) return;
        PumpGas();
    }

    public void PumpGas()
    {
        Vec3d offset = new Vec3d(0.5, 0.5, 0.5);
        Vec3d around = Pos.DownCopy().ToVec3d() + offset;
        Entity[] entities = _sapi.World.GetEntitiesAround(around, 0.5f, 0.5f,
            (e) => e is EntityGasBase);

        if (entities.Length == 0) return;

        BlockPos abovePos = Pos.UpCopy();
        // Pumping needs an air block above that holds no gas yet; otherwise all gas below stays
        // where it is.
        if (_ba.GetBlock(abovePos).Code?.Path != "air") return;

        Vec3d abovePosVec = abovePos.ToVec3d() + offset;

        var gasAbove = _sapi.World.GetNearestEntity(abovePosVec, 0.5f, 0.5f,
            (e) => e is EntityGasBase);

        if (gasAbove != null) return;

        foreach (var entity in entities)
        {
            // Each gas lands within 0.25 of the upper block's centre on X and Z, and between that
            // block's bottom and its middle on Y (an offset of 0 to 0.5).
            Vec3d pos = Pos.UpCopy().ToVec3d();
            pos.X += (_sapi.World.Rand.NextDouble() - 0.5) * 0.5 + 0.5;
            pos.Y += _sapi.World.Rand.NextDouble() * 0.5 - 0.5 + 0.5;
            pos.Z += (_sapi.World.Rand.NextDouble() - 0.5) * 0.5 + 0.5;
            
            entity.ServerPos = new EntityPos().SetFrom(pos);
        }
    }
}
