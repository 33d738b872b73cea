// Stand-in of the game's own content (Vintagestory.GameContent), written from this project's calls:
// throwing: the player's aim ("aimingaccuracy") and the physics of a thrown or dropped thing
// ("passivephysics"): it flies by its motion, falls and lands on solid blocks.
using System;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;

namespace Vintagestory.GameContent
{
    /// <summary>
    /// Moves the entity on the server each tick by its motion, read as the game reads it: blocks per
    /// 1/60 s. Gravity pulls the motion down while the entity's ApplyGravity says so; the entity stops
    /// at solid blocks (CachingCollisionTester), and on the ground it stops sliding. The client is
    /// shown the server's position.
    /// </summary>
    public class EntityBehaviorPassivePhysics : PhysicsBehaviorBase
    {
        /// <summary>Motion lost to gravity each second (blocks per 1/60 s, per second).</summary>
        public const double GravityPerSecond = 0.37;
        /// <summary>The part of the sideways motion kept each 1/60 s on the ground.</summary>
        public const double GroundDrag = 0.7;

        private Vec3d newPos = new Vec3d();

        public EntityBehaviorPassivePhysics(Entity entity) : base(entity) { }

        public override string PropertyName() => "passivephysics";

        public override void Initialize(EntityProperties properties, JsonObject attributes) => Init();

        public override void OnGameTick(float deltaTime)
        {
            if (entity.World.Side != EnumAppSide.Server || !entity.Alive) return;
            var pos = entity.ServerPos;
            float ticks = deltaTime * 60;
            bool wasOnGround = entity.OnGround;
            if (entity.ApplyGravity) pos.Motion.Y -= GravityPerSecond * deltaTime;
            double fallingMotion = pos.Motion.Y;
            collisionTester.ApplyTerrainCollision(entity, pos, ticks, ref newPos);
            pos.SetPos(newPos);
            if (entity.OnGround)
            {
                double keep = Math.Pow(GroundDrag, ticks);
                pos.Motion.Set(pos.Motion.X * keep, 0, pos.Motion.Z * keep);
                if (!wasOnGround) entity.OnFallToGround(fallingMotion);
            }
        }
    }

    /// <summary>
    /// The player's aim: the random spread a thrower's aim gets ("aimingRandPitch" and
    /// "aimingRandYaw", in radians) is none in the stand-in, so a throw goes where the player looks.
    /// </summary>
    public class EntityBehaviorAimingAccuracy : EntityBehavior
    {
        public EntityBehaviorAimingAccuracy(Entity entity) : base(entity) { }

        public override string PropertyName() => "aimingaccuracy";

        public override void Initialize(EntityProperties properties, JsonObject attributes)
        {
            entity.WatchedAttributes.SetDouble("aimingRandPitch", 0);
            entity.WatchedAttributes.SetDouble("aimingRandYaw", 0);
        }
    }
}
