/*
 * Stores a machine name on the held item stack and applies it to a machine. A plain right-click by
 * a player opens GuiDialogNameChanger on the client, bound to the held stack. A sneak-right-click
 * that is held and then released on an unbroken EntityMachineComplete copies the stack's
 * "vcm-stored-name" into the machine's NameVCM. On the server it then wears the item. Both the
 * interact start and the tooltip seed that attribute with an empty string first, so later reads
 * always find it. The attack overrides replace the base behaviour with handlers that do nothing.
 */
using System.Text;
using brirazo.src.client.wipdisabled;
using brirazo.src.common.entity;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;
using Vintagestory.API.Util;

namespace brirazo.src.common.item.wipdisabled;

public class ItemNameChanger : Item
{
    public static string NAME { get; } = nameof(ItemNameChanger);
    /// <summary>
    /// Holds the last dialog opened, so a second click while it is still open does not build
    /// another one.
    /// </summary>
    public GuiDialog dlg;
    
    public ItemNameChanger(){}
    
    //When you right-click or hold right-click
    public override void OnHeldInteractStart(ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel, bool firstEvent, ref EnumHandHandling handling) {
        base.OnHeldInteractStart(slot, byEntity, blockSel, entitySel, firstEvent, ref handling);
        if (!firstEvent) return;
        // Seeding an empty name lets the dialog and the apply step read the attribute without a
        // prior check.
        if (!slot.Itemstack.Attributes.HasAttribute("vcm-stored-name"))
        {
            slot.Itemstack.Attributes.SetString ("vcm-stored-name", "");
        }
        //Verify
        if (!byEntity.Controls.Sneak && byEntity is EntityPlayer)
        {
            ICoreClientAPI capi = byEntity.World.Api as ICoreClientAPI;
            // A new dialog is built only on the client (the cast gives null on the server) and
            // only when none is open, so repeated clicks do not stack windows.
            if (capi != null && (dlg == null || dlg.IsOpened() != true))
            {
                dlg = new GuiDialogNameChanger((EntityPlayer)byEntity, slot.Itemstack, capi);
                dlg.TryOpen();
                dlg.OnClosed += () => { byEntity = null; };
            }
        }
        // Sneaking switches from the dialog path to the apply path; holding no sneak ends here
        // after any dialog has opened.
        if (!byEntity.Controls.Sneak) return;
        if(entitySel == null) return;
        Entity targetEntity = entitySel.Entity;
        //Filter by target entity
        if (targetEntity is EntityMachineComplete machine)
        {if (slot.Itemstack.Attributes.HasAttribute("vcm-stored-name") && !machine.MachineVCM.IsBroken())
        {//Apply raytrace
            // For a broken machine, handling keeps whatever the base call set; only the
            // non-machine case is forced to NotHandled.
            handling = EnumHandHandling.PreventDefault;
        }} else handling = EnumHandHandling.NotHandled;
    }
    //When you right-click or hold right-click
    public override bool OnHeldInteractStep(float secondsUsed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel) {
        //Verify
        if (!byEntity.Controls.Sneak) return false;
        //Filter by target entity
        if(entitySel != null){Entity targetEntity = entitySel.Entity; 
            // Any machine keeps the hold going, broken or not; the broken check is left to the
            // release.
            if (targetEntity is EntityMachineComplete) {return true;}}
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
        //Filter by target entity, again broken or not, since the aim may have moved
        if (targetEntity is EntityMachineComplete entityMachineCompleteTarget && !entityMachineCompleteTarget.MachineVCM.IsBroken())
        {
            // Runs on both client and server, so each side sets the name locally.
            RunningEntityMachineInstructions(entityMachineCompleteTarget, (EntityPlayer)byEntity, slot);
            //Execute on server
            if (byEntity.World.Side == EnumAppSide.Server)
            {
                // Wear is applied only on the server, once per successful release.
                this.DamageItem(byEntity.World, byEntity, slot);
            }
        }return;
    }
    /// <summary>
    /// Cancelling defers entirely to the base item.
    /// </summary>
    public override bool OnHeldInteractCancel(float secondsUsed, ItemSlot slot, EntityAgent byEntity,
        BlockSelection blockSel, EntitySelection entitySel, EnumItemUseCancelReason cancelReason)
    {
        return base.OnHeldInteractCancel(secondsUsed, slot, byEntity, blockSel, entitySel, cancelReason);
    }
    /// <summary>
    /// Left-click attacks with this item do nothing and report no ongoing use.
    /// </summary>
    public override void OnHeldAttackStart(ItemSlot slot, EntityAgent byEntity, BlockSelection blockSel, EntitySelection entitySel,
        ref EnumHandHandling handling)
    {

    }
    public override bool OnHeldAttackCancel(float secondsPassed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSelection, EntitySelection entitySel,
        EnumItemUseCancelReason cancelReason)
    { return false; }
    public override bool OnHeldAttackStep(float secondsPassed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSelection, EntitySelection entitySel) { return false; }
    public override void OnHeldAttackStop(float secondsPassed, ItemSlot slot, EntityAgent byEntity, BlockSelection blockSelection,
        EntitySelection entitySel)
    {
    }

