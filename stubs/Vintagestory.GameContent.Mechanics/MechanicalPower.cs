// Stand-in of the game's API (Vintagestory.GameContent.Mechanics), written from this project's
// calls: blocks joined into a mechanical network that turns at one speed, and a source that turns it.
using System;
using Vintagestory.API.Common;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;

namespace Vintagestory.GameContent.Mechanics
{
    /// <summary>Connected power blocks; every member turns at Speed.</summary>
    public class MechanicalNetwork
    {
        public float Speed;
    }

    /// <summary>A block entity's part in a mechanical network.</summary>
    public abstract class BEBehaviorMPBase : BlockEntityBehavior
    {
        public MechanicalNetwork Network;

        protected BEBehaviorMPBase(BlockEntity blockentity) : base(blockentity) { }

        public virtual void JoinNetwork(MechanicalNetwork network) { Network = network; }
        public virtual void LeaveNetwork() { Network = null; }

        /// <summary>
        /// Once placed (on each side), the block joins the network of a power block beside it, or
        /// brings its own network to neighbours that have none; both must connect on that face.
        /// </summary>
        public override void Initialize(ICoreAPI api, JsonObject properties)
        {
            base.Initialize(api, properties);
            foreach (var face in BlockFacing.ALLFACES)
            {
                var neighbour = api.World.BlockAccessor.GetBlockEntity(Pos.AddCopy(face))?.GetBehavior<BEBehaviorMPBase>();
                if (neighbour == null || !ConnectsAt(face) || !neighbour.ConnectsAt(face.Opposite)) continue;
                if (Network == null && neighbour.Network != null) JoinNetwork(neighbour.Network);
                else if (Network != null && neighbour.Network == null) neighbour.JoinNetwork(Network);
            }
        }

        /// <summary>A block of a power class says where its connectors are; any other connects everywhere.</summary>
        public bool ConnectsAt(BlockFacing face) => Block is not BlockMPBase mp || mp.HasMechPowerConnectorAt(Api.World, Pos, face);
    }

    /// <summary>
    /// A power source ("MPRotor"): it turns a network of its own at the speed its properties give
    /// for the block's "speed" variant ("speeds": {"slow": 0.1, ...}), or at "speed".
    /// </summary>
    public class BEBehaviorMPRotor : BEBehaviorMPBase
    {
        public BEBehaviorMPRotor(BlockEntity blockentity) : base(blockentity) { }

        public override void Initialize(ICoreAPI api, JsonObject properties)
        {
            float speed = properties?["speed"].AsFloat(0) ?? 0;
            if (Block.Variant.TryGetValue("speed", out var state) && properties?["speeds"][state].Exists == true) speed = properties["speeds"][state].AsFloat(0);
            Network = new MechanicalNetwork { Speed = speed };
            base.Initialize(api, properties);
        }

        public override void OnBlockRemoved() => Network.Speed = 0;
    }

    /// <summary>A block that takes power ("MPConsumer"): it turns at its network's speed.</summary>
    public class BEBehaviorMPConsumer : BEBehaviorMPBase
    {
        public Action OnConnected;
        public Action OnDisconnected;

        public BEBehaviorMPConsumer(BlockEntity blockentity) : base(blockentity) { }

        public float TrueSpeed => Network?.Speed ?? 0;

        public override void JoinNetwork(MechanicalNetwork network)
        {
            base.JoinNetwork(network);
            OnConnected?.Invoke();
        }

        public override void LeaveNetwork()
        {
            base.LeaveNetwork();
            OnDisconnected?.Invoke();
        }

        public override void OnBlockRemoved() => LeaveNetwork();
    }

    /// <summary>A block with mechanical power connectors.</summary>
    public abstract class BlockMPBase : Block
    {
        public abstract void DidConnectAt(IWorldAccessor world, BlockPos pos, BlockFacing face);
        public abstract bool HasMechPowerConnectorAt(IWorldAccessor world, BlockPos pos, BlockFacing face);

        /// <summary>Joins the network of the power block on that face, if it has one and both sides connect there.</summary>
        public bool tryConnect(IWorldAccessor world, IPlayer byPlayer, BlockPos pos, BlockFacing face)
        {
            var own = world.BlockAccessor.GetBlockEntity(pos)?.GetBehavior<BEBehaviorMPBase>();
            var neighbour = world.BlockAccessor.GetBlockEntity(pos.AddCopy(face))?.GetBehavior<BEBehaviorMPBase>();
            if (own == null || neighbour?.Network == null || !HasMechPowerConnectorAt(world, pos, face)) return false;
            own.JoinNetwork(neighbour.Network);
            DidConnectAt(world, pos, face);
            return true;
        }
    }
}
