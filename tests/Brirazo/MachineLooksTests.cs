/*
 * Checks how a machine looks and sounds, using the Machine helper at 0 100 3. It covers server and
 * client animations for ground and sea assemblies, the client engine sound while riding, the hover
 * text, the screen-bar name and the renderer's texture set. Each test writes the assembly, charge
 * or attributes directly, runs ticks, then reads the Host's animation and sound logs or the client
 * entity.
 */
using System.Linq;
using brirazo.src;
using brirazo.src.client;
using Xunit;

namespace Tests.Brirazo;

/// <summary>Animations and sound, the hover text, the screen bar and the renderer's textures.</summary>
public class MachineLooksTests
{
    /// <summary>
    /// With a ground darter assembly and power on, the server starts groundpoweredon and the client
    /// starts skidsup. Within one second the server logs the engine sound three or four times; the
    /// range allows for tick timing.
    /// </summary>
    [Fact]
    public void GroundTypesAnimateWhilePoweredAndChargedAndTheEngineSounds()
    {
        using var s = new Session();
        var m = new Machine(s);
        m.Store(m.Server.StorageVCM.InventorySlotAssembly, "brirazo:temporalassembly-ground-darter");
        m.PowerOn();
        s.Run("tick 1");
        Assert.Contains(s.Host.AnimationLog, l => l == $"[server animation] brirazo:machinebasic-basic {m.Id} starts groundpoweredon");
        Assert.Contains(s.Host.AnimationLog, l => l == $"[client animation] brirazo:machinebasic-basic {m.Id} starts skidsup");
        Assert.InRange(s.Host.SoundLog.Count(l => l.StartsWith("[server sound] brirazo:sounds/engineon at")), 3, 4);

        // A second use of box 6, with the hand back on slot 8, powers the machine off, as the stop
        // entry shows. The log is cleared so that the next second must add no engine sound.
        s.Run($"use {m.Id}:6", "tick 0.1");
        Assert.Contains(s.Host.AnimationLog, l => l == $"[server animation] brirazo:machinebasic-basic {m.Id} stops groundpoweredon");
        s.Host.SoundLog.Clear();
        s.Run("tick 1");
        Assert.DoesNotContain(s.Host.SoundLog, l => l.Contains("engineon"));
    }

    /// <summary>
    /// While the machine is mounted and powered, holding left starts seaturnleft and releasing
    /// stops it. Neither a right turn nor the ground animation may appear.
    /// </summary>
    [Fact]
    public void SeaTypesTurnTheirAnimationWithTheDriversSteering()
    {
        using var s = new Session();
        var m = new Machine(s);
        m.Store(m.Server.StorageVCM.InventorySlotAssembly, "brirazo:temporalassembly-sea-darter");
        m.Mount();
        m.PowerOn();
        s.Run("hold left", "tick 0.2", "release left", "tick 0.2");
        Assert.Contains(s.Host.AnimationLog, l => l == $"[server animation] brirazo:machinebasic-basic {m.Id} starts seaturnleft");
        Assert.Contains(s.Host.AnimationLog, l => l == $"[server animation] brirazo:machinebasic-basic {m.Id} stops seaturnleft");
        Assert.DoesNotContain(s.Host.AnimationLog, l => l.Contains("seaturnright") || l.Contains("groundpoweredon"));
    }

    [Fact]
    public void TheRiderHearsTheEngineLoopsWhileRiding()
    {
        using var s = new Session();
        var m = new Machine(s);
        s.Host.SoundLog.Clear();
        m.Mount();
        // Only client lines are kept, since server sounds go to the same log. Mounting alone
        // starts one engine loop at volume 0.35.
        Assert.Equal(new[] { "[client sound] start brirazo:sounds/engineon.ogg volume 0.35" }, s.Host.SoundLog.Where(l => l.StartsWith("[client")).ToArray());
        m.PowerOn();
        s.Run("hold forward", "tick 0.2", "release forward");
        // Contains on the log matches whole lines, so this needs an exact loop start at volume 0
        // after driving forward.
        Assert.Contains("[client sound] start brirazo:sounds/engineon.ogg volume 0", s.Host.SoundLog);
        s.Run($"use {m.Id} sneak", "tick 0.1");
        // Getting off with a sneak-use stops the engine loop twice, which matches the two starts
        // logged above.
        Assert.Equal(2, s.Host.SoundLog.Count(l => l == "[client sound] stop brirazo:sounds/engineon.ogg"));
    }