    // Get to shows the info from the item
    public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo) {
        // The first code part builds every tooltip lang key below, for example
        // "brirazo:tooltip-item-" plus that part plus "-1".
        string itemType = inSlot.Itemstack.Collectible.FirstCodePart();
        //Verify
        if (!inSlot.Itemstack.Attributes.HasAttribute("vcm-stored-name"))
        {
            // The tooltip also seeds the empty name, so hovering alone gives the stack the
            // attribute.
            inSlot.Itemstack.Attributes.SetString ("vcm-stored-name", "");
        }
        //Draw info
        dsc.AppendLine(Lang.Get("brirazo:" + "tooltip-item-" + itemType + "-" + 1)); 
        if (inSlot.Itemstack.Attributes.HasAttribute("vcm-stored-name"))
        {
            dsc.AppendLine(Lang.Get(""));
            // An empty stored name shows the "noname" line instead of a label and a blank value.
            if(inSlot.Itemstack.Attributes.GetString("vcm-stored-name") == ""){
                dsc.AppendLine(Lang.Get("brirazo:" + "tooltip-item-" + itemType + "-" + "noname"));
            }
            else{
                // The label line and the raw stored name are written on two separate lines; the
                // name itself is not translated.
                dsc.AppendLine(Lang.Get("brirazo:" + "tooltip-item-" + itemType + "-" + 2) + ": ");
                dsc.AppendLine(inSlot.Itemstack.Attributes.GetString("vcm-stored-name"));
            }
        }
        dsc.AppendLine(Lang.Get(" "));
        base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
    }
    
    //Get to shows the intruductions
    public override WorldInteraction[] GetHeldInteractionHelp(ItemSlot inSlot)
    {
        string itemType = inSlot.Itemstack.Collectible.FirstCodePart();
        // Both hints use lang keys built from the item's first code part: plain right-click for
        // the dialog, sneak right-click for the machine.
        return ArrayExtensions.Append(new WorldInteraction[] {
            new WorldInteraction() {
                ActionLangCode = "brirazo:" + "heldinteraction-" + itemType +"-" + "openaguitoselectaname",
                MouseButton = EnumMouseButton.Right},
            new WorldInteraction() {
                ActionLangCode = "brirazo:" + "heldinteraction-" + itemType +"-" + "applytoamachine",
                MouseButton = EnumMouseButton.Right, HotKeyCode = "sneak"
            }}, base.GetHeldInteractionHelp(inSlot));
    }
    
    /// <summary>
    /// Copies the stored string from the stack into the machine's name holder; an empty string is
    /// passed through as it is.
    /// </summary>
    private void RunningEntityMachineInstructions(EntityMachineComplete machine, EntityPlayer byEntity, ItemSlot slot)
    {
        //Verify
        if (slot.Itemstack.Attributes.HasAttribute("vcm-stored-name"))
        {//Update name
            machine.MachineVCM.NameVCM.SetMachineName(slot.Itemstack.Attributes.GetString("vcm-stored-name"));
        }machine.MachineVCM.NameVCM.SetMachineName(slot.Itemstack.Attributes.GetString("vcm-stored-name"));
    }
    
    //Trigger internal events of the machine
    public void TriggerEventEntityMachineAppliedKit(EntityMachineComplete machine)
    {
        // Writes the number 5 into the machine's current-event watched attribute.
        machine.WatchedAttributes.SetInt(
            "wa-eventtrigger-currentevent_vcm", 5);
    }
}
