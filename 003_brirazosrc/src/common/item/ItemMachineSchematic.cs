using System.Text;
using Vintagestory.API.Common;
using Vintagestory.API.Config;

namespace brirazo.src.common.item;

/// <summary>
/// The machine's blueprint: a tooltip item, its lang key taken from the first code part like
/// ItemGeneric's.
/// </summary>
public class ItemMachineSchematic : Item
{
    public static string NAME { get; } = "ItemMachineSchematic";
    public ItemMachineSchematic() { }

    public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo)
    {
        string self_name = inSlot.Itemstack.Collectible.FirstCodePart(0);

        dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + self_name + "-1", []));

        // Blank line separating the mod text from the base item info.
        dsc.AppendLine(Lang.Get(" ", []));

        base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
    }
}
