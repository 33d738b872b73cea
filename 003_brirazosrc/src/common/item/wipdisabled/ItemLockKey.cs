/*
 * Turns the held item into a key for one machine. The player sneak-right-clicks an
 * EntityMachineComplete that is not broken and whose "wa-machine-status-owner_vcm" watched
 * attribute holds the holder's own player UID. On release the same checks run again, and the item
 * stack then records the owner and the machine's entity id. On the server this also plays a sound
 * and sends a chat notice. The tooltip reads those two stack attributes back, so the whole key
 * state lives on the item stack and none of it lives in this class.
 */
using System.Text;
using brirazo.src.common.entity;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;
using Vintagestory.API.Server;
using Vintagestory.API.Util;

namespace brirazo.src.common.item.wipdisabled;

public class ItemLockKey : Item
{
    public static string NAME { get; } = nameof(ItemLockKey);
    
    public ItemLockKey(){}
    
    //When you right-click or hold right-click
    public override void OnHeldInteractStart(ItemSlot itemslot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, bool firstEvent, ref EnumHandHandling handling) {
        base.OnHeldInteractStart(itemslot, byEntity, blockSel, entitySel, firstEvent, ref handling);
        // Only the first event of a hold runs the checks, so the handling value is decided once
        // per click.
        if (!firstEvent) return;
        //Verify
        if (!byEntity.Controls.Sneak) return;
        if(entitySel == null) return;
        Entity targetEntity = entitySel.Entity;
        //Filter by target entity
        if (targetEntity is EntityMachineComplete machineEntity && byEntity is EntityPlayer)
        {//Verify machine active
            // A broken machine rejects the key before any ownership check is made.
            if (machineEntity.WatchedAttributes.GetBool("wa-machine-status-broken_vcm"))
            {//Stop raytrace
                handling = EnumHandHandling.NotHandled;return;}
            // The owner UID must resolve to a player in this world; the chained PlayerUID read
            // below relies on that lookup being non-null.
            if (machineEntity.WatchedAttributes.HasAttribute("wa-machine-status-owner_vcm") &&
                machineEntity.World.PlayerByUid(machineEntity.WatchedAttributes.GetString("wa-machine-status-owner_vcm")) != null)
            {//Cast entity to player
                EntityPlayer entityPlayer = (EntityPlayer)byEntity;
                IPlayer playerWhoWantsApplyTheKit = entityPlayer.World.PlayerByUid(entityPlayer.PlayerUID);
                // Both sides go through PlayerByUid, so this compares the owner's UID with the
                // holder's own UID.
                if (machineEntity.World.PlayerByUid(machineEntity.WatchedAttributes.GetString("wa-machine-status-owner_vcm")).PlayerUID ==
                    playerWhoWantsApplyTheKit.PlayerUID)
                {//Apply raytrace
                    handling = EnumHandHandling.PreventDefault;return;
                }
            }
        }
        // Reached for non-machine targets, non-player holders, unowned machines and other owners'
        // machines alike.
        handling = EnumHandHandling.NotHandled;
    }
    //When you right-click or hold right-click
    public override bool OnHeldInteractStep(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel) {
        //Verify
        if (!byEntity.Controls.Sneak) return false;
        // Without a selected entity the hold stops at once; with one, this method returns false
        // either way.
        if(entitySel == null) return false;
        Entity targetEntity = entitySel.Entity;
        //Filter by target entity
        if (entitySel != null) {if (targetEntity is EntityMachineComplete) {return false;}}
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
        if (targetEntity is EntityMachineComplete machineEntityComplete && !machineEntityComplete.WatchedAttributes.GetBool("wa-machine-status-broken_vcm")
            && byEntity is EntityPlayer playerEntity && machineEntityComplete.WatchedAttributes.GetString("wa-machine-status-owner_vcm") == playerEntity.PlayerUID)
        {//Storage the data into the item
            // On the item, this key holds the owner's player name, while on the machine the same
            // key holds a UID; the tooltip shows this name.
            slot.Itemstack.Attributes.SetString ("wa-machine-status-owner_vcm", 
                byEntity.World.PlayerByUid(machineEntityComplete.WatchedAttributes.GetString("wa-machine-status-owner_vcm")).PlayerName.ToString());
            // The entity id is stored as its decimal text, for example 1234 becomes "1234", for
            // display in the tooltip.
            slot.Itemstack.Attributes.SetString ("vcm-itemlockedket-entityid", 
                machineEntityComplete.EntityId.ToString());
            //Execute Sound function
            if (byEntity.World.Side == EnumAppSide.Server) 
            {
                // The sound and the chat notice are limited to the server so that each plays once
                // rather than on both sides.
                machineEntityComplete.World.PlaySoundAt(new AssetLocation("sounds/tool/reinforce"), 
                    machineEntityComplete.SidedPos.XYZ.X, machineEntityComplete.SidedPos.XYZ.Y, machineEntityComplete.SidedPos.XYZ.Z, null, false, 16, 1);
                //Message on chat
                SendServerToPlayerMessage((EntityPlayer)byEntity, "msg-key-assigned-success");
            }
        }return;
    }
    
