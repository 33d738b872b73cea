// Stand-in of the game's API (Vintagestory.API.Common.Entities), written from this project's calls.
using System;
using System.Collections.Generic;
using Vintagestory.API.Common;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;

namespace Vintagestory.API.Common.Entities
{
    public enum EnumEntityState { Active, Inactive, Despawned }

    public enum EnumDespawnReason { Death, Combusted, OutOfRange, PickedUp, Unload, Disconnect, Expire, Removed }

    public class EntityDespawnData
    {
        public EnumDespawnReason Reason;
        public DamageSource DamageSourceForDeath;
    }

    public partial class EntityPos
    {
        public double X, Y, Z;
        public float Yaw, Pitch, Roll;
        public int Dimension;
        public Vec3d Motion = new Vec3d();

        public EntityPos() { }
        public EntityPos(double x, double y, double z) { X = x; Y = y; Z = z; }

        public Vec3d XYZ => new Vec3d(X, Y, Z);
        public BlockPos AsBlockPos => new BlockPos((int)Math.Floor(X), (int)Math.Floor(Y), (int)Math.Floor(Z));

        public void SetPos(Vec3d pos) { X = pos.X; Y = pos.Y; Z = pos.Z; }
        public void SetPos(double x, double y, double z) { X = x; Y = y; Z = z; }
        public EntityPos SetFrom(EntityPos pos) { X = pos.X; Y = pos.Y; Z = pos.Z; Yaw = pos.Yaw; Pitch = pos.Pitch; Roll = pos.Roll; Motion.Set(pos.Motion); return this; }
        public EntityPos SetFrom(Vec3d pos) { X = pos.X; Y = pos.Y; Z = pos.Z; return this; }
        public EntityPos Copy() => new EntityPos().SetFrom(this);
        public bool InRangeOf(Vec3d pos, float horRangeSq, float vertRange)
        {
            double dx = X - pos.X, dz = Z - pos.Z;
            return dx * dx + dz * dz <= horRangeSq && Math.Abs(Y - pos.Y) <= vertRange;
        }
        public double DistanceTo(Vec3d pos) => Math.Sqrt((X - pos.X) * (X - pos.X) + (Y - pos.Y) * (Y - pos.Y) + (Z - pos.Z) * (Z - pos.Z));

        public override string ToString() => $"{X:0.##} {Y:0.##} {Z:0.##}";
    }

    public partial class EntityProperties
    {
        public AssetLocation Code;
        public string Class;
        public JsonObject Attributes = new JsonObject(null);
        public Dictionary<string, string> Variant = new Dictionary<string, string>();
        /// <summary>Behaviour entries of the type ("code" and their properties).</summary>
        public List<JsonObject> BehaviorsAsJsonObj = new List<JsonObject>();
        public Vec2f HitBoxSize = new Vec2f(0.5f, 0.5f);
        public double EyeHeight = 0.1;
    }

    public class Vec2f
    {
        public float X, Y;
        public Vec2f(float x, float y) { X = x; Y = y; }
    }

    /// <summary>
    /// An entity of one side. The server's are mirrored to the client by the host each tick.
    /// </summary>
    public partial class Entity
    {
        public long EntityId;
        public AssetLocation Code;
        public ICoreAPI Api;
        public IWorldAccessor World;
        public EntityProperties Properties;
        public EntityPos Pos = new EntityPos();
        public EntityPos ServerPos = new EntityPos();
        public SyncedTreeAttribute WatchedAttributes = new SyncedTreeAttribute();
        public TreeAttribute Attributes = new TreeAttribute();
        public List<EntityBehavior> SidedBehaviors = new List<EntityBehavior>();
        public EnumEntityState State = EnumEntityState.Active;
        public bool Alive = true;
        public bool Collided;
        public bool OnGround;
        public int SimulationRange = 128;
        public Cuboidf CollisionBox = new Cuboidf(-0.25f, 0, -0.25f, 0.25f, 0.5f, 0.25f);
        public Cuboidf SelectionBox = new Cuboidf(-0.25f, 0, -0.25f, 0.25f, 0.5f, 0.25f);
        public Action AfterPhysicsTick;
        public EntityDespawnData DespawnReason;

