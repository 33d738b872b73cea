/*
 * Accumulates a slow energy count in wa-systemenergy-energycurrent_vcm, up to the cap in
 * vcm-energy-total, driven by a 1000 ms game tick. Each tick checks that the machine is not
 * broken, that SystemFuel reports it powered with charge left, and that energy is below the cap.
 * When all hold, ActiveEnergySystem advances a step counter that adds one unit every fifteenth
 * step. A broken machine has both the step counter and the stored energy zeroed.
 */
using Vintagestory.API.Common;
using Vintagestory.API.Datastructures;

namespace brirazo.src.common.entity.features;

public class SystemEnergy : IWatchedAttributes, ITickingEntity
{
    public EntityMachineComplete EntityMachineCore;
    public SetupMachine MachineVCM;
    private int basetick { get; set; }
    private int applyenergy { get; set; }
    private long tickListenerId;

    public SystemEnergy(EntityMachineComplete entityMachine, SetupMachine machinesystem)
    {
        EntityMachineCore = entityMachine;
        MachineVCM = machinesystem;
        basetick = 1;
        applyenergy = 0;
    }

    public void InitializeGameTickListener(ICoreAPI api)
    {
        tickListenerId = api.World.RegisterGameTickListener(MainEnergyLogic, 1000);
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
        // Both keys are defaulted only when absent: current energy starts at 0 and the cap at 250.
        if (!EntityMachineCore.WatchedAttributes.HasAttribute("wa-systemenergy-energycurrent_vcm"))
        {
            EntityMachineCore.WatchedAttributes.SetInt("wa-systemenergy-energycurrent_vcm", 0);
        }

        if (!EntityMachineCore.WatchedAttributes.HasAttribute("vcm-energy-total"))
        {
            EntityMachineCore.WatchedAttributes.SetInt("vcm-energy-total", 250);
        }
    }

    public IAttribute GetWatchedAttribute(string keyIn)
    {
        return EntityMachineCore.WatchedAttributes.GetAttribute(keyIn);
    }

    public bool HasWatchedAttribute(string keyIn)
    {
        return EntityMachineCore.WatchedAttributes.HasAttribute(keyIn);
    }

    public int GetBaseTick()
    {
        return basetick;
    }

    public void MainEnergyLogic(float dt)
    {
        if (MachineVCM.IsBroken() == false)
        {
            if (MachineVCM.FuelVCM.PoweredOnAndUsingBatteryCharge())
            {
                // When the machine is unpowered or at the cap nothing is reset, so the step count
                // resumes where it stopped.
                if (EntityMachineCore.WatchedAttributes.GetInt(
                                "wa-systemenergy-energycurrent_vcm",
                                0) < EntityMachineCore.WatchedAttributes.GetInt(
                                "vcm-energy-total",
                                0))
                {
                    ActiveEnergySystem();
                }
            }
        }
        else
        {
            applyenergy = 0;
            EntityMachineCore.WatchedAttributes.SetInt(
            "wa-systemenergy-energycurrent_vcm",
            0    
            );
        }
    }
    
    public void ActiveEnergySystem()
    {
        // Trace from 0: the first fifteen calls raise the count to 15. The sixteenth call sees 15,
        // resets it to 0, adds GetBaseTick() (1 here) and leaves the count at 1. After that,
        // energy rises by 1 every fifteen calls, about every 15 s at the 1000 ms tick.
        if (applyenergy == 15)
        {
            applyenergy %= 15;
            EntityMachineCore.WatchedAttributes.SetInt(
                                    "wa-systemenergy-energycurrent_vcm",
                                    EntityMachineCore.WatchedAttributes.GetInt(
                                    "wa-systemenergy-energycurrent_vcm",
                                    0) + GetBaseTick()
                        );
        }
        applyenergy++;
    }
}
