namespace brirazo.src.client.particles
{
    /// <summary>
    /// The bright inner embers of the first thruster style.
    /// </summary>
    public class ParticlesRustyGlowInner1 : ParticlesMachineBase
    {
        protected override float BaseQuantity => 30f;
    }
}
