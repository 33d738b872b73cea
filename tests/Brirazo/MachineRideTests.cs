/*
 * Drives one machine entity through a test session with scripted commands such as use, hold, tick
 * and attack, then reads its state on the server entity and on the client copy. Each test builds a
 * fresh Session and a Machine wrapper over it. Mount seats the driver and PowerOn sets the
 * ignition; ticks advance time so the machine's per-tick logic runs. In "use id:n", selection 6
 * reaches the ignition key held in accessory slot 5, and selection 7 reaches locking slot 6.
 * Positions start at Z 3, X 0 and Y 100, and the movement checks measure from there.
 */
using System.Linq;
using brirazo.src.client.dialog;
using brirazo.src.common.entity;
using Vintagestory.API.Common;
using Vintagestory.GameContent;
using Xunit;

namespace Tests.Brirazo;

/// <summary>Mounting and owner, ignition and power, driving, and the lock.</summary>
public class MachineRideTests
{
    /// <summary>
    /// The host's server-side player entity; its MountedOn shows which seat, if any, the player
    /// sits in.
    /// </summary>
    private static EntityPlayer Player(Session s) => s.Host.ServerPlayer.Entity;

    [Fact]
    public void EmptyHandMountsTheDriverSeatAndTheFirstRiderBecomesOwner()
    {
        using var s = new Session();
        var m = new Machine(s);
        // A sneak right click on selection 1 with an empty hand opens the machine dialog but does
        // not seat the player, so Mount is used next to get into the seat.
        s.Run($"use {m.Id}:1 sneak");
        Assert.Contains(s.Host.Client.HostGui.OpenedGuis, d => d is GuiDialogMachine);
        Assert.Null(Player(s).MountedOn);

        // The first mount into seat 0 gives the owner the mounting player's uid and returns this
        // message, plays a thud on the server, and shows the same passenger on the client copy.
        Assert.Contains("You are now the owner of this machine.", m.Mount());
        Assert.Same(m.Server.GetBehavior<EntityBehaviorSeatable>().Seats[0], Player(s).MountedOn);
        Assert.Equal("uid-player", m.Owner);
        Assert.Contains(s.Host.SoundLog, l => l.StartsWith("[server sound] game:sounds/thud"));
        Assert.Same(s.Host.ClientPlayer.Entity, m.Client.GetBehavior<EntityBehaviorSeatable>().Seats[0].Passenger);

        // The rider gets off by sneaking and right clicking.
        s.Run($"use {m.Id}:1 sneak");
        Assert.Null(Player(s).MountedOn);
    }

    [Fact]
    public void OwnerIsClaimedOnlyOnce()
    {
        using var s = new Session();
        var m = new Machine(s);
        // When an owner is already set, mounting neither reports ownership nor replaces the uid.
        m.Owner = "uid-other";
        Assert.DoesNotContain("owner", m.Mount());
        Assert.Equal("uid-other", m.Owner);
    }

    [Fact]
    public void IgnitionKeyPowersOnWithChargeAndTakingItOutPowersOff()
    {
        using var s = new Session();
        var m = new Machine(s);
        // PowerOn with its default charge puts the key into accessory slot 5, which is why
        // Inventory[5] is filled.
        m.PowerOn();
        Assert.True(m.Powered);
        Assert.False(m.Server.GetBehavior<EntityBehaviorRideableAccessories>().Inventory[5].Empty);

        // Using selection 6 pulls the key back into the active hotbar slot, and the 0.1 s tick
        // lets the machine see the empty ignition and power off.
        s.Run($"use {m.Id}:6", "tick 0.1");
        Assert.False(m.Powered);
        Assert.Equal(Machine.Key, s.Host.ServerPlayer.InventoryManager.ActiveHotbarSlot.Itemstack.Collectible.Code.ToString());
    }

    [Fact]
    public void KeyWithoutChargeLeavesItOff()
    {
        using var s = new Session();
        var m = new Machine(s);
        // With the key in but zero charge, ten ticks of 0.1 s (one second in all) never turn the
        // power on.
        m.PowerOn(charge: 0);
        for (int i = 0; i < 10; i++)
        {
            s.Run("tick 0.1");
            Assert.False(m.Powered);
        }
    }

