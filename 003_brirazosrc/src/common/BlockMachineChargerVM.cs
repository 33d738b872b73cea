/*
 * Block class for the charger that joins the mechanical power network. After a successful
 * placement it tries to connect on each of the six faces, and it reports a power connector on
 * every face, so a neighbor can attach from any side. Its held-item tooltip is built from language
 * keys derived from the item code, and its placed-block help puts its own interaction list in
 * front of the base help.
 */
using System;
using System.Text;
using System.Linq;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Config;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;
using Vintagestory.API.Util;
using Vintagestory.GameContent;
using Vintagestory.GameContent.Mechanics;
namespace brirazo.src.common
{
    public class BlockMachineChargerVM : BlockMPBase
    {
        public static string NAME { get; } = "BlockMachineChargerVM";

        WorldInteraction[]? interactions;

        public BlockMachineChargerVM() { }


        public override bool TryPlaceBlock(IWorldAccessor world, IPlayer byPlayer, ItemStack itemstack, BlockSelection blockSel, ref string failureCode)
        {
            bool result = base.TryPlaceBlock(world, byPlayer, itemstack, blockSel, ref failureCode);
            // A failed placement returns early, so no connection is attempted for a block that was
            // never placed.
            if (!result) return result;
            // The six faces are tried one by one so that a mechanical power neighbor on any side
            // can join the network as soon as the block is placed.
            tryConnect(world, byPlayer, blockSel.Position, BlockFacing.UP);
            tryConnect(world, byPlayer, blockSel.Position, BlockFacing.DOWN);
            tryConnect(world, byPlayer, blockSel.Position, BlockFacing.NORTH);
            tryConnect(world, byPlayer, blockSel.Position, BlockFacing.SOUTH);
            tryConnect(world, byPlayer, blockSel.Position, BlockFacing.WEST);
            tryConnect(world, byPlayer, blockSel.Position, BlockFacing.EAST);
            return result;
        }
        public override bool DoParticalSelection(IWorldAccessor world, BlockPos pos)
        {
            return true;
        }

        public override void DidConnectAt(IWorldAccessor world, BlockPos pos, BlockFacing face)
        {
        }

        /// <summary>
        /// Returns true for every face, so connections are accepted from all six directions.
        /// </summary>
        public override bool HasMechPowerConnectorAt(IWorldAccessor world, BlockPos pos, BlockFacing face)
        {
            return true;
        }


        public override void OnBlockBroken(IWorldAccessor world, BlockPos pos, IPlayer byPlayer, float dropQuantityMultiplier = 1f)
        {
            base.OnBlockBroken(world, pos, byPlayer, dropQuantityMultiplier);
        }

        public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo)
        {
            // The key comes from the first part of the item's code, so a first part of "abc" reads
            // "brirazo:tooltip-item-abc-1" and "-2", followed by a blank line and then the base
            // tooltip.
            String itemEmptyTextCode = "brirazo:tooltip-item-" + inSlot.Itemstack.Collectible.FirstCodePart();
            dsc.AppendLine(Lang.Get(itemEmptyTextCode + "-1"));
            dsc.AppendLine(Lang.Get(itemEmptyTextCode + "-2"));
            dsc.AppendLine(Lang.Get(" "));// Empty space
            base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
        }

        public override WorldInteraction[] GetHeldInteractionHelp(ItemSlot inSlot)
        {
            return new WorldInteraction[0];
        }

        public override void OnLoaded(ICoreAPI api)
        {
            base.OnLoaded(api);
        }



        public override WorldInteraction[] GetPlacedBlockInteractionHelp(IWorldAccessor world, BlockSelection selection, IPlayer forPlayer)
        {
            // A null interactions array is treated as empty, so in that case the result is just
            // the base help.
            return (interactions ?? Array.Empty<WorldInteraction>()).Append(base.GetPlacedBlockInteractionHelp(world, selection, forPlayer));
        }

        public override bool OnBlockInteractStart(IWorldAccessor world, IPlayer byPlayer, BlockSelection blockSel)
        {
            return base.OnBlockInteractStart(world, byPlayer, blockSel);
        }
    }
}
