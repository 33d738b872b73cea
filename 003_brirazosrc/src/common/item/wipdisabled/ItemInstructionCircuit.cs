using System.Text;
using Vintagestory.API.Common;
using Vintagestory.API.Config;

namespace brirazo.src.common.item.wipdisabled;

/// <summary>
/// Item that only supplies a tooltip.
/// </summary>
public class ItemInstructionCircuit: Item
{
    public static string NAME { get; } = nameof(ItemInstructionCircuit);
    
    public ItemInstructionCircuit(){}
    
    // Get to shows the info from the item
    public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo) {
        string itemType = inSlot.Itemstack.Collectible.FirstCodePart();
        string itemVariantType = inSlot.Itemstack.Collectible.FirstCodePart(1);
        // Key uses the first two code parts, e.g. code parts "circuit" and "basic" give
        // "brirazo:tooltip-item-circuit-basic-1".
        dsc.AppendLine(Lang.Get("brirazo:" + "tooltip-item-" + itemType + "-" + itemVariantType + "-" + 1));
        dsc.AppendLine(Lang.Get(" "));
        base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
    }
}
