/*
 * Manages a machine's battery charge in fuel-batterycharge_vcm. While the machine is switched off,
 * items from the storage fuel slot are turned into charge; while it is on, charge drains once a
 * second. The machine is switched off when charge runs out or it is broken. MainFuelLogic runs
 * every 500 ms on the server only and branches on the broken and powered flags that SetupMachine
 * reads, calling ActiveFuelSystem to drain or BatteryChargeSystem to refuel. Pacing compares
 * timestamps with World.ElapsedMilliseconds rather than counting ticks.
 */
using Vintagestory.API.Common;
using Vintagestory.API.Datastructures;
using Vintagestory.GameContent;

namespace brirazo.src.common.entity.features;

public class SystemFuel : IWatchedAttributes, ITickingEntity, IFuel
{
    public EntityMachineComplete EntityMachineCore;
    public SetupMachine MachineVCM;
    public int basetick { get;  set; }
    public long ConsumeItemTimer { get;  set; }
    public int MachineChargerRechargeTick { get;  set; }
    /// <summary>
    /// Stamped whenever item consumption is deferred (machine on, broken, or slot empty) or an item
    /// is taken. BatteryChargeSystem takes the next item only once ConsumeItemTimer ms have passed
    /// since this stamp.
    /// </summary>
    private long lastCanConsumeItemTotalMs;
    /// <summary>
    /// Time of the last drain step; ActiveFuelSystem drains again only after 1000 ms have passed
    /// since it.
    /// </summary>
    private long lastBatteryChargeTotalMs;
    private long lastCountSecondToConsumeItemTotalMs;
    private long tickListenerId;

    public SystemFuel(EntityMachineComplete entityMachine, SetupMachine machinesystem)
    {
        EntityMachineCore = entityMachine;
        MachineVCM = machinesystem;
        basetick = 1;
        // MACHINE_FUELTICKTIME is multiplied by 1000 because it is compared with elapsed
        // milliseconds; a value of 5 gives 5000 ms between items.
        ConsumeItemTimer =  BriraZo.config.MACHINE_FUELTICKTIME * 1000;
        MachineChargerRechargeTick = BriraZo.config.MACHINE_FUELAMOUNT;
        // Stamping the current time means no item is taken until ConsumeItemTimer has passed after
        // construction.
        lastCanConsumeItemTotalMs = MachineVCM.EntityMachineCore.World.ElapsedMilliseconds;
        lastBatteryChargeTotalMs = MachineVCM.EntityMachineCore.World.ElapsedMilliseconds;
        lastCountSecondToConsumeItemTotalMs = MachineVCM.EntityMachineCore.World.ElapsedMilliseconds;
    }

    public void InitializeGameTickListener(ICoreAPI api)
    {
        // Only the server registers the tick, so every charge change in this class happens there.
        if (api.World.Side.IsServer())
        {
            tickListenerId = api.World.RegisterGameTickListener(MainFuelLogic, 500);
        }
    }

    /// <summary>
    /// Stops the tick started above; the machine calls it when it despawns.
    /// </summary>
    public void UnregisterGameTickListener(ICoreAPI api)
    {
        if (api.World.Side.IsServer())
        {
            api.World.UnregisterGameTickListener(tickListenerId);
        }
    }

    public void SetWatchedAttributes()
    {
        // All four keys are defaulted only when absent: charge and its timer start at 0, and both
        // charger flags start false.
        if (!EntityMachineCore.WatchedAttributes.HasAttribute("fuel-batterycharge_vcm"))
        {
            EntityMachineCore.WatchedAttributes.SetInt("fuel-batterycharge_vcm", 0);
        }

        if (!EntityMachineCore.WatchedAttributes.HasAttribute("fuel-batterychargetimer_vcm"))
        {
            EntityMachineCore.WatchedAttributes.SetInt("fuel-batterychargetimer_vcm", 0);
        }
        

        if (!EntityMachineCore.WatchedAttributes.HasAttribute("wa-systemfuel-battery-rechargefromcharger_vcm"))
        {
            EntityMachineCore.WatchedAttributes.SetBool("wa-systemfuel-battery-rechargefromcharger_vcm", false);
        }

        if (!EntityMachineCore.WatchedAttributes.HasAttribute("wa-systemfuel-battery-rechargefromcharger-tooweak_vcm"))
        {
            EntityMachineCore.WatchedAttributes.SetBool("wa-systemfuel-battery-rechargefromcharger-tooweak_vcm", false);
        }
    }

