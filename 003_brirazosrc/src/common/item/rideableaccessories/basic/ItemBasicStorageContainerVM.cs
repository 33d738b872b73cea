/*
 * Container item that is held two-handed and shows a tooltip line with a tier-dependent phrase.
 * GetHeldItemInfo maps the third dash part of the item code to a fixed text. It passes that text
 * into a translation keyed by the first two parts, then adds a spacer and the base info.
 */
using System.Text;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;

namespace brirazo.src.common.item.rideableaccessories.basic
{
    public class ItemBasicStorageContainerVM : Item
    {
        public ItemBasicStorageContainerVM() : base()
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

            // Default phrase for a third code part that matches none of the tiers below; "basic"
            // sets the same value.
            string addeditems = "an 8";
            if (thirdp.Equals("basic"))
            {
                addeditems = "an 8";
            }
            if (thirdp.Equals("advanced"))
            {
                // The article is part of the inserted text so the translation reads correctly for
                // each number: "advanced" gives "a 12" and "mastercraft" gives "a 16".
                addeditems = "a 12";
            }
            if (thirdp.Equals("mastercraft"))
            {
                addeditems = "a 16";
            }

            // The phrase fills the translation's placeholder; a code "x-y-mastercraft" looks up
            // "brirazo:tooltip-item-x-y-1" with "a 16".
            dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + firstp + "-" + secondp + "-1", [addeditems]));
            dsc.AppendLine(Lang.Get(" "));

            base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
        }

        public static string NAME { get; } = "ItemBasicStorageContainerVM";
    }
}
