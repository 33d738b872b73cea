/*
 * Server-side behavior that buffers smoke from its host block entity and vents it each tick:
 * straight up, then through a chimney above, then sideways or out the front. Initialize takes the
 * compiled config cached for the block code and binds its delegate factories to one target object:
 * the burning behavior if the host has one, otherwise the block entity itself. Each tick,
 * OnGameTick adds production to StoredSmoke while the host is smoking, then calls ReleaseSmoke,
 * which takes up to 64 units out of the buffer and puts back whatever could not be vented. If the
 * buffer stays backed up while the host still smokes, the configured extinguish action is run.
 */
using System;
using RealSmoke.Config;
using Vintagestory.API.Common;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;
using Vintagestory.GameContent;

namespace RealSmoke;

public partial class BlockEntityBehaviorRealSmokeEmitter(BlockEntity blockentity) : BlockEntityBehavior(blockentity)
{
    /// <summary>
    /// The listener interval is TICK_FREQ * 1000 ms, so a value of 1 gives one tick per 1000 ms,
    /// and the start offset cycles through 0..999.
    /// </summary>
    private const int TICK_FREQ = 1; // ~1/sec per-emitter
    /// <summary>
    /// Used as the lower bound of the release threshold and as the smallest leftover worth trying
    /// sideways or front venting.
    /// </summary>
    private const int MIN_VENT_AMOUNT = 4;

    // Function delegates instead of MethodInfo
    private Func<bool> _isSmoking;
    private Action _extinguish;
    private Func<int> _getSmokeTemperature;

    // Config fields
    private int _baseSmokeProduction; // Base smoke production from JSON
    private int _smokeProduction;
    private int _ventAboveHeight;
    private bool _canVentSideways;
    private bool _canVentFront;

    // global smoke currently buffered in this emitter
    public int StoredSmoke { get => _storedSmoke; set => _storedSmoke = Math.Max(value, 0); }

    // Deferred chimney raycast
    private float _chimneyRecheckTimer = CHIMNEY_CHECK_INTERVAL;
    private const float CHIMNEY_CHECK_INTERVAL = 10f;
    private const float _settingsCheckInterval = 5f;
    private float _settingsCheckTimer = 0;
    private BlockPos _chimneyPosition;

    private static readonly BlockFacing[] directions = [BlockFacing.EAST, BlockFacing.WEST, BlockFacing.NORTH, BlockFacing.SOUTH];
    /// <summary>
    /// Backing field for StoredSmoke, whose setter clamps any negative result to zero.
    /// </summary>
    private int _storedSmoke;
    private IBlockAccessor _ba;
    private ICoreServerAPI _sapi;

    #region Initialize
    public override void Initialize(ICoreAPI api, JsonObject properties)
    {
        base.Initialize(api, properties);
        _sapi = api as ICoreServerAPI;
        // On the client the cast yields null, so no tick listener is registered and all smoke
        // simulation runs on the server only.
        if (_sapi is null) return;

        _ba = _sapi.World.BlockAccessor;

        // This is the cache key, so every block entity with the same block code shares one
        // compiled config, built from whichever instance initialized first.
        var emitterType = Blockentity.Block.Code.ToString(); // e.g., "game:soulkiln"

        var config = SmokeEmitterConfigCache.GetOrCreate(emitterType, properties, Blockentity);

        // Use cached/compiled configuration
        _baseSmokeProduction = config.SmokeProduction;
        // Rounds up, e.g. base 3 with multiplier 0.5 gives 1.5, stored as 2.
        _smokeProduction = (int)Math.Ceiling(_baseSmokeProduction * RealSmokeConfig.Instance.SmokeMultiplier);
        _ventAboveHeight = config.VentAboveHeight;
        _canVentSideways = config.CanVentSideways;
        _canVentFront = config.CanVentFront;

        // Set up function delegate that reads from Config
        var targetObject = DetermineTargetObject();
        // Each factory is bound to this specific target; a factory whose reflection lookup fails
        // throws here, during Initialize.
        _isSmoking = config.IsSmokingFactory(targetObject);

        // Set up temperature function
        _getSmokeTemperature = config.TemperatureFunctionFactory(targetObject);

        // Set up extinguish action
        _extinguish = config.ExtinguishActionFactory?.Invoke(targetObject);

        // The static counter staggers emitters across the second, e.g. the 1500th emitter gets
        // offset 1500 % 1000 = 500 ms.
        _ = Blockentity.RegisterGameTickListener(OnGameTick, TICK_FREQ * 1000, globalTickOffset++ % (TICK_FREQ * 1000));
    }

    private static int globalTickOffset = 0;

    #endregion Initialize

