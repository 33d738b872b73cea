/*
 * Moves a gas entity on the server through its own physics tick. Initialize registers the behavior
 * as a physics tickable, and OnEntityDespawn removes it. OnPhysicsTick gathers time into steps of
 * at least 0.1 s. It then adds buoyancy, random drift and drag to the motion, chooses between
 * anti-trapping pushes and wind, and resolves terrain collision to get the new position.
 * PreventTrapping and the two ProbableCollision overloads probe the blocks around the entity, and
 * EntityGasBase also uses ProbableCollision to test the line between two gases.
 */
using System;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;

namespace RealSmoke;

public class EntityBehaviorGasPhysics : PhysicsBehaviorBase, IPhysicsTickable
{
    private static float windSpeedFreq = 0.5f;
    private static Vec3d ZERO_VECTOR = new Vec3d(0, 0, 0);
    private float sinceLastWindSpeed;
    public bool outside;
    private float _distanceTraveled = 0;
    private float sinceLastTick = 0;
    private const float TICK_WAIT = 0.1f;
    
    public bool Ticking { get; set; }
    public Entity Entity { get { return entity; } }
    
    protected Vec3d newPos = new Vec3d();
    public Vec3d lastWindSpeed = new Vec3d();
    private Vec3d _lastPosition = new Vec3d();

    
    public EntityBehaviorGasPhysics(EntityGasBase entity) : base(entity)
    {
    }

    public override void Initialize(EntityProperties properties, JsonObject attributes)
    {
        base.Init();

        if (entity.Api is ICoreServerAPI sapi)
        {
            sapi.Server.AddPhysicsTickable(this);
        }
    }

    public void OnPhysicsTick(float dt)
    {
        sinceLastTick += dt;
        if (sinceLastTick < TICK_WAIT) return;
        // The whole accumulated time becomes dt: with ticks of 0.03 s the step runs on the fourth
        // tick, with dt about 0.12.
        dt = sinceLastTick;
        sinceLastTick = 0;

        var pos = entity.SidedPos;
        var motion = pos.Motion;
        motion.Y += VerticalAcceleration(dt);
        motion.Y += RandomMovement(dt);
        motion.X += RandomMovement(dt * 1.25f);
        motion.Z += RandomMovement(dt * 1.25f);
        ApplyDrag(ref motion, dt);

        // Copy of the motion taken before the stuck jitter and the collision, used afterwards to
        // restore vertical speed.
        Vec3d savedMotion = new Vec3d();
        savedMotion.Set(motion.X, motion.Y, motion.Z);
        
        // A gas that moved less than 0.04 blocks in the last step is treated as stuck and gets
        // extra random drift. Below 0.02 its vertical motion is replaced by pure noise. The
        // anti-trapping push follows in both cases. Wind only applies to a gas that is neither
        // stuck nor colliding.
        if (_lastPosition != ZERO_VECTOR && _distanceTraveled < 0.04)
        {
            motion.X += RandomMovement(dt * 2f);
            motion.Y += RandomMovement(dt * 0.5f);
            motion.Z += RandomMovement(dt * 2f);
            if (_distanceTraveled < 0.02)
            {
                motion.X += RandomMovement(dt * 3f);
                motion.Y = RandomMovement(dt * 2f);
                motion.Z += RandomMovement(dt * 3f);
            }

            PreventTrapping(pos, ref motion);
        }
        else if (entity.Collided)
        {
            PreventTrapping(pos, ref motion);
        }
        else
        {
            ApplyWind(ref motion, dt);
        }

        // Collision is resolved with the box grown by 0.05 and shrunk back right after, so terrain
        // is tested against a box slightly larger than the entity's own. newPos receives the
        // resolved position.
        entity.CollisionBox.OmniGrowBy(0.05f);
        collisionTester
            .ApplyTerrainCollision(entity, pos, dt, ref newPos, 0.05f);
        entity.CollisionBox.ShrinkBy(0.05f);

        pos.Motion.Set(motion);
        // If the jitter or the collision left less vertical speed than before, the earlier
        // vertical speed is restored, clamped to the range -0.5 to 1.
        if (Math.Abs(motion.Y) < Math.Abs(savedMotion.Y))
        {
            pos.Motion.Y = GameMath.Clamp(savedMotion.Y, -0.5, 1);
        }

        pos.SetPos(newPos);
        entity.SidedPos.SetFrom(pos);
        
        
        // Distance moved in this step, read by the stuck test of the next step.
        if (_lastPosition != null)
        {
            _distanceTraveled = _lastPosition.DistanceTo(entity.SidedPos.XYZ);
        }
        _lastPosition = entity.SidedPos.XYZ;
        
        
    }

