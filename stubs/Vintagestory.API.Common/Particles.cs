// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls:
// particles are only logged where they are spawned.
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

        public float Quantity => MinQuantity;
        public Vec3d Pos => MinPos;
    }
}
