namespace brirazo.src.client.particles
{
    /// <summary>
    /// The deeper red inner embers of the second thruster style.
    /// </summary>
    public class ParticlesRustyGlowInner2 : ParticlesMachineBase
    {
        protected override float BaseQuantity => 30f;
    }
}
