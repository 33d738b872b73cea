/*
 * Takes a survival player's air away while they stand in enough gas, and gives it back once they
 * have been out of it long enough. OnGameTick sums the gas entities around the block the player's
 * eyes are in. It checks every 3 s normally, and every 0.5 s while in gas or while confirming a
 * first reading. Reset and OnEntityDeath give back the air and clear all timers. Air is controlled
 * only through the HasAir flag of the player's breathe behavior, and _tookAir records whether this
 * behavior cleared it.
 */
using System;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;
using Vintagestory.GameContent;

namespace RealSmoke;

public class EntityBehaviorAsphyxiate : EntityBehavior
{
    private float _tickTime = 3;
    private float _inGasTickTime = 0.5f;
    private float _accumulatedTickTime;
    private float _timeOutOfGas;
    private bool _isInGas;
    private float _coughDelay = 2;
    private float _sinceLastCough;
    private bool _tookAir;
    private bool _secondCheck;
    /// <summary>
    /// Holds the player typed as EntityPlayer, which gives access to PlayerUID and talkUtil below.
    /// </summary>
    private EntityPlayer entity;

    public EntityBehaviorAsphyxiate(EntityPlayer entity) : base(entity)
    {
        this.entity = entity;
    }

    public virtual void Initialize(EntityProperties properties, JsonObject attributes)
    {
        base.Initialize(properties, attributes);
        Reset();
    }

    public override void OnGameTick(float deltaTime)
    {
        base.OnGameTick(deltaTime);
        var breath = entity.GetBehavior<EntityBehaviorBreathe>();

        if (!Config.RealSmokeConfig.Instance.Enabled || !Config.RealSmokeConfig.Instance.Asphyxiation || !entity.Alive || breath == null ||
            entity.World.PlayerByUid(entity.PlayerUID).WorldData.CurrentGameMode != EnumGameMode.Survival)
        {
            // Gives back any air this behavior took, so switching the feature off, leaving
            // survival or dying does not leave HasAir stuck at false.
            if (_tookAir && breath != null) ReturnBreath(breath);
            return;
        }

        // Air is cleared on every tick while in gas, not only on the 0.5 s checks.
        if (_isInGas) TakeBreath(breath);

        _accumulatedTickTime += deltaTime;


        if (_isInGas || _secondCheck ? _accumulatedTickTime < _inGasTickTime : _accumulatedTickTime < _tickTime) return;
        _accumulatedTickTime = 0;

        Vec3d eyePosition = entity.SidedPos.XYZ + entity.LocalEyePos;
        // Centre of the block the eyes are in: an eye X of 10.3 gives Ceiling 11 minus 0.5, so
        // 10.5.
        Vec3d gasSearchOrigin = new Vec3d(Math.Ceiling(eyePosition.X) - 0.5, Math.Ceiling(eyePosition.Y) - 0.5,
            Math.Ceiling(eyePosition.Z) - 0.5);


        Entity[] entities = entity.World.GetEntitiesAround
            (gasSearchOrigin,
                _isInGas ? 1 : 0.5f, _isInGas ? 1 : 0.5f,
                (e) => e is EntityGasBase);

        int totalAmount = 0;

        foreach (EntityGasBase entityGas in entities)
        {
            totalAmount += entityGas.Amount;
        }

        // Up to 4 units of gas count as clean air, and a clean reading disarms a pending second
        // check. After 0.5 s steps add up past 3 s out of gas, everything resets and the air comes
        // back.
        if (totalAmount <= 4)
        {
            if (_isInGas)
            {
                _timeOutOfGas += _inGasTickTime;
                if (_timeOutOfGas > _tickTime)
                {
                    Reset();
                }
            }

            _secondCheck = false;
            return;
        }

        // A first reading above 4 only arms the second check. The player counts as in gas only
        // when a second reading 0.5 s later is also above 4.
        if (!_isInGas && !_secondCheck)
        {
            _secondCheck = true;
            return;
        }


        _timeOutOfGas = 0;
        _isInGas = true;

        // Each in-gas check adds 0.5 s, so with the 2 s delay a cough happens on every fifth
        // check, once the count passes 2 at 2.5.
        _sinceLastCough += _inGasTickTime;
        if (_sinceLastCough > _coughDelay)
        {
            entity.talkUtil.Talk(EnumTalkType.IdleShort);
            _sinceLastCough = 0;
        }
    }

    private void TakeBreath(EntityBehaviorBreathe breath)
    {
        breath.HasAir = false;
        _tookAir = true;
    }

    private void ReturnBreath(EntityBehaviorBreathe breath)
    {
        breath.HasAir = true;
        _tookAir = false;
    }

    private void Reset()
    {
        var breath = entity.GetBehavior<EntityBehaviorBreathe>();
        if (_tookAir && breath != null)
        {
            ReturnBreath(breath);
        }

        _secondCheck = false;
        _isInGas = false;
        _timeOutOfGas = 0;
        _sinceLastCough = 0;
        _accumulatedTickTime = 0;
    }

    public override void OnEntityDeath(DamageSource damageSourceForDeath)
    {
        Reset();
        base.OnEntityDeath(damageSourceForDeath);
    }

    public override string PropertyName()
    {
        return "entityasphyxiate";
    }
}
