/*
 * An inventory slot that admits only stacks whose item is an ItemTemporalAssembly. The
 * ActivateSlot override just defers to the base behaviour.
 */
using Vintagestory.API.Common;
using brirazo.src.common.item.wipdisabled;

namespace brirazo.src.common.entity.itemslot
{
    public class ItemSlotAssemblyInput : ItemSlot
    {
        private InventoryGeneric machineinventory;
        public ItemSlotAssemblyInput(InventoryGeneric inventory) : base(inventory)
        {
            machineinventory = inventory;
        }

        public override bool CanHold(ItemSlot slot)
        {
            // This is a type test, so subclasses are accepted too. A block stack has no Item and
            // is refused.
            if (slot.Itemstack.Item is ItemTemporalAssembly)
            {
                return true;
            }
            return false;
        }

        public override void ActivateSlot(ItemSlot sourceSlot, ref ItemStackMoveOperation op)
        {
            base.ActivateSlot(sourceSlot, ref op);
        }
    }
}
