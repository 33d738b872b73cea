/*
 * Checks the part's items and its charger block through a Session's text commands. It covers item
 * names and descriptions, throwing a chassis and picking it up, construction kits, finishing a
 * chassis with the arc spanner, throwing and unfolding a packed machine, the detailing kit, the
 * admin tools, and the charger's animation and info. The helpers build on one another: Floored
 * lays a floor, Chassis throws one and lets it land, ApplyKits gives each kit and sneak-uses it,
 * and Machine runs all three kits and then the spanner. Most checks read watched attributes on the
 * server entities, or the chat or info text the commands return.
 */
using System.Linq;
using brirazo.src.client.dialog;
using brirazo.src.common.entity;
using brirazo.src.common.entity.thrown;
using Newtonsoft.Json.Linq;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.GameContent;
using Xunit;

namespace Tests.Brirazo;

/// <summary>The machines part's items and charger block, driven through the example's verbs.</summary>
public class ItemTests
{
    /// <summary>
    /// These are attribute keys shared by the chassis, the machine and the held item. The asserts
    /// compare the values stored under them.
    /// </summary>
    private const string Owner = "wa-machine-status-owner_vcm";
    private const string Panel = "a-detailingkit-texturepanel_vcm";
    private const string Metal = "a-detailingkit-texturemetal_vcm";

    /// <summary>
    /// Lays cobblestone from -4 99 -4 to 4 99 20, so thrown entities come to rest at y 100 in the
    /// area ahead of the player. The throw tests expect them there, with z above 2 or 5.
    /// </summary>
    private static Session Floored()
    {
        var s = new Session();
        s.Run("place game:cobblestone -4 99 -4 4 99 20");
        return s;
    }

    /// <summary>
    /// Single throws unless exactly one entity of that type exists on the chosen side, so each call
    /// also checks that no duplicate was spawned.
    /// </summary>
    private static T Single<T>(Session s, bool client = false) where T : Entity =>
        (client ? s.Host.Client.HostWorld : s.Host.Server.HostWorld).Entities.Values.OfType<T>().Single();

    /// <summary>
    /// Returns the active hotbar slot of the server or client player. Tests read both sides to
    /// catch a change made on only one of them.
    /// </summary>
    private static ItemSlot Held(Session s, bool client = false) =>
        (client ? s.Host.ClientPlayer : s.Host.ServerPlayer).InventoryManager.ActiveHotbarSlot;

    /// <summary>A thrown chassis, landed; the next hotbar slot is selected.</summary>
    private static EntityMachineChassis Chassis(Session s)
    {
        // The 1.0 hold is above the threshold that the throw test finds between 0.3 and 0.4. The
        // one-second tick lets the chassis land. Selecting slot 1 moves off slot 0, which the
        // throw left empty.
        s.Run("give brirazo:machinechassis-basic", "use 1.0", "tick 1", "slot 1");
        return Single<EntityMachineChassis>(s);
    }

    /// <summary>Each kit in its own slot, applied with sneak and right click.</summary>
    private static string ApplyKits(Session s, long id, params string[] kits)
    {
        string said = "";
        // Each kit goes into its own slot, starting at slot 1, so different kits never stack
        // together. Only the reply to the last use is kept and returned.
        for (int i = 0; i < kits.Length; i++) said = s.Run($"slot {i + 1}", $"give brirazo:constructionkit-{kits[i]}", $"use {id} sneak");
        return said;
    }

    /// <summary>A chassis finished with the arc spanner; its machine.</summary>
    private static EntityMachineComplete Machine(Session s)
    {
        var chassis = Chassis(s);
        ApplyKits(s, chassis.EntityId, "panel", "metal", "cloth");
        // Slot 4 comes after the three kit slots. The spanner is used with a half-second sneak
        // hold, and the 0.1 s tick lets the machine replace the chassis before Single looks for
        // it.
        s.Run("slot 4", "give brirazo:arcspanner", $"use {chassis.EntityId} sneak 0.5", "tick 0.1");
        return Single<EntityMachineComplete>(s);
    }

