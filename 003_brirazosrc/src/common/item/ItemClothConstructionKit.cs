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
/// Item that applies a cloth texture to a vehicle frame (EntityMachineChassis), only while sneaking
/// and only once per frame. The cloth twin of the panel and metal construction kits.
/// </summary>
public class ItemClothConstructionKit: Item
{
    public static string NAME { get; } = nameof(ItemClothConstructionKit);
    private string kitVariant;
    
    public ItemClothConstructionKit(){}
    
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
            if (machineEntity.WatchedAttributes.HasAttribute("a-detailingkit-texturecloth_vcm"))
            {//If already has been applied this wont allow the raytrace
                handling = EnumHandHandling.NotHandled;
            }else handling = EnumHandHandling.PreventDefault;
        }else handling = EnumHandHandling.NotHandled;
    }
    //When you right-click or hold right-click
    public override bool OnHeldInteractStep(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel) {
        //Verify
        if (!byEntity.Controls.Sneak) return false;
        if(entitySel == null) return false;
        //Filter by target entity
        return entitySel.Entity is EntityMachineChassis;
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
            if(!machineEntityChasis.WatchedAttributes.HasAttribute("a-detailingkit-texturecloth_vcm"))
            {//Sets the detailing texture kit
                // Read as the siblings do; the packet carries the kit's cloth variant.
                kitVariant = "basic";
                JsonObject typeAttributes = slot.Itemstack.Collectible.Attributes;
                if (typeAttributes != null && typeAttributes["kitVariant"].Exists)
                {
                    kitVariant = typeAttributes["kitVariant"].AsString();
                }

                //Execute on client a.k.a do a function
                if (byEntity.World.Side == EnumAppSide.Client)
                {
                    // Only the client sends the packet; the server's handler sets the texture.
                    NetworkHandler.clientChannel.SendPacket(new NetworkMessageApplyConstructionKit {
                        inputEntityID = machineEntityChasis.EntityId, 
                        inputWatchedAttribute = "a-detailingkit-texturecloth_vcm",
                        inputKitType = "cloth_" + kitVariant
                    });
                }   
            }
            //Execute Sound function
            if (byEntity.World.Side == EnumAppSide.Server) 
            {
                targetEntity.World.PlaySoundAt(new AssetLocation("sounds/tool/reinforce"), 
                    targetEntity.SidedPos.XYZ.X, targetEntity.SidedPos.XYZ.Y, targetEntity.SidedPos.XYZ.Z, null, false, 16, 1);
            }
            // One kit is consumed on each side whenever a frame is targeted.
            slot.TakeOut(1);
            slot.MarkDirty();
        }return;
    }
    // Get to shows the info from the item
    public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo) {
        // Same tooltip as the other construction kits: "brirazo:tooltip-item-constructionkit-1".
        dsc.AppendLine(Lang.Get("brirazo:" + "tooltip-item-" + "constructionkit" + "-" + 1));
        dsc.AppendLine(Lang.Get(" "));
        base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
    }
    
    //Get to shows the intruductions
    public override WorldInteraction[] GetHeldInteractionHelp(ItemSlot inSlot)
    {
        return ArrayExtensions.Append(new WorldInteraction[] {
            new WorldInteraction() {
                ActionLangCode = "brirazo:" + "heldinteraction-" + "constructionkit" + "-" + "applytoamachine",
                MouseButton = EnumMouseButton.Right, HotKeyCode = "sneak"
            }}, base.GetHeldInteractionHelp(inSlot));
    }
}
