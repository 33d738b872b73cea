using brirazo.src.common.entity.itemslot;
using Vintagestory.API.Common;
using Vintagestory.API.Datastructures;

namespace brirazo.src.common.entity.features
{
    /// <summary>
    /// The machine's own inventory: one fuel slot, 32 storage slots (four rows of eight, the rows
    /// the dialog shows), the assembly slot and four storage-box slots; the slots left over up to
    /// the machine's slot count are plain spare slots.
    /// </summary>
    public class SystemStorage
    {
        public EntityMachineComplete EntityMachineCore;
        public InventoryGeneric Inventory;
        public int SlotCount;
        public long EntityId;
        public ICoreAPI Api;

        // Slot 0 is the fuel slot, which the dialog's fuel time reads; 1 to 32 are storage.
        public int InventorySlotFuel = 0;
        public int InventorySlotAssembly = 33;
        public int InventorySlotStorageBox1 = 34;
        public int InventorySlotStorageBox2 = 35;
        public int InventorySlotStorageBox3 = 36;
        public int InventorySlotStorageBox4 = 37;

        /// <summary>
        /// The machine builds this in its constructor, before it has an id or an api; both are
        /// taken from the machine again when the inventory is made in Initialize.
        /// </summary>
        public SystemStorage(EntityMachineComplete entityMachine, int slotCount, long entityId, ICoreAPI api)
        {
            EntityMachineCore = entityMachine;
            SlotCount = slotCount;
            EntityId = entityId;
            Api = api;
        }

        /// <summary>
        /// Makes the inventory with the special slots in place, then loads what the machine saved.
        /// </summary>
        public void InitializeInventory()
        {
            EntityId = EntityMachineCore.EntityId;
            Api = EntityMachineCore.Api;
            Inventory = new InventoryGeneric(SlotCount, "machineInventoryVCM-" + EntityId, Api);
            Inventory[InventorySlotFuel] = new ItemSlotFuelInput(Inventory);
            Inventory[InventorySlotAssembly] = new ItemSlotAssemblyInput(Inventory);
            Inventory[InventorySlotStorageBox1] = new ItemSlotStorageBoxInput(Inventory);
            Inventory[InventorySlotStorageBox2] = new ItemSlotStorageBoxInput(Inventory);
            Inventory[InventorySlotStorageBox3] = new ItemSlotStorageBoxInput(Inventory);
            Inventory[InventorySlotStorageBox4] = new ItemSlotStorageBoxInput(Inventory);
            LoadInventorySlots();
        }

        /// <summary>
        /// Reads the slots from the watched attributes, where SaveInventorySlots keeps them.
        /// </summary>
        public void LoadInventorySlots()
        {
            ITreeAttribute tree = EntityMachineCore.WatchedAttributes.GetTreeAttribute(VMReferences.WATCHEDATTRIBUTE_SYSTEMSTORAGE_INVENTORY);
            if (tree != null && Inventory != null)
            {
                Inventory.FromTreeAttributes(tree);
            }
        }

        public void SaveInventorySlots()
        {
            if (Inventory == null) return;
            TreeAttribute tree = new TreeAttribute();
            Inventory.ToTreeAttributes(tree);
            EntityMachineCore.WatchedAttributes.SetAttribute(VMReferences.WATCHEDATTRIBUTE_SYSTEMSTORAGE_INVENTORY, tree);
        }
    }
}
