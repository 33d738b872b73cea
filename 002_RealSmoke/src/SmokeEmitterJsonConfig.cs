/*
 * Reads an emitter's smoke settings from its JSON properties once, at construction, applying a
 * default for each missing key.
 */
using Vintagestory.API.Datastructures;

namespace RealSmoke
{
    public class SmokeEmitterJsonConfig
    {
        public int SmokeProduction { get; }
        public string IsSmoking { get; }
        public int? ConstantTemperature { get; }
        public string TemperatureFunction { get; }
        public int VentAboveHeight { get; }
        public bool CanVentSideways { get; }
        public bool CanVentFront { get; }
        public string ExtinguishFunction { get; }
        public int? ExtinguishParameter { get; }

        public SmokeEmitterJsonConfig(JsonObject properties)
        {
            // A missing key gives zero production, so the emitter never adds smoke.
            SmokeProduction = properties["smokeProduction"].AsInt(0);
            IsSmoking = properties["isSmoking"].AsString(null);
            // Exists separates a missing key from an explicit 0, which still counts as a constant
            // temperature.
            ConstantTemperature = properties["temperature"].Exists
                ? properties["temperature"].AsInt(0)
                : null;
            TemperatureFunction = properties["temperatureFunction"].AsString(null);
            ExtinguishFunction = properties["extinguishFunction"].AsString(null);
            // Defaults are: vent one block above, sideways venting on, front venting off.
            VentAboveHeight = properties["ventAbove"].AsInt(1);
            CanVentSideways = properties["canVentSideways"].AsBool(true);
            CanVentFront = properties["canVentFront"].AsBool(false);


            // Set extinguish parameters based on the function type
            if (ExtinguishFunction == "CoolNow")
            {
                ExtinguishParameter = 1;
            }
            else if (ExtinguishFunction == "KillFire")
            {
                ExtinguishParameter = 0; // Default to not using fuel
            }
        }
    }
}
