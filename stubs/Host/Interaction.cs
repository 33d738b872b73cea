// Stand-in of the game's host machinery, written from this project's calls: the player's right
// and left clicks with the held item on an entity or a block, on both sides, and a click on a
// dialog's element (a button or a slot) or its title bar's close button.
using System;
using System.Collections.Generic;
using System.Linq;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;

namespace Host
{
    public partial class GameHost
    {
        private class Press
        {
            public EntityPlayer Player;
            public ItemSlot Slot;
            public BlockSelection BlockSel;
            public EntitySelection EntitySel;
            public bool Held;
        }

        /// <summary>What the player aims at on each side: the entity (with one of its selection boxes, hit in the middle, relative to the entity) or the block.</summary>
        private List<Press> Aim(long entityId, int selectionBox, BlockPos blockPos, bool sneak)
        {
            var presses = new List<Press>();
            foreach (var (side, player) in new (SideApi, HostPlayer)[] { (Client, ClientPlayer), (Server, ServerPlayer) })
            {
                var entity = entityId > 0 ? side.HostWorld.GetEntityById(entityId) : null;
                var press = new Press
                {
                    Player = player.Entity,
                    Slot = player.InventoryManager.ActiveHotbarSlot,
                    EntitySel = entity == null ? null : new EntitySelection { Entity = entity, SelectionBoxIndex = selectionBox, HitPosition = new Vec3d(0, entity.SelectionBox.Y2 / 2, 0) },
                    BlockSel = blockPos == null ? null : new BlockSelection { Position = blockPos, HitPosition = blockPos.ToVec3d().Add(0.5, 1, 0.5) },
                };
                press.Player.EntitySelection = press.EntitySel;
                press.Player.Controls.Sneak = sneak;
                presses.Add(press);
            }
            return presses;
        }

        private void Release(List<Press> presses)
        {
            foreach (var press in presses) press.Player.Controls.Sneak = false;
            Sync();
        }

        /// <summary>
        /// A right click held for the seconds: the held item's use starts on the client, then on the
        /// server; an item that does not take it passes the click to the entity or the block. While
        /// held, the world goes on and the use steps each tick until it says stop; then it stops.
        /// A player sitting on a seat who sneaks and right clicks gets off instead.
        /// </summary>
        public void Use(long entityId, int selectionBox, BlockPos blockPos, bool sneak, float seconds)
        {
            var presses = Aim(entityId, selectionBox, blockPos, sneak);
            if (sneak && presses.Any(p => p.Player.MountedOn != null))
            {
                foreach (var press in presses) press.Player.TryUnmount();
                Release(presses);
                return;
            }
            foreach (var press in presses)
            {
                var handling = EnumHandHandling.NotHandled;
                press.Slot.Itemstack?.Collectible.OnHeldInteractStart(press.Slot, press.Player, press.BlockSel, press.EntitySel, true, ref handling);
                press.Held = handling != EnumHandHandling.NotHandled;
                if (press.Held) continue;
                if (press.EntitySel?.Entity != null) press.EntitySel.Entity.OnInteract(press.Player, press.Slot, press.EntitySel.HitPosition, EnumInteractMode.Interact);
                else if (press.BlockSel != null) press.Player.World.BlockAccessor.GetBlock(press.BlockSel.Position).OnBlockInteractStart(press.Player.World, press.Player.Player, press.BlockSel);
            }
            float used = 0;
            var stepping = presses.Where(p => p.Held).ToList();
            while (stepping.Count > 0 && used < seconds - 0.001f)
            {
                Tick(TickMs / 1000f);
                used += TickMs / 1000f;
                stepping.RemoveAll(p => p.Slot.Itemstack == null || !p.Slot.Itemstack.Collectible.OnHeldInteractStep(used, p.Slot, p.Player, p.BlockSel, p.EntitySel));
            }
            foreach (var press in presses.Where(p => p.Held && p.Slot.Itemstack != null))
                press.Slot.Itemstack.Collectible.OnHeldInteractStop(used, press.Slot, press.Player, press.BlockSel, press.EntitySel);
            Release(presses);
        }

        /// <summary>A left click on an entity: the held item's attack, else the entity is hit.</summary>
        public void Attack(long entityId, int selectionBox)
        {
            var presses = Aim(entityId, selectionBox, null, false);
            foreach (var press in presses)
            {
                var handling = EnumHandHandling.NotHandled;
                press.Slot.Itemstack?.Collectible.OnHeldAttackStart(press.Slot, press.Player, null, press.EntitySel, ref handling);
                press.Held = handling != EnumHandHandling.NotHandled;
                if (press.Held) press.Slot.Itemstack.Collectible.OnHeldAttackStop(0, press.Slot, press.Player, null, press.EntitySel);
                else press.EntitySel?.Entity.OnInteract(press.Player, press.Slot, press.EntitySel.HitPosition, EnumInteractMode.Attack);
            }
            Release(presses);
        }

        /// <summary>
        /// Presses the element with that key in an open dialog: a button, or the slot at that place
        /// of a slot grid; false when there is none. "composer/key" looks only in the composer with
        /// that key, where several composers hold elements of the same key.
        /// </summary>
        public bool Click(string key, int slotIndex = 0)
        {
            string composerKey = key.Contains('/') ? key.Substring(0, key.IndexOf('/')) : null;
            key = key.Substring(key.IndexOf('/') + 1);
            foreach (var dialog in Client.HostGui.OpenedGuis.ToArray())
                foreach (var kv in dialog.Composers)
                {
                    if (composerKey != null && kv.Key != composerKey) continue;
                    var element = kv.Value.GetElement(key);
                    if (element == null) continue;
                    switch (element.Handler)
                    {
                        case ActionConsumable onClick: onClick(); break;
                        case Action onClose: onClose(); break;
                        case Action<object> sendPacket when element is GuiElementItemSlotGrid grid: ClickSlot(grid, grid.SlotIndexes[slotIndex], sendPacket); break;
                        default: return false;
                    }
                    Sync();
                    return true;
                }
            return false;
        }

        /// <summary>Presses the close button in the title bar of the last opened dialog that has one.</summary>
        public GuiDialog CloseDialog()
        {
            foreach (var dialog in Client.HostGui.OpenedGuis.AsEnumerable().Reverse().ToArray())
            {
                var titleBar = dialog.Composers.Values.SelectMany(c => c.Elements).FirstOrDefault(e => e.Kind == "titlebar" && e.Handler is Action);
                if (titleBar == null) continue;
                ((Action)titleBar.Handler)();
                Sync();
                return dialog;
            }
            return null;
        }

        /// <summary>
        /// A click on a slot of a grid with the held stack: the move is made on the client's copy of
        /// the inventory, and the grid sends the packet that makes it on the server's.
        /// </summary>
        private void ClickSlot(GuiElementItemSlotGrid grid, int slotId, Action<object> sendPacket)
        {
            var inventory = (InventoryBase)grid.Inventory;
            var op = new ItemStackMoveOperation(Client.HostWorld) { ActingPlayer = ClientPlayer };
            inventory[slotId].ActivateSlot(ClientPlayer.InventoryManager.ActiveHotbarSlot, ref op);
            sendPacket(inventory.InvNetworkUtil.GetActivateSlotPacket(slotId));
        }
    }
}
