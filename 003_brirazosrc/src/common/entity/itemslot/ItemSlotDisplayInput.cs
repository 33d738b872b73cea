/*
 * A plain item slot that adds no rules beyond the base ItemSlot.
 */
using Vintagestory.API.Common;

namespace brirazo.src.common.entity.itemslot
{
    public class ItemSlotDisplayInput : ItemSlot
    {
        public ItemSlotDisplayInput(InventoryGeneric inventory) : base(inventory)
        {

        }
    }
}
