/*
 * Lets a held admin item act on a completed machine entity when the player sneaks and right-clicks
 * it. The second part of the item's code picks the action: remove the machine, clear its lock and
 * owner, or reset its broken state and health. OnHeldInteractStart claims the interaction only
 * when a machine is targeted. OnHeldInteractStep keeps it alive while sneak is held on that
 * machine, and OnHeldInteractStop runs the action through RunningAdminToolInstructions. Tooltip
 * and help text build their lang keys from the same code parts, and the attack handlers do
 * nothing.
 */
using System.Linq;
using System.Text;
using Vintagestory.API;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;
using Vintagestory.API.Util;
using brirazo.src.common.entity;

namespace brirazo.src.common.item;
public class ItemAdminTool : Item
{

    public ItemAdminTool() { }

    public static string NAME { get; } = "ItemAdminTool";

    /// <summary>
    /// The base handler runs first, so the handling set below overrides whatever the base chose,
    /// but only on the first event of a sneaking click on an entity.
    /// </summary>
    public override void OnHeldInteractStart(ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, bool firstEvent, ref EnumHandHandling handling)
    {
        base.OnHeldInteractStart(slot, byEntity, blockSel, entitySel, firstEvent, ref handling);

        if (!firstEvent) return;
        if (!byEntity.Controls.Sneak) return;
        if (entitySel == null) return;

        // PreventDefaultAction keeps the use going into OnHeldInteractStep; NotHandled on any
        // other entity lets the click fall through to normal behaviour.
        if (entitySel.Entity is EntityMachineComplete)
        {
            handling = EnumHandHandling.PreventDefaultAction;
        }
        else
        {
            handling = EnumHandHandling.NotHandled;
        }



    }

    /// <summary>
    /// Returning false ends the use, so letting go of sneak or looking away from the machine
    /// mid-hold cancels it before OnHeldInteractStop can act.
    /// </summary>
    public override bool OnHeldInteractStep(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel)
    {
        if (!byEntity.Controls.Sneak) return false;

        if (entitySel != null)
        {
            if (entitySel.Entity is EntityMachineComplete)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Sneak and target are checked again on release, and secondsUsed is never looked at, so even a
    /// very short click applies the action.
    /// </summary>
    public override void OnHeldInteractStop(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel)
    {
        if (entitySel == null) return;
        if (!byEntity.Controls.Sneak) return;

        if (entitySel.Entity is EntityMachineComplete)
        {
            RunningAdminToolInstructions(entitySel.Entity as EntityMachineComplete, byEntity as EntityPlayer, slot);
        }



    }

    public override bool OnHeldInteractCancel(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, EnumItemUseCancelReason cancelReason)
    {
        return base.OnHeldInteractCancel(secondsUsed, slot, byEntity, blockSel, entitySel, cancelReason);
    }

    /// <summary>
    /// Left-click is swallowed: the base is not called and handling is left unchanged.
    /// </summary>
    public override void OnHeldAttackStart(ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, ref EnumHandHandling handling)
    {

    }

    public override bool OnHeldAttackCancel(float secondsPassed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSelection, EntitySelection entitySel, EnumItemUseCancelReason cancelReason)
    {
        return false;
    }

    public override bool OnHeldAttackStep(float secondsPassed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSelection, EntitySelection entitySel)
    {
        return false;
    }

    public override void OnHeldAttackStop(float secondsPassed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSelection, EntitySelection entitySel)
    {

    }

    /// <summary>
    /// Adds two lang lines, then a blank line, then the base info. For an item code a-b, the keys
    /// are brirazo:tooltip-item-a-b-1 and brirazo:tooltip-item-a-1.
    /// </summary>
    public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo)
    {
        string base_mod_name = inSlot.Itemstack.Collectible.FirstCodePart();
        string self_name = inSlot.Itemstack.Collectible.FirstCodePart(1);

        dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + base_mod_name + "-" + self_name + "-1", []));

        dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + base_mod_name + "-1", []));

        dsc.AppendLine(Lang.Get(" ", []));


        base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
    }

    /// <summary>
    /// The sneak plus right-click hint comes first, ahead of whatever entries the base item
    /// supplies.
    /// </summary>
    public override WorldInteraction[] GetHeldInteractionHelp(ItemSlot inSlot)
    {
        string base_mod_name = inSlot.Itemstack.Collectible.FirstCodePart();
        return new WorldInteraction[]
        {

            new ()
            {
                ActionLangCode = "brirazo:heldinteraction-" + base_mod_name + "-useonamachine",
                HotKeyCode = "sneak",
                MouseButton = EnumMouseButton.Right
            }
        }.Append(base.GetHeldInteractionHelp(inSlot));

    }

    /// <summary>
    /// Dispatches on the second code part. Any name other than the three handled here changes
    /// nothing and sends no message.
    /// </summary>
    void RunningAdminToolInstructions(EntityMachineComplete machine, EntityPlayer byEntity, ItemSlot slot)
    {

        string base_mod_name = slot.Itemstack.Collectible.FirstCodePart();
        string self_name = slot.Itemstack.Collectible.FirstCodePart(1);

        if (self_name == "machineremover")
        {
            // Die is called on whichever side runs this, before the side check; only the chat
            // notice is limited to the server.
            machine.Die();
            if (byEntity.Api.Side == EnumAppSide.Server && byEntity != null)
            {
                IServerPlayer serverplayer = byEntity.World.PlayerByUid(byEntity.PlayerUID) as IServerPlayer;
                // The lang key joins the code parts with no separator between them. For
                // a-machineremover it becomes brirazo:help-amachineremover-message-success.
                serverplayer.SendMessage(GlobalConstants.GeneralChatGroup, Lang.Get("brirazo:help-" + base_mod_name + self_name + "-message-success", []), EnumChatType.Notification);
            }



        }
        else if (self_name == "creatoreraser")
        {
            // Unlocking and dropping the owner attribute together leaves the machine unclaimed.
            machine.WatchedAttributes.SetBool("wa-machine-status-locked_vcm", false);
            // The owner attribute is removed only if it is present.
            if (machine.WatchedAttributes.HasAttribute("wa-machine-status-owner_vcm"))
            {
                machine.WatchedAttributes.RemoveAttribute("wa-machine-status-owner_vcm");
            }
            if (byEntity.Api.Side == EnumAppSide.Server && byEntity != null)
            {
                IServerPlayer serverplayer = byEntity.World.PlayerByUid(byEntity.PlayerUID) as IServerPlayer;
                serverplayer.SendMessage(GlobalConstants.GeneralChatGroup, Lang.Get("brirazo:msg-" + base_mod_name + self_name + "-message-success", []), EnumChatType.Notification);
            }
        }
        else if (self_name == "maxmaintenance")
        {
            // Broken, the very-broken count and current health are all reset together; leaving out
            // any one of them would leave the machine only partly repaired.
            machine.WatchedAttributes.SetBool("wa-machine-status-broken_vcm", false);
            machine.WatchedAttributes.SetInt("wa-machine-status-verybrokencounter_vcm", 0);
            // Health is set to a fixed 999, not taken from any maximum stored on the machine.
            machine.WatchedAttributes.SetInt("wa-systemdurability-healthcurrent_vcm", 999);
            if (byEntity.Api.Side == EnumAppSide.Server && byEntity != null)
            {
                IServerPlayer serverplayer = byEntity.World.PlayerByUid(byEntity.PlayerUID) as IServerPlayer;
                serverplayer.SendMessage(GlobalConstants.GeneralChatGroup, Lang.Get("brirazo:msg-" + base_mod_name + self_name + "-message-success", []), EnumChatType.Notification);
            }
        }

    }

    /// <summary>
    /// Writes the event code 5 into the machine's watched event-trigger attribute.
    /// </summary>
    public void TriggerEventAdminToolUsed(EntityMachineComplete machine)
    {
        machine.WatchedAttributes.SetInt("wa-eventtrigger-currentevent_vcm", 5);
    }



}
