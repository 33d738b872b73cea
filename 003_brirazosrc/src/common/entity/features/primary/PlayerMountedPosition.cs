using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;
using Vintagestory.GameContent;
using brirazo.src.common.entity;
using brirazo.src.common.block;
using brirazo.src.common.block.primary;
using brirazo.src.common.block.features;
using brirazo.src.common.system;
using brirazo.src.common.item.primary;

namespace brirazo.src.common.entity.features.primary
{
    /// <summary>
    /// Holds no state; a mounted-position holder with no members yet.
    /// </summary>
    public class PlayerMountedPosition
    {
        public PlayerMountedPosition()
        {
        }

    }
}