    // Get to shows the info from the item
    public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo) {
        // The first part of the item's code feeds the lang key for the first tooltip line.
        string itemType = inSlot.Itemstack.Collectible.FirstCodePart();
        // The key is built from "tooltip-item-" and the first code part.
        dsc.AppendLine(Lang.Get("brirazo:" + "tooltip-item-" + itemType + "-ignitionkey" + "-" + 2));
        // Only the presence of the owner entry decides between the assigned and the unassigned
        // tooltip line.
        if (inSlot.Itemstack.Attributes.HasAttribute("wa-machine-status-owner_vcm"))
        {
            // Lang arguments are passed in this order: stored entity id first, owner name second.
            dsc.AppendLine(Lang.Get("brirazo:" + "tooltip-item-ignitionkey" + "-" + 1,
                inSlot.Itemstack.Attributes.GetString("vcm-itemlockedket-entityid"),
                inSlot.Itemstack.Attributes.GetString("wa-machine-status-owner_vcm")));
        }
        else
        {
            dsc.AppendLine(Lang.Get("brirazo:" + "tooltip-item-ignitionkey" + "-" + 3));
        }
        dsc.AppendLine(Lang.Get(" "));
        base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
    }
    
    //Get to shows the intruductions
    public override WorldInteraction[] GetHeldInteractionHelp(ItemSlot inSlot)
    {
        // The sneak-right-click hint is placed ahead of the hints that the base item returns.
        return ArrayExtensions.Append(new WorldInteraction[] {
            new WorldInteraction() {
                ActionLangCode = "brirazo:" + "heldinteraction-" + "ifownedassignskeytoamachine",
                MouseButton = EnumMouseButton.Right, HotKeyCode = "sneak"
            }}, base.GetHeldInteractionHelp(inSlot));
    }
    
    /// <summary>
    /// Turns a stored value into its display text by looking up the "brirazo:gui-" lang key for it.
    /// </summary>
    private string UpdateSelectedTextureName(string nameIn){
        return Lang.Get("brirazo:gui-" + nameIn);
    }
    
    //Broadcast a message on the chat.
    private void SendServerToPlayerMessage(EntityPlayer byEntityIn, string messageIn)
    {
        if (byEntityIn.World.Side == EnumAppSide.Server && byEntityIn != null)
        {//Cast the player entity to IPlayer
            IServerPlayer playerSelected = byEntityIn.World.PlayerByUid(byEntityIn.PlayerUID) as IServerPlayer;
            // Looks the player up again as IServerPlayer so the translated message can go to the
            // general chat group as a notification.
            playerSelected.SendMessage(GlobalConstants.GeneralChatGroup, Lang.Get("brirazo:" + messageIn),EnumChatType.Notification);
        }
    }
}