        public EntityPos SidedPos => Api?.Side == EnumAppSide.Client ? Pos : ServerPos;
        public Vec3d LocalEyePos => new Vec3d(0, Properties?.EyeHeight ?? 0.1, 0);
        public virtual bool IsInteractable => true;

        public virtual void Initialize(EntityProperties properties, ICoreAPI api, long InChunkIndex3d)
        {
            Properties = properties;
            Api = api;
            World = api.World;
            Code = properties.Code;
            if (properties.HitBoxSize != null)
            {
                float hw = properties.HitBoxSize.X / 2;
                CollisionBox = new Cuboidf(-hw, 0, -hw, hw, properties.HitBoxSize.Y, hw);
                SelectionBox = CollisionBox.Clone();
            }
            var created = new List<(EntityBehavior, JsonObject)>();
            foreach (var entry in properties.BehaviorsAsJsonObj)
            {
                var behavior = Host.GameHost.Current.Registry.CreateEntityBehavior(entry["code"].AsString(), this);
                if (behavior == null) continue;
                SidedBehaviors.Add(behavior);
                created.Add((behavior, entry));
            }
            foreach (var (behavior, entry) in created) behavior.Initialize(properties, entry);
        }

        public virtual void OnEntityLoaded() { }
        public virtual void OnEntitySpawn() { }

        public virtual void OnGameTick(float dt)
        {
            foreach (var b in SidedBehaviors.ToArray()) b.OnGameTick(dt);
        }

        public virtual void OnEntityDespawn(EntityDespawnData despawn)
        {
            foreach (var b in SidedBehaviors.ToArray()) b.OnEntityDespawn(despawn);
        }

        public virtual void Die(EnumDespawnReason reason = EnumDespawnReason.Death, DamageSource damageSourceForDeath = null)
        {
            if (!Alive) return;
            Alive = false;
            foreach (var b in SidedBehaviors.ToArray()) b.OnEntityDeath(damageSourceForDeath);
            if (Api.Side == EnumAppSide.Server) World.DespawnEntity(this, new EntityDespawnData { Reason = reason, DamageSourceForDeath = damageSourceForDeath });
        }

        /// <summary>
        /// Does nothing in this stub, while the game's Ignite sets the entity on fire.
        /// </summary>
        public virtual void Ignite() { }

        public T GetBehavior<T>() where T : EntityBehavior
        {
            foreach (var b in SidedBehaviors) if (b is T t) return t;
            return null;
        }

        public EntityBehavior GetBehavior(string name) => SidedBehaviors.Find(b => b.PropertyName() == name);

        public void AddBehavior(EntityBehavior behavior) { SidedBehaviors.Add(behavior); }
        public void RemoveBehavior(EntityBehavior behavior) { SidedBehaviors.Remove(behavior); }

        public virtual string GetName() => Code?.ToString();

        /// <summary>
        /// This stub moves both positions at once, while the game's teleport first loads the chunks
        /// at the target.
        /// </summary>
        public virtual void TeleportTo(Vec3d position)
        {
            ServerPos.SetPos(position);
            Pos.SetPos(position);
        }

        public virtual void TeleportToDouble(double x, double y, double z) => TeleportTo(new Vec3d(x, y, z));
    }

    public abstract partial class EntityBehavior
    {
        public Entity entity;

        public EntityBehavior(Entity entity) { this.entity = entity; }

        public abstract string PropertyName();
        public virtual void Initialize(EntityProperties properties, JsonObject attributes) { }
        public virtual void OnGameTick(float deltaTime) { }
        public virtual void OnEntityDespawn(EntityDespawnData despawn) { }
        public virtual void OnEntityDeath(DamageSource damageSourceForDeath) { }
    }
}
