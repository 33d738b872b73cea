namespace brirazo.src.client.particles
{
    /// <summary>
    /// Dark smoke rising from a broken or badly damaged machine.
    /// </summary>
    public class ParticlesBrokenSmoke : ParticlesMachineBase
    {
        protected override float BaseQuantity => 40f;
    }
}
