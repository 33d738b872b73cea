/*
 * Runs the machine's upkeep in a test session. While it is off, pellets in the fuel slot turn into
 * battery charge about every 30 s, and a charger on a mechanical network can do the same. Running
 * drains the charge, and hits with a tool wear durability down until the machine breaks. The
 * assembly in its storage sets its type, name and durability. Limits come from BriraZo.config,
 * which some tests change before ticking. State is read from watched attributes on the server
 * entity and from the name on the client copy.
 */
using System.Linq;
using brirazo.src;
using brirazo.src.common;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;
using Vintagestory.GameContent;
using Vintagestory.GameContent.Mechanics;
using Xunit;

namespace Tests.Brirazo;

/// <summary>Fuel and battery, the charger, durability and breaking, the machine type, heating.</summary>
public class MachineUpkeepTests
{
    private const string Pellets = "brirazo:pellets";

    /// <summary>
    /// Number of pellets left in the storage's fuel slot, found by its named index.
    /// </summary>
    private static int Pellet(Machine m) => m.Server.StorageVCM.Inventory[m.Server.StorageVCM.InventorySlotFuel].StackSize;

    [Fact]
    public void PelletsChargeTheBatteryWhileItIsOff()
    {
        using var s = new Session();
        var m = new Machine(s);
        // With three pellets and the machine off there is no charge at 29 s and one pellet's worth
        // at 30.5 s, so one pellet burns in each interval of about 30 s; the second by 61.5 s
        // leaves 1 pellet.
        m.Store(0, Pellets, 3);
        s.Run("tick 29");
        Assert.Equal(0, m.Charge);
        s.Run("tick 1.5");
        Assert.Equal(BriraZo.config.MACHINE_FUELAMOUNT, m.Charge);
        Assert.Equal(2, Pellet(m));
        s.Run("tick 30");
        Assert.Equal(2 * BriraZo.config.MACHINE_FUELAMOUNT, m.Charge);

        // Powered, the pellets stay where they are.
        m.PowerOn(charge: 100);
        s.Run("tick 40");
        Assert.Equal(1, Pellet(m));
    }

    [Fact]
    public void ChargeStopsAtTheCapItsBatteryGives()
    {
        using var s = new Session();
        var m = new Machine(s);
        // From 590, one pellet fills it only up to the cap of a machine without a battery, and
        // another 31 s at the cap burn no pellet, so two remain.
        m.Charge = 590;
        m.Store(0, Pellets, 3);
        s.Run("tick 31");
        Assert.Equal(BriraZo.config.MACHINE_NOBATTERY_MAXBATTERYCAPACITY, m.Charge);
        s.Run("tick 31");
        Assert.Equal(2, Pellet(m));

        // A basic battery placed through selection 5 raises the cap that
        // UpdateMaxStoredEnergyCapByBattery reports, and within a second the charge reaches 630.
        s.Run("give brirazo:basicmachinerideableaccessories-enginebattery-basic", $"use {m.Id}:5", "tick 1");
        Assert.Equal(BriraZo.config.MACHINE_BASIC_MAXBATTERYCAPACITY, m.Server.UpdateMaxStoredEnergyCapByBattery());
        Assert.Equal(630, m.Charge);
    }

    [Fact]
    public void RunningDrainsTheChargeTwiceAsFastWhileSprintingAndEmptyPowersOff()
    {
        using var s = new Session();
        var m = new Machine(s);
        m.Mount();
        m.PowerOn(charge: 100);
        // Driving for 10 s takes about 1 charge per second from 100. The next assert means the
        // loss during 10 s of sprint is twice the plain loss; for example, 10 plain and then 20
        // sprinting leaves 70.
        s.Run("tick 10");
        int plain = 100 - m.Charge;
        Assert.InRange(plain, 9, 11);
        s.Run("hold sprint", "tick 10", "release sprint");
        Assert.Equal(2 * plain, 100 - plain - m.Charge);

        // With 2 left, two seconds empty it, and at zero the machine powers off.
        m.Charge = 2;
        s.Run("tick 2");
        Assert.Equal(0, m.Charge);
        Assert.False(m.Powered);
    }

    /// <summary>
    /// Places a charger two blocks along X from the machine at the same height and Z, joins its
    /// mechanical part to a new network turning at the given speed, and returns it.
    /// </summary>
    private static BlockEntityMachineChargerVM Charger(Session s, float speed)
    {
        s.Run("place brirazo:machinecharger 2 100 3");
        var charger = (BlockEntityMachineChargerVM)s.Host.Server.HostWorld.GetBlockEntity(new BlockPos(2, 100, 3))!;
        charger.mpc.JoinNetwork(new MechanicalNetwork { Speed = speed });
        return charger;
    }

