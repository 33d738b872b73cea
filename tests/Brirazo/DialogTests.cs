/*
 * Drives the machine dialog through a Session's text commands and checks the results in both the
 * server and client worlds. It covers who may open the dialog (the driver seat, a sneak-click, the
 * hotkey), what each screen shows for an assembly and its storage boxes, and what the buttons and
 * slots change on the server. Each test builds its own Session and disposes it. The helpers spawn
 * or ride a machine and write its watched attributes, assembly item or locking key straight onto
 * the entities. Tick or frame commands then carry those changes to the client and the dialog.
 * Reflection reaches the dialog handlers that have no widget.
 */
using System.Linq;
using System.Reflection;
using brirazo.src.client.dialog;
using brirazo.src.common.entity;
using Host;
using Vintagestory.API.Common;
using Vintagestory.GameContent;
using Xunit;

namespace Tests.Brirazo;

public class DialogTests
{
    /// <summary>
    /// These are watched-attribute keys read and written on the machine entities. Each must equal
    /// the key the machine code stores under, or the asserts read defaults instead of the real
    /// state.
    /// </summary>
    private const string Locked = "wa-machine-status-locked_vcm";
    private const string Owner = "wa-machine-status-owner_vcm";
    private const string Powered = "wa-machine-status-powered_vcm";
    private const string Charge = "fuel-batterycharge_vcm";
    private const string Health = "wa-systemdurability-healthcurrent_vcm";

    /// <summary>
    /// Reads the server world unless another side is passed. The cast fails if the id names an
    /// entity of another type.
    /// </summary>
    private static EntityMachineComplete Machine(Session s, long id, SideApi? side = null) => (EntityMachineComplete)(side ?? s.Host.Server).HostWorld.GetEntityById(id);

    /// <summary>
    /// SingleOrDefault returns null when no machine dialog is open and throws if two are open, so
    /// every call also checks that no duplicate dialog was built.
    /// </summary>
    private static GuiDialogMachine? Dialog(Session s) => s.Host.Client.HostGui.OpenedGuis.OfType<GuiDialogMachine>().SingleOrDefault();

    /// <summary>
    /// The spawn reply ends with the new entity id after its last space. The id is parsed from that
    /// last word.
    /// </summary>
    private static long Spawn(Session s) => long.Parse(s.Run("spawn brirazo:machinebasic-basic 2 100 0").Split(' ').Last());

    /// <summary>A machine whose driver seat the player takes, so that the player owns it.</summary>
    private static long RiddenMachine(Session s)
    {
        long id = Spawn(s);
        // Using selection box 1 of the entity mounts the driver seat, which makes the player the
        // owner. The 0.2 s tick lets the mount settle before callers look for the dialog.
        s.Run($"use {id}:1", "tick 0.2");
        return id;
    }

    /// <summary>Another player's machine, locked by the key in its locking slot (on both sides, as each side's tick reads it).</summary>
    private static void LockForSomeoneElse(Session s, long id)
    {
        // The owner is written only on the server entity. The locking key, by contrast, goes into
        // the inventory on each side separately.
        Machine(s, id).WatchedAttributes.SetString(Owner, "uid-someoneelse");
        foreach (var side in new SideApi[] { s.Host.Server, s.Host.Client })
        {
            var machine = Machine(s, id, side);
            // Each side looks the key item up in its own world, so each stack is built from that
            // side's item registry.
            machine.GetBehavior<EntityBehaviorRideableAccessories>().Inventory[machine.RideableAccessoriesSlotLockingSlot].Itemstack =
                new ItemStack(side.HostWorld.GetItem(new AssetLocation("brirazo:basicmachinerideableaccessories-lockingkey")), 1);
        }
        // A short tick lets both sides run once with the new owner and key before the caller acts.
        s.Run("tick 0.1");
    }

