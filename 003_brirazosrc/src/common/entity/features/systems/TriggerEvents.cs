using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;

namespace brirazo.src.common.entity.features.systems
{
    /// <summary>
    /// Plays the one-shot effect of an event raised on a machine or a chassis. Whoever raises an
    /// event writes its ETriggerEvents value to "wa-eventtrigger-currentevent_vcm"; the next tick on
    /// the server spawns the matching particles and sets the value back to none, so each event plays
    /// once.
    /// </summary>
    public class TriggerEvents : IWatchedAttributes
    {
        public Entity EntityMachineCore;
        /// <summary>
        /// The event effects use their own particle templates, so they never change the templates
        /// the machine's smoke is spawned from.
        /// </summary>
        public SystemParticles ParticlesVCM;

        public TriggerEvents(Entity entityMachine)
        {
            EntityMachineCore = entityMachine;
            ParticlesVCM = new SystemParticles(entityMachine);
            ParticlesVCM.InitMachineParticles();
        }

        /// <summary>
        /// A new machine or chassis starts with no event, unless one was written before it spawned
        /// (a machine built from a chassis starts with "firstspawned").
        /// </summary>
        public void SetWatchedAttributes()
        {
            if (!EntityMachineCore.WatchedAttributes.HasAttribute(VMReferences.WATCHEDATTRIBUTE_EVENTTRIGGER_CURRENTEVENT))
            {
                EntityMachineCore.WatchedAttributes.SetInt(VMReferences.WATCHEDATTRIBUTE_EVENTTRIGGER_CURRENTEVENT, (int)ETriggerEvents.none);
            }
        }

        public bool HasWatchedAttribute(string keyIn)
        {
            return EntityMachineCore.WatchedAttributes.HasAttribute(keyIn);
        }

        /// <summary>
        /// Called every tick. Only the server plays and clears an event; the particles it spawns
        /// are sent to the players nearby.
        /// </summary>
        public void TriggeredEvent()
        {
            if (EntityMachineCore.World.Side != EnumAppSide.Server) return;

            ETriggerEvents current = (ETriggerEvents)EntityMachineCore.WatchedAttributes.GetInt(VMReferences.WATCHEDATTRIBUTE_EVENTTRIGGER_CURRENTEVENT, 0);
            if (current == ETriggerEvents.none) return;

            IWorldAccessor world = EntityMachineCore.World;
            switch (current)
            {
                case ETriggerEvents.firstspawned:
                case ETriggerEvents.construct:
                    ParticlesVCM.SpawnConstructionSmokeParticles(world, EntityMachineCore.ServerPos.XYZ, true);
                    break;
                case ETriggerEvents.broken:
                    ParticlesVCM.SpawnBrokenExplosionParticles();
                    break;
                case ETriggerEvents.patch:
                case ETriggerEvents.restoredurability:
                    ParticlesVCM.SpawnPatchSmokeParticles(world, EntityMachineCore.ServerPos.XYZ, true);
                    break;
                case ETriggerEvents.restoreenergy:
                case ETriggerEvents.adminmaxupgrade:
                    // The shine template starts at (0, 0.9, 0); it is moved onto the machine, keeping
                    // that height above it.
                    ParticlesVCM.particlesUpgrade.MinPos = EntityMachineCore.ServerPos.XYZ.Add(0, 0.9, 0);
                    world.SpawnParticles(ParticlesVCM.particlesUpgrade);
                    break;
            }
            EntityMachineCore.WatchedAttributes.SetInt(VMReferences.WATCHEDATTRIBUTE_EVENTTRIGGER_CURRENTEVENT, (int)ETriggerEvents.none);
        }
    }
}