    [Fact]
    public void OffNextToAFastEnoughChargerItRecharges()
    {
        using var s = new Session();
        var m = new Machine(s);
        Charger(s, 0.5f);
        // One tick next to a charger at speed 0.5 sets the recharge flag but not the too-weak
        // flag.
        s.Run("tick 0.1");
        Assert.True(m.Server.WatchedAttributes.GetBool("wa-systemfuel-battery-rechargefromcharger_vcm"));
        Assert.False(m.Server.WatchedAttributes.GetBool("wa-systemfuel-battery-rechargefromcharger-tooweak_vcm"));
        // (30 - 0.5 * 30) s between charges.
        s.Run("tick 14.5");
        Assert.Equal(0, m.Charge);
        s.Run("tick 1");
        Assert.Equal(BriraZo.config.MACHINE_FUELAMOUNT, m.Charge);
    }

    [Fact]
    public void ASlowChargerIsTooWeakAndAwayFromItTheChargingStateClears()
    {
        using var s = new Session();
        var m = new Machine(s);
        Charger(s, 0.1f);
        // At speed 0.1 the charger is flagged too weak, and 40 s bring no charge.
        s.Run("tick 40");
        Assert.True(m.Server.WatchedAttributes.GetBool("wa-systemfuel-battery-rechargefromcharger-tooweak_vcm"));
        Assert.Equal(0, m.Charge);

        // Moved to X 10, away from the charger, one tick clears both flags.
        m.Server.TeleportTo(new Vec3d(10, 100, 3));
        s.Run("tick 0.1");
        Assert.False(m.Server.WatchedAttributes.GetBool("wa-systemfuel-battery-rechargefromcharger_vcm"));
        Assert.False(m.Server.WatchedAttributes.GetBool("wa-systemfuel-battery-rechargefromcharger-tooweak_vcm"));

        // With the charging state cleared, pellets charge it again.
        m.Store(0, Pellets);
        s.Run("tick 31");
        Assert.Equal(BriraZo.config.MACHINE_FUELAMOUNT, m.Charge);
    }

    [Fact]
    public void HitsWearItDownAndAtZeroItBreaksUntilMended()
    {
        using var s = new Session();
        var m = new Machine(s);
        m.PowerOn();
        // A hammer hit on a powered machine takes 3 of its 20 health and plays an anvil sound.
        s.Run("give game:hammer", $"attack {m.Id}:1");
        Assert.Equal(17, m.Health);
        Assert.Contains(s.Host.SoundLog, l => l.StartsWith("[server sound] game:sounds/block/anvil1"));

        // Five more hits take 15, leaving 2. The 1.5 s tick gives the status check time to run,
        // and the machine is not broken yet.
        for (int i = 0; i < 5; i++) s.Run($"attack {m.Id}:1");
        s.Run("tick 1.5");
        Assert.Equal(2, m.Health);
        Assert.False(m.Server.WatchedAttributes.GetBool("wa-machine-status-broken_vcm"));

        // The last hit goes below zero; health is held at zero, and at zero it breaks.
        s.Run($"attack {m.Id}:1", "tick 1.5");
        Assert.Equal(0, m.Health);
        Assert.True(m.Server.WatchedAttributes.GetBool("wa-machine-status-broken_vcm"));
        Assert.False(m.Powered);
        // The very broken counter goes to 1. Asking for very broken with a default of true and
        // getting false shows it is stored as false, not just missing.
        Assert.Equal(1, m.Server.WatchedAttributes.GetInt("wa-machine-status-verybrokencounter_vcm"));
        Assert.False(m.Server.WatchedAttributes.GetBool("wa-machine-status-verybroken_vcm", true));
        // On the client the name gets a broken suffix, and broken smoke particles show.
        Assert.Equal("basic Machine (broken)", m.Client.GetName());
        Assert.Contains(s.Host.ParticleLog, l => l.StartsWith("[client particles] ParticlesBrokenSmoke"));

        // In hotbar slot 6, the maximum maintenance admin tool, used with sneak for 0.2 s, mends
        // it: the broken flag clears, health is back to 20, and the counter is stored as 0 (the -1
        // default would show if it were missing).
        s.Run("slot 6", "give brirazo:admintool-maxmaintenance", $"use {m.Id} sneak 0.2", "tick 1.5");
        Assert.False(m.Server.WatchedAttributes.GetBool("wa-machine-status-broken_vcm"));
        Assert.Equal(20, m.Health);
        Assert.Equal(0, m.Server.WatchedAttributes.GetInt("wa-machine-status-verybrokencounter_vcm", -1));
        Assert.Equal("basic Machine", m.Client.GetName());
    }

