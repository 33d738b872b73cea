/*
 * Assembly item that is held two-handed and shows a tooltip line with a tier-dependent bonus text.
 * The third dash part of the item code picks "+100", "+200" or "+300". That text is passed into a
 * translation keyed by the first two parts, followed by a spacer and the base info.
 */
using System.Text;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;

namespace brirazo.src.common.item.rideableaccessories.basic
{
    public class ItemBasicTemporalAssemblyVM : Item
    {
        public ItemBasicTemporalAssemblyVM() : base()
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
            string thirdp = inSlot.Itemstack.Collectible.FirstCodePart(2);

            // Default for a third part that matches no tier; "basic" sets the same "+100".
            string addedtime = "+100";
            if (thirdp.Equals("basic"))
            {
                addedtime = "+100";
            }
            if (thirdp.Equals("advanced"))
            {
                // The values are plain strings with their sign included, so the translation shows
                // them as written, e.g. "advanced" inserts "+200".
                addedtime = "+200";
            }
            if (thirdp.Equals("mastercraft"))
            {
                addedtime = "+300";
            }

            // For "x-y-mastercraft" this looks up "brirazo:tooltip-item-x-y-1" and fills its
            // placeholder with "+300".
            dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + firstp + "-" + secondp + "-1", [addedtime]));
            dsc.AppendLine(Lang.Get(" "));

            base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
        }

        public static string NAME { get; } = "ItemBasicTemporalAssemblyVM";
    }
}
