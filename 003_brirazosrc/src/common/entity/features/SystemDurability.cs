/*
 * Keeps a machine's health, stored in wa-systemdurability-healthcurrent_vcm, between 0 and a
 * per-type maximum taken from config. A game tick registered every 1000 ms runs
 * MainDurabilityLogic. It first raises negative health to 0, then picks the maximum for the
 * machine's type (flying, ground or sea, and darter, carrier or hauler) and lowers health to it if
 * above. SetWatchedAttributes gives health a starting value of 20 only when the key is missing.
 * GetDurabilityActive reads the same value back.
 */
using Vintagestory.API.Common;
using Vintagestory.API.Datastructures;

namespace brirazo.src.common.entity.features;

public class SystemDurability : IWatchedAttributes, ITickingEntity
{
    public EntityMachineComplete EntityMachineCore;
    public SetupMachine MachineVCM;
    private int basetick { get; set; }
    private int applydurability { get; set; }
    private long tickListenerId;

    public SystemDurability(EntityMachineComplete entityMachine, SetupMachine machineSystem)
    {
        EntityMachineCore = entityMachine;
        MachineVCM = machineSystem;
        basetick = 1;
        applydurability = 0;
    }

    public void InitializeGameTickListener(ICoreAPI api)
    {
        // The returned id is kept so UnregisterGameTickListener stops this exact listener; a
        // second registration would overwrite the stored id.
        tickListenerId = api.World.RegisterGameTickListener(MainDurabilityLogic, 1000);
    }

    /// <summary>
    /// Stops the tick started above; the machine calls it when it despawns.
    /// </summary>
    public void UnregisterGameTickListener(ICoreAPI api)
    {
        api.World.UnregisterGameTickListener(tickListenerId);
    }

    public void SetWatchedAttributes()
    {
        if (!EntityMachineCore.WatchedAttributes.HasAttribute("wa-systemdurability-healthcurrent_vcm"))
        {
            EntityMachineCore.WatchedAttributes.SetInt("wa-systemdurability-healthcurrent_vcm", 20);
        }
    }

    public bool HasWatchedAttribute(string keyIn)
    {
        return EntityMachineCore.WatchedAttributes.HasAttribute(keyIn);
    }

    public int GetBaseTick()
    {
        return basetick;
    }

    public void MainDurabilityLogic(float dt)
    {
        /*************************************
        * General Start
        */
        if (EntityMachineCore.WatchedAttributes.GetInt(
        "wa-systemdurability-healthcurrent_vcm",
        0
        ) < 0)
        {
            // A missing key reads as 0 in the check, so only a stored negative value gets raised
            // to 0.
            EntityMachineCore.WatchedAttributes.SetInt(
            "wa-systemdurability-healthcurrent_vcm",
            0
            );
        }

        // The basic maximum is the fallback when no type check below matches. The checks run in
        // order, so a later match replaces an earlier one: a machine reporting both ground and sea
        // would get the sea value.
        var machineMaxDurability = BriraZo.config.Machine_Basic_MaxDurability;

        if (EntityMachineCore.IsMachineTypeFlying())
        {
            if (EntityMachineCore.IsMachineTypeDarter())
            {
                machineMaxDurability = BriraZo.config.Machine_Flying_Darter_MaxDurability;
            }

            if (EntityMachineCore.IsMachineTypeCarrier())
            {
                machineMaxDurability = BriraZo.config.Machine_Flying_Carrier_MaxDurability;
            }

            if (EntityMachineCore.IsMachineTypeHauler())
            {
                machineMaxDurability = BriraZo.config.Machine_Flying_Hauler_MaxDurability;
            }
        }

        if (EntityMachineCore.IsMachineTypeGround())
        {
            if (EntityMachineCore.IsMachineTypeDarter())
            {
                machineMaxDurability = BriraZo.config.Machine_Ground_Darter_MaxDurability;
            }

            if (EntityMachineCore.IsMachineTypeCarrier())
            {
                machineMaxDurability = BriraZo.config.Machine_Ground_Carrier_MaxDurability;
            }

            if (EntityMachineCore.IsMachineTypeHauler())
            {
                machineMaxDurability = BriraZo.config.Machine_Ground_Hauler_MaxDurability;
            }
        }

        if (EntityMachineCore.IsMachineTypeSea())
        {
            if (EntityMachineCore.IsMachineTypeDarter())
            {
                machineMaxDurability = BriraZo.config.Machine_Sea_Darter_MaxDurability;
            }

            if (EntityMachineCore.IsMachineTypeCarrier())
            {
                machineMaxDurability = BriraZo.config.Machine_Sea_Carrier_MaxDurability;
            }

            if (EntityMachineCore.IsMachineTypeHauler())
            {
                machineMaxDurability = BriraZo.config.Machine_Sea_Hauler_MaxDurability;
            }
        }

        // Example: if a ground hauler had health 150 and a configured maximum of 120, health would
        // be set to 120; health 90 would be left unchanged.
        if (EntityMachineCore.WatchedAttributes.GetInt(
        "wa-systemdurability-healthcurrent_vcm",
        0) > machineMaxDurability)
        {
            EntityMachineCore.WatchedAttributes.SetInt(
            "wa-systemdurability-healthcurrent_vcm",
            machineMaxDurability
            );
        }

        // Being broken leaves health as it is and only resets the internal counter.
        if (MachineVCM.IsBroken())
        {
            applydurability = 0;
        }
    }

    public float GetDurabilityActive()
    {
        // Returns the stored int health widened to float, or 0 if the key is missing.
        return EntityMachineCore.WatchedAttributes.GetInt(
        "wa-systemdurability-healthcurrent_vcm",
        0);
    }
}