    /// <summary>
    /// An item with that code in the assembly slot on both sides; the slot's filter takes only the
    /// work-in-progress assembly class, which no item type uses.
    /// </summary>
    private static void SetAssembly(Session s, long id, string path)
    {
        foreach (var side in new SideApi[] { s.Host.Server, s.Host.Client })
        {
            var machine = Machine(s, id, side);
            var slot = machine.StorageVCM.Inventory[machine.StorageVCM.InventorySlotAssembly];
            // A bare Item carrying only a code is built here rather than fetched from the world,
            // because the slot's filter lets no registered item type in. The stack is assigned to
            // the slot directly.
            slot.Itemstack = new ItemStack(new Item { Code = new AssetLocation("brirazo", path) }, 1);
            // MarkDirty raises the slot's change notice. In
            // ScreensFollowTheAssemblyAndTheStorageBoxes the gui is read right after the first two
            // calls with no frame between, so the dialog is expected to react to this notice.
            slot.MarkDirty();
        }
    }

    /// <summary>
    /// Calls a non-public instance handler by name with no arguments. If the handler is renamed,
    /// GetMethod returns null and the Invoke throws NullReferenceException, so the test cannot pass
    /// silently.
    /// </summary>
    private static void Press(GuiDialogMachine dialog, string handler)
        => typeof(GuiDialogMachine).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(dialog, null);

    /// <summary>
    /// Riding the machine opens the dialog once. The server player then has exactly one open
    /// inventory, whose name carries the machine id. Closing the dialog empties that list on the
    /// server, and the hotkey builds a new dialog.
    /// </summary>
    [Fact]
    public void OwnerInTheDriverSeatGetsTheDialogOnceAndTheHotkeyOpensItAgain()
    {
        using var s = new Session();
        long id = RiddenMachine(s);
        var dialog = Dialog(s);
        Assert.Contains($"titlebar \"Machine Menu | ID: {id}\"", s.Run("gui"));
        s.Run("tick 1");
        // Assert.Same fails if the one-second tick replaced the first dialog with a second one.
        Assert.Same(dialog, Dialog(s));
        Assert.Equal(new[] { $"machineInventoryVCM-{id}" }, s.Host.ServerPlayer.InventoryManager.OpenInventories);

        Assert.Equal("closed GuiDialogMachine", s.Run("close"));
        s.Run("tick 1");
        Assert.Null(Dialog(s));
        Assert.Empty(s.Host.ServerPlayer.InventoryManager.OpenInventories);
        s.Run("key hotkey-opendialog_vcm");
        Assert.NotNull(Dialog(s));
    }

    /// <summary>
    /// From outside the machine the hotkey opens nothing. A sneak-click opens the dialog and it
    /// lasts while the owner matches the player. For another owner the click still opens it, but
    /// the next frame closes it. Once the machine is locked, the click is refused with a chat line
    /// and nothing opens.
    /// </summary>
    [Fact]
    public void SneakClickFromOutsideOpensItAndOnlyTheOwnerKeepsIt()
    {
        using var s = new Session();
        long id = Spawn(s);
        s.Run("key hotkey-opendialog_vcm");
        Assert.Null(Dialog(s));
        Machine(s, id).WatchedAttributes.SetString(Owner, "uid-player");
        // The frame runs the dialog's per-frame check; with the player as owner, the dialog must
        // survive it.
        s.Run($"use {id}:1 sneak", "frame");
        Assert.NotNull(Dialog(s));

        s.Run("close");
        Machine(s, id).WatchedAttributes.SetString(Owner, "uid-someoneelse");
        // The 0.1 s tick runs before the click so that the click sees the changed owner.
        s.Run("tick 0.1", $"use {id}:1 sneak");
        Assert.NotNull(Dialog(s));
        s.Run("frame");
        Assert.Null(Dialog(s));

        LockForSomeoneElse(s, id);
        Assert.Contains("[chat] Access denied: this machine is locked.", s.Run($"use {id}:1 sneak"));
        Assert.Null(Dialog(s));
    }

