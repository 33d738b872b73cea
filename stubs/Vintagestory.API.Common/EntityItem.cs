// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls: a stack
// lying in the world (World.SpawnItemEntity makes one).
using Vintagestory.API.Common.Entities;

namespace Vintagestory.API.Common
{
    public class EntityItem : Entity
    {
        /// <summary>The stack, kept in the watched attributes so the client sees it too.</summary>
        public ItemStack Itemstack
        {
            get => WatchedAttributes.GetItemstack("itemstack");
            set => WatchedAttributes.SetItemstack("itemstack", value);
        }
    }
}