    /// <summary>
    /// Every item and block in the brirazo domain must have a translated name, so no name may
    /// contain the raw domain. The give reply carries the name, code, slot and description text.
    /// </summary>
    [Fact]
    public void GiveShowsEachItemsNameAndInfo()
    {
        using var s = new Session();
        foreach (var c in s.Host.Client.HostWorld.Items.Cast<CollectibleObject>().Concat(s.Host.Client.HostWorld.Blocks).Where(c => c.Code.Domain == "brirazo"))
            Assert.DoesNotContain("brirazo:", new ItemStack(c).GetName());
        Assert.Equal("gave 1x Basic engine battery (brirazo:basicmachinerideableaccessories-enginebattery-basic) in slot 0\nEngine battery. Runs the machine for 30m:00s.",
            s.Run("give brirazo:basicmachinerideableaccessories-enginebattery-basic"));
        Assert.Contains("Adds a 12 slot storage", s.Run("slot 1", "give brirazo:basicmachinerideableaccessories-storagecontainer-advanced"));
        Assert.Contains("Temporal assembly. Adds +300.", s.Run("slot 2", "give brirazo:basicmachinerideableaccessories-temporalassembly-mastercraft"));
        Assert.Contains("Clears the machine's owner and lock.", s.Run("slot 3", "give brirazo:admintool-creatoreraser"));
        Assert.Contains("Fuel for a machine's battery.", s.Run("slot 4", "give brirazo:pellets"));
        Assert.Contains("Recharges the batteries", s.Run("slot 5", "give brirazo:machinecharger"));
    }

    /// <summary>
    /// A 0.3 s hold throws nothing and keeps the item. A 0.4 s hold throws it, empties the hand and
    /// records the thrower as owner. After one second the chassis rests at y 100 (checked to one
    /// decimal), ahead of the player and at the same z on the client. A sneak-use turns it back
    /// into a dropped item.
    /// </summary>
    [Fact]
    public void ChassisThrownAfterAHoldOfMoreThanATenthsFliesLandsAndIsPickedUpAgain()
    {
        using var s = Floored();
        s.Run("give brirazo:machinechassis-basic", "use 0.3");
        Assert.Empty(s.Host.Server.HostWorld.Entities.Values.OfType<EntityMachineChassis>());
        Assert.NotNull(Held(s).Itemstack);

        s.Run("use 0.4");
        var chassis = Single<EntityMachineChassis>(s);
        Assert.Null(Held(s).Itemstack);
        Assert.Equal("uid-player", chassis.WatchedAttributes.GetString(Owner));
        s.Run("tick 1");
        Assert.True(chassis.OnGround);
        // The precision argument of 1 compares y to one decimal place, which allows for small
        // settling offsets.
        Assert.Equal(100, chassis.ServerPos.Y, 1);
        Assert.True(chassis.ServerPos.Z > 2, "thrown ahead");
        Assert.Equal(chassis.ServerPos.Z, Single<EntityMachineChassis>(s, client: true).Pos.Z);

        s.Run($"use {chassis.EntityId} sneak");
        Assert.Empty(s.Host.Server.HostWorld.Entities.Values.OfType<EntityMachineChassis>());
        Assert.Equal("brirazo:machinechassis-basic", Single<EntityItem>(s).Itemstack.Collectible.Code.ToString());
    }

    /// <summary>
    /// The info text lists the kits still missing and the parts already applied. All three kits
    /// together bring the message that construction is finished. Only the client's kit items get a
    /// kitVariant attribute, yet the server's new chassis is expected to get oak, copper and red,
    /// so the chosen variant must travel from the client.
    /// </summary>
    [Fact]
    public void ConstructionKitsSetTheirPartAreUsedUpAndTheHoverTextFollows()
    {
        using var s = Floored();
        var chassis = Chassis(s);
        Assert.Contains("- Panel construction kit", s.Run($"info {chassis.EntityId}"));

        Assert.Equal("[chat] Construction kit applied.", ApplyKits(s, chassis.EntityId, "panel"));
        Assert.Null(Held(s).Itemstack);
        Assert.Equal("plank_basic", chassis.WatchedAttributes.GetString(Panel));
        string info = s.Run($"info {chassis.EntityId}");
        Assert.DoesNotContain("- Panel construction kit", info);
        Assert.Contains("- Metal construction kit", info);
        Assert.Contains("- Panels plank_basic", info);

        ApplyKits(s, chassis.EntityId, "panel", "metal", "cloth");
        Assert.Equal("cloth_basic", chassis.WatchedAttributes.GetString("a-detailingkit-texturecloth_vcm"));
        Assert.Contains("All construction kits applied.", s.Run($"info {chassis.EntityId}"));

        // Kits whose type names another variant fit that variant.
        foreach (var (kit, variant) in new[] { ("panel", "oak"), ("metal", "copper"), ("cloth", "red") })
            s.Host.Client.HostWorld.GetItem(new AssetLocation("brirazo:constructionkit-" + kit)).Attributes = new JsonObject(new JObject { ["kitVariant"] = variant });
        // Slot 0 is empty again after the first throw, so the new chassis is given and thrown from
        // there.
        s.Run("slot 0", "give brirazo:machinechassis-basic", "use 1.0", "tick 1");
        var next = s.Host.Server.HostWorld.Entities.Values.OfType<EntityMachineChassis>().Single(c => c != chassis);
        ApplyKits(s, next.EntityId, "panel", "metal", "cloth");
        Assert.Equal(("plank_oak", "metal_copper", "cloth_red"),
            (next.WatchedAttributes.GetString(Panel), next.WatchedAttributes.GetString(Metal), next.WatchedAttributes.GetString("a-detailingkit-texturecloth_vcm")));
    }