    /// <summary>
    /// With an assembly set, the main screen shows the fuel texts and the empty fuel slot, and
    /// hides convert-to-item. After health 10 and charge 90 are set and a frame runs, the overlay
    /// reads Health: 10/20 and the time 01m:30s. The recharge light appears only once pellets are
    /// in the fuel slot.
    /// </summary>
    [Fact]
    public void MainScreenShowsTheMachineAndTheOverlayFollowsItEachFrame()
    {
        using var s = new Session();
        long id = RiddenMachine(s);
        SetAssembly(s, id, "temporalassembly-basic");
        string gui = s.Run("gui");
        Assert.Contains($"vc-machinedialog-main: titlebar \"Machine Menu | ID: {id}\"", gui);
        Assert.Contains("statictext \"Total fuel time\"", gui);
        Assert.Contains("statictext \"Max Capacity\"", gui);
        Assert.Contains("statictext \"10m:00s\"", gui);
        Assert.Contains("slotgrid [slot-fuel] \"empty\"", gui);
        Assert.DoesNotContain("button-converttoitem", gui);

        Machine(s, id).WatchedAttributes.SetInt(Health, 10);
        Machine(s, id).WatchedAttributes.SetInt(Charge, 90);
        s.Run("tick 0.05", "frame");
        gui = s.Run("gui");
        Assert.Contains("vc-machinedialog-main-overlay: statictext \"Health: 10/20\"", gui);
        // The exact bounds pin the durability bar's layout: position 74,120, size 0x0 and padding
        // 24,5.
        Assert.Contains("customdraw \"onDrawDurabilityBarImage\" at 74,120 0x0 padding 24,5", gui);
        Assert.Contains("statictext \"01m:30s\"", gui);
        Assert.Contains("customdraw \"onDrawFuelBarImage\"", gui);
        Assert.DoesNotContain("onDrawCanRechargeBatteryGreenLight", gui);

        s.Run("give brirazo:pellets 2", "click slot-fuel", "frame");
        Assert.Contains("onDrawCanRechargeBatteryGreenLight", s.Run("gui"));
    }

    /// <summary>
    /// Without an assembly, the screen shows the placeholder text, the assembly slot and both
    /// buttons. A ground hauler adds crate slots up to slot-storagecrate4, but the Storage window
    /// appears only after chests go into crates 1 and 3. That window then lists slot-storagecrate2
    /// but not slot-storagecrate3. A carrier removes crate slot 4 and shows carrier slots in the
    /// window.
    /// </summary>
    [Fact]
    public void ScreensFollowTheAssemblyAndTheStorageBoxes()
    {
        using var s = new Session();
        long id = RiddenMachine(s);
        string gui = s.Run("gui");
        Assert.Contains("statictext \"No assembly item\"", gui);
        Assert.Contains("slotgrid [slot-assembly]", gui);
        Assert.Contains("button [button-converttoitem]", gui);
        Assert.Contains("button [button-locking]", gui);

        SetAssembly(s, id, "temporalassembly-ground-hauler");
        gui = s.Run("gui");
        Assert.Contains("statictext \"Max Capacity\"", gui);
        Assert.Contains("vcm-machinedialog-storagecrates: slotgrid [slot-storagecrate4]", gui);
        Assert.DoesNotContain("storagecrates-inventory", gui);
        s.Run("give game:chest-east", "click slot-storagecrate1", "give game:chest-east", "click slot-storagecrate3", "frame");
        gui = s.Run("gui");
        Assert.Contains("vcm-machinedialog-storagecrates-inventory: titlebar \"Storage\"", gui);
        Assert.Contains("vcm-machinedialog-storagecrates-inventory: slotgrid [slot-storagecrate2]", gui);
        Assert.DoesNotContain("vcm-machinedialog-storagecrates-inventory: slotgrid [slot-storagecrate3]", gui);

        SetAssembly(s, id, "temporalassembly-ground-carrier");
        s.Run("frame");
        gui = s.Run("gui");
        Assert.DoesNotContain("slot-storagecrate4", gui);
        Assert.Contains("vcm-machinedialog-storagecrates-inventory: slotgrid [slot-storagecarrier1]", gui);
    }