    [Fact]
    public void WithNobodyDrivingItPowersOffAfterTheDelayAndStaysOffUntilSomeoneMounts()
    {
        using var s = new Session();
        var m = new Machine(s);
        m.PowerOn(charge: 500);
        // With nobody mounted, power is still on at 29 s and gone by 30.5 s, so the idle delay
        // ends between those two times; the further 5 s show it does not come back by itself.
        s.Run("tick 29");
        Assert.True(m.Powered);
        s.Run("tick 1.5");
        Assert.False(m.Powered);
        s.Run("tick 5");
        Assert.False(m.Powered);

        // Mounting powers it on again, and with a driver seated 40 s pass without the idle
        // shutdown.
        m.Mount();
        Assert.True(m.Powered);
        s.Run("tick 40");
        Assert.True(m.Powered);
    }

    [Fact]
    public void PoweredAndChargedTheDriverMovesAndTurnsIt()
    {
        using var s = new Session();
        var m = new Machine(s);
        m.Mount();
        m.PowerOn();
        // From Z 3, one second forward ends between 5.5 and 6.5, so it moves about 3 blocks per
        // second along +Z, and the seated player moves with it.
        s.Run("hold forward", "tick 1", "release forward");
        Assert.InRange(m.Position.Z, 5.5, 6.5);
        Assert.Equal(0, m.Position.X, 3);
        Assert.Equal(m.Position.Z, Player(s).ServerPos.Z, 3);

        // Two seconds of turning left bring yaw to about PI/2, roughly PI/4 per second. At that
        // yaw, a second backward moves it about 3 along -X, and Y stays at 100.
        s.Run("hold left", "tick 2", "release left");
        Assert.Equal(System.Math.PI / 2, m.Server.ServerPos.Yaw, 2);
        s.Run("hold backward", "tick 1", "release backward");
        Assert.InRange(m.Position.X, -3.5, -2.5);
        Assert.Equal(100, m.Position.Y, 3);
    }

    [Fact]
    public void EachTypeDrivesAtItsOwnConfiguredSpeed()
    {
        using var s = new Session();
        var m = new Machine(s);
        m.Mount();
        m.PowerOn();
        // The 0.1 s tick before each drive lets the new assembly take effect. The darter goes from
        // Z 3 to about 7 in a second, about 4 per second; the hauler then adds only about 1 more
        // in its second.
        m.Store(m.Server.StorageVCM.InventorySlotAssembly, "brirazo:temporalassembly-ground-darter");
        s.Run("tick 0.1", "hold forward", "tick 1", "release forward");
        Assert.InRange(m.Position.Z, 6.5, 7.5);

        m.Store(m.Server.StorageVCM.InventorySlotAssembly, "brirazo:temporalassembly-flying-hauler");
        s.Run("tick 0.1", "hold forward", "tick 1", "release forward");
        Assert.InRange(m.Position.Z, 7.5, 8.5);
    }

    [Fact]
    public void UnpoweredEmptyOrBrokenItDoesNotMove()
    {
        using var s = new Session();
        var m = new Machine(s);
        m.Mount();
        // Unpowered, a second of forward leaves Z at its starting 3.
        s.Run("hold forward", "tick 1");
        Assert.Equal(3, m.Position.Z, 3);

        s.Run("release forward", "tick 0.1");
        m.PowerOn();
        // Powered but with zero charge it still stays put. Setting the charge to 300 and ticking
        // brings the power back, and after that the broken flag alone is enough to stop it.
        m.Charge = 0;
        s.Run("hold forward", "tick 1", "release forward", "tick 0.1");
        Assert.Equal(3, m.Position.Z, 3);

        m.Charge = 300;
        s.Run("tick 0.1");
        Assert.True(m.Powered);
        m.Server.WatchedAttributes.SetBool("wa-machine-status-broken_vcm", true);
        s.Run("hold forward", "tick 1");
        Assert.Equal(3, m.Position.Z, 3);
    }

