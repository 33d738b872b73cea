using System.Text;
using brirazo.src.common.entity.features;
using brirazo.src.common.entity.thrown;
using brirazo.src.system;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;
using Vintagestory.API.Datastructures;
using Vintagestory.API.Util;

namespace brirazo.src.common.item;

/// <summary>
/// Item that applies a panel texture to a vehicle frame (EntityMachineChassis), only while sneaking
/// and only once per frame.
/// </summary>
public class ItemPanelConstructionKit: Item
{
    public static string NAME { get; } = nameof(ItemPanelConstructionKit);
    private string kitVariant;
    
    public ItemPanelConstructionKit(){}
    
    //When you right-click or hold right-click
    public override void OnHeldInteractStart(ItemSlot itemslot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, bool firstEvent, ref EnumHandHandling handling) {
        base.OnHeldInteractStart(itemslot, byEntity, blockSel, entitySel, firstEvent, ref handling);
        // Only the first event of a held interaction is inspected, so holding the button does not
        // re-run the checks.
        if (!firstEvent) return;
        //Verify
        if (!byEntity.Controls.Sneak) return;
        if(entitySel == null) return;
        Entity targetEntity = entitySel.Entity;
        //Filter by target entity
        if (targetEntity is EntityMachineChassis machineEntity)
        {
            // The texture attribute marks a frame as already done, so a second kit cannot be
            // applied to it.
            if (machineEntity.WatchedAttributes.HasAttribute("a-detailingkit-texturepanel_vcm"))
            {//If already has been applied this wont allow the raytrace
                // NotHandled lets the default interaction run instead of starting the held use.
                handling = EnumHandHandling.NotHandled;
            }else handling = EnumHandHandling.PreventDefault;
        }else handling = EnumHandHandling.NotHandled;
    }
    //When you right-click or hold right-click
    public override bool OnHeldInteractStep(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel) {
        //Verify
        if (!byEntity.Controls.Sneak) return false;
        if(entitySel == null) return false;
        Entity targetEntity = entitySel.Entity;
        //Filter by target entity
        if (entitySel != null) {if (targetEntity is EntityMachineChassis) {return true;}}
        return false;
    }
    //When you release right-click
    public override void OnHeldInteractStop(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel) {
        //Verify entity
        if(entitySel == null) return;
        //Verify that player is sneaking
        if (!byEntity.Controls.Sneak) return;
        //Get entity
        Entity targetEntity = entitySel.Entity;
        //Filter by target entity
        if (targetEntity is EntityMachineChassis machineEntityChasis)
        {
            //If the target not has the attributes 
            if(!machineEntityChasis.WatchedAttributes.HasAttribute("a-detailingkit-texturepanel_vcm"))
            {//Sets the detailing texture kit
                // Reset on every use because the field is shared by all stacks of this item type.
                kitVariant = "basic";
                JsonObject typeAttributes = slot.Itemstack.Collectible.Attributes;
                // The variant comes from the item type's attributes; without a "kitVariant" entry
                // it stays "basic".
                if (typeAttributes != null && typeAttributes["kitVariant"].Exists)
                {
                    kitVariant = typeAttributes["kitVariant"].AsString();
                }

                //Execute on client a.k.a do a function
                if (byEntity.World.Side == EnumAppSide.Client)
                {
                    // Only the client sends the packet; the applied texture is set through the
                    // network handler, not here.
                    NetworkHandler.clientChannel.SendPacket(new NetworkMessageApplyConstructionKit {
                        inputEntityID = machineEntityChasis.EntityId, 
                        inputWatchedAttribute = "a-detailingkit-texturepanel_vcm",
                        inputKitType = "plank_" + kitVariant
                    });
                }   
            }
            //Execute Sound function
            if (byEntity.World.Side == EnumAppSide.Server) 
            {
                // Sound plays on the server so nearby players hear it, within a range of 16.
                targetEntity.World.PlaySoundAt(new AssetLocation("sounds/tool/reinforce"), 
                    targetEntity.SidedPos.XYZ.X, targetEntity.SidedPos.XYZ.Y, targetEntity.SidedPos.XYZ.Z, null, false, 16, 1);
            }
            // One kit is consumed on each side whenever a frame is targeted, including when the
            // texture was already present.
            slot.TakeOut(1);
            slot.MarkDirty();
        }return;
    }
    // Get to shows the info from the item
    public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo) {
        // Tooltip key is built as "brirazo:tooltip-item-constructionkit-1".
        dsc.AppendLine(Lang.Get("brirazo:" + "tooltip-item-" + "constructionkit" + "-" + 1));
        dsc.AppendLine(Lang.Get(" "));
        base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
    }
    
    //Get to shows the intruductions
    public override WorldInteraction[] GetHeldInteractionHelp(ItemSlot inSlot)
    {
        // The sneak plus right-click hint is placed ahead of the base item's hints.
        return ArrayExtensions.Append(new WorldInteraction[] {
            new WorldInteraction() {
                ActionLangCode = "brirazo:" + "heldinteraction-" + "constructionkit" + "-" + "applytoamachine",
                MouseButton = EnumMouseButton.Right, HotKeyCode = "sneak"
            }}, base.GetHeldInteractionHelp(inSlot));
    }
}
