namespace brirazo.src.common.entity.features.systems
{
    /// <summary>
    /// Keeps the machine's name. The base name a player chose is stored under "vcm-stored-name";
    /// the name shown for the machine is kept apart from it, so a broken suffix is shown without
    /// ever being written into the base name.
    /// </summary>
    public class SystemName : IWatchedAttributes
    {
        /// <summary>
        /// The name the machine shows; it is the stored name, or the stored name with the broken
        /// suffix while broken.
        /// </summary>
        public const string SHOWN_NAME = "vcm-shown-name";

        public EntityMachineComplete EntityMachineCore;

        public SystemName(EntityMachineComplete entityMachine)
        {
            EntityMachineCore = entityMachine;
        }

        /// <summary>
        /// A machine without a stored name gets the type name the packed item falls back to, for
        /// example "basic Machine". A name already stored, or handed on by a thrown item, is kept.
        /// </summary>
        public void SetWatchedAttributes()
        {
            if (!EntityMachineCore.WatchedAttributes.HasAttribute(VMReferences.STORED_NAME))
            {
                EntityMachineCore.WatchedAttributes.SetString(VMReferences.STORED_NAME, System.Enum.GetName(typeof(EMachineType), EntityMachineCore.MachineType()) + " Machine");
            }
            if (!EntityMachineCore.WatchedAttributes.HasAttribute(SHOWN_NAME))
            {
                EntityMachineCore.WatchedAttributes.SetString(SHOWN_NAME, EntityMachineCore.WatchedAttributes.GetString(VMReferences.STORED_NAME));
            }
        }

        public bool HasWatchedAttribute(string keyIn)
        {
            return EntityMachineCore.WatchedAttributes.HasAttribute(keyIn);
        }

        /// <summary>
        /// A new base name replaces the stored one and is shown at once. A null name is ignored,
        /// so a kit without a stored name leaves the machine as it was.
        /// </summary>
        public void SetMachineName(string nameIn)
        {
            if (nameIn == null) return;
            EntityMachineCore.WatchedAttributes.SetString(VMReferences.STORED_NAME, nameIn);
            EntityMachineCore.WatchedAttributes.SetString(SHOWN_NAME, nameIn);
        }

        /// <summary>
        /// Runs each server tick. A machine still named after a type ("basic Machine") is renamed
        /// after its current type; a name a player chose stays. An intact machine shows its stored
        /// name again, so a mended machine loses the broken suffix.
        /// </summary>
        public void FollowMachineState()
        {
            string stored = EntityMachineCore.WatchedAttributes.GetString(VMReferences.STORED_NAME);
            string typeName = System.Enum.GetName(typeof(EMachineType), EntityMachineCore.MachineType()) + " Machine";
            if (stored != typeName && System.Array.Exists(System.Enum.GetNames(typeof(EMachineType)), name => stored == name + " Machine"))
            {
                stored = typeName;
                EntityMachineCore.WatchedAttributes.SetString(VMReferences.STORED_NAME, stored);
            }
            if (!EntityMachineCore.MachineVCM.IsBroken() && EntityMachineCore.WatchedAttributes.GetString(SHOWN_NAME) != stored)
            {
                EntityMachineCore.WatchedAttributes.SetString(SHOWN_NAME, stored);
            }
        }

        /// <summary>
        /// Only the shown name changes; the stored base name stays, so the next break builds the
        /// suffix from it again.
        /// </summary>
        public void SetBrokenMachineName(string nameIn)
        {
            EntityMachineCore.WatchedAttributes.SetString(SHOWN_NAME, nameIn);
        }
    }
}
