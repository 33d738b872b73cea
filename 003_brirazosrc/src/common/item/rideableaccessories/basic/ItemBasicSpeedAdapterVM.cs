/*
 * Adapter item that is held two-handed and shows a translated tooltip line. The line's key is
 * built from the first two dash parts of the item code. A spacer line and then the base item info
 * follow it.
 */
using System.Text;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;

namespace brirazo.src.common.item.rideableaccessories.basic
{
    public class ItemBasicSpeedAdapterVM : Item
    {
        public ItemBasicSpeedAdapterVM() : base()
        {

        }

        //The idle animation that's triggered when entity is holding the item - Registers action on the player's view
        public override string GetHeldTpIdleAnimation(ItemSlot activeHotbarSlot, Entity forEntity, EnumHand hand)
        {
            return "holdbothhandslarge";
        }

        //Item info display stuff
        public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo)
        {

            string firstp = inSlot.Itemstack.Collectible.FirstCodePart(0);
            string secondp = inSlot.Itemstack.Collectible.FirstCodePart(1);
            string thirdp = inSlot.Itemstack.Collectible.FirstCodePart(2);

            // The key uses only the first two code parts, so every tier named by the third part
            // shows the same line; "a-b-advanced" and "a-b-basic" both give
            // "brirazo:tooltip-item-a-b-1".
            dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + firstp + "-" + secondp + "-1"));
            dsc.AppendLine(Lang.Get(" "));

            // Base info comes last, below the spacer.
            base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
        }
        public static string NAME { get; } = "ItemBasicSpeedAdapterVM";
    }
}
