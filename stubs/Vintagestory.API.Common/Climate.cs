// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls.
using Vintagestory.API.Common.Entities;

namespace Vintagestory.API.Common
{
    public enum EnumGetClimateMode { WorldGenValues, NowValues, ForSuppliedDate_TemperatureOnly, ForSuppliedDateValues }

    public class ClimateCondition
    {
        public float Temperature;
        public float Rainfall;
    }

    /// <summary>The entities of one 32-block chunk.</summary>
    public interface IWorldChunk
    {
        Entity[] Entities { get; }
        int EntitiesCount { get; }
        void MarkModified();
    }
}