    /// <summary>
    /// A sneak-click on a locked machine is refused, so the client's open-from-outside path is
    /// called directly. The screen it builds holds only the locked text and no fuel slot, and the
    /// first frame closes it.
    /// </summary>
    [Fact]
    public void LockedScreenIsBuiltForAnyoneButTheOwnerAndTheFirstFrameClosesIt()
    {
        using var s = new Session();
        long id = Spawn(s);
        LockForSomeoneElse(s, id);
        var machine = Machine(s, id, s.Host.Client);
        machine.MachineVCM.MachineGuiVCM.OpenGUIPassengerFromOutside(s.Host.ClientPlayer.Entity, machine.StorageVCM.Inventory);
        string gui = s.Run("gui");
        Assert.Contains("statictext \"Locked: you are not the owner\"", gui);
        Assert.DoesNotContain("slot-fuel", gui);
        s.Run("frame");
        Assert.Null(Dialog(s));
    }

    /// <summary>
    /// A non-owner's click leaves the entity in place. The owner's click removes the machine from
    /// both worlds, dismounts the player, closes the dialog, and drops the pellets and a packed
    /// item that keeps health 15. Picking the item up, using it toward 0 100 3 with a one-second
    /// hold and ticking 3 s gives one machine again, with the owner, health and charge restored.
    /// </summary>
    [Fact]
    public void ConvertToItemPacksTheMachineAndThrowingTheItemGivesItBack()
    {
        using var s = new Session();
        long id = RiddenMachine(s);
        // Anyone but its owner is refused.
        Machine(s, id).WatchedAttributes.SetString(Owner, "uid-someoneelse");
        s.Run("click button-converttoitem");
        Assert.NotNull(s.Host.Server.HostWorld.GetEntityById(id));
        Machine(s, id).WatchedAttributes.SetString(Owner, "uid-player");
        // The tick lets the restored owner take effect, and the hotkey makes sure the dialog is
        // open for the clicks that follow.
        s.Run("tick 0.1", "key hotkey-opendialog_vcm");

        Machine(s, id).WatchedAttributes.SetInt(Health, 15);
        Machine(s, id).WatchedAttributes.SetInt(Charge, 120);
        s.Run("give brirazo:pellets 3", "click slot-fuel", "click button-converttoitem");

        Assert.Null(s.Host.Server.HostWorld.GetEntityById(id));
        Assert.Null(s.Host.Client.HostWorld.GetEntityById(id));
        Assert.Null(s.Host.ServerPlayer.Entity.MountedOn);
        Assert.Null(Dialog(s));
        var lying = s.Host.Server.HostWorld.Entities.Values.OfType<EntityItem>().ToList();
        Assert.Contains(lying, e => e.Itemstack.ToString() == "3x brirazo:pellets");
        var packed = lying.Single(e => e.Itemstack.Collectible.Code.Path == "machinecomplete-basic");
        Assert.Equal(15, packed.Itemstack.Attributes.GetInt(Health));

        s.Run($"pickup {packed.EntityId}", "use 0 100 3 1.0", "tick 3");
        var back = s.Host.Server.HostWorld.Entities.Values.OfType<EntityMachineComplete>().Single();
        Assert.Equal("uid-player", back.WatchedAttributes.GetString(Owner));
        Assert.Equal(15, back.WatchedAttributes.GetInt(Health));
        Assert.Equal(120, back.WatchedAttributes.GetInt(Charge));
    }

    /// <summary>
    /// Each Sync after a server-side owner change brings the client's copy in line before the next
    /// click. A power-on with no charge posts a chat line and stays off. With charge 100 the
    /// machine powers on, and the off handler clears the flag again.
    /// </summary>
    [Fact]
    public void LockButtonAndPowerTogglesReachTheServerAndItsMessageReachesThePlayer()
    {
        using var s = new Session();
        long id = RiddenMachine(s);
        s.Run("click button-locking");
        Assert.True(Machine(s, id).WatchedAttributes.GetBool(Locked));
        // Anyone but its owner is refused.
        Machine(s, id).WatchedAttributes.SetString(Owner, "uid-someoneelse");
        s.Host.Sync();
        s.Run("click button-locking");
        // A click that got through would unlock the machine, so a flag that stays true shows the
        // non-owner was refused.
        Assert.True(Machine(s, id).WatchedAttributes.GetBool(Locked));
        Machine(s, id).WatchedAttributes.SetString(Owner, "uid-player");
        s.Host.Sync();

        // No button shows the power toggles; they are pressed as the dialog would.
        Press(Dialog(s)!, "OnTogglePowerOn");
        Assert.Contains("[chat] No battery charge: unable to power on.", s.Host.Output);
        Assert.False(Machine(s, id).WatchedAttributes.GetBool(Powered));
        Machine(s, id).WatchedAttributes.SetInt(Charge, 100);
        s.Host.Sync();
        Press(Dialog(s)!, "OnTogglePowerOn");
        Assert.True(Machine(s, id).WatchedAttributes.GetBool(Powered));
        Press(Dialog(s)!, "OnTogglePowerOff");
        Assert.False(Machine(s, id).WatchedAttributes.GetBool(Powered));
    }