    /// <summary>
    /// Tests whether a clone of the entity's collision box, grown by 0.05, would touch any block
    /// when placed at testPos. The second overload grows the box by a chosen radius instead.
    /// </summary>
    public bool ProbableCollision(Vec3d testPos)
    {
        Cuboidd outCollisionBox = new Cuboidd();
        Cuboidf collisionBox = entity.CollisionBox.Clone();
        collisionBox.OmniGrowBy(0.05f);

        return collisionTester.GetCollidingCollisionBox(entity.World.BlockAccessor, collisionBox, testPos, ref outCollisionBox);
    }
    
    public bool ProbableCollision(Vec3d testPos, float radius)
    {
        Cuboidd outCollisionBox = new Cuboidd();
        Cuboidf collisionBox = entity.CollisionBox.Clone();
        collisionBox.OmniGrowBy(radius);
        return collisionTester.GetCollidingCollisionBox(entity.World.BlockAccessor, collisionBox, testPos, ref outCollisionBox);
    }

    public void AfterPhysicsTick(float dt)
    {
        entity.AfterPhysicsTick?.Invoke();
    }

    public override string PropertyName()
    {
        return "entitygasphysics";
    }

    private float VerticalAcceleration(float dt)
    {
        // Vertical push per step is buoyancy x 0.0065 x dt. A gas 80 degrees warmer than its
        // surroundings, with density 1, gains 80 x 0.0065 x 0.1 = 0.052 in a 0.1 s step.
        return ((EntityGasBase)entity).Buoyancy() * 0.0065f * dt;
    }

    private double RandomMovement(float dt)
    {
        // Uniform noise between -dt/2 and dt/2, so callers set the size of the noise by passing a
        // multiplied dt.
        return (entity.World.Rand.NextDouble() - 0.5) * (dt);
    }

    private void ApplyDrag(ref Vec3d motion, double deltaTime)
    {
        double velocity = motion.Length();
        // Computes the amount of force that is dragging the entity
        if (velocity < 0.00001) return;
        // Quadratic drag is capped at the current speed, so the speed never turns negative. With
        // coefficient 0.5, speed 0.4 and dt 0.1, drag is 0.008 and the vector is scaled by
        // 0.392/0.4. The early return above keeps that division away from a zero speed.
        double drag = Math.Min(((EntityGasBase)entity).DragCoefficient * velocity * velocity * deltaTime, velocity);

        double newVelocity = velocity - drag;
        motion *= newVelocity / velocity;
    }

    private void ApplyWind(ref Vec3d currentMotion, float deltaTime)
    {
        sinceLastWindSpeed += deltaTime;

        BlockPos pos = entity.SidedPos.AsBlockPos;

        // Wind is sampled at most every 0.5 s and reused between samples. A rain-fall distance
        // under 20 marks the gas as outside; otherwise the horizontal wind is zero.
        if (sinceLastWindSpeed > windSpeedFreq)
        {
            outside = false;
            lastWindSpeed.X = 0;
            lastWindSpeed.Z = 0;

            if (entity.World.BlockAccessor.GetDistanceToRainFall(pos, 6, 1) < 20)
            {
                outside = true;
                Vec3d windspeed = entity.World.BlockAccessor.GetWindSpeedAt(pos);

                lastWindSpeed.X = windspeed.X;
                lastWindSpeed.Z = windspeed.Z;
            }

            sinceLastWindSpeed = 0;
        }

        currentMotion.X += lastWindSpeed.X * deltaTime;
        currentMotion.Z += lastWindSpeed.Z * deltaTime;
    }

    public override void OnEntityDespawn(EntityDespawnData despawn)
    {
        if (sapi != null)
        {
            sapi.Server.RemovePhysicsTickable(this);
        }
    }

    /// <summary>
    /// Centres of the four top edges of a unit cube around the entity's centre. Indexes 0 to 3
    /// stand for +Z, -Z, +X and -X, which PreventTrapping counts as south, north, east and west.
    /// </summary>
    private static readonly Vec3d[] _topEdgeCenters = new Vec3d[]
    {
        new Vec3d(0.0, 0.5, 0.5),
        new Vec3d(0.0, 0.5, -0.5),
        new Vec3d(0.5, 0.5, 0.0),
        new Vec3d(-0.5, 0.5, 0.0)
    };
    
    private static readonly Vec3d[] _bottomEdgeCenters = new Vec3d[]
    {
        new Vec3d(0.0, -0.5, 0.5),
        new Vec3d(0.0, -0.5, -0.5),
        new Vec3d(0.5, -0.5, 0.0),
        new Vec3d(-0.5, -0.5, 0.0)
    };
    
