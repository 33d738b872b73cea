/*
 * Assembly item whose tooltip is made of three translated lines, all keyed from its own item code,
 * followed by a blank line and the base item info. The first line uses only the first code part,
 * and the other two use the first three parts.
 */
using System.Text;
using Vintagestory.API.Common;
using Vintagestory.API.Config;

namespace brirazo.src.common.item.wipdisabled
{
    public class ItemTemporalAssembly : Item
    {
        public ItemTemporalAssembly() : base()
        {
        }

        //Item info display stuff
        public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo)
        {

            string firstp = inSlot.Itemstack.Collectible.FirstCodePart(0);
            string secondp = inSlot.Itemstack.Collectible.FirstCodePart(1);
            string thirdp = inSlot.Itemstack.Collectible.FirstCodePart(2);

            dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + firstp + "-insertinamachine"));
            // Unlike the first line, these keys include the third code part, so each variant needs
            // its own "-1" and "-2" entries; "a-b-c" reads "brirazo:tooltip-item-a-b-c-1".
            dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + firstp + "-" + secondp + "-" + thirdp + "-1"));
            dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + firstp + "-" + secondp + "-" + thirdp + "-2"));
            dsc.AppendLine("");

            base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
        }

        public static string NAME { get; } = "ItemTemporalAssembly";
    }
}
