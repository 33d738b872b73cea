/*
 * Key item that is held two-handed and writes one translated tooltip line. That line is keyed by
 * the first two dash parts of the item code, followed by a spacer and then the base item info.
 */
using System.Text;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;

namespace brirazo.src.common.item.rideableaccessories.basic
{
    public class ItemBasicLockingKeyVM : Item
    {
        public ItemBasicLockingKeyVM() : base()
        {
        }

        //The idle animation that's triggered when entity is holding the item
        public override string GetHeldTpIdleAnimation(ItemSlot activeHotbarSlot, Entity forEntity, EnumHand hand)
        {
            return "holdbothhandslarge";
        }

        //Item info display stuff
        public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo)
        {

            string firstp = inSlot.Itemstack.Collectible.FirstCodePart(0);
            string secondp = inSlot.Itemstack.Collectible.FirstCodePart(1);

            // Any further code parts are ignored, so every variant sharing the first two parts
            // shows the same line.
            dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + firstp + "-" + secondp + "-1"));
            dsc.AppendLine(Lang.Get(" "));

            // Calling base last keeps the custom lines above the standard info.
            base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
        }

        public static string NAME { get; } = "ItemBasicLockingKeyVM";
    }
}
