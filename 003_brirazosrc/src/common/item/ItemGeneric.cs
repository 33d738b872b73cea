/*
 * A plain item whose only custom behaviour is its tooltip: one lang line keyed by the first code
 * part, then a blank line, then the base info.
 */
using System.Text;
using Vintagestory.API;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Config;

namespace brirazo.src.common.item;

public class ItemGeneric : Item
{
    public static string NAME { get; } = "ItemGeneric";
    public ItemGeneric() { }

    public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo)
    {
        string self_name = inSlot.Itemstack.Collectible.FirstCodePart(0);

        dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + self_name + "-1", []));

        dsc.AppendLine(Lang.Get(" ", []));


        base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
    }
}
