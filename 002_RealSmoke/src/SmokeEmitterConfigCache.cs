/*
 * Builds the emitter settings for a block code once and reuses them for all later requests with
 * that key. On a miss, CompileConfig parses the JSON properties and has SmokeEmitterConfigurator
 * turn them into delegate factories. Later calls return the cached instance, whatever properties
 * or block entity they pass. Because the factories take a target object, one cached config can
 * serve every block entity that shares the key.
 */
using System;
using System.Collections.Generic;
using Vintagestory.API.Common;
using Vintagestory.API.Datastructures;

namespace RealSmoke
{
    public class SmokeEmitterConfigCache
    {
        /// <summary>
        /// Static and never cleared, so entries last as long as the process.
        /// </summary>
        private static readonly Dictionary<string, CompiledSmokeConfig> _cache = [];

        public static CompiledSmokeConfig GetOrCreate(string configKey, JsonObject properties, BlockEntity blockEntity)
        {
            // Check if we already have this config cached
            if (_cache.TryGetValue(configKey, out var cachedConfig))
            {
                return cachedConfig;
            }

            // Create and cache the compiled config
            var compiledConfig = CompileConfig(properties, blockEntity);
            // Only the first block entity's type is used during compilation, e.g. for the torch
            // holder special case.
            _cache[configKey] = compiledConfig;

            return compiledConfig;
        }

        private static CompiledSmokeConfig CompileConfig(JsonObject properties, BlockEntity blockEntity)
        {
            // First parse the raw JSON config
            var jsonConfig = new SmokeEmitterJsonConfig(properties);
            
            // Then compile it into delegates using the configurator
            var configurator = new SmokeEmitterConfigurator(blockEntity, jsonConfig);
            
            // The factory creators run eagerly, and a missing temperature setting or an unknown
            // extinguish function throws here, so the exception leaves GetOrCreate and nothing is
            // cached for the key.
            return new CompiledSmokeConfig
            {
                SmokeProduction = jsonConfig.SmokeProduction,
                VentAboveHeight = jsonConfig.VentAboveHeight,
                CanVentSideways = jsonConfig.CanVentSideways,
                CanVentFront = jsonConfig.CanVentFront,
                IsSmokingFactory = configurator.CreateIsSmokingFactory(),
                TemperatureFunctionFactory = configurator.CreateTemperatureFunctionFactory(),
                ExtinguishActionFactory = configurator.CreateExtinguishActionFactory()
            };
        }
    }

    // Compiled configuration to cache
    public class CompiledSmokeConfig
    {
        public int SmokeProduction { get; set; }
        public int VentAboveHeight { get; set; }
        public bool CanVentSideways { get; set; }
        public bool CanVentFront { get; set; }
        
        /// <summary>
        /// Each factory takes the target object and returns a delegate bound to it, so the
        /// reflection lookup runs once per target rather than every tick.
        /// </summary>
        public Func<object, Func<bool>> IsSmokingFactory { get; set; }
        public Func<object, Func<int>> TemperatureFunctionFactory { get; set; }
        public Func<object, Action> ExtinguishActionFactory { get; set; }
    }
}
