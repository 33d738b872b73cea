namespace RealSmoke.Config;

/// <summary>
/// Settings read from the mod config file "realsmoke.json"; a key missing from the file keeps the
/// default given here.
/// </summary>
public class RealSmokeConfig
{
    /// <summary>
    /// The loaded settings, set by the mod system on each side. Holds the defaults until then.
    /// </summary>
    public static RealSmokeConfig Instance { get; set; } = new RealSmokeConfig();

    /// <summary>
    /// Master switch. Off: emitters and pumps idle, smoke clouds despawn on the server and stop
    /// being drawn on the client.
    /// </summary>
    public bool Enabled { get; set; } = true;

    /// <summary>
    /// Whether survival players lose their air while thick smoke sits at their eyes.
    /// </summary>
    public bool Asphyxiation { get; set; } = true;

    /// <summary>
    /// Scales every emitter's smoke production; the product is rounded up, so any positive base
    /// production still makes at least 1 per tick.
    /// </summary>
    public float SmokeMultiplier { get; set; } = 1f;

    /// <summary>
    /// How many blocks up a chimney stack is searched for its top.
    /// </summary>
    public int MaxChimneyHeight { get; set; } = 16;

    /// <summary>
    /// Simulation range in blocks of each smoke cloud.
    /// </summary>
    public int MaxSmokeDistanceToPlayer { get; set; } = 64;

    /// <summary>
    /// Soft cap on the number of smoke clouds: the more clouds exist, the more gas each loses when
    /// it dissipates, and from 80 % of this number on every cloud dissipates each logic tick.
    /// </summary>
    public int MaxSmokeEntities { get; set; } = 200;

    /// <summary>
    /// Scales the chance that a cloud loses gas in a logic tick below that cap; higher dissipates
    /// sooner.
    /// </summary>
    public float DissipationRate { get; set; } = 1f;
}
