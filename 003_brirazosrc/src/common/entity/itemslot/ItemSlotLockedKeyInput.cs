/*
 * An inventory slot that admits only ItemLockKey items and shows a circle icon while empty.
 */
using Vintagestory.API.Common;
using brirazo.src.common.item.wipdisabled;

namespace brirazo.src.common.entity.itemslot
{
    public class ItemSlotLockedKeyInput : ItemSlot
    {
        private InventoryGeneric machineinventory;
        public ItemSlotLockedKeyInput(InventoryGeneric inventory) : base(inventory)
        {
            machineinventory = inventory;
            this.BackgroundIcon = "wpCircle";
        }

        public override bool CanHold(ItemSlot slot)
        {
            // This is a type test, so subclasses of the key item also pass, and block stacks,
            // which have no Item, are refused.
            if (slot.Itemstack.Item is ItemLockKey)
            {
                return true;
            }
            return false;
        }
    }
}
