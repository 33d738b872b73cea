using brirazo.src.common.entity;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;

namespace Tests.Brirazo;

/// <summary>A machine of the example's world: spawned on a cobblestone at 0 100 3, next to the player.</summary>
public class Machine
{
    public const string Key = "brirazo:basicmachinerideableaccessories-ignitionkey";
    public const string LockKey = "brirazo:basicmachinerideableaccessories-lockingkey";

    private readonly Session s;
    public readonly long Id;

    public Machine(Session s, string type = "basic")
    {
        this.s = s;
        s.Run("place game:cobblestone 0 99 3");
        string spawned = s.Run($"spawn brirazo:machinebasic-{type} 0 100 3");
        Id = long.Parse(spawned.Substring(spawned.LastIndexOf(' ') + 1));
    }

    public EntityMachineComplete Server => (EntityMachineComplete)s.Host.Server.HostWorld.GetEntityById(Id)!;
    public EntityMachineComplete Client => (EntityMachineComplete)s.Host.Client.HostWorld.GetEntityById(Id)!;

    public int Charge
    {
        get => Server.WatchedAttributes.GetInt("fuel-batterycharge_vcm");
        set => Server.WatchedAttributes.SetInt("fuel-batterycharge_vcm", value);
    }
    public int Health => Server.WatchedAttributes.GetInt("wa-systemdurability-healthcurrent_vcm");
    public bool Powered => Server.WatchedAttributes.GetBool("wa-machine-status-powered_vcm");
    public string Owner
    {
        get => Server.WatchedAttributes.GetString("wa-machine-status-owner_vcm");
        set => Server.WatchedAttributes.SetString("wa-machine-status-owner_vcm", value);
    }

    /// <summary>The player sits in the driver seat (a click on selection box 1 with an empty hand).</summary>
    public string Mount() => s.Run("slot 8", $"use {Id}:1", "tick 0.1");

    /// <summary>With charge, an ignition key clicked into its slot (selection box 6) powers the machine on.</summary>
    public void PowerOn(int charge = 300)
    {
        Charge = charge;
        s.Run("slot 7", $"give {Key}", $"use {Id}:6", "tick 0.1", "slot 8");
    }

    /// <summary>Puts a stack straight into the machine's storage slot (the dialog's part).</summary>
    public void Store(int slot, string code, int n = 1)
    {
        var collectible = s.Host.Server.HostWorld.GetCollectible(new AssetLocation(code));
        Server.StorageVCM.Inventory[slot].Itemstack = new ItemStack(collectible, n);
    }

    public Vec3d Position => Server.ServerPos.XYZ;
}
