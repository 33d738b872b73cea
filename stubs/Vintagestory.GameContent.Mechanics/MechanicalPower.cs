// Stand-in of the game's API (Vintagestory.GameContent.Mechanics), written from this project's
// calls: blocks joined into a mechanical network that turns at one speed.
using System;
using Vintagestory.API.Common;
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
