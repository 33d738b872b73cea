/*
 * An inventory slot that accepts lantern blocks and anything whose code path names a wooden
 * lantern.
 */
using System;
using System.Linq;
using Vintagestory.API.Common;
using Vintagestory.GameContent;

namespace brirazo.src.common.entity.itemslot
{
    public class ItemSlotLightInput : ItemSlot
    {
        private InventoryGeneric machineinventory;
        public ItemSlotLightInput(InventoryGeneric inventory) : base(inventory)
        {
            machineinventory = inventory;
        }

        public override bool CanHold(ItemSlot slot)
        {
            // Any BlockLantern passes by type. Other collectibles pass when the substring
            // "woodlantern" appears anywhere in their code path, so every variant of that code
            // matches.
            if ((slot.Itemstack.Block is BlockLantern) || (slot.Itemstack.Collectible.Code.Path.Contains("woodlantern")))
            {
                return true;
            }
            return false;
        }
    }
}
