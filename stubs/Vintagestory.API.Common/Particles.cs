// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls.
// Particles are not drawn: a spawn is kept in the host's particle log.
using Vintagestory.API.MathTools;

namespace Vintagestory.API.Common
{
    public enum EnumParticleModel { Quad, Cube }

    public interface IParticlePropertiesProvider
    {
        string Describe();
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

        public string Describe()
        {
            string s = $"{ParticleModel} x{Quantity} at {basePos} size {Size} life {LifeLength}";
            if (HsvaColor != null) s += $" hsva {string.Join("/", (object[])HsvaColor)}";
            if (SecondaryParticles != null) s += $" every {SecondarySpawnInterval} s emitting [{string.Join("; ", System.Array.ConvertAll(SecondaryParticles, p => p.Describe()))}]";
            return s;
        }
    }
}
