using System.Text;
using brirazo.src.client.dialog;
using brirazo.src.common.entity;
using brirazo.src.common.entity.features;
using brirazo.src.system;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;
using Vintagestory.API.Util;

namespace brirazo.src.common.item;

/// <summary>
/// Item that opens a texture picker on a plain right-click and applies the stored texture to a
/// finished vehicle on a sneak right-click.
/// </summary>
public class ItemPanelDetailingKit : Item
{
    public static string NAME { get; } = nameof(ItemPanelDetailingKit);
    /// <summary>
    /// One dialog reference is kept per item type, so only one picker is open at a time.
    /// </summary>
    public GuiDialog dlg;
    
    public ItemPanelDetailingKit(){}
    
    //When you right-click or hold right-click
    public override void OnHeldInteractStart(ItemSlot itemslot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, bool firstEvent, ref EnumHandHandling handling) {
        base.OnHeldInteractStart(itemslot, byEntity, blockSel, entitySel, firstEvent, ref handling);
        if (!firstEvent) return;
        //Verify
        if (!byEntity.Controls.Sneak && byEntity is EntityPlayer)
        {
            // On the server this cast yields null, so the dialog is only built on the client.
            ICoreClientAPI capi = byEntity.World.Api as ICoreClientAPI;
            // A new dialog is built only if none exists or the previous one was closed, so
            // repeated clicks do not stack windows.
            if (capi != null && (dlg == null || dlg.IsOpened() != true))
            {
                dlg = new GuiDialogDetailingKit((EntityPlayer)byEntity, itemslot.Itemstack, capi);
                dlg.TryOpen();
                dlg.OnClosed += () => { byEntity = null; };
            }
        }
        if (!byEntity.Controls.Sneak) return;
        if(entitySel == null) return;
        Entity targetEntity = entitySel.Entity;
        //Filter by target entity
        if (targetEntity is EntityMachineComplete machineEntity && byEntity is EntityPlayer)
        {//Verify machine active
            // Broken vehicles refuse the kit.
            if (machineEntity.WatchedAttributes.GetBool("wa-machine-status-broken_vcm"))
            {//Stop raytrace
                handling = EnumHandHandling.NotHandled;return;}
            //Get the detailing kit data
            if (itemslot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturepanel_vcm"))
            {//Verify if is the owner
                // The owner must be set and that player must be known to the world, otherwise the
                // owner lookup below would have nothing to compare.
                if (machineEntity.WatchedAttributes.HasAttribute("wa-machine-status-owner_vcm") && 
                    machineEntity.World.PlayerByUid(machineEntity.WatchedAttributes.GetString("wa-machine-status-owner_vcm")) != null)
                {//Cast entity to player
                    EntityPlayer entityPlayer = (EntityPlayer)byEntity;
                    IPlayer playerWhoWantsApplyTheKit = entityPlayer.World.PlayerByUid(entityPlayer.PlayerUID);
                    //Verify if the player is the owner
                    if (machineEntity.World.PlayerByUid(machineEntity.WatchedAttributes.GetString("wa-machine-status-owner_vcm")).PlayerUID ==
                        playerWhoWantsApplyTheKit.PlayerUID)
                    {//Apply raytrace
                        // Only the owner starts the held use; everyone else falls through to
                        // NotHandled.
                        handling = EnumHandHandling.PreventDefault;return;
                    }
                }
            }}handling = EnumHandHandling.NotHandled;
    }
    //When you right-click or hold right-click
    public override bool OnHeldInteractStep(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel) {
        //Verify
        if (!byEntity.Controls.Sneak) return false;
        if(entitySel == null) return false;
        Entity targetEntity = entitySel.Entity;
        //Filter by target entity
        if (entitySel != null) {if (targetEntity is EntityMachineComplete) {return true;}}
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
        //Filter by target entity, again broken or not and the owner, since the aim may have moved
        if (targetEntity is EntityMachineComplete machine && !machine.WatchedAttributes.GetBool("wa-machine-status-broken_vcm")
            && byEntity is EntityPlayer playerEntity && machine.WatchedAttributes.GetString("wa-machine-status-owner_vcm") == playerEntity.PlayerUID)
        {//Apply texture.
            // Without a chosen texture nothing is sent, but the kit is still consumed below.
            if (slot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturepanel_vcm"))
            {//Execute on client a.k.a online multiplayer servers
                if (byEntity.World.Side == EnumAppSide.Client)
                {
                    // The packet carries the texture name stored on this kit's stack by the
                    // picker.
                    NetworkHandler.clientChannel.SendPacket(new NetworkMessageApplyDetailingKit {
                        inputEntityID = targetEntity.EntityId, 
                        inputWatchedAttribute = "a-detailingkit-texturepanel_vcm",
                        inputKit = slot.Itemstack.Attributes.GetString("a-detailingkit-texturepanel_vcm")
                    });
                }    
            }
            //Execute Sound function
            if (byEntity.World.Side == EnumAppSide.Server) 
            {
                targetEntity.World.PlaySoundAt(new AssetLocation("sounds/tool/reinforce"), 
                    targetEntity.SidedPos.XYZ.X, targetEntity.SidedPos.XYZ.Y, targetEntity.SidedPos.XYZ.Z, null, false, 16, 1);
            }
            // The kit is used up on both sides after the player's own unbroken vehicle is targeted.
            slot.TakeOut(1);
            slot.MarkDirty();
        }return;
    }
    
    // Get to shows the info from the item
    public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo) {
        string itemType = inSlot.Itemstack.Collectible.FirstCodePart();
        // Line 2 is always shown; line 1 appears when both panel type and texture are set, line 3
        // otherwise.
        dsc.AppendLine(Lang.Get("brirazo:" + "tooltip-item-" + "detailingkit" + "-" + 2));
        if (inSlot.Itemstack.Attributes.HasAttribute("a-detailingkit-typepanel_vcm") &&
            inSlot.Itemstack.Attributes.HasAttribute("a-detailingkit-texturepanel_vcm"))
        {
            // Both stored values are shown as translated names through the "brirazo:gui-" prefix.
            dsc.AppendLine(Lang.Get("brirazo:" + "tooltip-item-" + "detailingkit" + "-" + 1,
                UpdateSelectedTextureName(inSlot.Itemstack.Attributes.GetString("a-detailingkit-typepanel_vcm")),
                UpdateSelectedTextureName(inSlot.Itemstack.Attributes.GetString("a-detailingkit-texturepanel_vcm"))));
        }
        else
        {
            dsc.AppendLine(Lang.Get("brirazo:" + "tooltip-item-" + "detailingkit" + "-" + 3));
        }
        dsc.AppendLine(Lang.Get(" "));
        base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
    }
    
    //Get to shows the intruductions
    public override WorldInteraction[] GetHeldInteractionHelp(ItemSlot inSlot)
    {
        return ArrayExtensions.Append(new WorldInteraction[] {
            new WorldInteraction() {
                ActionLangCode = "brirazo:" + "heldinteraction-" + "detailingkit" +"-" + "openaguitoselectatexture",
                MouseButton = EnumMouseButton.Right},
            new WorldInteraction() {
                ActionLangCode = "brirazo:" + "heldinteraction-" + "detailingkit" + "-" + "applytoamachine",
                MouseButton = EnumMouseButton.Right, HotKeyCode = "sneak"
            }}, base.GetHeldInteractionHelp(inSlot));
    }
    
    /// <summary>
    /// Maps a stored texture or panel code to its translated GUI label.
    /// </summary>
    private string UpdateSelectedTextureName(string nameIn){
        return Lang.Get("brirazo:gui-" + nameIn);
    }
}
