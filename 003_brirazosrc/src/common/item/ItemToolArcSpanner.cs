using System.Linq;
using System.Text;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;
using Vintagestory.API.Util;
using brirazo.src.common.entity.features;
using brirazo.src.common.entity.thrown;

namespace brirazo.src.common.item;
/// <summary>
/// The wrench that finishes a chassis: sneak, hold right click on a chassis that has all three
/// construction kits and release, and the chassis turns into a working machine. The spanner is a
/// tool and is not used up.
/// </summary>
public class ItemToolArcSpanner : Item
{

    public ItemToolArcSpanner() { }

    public static string NAME { get; } = "ItemToolArcSpanner";

    public override void OnHeldInteractStart(ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, bool firstEvent, ref EnumHandHandling handling)
    {
        base.OnHeldInteractStart(slot, byEntity, blockSel, entitySel, firstEvent, ref handling);

        // Only the first event decides, as with the other machine tools.
        if (!firstEvent) return;
        if (!byEntity.Controls.Sneak) return;
        if (entitySel == null) return;

        // A chassis still missing a kit is left alone, so its hover text keeps telling what it
        // lacks.
        if (entitySel.Entity is EntityMachineChassis chassis && IsChassisComplete(chassis))
        {
            handling = EnumHandHandling.PreventDefaultAction;
        }
        else
        {
            handling = EnumHandHandling.NotHandled;
        }
    }

    /// <summary>
    /// The hold lasts while sneaking at a chassis.
    /// </summary>
    public override bool OnHeldInteractStep(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel)
    {
        if (!byEntity.Controls.Sneak) return false;
        return entitySel != null && entitySel.Entity is EntityMachineChassis;
    }

    /// <summary>
    /// On release the server triggers the chassis; it swaps itself for the machine on its next
    /// tick.
    /// </summary>
    public override void OnHeldInteractStop(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel)
    {
        if (entitySel == null) return;
        if (!byEntity.Controls.Sneak) return;

        if (entitySel.Entity is EntityMachineChassis chassis && IsChassisComplete(chassis))
        {
            if (byEntity.World.Side == EnumAppSide.Server)
            {
                ItemWrenchToEntityMachineFrame.UsedOnEntityMachineFrame(chassis);
                chassis.TriggerMachineSpawn();
                byEntity.World.PlaySoundAt(new AssetLocation("sounds/tool/reinforce"), chassis.SidedPos.XYZ.X, chassis.SidedPos.XYZ.Y, chassis.SidedPos.XYZ.Z, null, false, 16, 1);
            }
        }
    }

    public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo)
    {
        string self_name = inSlot.Itemstack.Collectible.FirstCodePart();

        dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + self_name + "-1", []));

        dsc.AppendLine(Lang.Get(" ", []));

        base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
    }

    public override WorldInteraction[] GetHeldInteractionHelp(ItemSlot inSlot)
    {
        string base_mod_name = inSlot.Itemstack.Collectible.FirstCodePart();
        return new WorldInteraction[]
        {

            new ()
            {
                ActionLangCode = "brirazo:heldinteraction-" + base_mod_name + "-useonachassis",
                HotKeyCode = "sneak",
                MouseButton = EnumMouseButton.Right
            }
        }.Append(base.GetHeldInteractionHelp(inSlot));

    }

    /// <summary>
    /// A chassis is complete once the panel, metal and cloth kits have each set their texture.
    /// </summary>
    static bool IsChassisComplete(EntityMachineChassis chassis)
    {
        return chassis.WatchedAttributes.HasAttribute("a-detailingkit-texturepanel_vcm")
            && chassis.WatchedAttributes.HasAttribute("a-detailingkit-texturemetal_vcm")
            && chassis.WatchedAttributes.HasAttribute("a-detailingkit-texturecloth_vcm");
    }
}