    /// <summary>
    /// With only two kits, the spanner leaves the chassis alive. The Machine helper then throws a
    /// second chassis and finishes it. Single finds only that machine, which has code flying1, the
    /// thrower as owner and metal_basic, while the spanner stays in hand.
    /// </summary>
    [Fact]
    public void ArcSpannerTurnsOnlyAFinishedChassisIntoTheThrowersMachine()
    {
        using var s = Floored();
        var chassis = Chassis(s);
        ApplyKits(s, chassis.EntityId, "panel", "metal");
        s.Run("slot 4", "give brirazo:arcspanner", $"use {chassis.EntityId} sneak 0.5", "tick 0.1");
        Assert.True(chassis.Alive);

        var machine = Machine(s);
        Assert.Equal("brirazo:machinebasic-flying1", machine.Code.ToString());
        Assert.Equal("uid-player", machine.WatchedAttributes.GetString(Owner));
        Assert.Equal("metal_basic", machine.WatchedAttributes.GetString(Metal));
        Assert.Equal("brirazo:arcspanner", Held(s).Itemstack.Collectible.Code.ToString());
        Assert.Single(s.Host.Client.HostWorld.Entities.Values.OfType<EntityMachineComplete>());
        Assert.Contains("panel brirazo:textures/entity/machine/plank_basic.png", s.Run($"info {machine.EntityId}"));
    }

    /// <summary>
    /// The packed item carries another player's uid, and the machine keeps it rather than taking
    /// the thrower's. After landing within half a second and two more seconds on the ground, the
    /// machine unfolds as machinebasic-basic with all seven carried values in its watched
    /// attributes.
    /// </summary>
    [Fact]
    public void PackedMachineFliesThenUnfoldsKeepingWhatTheItemCarried()
    {
        using var s = Floored();
        s.Run("give brirazo:machinecomplete-basic");
        var carried = Held(s).Itemstack.Attributes;
        carried.SetString(Owner, "uid-someone");
        carried.SetInt("wa-systemdurability-healthcurrent_vcm", 15);
        carried.SetInt("fuel-batterycharge_vcm", 70);
        carried.SetInt("wa-systemenergy-energycurrent_vcm", 40);
        carried.SetInt("vcm-energy-total", 300);
        carried.SetString("vcm-stored-name", "Rover");
        carried.SetString(Panel, "plank_oak");

        s.Run("use 1.0");
        var thrown = Single<EntityMachineThrown>(s);
        s.Run("tick 0.5");
        Assert.True(thrown.OnGround);
        Assert.True(thrown.ServerPos.Z > 5, "thrown ahead");
        s.Run("tick 2");
        var machine = Single<EntityMachineComplete>(s);
        Assert.Equal("brirazo:machinebasic-basic", machine.Code.ToString());
        var kept = machine.WatchedAttributes;
        Assert.Equal(("uid-someone", 15, 70, 40, 300, "Rover", "plank_oak"),
            (kept.GetString(Owner), kept.GetInt("wa-systemdurability-healthcurrent_vcm"), kept.GetInt("fuel-batterycharge_vcm"),
             kept.GetInt("wa-systemenergy-energycurrent_vcm"), kept.GetInt("vcm-energy-total"), kept.GetString("vcm-stored-name"), kept.GetString(Panel)));
    }

