/*
 * Declares an empty class in the features.primary namespace whose only member is a parameterless
 * constructor that does nothing.
 */
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;
using Vintagestory.GameContent;
using brirazo.src.common.entity;

namespace brirazo.src.common.entity.features.primary
{
    public class PlayerMountedPosition
    {
        public PlayerMountedPosition()
        {
        }

    }
}