    /// <summary>
    /// Health 0 makes the machine broken after a tick. The rebuilt dialog still offers
    /// convert-to-item but no lock button.
    /// </summary>
    [Fact]
    public void LockButtonIsShownOnlyForAnOwnedIntactMachine()
    {
        using var s = new Session();
        long id = RiddenMachine(s);
        Machine(s, id).WatchedAttributes.SetInt(Health, 0);
        // Closing and reopening rebuilds the dialog, so it reflects the broken state.
        s.Run("tick 0.1", "close", "key hotkey-opendialog_vcm");
        Assert.True(Machine(s, id).WatchedAttributes.GetBool("wa-machine-status-broken_vcm"));
        string gui = s.Run("gui");
        Assert.Contains("button [button-converttoitem]", gui);
        Assert.DoesNotContain("button-locking", gui);
    }

    /// <summary>
    /// A slot click moves the five held pellets into storage slot 0 on the server and empties the
    /// hand. After UnloadAndLoad, the new entity holds the same stack and the player is no longer
    /// mounted.
    /// </summary>
    [Fact]
    public void SlotClickReachesTheServerAndTheStorageIsSavedAndLoadedWithTheMachine()
    {
        using var s = new Session();
        long id = RiddenMachine(s);
        s.Run("give brirazo:pellets 5", "click slot-fuel");
        var machine = Machine(s, id);
        Assert.Equal("5x brirazo:pellets", machine.StorageVCM.Inventory[0].ToString());
        Assert.True(s.Host.ServerPlayer.InventoryManager.ActiveHotbarSlot.Empty);

        var loaded = (EntityMachineComplete)s.Host.UnloadAndLoad(machine);
        Assert.Equal("5x brirazo:pellets", loaded.StorageVCM.Inventory[0].ToString());
        // The rider gets off the machine that went away.
        Assert.Null(s.Host.ServerPlayer.Entity.MountedOn);
    }

    /// <summary>
    /// A stick is rejected: the fuel slot stays empty on both sides and the stick stays in the
    /// server player's hand.
    /// </summary>
    [Fact]
    public void FuelSlotTakesOnlyPellets()
    {
        using var s = new Session();
        long id = RiddenMachine(s);
        s.Run("give game:stick", "click slot-fuel");
        Assert.True(Machine(s, id).StorageVCM.Inventory[0].Empty);
        Assert.True(Machine(s, id, s.Host.Client).StorageVCM.Inventory[0].Empty);
        Assert.Equal("1x game:stick", s.Host.ServerPlayer.InventoryManager.ActiveHotbarSlot.ToString());
    }

    /// <summary>
    /// When the machine is locked for another owner, a fuel click changes neither side's slot. The
    /// client's hand also keeps all five pellets, so nothing moved even in the client's copy.
    /// </summary>
    [Fact]
    public void SlotClicksOfAnyoneButTheOwnerOfALockedMachineAreDropped()
    {
        using var s = new Session();
        long id = RiddenMachine(s);
        s.Run("give brirazo:pellets 5");
        LockForSomeoneElse(s, id);
        s.Run("click slot-fuel");
        Assert.True(Machine(s, id).StorageVCM.Inventory[0].Empty);
        Assert.True(Machine(s, id, s.Host.Client).StorageVCM.Inventory[0].Empty);
        Assert.Equal("5x brirazo:pellets", s.Host.ClientPlayer.InventoryManager.ActiveHotbarSlot.ToString());
    }
}
