/*
 * Keeps a reference to the complete machine and gates running-sound handling on its state,
 * checking in turn that it is powered on, has a battery charge other than 0, and is not broken.
 */
using Vintagestory.API.Common;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Config;
using Vintagestory.API.Common.Entities;
using brirazo.src.common.entity.thrown;

namespace brirazo.src.common.entity.features
{
    // sound system for machine
    public class SystemSound
    {
        /// <summary>
        /// Source of the power, charge and broken state read by the check.
        /// </summary>
        public EntityMachineComplete EntityMachineCore;
		public SystemSound(EntityMachineComplete entityMachine)
        {
            this.EntityMachineCore = entityMachine;
        }

        public void MachineRunningSounds()
        {
            if (EntityMachineCore.MachineVCM.IsPoweredOn() && EntityMachineCore.WatchedAttributes.GetInt(Variables.s_vCFuel_batterycharge) != 0)
            {
                if (EntityMachineCore.MachineVCM.IsBroken() == false)
                {
                }
            }

        }
    }
}
