using brirazo.src.client.dialog;
using Vintagestory.API.Client;
using Vintagestory.API.Common;

namespace brirazo.src.common.entity.features.systems
{
    /// <summary>
    /// Owns the machine's dialog on the client. The entity asks for it every tick while its own
    /// player drives, so opening is a no-op while the dialog is already open. On the server there
    /// is no client api and every call does nothing.
    /// </summary>
    public class SystemMachineGUI
    {
        public EntityMachineComplete EntityMachineCore;
        private GuiDialogMachine dialog;

        public SystemMachineGUI(EntityMachineComplete entityMachine)
        {
            EntityMachineCore = entityMachine;
        }

        /// <summary>
        /// Opens the dialog for the seated driver, with the machine's storage inventory.
        /// </summary>
        public void OpenGUI(EntityPlayer playerIn, InventoryGeneric inventoryIn)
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

        /// <summary>
        /// Opens the same dialog for a player standing next to the machine (sneak and right click).
        /// </summary>
        public void OpenGUIPassengerFromOutside(EntityPlayer playerIn, InventoryGeneric inventoryIn)
        {
            OpenGUI(playerIn, inventoryIn);
        }

        public void CloseGUI()
        {
            if (dialog != null && dialog.IsOpened())
            {
                dialog.TryClose();
            }
        }
    }
}
