// Stand-in of the game's API (Vintagestory.API.Common.Entities), written from this project's
// calls: interaction, damage, packets, saving, animations and the hooks an entity answers to.
using System;
using System.Collections.Generic;
using System.IO;
using Vintagestory.API.Client;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;

namespace Vintagestory.API.Common.Entities
{
    /// <summary>How an entity type is drawn: its renderer class, animations and textures.</summary>
    public class EntityClientProperties
    {
        public string Renderer;
        public AnimationMetaData[] Animations = Array.Empty<AnimationMetaData>();
        public CompositeTexture FirstTexture = new CompositeTexture();
    }

    public class CompositeTexture
    {
        public AssetLocation Base;
        public BakedCompositeTexture Baked = new BakedCompositeTexture();
    }

    /// <summary>A texture placed in an atlas; its sub id names it there.</summary>
    public class BakedCompositeTexture
    {
        public int TextureSubId;
    }

    public partial class EntityProperties
    {
        public EntityClientProperties Client = new EntityClientProperties();
    }

    /// <summary>The behaviours of an entity on its side.</summary>
    public class EntitySidedProperties
    {
        public List<EntityBehavior> Behaviors;
    }

    public partial class EntityPos
    {
        public Vec3i XYZInt => new Vec3i((int)X, (int)Y, (int)Z);

        /// <summary>A copy moved the offset backwards from where the yaw faces.</summary>
        public EntityPos BehindCopy(double offset)
        {
            var copy = Copy();
            copy.X -= Math.Sin(Yaw) * offset;
            copy.Z -= Math.Cos(Yaw) * offset;
            return copy;
        }
    }

    public abstract partial class EntityBehavior
    {
        public virtual void OnEntityReceiveDamage(DamageSource damageSource, ref float damage) { }
        public virtual void OnInteract(EntityAgent byEntity, ItemSlot itemslot, Vec3d hitPosition, EnumInteractMode mode, ref EnumHandling handled) { }
    }

    public partial class Entity
    {
        public IAnimationManager AnimManager = new AnimationManager();
        public bool FeetInLiquid;
        public bool Swimming;

        public virtual float MaterialDensity => 3000;
        public virtual bool ApplyGravity => true;

        public EntitySidedProperties SidedProperties => new EntitySidedProperties { Behaviors = SidedBehaviors };

        public string FirstCodePart(int partnum = 0)
        {
            var parts = Code.Path.Split('-');
            return partnum < parts.Length ? parts[partnum] : null;
        }

        public bool HasBehavior(string behaviorName) => GetBehavior(behaviorName) != null;

        /// <summary>Timed activities (like being invulnerable for a moment); the stand-in runs none.</summary>
        public bool IsActivityRunning(string key) => false;

        public void StartAnimation(string code) => AnimManager?.StartAnimation(new AnimationMetaData { Code = code, Animation = code });
        public void StopAnimation(string code) => AnimManager?.StopAnimation(code);

        /// <summary>The shape must be built again; the client's renderer of this entity does so.</summary>
        public virtual void MarkShapeModified() => (World as Host.HostWorld)?.OnShapeModified(this);

        /// <summary>A player's click on this entity; its behaviours are asked in turn.</summary>
        public virtual void OnInteract(EntityAgent byEntity, ItemSlot itemslot, Vec3d hitPosition, EnumInteractMode mode)
        {
            EnumHandling handled = EnumHandling.PassThrough;
            foreach (var b in SidedBehaviors.ToArray())
            {
                b.OnInteract(byEntity, itemslot, hitPosition, mode, ref handled);
                if (handled == EnumHandling.PreventSubsequent) break;
            }
        }

        public virtual bool ShouldReceiveDamage(DamageSource damageSource, float damage) => Alive;
        public virtual void OnHurt(DamageSource dmgSource, float damage) { }

        /// <summary>Damage that the entity accepts goes to its behaviours, then OnHurt.</summary>
        public virtual bool ReceiveDamage(DamageSource damageSource, float damage)
        {
            if (!ShouldReceiveDamage(damageSource, damage)) return false;
            foreach (var b in SidedBehaviors.ToArray()) b.OnEntityReceiveDamage(damageSource, ref damage);
            OnHurt(damageSource, damage);
            return true;
        }

        public virtual void OnFallToGround(double motionY) { }

        /// <summary>The text shown when a player looks at the entity.</summary>
        public virtual string GetInfoText() => "";

        public virtual void OnTesselation(ref Shape entityShape, string shapePathForLogging) { }

        /// <summary>Called on the client each tick, for particles that follow the entity.</summary>
        public virtual void OnAsyncParticleTick(float dt, IAsyncParticleManager manager) { }

        public virtual void OnReceivedClientPacket(IServerPlayer player, int packetid, byte[] data) { }
        public virtual void OnReceivedServerPacket(int packetid, byte[] data) { }

        /// <summary>Saves the watched attributes; subclasses add their own data around it.</summary>
        public virtual void ToBytes(BinaryWriter writer, bool forClient) => WatchedAttributes.ToBytes(writer);
        public virtual void FromBytes(BinaryReader reader, bool fromServer) => WatchedAttributes.FromBytes(reader);
    }
}
