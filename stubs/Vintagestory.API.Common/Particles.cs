// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls.
// Particles are not drawn: a spawn is kept in the host's particle log.
using Vintagestory.API.MathTools;

namespace Vintagestory.API.Common
{
    public enum EnumParticleModel { Quad, Cube }

    /// <summary>Something that can be spawned as particles: how many, and where.</summary>
    public interface IParticlePropertiesProvider
    {
        float Quantity { get; }
        Vec3d Pos { get; }
    }

    public class AdvancedParticleProperties : IParticlePropertiesProvider
    {
        public NatFloat[] HsvaColor;
        public NatFloat Size;
        public bool DieInLiquid;
        public float Bounciness;
        public NatFloat Quantity;
        public NatFloat LifeLength;
        public NatFloat[] Velocity;
        public NatFloat[] PosOffset;
        public NatFloat GravityEffect;
        public EnumParticleModel ParticleModel;
        public float WindAffectednes;
        public bool TerrainCollision;
        public NatFloat SecondarySpawnInterval;
        public AdvancedParticleProperties[] SecondaryParticles;
        public EvolvingNatFloat SizeEvolve;
        public EvolvingNatFloat OpacityEvolve;
        public int VertexFlags;
        public Vec3d basePos = new Vec3d();

        /// <summary>
        /// This stub reports the distribution's average, whereas the game draws a random quantity
        /// from it on each spawn.
        /// </summary>
        float IParticlePropertiesProvider.Quantity => Quantity?.avg ?? 0;
        Vec3d IParticlePropertiesProvider.Pos => basePos;

        public string Describe()
        {
            string s = $"{ParticleModel} x{Quantity} at {basePos} size {Size} life {LifeLength}";
            if (HsvaColor != null) s += $" hsva {string.Join("/", (object[])HsvaColor)}";
            if (SecondaryParticles != null) s += $" every {SecondarySpawnInterval} s emitting [{string.Join("; ", System.Array.ConvertAll(SecondaryParticles, p => p.Describe()))}]";
            return s;
        }
    }

    /// <summary>
    /// A particle template: a quantity between min and max, spawned between minPos and maxPos,
    /// with velocities between minVelocity and maxVelocity.
    /// </summary>
    public class SimpleParticleProperties : IParticlePropertiesProvider
    {
        public float MinQuantity, AddQuantity;
        public int Color;
        public Vec3d MinPos, AddPos;
        public Vec3f MinVelocity, AddVelocity;
        public float LifeLength, addLifeLength;
        public float GravityEffect;
        public float MinSize, MaxSize;
        public EvolvingNatFloat SizeEvolve, OpacityEvolve;
        public bool RandomVelocityChange;
        public int VertexFlags;
        public EnumParticleModel ParticleModel;

        public SimpleParticleProperties(float minQuantity, float maxQuantity, int color, Vec3d minPos, Vec3d maxPos, Vec3f minVelocity, Vec3f maxVelocity, float lifeLength = 1, float gravityEffect = 1, float minSize = 1, float maxSize = 1, EnumParticleModel model = EnumParticleModel.Cube)
        {
            MinQuantity = minQuantity;
            AddQuantity = maxQuantity - minQuantity;
            Color = color;
            MinPos = minPos;
            AddPos = maxPos - minPos;
            MinVelocity = minVelocity;
            AddVelocity = new Vec3f(maxVelocity.X - minVelocity.X, maxVelocity.Y - minVelocity.Y, maxVelocity.Z - minVelocity.Z);
            LifeLength = lifeLength;
            GravityEffect = gravityEffect;
            MinSize = minSize;
            MaxSize = maxSize;
            ParticleModel = model;
        }

        /// <summary>
        /// This stub always gives the minimum quantity and MinPos, whereas the game picks a random
        /// quantity up to MinQuantity plus AddQuantity and a random position within AddPos of
        /// MinPos.
        /// </summary>
        public float Quantity => MinQuantity;
        public Vec3d Pos => MinPos;
    }
}