    public bool HasWatchedAttribute(string keyIn)
    {
        return EntityMachineCore.WatchedAttributes.HasAttribute(keyIn);
    }

    public int GetBaseTick()
    {
        // 2 times faster if controls is sprinting so 1 fuel to charge is used up 2 times faster
        var seatable = EntityMachineCore.GetBehavior<EntityBehaviorSeatable>();
        seatable.Controller = null;
        var seats = seatable.Seats;
        var driverSeat = seats[0] as EntityMountableSeat;
        if (driverSeat.controls.Sprint)
        {
            return basetick * 2;
        }
        else
        {
            return basetick;
        }
    }

    public void MainFuelLogic(float dt)
    {
        if (MachineVCM.IsBroken() == false)
        {
            if (MachineVCM.IsPoweredOn())
            {
                // Draining runs before the zero-charge check at the end, so the tick that spends
                // the last charge also switches the machine off.
                ActiveFuelSystem();
                if (EntityMachineCore.WatchedAttributes.GetInt("fuel-batterychargetimer_vcm", 0) > 0)
                {
                    EntityMachineCore.WatchedAttributes.SetInt("fuel-batterychargetimer_vcm", 0);
                }

                // Restamping on every powered tick means that after switching off, the first item
                // is taken only a full ConsumeItemTimer later.
                lastCanConsumeItemTotalMs = MachineVCM.EntityMachineCore.World.ElapsedMilliseconds;
            }
            else
            {
                // Refuelling from the fuel slot only happens while the machine is switched off.
                BatteryChargeSystem();
            }
        }
        else
        {
            // A broken machine loses all stored charge and is switched off. The item timestamp is
            // restamped here too, so once the broken flag clears, a full interval passes before
            // fuel is taken.
            if (EntityMachineCore.WatchedAttributes.GetInt("fuel-batterycharge_vcm", 0) > 0)
            {
                EntityMachineCore.WatchedAttributes.SetInt("fuel-batterycharge_vcm", 0);
            }

            if (EntityMachineCore.WatchedAttributes.GetInt("fuel-batterychargetimer_vcm", 0) > 0)
            {
                EntityMachineCore.WatchedAttributes.SetInt("fuel-batterychargetimer_vcm", 0);
            }

                lastCanConsumeItemTotalMs = MachineVCM.EntityMachineCore.World.ElapsedMilliseconds;

            if (MachineVCM.IsPoweredOn())
            {
                EntityMachineCore.WatchedAttributes.SetBool("wa-machine-status-powered_vcm", false);
            }
        }

        // Any path that leaves charge at 0 or below turns power off, so at the end of every tick a
        // powered machine has charge above 0.
        if (EntityMachineCore.WatchedAttributes.GetInt("fuel-batterycharge_vcm", 0) <= 0)
        {
            if (MachineVCM.IsPoweredOn())
            {
                EntityMachineCore.WatchedAttributes.SetBool("wa-machine-status-powered_vcm", false);
            }
        }
    }

