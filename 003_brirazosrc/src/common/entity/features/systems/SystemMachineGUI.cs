using brirazo.src.client.dialog;
using Vintagestory.API.Client;
using Vintagestory.API.Common;

namespace brirazo.src.common.entity.features.systems
{
    /// <summary>
    /// Owns the machine's dialog on the client. The entity asks for it every tick while its own
    /// player drives; it opens once a ride, so a driver who closed it keeps it closed until the next
    /// ride or the dialog hotkey. On the server there is no client api and every call does nothing.
    /// </summary>
    public class SystemMachineGUI
    {
        // A pause this long in the entity's asking means the driver got off in between.
        private const long RideGapMs = 1000;

        public EntityMachineComplete EntityMachineCore;
        private GuiDialogMachine dialog;
        private long lastAskedMs = -1;

        public SystemMachineGUI(EntityMachineComplete entityMachine)
        {
            EntityMachineCore = entityMachine;
        }

        /// <summary>
        /// Opens the dialog for the seated driver, with the machine's storage inventory, once a ride.
        /// </summary>
        public void OpenGUI(EntityPlayer playerIn, InventoryGeneric inventoryIn)
        {
            ICoreClientAPI capi = EntityMachineCore.Api as ICoreClientAPI;
            if (capi == null) return;
            bool sameRide = lastAskedMs >= 0 && capi.ElapsedMilliseconds - lastAskedMs <= RideGapMs;
            lastAskedMs = capi.ElapsedMilliseconds;
            if (sameRide) return;
            Open(playerIn, inventoryIn);
        }

        /// <summary>
        /// Opens the same dialog for a player standing next to the machine (sneak and right click).
        /// </summary>
        public void OpenGUIPassengerFromOutside(EntityPlayer playerIn, InventoryGeneric inventoryIn)
        {
            Open(playerIn, inventoryIn);
        }

        /// <summary>
        /// The dialog hotkey: opens the dialog of the machine the client's player rides, in any
        /// seat. False when the player rides no machine.
        /// </summary>
        public static bool OpenForRider(ICoreClientAPI capi)
        {
            EntityPlayer player = capi.World.Player.Entity;
            EntityMachineComplete machine = player.MountedOn?.Entity as EntityMachineComplete;
            if (machine == null) return false;
            machine.MachineVCM.MachineGuiVCM.Open(player, machine.StorageVCM.Inventory);
            return true;
        }

        public void CloseGUI()
        {
            if (dialog != null && dialog.IsOpened())
            {
                dialog.TryClose();
            }
        }

        private void Open(EntityPlayer playerIn, InventoryGeneric inventoryIn)
        {
            ICoreClientAPI capi = EntityMachineCore.Api as ICoreClientAPI;
            if (capi == null) return;
            if (dialog != null && dialog.IsOpened()) return;

            // The inventory is opened for the player first, so the server tracks it; the dialog
            // sends the matching close packet when it closes.
            capi.Network.SendPacketClient(capi.World.Player.InventoryManager.OpenInventory(inventoryIn));
            dialog = new GuiDialogMachine(inventoryIn, EntityMachineCore, playerIn, capi);
            dialog.TryOpen();
        }
    }
}