    [Fact]
    public void UnloadedAndLoadedOnlyTheLoadedMachineKeepsTicking()
    {
        using var s = new Session();
        var m = new Machine(s);
        m.PowerOn();
        // Keeps the entity from before the reload; the wrapper then follows the reloaded entity,
        // as the different health readings show.
        var unloaded = m.Server;
        s.Run($"reload {m.Id}");
        int charge = unloaded.WatchedAttributes.GetInt("fuel-batterycharge_vcm");
        // The basic maximum durability is lowered to 10 after the reload. Over 5 s the old entity
        // keeps its charge and its health of 20, while the loaded one drops to 10.
        BriraZo.config.Machine_Basic_MaxDurability = 10;
        s.Run("tick 5");
        Assert.Equal(charge, unloaded.WatchedAttributes.GetInt("fuel-batterycharge_vcm"));
        Assert.Equal(20, unloaded.WatchedAttributes.GetInt("wa-systemdurability-healthcurrent_vcm"));
        Assert.Equal(10, m.Health);
    }

    [Fact]
    public void BareHandsAndTheConfigSwitchLeaveItsHealth()
    {
        using var s = new Session();
        var m = new Machine(s);
        // An attack with a bare hand leaves health at 20.
        s.Run($"attack {m.Id}:1");
        Assert.Equal(20, m.Health);

        // With this config switch off, even a hammer does no damage and no anvil sound plays.
        BriraZo.config.Machine_PlayerDamageDurability = false;
        s.Host.SoundLog.Clear();
        s.Run("give game:hammer", $"attack {m.Id}:1");
        Assert.Equal(20, m.Health);
        Assert.DoesNotContain(s.Host.SoundLog, l => l.Contains("anvil"));
    }

    [Fact]
    public void TheTemporalAssemblyInItsStorageSetsTypeDurabilityAndName()
    {
        using var s = new Session();
        var m = new Machine(s);
        // With the assembly it starts with, the type is 1 and the name is basic.
        s.Run("tick 0.1");
        Assert.Equal(1, m.Server.MachineType());
        Assert.Equal("basic Machine", m.Client.GetName());

        // The flying darter assembly gives type 8. After 1.1 s the health is that type's
        // configured 12, and the name and the type and mode label keys change with it.
        BriraZo.config.Machine_Flying_Darter_MaxDurability = 12;
        m.Store(m.Server.StorageVCM.InventorySlotAssembly, "brirazo:temporalassembly-flying-darter");
        s.Run("tick 1.1");
        Assert.Equal(8, m.Server.MachineType());
        Assert.Equal(12, m.Health);
        Assert.Equal("flyingdarter Machine", m.Client.GetName());
        Assert.Equal("gui-flying", m.Server.GetStringByTypeMachineNameType());
        Assert.Equal("gui-darter", m.Server.GetStringByTypeMachineNameMode());

        // Packed into an item, it keeps its type and name.
        m.Server.ConvertMachineToItem();
        var packed = s.Host.Server.HostWorld.Entities.Values.OfType<EntityItem>().Single(e => e.Itemstack.Collectible.Code.Path == "machinecomplete-basic").Itemstack;
        Assert.Equal(8, packed.Attributes.GetInt("wa-machine-status-currenttype_vcm"));
        Assert.Equal("flyingdarter Machine", packed.Attributes.GetString("vcm-stored-name"));
    }

    [Fact]
    public void AnythingElseInTheAssemblySlotIsBasicAndAChosenNameStays()
    {
        using var s = new Session();
        var m = new Machine(s);
        // A name set by hand stays when the sea hauler assembly makes it type 4.
        m.Server.MachineVCM.NameVCM.SetMachineName("Betsy");
        m.Store(m.Server.StorageVCM.InventorySlotAssembly, "brirazo:temporalassembly-sea-hauler");
        s.Run("tick 0.1");
        Assert.Equal(4, m.Server.MachineType());
        Assert.Equal("Betsy", m.Client.GetName());

        // Pellets in the assembly slot make the type 1 again.
        m.Store(m.Server.StorageVCM.InventorySlotAssembly, Pellets);
        s.Run("tick 0.1");
        Assert.Equal(1, m.Server.MachineType());
    }

    [Fact]
    public void PoweredAndChargedItWarmsItsDriver()
    {
        using var s = new Session();
        var m = new Machine(s);
        m.Mount();
        // Mounted but unpowered, 5 s leave the driver's body temperature at 30.
        var body = s.Host.ServerPlayer.Entity.GetBehavior<EntityBehaviorBodyTemperature>();
        body.CurBodyTemperature = 30;
        s.Run("tick 5");
        Assert.Equal(30, body.CurBodyTemperature);

        // Powered, 5 s raise it by 0.5, about 0.1 per second.
        m.PowerOn();
        s.Run("tick 5");
        Assert.Equal(30.5f, body.CurBodyTemperature);

        // Starting at 36, 10 s of power bring no further rise.
        body.CurBodyTemperature = 36;
        s.Run("tick 10");
        Assert.Equal(36, body.CurBodyTemperature);
    }
}
