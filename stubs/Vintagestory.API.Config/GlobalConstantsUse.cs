// Stand-in of the game's API (Vintagestory.API.Config), written from this project's calls.
namespace Vintagestory.API.Config
{
    public static partial class GlobalConstants
    {
        /// <summary>Blocks a second an agent walks at a multiplier of 1.</summary>
        public const float BaseMoveSpeed = 1.5f;
        public const float OverallSpeedMultiplier = 1f;
    }
}