    /// <summary>
    /// The configured member names are looked up by reflection on the returned object, so a generic
    /// block entity with a burning behavior is matched on the behavior, not on itself.
    /// </summary>
    private object DetermineTargetObject()
    {
        // For BlockEntityGeneric, the isSmoking method is likely on a behavior within it
        if (Blockentity is BlockEntityGeneric generic)
        {
            var burningBehavior = generic.GetBehavior<BEBehaviorBurning>();
            if (burningBehavior is not null)
            {
                return burningBehavior;
            }
        }

        return Blockentity;
    }

    public void OnGameTick(float deltaTime)
    {
        if (!RealSmokeConfig.Instance.Enabled) return;
        // While the chunk is not fully loaded, nothing is produced or vented and no timers
        // advance.
        if (!_sapi.World.IsFullyLoadedChunk(Pos)) return;

        _settingsCheckTimer += deltaTime;
        // Re-applies the global multiplier roughly every 5 seconds, so config changes take effect
        // without reinitializing.
        if (_settingsCheckTimer > _settingsCheckInterval)
        {
            _smokeProduction = (int)Math.Ceiling(_baseSmokeProduction * RealSmokeConfig.Instance.SmokeMultiplier);
            _settingsCheckTimer = 0;
        }

        if (_canVentSideways && _chimneyRecheckTimer < CHIMNEY_CHECK_INTERVAL)
        {
            _chimneyRecheckTimer += deltaTime;
        }

        if (_isSmoking())
        {
            StoredSmoke += _smokeProduction; // production tuned in config
        }

        ReleaseSmoke();

        // Threshold is max(32, production * 8); e.g. production 10 gives 80. It is checked after
        // venting, so only smoke that could not escape counts.
        if (StoredSmoke > Math.Max(32, _smokeProduction * 8) && _isSmoking())
        {
            _extinguish?.Invoke();
        }
    }

    /// <summary>
    /// Waits until the buffer reaches Clamp(production * 2, 4, 64), e.g. production 1 needs 4,
    /// production 10 needs 20 and production 40 needs 64, then vents at most 64 per call. Sideways
    /// venting is tried before front venting, and only when at least MIN_VENT_AMOUNT is still left.
    /// </summary>
    private void ReleaseSmoke()
    {
        // Release in small chunks so multiple emitters don't blow up their local mass
        if (StoredSmoke < GameMath.Clamp(_smokeProduction * 2, MIN_VENT_AMOUNT, 64)) return;

        var ventAmount = Math.Min(StoredSmoke, 64);
        StoredSmoke -= ventAmount;
        // Temperature is read once per release and shared by every vent attempt below.
        var smokeTemp = _getSmokeTemperature();

        var releasable = ventAmount;
        var ventPos = Pos.UpCopy(_ventAboveHeight);
        // releasable is passed by ref, so each attempt can lower what remains for the next one.
        if (!SmokeUtils.TryVentSmoke(_ba, _sapi, Pos, ventPos, smokeTemp, ref releasable))
        {
            var chimneyHeight = SmokeUtils.ChimneyHeight(_ba, ventPos, RealSmokeConfig.Instance.MaxChimneyHeight);
            // A negative height means no chimney was found within MaxChimneyHeight.
            if (chimneyHeight >= 0)
            {
                var chimneyPos = ventPos.UpCopy(chimneyHeight);
                SmokeUtils.TryVentSmoke(_ba, _sapi, Pos, chimneyPos, smokeTemp, ref releasable);
            }
        }
        if (releasable >= MIN_VENT_AMOUNT)
        {
            if (_canVentSideways)
            {
                TryVentSideways(smokeTemp, ref releasable);
            }
            else if (_canVentFront)
            {
                TryVentFront(Pos, smokeTemp, ref releasable);
            }
        }

        // Smoke that was not vented goes back into the buffer, where it counts toward the
        // extinguish threshold on the next tick.
        StoredSmoke += releasable;
    }

    private void TryVentFront(BlockPos pos, int smokeTemp, ref int releasable)
    {
        // Relies on the block having a "side" variant; smoke starts one block opposite that
        // facing.
        var direction = BlockFacing.FromCode(Block.Variant["side"]);
        var smokeOriginPos = pos.AddCopy(direction.Opposite.Normali);
        SmokeUtils.TryVentSmoke(_ba, _sapi, Pos, smokeOriginPos, smokeTemp, ref releasable);
    }

    /// <summary>
    /// Checks the four horizontal neighbours in east, west, north, south order, probing for a
    /// chimney from one block above each, and keeps the first match.
    /// </summary>
    private void ChimneySearch()
    {
        if (!_canVentSideways) return;

        foreach (var facing in directions)
        {
            var sidePos = Pos.AddCopy(facing);
            if (SmokeUtils.ChimneyHeight(_ba, sidePos.UpCopy(1), RealSmokeConfig.Instance.MaxChimneyHeight) >= 0)
            {
                _chimneyPosition = sidePos; // store so we don’t re-scan constantly
                return;
            }
        }
    }
}
