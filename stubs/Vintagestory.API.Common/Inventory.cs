// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Vintagestory.API.Common
{
    public partial class ItemSlot
    {
        public ItemStack Itemstack;
        public InventoryBase Inventory;

        public ItemSlot(InventoryBase inventory) { Inventory = inventory; }

        public bool Empty => Itemstack == null;
        public int StackSize => Itemstack?.StackSize ?? 0;

        /// <summary>
        /// Both checks always pass in this stub, whereas the game's slot asks its inventory and can
        /// refuse a stack.
        /// </summary>
        public virtual bool CanHold(ItemSlot sourceSlot) => true;
        public virtual bool CanTakeFrom(ItemSlot sourceSlot) => true;

        public virtual ItemStack TakeOut(int quantity)
        {
            if (Itemstack == null) return null;
            if (quantity >= Itemstack.StackSize)
            {
                var all = Itemstack;
                Itemstack = null;
                return all;
            }
            var part = Itemstack.Clone();
            part.StackSize = quantity;
            Itemstack.StackSize -= quantity;
            return part;
        }

        public virtual ItemStack TakeOutWhole() => TakeOut(StackSize);

        public virtual void MarkDirty()
        {
            Inventory?.DidModifyItemSlot(this);
        }

        public override string ToString() => Itemstack?.ToString() ?? "empty";
    }

    public abstract partial class InventoryBase : IEnumerable<ItemSlot>
    {
        public string InventoryID;
        public ICoreAPI Api;

        public event Action<int> SlotModified;

        protected InventoryBase(string inventoryID, ICoreAPI api) { InventoryID = inventoryID; Api = api; }

        public abstract int Count { get; }
        public abstract ItemSlot this[int slotId] { get; set; }

        public int GetSlotId(ItemSlot slot)
        {
            for (int i = 0; i < Count; i++) if (this[i] == slot) return i;
            return -1;
        }

        public virtual void DidModifyItemSlot(ItemSlot slot) => SlotModified?.Invoke(GetSlotId(slot));

        public IEnumerator<ItemSlot> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>An inventory of plain slots.</summary>
    public class InventoryGeneric : InventoryBase
    {
        protected ItemSlot[] slots;

        public InventoryGeneric(int quantitySlots, string invId, ICoreAPI api) : base(invId, api)
        {
            slots = new ItemSlot[quantitySlots];
            // Every slot here is a plain ItemSlot, whereas the game's generic inventory fills
            // itself with survival slots unless given its own slot factory.
            for (int i = 0; i < quantitySlots; i++) slots[i] = new ItemSlot(this);
        }

        public override int Count => slots.Length;
        public override ItemSlot this[int slotId] { get => slots[slotId]; set => slots[slotId] = value; }
    }

    public partial interface IPlayerInventoryManager
    {
        ItemSlot ActiveHotbarSlot { get; }
        int ActiveHotbarSlotNumber { get; set; }
        InventoryBase GetHotbarInventory();
    }
}