    public void BatteryChargeSystem()
    {
        // Refuelling needs charge below the cap from UpdateMaxStoredEnergyCapByBattery and neither
        // charger flag set; otherwise only the counter is cleared.
        if (
        EntityMachineCore.WatchedAttributes.GetInt(
        "fuel-batterycharge_vcm",
        0
        ) < EntityMachineCore.UpdateMaxStoredEnergyCapByBattery()
        && !EntityMachineCore.WatchedAttributes.GetBool("wa-systemfuel-battery-rechargefromcharger_vcm")
        && !EntityMachineCore.WatchedAttributes.GetBool("wa-systemfuel-battery-rechargefromcharger-tooweak_vcm")
        )
        {
            var slot = EntityMachineCore.StorageVCM.Inventory[EntityMachineCore.StorageVCM.InventorySlotFuel];
            if (!slot.Empty)
            {
                //only add when the time passes for the next item
                if (TimeLapseCanConsumeItem() == false)
                {
                    // sets time to current time so it does not exit this area. aka one time human cooldown
                    lastCanConsumeItemTotalMs = MachineVCM.EntityMachineCore.World.ElapsedMilliseconds;

                    // resets timer
                    EntityMachineCore.WatchedAttributes.SetInt(
                    "fuel-batterychargetimer_vcm",
                    0
                    );

                    // get item stack and add its burn time to the battery charge
                    var stack = slot.Itemstack;

                    // Example: with charge 240, a cap of 250 and a MACHINE_FUELAMOUNT of 20, this
                    // sets 260 and the clamp below lowers it to 250. The pellet is still consumed
                    // in full.
                    EntityMachineCore.WatchedAttributes.SetInt(
                    "fuel-batterycharge_vcm",
                    EntityMachineCore.WatchedAttributes.GetInt(
                    "fuel-batterycharge_vcm",
                    0)
                    + GetItemBurnTime(stack));

                    if (!(EntityMachineCore.WatchedAttributes.GetInt(
                    "fuel-batterycharge_vcm",
                    0
                    ) < EntityMachineCore.UpdateMaxStoredEnergyCapByBattery()))
                    {

                        // Just in case it accidentially goes over capacity
                        EntityMachineCore.WatchedAttributes.SetInt(
                        "fuel-batterycharge_vcm",
                        EntityMachineCore.UpdateMaxStoredEnergyCapByBattery()
                        );
                    }

                    //then the item is consumed  (must be occurring in cooldown or you will consume 1/second)
                    slot.TakeOut(1);
                    // The slot and the watched attributes are marked dirty so the removed item and
                    // the new charge are synced.
                    slot.MarkDirty();

                    EntityMachineCore.WatchedAttributes.MarkAllDirty();
                }
                //forever while charging battery
                EntityMachineCore.WatchedAttributes.SetInt(
                "fuel-batterychargetimer_vcm",
                EntityMachineCore.WatchedAttributes.GetInt(
                "fuel-batterychargetimer_vcm",
                0
                ) + 1);

                // The timer counts 500 ms ticks spent waiting with fuel in the slot. It restarts
                // from 0 on the tick an item is taken and is raised to 1 right after, so with a
                // 5000 ms interval it climbs to about 10 before each item.
                EntityMachineCore.WatchedAttributes.MarkPathDirty("fuel-batterycharge_vcm");
            }
            else
            {
                //add normal cooldown for charging battery and reset if ran out or grab.
                lastCanConsumeItemTotalMs = MachineVCM.EntityMachineCore.World.ElapsedMilliseconds;

                // The timer is written and marked dirty only when above 0, so an idle slot doesn't
                // change the attribute every tick.
                if (EntityMachineCore.WatchedAttributes.GetInt(
                "fuel-batterychargetimer_vcm",
                0
                ) > 0)
                {
                    EntityMachineCore.WatchedAttributes.SetInt(
                    "fuel-batterychargetimer_vcm",
                    0
                    );

                    EntityMachineCore.WatchedAttributes.MarkPathDirty("fuel-batterychargetimer_vcm");
                }
            }
        }
        else
        {
            if (EntityMachineCore.WatchedAttributes.GetInt(
            "fuel-batterychargetimer_vcm",
            0) > 0)
            {
                EntityMachineCore.WatchedAttributes.SetInt(
                "fuel-batterychargetimer_vcm",
                0
                );

                EntityMachineCore.WatchedAttributes.MarkPathDirty("fuel-batterychargetimer_vcm");
            }
        }
    }

