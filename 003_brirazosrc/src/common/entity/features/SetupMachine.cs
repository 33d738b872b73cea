/*
 * Builds and holds one machine entity's subsystems. Each subsystem gets the same entity, and five
 * of them also get this object so they can reach the others through it. InitializeSystems must run
 * before SetWatchedAttributes, because that method dereferences the subsystem fields after
 * defaulting the machine's own status flags. All machine state lives in the entity's
 * WatchedAttributes under string keys, so the powered and broken flags read here are the same
 * values SystemFuel switches off and the ticking systems react to.
 */
using Vintagestory.API.Common;
using Vintagestory.API.Datastructures;
using brirazo.src.common.entity.features.systems;


namespace brirazo.src.common.entity.features;
public class SetupMachine : IMachine, IWatchedAttributes
{
    public EntityMachineComplete EntityMachineCore;
    /// <summary>
    /// Every subsystem field from here down is null until InitializeSystems runs.
    /// </summary>
    public SystemMachineGUI MachineGuiVCM;
    public SystemFuel FuelVCM;
    public SystemDurability DurabilityVCM;
    public SystemBroken BrokenVCM;
    public TriggerEvents EventsVCM;
    public SystemAnimation AnimationVCM;
    public SystemParticles ParticlesVCM;
    public SystemName NameVCM;
    public HeatingSystem HeaterVCM;
    public AppearanceSystem AppearanceVCM;
    public DisplayScreenInfo DisplayScreenInfoVCM;

    public SetupMachine(EntityMachineComplete entityMachine)
    {
        EntityMachineCore = entityMachine;
    }

    public void InitializeSystems()
    {
        MachineGuiVCM = new SystemMachineGUI(EntityMachineCore);
        ParticlesVCM = new SystemParticles(EntityMachineCore);
        NameVCM = new SystemName(EntityMachineCore);
        AnimationVCM = new SystemAnimation(EntityMachineCore);
        // SystemFuel's constructor reads World.ElapsedMilliseconds through this object's
        // EntityMachineCore, so the constructor above must already have set that field.
        FuelVCM = new SystemFuel(EntityMachineCore, this);
        DurabilityVCM = new SystemDurability(EntityMachineCore, this);
        BrokenVCM = new SystemBroken(EntityMachineCore, this);
        EventsVCM = new TriggerEvents(EntityMachineCore);
        HeaterVCM = new HeatingSystem(EntityMachineCore);
        AppearanceVCM = new AppearanceSystem(EntityMachineCore, this);
        DisplayScreenInfoVCM = new DisplayScreenInfo(EntityMachineCore, this);
        ParticlesVCM.InitMachineParticles();
    }

    public void SetWatchedAttributes()
    {
        // Defaults are written only when a key is absent, so values already on the entity are
        // never overwritten.
        if (!EntityMachineCore.WatchedAttributes.HasAttribute("wa-machine-status-powered_vcm"))
        {
            EntityMachineCore.WatchedAttributes.SetBool("wa-machine-status-powered_vcm", false);
        }
        if (!EntityMachineCore.WatchedAttributes.HasAttribute("wa-machine-status-locked_vcm"))
        {
            EntityMachineCore.WatchedAttributes.SetBool("wa-machine-status-locked_vcm", false);
        }
        FuelVCM.SetWatchedAttributes();
        DurabilityVCM.SetWatchedAttributes();
        BrokenVCM.SetWatchedAttributes();
        EventsVCM.SetWatchedAttributes();
        NameVCM.SetWatchedAttributes();
        AppearanceVCM.SetWatchedAttributes();
        DisplayScreenInfoVCM.SetWatchedAttributes();
    }

    public IAttribute GetWatchedAttribute(string keyIn)
    {
        return EntityMachineCore.WatchedAttributes.GetAttribute(keyIn);
    }

    public bool HasWatchedAttribute(string keyIn)
    {
        return EntityMachineCore.WatchedAttributes.HasAttribute(keyIn);
    }

    public void DieNoExplosion()
    {
        MachineGuiVCM.CloseGUI();
        // Only the flag is set here. On their next ticks, SystemFuel clears charge and power,
        // SystemEnergy zeroes energy and SystemDurability resets its counter.
        EntityMachineCore.WatchedAttributes.SetBool("wa-machine-status-broken_vcm", true);
    }

    public bool IsBroken()
    {
        return EntityMachineCore.WatchedAttributes.GetBool("wa-machine-status-broken_vcm");
    }

    public bool IsPoweredOn()
    {
        return EntityMachineCore.WatchedAttributes.GetBool("wa-machine-status-powered_vcm");
    }

    public bool IsMachineInAir()
    {
        // Reads the block under the machine. Y is an int, so Y - 0.5f truncated to int gives Y - 1
        // for positive heights: 64 becomes 63.5 and then 63. At Y = 0 it truncates to 0, the
        // machine's own block.
        var MachineTransCoordsCenter = EntityMachineCore.World.BlockAccessor.GetBlock(
EntityMachineCore.ServerPos.XYZInt.X,
(int)(EntityMachineCore.ServerPos.XYZInt.Y - 0.5f),
EntityMachineCore.ServerPos.XYZInt.Z
);

        // Only a block whose full code is game:air counts; any other block returns false.
        if ($"{MachineTransCoordsCenter.Code.Domain}:{MachineTransCoordsCenter.Code.Path}" == "game:air")
        {
            return true;
        }
        return false;
    }
}
