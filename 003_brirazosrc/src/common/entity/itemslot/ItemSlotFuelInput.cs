/*
 * An inventory slot that accepts only the mod's pellets and draws a teal background.
 */
using System;
using Vintagestory.API.Common;

namespace brirazo.src.common.entity.itemslot
{
    public class ItemSlotFuelInput : ItemSlot
    {
        private InventoryGeneric machineinventory;
        public EntityMachineComplete EntityMachineCompleteCore;

        public ItemSlotFuelInput(InventoryGeneric inventory) : base(inventory)
        {
            machineinventory = inventory;
            this.HexBackgroundColor = "#1cfabe";
        }

        public override bool CanHold(ItemSlot slot)
        {
            // The pellet stack is created on each call only to read its collectible code. Any
            // pellet stack passes regardless of size or attributes.
            ItemStack itemPellet = new ItemStack(machineinventory.Api.World.GetItem(new AssetLocation("brirazo:pellets")), 1);
            if (slot.Itemstack.Collectible.Code.Equals(itemPellet.Collectible.Code))
            {
                return true;
            }

            return false;
        }
    }
}