    public void ActiveFuelSystem()
    {
        // Charge not above GetBaseTick() is zeroed even before the one-second wait. For example, 1
        // charge without sprint (1 > 1 is false) becomes 0, and so does 2 while sprinting.
        if (!(EntityMachineCore.WatchedAttributes.GetInt(
        "fuel-batterycharge_vcm",
        0) > GetBaseTick()))
        {
            EntityMachineCore.WatchedAttributes.SetInt(
            "fuel-batterycharge_vcm",
            0
            );
        }

        var extratickcost = 0;

        // Charge above the battery cap costs 4 extra per drain step. For example, 100 charge over
        // a cap of 80 drains 1 + 4 = 5, or 2 + 4 = 6 while sprinting.
        if (EntityMachineCore.WatchedAttributes.GetInt(
                "fuel-batterycharge_vcm",
                0) > EntityMachineCore.UpdateMaxStoredEnergyCapByBattery())
        {
            extratickcost = 4;
        }

        // We want Fuel to apply to the game only 1/second
        // making it so we do not have any double fuel
        if (MachineVCM.IsPoweredOn())
        {
            if (IsUsingBatteryCharge())
            {
                // This returns true until 1000 ms after the last drain, so with the 500 ms tick
                // about every other call leaves here without draining.
                if (TimeLapseCanConsumeBatteryCharge())
                {
                    return;
                }
                lastBatteryChargeTotalMs = MachineVCM.EntityMachineCore.World.ElapsedMilliseconds;

                // A result of 0 or less switches the machine off at the end of MainFuelLogic.
                EntityMachineCore.WatchedAttributes.SetInt(
                "fuel-batterycharge_vcm",
                EntityMachineCore.WatchedAttributes.GetInt(
                "fuel-batterycharge_vcm",
                0)
                - (GetBaseTick() + extratickcost)
                );

                EntityMachineCore.WatchedAttributes.MarkPathDirty(
                "fuel-batterycharge_vcm");
            }
        }
    }

    private bool TimeLapseCanConsumeItem()
    {
        // Callers act on false, which means at least ConsumeItemTimer ms have passed since the
        // last stamp; exactly equal times already count as elapsed.
        if (
        (lastCanConsumeItemTotalMs + ConsumeItemTimer)
        >MachineVCM.EntityMachineCore.World.ElapsedMilliseconds)
        {
            // can not consume an item yet
            return true;
        }
        return false;
    }

    private bool TimeLapseCountSecondToConsumeItem()
    {
        if (
        (lastCountSecondToConsumeItemTotalMs + 5000)
        >MachineVCM.EntityMachineCore.World.ElapsedMilliseconds)
        {
            return true;
        }
        return false;
    }

    private bool TimeLapseCanConsumeBatteryCharge()
    {
        // Uses a fixed 1000 ms; exactly 1000 ms after the last drain already counts as elapsed.
        if (
        (lastBatteryChargeTotalMs + 1000)
        >MachineVCM.EntityMachineCore.World.ElapsedMilliseconds)
        {
            // can not lose battery charge yet
            return true;
        }
        return false;
    }

    public bool IsFuelNeeded()
    {
        return true;
    }

    /// <summary>
    /// Only brirazo:pellets give charge. Any other item, or an empty fuel slot, gives 0. The slot
    /// is checked rather than the stack passed in.
    /// </summary>
    public int GetItemBurnTime(ItemStack stack)
    {
        var fuelSlot = EntityMachineCore.StorageVCM.Inventory[EntityMachineCore.StorageVCM.InventorySlotFuel];
        if (fuelSlot.Empty)
        {
            return 0;
        }
        else
        {
            var item = stack.Item;
            // The stack's item is compared by reference with the item registered as
            // brirazo:pellets, and any other item falls through to 0.
            if (item == EntityMachineCore.World.GetItem(new AssetLocation("brirazo:pellets")))
            {
                return BriraZo.config.MACHINE_FUELAMOUNT;
            }
            return 0;
        }
    }

    public bool IsUsingBatteryCharge()
    {
        // IsFuelNeeded returns true, so the result comes down to whether charge is above 0.
        if (IsFuelNeeded() == false)
        {
            return true;
        }
        else
        {
            if (EntityMachineCore.WatchedAttributes.GetInt("fuel-batterycharge_vcm", 0) > 0)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsItemFuel(ItemStack stack)
    {
        // With GetItemBurnTime as written, this is true only for pellets while the fuel slot holds
        // something.
        return (GetItemBurnTime(stack) > 0);
    }

    public bool PoweredOnAndUsingBatteryCharge()
    {
        // SystemAnimation and SystemEnergy use this as their running test: power flag on and
        // charge above 0.
        if (
        MachineVCM.IsPoweredOn() &&
        IsUsingBatteryCharge()
        )
        {
            return true;
        }

        return false;
    }

}