    [Fact]
    public void GravityPullsItDownUnlessItRunsAndOnlyFlyingTypesClimb()
    {
        using var s = new Session();
        var m = new Machine(s);
        m.Mount();
        m.PowerOn();
        // A basic machine that drives and then jumps keeps Y at 100, and while it runs gravity is
        // switched off on the entity.
        s.Run("hold forward", "tick 1", "release forward", "hold jump", "tick 1", "release jump");
        Assert.Equal(100, m.Position.Y, 3);
        Assert.False(m.Server.ApplyGravity);

        // Only the flying darter climbs: a second of jump raises it about 1 block, and half a
        // second of sneak lowers it about 0.5.
        m.Store(m.Server.StorageVCM.InventorySlotAssembly, "brirazo:temporalassembly-flying-darter");
        s.Run("hold jump", "tick 1", "release jump");
        Assert.InRange(m.Position.Y, 100.8, 101.2);
        s.Run("hold sneak", "tick 0.5", "release sneak");
        Assert.InRange(m.Position.Y, 100.3, 100.7);

        // Taking the key out powers it off and turns gravity on; within one second it falls from
        // about 100.5 to below 96.
        s.Run($"use {m.Id}:6", "tick 0.1");
        Assert.True(m.Server.ApplyGravity);
        s.Run("tick 1");
        Assert.True(m.Position.Y < 96);
    }

    [Fact]
    public void DriverKeysReachTheServerAsMachineControls()
    {
        using var s = new Session();
        var m = new Machine(s);
        m.Mount();
        // A held key reaches the server, is stored as a watched input attribute, and is read back
        // into MachineControls on both the server and the client copy; controls not held, such as
        // Dismount, stay false.
        s.Run("hold sprint", "tick 0.2");
        Assert.True(m.Server.WatchedAttributes.GetBool("input-sprint_vcm"));
        Assert.True(m.Server.MachineControls.Sprint);
        Assert.False(m.Server.MachineControls.Dismount);
        Assert.True(m.Client.MachineControls.Sprint);

        // On the next tick, releasing a key clears its attribute and the newly held key is set.
        s.Run("release sprint", "hold forward", "tick 0.2");
        Assert.False(m.Server.WatchedAttributes.GetBool("input-sprint_vcm"));
        Assert.True(m.Server.WatchedAttributes.GetBool("input-forward_vcm"));

        // Keys from a player who is not driving are dropped; a driver who gets off lets go of them.
        s.Run($"use {m.Id}:1 sneak", "tick 0.1");
        Assert.False(m.Server.MachineControls.Forward);
        m.Server.OnReceivedClientPacket(s.Host.ServerPlayer, EntityMountable.PacketIdMachineControls, new byte[] { 1, 0, 0, 0 });
        Assert.False(m.Server.MachineControls.Forward);
    }

    [Fact]
    public void LockingKeyLocksItAgainstOtherPlayersOnInteractAndAttack()
    {
        using var s = new Session();
        var m = new Machine(s);
        m.Mount();
        // The lock key is given, placed into the locking slot through selection 7, and a sneak use
        // on the machine then sets the locked flag.
        s.Run($"give {Machine.LockKey}", $"use {m.Id}:7", "tick 0.1", $"use {m.Id} sneak");
        Assert.True(m.Server.WatchedAttributes.GetBool("wa-machine-status-locked_vcm"));

        // Changing the owner makes the local player a stranger. The sound log is cleared so that
        // the thud found next comes from the refused use.
        m.Owner = "uid-other";
        s.Host.SoundLog.Clear();
        Assert.Contains("Access denied: this machine is locked.", s.Run($"use {m.Id}:1"));
        Assert.Null(Player(s).MountedOn);
        Assert.Contains(s.Host.SoundLog, l => l.StartsWith("[server sound] game:sounds/thud"));

        // An attack with a hammer is refused in the same way, and health stays at the full 20.
        s.Run("give game:hammer");
        Assert.Contains("Access denied: this machine is locked.", s.Run($"attack {m.Id}:1"));
        Assert.Equal(20, m.Health);
    }

    [Fact]
    public void OnlyTheOwnerUsesTheLockingSlotAndAnUnlockedMachineLetsAnyoneIn()
    {
        using var s = new Session();
        var m = new Machine(s);
        m.Owner = "uid-other";
        // A non-owner who puts the lock key into selection 7 is refused, and slot 6 stays empty.
        s.Run($"give {Machine.LockKey}");
        Assert.Contains("Access denied: this machine is not yours.", s.Run($"use {m.Id}:7"));
        Assert.True(m.Server.GetBehavior<EntityBehaviorRideableAccessories>().Inventory[6].Empty);

        // Switching to hotbar slot 8 takes the lock key out of hand; with no lock set, a stranger
        // can still mount.
        s.Run("slot 8");
        Assert.DoesNotContain("denied", m.Mount());
        Assert.NotNull(Player(s).MountedOn);
    }
}
