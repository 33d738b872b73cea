// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls:
// simple collision of an entity's box with solid blocks (full cubes).
using System;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;

namespace Vintagestory.API.Common
{
    public class CachingCollisionTester
    {
        /// <summary>Whether the box placed at pos overlaps a solid block; outBox is that block.</summary>
        public bool GetCollidingCollisionBox(IBlockAccessor blockAccessor, Cuboidf entityBoxRel, Vec3d pos, ref Cuboidd outBox)
        {
            var box = new Cuboidd(pos.X + entityBoxRel.X1, pos.Y + entityBoxRel.Y1, pos.Z + entityBoxRel.Z1, pos.X + entityBoxRel.X2, pos.Y + entityBoxRel.Y2, pos.Z + entityBoxRel.Z2);
            for (int x = (int)Math.Floor(box.X1); x < box.X2; x++)
                for (int y = (int)Math.Floor(box.Y1); y < box.Y2; y++)
                    for (int z = (int)Math.Floor(box.Z1); z < box.Z2; z++)
                    {
                        if (!blockAccessor.GetBlock(new BlockPos(x, y, z)).IsSolid) continue;
                        var blockBox = new Cuboidd(x, y, z, x + 1, y + 1, z + 1);
                        if (!box.Intersects(blockBox)) continue;
                        outBox = blockBox;
                        return true;
                    }
            return false;
        }

        /// <summary>
        /// Moves by the position's motion (blocks per second) for dt seconds, one axis at a time;
        /// an axis that would enter a solid block keeps its place and marks the entity collided.
        /// </summary>
        public void ApplyTerrainCollision(Entity entity, EntityPos entityPos, float dt, ref Vec3d newPosition, float stepHeight = 1)
        {
            var box = entity.CollisionBox;
            var pos = entityPos.XYZ;
            var outBox = new Cuboidd();
            double scale = dt;
            entity.Collided = false;
            entity.OnGround = false;
            var moved = pos.Clone();
            var tryX = moved.AddCopy(entityPos.Motion.X * scale, 0, 0);
            if (GetCollidingCollisionBox(entity.World.BlockAccessor, box, tryX, ref outBox)) entity.Collided = true; else moved = tryX;
            var tryY = moved.AddCopy(0, entityPos.Motion.Y * scale, 0);
            if (GetCollidingCollisionBox(entity.World.BlockAccessor, box, tryY, ref outBox))
            {
                entity.Collided = true;
                entity.OnGround = entityPos.Motion.Y < 0;
            }
            else moved = tryY;
            var tryZ = moved.AddCopy(0, 0, entityPos.Motion.Z * scale);
            if (GetCollidingCollisionBox(entity.World.BlockAccessor, box, tryZ, ref outBox)) entity.Collided = true; else moved = tryZ;
            newPosition = moved;
        }
    }

    /// <summary>Base of an entity's physics behaviour.</summary>
    public abstract class PhysicsBehaviorBase : EntityBehavior
    {
        protected CachingCollisionTester collisionTester;
        protected ICoreServerAPI sapi;

        protected PhysicsBehaviorBase(Entity entity) : base(entity) { }

        public void Init()
        {
            collisionTester = new CachingCollisionTester();
            sapi = entity.Api as ICoreServerAPI;
        }
    }
}
