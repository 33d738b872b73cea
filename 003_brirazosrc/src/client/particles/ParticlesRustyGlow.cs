namespace brirazo.src.client.particles
{
    /// <summary>
    /// Rust-coloured embers around a machine's thrusters.
    /// </summary>
    public class ParticlesRustyGlow : ParticlesMachineBase
    {
        protected override float BaseQuantity => 20f;
    }
}
