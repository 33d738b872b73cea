/*
 * Same tooltip as the generic item, one lang line from the first code part plus a blank line, but
 * held in third person with both hands.
 */
using System.Text;
using Vintagestory.API;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;
using Vintagestory.API.Datastructures;

namespace brirazo.src.common.item
{
    public class ItemGenericBig : Item
    {
        public static string NAME { get; } = "ItemGenericBig";
        public ItemGenericBig() { }

        /// <summary>
        /// The same two-handed large idle animation is returned for every slot, entity and hand.
        /// </summary>
        public override string GetHeldTpIdleAnimation(ItemSlot activeHotbarSlot, Entity forEntity, EnumHand hand)
        {
            return "holdbothhandslarge";
        }

        public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo)
        {
            string self_name = inSlot.Itemstack.Collectible.FirstCodePart(0);

            dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + self_name + "-1", []));

            dsc.AppendLine(Lang.Get(" ", []));


            base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
        }
    }
}
