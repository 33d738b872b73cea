using System.Numerics;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;
using Vintagestory.API.Datastructures;
using Vintagestory.API.Server;
using Vintagestory.GameContent;
using brirazo.src.common.entity;

namespace brirazo.src.common.entity.features.systems
{
    /// <summary>
    /// handles broken state for various sub systems like speed, flight, etc
    /// </summary>
    public class SystemBroken : IWatchedAttributes
    {
        public EntityMachineComplete EntityMachineCore;
        public SetupMachine MachineVCM;

        public SystemBroken(EntityMachineComplete entityMachine, SetupMachine machineSystem)
        {
            EntityMachineCore = entityMachine;
            MachineVCM = machineSystem;
        }
        /// <summary>
        /// set watched attributes of alt system broken
        /// </summary>
        public void SetWatchedAttributes()
        {
            // Only missing keys get a default, so a stored broken state survives a reload.
            if (EntityMachineCore.WatchedAttributes.HasAttribute("wa-machine-status-broken_vcm") == false)
            {/// 0 = system not broken
                EntityMachineCore.WatchedAttributes.SetBool("wa-machine-status-broken_vcm", false);
            }
            if (EntityMachineCore.WatchedAttributes.HasAttribute("wa-machine-status-verybroken_vcm") == false)
            {/// 0 = system not very broken  
                EntityMachineCore.WatchedAttributes.SetBool("wa-machine-status-verybroken_vcm", false);
            }
            // The break count has a key of its own beside the very-broken flag.
            if (EntityMachineCore.WatchedAttributes.HasAttribute("wa-machine-status-verybrokencounter_vcm") == false)
            {/// 0 = not very broken 
                EntityMachineCore.WatchedAttributes.SetInt("wa-machine-status-verybrokencounter_vcm", 0);
            }
        }
        /// <summary>
        /// gets watched attribute
        /// </summary>
        /// <param name="keyIn"></param>
        /// <returns></returns>
        public IAttribute GetWatchedAttribute(string keyIn)
        {
            return EntityMachineCore.WatchedAttributes.GetAttribute(keyIn);
        }
        /// <summary>
        /// checks watched attribute
        /// </summary>
        /// <param name="keyIn"></param>
        /// <returns></returns>
        public bool HasWatchedAttribute(string keyIn)
        {
            return EntityMachineCore.WatchedAttributes.HasAttribute(keyIn);
        }
        /// <summary>
        /// checks current systems to determine if they are broken or not.
        /// </summary>
        public void CheckIfBroken()
        {
            // Does nothing until SetWatchedAttributes has created the broken flag.
            if (HasWatchedAttribute("wa-machine-status-broken_vcm"))
            {
                // A missing health value reads as 0, so a machine without it counts as broken; the
                // broken flag stops this from firing again on later calls.
                if (EntityMachineCore.WatchedAttributes.GetInt("wa-systemdurability-healthcurrent_vcm", 0) == 0 && // healthcurrent
                EntityMachineCore.WatchedAttributes.GetBool("wa-machine-status-broken_vcm", false) == false)
                {
                    EntityMachineCore.WatchedAttributes.SetInt("wa-eventtrigger-currentevent_vcm", (int)ETriggerEvents.broken);
                    EntityMachineCore.WatchedAttributes.SetBool("wa-machine-status-broken_vcm", true);
                    EntityMachineCore.WatchedAttributes.SetBool("wa-machine-status-powered_vcm", false);
                    // Adds one per break, so the value counts how many times the machine has
                    // broken.
                    EntityMachineCore.WatchedAttributes.SetInt("wa-machine-status-verybrokencounter_vcm", EntityMachineCore.WatchedAttributes.GetInt("wa-machine-status-verybrokencounter_vcm", 0) + 1); /// add to counting broken count
                    // Builds the name from the stored base name, so repeated breaks never stack
                    // the broken suffix.
                    EntityMachineCore.MachineVCM.NameVCM.SetBrokenMachineName(EntityMachineCore.WatchedAttributes.GetString("vcm-stored-name") + " (" + Lang.Get("brirazo:broken") + ")"); /// // set as name
                }
            }
        }


    }
}
