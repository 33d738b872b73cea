// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls: moving
// stacks between slots, saving an inventory into a tree, and the packets a client sends when it
// clicks a slot of an inventory the server keeps.
using System;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;

namespace Vintagestory.API.Common
{
    public interface IInventory
    {
        string InventoryID { get; }
        int Count { get; }
        ItemSlot this[int slotId] { get; set; }
    }

    /// <summary>One move of stacks between slots: how much was asked for and how much moved.</summary>
    public class ItemStackMoveOperation
    {
        public IWorldAccessor World;
        public IPlayer ActingPlayer;
        /// <summary>0 asks for the whole stack.</summary>
        public int RequestedQuantity;
        public int MovedQuantity;

        public ItemStackMoveOperation(IWorldAccessor world, int requestedQuantity = 0)
        {
            World = world;
            RequestedQuantity = requestedQuantity;
        }
    }

    public partial class ItemSlot
    {
        /// <summary>A tint the dialog draws the empty slot with, "#rrggbb".</summary>
        public string HexBackgroundColor;
        /// <summary>The icon the dialog draws in the empty slot.</summary>
        public string BackgroundIcon;

        /// <summary>
        /// A click on this slot with sourceSlot's stack in hand: an empty hand takes this slot's
        /// stack, a stack goes into an empty slot or onto the same kind, and anything else swaps.
        /// CanHold decides whether the hand's stack may go in.
        /// </summary>
        public virtual void ActivateSlot(ItemSlot sourceSlot, ref ItemStackMoveOperation op)
        {
            if (Empty && sourceSlot.Empty) return;
            if (sourceSlot.Empty)
            {
                op.MovedQuantity = StackSize;
                sourceSlot.Itemstack = TakeOutWhole();
            }
            else if (!CanHold(sourceSlot))
            {
                return;
            }
            else if (Empty || Itemstack.Collectible == sourceSlot.Itemstack.Collectible)
            {
                int room = Empty ? sourceSlot.Itemstack.Collectible.MaxStackSize : Itemstack.Collectible.MaxStackSize - StackSize;
                int wanted = op.RequestedQuantity > 0 ? op.RequestedQuantity : sourceSlot.StackSize;
                int moved = Math.Min(room, wanted);
                if (moved <= 0) return;
                var part = sourceSlot.TakeOut(moved);
                if (Empty) Itemstack = part;
                else Itemstack.StackSize += moved;
                op.MovedQuantity = moved;
            }
            else
            {
                (Itemstack, sourceSlot.Itemstack) = (sourceSlot.Itemstack, Itemstack);
                op.MovedQuantity = StackSize;
            }
            MarkDirty();
            sourceSlot.MarkDirty();
        }
    }

    public abstract partial class InventoryBase : IInventory
    {
        private InventoryNetworkUtil invNetworkUtil;

        string IInventory.InventoryID => InventoryID;

        /// <summary>Handles the slot clicks a client sends for this inventory.</summary>
        public InventoryNetworkUtil InvNetworkUtil => invNetworkUtil ??= new InventoryNetworkUtil(this);

        /// <summary>Gives the inventory its id and api once its owner knows them; its side then knows it by that id.</summary>
        public virtual void LateInitialize(string inventoryID, ICoreAPI api)
        {
            InventoryID = inventoryID;
            Api = api;
            if (api is Host.SideApi side) side.Inventories[inventoryID] = this;
        }

        /// <summary>
        /// Marks the slot to be sent to the players who have the inventory open; it raises no
        /// SlotModified (a handler of that event calls it). The host sends open inventories on
        /// each sync, so there is nothing to keep.
        /// </summary>
        public void MarkSlotDirty(int slotId) { }

        /// <summary>Writes every slot's stack under "slots", keyed by slot number.</summary>
        public virtual void ToTreeAttributes(ITreeAttribute tree)
        {
            var slotsTree = new TreeAttribute();
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Itemstack != null) slotsTree.SetItemstack(i.ToString(), this[i].Itemstack.Clone());
            }
            tree.SetInt("qslots", Count);
            tree.SetAttribute("slots", slotsTree);
        }

        public virtual void FromTreeAttributes(ITreeAttribute tree)
        {
            var slotsTree = tree.GetTreeAttribute("slots");
            for (int i = 0; i < Count; i++)
            {
                this[i].Itemstack = slotsTree?.GetItemstack(i.ToString())?.Clone();
            }
        }

        /// <summary>Drops every stack into the world at the position and empties the slots.</summary>
        public virtual void DropAll(Vec3d pos)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Empty) continue;
                Api.World.SpawnItemEntity(this[i].TakeOutWhole(), pos);
                MarkSlotDirty(i);
            }
        }
    }

    /// <summary>A client's packet about an inventory: its id and data.</summary>
    public class InventoryPacket
    {
        public int PacketId;
        public byte[] Data;
    }

    /// <summary>
    /// Turns slot clicks into packets on the client and applies them to the server's copy of the
    /// inventory. The one packet there is says: activate this slot with the player's held stack.
    /// </summary>
    public class InventoryNetworkUtil
    {
        public const int ActivateSlotPacketId = 1;
        private readonly InventoryBase inventory;

        public InventoryNetworkUtil(InventoryBase inventory) { this.inventory = inventory; }

        public InventoryPacket GetActivateSlotPacket(int slotId) => new InventoryPacket { PacketId = ActivateSlotPacketId, Data = BitConverter.GetBytes(slotId) };

        public void HandleClientPacket(IPlayer fromPlayer, int packetId, byte[] data)
        {
            if (packetId != ActivateSlotPacketId || data == null || data.Length < 4) return;
            int slotId = BitConverter.ToInt32(data, 0);
            if (slotId < 0 || slotId >= inventory.Count) return;
            var op = new ItemStackMoveOperation(inventory.Api?.World) { ActingPlayer = fromPlayer };
            inventory[slotId].ActivateSlot(fromPlayer.InventoryManager.ActiveHotbarSlot, ref op);
        }
    }

    public partial interface IPlayerInventoryManager
    {
        /// <summary>Marks the inventory open for the player; the result is the packet that tells the server.</summary>
        object OpenInventory(IInventory inventory);
        object CloseInventory(IInventory inventory);
    }
}