    [Fact]
    public void HoverTextShowsDurabilityBatteryOwnerLockAndBreakage()
    {
        using var s = new Session();
        var m = new Machine(s);
        m.Charge = 150;
        s.Run("tick 0.1");
        // A charge of 150 reads as Battery: 25%. With no owner and no lock, the text ends with
        // Owner: none and Unlocked.
        Assert.Equal("basic Machine\nDurability: 20/20\nBattery: 25%\n \nOwner: none\nUnlocked\n", m.Client.GetInfoText());

        m.Mount();
        m.Store(0, "brirazo:pellets");
        // Store writes only the server slot, so the same stack is copied to the client entity,
        // whose hover text is read next.
        m.Client.StorageVCM.Inventory[0].Itemstack = m.Server.StorageVCM.Inventory[0].Itemstack;
        Assert.Contains("Battery: 25% (charging)\n \nOwner: player\n", m.Client.GetInfoText());

        // A charger too weak to turn it, a lock, another owner, no health left.
        s.Run("place brirazo:machinecharger 2 100 3", $"give {Machine.LockKey}", $"use {m.Id}:7");
        m.Owner = "uid-other";
        m.Server.WatchedAttributes.SetInt("wa-systemdurability-healthcurrent_vcm", 0);
        s.Run("tick 0.1");
        string text = m.Client.GetInfoText();
        Assert.StartsWith("basic Machine (broken)\nDurability: 0/20\nBattery: ", text);
        Assert.EndsWith("% (charger too weak)\n \nOwner: an offline player\nLocked\n \nThis machine is broken.\nIt must be repaired before it can run.\n", text);
    }

    /// <summary>
    /// A charge of 300 gives screenbar8. A copper metal attribute, synced to the client, shows up
    /// in the renderer's metal texture, while panel, cloth and frame keep their basic textures. A
    /// charger with no rotor nearby switches the screen to its not-charging texture.
    /// </summary>
    [Fact]
    public void TheScreenBarFollowsTheChargeAndTheRendererDrawsItWithTheLooks()
    {
        using var s = new Session();
        var m = new Machine(s);
        m.Charge = 300;
        s.Run("tick 0.1");
        Assert.Equal("screenbar8", m.Client.MachineVCM.DisplayScreenInfoVCM.GetDisplayScreenbarString());
        m.Server.WatchedAttributes.SetString("a-detailingkit-texturemetal_vcm", "metal_copper");
        s.Host.Sync();
        var renderer = (ShapeEntityMachineRenderer)s.Host.Client.HostWorld.EntityRenderers[m.Id];
        // Marking the shape modified before reading Textures makes the renderer rebuild them from
        // the current attributes.
        m.Client.MarkShapeModified();
        Assert.Equal("brirazo:textures/entity/machine/metal_copper.png", renderer.Textures["metal"].ToString());
        Assert.Equal("brirazo:textures/entity/machine/plank_basic.png", renderer.Textures["panel"].ToString());
        Assert.Equal("brirazo:textures/entity/machine/cloth_basic.png", renderer.Textures["cloth"].ToString());
        Assert.Equal("brirazo:textures/entity/machine/frame_basic.png", renderer.Textures["frame"].ToString());
        Assert.Equal("brirazo:textures/entity/machine/screenbar8.png", renderer.Textures["screen"].ToString());

        // Next to a charger too weak to turn it, the screen says it is not charging.
        s.Run("place brirazo:machinecharger 2 100 3", "tick 0.1");
        m.Client.MarkShapeModified();
        Assert.Equal("brirazo:textures/entity/machine/screenbarnotcharging.png", renderer.Textures["screen"].ToString());
    }
}
