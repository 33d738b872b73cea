using Vintagestory.API.Common;
using Vintagestory.API.MathTools;

namespace brirazo.src.client.particles
{
    /// <summary>
    /// A particle template the machine moves around before each spawn: BasePos is where the puff
    /// starts, AddPos the random spread added to it, AddVelocity the motion added on top of the
    /// template's own, and QuantityMul scales how many particles one spawn gives.
    /// </summary>
    public abstract class ParticlesMachineBase : IParticlePropertiesProvider
    {
        public Vec3d BasePos = new Vec3d();
        public Vec3d AddPos = new Vec3d();
        public Vec3f AddVelocity = new Vec3f();
        public float QuantityMul = 1f;

        /// <summary>
        /// Particles of one full spawn, before QuantityMul.
        /// </summary>
        protected abstract float BaseQuantity { get; }

        public float Quantity => BaseQuantity * QuantityMul;
        public Vec3d Pos => BasePos;
    }
}
