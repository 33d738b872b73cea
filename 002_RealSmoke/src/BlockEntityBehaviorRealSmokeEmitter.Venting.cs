using RealSmoke.Config;

namespace RealSmoke;

public partial class BlockEntityBehaviorRealSmokeEmitter
{
    /// <summary>
    /// Vents into the top of a chimney stack standing beside the emitter, then into the air blocks
    /// beside it. Lowers releasable by what was placed.
    /// </summary>
    private void TryVentSideways(int smokeTemp, ref int releasable)
    {
        // OnGameTick counts the timer up to the interval, so the side chimney is searched again at
        // most every 10 s; the timer starts full, so the first call searches at once.
        if (_chimneyRecheckTimer >= CHIMNEY_CHECK_INTERVAL)
        {
            ChimneySearch();
            _chimneyRecheckTimer = 0;
        }

        if (_chimneyPosition is not null)
        {
            // Measured from one block above the side position, as ChimneySearch found it; a stack
            // removed since then gives -1 and is skipped.
            var chimneyStart = _chimneyPosition.UpCopy(1);
            var chimneyHeight = SmokeUtils.ChimneyHeight(_ba, chimneyStart, RealSmokeConfig.Instance.MaxChimneyHeight);
            if (chimneyHeight >= 0)
            {
                SmokeUtils.TryVentSmoke(_ba, _sapi, Pos, chimneyStart.UpCopy(chimneyHeight), smokeTemp, ref releasable);
            }
        }

        foreach (var facing in directions)
        {
            // Leftovers under 4 go back to storage, as in ReleaseSmoke; this also keeps an empty
            // cloud from being spawned.
            if (releasable < MIN_VENT_AMOUNT) return;

            // TryVentSmoke places smoke only into an air block of a loaded chunk.
            SmokeUtils.TryVentSmoke(_ba, _sapi, Pos, Pos.AddCopy(facing), smokeTemp, ref releasable);
        }
    }
}