    /// <summary>
    /// Probes the eight edge centres, moved 3 percent outward, and builds the vector (east - west,
    /// top - bottom, south - north), which points toward the blocked side. Horizontal motion into a
    /// side whose difference is 2 is reversed to a fifth of its size, and is always at least 0.05.
    /// Every axis with a nonzero difference then adds to a push away from the blocked side, and
    /// that push is half as strong vertically.
    /// </summary>
    private void PreventTrapping(EntityPos pos, ref Vec3d motion)
    {
        var solidCheckCounterNorth = 0;
        var solidCheckCounterSouth = 0;
        var solidCheckCounterEast = 0;
        var solidCheckCounterWest = 0;
        var solidCheckCounterTop = 0;
        var solidCheckCounterBottom = 0;
        Vec3d testPosition = new Vec3d();
        
        for (int i = 0; i < 4; i++)
        {
            Vec3d edgeCenter = _topEdgeCenters[i];
            testPosition.Set(pos.X + edgeCenter.X * 1.03f, pos.Y + edgeCenter.Y * 1.03f, pos.Z + edgeCenter.Z * 1.03f);
            if (ProbableCollision(testPosition))
            {
                solidCheckCounterTop++;
                switch (i)
                {
                    case 0:
                        solidCheckCounterSouth++;
                        break;
                    case 1:
                        solidCheckCounterNorth++;
                        break;
                    case 2:
                        solidCheckCounterEast++;
                        break;
                    case 3:
                        solidCheckCounterWest++;
                        break;
                }
            }
        }
        
        for (int i = 0; i < 4; i++)
        {
            Vec3d edgeCenter = _bottomEdgeCenters[i];
            testPosition.Set(pos.X + edgeCenter.X * 1.03f, pos.Y + edgeCenter.Y * 1.03f, pos.Z + edgeCenter.Z * 1.03f);
            if (ProbableCollision(testPosition))
            {
                solidCheckCounterBottom++;
                switch (i)
                {
                    case 0:
                        solidCheckCounterSouth++;
                        break;
                    case 1:
                        solidCheckCounterNorth++;
                        break;
                    case 2:
                        solidCheckCounterEast++;
                        break;
                    case 3:
                        solidCheckCounterWest++;
                        break;
                }
            }
        }
        
        Vec3d totalSolidVector = new Vec3d(solidCheckCounterEast - solidCheckCounterWest,
            solidCheckCounterTop - solidCheckCounterBottom, solidCheckCounterSouth - solidCheckCounterNorth);
        
        // Equal hits on opposite sides cancel out, and then no push is applied.
        if (totalSolidVector.LengthSq() < 0.001) return;
        Vec3d normalizedSolidVector = totalSolidVector.Clone();
        normalizedSolidVector.Normalize();
        Vec3d oppositeVector = new Vec3d(-normalizedSolidVector.X, -normalizedSolidVector.Y, -normalizedSolidVector.Z);
        double change = 0.0;
        
        if (totalSolidVector.X != 0)
        {
            // change adds 0.1 plus the current speed on each blocked axis, measured before any
            // reversal. Example: only the two east edges blocked gives (2, 0, 0). motion.X of 0.1
            // becomes -0.05, change is 0.2, and the push adds -1 x 0.2 x 0.2, which leaves -0.09.
            change += 0.1 + Math.Abs(motion.X);
            if ((totalSolidVector.X > 1 || totalSolidVector.X < -1) && motion.X * totalSolidVector.X > 0)
            {
                motion.X = motion.X > 0 ? Math.Min(-motion.X * 0.20f, -0.05) : Math.Max(-motion.X * 0.20f, 0.05);
            }
        }

        if (totalSolidVector.Y != 0)
        {
            change += 0.1 + Math.Abs(motion.Y);
            // Vertical motion into a face flips only at a difference of 3 or more, meaning most
            // edges on that face are blocked.
            if ((totalSolidVector.Y > 2 || totalSolidVector.Y < -2) && motion.Y * totalSolidVector.Y > 0)
            {
                motion.Y = motion.Y > 0 ? -0.05 : 0.05;
            }
        }

        if (totalSolidVector.Z != 0)
        {
            change += 0.1 + Math.Abs(motion.Z);
            if ((totalSolidVector.Z > 1 || totalSolidVector.Z < -1) && motion.Z * totalSolidVector.Z > 0)
            {
                motion.Z = motion.Z > 0 ? Math.Min(-motion.Z * 0.20f, -0.05) : Math.Max(-motion.Z * 0.20f, 0.05);
            }
        }
        
        
        if (change > 0.001)
        {
            motion.X += oppositeVector.X * change * 0.20f;
            motion.Y += oppositeVector.Y * change * 0.20f * 0.5f;
            motion.Z += oppositeVector.Z * change * 0.20f;
        }
    }
}