    /// <summary>
    /// Using the metal kit with no target opens the picker, and choosing metal_copper saves it on
    /// the held stack on both sides. On another owner's machine the kit paints nothing and is kept.
    /// It also paints nothing when the machine breaks during the hold. On the owner's intact
    /// machine it paints both worlds and is used up.
    /// </summary>
    [Fact]
    public void DetailingKitPicksOnTheClientAndPaintsOnlyTheOwnersMachine()
    {
        using var s = Floored();
        var machine = Machine(s);
        s.Run("slot 5", "give brirazo:detailingkit-metal", "use");
        Assert.Single(s.Host.Client.HostGui.OpenedGuis.OfType<GuiDialogDetailingKit>());
        Assert.Equal("[chat] Texture choice saved.", s.Run("click metal_copper"));
        Assert.Equal("metal_copper", Held(s).Itemstack.Attributes.GetString(Metal));
        Assert.Equal("metal_copper", Held(s, client: true).Itemstack.Attributes.GetString(Metal));

        machine.WatchedAttributes.SetString(Owner, "uid-someone");
        s.Host.Sync();
        s.Run($"use {machine.EntityId} sneak 0.5");
        Assert.Equal("metal_basic", machine.WatchedAttributes.GetString(Metal));
        Assert.NotNull(Held(s).Itemstack);

        machine.WatchedAttributes.SetString(Owner, "uid-player");
        s.Host.Sync();
        // The machine breaks while the kit is held on it: nothing is painted and the kit is kept.
        s.Host.Server.HostWorld.RegisterCallback(_ => machine.WatchedAttributes.SetBool("wa-machine-status-broken_vcm", true), 200);
        s.Run($"use {machine.EntityId} sneak 0.5");
        Assert.Equal("metal_basic", machine.WatchedAttributes.GetString(Metal));
        Assert.NotNull(Held(s).Itemstack);
        Assert.NotNull(Held(s, client: true).Itemstack);

        machine.WatchedAttributes.SetBool("wa-machine-status-broken_vcm", false);
        s.Host.Sync();
        Assert.Equal("[chat] Detailing kit applied.", s.Run($"use {machine.EntityId} sneak 0.5"));
        Assert.Equal("metal_copper", machine.WatchedAttributes.GetString(Metal));
        Assert.Equal("metal_copper", Single<EntityMachineComplete>(s, client: true).WatchedAttributes.GetString(Metal));
        Assert.Null(Held(s).Itemstack);
    }

    /// <summary>
    /// The maintenance tool raises health from 3 to 999. The owner eraser removes the owner
    /// attribute and clears the lock. The remover does nothing without sneak and removes the
    /// machine with it.
    /// </summary>
    [Fact]
    public void AdminToolsRepairFreeAndRemoveAMachine()
    {
        using var s = Floored();
        var machine = Machine(s);
        machine.WatchedAttributes.SetInt("wa-systemdurability-healthcurrent_vcm", 3);
        machine.WatchedAttributes.SetBool("wa-machine-status-locked_vcm", true);

        Assert.Equal("[chat] Machine fully repaired.", s.Run("slot 5", "give brirazo:admintool-maxmaintenance", $"use {machine.EntityId} sneak 0.5"));
        Assert.Equal(999, machine.WatchedAttributes.GetInt("wa-systemdurability-healthcurrent_vcm"));
        Assert.Equal("[chat] Machine owner cleared.", s.Run("slot 6", "give brirazo:admintool-creatoreraser", $"use {machine.EntityId} sneak 0.5"));
        Assert.False(machine.WatchedAttributes.HasAttribute(Owner));
        Assert.False(machine.WatchedAttributes.GetBool("wa-machine-status-locked_vcm"));
        s.Run("slot 7", "give brirazo:admintool-machineremover", $"use {machine.EntityId} 0.5");
        Assert.True(machine.Alive);
        Assert.Equal("[chat] Machine removed.", s.Run($"use {machine.EntityId} sneak 0.5"));
        Assert.Empty(s.Host.Server.HostWorld.Entities.Values.OfType<EntityMachineComplete>());
    }

    /// <summary>
    /// A fast creative rotor drives the charger at 0 100 3. Its info reads Recharging with one more
    /// dot each second and names the recharging animation. A slow rotor leaves the other charger
    /// Off with no animation. Replacing the fast rotor with air stops the first charger's animation
    /// within half a second.
    /// </summary>
    [Fact]
    public void ChargerPlaysItsAnimationAboveTheSpeedThresholdAndCyclesItsInfo()
    {
        using var s = new Session();
        s.Run("place game:creativerotor-fast 0 100 2", "place brirazo:machinecharger 0 100 3", "tick 0.5");
        Assert.Equal("brirazo:machinecharger at 0, 100, 3\n  Recharging.\n  \n  Power off a machine nearby to recharge its battery.\n  \n  Adds 30 charge every 12 s.\n  animations: recharging",
            s.Run("info 0 100 3"));
        Assert.Contains("Recharging..\n", s.Run("tick 1", "info 0 100 3"));
        Assert.Contains("Recharging...\n", s.Run("tick 1", "info 0 100 3"));

        s.Run("place game:creativerotor-slow 5 100 2", "place brirazo:machinecharger 5 100 3", "tick 0.5");
        Assert.Equal("brirazo:machinecharger at 5, 100, 3\n  Off.\n  \n  Unable to recharge machines.\n  \n  Insufficient mechanical power.\n  animations: none",
            s.Run("info 5 100 3"));
        s.Run("place game:air 0 100 2", "tick 0.5");
        Assert.Contains("animations: none", s.Run("info 0 100 3"));
    }
}
