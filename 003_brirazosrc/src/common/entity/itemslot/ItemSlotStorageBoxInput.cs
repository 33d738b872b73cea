/*
 * An inventory slot that accepts storage-like blocks. It decides by the block's type, then makes
 * one exact-code exception in each direction: the wooden cage is admitted and the east-facing
 * trunk is refused. Reference stacks are built from world block lookups on every call, so the
 * owning inventory's Api must be available.
 */
using System;
using Vintagestory.API.Common;
using Vintagestory.GameContent;

namespace brirazo.src.common.entity.itemslot
{
    public class ItemSlotStorageBoxInput : ItemSlot
    {
        private InventoryGeneric machineinventory;
        public ItemSlotStorageBoxInput(InventoryGeneric inventory) : base(inventory)
        {
            machineinventory = inventory;
            this.BackgroundIcon = "basket";
        }

        public override bool CanHold(ItemSlot slot)
        {
            // Only the north-facing wooden cage code is listed. Other cage orientations pass only
            // if their block satisfies one of the type tests below.
            ItemStack itemCage = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:cage-wooden-north")), 1);
            // This exact trunk code is later used to refuse a stack that would otherwise pass.
            ItemStack itemTrunk = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:trunk-east")), 1);
            ItemStack itemCrate = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:crate")), 1);
            ItemStack itemChest = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:chest-east")), 1);
            ItemStack itemLabel = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:labeledchest-east")), 1);
            ItemStack itemBasket = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:stationarybasket-east")), 1);
            ItemStack itemVessel = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:storagevessel-ashforest")), 1);
            ItemStack itemVessel1 = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:storagevessel-chthonic")), 1);
            ItemStack itemVessel2 = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:storagevessel-copper")), 1);
            ItemStack itemVessel3 = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:storagevessel-earthen")), 1);
            ItemStack itemVessel4 = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:storagevessel-rain")), 1);
            ItemStack itemVessel5 = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:storagevessel-burned")), 1);
            ItemStack itemVessel6 = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:storagevessel-cowrie")), 1);
            ItemStack itemVessel7 = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:storagevessel-rime")), 1);
            ItemStack itemVessel8 = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:storagevessel-oxblood")), 1);
            ItemStack itemVessel9 = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:storagevessel-loam")), 1);
            ItemStack itemVessel10 = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:storagevessel-undergrowth")), 1);
            ItemStack itemVessel11 = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:storagevessel-beehive")), 1);
            ItemStack itemVessel12 = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:storagevessel-harvest")), 1);
            ItemStack itemVessel13 = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:storagevessel-honeydew")), 1);
            ItemStack itemVessel14 = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:storagevessel-rutile")), 1);
            ItemStack itemVessel15 = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:storagevessel-seasalt")), 1);
            ItemStack itemVessel16 = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:storagevessel-springflowers")), 1);
            ItemStack itemVessel17 = new ItemStack(machineinventory.Api.World.GetBlock(new AssetLocation("game:storagevessel-volcanic")), 1);
            // The type tests use "is", so subclasses of each block class are also accepted. An
            // item stack has no Block, so it can only get through on the cage code comparison.
            if (
                ((slot.Itemstack.Block is BlockGenericTypedContainer)) ||
                ((slot.Itemstack.Block is BlockContainer)) ||
                ((slot.Itemstack.Block is BlockTrough)) ||
                ((slot.Itemstack.Block is BlockFruitPress)) ||
                ((slot.Itemstack.Block is BlockQuern)) ||
                (slot.Itemstack.Collectible.Code.Equals(itemCage.Collectible.Code))
                )
            {
                // The trunk check runs after the acceptance test. So even if the east-facing trunk
                // matches a container type above, it is still refused. Other trunk codes are not
                // affected by this check.
                if (slot.Itemstack.Collectible.Code.Equals(itemTrunk.Collectible.Code))
                {
                    return false;
                }
                return true;
            }
            // Anything that matches no listed type and is not the cage is refused.
            return false;
        }
    }
}
