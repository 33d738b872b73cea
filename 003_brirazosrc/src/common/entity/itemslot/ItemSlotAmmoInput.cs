/*
 * An inventory slot that accepts only coal-type fuels and the mod's pellets. It checks the
 * incoming stack's collectible code against six items looked up by asset location on each call.
 */
using System;
using Vintagestory.API.Common;

namespace brirazo.src.common.entity.itemslot
{
    public class ItemSlotAmmoInput : ItemSlot
    {
        private InventoryGeneric machineinventory;

        public ItemSlotAmmoInput(InventoryGeneric inventory) : base(inventory)
        {
            machineinventory = inventory;
        }

        public override bool CanHold(ItemSlot slot)
        {
            // Each stack is built on every call only so its collectible code can be read. The
            // world lookups go through the owning inventory's Api, so that inventory must already
            // have its Api set.
            ItemStack itemCharcoal = new ItemStack(machineinventory.Api.World.GetItem(new AssetLocation("game:charcoal")), 1);
            ItemStack itemLignite = new ItemStack(machineinventory.Api.World.GetItem(new AssetLocation("game:ore-lignite")), 1);
            ItemStack itemBituminous = new ItemStack(machineinventory.Api.World.GetItem(new AssetLocation("game:ore-bituminouscoal")), 1);
            ItemStack itemAnthracite = new ItemStack(machineinventory.Api.World.GetItem(new AssetLocation("game:ore-anthracite")), 1);
            ItemStack itemCoke = new ItemStack(machineinventory.Api.World.GetItem(new AssetLocation("game:coke")), 1);
            ItemStack itemPellet = new ItemStack(machineinventory.Api.World.GetItem(new AssetLocation("brirazo:pellets")), 1);
            // Matching is by code alone, so any stack size or attributes pass. The source slot is
            // assumed to hold a stack, because Itemstack is dereferenced without a check.
            if (slot.Itemstack.Collectible.Code.Equals(itemCharcoal.Collectible.Code))
            {
                return true;
            }
            if (slot.Itemstack.Collectible.Code.Equals(itemLignite.Collectible.Code))
            {
                return true;
            }
            if (slot.Itemstack.Collectible.Code.Equals(itemBituminous.Collectible.Code))
            {
                return true;
            }
            if (slot.Itemstack.Collectible.Code.Equals(itemAnthracite.Collectible.Code))
            {
                return true;
            }
            if (slot.Itemstack.Collectible.Code.Equals(itemCoke.Collectible.Code))
            {
                return true;
            }
            if (slot.Itemstack.Collectible.Code.Equals(itemPellet.Collectible.Code))
            {
                return true;
            }
            // Any collectible outside the six codes is refused.
            return false;
        }
    }
}
