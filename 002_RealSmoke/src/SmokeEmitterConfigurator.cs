/*
 * Turns parsed JSON settings into factories that, given a target object, return delegates for the
 * smoking state, the smoke temperature and an optional extinguish action. Member names are
 * resolved through ReflectionHelper only when a factory is invoked with its target, and a failed
 * lookup throws InvalidOperationException at that point. Missing temperature settings or an
 * unknown extinguish name throw as soon as the factory is created.
 */
using System;
using System.Reflection;
using Vintagestory.API.Common;
using Vintagestory.GameContent;

namespace RealSmoke
{
    public class SmokeEmitterConfigurator
    {
        private readonly SmokeEmitterJsonConfig _config;
        private readonly BlockEntity _blockEntity;

        public SmokeEmitterConfigurator(BlockEntity blockEntity, SmokeEmitterJsonConfig config)
        {
            _blockEntity = blockEntity;
            _config = config;
        }

        public Func<object, Func<bool>> CreateIsSmokingFactory()
        {
            // If no attribute specified, always smoking
            if (string.IsNullOrEmpty(_config.IsSmoking))
            {
                // With no attribute configured, the emitter counts as smoking on every tick.
                return _ => () => true;
            }

            var attributeName = _config.IsSmoking;

            // Special case for torch holder
            if (_blockEntity.GetType() == typeof(BlockEntityTorchHolder) && attributeName == "Filled")
            {
                return target => () =>
                    target is BlockEntityTorchHolder { Block: BlockTorchHolder blockTorchHolder }
                        && !blockTorchHolder.Empty;
            }

            return target =>
            {
                // A null getter means the name was not found, so binding fails instead of
                // returning a delegate that would fail later.
                return ReflectionHelper.CreateBoolGetter(target, attributeName) ??
                    throw new InvalidOperationException($"Cannot find isSmoking attribute '{attributeName}' on {target.GetType().Name} or its behaviors");
            };
        }

        public Func<object, Func<int>> CreateTemperatureFunctionFactory()
        {
            // A constant temperature takes precedence when both settings are present.
            if (_config.ConstantTemperature.HasValue)
            {
                // Integer division with a floor of 150, e.g. 1000 gives 250 and 400 gives 100,
                // which is raised to 150.
                var temp = Math.Max(150, _config.ConstantTemperature.Value / 4);
                return _ => () => temp;
            }

            if (!string.IsNullOrEmpty(_config.TemperatureFunction))
            {
                var tempFunc = _config.TemperatureFunction;
                return targetObject =>
                {
                    var temperatureGetter = ReflectionHelper.CreateFloatGetter(targetObject, tempFunc) ??
                        throw new InvalidOperationException($"Cannot find temperatureFunction '{tempFunc}' on {targetObject.GetType().Name}");

                    // Same scaling for the live reading, e.g. 1100f gives 275 and 300f gives 150.
                    return () => (int)Math.Max(150, temperatureGetter() / 4f);
                };
            }

            throw new InvalidOperationException("Either 'temperature' or 'temperatureFunction' must be specified in JSON");
        }

        public Func<object, Action> CreateExtinguishActionFactory()
        {
            // The null action makes the emitter's null-conditional invoke a no-op.
            if (string.IsNullOrEmpty(_config.ExtinguishFunction))
                return _ => null;

            return _config.ExtinguishFunction switch
            {
                "CoolNow" => CreateCoolNowActionFactory(),
                "KillFire" => CreateKillFireActionFactory(),
                _ => throw new InvalidOperationException($"Unknown extinguishFunction: {_config.ExtinguishFunction}"),
            };
        }

        private Func<object, Action> CreateCoolNowActionFactory()
        {
            // SmokeEmitterJsonConfig already sets 1 for CoolNow, so the fallback only applies if
            // that parameter is null.
            var coolValue = _config.ExtinguishParameter ?? 1;
            return targetObject =>
            {
                var method = ReflectionHelper.GetMethod(targetObject, "CoolNow", typeof(int)) ??
                    throw new InvalidOperationException($"Cannot find CoolNow function on {targetObject.GetType().Name}");
                // The method is found once per target, and the same boxed argument is reused on
                // every extinguish.
                return () => method.Invoke(targetObject, [coolValue]);
            };
        }

        private Func<object, Action> CreateKillFireActionFactory()
        {
            // Any nonzero parameter means true; SmokeEmitterJsonConfig sets 0 for KillFire, so
            // this is false.
            var useFuel = (_config.ExtinguishParameter ?? 0) != 0;
            return targetObject =>
            {
                var method = ReflectionHelper.GetMethod(targetObject, "KillFire", typeof(bool)) ??
                    throw new InvalidOperationException($"Cannot find KillFire function on {targetObject.GetType().Name}");
                return () => method.Invoke(targetObject, [useFuel]);
            };
        }
    }
}
